/*
 * Keeps local camera and device settings: photo and live sources, crop rectangles, rotation and
 * flip strings, capture sizes, remote device address, second-screen window and photo-taking
 * options. Unlike the other config classes, it does not derive from ModelBase, so changing a
 * property raises no notification. The JsonIgnore attributes show it is serialized with
 * Newtonsoft.Json; its two computed rotation flags are excluded from that output.
 * LiveFrameInterval is also computed, picking a number from Camera_Type and the normalized
 * LiveFrameCountMode.
 */
namespace PhotoApp
{
    public class LocalCfgInfo
    {
        /// <summary>
        /// -1 marks "never set". LiveFrameCountMode treats it, and any negative value, as 1.
        /// </summary>
        private int _LiveFrameCountMode = -1;
        private int _Camera_Live_Rotate;
        private int _Camera_Pho_Rotate;
        /// <summary>
        /// Live and photo crops both default to 1920 by 1080, with left and top at 0.
        /// </summary>
        private int _Camera_Live_Cut_Width = 1920;
        private int _Camera_Live_Cut_Height = 1080;
        private int _Camera_Pho_Cut_Width = 1920;
        private int _Camera_Pho_Cut_Height = 1080;
        /// <summary>
        /// The second screen window defaults to 800 by 480 at the origin.
        /// </summary>
        private int _screen2_loc_width = 800;
        private int _screen2_loc_height = 480;
        /// <summary>
        /// 相片采集方式，USB/Net/Gphoto2/usb ble
        /// </summary>
        private Camera_Type _Camera_Type;
        private TakeArea_Type _TakeArea_Type;

        public string Camera_Pho { get; set; }
        public string Camera_Live { get; set; }
        public bool Camera_Pho_AutoFocus { get; set; }
        /// <summary>
        /// The value depends on both the camera type and the count mode. For example, with the
        /// default camera type, mode 0 gives 30, mode 1 gives 15 and mode 2 gives 5. An unset mode
        /// reads as 1, so a fresh configuration gets 15.
        /// </summary>
        public int LiveFrameInterval
        {
            get
            {
                int live_frame_count_mode = LiveFrameCountMode;
                // default(Camera_Type) is the enum member whose value is zero. A fresh instance
                // has that type, since _Camera_Type has no initializer.
                if (this.Camera_Type == default(Camera_Type))
                {
                    if (live_frame_count_mode == 0)
                        return 30;
                    else if (live_frame_count_mode == 1)
                        return 15;
                    else 
                        return 5;
                }
                else if (this.Camera_Type == Camera_Type.CanonNative)
                {
                    // For CanonNative, any mode other than 0 or 1 yields 0, not the 5 used by the
                    // other branches.
                    if (live_frame_count_mode == 0)
                        return 20;
                    else if (live_frame_count_mode == 1)
                        return 5;
                    else
                        return 0;
                }
                else if (this.Camera_Type == Camera_Type.USB)
                {
                    // The USB branch gives the largest values: 50 for mode 0 and 30 for mode 1.
                    if (live_frame_count_mode == 0)
                        return 50;
                    else if (live_frame_count_mode == 1)
                        return 30;
                    else
                        return 5;
                }
                else
                {
                    // Any other camera type ignores the count mode and always gets 30.
                    return 30;
                }
            }
        }

