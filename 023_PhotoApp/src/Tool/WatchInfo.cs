/*
 * Holds the settings that FileWatcher.StartListenDir reads: the directory, an optional file-name
 * suffix, how long a file must stay unchanged, and how many such files make a batch.
 */
namespace PhotoApp.Tool
{
    public class WatchInfo
    {
        /// <summary>
        /// 监听的文件的扩展名
        /// </summary>
        public string watch_file_endwith { get; set; }


        /// <summary>
        /// 监听的目录
        /// </summary>
        public string watch_dir { get; set; }


        /// <summary>
        /// Defaults to 2000 ms of quiet before a file counts as complete.
        /// </summary>
        private uint _file_still_millsec = 2000;
        /// <summary>
        /// 文件判定为完整文件的间隔时间
        /// </summary>
        public uint watch_still_millsec
        {
            get
            {
                return _file_still_millsec;
            }
            set
            {
                _file_still_millsec = value;
            }
        }

     

        /// <summary>
        /// Defaults to one file per batch; a value of zero stops FileWatcher from publishing
        /// anything.
        /// </summary>
        private uint _listen_filecount = 1;
        /// <summary>
        /// 监听文件变化时需要变化的文件数量
        /// </summary>
        public uint watch_filecount
        {
            get
            {
                return _listen_filecount;
            }
            set
            {
                _listen_filecount = value;
            }
        }
    }
}
