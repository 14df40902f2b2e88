/*
 * Holds the upload settings for two destinations, one set prefixed ftp_ and one prefixed sp_. Each
 * set has connection fields (address, account or key, password, directory), compression toggles
 * with their width and quality values, auto and manual upload switches, and a maximum try count.
 * Setters store the value without validation. Most of them then raise a change notification
 * through ModelBase.cc. The two sets share no state, so changing a field in one set never touches
 * the other.
 */
namespace PhotoApp
{
    public class CfgUploadInfo : ModelBase
    {
        /// <summary>
        /// Defaults to false, so uploading starts disabled in a fresh configuration.
        /// </summary>
        private bool _upload_enable;
        public bool upload_enable 
        {
            get
            {
                return _upload_enable;
            }
            set
            {
                _upload_enable = value;
            }
        }
        /// <summary>
        /// Connection strings start as "" rather than null, so they can be read and compared
        /// without null checks. Credentials are kept as plain strings in this object.
        /// </summary>
        private string _ftp_addr = "";
        public string ftp_addr {
            get
            {
                return _ftp_addr;
            }
            set
            {
                _ftp_addr = value;
                cc();
            }
        }
        private string _ftp_account = "";
        public string ftp_account {
            get
            {
                return _ftp_account;
            }
            set
            {
                _ftp_account = value;
                cc();
            }
        }
        private string _ftp_pwd = "";
        public string ftp_pwd {
            get
            {
                return _ftp_pwd;
            }
            set
            {
                _ftp_pwd = value;
                cc();
            }
        }
        private string _ftp_dir = "";
        public string ftp_dir {
            get
            {
                return _ftp_dir;
            }
            set
            {
                _ftp_dir = value;
                cc();
            }
        }
        /// <summary>
        /// The sp_ set mirrors the ftp_ connection fields and adds sp_key. All start as "".
        /// </summary>
        private string _sp_addr = "";
        public string sp_addr {
            get
            {
                return _sp_addr;
            }
            set
            {
                _sp_addr = value;
                cc();
            }
        }
        private string _sp_key = "";
        public string sp_key {
            get
            {
                return _sp_key;
            }
            set
            {
                _sp_key = value;
                cc();
            }
        }
        private string _sp_account = "";
        public string sp_account {
            get
            {
                return _sp_account;
            }
            set
            {
                _sp_account = value;
                cc();
            }
        }
        private string _sp_pwd = "";
        public string sp_pwd {
            get
            {
                return _sp_pwd;
            }
            set
            {
                _sp_pwd = value;
                cc();
            }
        }
        private string _sp_dir = "";
        public string sp_dir {
            get
            {
                return _sp_dir;
            }
            set
            {
                _sp_dir = value;
                cc();
            }
        }
        //上传配置
        private bool _ftp_compress_width_enable;
        /// <summary>
        /// The compression switches default to false. Each switch is independent of its numeric
        /// value: turning a switch off leaves the width or quality number stored as it was.
        /// </summary>
        public bool ftp_compress_width_enable 
        {
            get
            {
                return _ftp_compress_width_enable;
            }
            set
            {
                _ftp_compress_width_enable = value;
                cc();
            }
        }
        private bool _sp_compress_width_enable;
        public bool sp_compress_width_enable 
        {
            get
            {
                return _sp_compress_width_enable;
            }
            set
            {
                _sp_compress_width_enable = value;
                cc();
            }
        }
        private bool _ftp_compress_quality_enable;
        public bool ftp_compress_quality_enable 
        {
            get
            {
                return _ftp_compress_quality_enable;
            }
            set
            {
                _ftp_compress_quality_enable = value;
                cc();
            }
        }
        private bool _sp_compress_quality_enable;
        public bool sp_compress_quality_enable 
        {
            get
            {
                return _sp_compress_quality_enable;
            }
            set
            {
                _sp_compress_quality_enable = value;
                cc();
            }
        }
        /// <summary>
        /// Both quality values start at 100 and are not range-checked, so 0 or 150 would be stored
        /// unchanged.
        /// </summary>
        private int _ftp_compress_quality = 100;
        public int ftp_compress_quality 
        {
            get
            {
                return _ftp_compress_quality;
            }
            set
            {
                _ftp_compress_quality = value;
                cc();
            }
        }
        private int _sp_compress_quality = 100;
        public int sp_compress_quality 
        {
            get
            {
                return _sp_compress_quality;
            }
            set
            {
                _sp_compress_quality = value;
                cc();
            }
        }
        /// <summary>
        /// Both compression widths default to 500. Like the other numbers here, negative or zero
        /// widths are accepted.
        /// </summary>
        private int _ftp_compress_width = 500;
        public int ftp_compress_width 
        {
            get
            {
                return _ftp_compress_width;
            }
            set
            {
                _ftp_compress_width = value;
                cc();
            }
        }
        private int _sp_compress_width = 500;
        public int sp_compress_width 
        {
            get
            {
                return _sp_compress_width;
            }
            set
            {
                _sp_compress_width = value;
                cc();
            }
        }
        /// <summary>
        /// Auto upload defaults to false and manual upload to true for both destinations. The flags
        /// are independent, so auto and manual can both be true, or both false, at once.
        /// </summary>
        private bool _ftp_upload_auto;
        public bool ftp_upload_auto 
        {
            get
            {
                return _ftp_upload_auto;
            }
            set
            {
                _ftp_upload_auto = value;
                cc();
            }
        }
        private bool _sp_upload_auto;
        public bool sp_upload_auto 
        {
            get
            {
                return _sp_upload_auto;
            }
            set
            {
                _sp_upload_auto = value;
                cc();
            }
        }
        private bool _ftp_upload_manual = true;
        public bool ftp_upload_manual 
        {
            get
            {
                return _ftp_upload_manual;
            }
            set
            {
                _ftp_upload_manual = value;
                cc();
            }
        }
        private bool _sp_upload_manual = true;
        public bool sp_upload_manual 
        {
            get
            {
                return _sp_upload_manual;
            }
            set
            {
                _sp_upload_manual = value;
                cc();
            }
        }
        /// <summary>
        /// Both destinations allow 3 tries by default. The setters accept 0 or negative counts
        /// without adjustment.
        /// </summary>
        private int _ftp_try_max_times = 3;
        public int ftp_try_max_times 
        {
            get
            {
                return _ftp_try_max_times;
            }
            set
            {
                _ftp_try_max_times = value;
                cc();
            }
        }
        private int _sp_try_max_times = 3;
        public int sp_try_max_times 
        {
            get
            {
                return _sp_try_max_times;
            }
            set
            {
                _sp_try_max_times = value;
                cc();
            }
        }

    }
}
