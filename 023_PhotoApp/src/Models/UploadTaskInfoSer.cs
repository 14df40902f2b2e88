/*
 * Flat record that combines a group's fields (group_name, ephoto_phonumb, curr_task_upload_count,
 * task_time) with one upload entry's settings, compression options and retry state, so one value
 * describes an entry together with its group. Because it is a struct, every assignment copies all
 * of these fields.
 */
using System;
using PhotoApp.Models;
using System.Text.Json.Serialization;
using PhotoApp.Enums;

namespace PhotoApp.Models
{
    public struct UploadTaskInfoSer
    {
        public string group_name { get; set; }
        public string ephoto_phonumb { get; set; }
        public int curr_task_upload_count { get; set; }
        public DateTime task_time { get; set; }

        public string id { get; set; }
        public string tag { get; set; }
        public string result_qr { get; set; }
        public string path_local { get; set; }
        public UploadMethod upload_method { get; set; }
        public string last_try_msg { get; set; }
        public int try_done_time { get; set; }
        public int try_max_time { get; set; }
        public UploadStatus last_try_status { get; set; }
        public DateTime? last_try_time { get; set; }
        public bool enable_compress { get; set; }
        public int enable_compress_pct { get; set; }
        public int enable_compress_wd { get; set; }
        public int enable_compress_ht { get; set; }
        public bool is_upload_auto { get; set; }
        public bool is_upload_manual { get; set; }
        public string upload_name { get; set; }
        public int url_lst_idx { get; set; }
        public bool need_report_to_plat { get; set; }
        public bool is_merge_result { get; set; }
        public int recording_type { get; set; }
        public int curr_photype { get; set; }
        public bool simulate_upload_again { get; set; }

    }
}
