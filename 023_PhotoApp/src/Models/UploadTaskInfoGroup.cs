/*
 * Tracks the upload progress of one capture group: a list of per-image upload entries plus at most
 * one AR recording upload, whose state is kept in three flags (doing, done, successed). Every
 * count and status label is worked out on each read from the entries' last_try_status and
 * is_upload_manual values and from those flags, so nothing is cached. count_upload_done_update
 * calls cc with all of those property names and the thumbnail names, so they are re-read together.
 * ContinueProcess and CancelProcess change per-entry flags to resume or hold uploading. Thumbnails
 * are built lazily on a worker task the first time a getter finds none cached and the source file
 * exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;

namespace PhotoApp.Models
{
    public class UploadTaskInfoGroup : ModelBase
    {
        /// <summary>
        /// Backing fields for the three thumbnail properties, written by the GenerateThumbnail
        /// methods from a worker task; null means the thumbnail has not been built yet or its
        /// source file was missing.
        /// </summary>
        public BitmapSource _file_thumbnail;
        public BitmapSource _file_thumbnail_init;
        public BitmapSource _file_thumbnail_ar;

        /// <summary>
        /// Backing fields for the AR report flags; the property setters compare before assigning,
        /// so writing an unchanged value calls neither cc nor any callback.
        /// </summary>
        bool _report_all_qiniu_urls_and_uploadarrecord_doing = false;
        bool _report_all_qiniu_urls_and_uploadarrecord_done = false;
        /// <summary>
        /// Invoked with this group only when report_all_qiniu_urls_and_uploadarrecord_successed
        /// changes value; marked to be skipped by both serializers because a delegate cannot be
        /// persisted.
        /// </summary>
        [NonSerialized]
        [JsonIgnore]
        public Action<UploadTaskInfoGroup> ar_upload_status_changed_action;
        bool _report_all_qiniu_urls_and_uploadarrecord_successed = false;
        /// <summary>
        /// Invoked after any of the three AR report flags changes value.
        /// </summary>
        [NonSerialized]
        [JsonIgnore]
        public Action save_data_action;
        bool _upload_btn_enable = false;

        public bool topmost { get; set; }
        public DateTime topmost_time { get; set; }

        public string group_name { get; set; }
        public string group_uid { get; set; }
        public string ephoto_phonumb { get; set; }
        public int curr_task_upload_count { get; set; }
        public DateTime task_time { get; set; }
        /// <summary>
        /// May be null, so every reader checks for null first; each entry's last_try_status and
        /// is_upload_manual drive all the counts, labels and the ContinueProcess branches.
        /// </summary>
        public List<UploadTaskInfo> UploadBaseFiles { get; set; }

        /// <summary>
        /// Total uploads in the group: one per image entry, plus one when recording_type is not
        /// None. For example, 3 images with a recording give 4, and a null list without a recording
        /// gives 0.
        /// </summary>
        [JsonIgnore]
        public int count_upload_task
        {
            get
            {
               return (UploadBaseFiles == null ? 0 : UploadBaseFiles.Count()) + (recording_type == Enums.RecordingType.None.GetHashCode() ? 0 : 1);
            }
        }

        /// <summary>
        /// Is 1 when the group has an AR recording and 0 otherwise; it matches the extra unit that
        /// count_upload_task adds.
        /// </summary>
        [JsonIgnore]
        public int count_upload_task_ar
        {
            get
            {
                return recording_type == Enums.RecordingType.None.GetHashCode() ? 0 : 1;
            }
        }

        [JsonIgnore]
        public int count_upload_task_img
        {
            get
            {
                return UploadBaseFiles == null ? 0 : UploadBaseFiles.Count();
            }
        }

        /// <summary>
        /// Adds the image entries whose last try succeeded to 1 for a recording whose successed
        /// flag is set. For example, 3 images with 2 succeeded plus a successful AR upload give 3
        /// out of a count_upload_task of 4.
        /// </summary>
        [JsonIgnore]
        public int count_upload_done
        {
            get
            {
                int t = 0;
                if (UploadBaseFiles != null)
                    t += UploadBaseFiles.Count(a => a.last_try_status == UploadStatus.Successed);
                if (recording_type != Enums.RecordingType.None.GetHashCode())
                {
                    if (report_all_qiniu_urls_and_uploadarrecord_successed)
                       t += 1;
                }
                return t;
            }
        }

        [JsonIgnore]
        public int count_upload_done_img
        {
            get
            {
                int t = 0;
                if (UploadBaseFiles != null)
                    t += UploadBaseFiles.Count(a => a.last_try_status == UploadStatus.Successed);
                return t;
            }
        }

        [JsonIgnore]
        public int count_upload_done_ar
        {
            get
            {
                if (recording_type != Enums.RecordingType.None.GetHashCode())
                {
                    if (report_all_qiniu_urls_and_uploadarrecord_successed)
                        return 1;
                    else
                        return 0;
                }
                else
                    return 0;
            }
        }
        /// <summary>
        /// These getters have no setters, so call this after changing entries' statuses or flags;
        /// it calls cc with the name of every computed count, label, the button flag and the three
        /// thumbnails.
        /// </summary>
        public void count_upload_done_update()
        {
            cc("count_upload_done");
            cc("count_upload_done_img");
            cc("count_upload_done_ar");
            cc("task_process_going_desc");
            cc("task_process_going_desc_img");
            cc("task_process_going_desc_ar");
            cc("upload_btn_enable");

            cc("file_thumbnail");
            cc("file_thumbnail_init");
            cc("file_thumbnail_ar");
        }

        /// <summary>
        /// True while any image entry is neither Successed nor held manually; otherwise it falls
        /// back to the AR doing flag. Entries held with is_upload_manual therefore never count as
        /// running.
        /// </summary>
        [JsonIgnore]
        public bool task_process_going
        {
            get
            {
                if (UploadBaseFiles != null
                    && UploadBaseFiles.Any(a => a.last_try_status != UploadStatus.Successed && !a.is_upload_manual))
                    return true;
                else
                    return report_all_qiniu_urls_and_uploadarrecord_doing;
            }
        }

        /// <summary>
        /// The branches are tested in order and the first match wins: all held in Wait gives not
        /// started; all automatic and Uploading gives uploading; all automatic and unfinished gives
        /// waiting; any held entry that failed gives failed; any automatic unfinished entry gives
        /// uploading. For example, [Successed automatic, Failed held] fails the first three tests
        /// and stops at the fourth.
        /// </summary>
        [JsonIgnore]
        public string task_process_going_desc
        {
            get
            {

                // A null or empty list gives an empty label even when the group has an AR
                // recording.
                if (UploadBaseFiles == null || UploadBaseFiles.Count == 0)
                    return string.Empty;
                else if (UploadBaseFiles.All(a => a.last_try_status == UploadStatus.Wait && a.is_upload_manual))
                {
                    return PepeLang.trans("未开始");
                }
                else if (UploadBaseFiles.All(a => a.last_try_status == UploadStatus.Uploading && !a.is_upload_manual))
                {
                    return PepeLang.trans("拍照图上传中") + "..";
                }
                else if (UploadBaseFiles.All(a => a.last_try_status != UploadStatus.Successed && !a.is_upload_manual))
                {
                    return PepeLang.trans("拍照图上传等待中") + "..";
                }
                else if (UploadBaseFiles.Any(a => a.last_try_status == UploadStatus.Failed && a.is_upload_manual))
                {
                    return PepeLang.trans("拍照图上传失败");
                }
                else if (UploadBaseFiles.Any(a => a.last_try_status != UploadStatus.Successed && !a.is_upload_manual))
                {
                    return PepeLang.trans("拍照图上传中") + "..";
                }
                else
                {
                    var sb_desc = PepeLang.trans("拍照图上传成功") + "->";
                    // This point is reached only when the images are past their own stages; a
                    // group without a recording ends with the done label, otherwise the AR stage
                    // is taken from the successed flag first, then the doing flag, and otherwise
                    // it is reported as failed.
                    if (recording_type == Enums.RecordingType.None.GetHashCode())
                    {
                        sb_desc = sb_desc + PepeLang.trans("完成");
                        return sb_desc;
                    }
                    else
                    {
                        if (report_all_qiniu_urls_and_uploadarrecord_successed)
                        {
                            sb_desc = sb_desc + PepeLang.trans("AR视频上传成功");
                            sb_desc = sb_desc + "->" + PepeLang.trans("完成");
                        }
                        else
                        {
                            if (report_all_qiniu_urls_and_uploadarrecord_doing)
                            {
                                sb_desc = sb_desc + PepeLang.trans("AR视频上传中") + "..";
                            }
                            else if(!report_all_qiniu_urls_and_uploadarrecord_successed)
                            {
                                sb_desc = sb_desc + PepeLang.trans("AR视频上传失败");
                            }
                            else
                                sb_desc = sb_desc + PepeLang.trans("AR视频上传失败");
                        }
                        return sb_desc;
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same first five tests as task_process_going_desc, and each of them returns the
        /// AR not-started label. The AR state is shown only once every entry is either Successed or
        /// held without having failed; with no recording it returns an empty string.
        /// </summary>
        [JsonIgnore]
        public string task_process_going_desc_ar
        {
            get
            {
                if (UploadBaseFiles == null || UploadBaseFiles.Count == 0)
                    return string.Empty;
                else if (UploadBaseFiles.All(a => a.last_try_status == UploadStatus.Wait && a.is_upload_manual))
                {
                    return PepeLang.trans("AR视频上传未开始");
                }
                else if (UploadBaseFiles.All(a => a.last_try_status == UploadStatus.Uploading && !a.is_upload_manual))
                {
                    return PepeLang.trans("AR视频上传未开始");
                }
                else if (UploadBaseFiles.All(a => a.last_try_status != UploadStatus.Successed && !a.is_upload_manual))
                {
                    return PepeLang.trans("AR视频上传未开始");
                }
                else if (UploadBaseFiles.Any(a => a.last_try_status == UploadStatus.Failed && a.is_upload_manual))
                {
                    return PepeLang.trans("AR视频上传未开始");
                }
                else if (UploadBaseFiles.Any(a => a.last_try_status != UploadStatus.Successed && !a.is_upload_manual))
                {
                    return PepeLang.trans("AR视频上传未开始");
                }
                else
                {
                    if (recording_type == Enums.RecordingType.None.GetHashCode())
                    {
                        return "";
                    }
                    else
                    {
                        if (report_all_qiniu_urls_and_uploadarrecord_successed)
                        {
                            return PepeLang.trans("AR视频上传成功");
                        }
                        else
                        {
                            if (report_all_qiniu_urls_and_uploadarrecord_doing)
                            {
                                return PepeLang.trans("AR视频上传中") + "...";
                            }
                            else if (!report_all_qiniu_urls_and_uploadarrecord_successed)
                            {
                                return PepeLang.trans("AR视频上传失败");
                            }
                            else
                                return PepeLang.trans("AR视频上传失败");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses its own order and tests for all Successed first. The waiting branch matches when
        /// every entry is automatic Wait, when every entry is Successed or automatic Wait, or when
        /// every entry is Successed or automatic, not Uploading, with try_done_time 0.
        /// </summary>
        [JsonIgnore]
        public string task_process_going_desc_img
        {
            get
            {
                if (UploadBaseFiles == null || UploadBaseFiles.Count == 0)
                    return string.Empty;
                else if (UploadBaseFiles.All(a => a.last_try_status == UploadStatus.Successed))
                {
                    return PepeLang.trans("拍照图上传成功");
                }
                else if (UploadBaseFiles.All(a => a.last_try_status == UploadStatus.Wait && a.is_upload_manual))
                {
                    return PepeLang.trans("拍照图上传未开始");
                }
                else if (UploadBaseFiles.All(a => a.last_try_status == UploadStatus.Wait && !a.is_upload_manual)
                    || UploadBaseFiles.All(a => a.last_try_status == UploadStatus.Successed || (a.last_try_status == UploadStatus.Wait && !a.is_upload_manual))
                    || UploadBaseFiles.All(a => a.last_try_status == UploadStatus.Successed || (a.last_try_status != UploadStatus.Successed && a.last_try_status != UploadStatus.Uploading && a.try_done_time == 0 && !a.is_upload_manual)))
                {
                    return PepeLang.trans("拍照图上传等待中");
                }
                else if (UploadBaseFiles.Any(a => a.last_try_status == UploadStatus.Uploading && !a.is_upload_manual)
                    || UploadBaseFiles.Any(a => a.last_try_status == UploadStatus.Failed && a.try_done_time > 0 && a.try_done_time < a.try_max_time && !a.is_upload_manual))
                {
                    return PepeLang.trans("拍照图上传中") + "...";
                }
                else if (UploadBaseFiles.Any(a => a.last_try_status == UploadStatus.Failed && !(a.try_done_time < a.try_max_time)))
                {
                    return PepeLang.trans("拍照图上传失败");
                }
                else
                    return PepeLang.trans("拍照图上传失败");
            }
        }

        /// <summary>
        /// Resumes the group, using the same test order as task_process_going_desc. If every entry
        /// is held in Wait, all of them are released. If any held entry failed, only those entries
        /// get their try count reset and are released. Groups that are still running automatically
        /// are left as they are.
        /// </summary>
        public void ContinueProcess()
        {
            if (UploadBaseFiles == null || UploadBaseFiles.Count == 0)
                return;
            if (UploadBaseFiles.All(a => a.last_try_status == UploadStatus.Wait && a.is_upload_manual))
            {
                var info_list_ing = UploadBaseFiles.Where(a => a.last_try_status == UploadStatus.Wait && a.is_upload_manual).ToList();
                foreach (var info in info_list_ing)
                    info.is_upload_manual = false;
                count_upload_done_update();
            }
            else if (UploadBaseFiles.All(a => a.last_try_status != UploadStatus.Successed && !a.is_upload_manual))
            {
                return;
            }
            else if (UploadBaseFiles.Any(a => a.last_try_status == UploadStatus.Failed && a.is_upload_manual))
            {
                var info_list_failed = UploadBaseFiles.Where(a => a.last_try_status == UploadStatus.Failed && a.is_upload_manual).ToList();
                foreach (var info in info_list_failed)
                {
                    info.try_done_time = 0;
                    info.is_upload_manual = false;
                }
                count_upload_done_update();
            }
            else if (UploadBaseFiles.Any(a => a.last_try_status != UploadStatus.Successed && !a.is_upload_manual))
            {
                return;
            }
            else
            {
                if (recording_type == Enums.RecordingType.None.GetHashCode())
                    return;
                var sb_desc = PepeLang.trans("拍照图上传成功") + "->";
                if (report_all_qiniu_urls_and_uploadarrecord_successed)
                {
                    sb_desc = sb_desc + PepeLang.trans("AR视频上传成功");
                }
                else
                {
                    if (report_all_qiniu_urls_and_uploadarrecord_doing)
                    {
                        sb_desc = sb_desc + PepeLang.trans("AR视频上传中") + "..";
                    }
                    else if (!report_all_qiniu_urls_and_uploadarrecord_successed)
                    {
                        sb_desc = sb_desc + PepeLang.trans("AR视频上传失败");
                        // Exactly one entry, the last in the list, ends with isLast true; it is
                        // cleared on all entries first so that an earlier mark does not remain.
                        foreach (var uti in UploadBaseFiles)
                            uti.isLast = false;
                        UploadBaseFiles.Last().isLast = true;
                        // Puts every entry back, including ones that already succeeded, as a
                        // failed automatic upload with zero tries, so the whole group can be
                        // uploaded again.
                        foreach (var uti in UploadBaseFiles)
                        {
                            uti.try_done_time = 0;
                            uti.is_upload_auto = true;
                            uti.is_upload_manual = false;
                            uti.last_try_status = UploadStatus.Failed;
                        }
                    }
                    else
                        sb_desc = sb_desc + PepeLang.trans("AR视频上传失败");
                }
            }
        }

        /// <summary>
        /// Holds the group by marking every entry manual and not automatic while leaving each
        /// status unchanged; task_process_going then depends only on the AR doing flag. It does not
        /// call count_upload_done_update itself.
        /// </summary>
        public void CancelProcess()
        {
            if (UploadBaseFiles == null || UploadBaseFiles.Count == 0)
                return;
            foreach (var uti in UploadBaseFiles)
            {
                uti.is_upload_auto = false;
                uti.is_upload_manual = true;
            }
        }

        /// <summary>
        /// Source image paths for file_thumbnail, file_thumbnail_init and file_thumbnail_ar;
        /// file_merge also anchors the GIF lookup in file_gif_text.
        /// </summary>
        public string file_merge { get; set; }
        public string file_init { get; set; }

        public string file_merge_ar { get; set; }

        /// <summary>
        /// Returns "GIF" only when file_merge exists and a file named after group_name with a .gif
        /// extension exists in video\result, next to the parent of file_merge's folder. For
        /// example, C:\a\b\x.jpg is checked against C:\a\b\..\video\result\&lt;group_name&gt;.gif.
        /// </summary>
        public string file_gif_text
        {
            get
            {
                if (string.IsNullOrWhiteSpace(file_merge) || !System.IO.File.Exists(file_merge))
                    return string.Empty;
                else
                {
                    var file_gif = new System.IO.FileInfo(file_merge).DirectoryName + "\\..\\video\\result\\" + group_name + ".gif";
                    if (System.IO.File.Exists(file_gif))
                        return "GIF";
                    else
                        return string.Empty;
                }
            }
        }

        /// <summary>
        /// With nothing cached and an existing file_merge, this starts GenerateThumbnail on the
        /// thread pool and returns null at once; the task fills the field and then calls cc with
        /// this property's name so the value can be read again.
        /// </summary>
        public BitmapSource file_thumbnail
        {
            get
            {
                if (_file_thumbnail == null && System.IO.File.Exists(file_merge))
                {
                    Task.Run(() => GenerateThumbnail());
                    return null;
                }
                else
                    return _file_thumbnail;
            }
            set
            {
                _file_thumbnail = value;
            }
        }
        /// <summary>
        /// Same lazy pattern as file_thumbnail, using file_init and GenerateThumbnail_init.
        /// </summary>
        public BitmapSource file_thumbnail_init
        {
            get
            {
                if (_file_thumbnail_init == null && System.IO.File.Exists(file_init))
                {
                    Task.Run(() => GenerateThumbnail_init());
                    return null;
                }
                else
                    return _file_thumbnail_init;
            }
            set
            {
                _file_thumbnail_init = value;
            }
        }
        /// <summary>
        /// Same lazy pattern as file_thumbnail, using file_merge_ar and GenerateThumbnail_ar.
        /// </summary>
        public BitmapSource file_thumbnail_ar
        {
            get
            {
                if (_file_thumbnail_ar == null && System.IO.File.Exists(file_merge_ar))
                {
                    Task.Run(() => GenerateThumbnail_ar());
                    return null;
                }
                else
                    return _file_thumbnail_ar;
            }
            set
            {
                _file_thumbnail_ar = value;
            }
        }

        /// <summary>
        /// On an actual change it calls cc, refreshes every computed property through
        /// count_upload_done_update and then asks for a save.
        /// </summary>
        public bool report_all_qiniu_urls_and_uploadarrecord_doing
        {
            get
            {
                return _report_all_qiniu_urls_and_uploadarrecord_doing;
            }
            set
            {
                if (value != _report_all_qiniu_urls_and_uploadarrecord_doing)
                {
                    _report_all_qiniu_urls_and_uploadarrecord_doing = value;
                    cc("report_all_qiniu_urls_and_uploadarrecord_doing");
                    count_upload_done_update();
                    save_data_action?.Invoke();
                }
            }
        }

        /// <summary>
        /// Follows the same change-only pattern as the doing flag; none of this class's getters
        /// read this flag.
        /// </summary>
        public bool report_all_qiniu_urls_and_uploadarrecord_done
        {
            get
            {
                return _report_all_qiniu_urls_and_uploadarrecord_done;
            }
            set
            {
                if (value != _report_all_qiniu_urls_and_uploadarrecord_done)
                {
                    _report_all_qiniu_urls_and_uploadarrecord_done = value;
                    cc("report_all_qiniu_urls_and_uploadarrecord_done");
                    count_upload_done_update();
                    save_data_action?.Invoke();
                }
            }
        }

        /// <summary>
        /// Unlike the other two flags, a change here invokes ar_upload_status_changed_action with
        /// this group instead of count_upload_done_update, then asks for a save.
        /// </summary>
        public bool report_all_qiniu_urls_and_uploadarrecord_successed
        {
            get
            {
                return _report_all_qiniu_urls_and_uploadarrecord_successed;
            }
            set
            {
                if (value != _report_all_qiniu_urls_and_uploadarrecord_successed)
                {
                    _report_all_qiniu_urls_and_uploadarrecord_successed = value;
                    cc("report_all_qiniu_urls_and_uploadarrecord_successed");
                    ar_upload_status_changed_action?.Invoke(this);
                    save_data_action?.Invoke();
                }
            }
        }

        /// <summary>
        /// Disabled once done reaches the total, which includes 0 of 0 for an empty group without a
        /// recording; otherwise it is enabled only while nothing is running. For example, 3 done of
        /// 4 with nothing running gives true.
        /// </summary>
        public bool upload_btn_enable
        {
            get
            {
                if (count_upload_done >= count_upload_task)
                    return false;
                return !task_process_going;
            }
        }

        /// <summary>
        /// Stored as an int and compared with RecordingType.None; any other value means the group
        /// carries one AR recording upload.
        /// </summary>
        public int recording_type { get; set; }

        /// <summary>
        /// Runs on a worker task: it checks the file again, builds a thumbnail with the value 100
        /// passed to UploadDataCache, and writes the backing field directly before calling cc. On
        /// an exception it logs through Loger.error, leaves the field unchanged and does not call
        /// cc.
        /// </summary>
        private async Task GenerateThumbnail()
        {
            try
            {
                if (System.IO.File.Exists(file_merge))
                {
                    _file_thumbnail = UploadDataCache.ToBitmapImg_Static_Upload_Small(file_merge, 100);
                }
                else
                    _file_thumbnail = null;
                cc("file_thumbnail");
            }
            catch (Exception e)
            {
                Loger.error(e);
            }
        }
        /// <summary>
        /// Same steps as GenerateThumbnail, applied to file_merge_ar and _file_thumbnail_ar.
        /// </summary>
        private async Task GenerateThumbnail_ar()
        {
            try
            {
                if (System.IO.File.Exists(file_merge_ar))
                {
                    _file_thumbnail_ar = UploadDataCache.ToBitmapImg_Static_Upload_Small(file_merge_ar, 100);
                }
                else
                    _file_thumbnail_ar = null;
                cc("file_thumbnail_ar");
            }
            catch (Exception e)
            {
                Loger.error(e);
            }
        }
        /// <summary>
        /// Same steps as GenerateThumbnail, applied to file_init and _file_thumbnail_init.
        /// </summary>
        private async Task GenerateThumbnail_init()
        {
            try
            {
                if (System.IO.File.Exists(file_init))
                {
                    _file_thumbnail_init = UploadDataCache.ToBitmapImg_Static_Upload_Small(file_init, 100);
                }
                else
                    _file_thumbnail_init = null;
                cc("file_thumbnail_init");
            }
            catch (Exception e)
            {
                Loger.error(e);
            }
        }
    }
}
