/*
 * Runs the final stage after a capture's last file is uploaded: it waits for and downloads an AI
 * video when one is needed, builds the local videos and commits them. do_work wraps the work in a
 * shared VideoFinalizationGate, so one set of uploaded URLs is finalized once. Concurrent callers
 * wait for and share that run; a failed run is forgotten so a later call retries. The gate also
 * carries two static helpers, one checking that expected image URLs are present and one reading an
 * AR submit reply.
 */
using PhotoApp.Models;
using PhotoApp.Enums;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using PhotoApp.Tool;
using System.Threading.Tasks;

namespace PhotoApp.ModelsServer
{
    class Step_AfterLastfileUploaded
    {
        #region 照片和视频数据上传到后端
        /// <summary>
        /// Static, so every do_work call in the process shares one dedup table.
        /// </summary>
        private static readonly VideoFinalizationGate Finalization =
            new VideoFinalizationGate();

        public static bool do_work(string last_epho_json, EphonumInfo epho_info) //返回值代表：图片数据录入 和 准备上传视频
        {
            // Computed before the null check; IsPickupLaterFirstAi returns false for a null info,
            // so this is harmless.
            bool is_pickup_later_first_ai = IsPickupLaterFirstAi(epho_info);
            string mergeName = epho_info?.mergename ?? string.Empty;

            if (epho_info == null || String.IsNullOrWhiteSpace(mergeName))
                return false;

            // Snapshot under a lock on the same list, sorted by key, so the same uploads give the
            // same JSON whatever order they were added in.
            string selectQiniuUrl;
            lock (epho_info.qiniu_url_lst)
            {
                selectQiniuUrl = JsonConvert.SerializeObject(
                    epho_info.qiniu_url_lst.OrderBy(p => p.Key).ToArray());
            }

            // Any new or changed URL yields a new key, so finalization runs again for the changed
            // upload set rather than reusing a cached success.
            string finalizationKey =
                mergeName + "|" + epho_info.EphoNum + "|" +
                epho_info.AiStyle + "|" + selectQiniuUrl;
            return Finalization.Run(finalizationKey, delegate {
                UploadTaskInfoGroup currentUploadGroup;
                // Marks the group's report as in progress before the work starts; the flags are
                // only touched when a group with this merge name is registered.
                if (Loop_Upload_Helper.curr_tasklst_upload_group.TryGetValue(
                    mergeName,
                    out currentUploadGroup))
                {
                    currentUploadGroup
                        .report_all_qiniu_urls_and_uploadarrecord_done = false;
                    currentUploadGroup
                        .report_all_qiniu_urls_and_uploadarrecord_successed = false;
                    currentUploadGroup
                        .report_all_qiniu_urls_and_uploadarrecord_doing = true;
                }

                // Stays false if do_work_core throws, so the finally still reports a failed AR
                // step.
                bool result = false;
                try
                {
                    result = do_work_core(
                        last_epho_json,
                        epho_info,
                        is_pickup_later_first_ai);
                    return result;
                }
                finally
                {
                    // Runs on success, failure and exception alike, so the commit step always
                    // learns the outcome.
                    Step_VideoCommit.SignArDone(mergeName, result);
                }
            });
        }

