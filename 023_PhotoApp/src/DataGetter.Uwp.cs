/*
 * Builds the photo-history list shown on screen by merging two sources: finished groups found on
 * disk under each batch folder's merge and merge-print directories, and unfinished tasks still
 * held in GlobalInfo.mergename_global_dict. Per-group print data and pin flags are read from two
 * text files under cache-pho beforehand, and each finished group gets its image, thumbnail and
 * video paths. In-progress tasks already on disk are skipped, remaining duplicates by GroupNo are
 * collapsed to one entry, and step timeouts are applied. Pinned entries are sorted first.
 * update_topmost_add and update_topmost_cancelall share one lock to edit the pin file and then ask
 * clients to reload.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Windows.UI.Notifications;
using Windows.UI.Xaml.Controls;
using Microsoft.Win32;
using Newtonsoft.Json;
using PrintDialog = System.Windows.Controls.PrintDialog;
 
using PhotoApp.Enums;
using PhotoApp.Models;
using PhotoApp.ModelsServer;
using PhotoApp.PhoHistClient;

namespace PhotoApp
{
    public static class DataGetter_Uwp
    {
        /// <summary>
        /// Returns pinned entries first, newest pin time first, then the rest in discovery order.
        /// Any exception is logged and yields an empty list rather than a partial one.
        /// </summary>
        public static List<HstInfo> get_hist_data(bool plat_is_screen_hor)
        {
            try
            {
                var filebg = AppDomain.CurrentDomain.BaseDirectory + "solu_assets\\common\\itembg-2-3.png";
                var filebg2 = AppDomain.CurrentDomain.BaseDirectory + "solu_assets\\common\\ef-shadow-2-3.png";
                // A horizontal screen swaps the 2-3 background and shadow images for their 3-2
                // variants.
                if (plat_is_screen_hor)
                {
                    filebg = AppDomain.CurrentDomain.BaseDirectory + "solu_assets\\common\\itembg-3-2.png";
                    filebg2 = AppDomain.CurrentDomain.BaseDirectory + "solu_assets\\common\\ef-shadow-3-2.png";
                }

                var merge_list = new List<HstInfo>();
                // Holds the group numbers found as finished files on disk, so that in-memory tasks
                // for the same group are not shown a second time as in progress.
                var mergeGroupNosOnDisk = new HashSet<string>(StringComparer.Ordinal);

                var done_list = new List<HstInfo>();

                // Only the parent of this directory is used below: every sibling folder is treated
                // as a batch folder.
                var cache_dir = FileNameHelper.absolutePath(FileNameHelper.GetFmtName("{cache-dir-name}", ""));

                var hist_file = AppDomain.CurrentDomain.BaseDirectory + "cache-pho\\prt.hist.fast";
                Dictionary<string, pho_type> pho_type_dict = new Dictionary<string, pho_type>();
                Dictionary<string, int> printed_count_dict = new Dictionary<string, int>();
                // Each line reads code:type:count; lines with fewer than three parts are skipped,
                // and a later line for the same code overrides an earlier one.
                if (File.Exists(hist_file))
                {
                    var lines = File.ReadAllLines(hist_file);
                    foreach (var line in lines)
                    {
                        var ps = line.Split(':');
                        if (ps.Length < 3)
                            continue;

                        var code = ps[0];
                        pho_type_dict[code] = (pho_type)StaticTool.ValInt(ps[1]);
                        printed_count_dict[code] = StaticTool.ValInt(ps[2]);
                    }
                }

                var topmost_hist = AppDomain.CurrentDomain.BaseDirectory + "cache-pho\\topmost.hist";
                Dictionary<string, bool> topmost_dict = new Dictionary<string, bool>();
                // Holds pin times only for codes whose flag is 1; the pin check below reads it
                // only after topmost_dict confirms the flag.
                Dictionary<string, DateTime> topmost_dict2 = new Dictionary<string, DateTime>();

                if (File.Exists(topmost_hist))
                {
                    var lines = File.ReadAllLines(topmost_hist);
                    foreach (var line in lines)
                    {
                        // Each line reads code,flag,time, as written by update_topmost_add; a flag
                        // of 1 means pinned, and blank lines left by unpinning have one part and
                        // are skipped.
                        var ps = line.Split(',');
                        if (ps.Length < 3)
                            continue;

                        var code = ps[0];
                        topmost_dict[code] = StaticTool.ValInt(ps[1]) == 1;
                        if (topmost_dict[code]) topmost_dict2[code] = StaticTool.ValDate(ps[2]).Value;
                    }
                }

                var local_loget_info = LocalCfgGetter.GetCfg_Lock(GlobalInfo.file_localset_lock);
                bool screenhist_showonlytoday = local_loget_info.screenhist_showonlytoday;

                var aivideo_show_type = local_loget_info.aivideo_show_type;

                // Batch folders are visited in descending name order, so their entries appear in
                // that order in the result.
                foreach (var folder in new DirectoryInfo(cache_dir).Parent.GetDirectories().OrderByDescending(a => a.Name))
                {
                    string merge_path = Path.Combine(folder.FullName, @"merge");
                    // A batch folder is used only when both merge and merge-print exist.
                    if (!Directory.Exists(merge_path))
                    {
                        continue;
                    }
                    string merge_print_path = Path.Combine(folder.FullName, @"merge-print");
                    if (!Directory.Exists(merge_print_path))
                    {
                        continue;
                    }

                    if (screenhist_showonlytoday)
                    {
                        //判断批次目录时间
                        var fi = new DirectoryInfo(merge_path);

                        // The merge folder's creation date stands in for the batch date when only
                        // today's history is wanted.
                        if (fi.CreationTime.Date != DateTime.Now.Date)
                            continue;
                    }

                    var files = Directory.GetFiles(merge_path);

                    List<PathAndName<string, string>> merge_file_items = files.Select(a => new PathAndName<string, string>(a, a.Split(new char[1]
                    {
                '\\'

                    }).Last())).ToList();
                    // Keeps .jpg, .png and .bmp files in any letter case, drops QR and foreground
                    // images (names containing -qr. or -fore.), and orders the rest newest-created
                    // first.
                    List<PathAndName<string, string>> merge_items = merge_file_items.Where(a => !(!a.name.ToLower().EndsWith(".jpg") && !a.name.ToLower().EndsWith(".png")) || a.name.ToLower().EndsWith(".bmp")).ToList().Where(a => !a.name.ToLower().Contains("-qr.") && !a.name.ToLower().Contains("-fore.")).ToList().OrderByDescending(a => new FileInfo(a.f).CreationTime).Distinct().ToList();

                    // Maps every file name that has a dot to its code, the text before the last
                    // dot. If two files share a code, such as X.jpg and X.png, the one listed
                    // later by GetFiles ends up in the dictionary.
                    List<PrintItemInfo> merge_item_list = Directory.GetFiles(merge_path).Select(a => new PathNameCode<string, string, string>(a, a.Split(new char[]
                    {
                '\\'

                    }).Last(), "")).Where(a => a.name.Contains(".")).Select(a => new PrintItemInfo
                    {
                        f = a.f,
                        name = a.name,
                        code = a.name.Substring(0, a.name.LastIndexOf("."))
                    }).ToList();
                    Dictionary<string, PrintItemInfo> merge_dictionary = new Dictionary<string, PrintItemInfo>();
                    foreach (var item in merge_item_list)
                    {
                        merge_dictionary[item.code] = item;
                    }

                    var mergeprint_files = Directory.GetFiles(merge_print_path);

                    List<PathNameCode<string, string, string>> mergeprint_file_items = mergeprint_files.Select(a => new PathNameCode<string, string, string>(a, a.Split(new char[]
                    {
                '\\'

                    }).Last(), "")).ToList();
                    List<PrintItemInfo> mergeprint_item_list = mergeprint_file_items.Where(a => a.name.Contains(".")).Select(a => new PrintItemInfo
                    {
                        f = a.f,
                        name = a.name,
                        code = a.name.Substring(0, a.name.LastIndexOf("."))
                    }).ToList();
                    Dictionary<string, PrintItemInfo> mergeprint_dictionary = new Dictionary<string, PrintItemInfo>();
                    foreach (var item in mergeprint_item_list)
                    {
                        mergeprint_dictionary[item.code] = item;
                    }

                    foreach (var a in merge_items)
                    {
                        // Files with .tmp. in the name are skipped.
                        if (a.name.Contains(".tmp."))
                            continue;

                        var merge_file = a.f;
                        // The batch folder, one level above merge, roots all the other per-group
                        // paths built below.
                        var parent_folder = new FileInfo(merge_file).Directory.Parent.FullName;

                        var groupname = a.name.Substring(0, a.name.LastIndexOf("."));
                        var videoname = "";

                        var filename_vid_ai2 = System.IO.Path.Combine(parent_folder, $"video\\ai2\\{groupname}.mp4");
                        var filename_vid_ai = System.IO.Path.Combine(parent_folder, $"video\\ai\\{groupname}.mp4");
                        var filename_vid2 = System.IO.Path.Combine(parent_folder, $"merge-video\\{groupname}.mp4");
                        var filename_vid = System.IO.Path.Combine(parent_folder, $"video\\result\\{groupname}.mp4");

                        // aivideo_show_type 0 prefers video\ai2 and then video\ai; type 1 prefers
                        // merge-video and then video\result; any other value tries all four in
                        // that order.
                        if (aivideo_show_type == 0)
                        {
                            videoname = filename_vid_ai2;
                            if(!File.Exists(videoname))
                                videoname = filename_vid_ai;
                        }
                        else if (aivideo_show_type == 1)
                        {
                            videoname = filename_vid2;
                            if (!File.Exists(videoname))
                                videoname = filename_vid;
                        }
                        else
                        {
                            videoname = filename_vid_ai2;
                            if (!File.Exists(videoname))
                                videoname = filename_vid_ai;

                            if (!File.Exists(videoname))
                                videoname = filename_vid2;

                            if (!File.Exists(videoname))
                                videoname = filename_vid;
                        }

                        // For types 0 and 1, when the preferred pair is missing, the other pair is
                        // tried next, so type 0 falls back to merge-video and then video\result.
                        if (aivideo_show_type < 2 && !File.Exists(videoname))
                        {
                            if (!File.Exists(videoname))
                                videoname = aivideo_show_type == 0 ? filename_vid2 : filename_vid_ai2;
                            if (!File.Exists(videoname))
                                videoname = aivideo_show_type == 0 ? filename_vid : filename_vid_ai;
                        }

                        // As a last resort a recovered AI video is searched for; it can return an
                        // empty string, leaving no video path.
                        if (!File.Exists(videoname))
                            videoname = FindRecoveredAiVideo(parent_folder, groupname);

                        // Blur thumbnail paths swap \merge\ for \thumb-blur\ plus a prefix.
                        // Replace is case-sensitive, so only upper-case .BMP and .PNG become .jpg;
                        // for example ...\merge\X.PNG gives ...\thumb-blur\init_100_X.jpg. Groups
                        // missing from the print-history file default to type AIZP and a printed
                        // count of 0.
                        var s = new HstInfo
                        {
                            GroupNo = groupname,
                            ImgPathQr = Path.Combine(parent_folder, $"merge\\{groupname}-QR.PNG"),
                            ImgPathMerge = merge_dictionary.ContainsKey(groupname) ? merge_dictionary[groupname].f : "",
                            VideoPathMerge = videoname,
                            ImgPathInitBlur100 = merge_file.Replace("\\merge\\", "\\thumb-blur\\init_100_").Replace(".BMP", ".jpg").Replace(".PNG", ".jpg"),
                            ImgPathMergeBlur100 = merge_file.Replace("\\merge\\", "\\thumb-blur\\result_100_").Replace(".BMP", ".jpg").Replace(".PNG", ".jpg"),
                            ImgPathPrint = mergeprint_dictionary.ContainsKey(groupname) ? mergeprint_dictionary[groupname].f : "",
                            ImgPathMerge1 = Path.Combine(parent_folder, $"merge-ai\\{groupname}-1.jpg"),
                            ImgPathMerge2 = Path.Combine(parent_folder, $"merge-ai\\{groupname}-2.jpg"),
                            ImgPathMerge3 = Path.Combine(parent_folder, $"merge-ai\\{groupname}-3.jpg"),
                            ImgPathMerge4 = Path.Combine(parent_folder, $"merge-ai\\{groupname}-4.jpg"),
                            ImgPathInit = Path.Combine(parent_folder, $"init\\{groupname}-1.jpg"),
                            ImgPathInitAi2 = Path.Combine(parent_folder, $"thumb\\{groupname}-ai2.jpg"),
                            pho_type = pho_type_dict.ContainsKey(groupname) ? pho_type_dict[groupname] : pho_type.AIZP,
                            MergeWidth = 0,
                            MergeHeight = 0,
                            ImgPathBg = filebg,
                            ImgPathBg2 = filebg2,
                            PrintedCount = printed_count_dict.ContainsKey(groupname) ? printed_count_dict[groupname] : 0,
                            ProcessState = ContextProcessState.LayoutMergeDone
                        };

                        // The pin time is read only when the flag is true, which is exactly when
                        // the time was stored.
                        if (topmost_dict.ContainsKey(s.GroupNo) && topmost_dict[s.GroupNo])
                        {
                            s.TopMost = true;
                            s.TopMostTime = topmost_dict2[s.GroupNo];
                        }

                        mergeGroupNosOnDisk.Add(groupname);
                        done_list.Add(s);
                    }
                }

                if (done_list.Any())
                    merge_list.AddRange(done_list);

                // Unfinished tasks are taken from memory, with the key list reversed before it is
                // walked.
                if (GlobalInfo.mergename_global_dict != null)
                {
                    var mlist = GlobalInfo.mergename_global_dict.Keys.ToList();
                    mlist.Reverse();
                    foreach (var key in mlist)
                    {
                        // TryGetValue and the null check skip entries removed or cleared since the
                        // key list was copied.
                        if (!GlobalInfo.mergename_global_dict.TryGetValue(key, out var ginfo)) continue;
                        if (ginfo == null) continue;
                        if (!ShouldShowAsInProgressHist(ginfo, mergeGroupNosOnDisk, screenhist_showonlytoday, out var isStaleInProgress))
                            continue;

                        var s2 = CreateInProgressHistInfo(ginfo, filebg, filebg2, isStaleInProgress);
                        if (s2 == null || string.IsNullOrWhiteSpace(s2.GroupNo))
                            continue;

                        merge_list.Add(s2);
                        // The handler is replaced, not added to, on each build. When the task's AI
                        // completion count changes, it queues a reload_hist_data event for the
                        // hist-lst UI with a delay of 50.
                        ginfo.Action_Aigc_Done_CountChange = () =>
                        {
                            UI_INST.do_events(new do_event_info
                            {
                                do_event = eventtype.event_ext,
                                do_event_delay = 50,
                                do_event_param = new param_info { target_uicode = "hist-lst" },
                                event_ext_name = "reload_hist_data",
                            });
                        };
                    }
                }

                // Collapses entries sharing a GroupNo into one, chosen by SelectBestHistInfo.
                merge_list = merge_list
                    .GroupBy(x => x.GroupNo)
                    .Select(SelectBestHistInfo)
                    .ToList();

                // Runs after merging so the timeout check sees the final entry for each group.
                foreach (var bmp in merge_list)
                    apply_hist_step_timeout_status(bmp);

                List<HstInfo> t = new List<HstInfo>();
                List<HstInfo> w = new List<HstInfo>();
                if (merge_list.Any(a => a.TopMost))
                {
                    t = merge_list.Where(a => a.TopMost).OrderByDescending(a => a.TopMostTime).ToList();
                }

                // Removes the pinned items to leave the unpinned remainder in its existing order.
                if (t.Any())
                    w = merge_list.Except(t).ToList();
                else
                    w = merge_list;


                List<HstInfo> final = new List<HstInfo>();
                if (t.Any())
                    final.AddRange(t);
                if (w.Any())
                    final.AddRange(w);

                return final;

            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return new List<HstInfo>();
            }
        }

        /// <summary>
        /// Decides whether an in-memory task becomes a history row. It rejects null tasks, tasks at
        /// or past LayoutMergeDone (enum GetHashCode gives the underlying value), empty group
        /// names, and groups already on disk. With the today-only filter, a task is dropped only
        /// when its time is known and falls on another day; an unknown time passes. isStale is set
        /// when the time is in the past and more than 30 minutes old: started at 10:00 and checked
        /// at 10:31 is stale, at 10:29 it is not, and a future time never is.
        /// </summary>
        private static bool ShouldShowAsInProgressHist(GlobalInfoInst ginfo, HashSet<string> mergeGroupNosOnDisk, bool onlyShowToday, out bool isStale)
        {
            isStale = false;
            if (ginfo == null) return false;
            if (ginfo.ContextProcessState.GetHashCode() >= ContextProcessState.LayoutMergeDone.GetHashCode()) return false;

            var groupname = FileNameHelper.GetFmtName("{mergename}", "", ginfo);
            if (string.IsNullOrWhiteSpace(groupname)) return false;
            if (mergeGroupNosOnDisk != null && mergeGroupNosOnDisk.Contains(groupname)) return false;

            var taskTime = GetHistTaskTime(ginfo, groupname);
            if (onlyShowToday && taskTime.HasValue)
            {
                if (taskTime.Value.Date != DateTime.Now.Date)
                    return false;
            }

            isStale =
                taskTime.HasValue &&
                taskTime.Value <= DateTime.Now &&
                DateTime.Now - taskTime.Value > TimeSpan.FromMinutes(30);
            return true;
        }

        /// <summary>
        /// Gets a task time in two steps. First it reads the group name's first 17 characters as
        /// yyyyMMddHHmmssfff: 4 year digits, then 2 each for month, day, hour, minute and second,
        /// then 3 for milliseconds. Failing that, it uses the last write time of the task's init
        /// -1.jpg image. Returns null when neither works; exceptions from the file step are logged.
        /// </summary>
        private static DateTime? GetHistTaskTime(GlobalInfoInst ginfo, string groupname)
        {
            if (!string.IsNullOrWhiteSpace(groupname) &&
                groupname.Length >= 17 &&
                DateTime.TryParseExact(
                    groupname.Substring(0, 17),
                    "yyyyMMddHHmmssfff",
                    CultureInfo.InvariantCulture,
                    DateTimeStyles.None,
                    out var mergeNameTime))
            {
                return mergeNameTime;
            }

            try
            {
                var initFile = FileNameHelper.absolutePath(FileNameHelper.GetFmtName("{cache-dir-name}\\init\\{mergename}-1.jpg", "", ginfo));
                if (File.Exists(initFile))
                    return File.GetLastWriteTime(initFile);
            }
            catch (Exception ex)
            {
                Loger.error($"历史相册读取任务时间异常，组号:{groupname}，错误:{ex.Message}");
            }

            return null;
        }

        /// <summary>
        /// Builds a row for an unfinished task from the task's own path tokens. The print image is
        /// the init image, and blur paths swap \init\ for \thumb-blur\ with a 100 or 20 prefix.
        /// </summary>
        private static HstInfo CreateInProgressHistInfo(GlobalInfoInst ginfo, string filebg, string filebg2, bool isStale)
        {
            var groupname = FileNameHelper.GetFmtName("{mergename}", "", ginfo);
            var initFile = FileNameHelper.absolutePath(FileNameHelper.GetFmtName("{cache-dir-name}\\init\\{mergename}-1.jpg", "", ginfo));
            var parentFolder = FileNameHelper.absolutePath(FileNameHelper.GetFmtName("{cache-dir-name}", "", ginfo));
            var recoveredVideoPath = FindRecoveredAiVideo(parentFolder, groupname);
            // A recovered video overrides the task's in-memory state: the row is shown as
            // LayoutMergeDone with error 0 and is never marked stale. Without one, a stale task
            // gets error 2 and a retry message; otherwise the task's own error is copied.
            var hasRecoveredVideo = !string.IsNullOrWhiteSpace(recoveredVideoPath);

            var s = new HstInfo
            {
                pho_type = ginfo.curr_photype,
                GroupNo = groupname,
                ImgPathQr = FileNameHelper.absolutePath(FileNameHelper.GetFmtName("{cache-dir-name}\\merge\\" + groupname + "-QR.PNG", "", ginfo)),
                ImgPathInit = initFile,
                ImgPathInitAi2 = FileNameHelper.absolutePath(FileNameHelper.GetFmtName("{cache-dir-name}\\thumb\\{mergename}-ai2.jpg", "", ginfo)),
                ImgPathInitBlur100 = initFile.Replace("\\init\\", "\\thumb-blur\\init_100_"),
                ImgPathInitBlur20 = initFile.Replace("\\init\\", "\\thumb-blur\\init_20_"),
                ImgPathPrint = initFile,
                ImgPathBg = filebg,
                ImgPathBg2 = filebg2,
                // 兜底：恢复任务丢失内存视频路径后，直接展示已恢复的实体视频，避免生成中遮罩压住进度。
                VideoPathMerge = recoveredVideoPath,
                IsStaleInProgress = isStale && !hasRecoveredVideo,
                ErrorType = hasRecoveredVideo ? "0" : isStale ? StaticTool.ValStr(2) : StaticTool.ValStr(ginfo.ErrorType),
                ErrorMsg = hasRecoveredVideo ? "" : isStale ? "任务长时间未完成，已停止显示为生成中，可重新处理" : ginfo.ErrorMsg,
                ProcessState = hasRecoveredVideo ? ContextProcessState.LayoutMergeDone : ginfo.ContextProcessState,
                PrintedCount = 0
            };
            // Called after all fields are set so the UI state reflects the final error and process
            // values.
            s.UpdateUi();

            return s;
        }

        /// <summary>
        /// Looks in cacheDir\ai for files named AI_{group}_*.mp4 and returns the most recently
        /// written one that ImgHelper.ValidateImageFile accepts. Returns an empty string on empty
        /// input, a missing folder, no match or an exception, which is logged.
        /// </summary>
        private static string FindRecoveredAiVideo(string cacheDir, string groupname)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(cacheDir) || string.IsNullOrWhiteSpace(groupname))
                    return "";

                var aiDir = System.IO.Path.Combine(cacheDir, "ai");
                if (!Directory.Exists(aiDir))
                    return "";

                foreach (var f in Directory.GetFiles(aiDir, "AI_" + groupname + "_*.mp4")
                    .OrderByDescending(x => new FileInfo(x).LastWriteTimeUtc))
                {
                    if (ImgHelper.ValidateImageFile(f))
                        return f;
                }
            }
            catch (Exception ex)
            {
                Loger.error($"历史相册查找兜底AI视频异常，组号:{groupname}，错误:{ex.Message}");
            }

            return "";
        }

        /// <summary>
        /// Picks one entry per group. s ends up as the last entry whose merge file exists; pending
        /// is the first entry without one.
        /// </summary>
        private static HstInfo SelectBestHistInfo(IGrouping<string, HstInfo> g)
        {
            var list = g.ToList();
            HstInfo s = null;
            HstInfo pending = null;
            foreach (var v in list)
            {
                if (HistInfoHasMergeFile(v))
                    s = v;
                else
                    pending = pending ?? v;
            }

            // When a finished entry exists, it keeps the finished paths but takes on a pending
            // error. Any entry with error 2 wins first. Otherwise a failed pending entry's error
            // is copied when the finished entry has none: finished 0 with pending 1 gives 1, while
            // finished 1 with pending 3 stays 1.
            if (s != null)
            {
                var staleState = list.FirstOrDefault(x => StaticTool.ValInt(x.ErrorType) == 2);
                if (staleState != null)
                {
                    s.ErrorType = staleState.ErrorType;
                    s.ErrorMsg = staleState.ErrorMsg;
                }
                else if (pending != null && StaticTool.ValInt(pending.ErrorType) > 0)
                {
                    // 兜底：合成行没失败、待处理行已失败时不丢
                    var sType = StaticTool.ValInt(s.ErrorType);
                    var pType = StaticTool.ValInt(pending.ErrorType);
                    if (sType == 0 || pType == 2)
                    {
                        s.ErrorType = pending.ErrorType;
                        s.ErrorMsg = pending.ErrorMsg;
                    }
                }

                s.UpdateUi();
                return s;
            }

            // With no merge file in the group, the entry furthest along in ProcessState wins;
            // OrderByDescending is stable, so on a tie the first listed is chosen.
            var best = list.OrderByDescending(x => (int)x.ProcessState).First();
            best.UpdateUi();
            return best;
        }

        /// <summary>
        /// True only for a non-blank merge path whose file currently exists.
        /// </summary>
        private static bool HistInfoHasMergeFile(HstInfo info)
        {
            return info != null &&
                   !string.IsNullOrWhiteSpace(info.ImgPathMerge) &&
                   File.Exists(info.ImgPathMerge);
        }

        /// <summary>
        /// Matches a history entry to its live task by group number. A live error of 2 sets error
        /// 2, with the task's message or a default timeout text.
        /// </summary>
        private static void apply_hist_step_timeout_status(HstInfo hst)
        {
            if (hst == null || string.IsNullOrWhiteSpace(hst.GroupNo)) return;

            var ginfo = Step_Watch.FindGinfoByMergeName(hst.GroupNo);
            if (ginfo != null && ginfo.ErrorType == 2)
            {
                hst.ErrorType = StaticTool.ValStr(2);
                hst.ErrorMsg = string.IsNullOrWhiteSpace(ginfo.ErrorMsg)
                    ? "步骤处理超时，请在平台检查或使用「在新任务重试」"
                    : ginfo.ErrorMsg;
            }
            else if (!hst.IsStaleInProgress && StaticTool.ValInt(hst.ErrorType) == 2)
            {
                hst.ErrorType = "0";
                hst.ErrorMsg = "";
            }

            hst.UpdateUi();
        }

        /// <summary>
        /// Serializes pin-file edits between update_topmost_add and update_topmost_cancelall within
        /// this process.
        /// </summary>
        private static object update_topmost_add_locker = new object();
        /// <summary>
        /// Pins or unpins a code. Only the first matching line is rewritten: with the code, 1 and
        /// the current time when pinning, or as an empty line when unpinning, which the reader
        /// later skips. An unmatched pin is appended; an unmatched unpin leaves the file unchanged.
        /// Clients are told to reload in both cases; returns false only after logging an exception.
        /// </summary>
        internal static bool update_topmost_add(string code, bool topmost)
        {
            lock (update_topmost_add_locker)
            {
                try
                {
                    var topmost_hist = AppDomain.CurrentDomain.BaseDirectory + "cache-pho\\topmost.hist";
                    // The directory and an empty file are created first so the read below cannot
                    // fail on a first run.
                    FileNameHelper.CheckDir(topmost_hist);
                    var lstfile = new List<string>();
                    if(!File.Exists(topmost_hist))
                        File.WriteAllText(topmost_hist, string.Empty);
                    var lines = File.ReadAllLines(topmost_hist);
                    bool has = false;
                    for (int i = 0; i < lines.Length; i++)
                    {
                        var line = lines[i];
                        var ps = line.Split(',');
                        if (ps.Length < 3)
                            continue;

                        var pgroup = ps[0];
                        if (pgroup == code)
                        {
                            string repStr = "";
                            // Millisecond precision in the time keeps the pinned-first sort order
                            // distinct for pins made close together.
                            if (topmost) repStr = $"{code},1,{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")}";
                            lines[i] = repStr;
                            has = true;
                            File.WriteAllLines(topmost_hist, lines);
                            if (topmost) Loger.info($"成功置顶照片：{code}");
                            else Loger.info($"成功取消置顶照片：{code}");
                            break;
                        }
                    }

                    if (!has && topmost)
                    {
                        File.AppendAllLines(topmost_hist, new[]
                        {
                            $"{code},1,{DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")}"
                        });
                        Loger.info($"成功置顶照片：{code}");
                    }

                    // Notifies history clients to rebuild the list, so the new pin order shows up.
                    Hist_Msg_Server.TellClient_ReloadHistData();

                    return true;
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Unpins everything by deleting the whole pin file, using StaticTool.Try_Delete with the
        /// arguments 3 and 500. A missing file is not an error, and clients are told to reload
        /// either way.
        /// </summary>
        internal static bool update_topmost_cancelall()
        {
            // Shares the add lock so a deletion cannot interleave with a rewrite or append of the
            // same file.
            lock (update_topmost_add_locker)
            {
                try
                {
                    var topmost_hist = AppDomain.CurrentDomain.BaseDirectory + "cache-pho\\topmost.hist";
                    if (File.Exists(topmost_hist))
                    {
                        StaticTool.Try_Delete(topmost_hist, 3, 500);
                    }

                    Hist_Msg_Server.TellClient_ReloadHistData();

                    return true;
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                    return false;
                }
            }
        }
    }
}
