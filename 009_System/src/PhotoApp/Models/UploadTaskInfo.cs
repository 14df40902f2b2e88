/*
 * Describes one file upload job and tracks its retry state. The setters of last_try_msg,
 * try_done_time, last_try_time, is_upload_manual and last_try_status do nothing when the value is
 * unchanged; otherwise they store it, call cc and invoke save_data_action. is_upload_manual and
 * last_try_status also pass the task to upload_status_change_action. Both callbacks are left out
 * of serialization, so a deserialized task holds null callbacks until they are assigned again, and
 * the null-conditional calls skip them. warning_level turns the status and retry count into a rank
 * from 0 to 5.
 */
using Lib.Model;
using Newtonsoft.Json;
using System;
using System.ComponentModel;
using System.Linq;

namespace PhotoApp.Models
{
    public enum UploadMethod
    {
        Ftp,
        Sp,
        Qiniu
    }
    public enum UploadStatus
    {
        [Description("等待上传")]
        Wait,
        [Description("上传中")]
        Uploading,
        [Description("上传失败")]
        Failed,
        [Description("上传成功")]
        Successed
    }
    public class UploadTaskInfo : ModelBase
    {
        private string _last_try_msg = "";
        private int _try_done_time = 0;
        /// <summary>
        /// A field rather than a property, so [NonSerialized] can apply; together with [JsonIgnore]
        /// it is left out of both binary and JSON output.
        /// </summary>
        [NonSerialized]
        [JsonIgnore]
        public Action save_data_action;
        /// <summary>
        /// Invoked with the task itself, and only when last_try_status or is_upload_manual actually
        /// changes.
        /// </summary>
        [NonSerialized]
        [JsonIgnore]
        public Action<UploadTaskInfo> upload_status_change_action;
        private bool _is_upload_manual = false;

        public string group_name { get; set; }  //分组
        public string ephoto_phonumb { get; set; }  //文件名
        public int curr_task_upload_count { get; set; }  //当前这次任务计数的原始照片的顺序号

        public bool? isLast { get; set; }  //是否为最后一项

        public DateTime task_time { get; set; }
        public string id { get; set; }
        public string tag { get; set; }
        public string result_qr { get; set; }
        public string path_local { get; set; }
        public string group_uid { get; set; }
        public string styleuid { get; set; }

        /// <summary>
        /// Takes the text after the last backslash: D:\pho\a.jpg gives a.jpg, a path ending in a
        /// backslash gives an empty string, and a path with only forward slashes comes back whole;
        /// null or whitespace gives an empty string.
        /// </summary>
        public string name_local
        {
            get
            {
                if (string.IsNullOrWhiteSpace(path_local))
                {
                    return string.Empty;
                }
                var lst = path_local.Split('\\');
                return lst.LastOrDefault();
            }
        }


        public UploadMethod upload_method { get; set; } = UploadMethod.Ftp;
        public string last_try_msg
        {
            get => _last_try_msg; set
            {
                if(_last_try_msg!=value) 
                { 
                    _last_try_msg = value;
                    cc(nameof(last_try_msg));
                    save_data_action?.Invoke();
                }
                
            }
        }
        public int try_done_time
        {
            get => _try_done_time; set
            {
                if(_try_done_time!=value) 
                { 
                    _try_done_time = value;
                    cc(nameof(try_done_time));
                    save_data_action?.Invoke();
                }
                
            }
        }
        public bool is_upload_manual
        {
            get => _is_upload_manual; set
            {
                if (value != _is_upload_manual)
                {
                    _is_upload_manual = value;
                    cc(nameof(is_upload_manual));
                    upload_status_change_action?.Invoke(this);
                    save_data_action?.Invoke();
                }
            }
        }

        /// <summary>
        /// Fixed at 1 and not serialized, so a single failed attempt already reaches the limit that
        /// warning_level checks.
        /// </summary>
        [JsonIgnore]
        public int try_max_time { get => 1; }

        /// <summary>
        /// 0 等待Wait
        /// 1 上传中Upload
        /// 2 失败Failed
        /// 3 成功Succ
        /// </summary>
        private UploadStatus _last_try_status = UploadStatus.Wait;
        /// <summary>
        /// 0 等待Wait
        /// 1 上传中Upload
        /// 2 失败Failed
        /// 3 成功Succ
        /// </summary>
        public UploadStatus last_try_status
        {
            // The field is set before the callbacks run, so a handler reading last_try_status or
            // warning_level sees the new status; cc is called last here, after both callbacks.
            get => _last_try_status; set
            {
                if (value != _last_try_status)
                {
                    _last_try_status = value;
                    upload_status_change_action?.Invoke(this);
                    save_data_action?.Invoke();
                    cc(nameof(last_try_status));
                }
            }
        }
        private DateTime? _last_try_time;
        public DateTime? last_try_time
        {
            get => _last_try_time; set
            {
                if (_last_try_time != value)
                {
                    _last_try_time = value;
                    cc(nameof(last_try_time));
                    save_data_action?.Invoke();
                }
            }
        }



        private bool _enable_compress = false;
        /// <summary>
        /// The compression settings call cc on change but never save_data_action;
        /// enable_compress_ht is a plain property that calls neither.
        /// </summary>
        public bool enable_compress
        {
            get => _enable_compress; set
            {
                if (_enable_compress != value)
                {
                    _enable_compress = value;
                    cc(nameof(enable_compress));
                }
            }
        }
        private int _enable_compress_pct = 100;
        public int enable_compress_pct
        {
            get => _enable_compress_pct; set
            {
                if (_enable_compress_pct != value)
                {
                    _enable_compress_pct = value;
                    cc(nameof(enable_compress_pct));
                }
            }
        }

        private int _enable_compress_wd = 500;
        public int enable_compress_wd
        {
            get => _enable_compress_wd; set
            {
                if (_enable_compress_wd != value)
                {
                    _enable_compress_wd = value;
                    cc(nameof(enable_compress_wd));
                }
            }
        }


        public int enable_compress_ht { get; set; }


        /// <summary>
        /// Ranks the state: Successed 0, Wait 1, Uploading 2, Failed 3 or 4, and 5 only for a value
        /// outside the four named statuses, such as an integer cast to UploadStatus.
        /// </summary>
        public int warning_level
        {
            get
            {
                if (last_try_status == UploadStatus.Successed)
                {
                    return 0;
                }
                else if (last_try_status == UploadStatus.Wait)
                {
                    return 1;
                }
                else if (last_try_status == UploadStatus.Uploading)
                {
                    return 2;
                }
                else if (last_try_status == UploadStatus.Failed)
                {
                    // With try_max_time fixed at 1, a failure with try_done_time 0 ranks 3; once
                    // try_done_time reaches 1 or more it ranks 4.
                    if (try_done_time < try_max_time)
                    {
                        return 3;
                    }
                    return 4;
                }
                return 5;
            }
        }



        public bool is_upload_auto { get; set; } = false;
        public string upload_name { get; set; }
        public int url_lst_idx { get; set; } = 0;
        public bool need_report_to_plat { get; set; } = false;
        public bool is_merge_result { get; set; } = false;
        public string order_text { get; set; }      // 模板编号
        public int recording_type { get; set; } = 0;    // 录像业务
        public int curr_photype { get; set; } = 0;

        public bool simulate_upload_again { get; set; } = false;
    }
}