        /// <summary>
        /// Returns true only when every step succeeds: the optional AI video wait and download,
        /// local video making, video commit. Any false return stops the chain at that step.
        /// </summary>
        private static bool do_work_core(
            string last_epho_json,
            EphonumInfo epho_info,
            bool is_pickup_later_first_ai)
        {
            bool b_ret = false;

            //判断一下是否要等ai视频出来？
            bool waitVideoFirst = false;
            try
            {
                // A blank or unparsable last-file JSON leaves waitVideoFirst false; parse errors
                // are only logged.
                if (!String.IsNullOrWhiteSpace(last_epho_json))
                {
                    JObject objLast = JObject.Parse(last_epho_json);
                    waitVideoFirst = string.Equals(objLast["isaivideo"]?.ToString(), "1", StringComparison.OrdinalIgnoreCase);

                    //如果是视频形式，忽略所有的视频
                    if (DataCache.get_styletaskfiletype_by_styleid(epho_info.AiStyle) == "1")
                        waitVideoFirst = false;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }

            // A second reason to wait: the task was marked for the later-pickup path and the
            // style's AR video must come from AI.
            if (!waitVideoFirst && is_pickup_later_first_ai && ShouldWaitForPickupLaterAiVideo(epho_info))
            {
                waitVideoFirst = true;
                Loger.info("[稍后领取AR] 图片上传已完成，等待AI视频后再进行唯一一次AR提交：" + epho_info.mergename);
            }

            List<VideoTypeInfo> merge_video_lst = new List<VideoTypeInfo>();

            //如果是aivideo样式
            if (waitVideoFirst)
            {
                //ui：显示视频状态
                Step_Watch.ShowTask_WaitVideoAfterEphoLast(epho_info.mergename);

                //查询状态，直到等待ai成功
                GlobalInfoInst globalinfo = GlobalInfo.GetGlobalInfoByMergeName(epho_info.mergename);
                string newvideo_url = string.Empty;
                // Blocks until the AI result arrives or the wait fails; a failure ends
                // finalization with false.
                b_ret = Step_WaitAiResult.do_work(globalinfo.curr_group_uid, epho_info, out newvideo_url);
                if (!b_ret)
                    return false;


                //下载ai视频结果
                string tmpvideo_url = newvideo_url;
                string tmpmergename = epho_info.mergename;
                // The downloaded video goes into the cache directory under the merge name, so a
                // retry overwrites the same file.
                string tmpvideo_path = FileNameHelper.absolutePath(FileNameHelper.GetFmtName($"{{cache-dir-name}}\\video\\ai\\{tmpmergename}.mp4", "", globalinfo));
                FileNameHelper.CheckDir(tmpvideo_path);

                b_ret = ServerVersionHelper.download_from_url(tmpvideo_url, tmpvideo_path, false, true);
                if (!b_ret)
                {
                    Step_Watch.Failed_WaitVideoAfterEphoLast(epho_info.mergename, newvideo_url, tmpvideo_path, "下载ai视频结果失败");
                    return false;
                }
                else
                {
                    int is_cancelled_tsk = Step_Watch.Success_WaitVideoAfterEphoLast(epho_info.mergename, newvideo_url, tmpvideo_path, "下载ai视频结果成功");
                    // A return value of 2 stops the chain here, as the log line records a
                    // cancelled task.
                    if (is_cancelled_tsk == 2)
                    {
                        Loger.info($"{epho_info.mergename} 任务被取消了，不再继续执行");
                        return false;
                    }
                }
            }

            //二次加工视频
            b_ret = Step_VideoMaker.do_work(epho_info, out merge_video_lst);
            if (!b_ret)
            {
                Loger.info("本地二次加工视频失败，不再继续提交视频");
                return false;
            }

            //视频数据录入
            b_ret = Step_VideoCommit.do_work(epho_info, merge_video_lst);
            if (!b_ret)
            {
                Loger.info("提交视频失败");
                return false;
            }
            else
            {
                // Runs in the background so the error-state cleanup does not delay the return to
                // the caller.
                Task.Run(delegate ()
                {
                    CheckTimeoutWarningCancel(epho_info);
                });

                //刷新下列表
                UI_INST.do_events(new do_event_info()
                {
                    do_event = eventtype.event_ext,
                    do_event_delay = 500,
                    do_event_param = new param_info()
                    {
                        target_uicode = "hist-lst"
                    },
                    event_ext_name = "reload_hist_data"
                });
                return b_ret;
            }

        }

        /// <summary>
        /// Reads the stored task by merge name; a load error is logged only when no task came back.
        /// Any missing task or missing flag gives false.
        /// </summary>
        private static bool IsPickupLaterFirstAi(EphonumInfo epho_info)
        {
            if (epho_info == null || string.IsNullOrWhiteSpace(epho_info.mergename))
                return false;

            string errMsg;
            var taskInfo = Step_Watch_DataHelper.LoadTaskByMergeName(epho_info.mergename, out errMsg);
            if (taskInfo == null && !string.IsNullOrWhiteSpace(errMsg))
            {
                Loger.info("[稍后领取AR] 读取任务处理方式失败：" + epho_info.mergename + "，" + errMsg);
            }
            return taskInfo?.AI_1_Back == true;
        }

        /// <summary>
        /// True only if all hold: the style has arsubmit "1", its task file type is not "1", no AI
        /// video exists yet for this capture, and the resolved video source is AI.
        /// </summary>
        private static bool ShouldWaitForPickupLaterAiVideo(EphonumInfo epho_info)
        {
            if (DataCache.get_style_property(epho_info.AiStyle, "arsubmit") != "1")
                return false;
            if (DataCache.get_styletaskfiletype_by_styleid(epho_info.AiStyle) == "1")
                return false;

            if (Step_VideoMaker.get_videos_ai(epho_info).Any())
                return false;

            // A value of 0 means the style sets no source, and one is inferred below.
            int video_source = StaticTool.ValInt(DataCache.get_style_property(epho_info.AiStyle, "arVideoSource"));
            if (video_source == 0)
            {
                // Layout layers win only when the style has an entry in the layer dictionary and
                // template updates are enabled globally.
                bool has_layout_layers = ServerVersionHelper.layout_videolayers_dict != null &&
                    ServerVersionHelper.layout_videolayers_dict.ContainsKey(epho_info.AiStyle) &&
                    GlobalInfo.root_enable_update_video_template;

                // Example: no layers and a recording type other than None resolves to Preview, so
                // there is no wait. With no layers and no recording it resolves to AI, and the
                // method returns true.
                if (has_layout_layers)
                {
                    video_source = (int)PhotoApp.Enums.SourceVideoOption.Synthesis;
                }
                else if (epho_info.recording_type != RecordingType.None.GetHashCode())
                {
                    video_source = (int)PhotoApp.Enums.SourceVideoOption.Preview;
                }
                else
                {
                    video_source = (int)PhotoApp.Enums.SourceVideoOption.AI;
                }
            }

            return video_source == (int)PhotoApp.Enums.SourceVideoOption.AI;
        }

        /// <summary>
        /// Only an error type of 2 is cleared. The cleared state is saved before the history list
        /// is told to reload after 50 ms.
        /// </summary>
        private static void CheckTimeoutWarningCancel(EphonumInfo epho_info)
        {
            try
            {
                var globalinfo = GlobalInfo.GetGlobalInfoByMergeName(epho_info.mergename);
                if (globalinfo != null && globalinfo.ErrorType == 2)
                {
                    globalinfo.ErrorType = 0;
                    globalinfo.ErrorMsg = string.Empty;
                    PlatHelper.save_aigc_task();
                    UI_INST.do_events(new do_event_info()
                    {
                        do_event = eventtype.event_ext,
                        do_event_delay = 50,
                        do_event_param = new param_info()
                        {
                            target_uicode = "hist-lst"
                        },
                        event_ext_name = "reload_hist_data"
                    });
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and swallowed, since nothing awaits this background task.
                Loger.error(ex);
            }
        }
        #endregion
    }

    /// <summary>
    /// 同一个幂等键（合并名加上传清单）只允许一个线程执行最终化。
    /// 成功的结果会被缓存给后续调用，失败时移除以便重试。
    /// </summary>
    internal sealed class VideoFinalizationGate
    {
        /// <summary>
        /// Maps each key to the one Lazy that runs or ran its action; racing callers get the same
        /// instance from GetOrAdd.
        /// </summary>
        private readonly ConcurrentDictionary<string, Lazy<bool>> _work =
            new ConcurrentDictionary<string, Lazy<bool>>();
        /// <summary>
        /// Successful keys in completion order, used to evict the oldest once the count exceeds the
        /// capacity.
        /// </summary>
        private readonly ConcurrentQueue<string> _completed =
            new ConcurrentQueue<string>();
        private readonly int _capacity;

        internal VideoFinalizationGate(int capacity = 1024)
        {
            _capacity = capacity;
        }

        internal bool Run(string key, Func<bool> action)
        {
            // The thread-safe Lazy runs the action once even when several callers read Value
            // together. Only the caller whose candidate was stored does the cleanup in finally.
            var candidate = new Lazy<bool>(action, true);
            var active = _work.GetOrAdd(key, candidate);
            bool result = false;
            try
            {
                result = active.Value;
                return result;
            }
            finally
            {
                if (ReferenceEquals(candidate, active))
                {
                    // A false result, or an exception that leaves result false, removes the entry.
                    // Otherwise the Lazy would keep returning the failure, or rethrowing its
                    // cached exception, to every later caller.
                    if (!result) _work.TryRemove(key, out _);
                    else
                    {
                        // Swaps in a plain true so the stored entry no longer holds the original
                        // delegate and what it captured.
                        _work.TryUpdate(
                            key,
                            new Lazy<bool>(() => true),
                            active);
                        _completed.Enqueue(key);
                        string oldKey;
                        // Example: with capacity 1024, the 1025th success dequeues the oldest key
                        // and removes it, so that key would run its action again if called.
                        while (_completed.Count > _capacity &&
                            _completed.TryDequeue(out oldKey))
                        {
                            _work.TryRemove(oldKey, out _);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 判断原图地址（键 -1）以及预期数量的图片地址是否都已上传。
        /// </summary>
        internal static bool AllExpectedImagesUploaded(
            int expected,
            IDictionary<int, string> urls)
        {
            // Needs a non-blank URL at key -1 plus at least expected non-blank URLs at keys 0 and
            // up. Example: expected 3 with {-1:"a", 0:"b", 1:"", 2:"c"} counts 2, so false.
            return expected >= 0 &&
                urls.ContainsKey(-1) &&
                !string.IsNullOrWhiteSpace(urls[-1]) &&
                urls.Count(p => p.Key >= 0 &&
                    !string.IsNullOrWhiteSpace(p.Value)) >= expected;
        }

        internal static bool ReadArResult(string json, out string error)
        {
            // Parse failures are not caught here and reach the caller.
            var result = JObject.Parse(json);
            bool ok;
            var successToken = result["success"];
            // The token is read as text, and bool.TryParse ignores case, so both a JSON true and a
            // "true" string count as success.
            if (successToken != null &&
                bool.TryParse(successToken.ToString(), out ok) && ok)
            {
                error = null;
                return true;
            }

            string message = result["msg"]?.ToString();
            string code = result["code"]?.ToString();
            // Falls back to a fixed message when msg is blank and appends the code only when one
            // is present.
            error = string.IsNullOrWhiteSpace(message)
                ? "后台未确认 AR 提交成功"
                : message;
            if (!string.IsNullOrWhiteSpace(code))
                error += "（错误码：" + code + "）";
            return false;
        }
    }
}