        public int LiveFrameCountMode
        {
            get
            {
                // The getter has its own guard because the field starts at -1 without passing
                // through the setter.
                if (_LiveFrameCountMode < 0)
                    return 1;
                return this._LiveFrameCountMode;
            }
            set
            {
                // Setting -3 stores 1, and setting 7 stores 7. With 7, LiveFrameInterval falls
                // through to each branch's final return.
                if (value < 0)
                    this._LiveFrameCountMode = 1;
                else
                    this._LiveFrameCountMode = value;
            }
        }
        public int Camera_Live_Cut_Left { get; set; }
        public int Camera_Live_Cut_Top { get; set; }
        public int Camera_Live_Cut_Width { get { return this._Camera_Live_Cut_Width; } set { this._Camera_Live_Cut_Width = value; } }
        public int Camera_Live_Cut_Height { get { return this._Camera_Live_Cut_Height; } set { this._Camera_Live_Cut_Height = value; } }
        public int Camera_Live_Rotate { get { return this._Camera_Live_Rotate; } set { this._Camera_Live_Rotate = value; } }
        public int Camera_Pho_Rotate { get { return this._Camera_Pho_Rotate; } set { this._Camera_Pho_Rotate = value; } }
        public string curr_live_rotate_angle_str { get; set; }
        /// <summary>
        /// Computed from the angle string, so it is not saved. The test is an exact string match:
        /// "90" and "270" give true, while "180", " 90", "-90" or null give false. The photo flag
        /// below applies the same rule to curr_pho_rotate_angle_str.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public bool curr_live_rotate_needchange { get { return this.curr_live_rotate_angle_str == "90" || this.curr_live_rotate_angle_str == "270"; } }
        [Newtonsoft.Json.JsonIgnore]
        public bool curr_pho_rotate_needchange { get { return this.curr_pho_rotate_angle_str == "90" || this.curr_pho_rotate_angle_str == "270"; } }
        public string curr_live_flip_str { get; set; }
        public string curr_pho_rotate_angle_str { get; set; }
        public string curr_pho_flip_str { get; set; }
        public int Camera_Pho_Cut_Left { get; set; }
        public int Camera_Pho_Cut_Top { get; set; }
        /// <summary>
        /// Each System.Drawing.Size is a struct that is 0 by 0 until assigned. The *_Init sizes are
        /// stored separately, and nothing here keeps them in step with the current sizes.
        /// </summary>
        public System.Drawing.Size Camera_Pho_Size { get; set; }
        public System.Drawing.Size Camera_Pho_Size_Init { get; set; }
        public System.Drawing.Size Camera_Live_Size { get; set; }
        public System.Drawing.Size Camera_Live_Size_Init { get; set; }
        /// <summary>Photos are taken by the camera device itself (remote camera).</summary>
        public bool pho_by_device { get; set; }
        /// <summary>
        /// The IP starts as null and the port as 0. Neither is validated.
        /// </summary>
        public string remote_device_ip { get; set; }
        public int remote_device_port { get; set; }
        public int Camera_Pho_Cut_Width { get { return this._Camera_Pho_Cut_Width; } set { this._Camera_Pho_Cut_Width = value; } }
        public int Camera_Pho_Cut_Height { get { return this._Camera_Pho_Cut_Height; } set { this._Camera_Pho_Cut_Height = value; } }

        public Camera_Type Camera_Type 
        {
            get
            {
                return this._Camera_Type;
            }
            set
            {
                this._Camera_Type = value;
            }
        }
        public TakeArea_Type TakeArea_Type 
        {
            get
            {
                return this._TakeArea_Type;
            }
            set 
            {
                this._TakeArea_Type = value;
            }
        }

        private bool _pho_auto_start;
        public bool pho_auto_start 
        {
            get
            {
                return this._pho_auto_start;
            }
            set
            {
                this._pho_auto_start = value;
            }
        }
        public bool enable_ar_audio { get; set; }
        public string ar_audio_name { get; set; }

        private bool _pho_continue;
        public bool pho_continue 
        {
            get
            {
                return this._pho_continue;
            }
            set
            {
                this._pho_continue = value;
            }
        }
        private bool _pho_audio;
        public bool pho_audio 
        {
            get
            {
                return this._pho_audio;
            }
            set
            {
                this._pho_audio = value;
            }
        }

        private int _arsign_photo_type;
        public int arsign_photo_type 
        {
            get
            {
                return this._arsign_photo_type;
            }
            set
            {
                this._arsign_photo_type = value;
            }
        }
        /// <summary>
        /// Defaults to 5 seconds, and any integer is accepted. arsign_photo_type above starts at 0.
        /// </summary>
        private int _arsign_video_sec = 5;
        public int arsign_video_sec 
        {
            get
            {
                return this._arsign_video_sec;
            }
            set
            {
                this._arsign_video_sec = value;
            }
        }

        #region 分屏相关
        /// <summary>
        /// 是否启用分屏
        /// </summary>
        public bool enable_screen2 { get; set; }
        /// <summary>
        /// These auto-properties start at null, 0 or false, while width and height come from the
        /// 800 by 480 fields.
        /// </summary>
        public string screen2_name { get; set; }
        public int screen2_idx { get; set; }
        public int screen2_loc_left { get; set; }
        public int screen2_loc_top { get; set; }
        public bool screen2_topmost { get; set; }
        public int screen2_loc_width { get { return this._screen2_loc_width; } set { this._screen2_loc_width = value; } }
        public int screen2_loc_height { get { return this._screen2_loc_height; } set { this._screen2_loc_height = value; } }
        #endregion

        /// <summary>
        /// The filter value and name are stored independently, so setting one does not update the
        /// other.
        /// </summary>
        private int _selected_filter_value;
        public int selected_filter_value 
        {
            get
            {
                return this._selected_filter_value;
            }
            set 
            {
                this._selected_filter_value = value;
            }
        }
        public int cam_live_set_type { get; set; }
        private string _selected_filter_name;
        public string selected_filter_name 
        {
            get
            {
                return this._selected_filter_name;
            }
            set 
            {
                this._selected_filter_name = value;
            }
        }
    }
}
