/*
 * Describes one print queue entry: file name, copy count, template width and height, print
 * parameters, flags and request data, with an id that is created when it is first read.
 */
using System;





namespace PhotoApp.Models
{
    public class PrintQueueItemInfo
    {
        public PrintQueueItemInfo()
        {
        }

        private string _guid;
        /// <summary>
        /// When the backing value is null or empty, a new Guid string is created and kept; setting
        /// null or an empty string therefore yields a fresh id on the next read.
        /// </summary>
        public string guid { get {
                if (string.IsNullOrEmpty(_guid)) _guid = Guid.NewGuid().ToString();

                return _guid;
            } set {
                _guid = value;
            } }

        public string fname { get; set; }

        public int pcount { get; set; }

        public double template_wd { get; set; }

        public double template_ht { get; set; }

        public PrintParamInfo pinfo { get; set; }

        public int cut_type { get; set; } = 0;

        public bool isClient { get; set; } = false;

        public string code { get; set; }

        public string group_uid { get; set; }

        public string aiStyle { get; set; }

        public string print_request_id { get; set; }

        public bool is_history_reprint { get; set; }

        public Boolean disable { get; set; }

        /// <summary>
        /// Starts at 0, like cut_type, unless it is set.
        /// </summary>
        public int pcount_init { get; set; } = 0;
    }


}
