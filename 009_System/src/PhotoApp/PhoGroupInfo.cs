/*
 * Holds per-group photo settings and a watched-folder setup. PhoGroupInfo covers group naming by
 * number or date format, result scaling, QR code options, fixed path templates, and thumbnail
 * widths and compression settings in three variants (unsuffixed, _toai and _result), plus colors
 * and help-file options. Most setters store the value and call cc with the property name without
 * checking for a change; cr_back, cr_fore, help_filename_fmt and the auto-properties skip cc. The
 * enable_groupname_dt and enable_groupname_no setters also drive the two *_enable flags, and
 * WatchDirInfo stores a folder, a file ending, a file count and a wait time.
 */
using Lib.Model;
using Newtonsoft.Json;

namespace PhotoApp
{
    public class PhoGroupInfo : ModelBase
    {
        /// <summary>
        /// Defaults to "1" and is kept as text, so no numeric check applies to it.
        /// </summary>
        private string _curr_pho_group_no = "1";
        public string curr_pho_group_no
        {
            get => _curr_pho_group_no;
            set
            {
                _curr_pho_group_no = value;
                cc(nameof(curr_pho_group_no));
            }
        }
       
        private bool _enable_groupname_dt = false;
        /// <summary>
        /// Setting true makes enable_groupname_dt_enable true and enable_groupname_no_enable false,
        /// and false does the reverse; enable_groupname_no itself is not touched, so both choices
        /// can be true at once.
        /// </summary>
        public bool enable_groupname_dt
        {
            get => _enable_groupname_dt;
            set
            {
                _enable_groupname_dt = value;
                cc(nameof(enable_groupname_dt));
                if (value)
                {
                    enable_groupname_dt_enable = true;
                    enable_groupname_no_enable = false;
                }
                else
                {
                    enable_groupname_dt_enable = false;
                    enable_groupname_no_enable = true;
                }
            }
        }
        
        private bool _enable_groupname_no = true;
        /// <summary>
        /// Mirror of enable_groupname_dt: true sets enable_groupname_no_enable true and
        /// enable_groupname_dt_enable false. Whichever of the two setters runs last decides the
        /// pair of *_enable flags, and assigning a *_enable flag directly overrides that.
        /// </summary>
        public bool enable_groupname_no
        {
            get => _enable_groupname_no;
            set
            {
                _enable_groupname_no = value;
                cc(nameof(enable_groupname_no));
                if (value)
                {
                    enable_groupname_dt_enable = false;
                    enable_groupname_no_enable = true;
                }
                else
                {
                    enable_groupname_dt_enable = true;
                    enable_groupname_no_enable = false;
                }

            }
        }
        
        /// <summary>
        /// The defaults here (false, and true for enable_groupname_no_enable) match
        /// enable_groupname_dt false and enable_groupname_no true, so a new object is consistent
        /// before any setter runs.
        /// </summary>
        private bool _enable_groupname_dt_enable = false;
        public bool enable_groupname_dt_enable
        {
            get => _enable_groupname_dt_enable;
            set
            {
                _enable_groupname_dt_enable = value;
                cc(nameof(enable_groupname_dt_enable));
            }
        }
        
        private bool _enable_groupname_no_enable = true;
        public bool enable_groupname_no_enable
        {
            get => _enable_groupname_no_enable;
            set
            {
                _enable_groupname_no_enable = value;
                cc(nameof(enable_groupname_no_enable));
            }
        }
        
        /// <summary>
        /// No default, so it stays null until assigned.
        /// </summary>
        private string _curr_pho_group_dt_fmt;
        public string curr_pho_group_dt_fmt
        {
            get => _curr_pho_group_dt_fmt;
            set
            {
                _curr_pho_group_dt_fmt = value;
                cc(nameof(curr_pho_group_dt_fmt));
            }
        }
        
        /// <summary>
        /// Defaults to 1 with no range check, so zero or negative values are stored as given.
        /// </summary>
        private double _result_scale = 1;
        public double result_scale
        {
            get => _result_scale;
            set
            {
                _result_scale = value;
                cc(nameof(result_scale));
            }
        }
        
