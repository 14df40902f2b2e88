/*
 * Carries the fields of one MP4 upload task, including a list of task file strings.
 */
using System.Collections.Generic;




namespace PhotoApp.Models
{
    public class Mp4UploadTaskInfo
    {
        public string epho_num { get; set; }

        public string mergename { get; set; }

        public int pho_count_sum { get; set; }

        public List<string> task_files {
            get;

            set;
        }
    }
}
