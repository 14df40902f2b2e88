using System;
using System.Collections.Generic;

namespace PhotoApp.Models
{
    /// <summary>
    /// The saved form of one UploadTaskInfoGroup (Loop_Upload_Helper writes and reads it in
    /// curr_tasklst_upload_group_savedata): the group's plain fields and its photos as
    /// UploadTaskInfoSer records.
    /// </summary>
    public class UploadTaskInfoGroupSer
    {
        public string group_name { get; set; }
        public string ephoto_phonumb { get; set; }
        public int curr_task_upload_count { get; set; }
        public DateTime task_time { get; set; }
        public string file_merge { get; set; }
        public string file_merge_ar { get; set; }
        public int recording_type { get; set; }
        public bool report_all_qiniu_urls_and_uploadarrecord_doing { get; set; }
        public bool report_all_qiniu_urls_and_uploadarrecord_done { get; set; }
        public bool report_all_qiniu_urls_and_uploadarrecord_successed { get; set; }
        public List<UploadTaskInfoSer> UploadBaseFiles { get; set; }
    }
}