        private int _result_scale_mode = 0;
        public int result_scale_mode
        {
            get => _result_scale_mode;
            set
            {
                _result_scale_mode = value;
                cc(nameof(result_scale_mode));
            }
        }
        
        private bool _qr_enable = true;
        public bool qr_enable
        {
            get => _qr_enable;
            set
            {
                _qr_enable = value;
                cc(nameof(qr_enable));
            }
        }
        private bool _qr_hide = false;
        public bool qr_hide
        {
            get => _qr_hide;
            set
            {
                _qr_hide = value;
                cc(nameof(qr_hide));
            }
        }

        /// <summary>
        /// Get-only and JSON-ignored, so this template and the two below are fixed and never read
        /// from stored settings; the brace tokens come back unreplaced, with single images under
        /// init, their thumbnails under thumb and merged results under merge.
        /// </summary>
        private string _file_fullname_single_fmt = @"{cache-dir-name}\init\{mergename}-{phonum}.JPG";
        [JsonIgnore]
        public string file_fullname_single_fmt
        {
            get => _file_fullname_single_fmt;
        }

        private string _file_fullname_single_small_fmt = @"{cache-dir-name}\thumb\{mergename}-{phonum}.JPG";
        [JsonIgnore]
        public string file_fullname_single_small_fmt
        {
            get => _file_fullname_single_small_fmt;
        }

        /// <summary>
        /// {key:merge-fmt-tail} stands where the file extension goes, so the merged file's type is
        /// not fixed here, unlike the .JPG templates.
        /// </summary>
        private string _file_fullname_merge_fmt = @"{cache-dir-name}\merge\{mergename}.{key:merge-fmt-tail}";
        [JsonIgnore]
        public string file_fullname_merge_fmt
        {
            get => _file_fullname_merge_fmt;
        }

        #region review img for small
        /// <summary>
        /// Widths are unsigned, so negatives cannot be stored; defaults are 300 here and 500 for
        /// the _toai and _result variants.
        /// </summary>
        private uint _width_single_small = 300;
        public uint width_single_small
        {
            get => _width_single_small;
            set
            {
                _width_single_small = value;
                cc(nameof(width_single_small));
            }
        }

        private uint _width_single_small_toai = 500;
        public uint width_single_small_toai
        {
            get => _width_single_small_toai;
            set
            {
                _width_single_small_toai = value;
                cc(nameof(width_single_small_toai));
            }
        }

        private uint _width_single_small_result = 500;
        public uint width_single_small_result
        {
            get => _width_single_small_result;
            set
            {
                _width_single_small_result = value;
                cc(nameof(width_single_small_result));
            }
        }
        #endregion
        /// <summary>
        /// The percentages default to 100 and are plain ints with no 0 to 100 check; each has a
        /// matching pho_img_impress_enable flag with the same suffix.
        /// </summary>
        private int _pho_img_impress_pct = 100;
        public int pho_img_impress_pct
        {
            get => _pho_img_impress_pct;
            set
            {
                _pho_img_impress_pct = value;
                cc(nameof(pho_img_impress_pct));
            }
        }
        private int _pho_img_impress_pct_toai = 100;
        public int pho_img_impress_pct_toai
        {
            get => _pho_img_impress_pct_toai;
            set
            {
                _pho_img_impress_pct_toai = value;
                cc(nameof(pho_img_impress_pct_toai));
            }
        }

        private int _pho_img_impress_pct_result = 100;
        public int pho_img_impress_pct_result
        {
            get => _pho_img_impress_pct_result;
            set
            {
                _pho_img_impress_pct_result = value;
                cc(nameof(pho_img_impress_pct_result));
            }
        }


        private bool _pho_img_impress_enable = true;
        public bool pho_img_impress_enable
        {
            get => _pho_img_impress_enable;
            set
            {
                _pho_img_impress_enable = value;
                cc(nameof(pho_img_impress_enable));
            }
        }
        private bool _pho_img_impress_enable_toai = true;
        public bool pho_img_impress_enable_toai
        {
            get => _pho_img_impress_enable_toai;
            set
            {
                _pho_img_impress_enable_toai = value;
                cc(nameof(pho_img_impress_enable_toai));
            }
        }
        private bool _pho_img_impress_enable_result = true;
        public bool pho_img_impress_enable_result
        {
            get => _pho_img_impress_enable_result;
            set
            {
                _pho_img_impress_enable_result = value;
                cc(nameof(pho_img_impress_enable_result));
            }
        }

        /// <summary>
        /// Unlike the other templates it has a setter that calls cc, but [JsonIgnore] keeps changes
        /// out of JSON, so a loaded object starts from this default.
        /// </summary>
        private string _file_fullname_qr_fmt = @"{cache-dir-name}\merge\{mergename}-QR.PNG";
        [JsonIgnore]
        public string file_fullname_qr_fmt
        {
            get => _file_fullname_qr_fmt;
            set
            {
                _file_fullname_qr_fmt = value;
                cc(nameof(file_fullname_qr_fmt));
            }
        }
        private string _qr_content_fmt = "";
        public  string qr_content_fmt
        {
            get => _qr_content_fmt;
            set
            {
                _qr_content_fmt = value;
                cc(nameof(qr_content_fmt));
            }
        }

        /// <summary>
        /// Defaults 500 and 20; both are unsigned, so neither can be negative.
        /// </summary>
        private uint _qr_width = 500;
        public uint qr_width
        {
            get => _qr_width;
            set
            {
                _qr_width = value;
                cc(nameof(qr_width));
            }
        }
        private uint _qr_padding = 20;
        public uint qr_padding
        {
            get => _qr_padding;
            set
            {
                _qr_padding = value;
                cc(nameof(qr_padding));
            }
        }
        private bool _qr_bg_enable = false;
        public bool qr_bg_enable
        {
            get => _qr_bg_enable;
            set
            {
                _qr_bg_enable = value;
                cc(nameof(qr_bg_enable));
            }
        }

        /// <summary>
        /// Colors are text holding four comma-separated numbers; the setter neither parses nor
        /// checks them and, unlike most setters here, calls no cc.
        /// </summary>
        private string _cr_back = "255,255,255,255";
        public string cr_back   // background color
        {
            get => _cr_back;
            set
            {
                _cr_back = value;
            }
        }
        private string _cr_fore = "255,0,0,0";
        public string cr_fore
        {
            get => _cr_fore;
            set
            {
                _cr_fore = value;
            }
        }



        /// <summary>
        /// No cc in the setter and no default, so it is null until assigned; the auto-properties
        /// below call no cc either.
        /// </summary>
        private string _help_filename_fmt;
        public string help_filename_fmt     // help file name
        {
            get => _help_filename_fmt;
            set
            {
                _help_filename_fmt = value;
            }
        }

        public string help_savedir
        {
            get;
            set;
        }
        public bool help_add_activename_pre
        {
            get;
            set;
        }

        public bool enable_fastset
        {
            get;
            set;
        }
    }


    /// <summary>
    /// Settings for watching one directory: the folder, the file ending to match, a file count and
    /// a time in milliseconds; setters store values without checks and call cc.
    /// </summary>
    public class WatchDirInfo : ModelBase
    {
        private string _watch_dir = "";
        public string watch_dir
        {
            get => _watch_dir;
            set
            {
                _watch_dir = value;
                cc(nameof(watch_dir));
            }
        }
        /// <summary>
        /// Defaults to lowercase ".jpg" and is stored exactly as given.
        /// </summary>
        private string _watch_file_endwith = ".jpg";
        public string watch_file_endwith
        {
            get => _watch_file_endwith;
            set
            {
                _watch_file_endwith = value;
                cc(nameof(watch_file_endwith));
            }
        }
        /// <summary>
        /// Unsigned, defaulting to 1 file and 2000 ms below; 0 is accepted since nothing checks it.
        /// </summary>
        private uint _watch_filecount = 1;
        public uint watch_filecount
        {
            get => _watch_filecount;
            set
            {
                _watch_filecount = value;
                cc(nameof(watch_filecount));
            }
        }
        private uint _watch_still_millsec = 2000;
        public uint watch_still_millsec
        {
            get => _watch_still_millsec;
            set
            {
                _watch_still_millsec = value;
                cc(nameof(watch_still_millsec));
            }
        }

    }
}
