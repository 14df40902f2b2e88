/*
 * Holds the mutable state of one photo session in a single object: the current photo index and
 * count, print counts, payment and AI task identifiers, chosen templates, image sizes and several
 * settings objects. Most members are plain fields or auto-properties. The members with logic do
 * one of three things: create a default object on first read, clamp print counts to at least 1, or
 * build a settings file path under the application's base directory and create its folder. The
 * photo type links parts together: setting curr_photype copies it into key_val_dict, and
 * pho_group_set_prt_curr uses it to choose a print setting. Members marked JsonIgnore are left out
 * when Newtonsoft.Json serializes an instance.
 */
using PhotoApp;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using Newtonsoft.Json;

using Screen = System.Windows.Forms.Screen;
using Size = System.Drawing.Size;
using Style = System.Windows.Style;

namespace System
{
    /// <summary>
    /// No constructor is declared, so every member starts from its initializer. Lazily created
    /// members stay null in their backing fields until first read.
    /// </summary>
    public  class GlobalInfoInst
    {

        public Action ContextProcessStateChangeAction;


        /// <summary>
        /// Reads and writes _curr_pho_idx, and the setter stores only a value that differs from the
        /// current one. The backing field is public too, so writes made through it skip this
        /// setter.
        /// </summary>
        public int curr_pho_idx
        {
            get
            {
                return _curr_pho_idx;
            }

            set
            {
                if(value!=this._curr_pho_idx)
                {
                    _curr_pho_idx = value;
                }
            }
        }

        /// <summary>
        /// Both start at -1, below any valid list index, until a session sets them.
        /// </summary>
        public int _curr_pho_idx = -1;
        public int curr_phocount = -1;

        /// <summary>
        /// Excluded from JSON, so captured frame bytes stay out of serialized output. Null until
        /// something assigns it.
        /// </summary>
        [JsonIgnore]
        public byte[] pic_last_in_video { set; get; } = null;

        /// <summary>
        /// 拍摄任务   记录变量入库能力
        /// </summary>
        public Dictionary<string, int> counter_add_val_dict = new Dictionary<string, int>();
        /// <summary>
        /// Keyed like counter_add_val_dict, but the two maps are separate and nothing in this class
        /// keeps their keys in step.
        /// </summary>
        public Dictionary<string, int> counter_base_val_dict = new Dictionary<string, int>();

        /// <summary>
        /// Wraps _CurrEleImgDict, which starts as an empty dictionary. The setter accepts null, and
        /// after that the getter returns null.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, string> CurrEleImgDict
        {
            get
            {
                return _CurrEleImgDict;
            }

            set
            {
                _CurrEleImgDict = value;
            }
        }

        private LocalCfgInfo _curr_localcfg=null;
        /// <summary>
        /// Lazy: the first read creates a LocalCfgInfo and later reads return that same object.
        /// Assigning null does not stick, because the next read creates a new default instance.
        /// </summary>
        public LocalCfgInfo curr_localcfg
        {
            get {
                if(_curr_localcfg==null)
                {
                    _curr_localcfg = new LocalCfgInfo();
                }
                return _curr_localcfg;
            }
            set {
                _curr_localcfg = value;
            }
        }

        /// <summary>
        /// String map that the curr_photype setter writes under the key "curr_photype". Other keys
        /// can share it.
        /// </summary>
        public Dictionary<string, string> key_val_dict = new Dictionary<string, string>();

        /// <summary>
        /// Keyed by layout index. Reading a key that was never added through the indexer throws
        /// KeyNotFoundException, so an absent layout is not the same as false.
        /// </summary>
        public Dictionary<int, bool> layoutidx_alltaskdone_dict = new Dictionary<int, bool>();
        public Dictionary<int, bool> layoutidx_aitaskexists_dict = new Dictionary<int, bool>();

        /// <summary>
        /// 记录AI确实接收的TASK  生图机用
        /// </summary>
        public List<string> gc_task_ele_queue_dict = new List<string>();
        /// <summary>
        /// Public backing field of isFirstAiGcResult, starting true.
        /// </summary>
        public bool _isFirstAiGcResult = true;
        /// <summary>
        /// These collections start empty and are shared by reference. List and Dictionary are not
        /// thread-safe for concurrent writes, so code using them from several threads must
        /// synchronize on its own.
        /// </summary>
        public List<string> thead_loop_receive_aigc_reuslt_keys = new List<string>();
        public Dictionary<string, string> thead_loop_receive_aigc_reuslt_keys_url_localfile = new Dictionary<string, string>();
        public List<do_event_info> thead_loop_receive_aigc_reuslt_tasklst = new List<do_event_info>();

        /// <summary>
        /// 当前支付任务ID
        /// </summary>
        public string curr_pay_taskuid = "";
        /// <summary>
        /// 当前支付状态
        /// </summary>
        public string curr_paydone_ticketcode;

        /// <summary>
        /// Int field with no initializer, so it starts at 0.
        /// </summary>
        public int curr_task_upload_count;

        /// <summary>
        /// All five maps are keyed by int and start empty.
        /// </summary>
        public Dictionary<int, string> CurrVideoGroupDict_Large = new Dictionary<int, string>();
        public Dictionary<int, string> CurrPhoGroupDict_Large = new Dictionary<int, string>();
        public Dictionary<int, string> CurrPhoGroupDict_Small = new Dictionary<int, string>();
        public Dictionary<int, string> CurrPhoGroupDict_Beauty_Large = new Dictionary<int, string>();
        public Dictionary<int, string> CurrPhoGroupDict_Beauty_Small = new Dictionary<int, string>();



        public Camera_Type Curr_Camera_Type = Camera_Type.USB;

        /// <summary>
        /// Has no initializer, so it starts at the enum's zero value, unlike Curr_Camera_Type
        /// above, which starts at USB.
        /// </summary>
        public TakeArea_Type Curr_TakeArea_Type;

        public string Curr_ImgPath_Face { get; set; } = null;


        /// <summary>
        ///  活动 步骤   编码
        /// </summary>
        public string curr_adjust_uicode { get; set; } = null;

        public string Curr_ImgPath_Qr { get; set; } = null;


        public string Curr_ImgPath_PhoHistOne { get; set; } = null;
        /// <summary>
        /// Starts null, unlike the dictionaries above, so readers must check it before indexing.
        /// </summary>
        public Dictionary<int, object> aigccache_print_param_lst { get; set; } = null;

        public string curr_aigc_taskuid { get; set; } = null;

        public do_event_info aigccache_ev_makepho { get; set; } = null;
        public do_event_info aigccache_ev_upload { get; set; } = null;

        public string last_new_create_uicode { get; set; } = null;

  
       
        /// <summary>
        /// 打印模板文件夹（打印文件不唯一） 顶层key是 打印总规格  ；key= HCountxVCount
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, List<uiitem_base>> curr_print_tmplt_lst { get; set; }
        /// <summary>
        /// 拍摄模板文件夹（打印文件不唯一） 
        /// </summary>
        [JsonIgnore]
        public List<uiitem_base> curr_phoing_tmplt_lst { get; set; }

        /// <summary>
        /// 打印活动配置文件
        /// </summary>
        [JsonIgnore]
        public uiitem_base curr_print_tmplt { get; set; }

        /// <summary>
        /// 拍摄活动配置文件
        /// </summary>
        [JsonIgnore]
        public uiitem_base curr_phoing_tmplt { get; set; }

        /// <summary>
        /// The setter clamps: setting 0 or -2 stores 1, while 4 is stored as 4. The backing field
        /// starts at 1.
        /// </summary>
        public int curr_print_count
        {
            get
            {
                return _curr_print_count;
            }

            set
            {
                if(value<=0)
                {
                    _curr_print_count = 1;
                    return;
                }
                _curr_print_count = value;
            }
        }

        /// <summary>
        /// Uses the same clamp as curr_print_count, applied separately. The backing field starts at
        /// 3, and the two counts are stored independently.
        /// </summary>
        public int curr_print_count_max
        {
            get
            {
                return _curr_print_count_max;
            }

            set
            {
                if (value <= 0)
                {
                    _curr_print_count_max = 1;
                    return;
                }
                _curr_print_count_max = value;
            }
        }

        /// <summary>
        /// With internal setters, only code in this assembly can assign these delegates. Other code
        /// can still read and invoke them.
        /// </summary>
        public Action<int> Action_Aigc_Group_Finish { get; internal set; }
        public Action Action_Aigc_Done_CountChange { get; internal set; }
        public string curr_ephoto_phonumb { get; internal set; } = null;

        /// <summary>
        /// Backing fields for the two print-count properties. Writing them directly skips the clamp
        /// to 1.
        /// </summary>
        private int _curr_print_count = 1;
        private int _curr_print_count_max = 3;

        /// <summary>
        /// Starts as black with full alpha, since Color.FromRgb always sets alpha to 255.
        /// </summary>
        [JsonIgnore]
        public System.Windows.Media.Color curr_drawing_pencolor = System.Windows.Media.Color.FromRgb(0,0,0);
        /// <summary>
        /// 使用授权设备
        /// </summary>
        /// <returns></returns>
        /// 
        [JsonIgnore]
        public AuthDeviceInfo AuthDeviceInfo { get; set; }

        [JsonIgnore]
        public AuthDeviceInfo AuthDeviceInfo_Init { get; set; }



        [JsonIgnore]
        public PSolu DefaultSolution { get; set; }

        [JsonIgnore]
        public Style Stl_Button_FrameworkElement { get; set; }



        private Dictionary<string, string> _CurrEleImgDict = new Dictionary<string, string>();

        /// <summary>
        /// 分辨率1
        /// </summary>
        public Size curr_pho_size_1_init { get; set; } = new Size();
        /// <summary>
        /// 分辨率2
        /// 照片镜像翻转，物理上为90度旋转，因此实际的分辨率为 宽高对调
        /// </summary>
        public Size curr_live_size_2_after_rotateflip { get; set; } = new Size();
        /// <summary>
        /// 分辨率3
        /// </summary>
        public Size curr_pho_size_3_after_cut { get; set; } = new Size();

        public Size curr_live_size_1_init { get; set; } = new Size();

        /// <summary>
        /// Defaults to the root of drive E. Nothing here checks that the folder exists.
        /// </summary>
        public string dir_phohist = "E:\\";


        /// <summary>
        /// 拿方案编码
        /// </summary>
        public string curr_slt_solucode { get; set; } = null;

        /// <summary>
        /// 录音动作
        /// </summary>
        public RecordingType curr_recording_type { get; set; }


        /// <summary>
        /// Unlike the file_ properties below, this path is not cached. Every read rebuilds the
        /// string, checks the folder and creates cache-assets under the base directory if it is
        /// missing. The plain concatenation relies on BaseDirectory ending with a directory
        /// separator.
        /// </summary>
        public string dir_cache_assets
        {
            get {
                string curr_dir_cache_assets = AppDomain.CurrentDomain.BaseDirectory + "cache-assets";
                if (!Directory.Exists(curr_dir_cache_assets))
                {
                    Directory.CreateDirectory(curr_dir_cache_assets);

                }
                return curr_dir_cache_assets;
            }
        }
        /*cache-task用于上传临时任务存储*/
        public string file_task_upload
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_file_task_upload))
                {
                    var curr_file_task_upload = AppDomain.CurrentDomain.BaseDirectory + "cache-task";
                    if (!Directory.Exists(curr_file_task_upload))
                    {
                        Directory.CreateDirectory(curr_file_task_upload);

                    }
                    _file_task_upload = System.IO.Path.Combine(curr_file_task_upload, "upload.task");
                }
                return _file_task_upload;
            }
        }
        private string _file_task_upload;


        /*cache-cfg用于本地保存配置信息*/
        public string file_localsett_cam
        {
            // Follows the same pattern as file_task_upload, in the shared cache-cfg folder. Each
            // cache-cfg property creates that folder on its own first read, so any of them may be
            // read first.
            get
            {
                if (string.IsNullOrWhiteSpace(_file_localsett_cam))
                {
                    var curr_file_localsett_cam = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg";
                    if (!Directory.Exists(curr_file_localsett_cam))
                    {
                        Directory.CreateDirectory(curr_file_localsett_cam);

                    }
                    _file_localsett_cam = System.IO.Path.Combine(curr_file_localsett_cam, "cam.set");
                }
                return _file_localsett_cam;
            }
        }

        /// <summary>
        /// Resolves to cache-cfg\fname.set and is cached the same way as file_localsett_cam.
        /// </summary>
        public string file_localsett_filename
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_file_localsett_filename))
                {
                    var curr_file_localsett_filename = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg";
                    if (!Directory.Exists(curr_file_localsett_filename))
                    {
                        Directory.CreateDirectory(curr_file_localsett_filename);

                    }
                    _file_localsett_filename = System.IO.Path.Combine(curr_file_localsett_filename, "fname.set");
                }
                return _file_localsett_filename;
            }
        }

        /// <summary>
        /// Resolves to cache-cfg\lock.set and is cached the same way as file_localsett_cam.
        /// </summary>
        public string file_localset_lock
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_file_localset_lock))
                {
                    var curr_file_localsett_filename = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg";
                    if (!Directory.Exists(curr_file_localsett_filename))
                    {
                        Directory.CreateDirectory(curr_file_localsett_filename);

                    }
                    _file_localset_lock = System.IO.Path.Combine(curr_file_localsett_filename, "lock.set");
                }
                return _file_localset_lock;
            }
        }


        /// <summary>
        /// Resolves to cache-cfg\watch.set and is cached the same way as file_localsett_cam.
        /// </summary>
        public string file_localset_watchdir
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_file_localset_watchdir))
                {
                    var curr_file_localsett_filename = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg";
                    if (!Directory.Exists(curr_file_localsett_filename))
                    {
                        Directory.CreateDirectory(curr_file_localsett_filename);

                    }
                    _file_localset_watchdir = System.IO.Path.Combine(curr_file_localsett_filename, "watch.set");
                }
                return _file_localset_watchdir;
            }
        }


        /// <summary>
        /// Resolves to cache-cfg\prt.set and is cached the same way as file_localsett_cam.
        /// </summary>
        public string file_localsett_printer
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_file_localsett_printer))
                {
                    var curr_file_localsett_printer = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg";
                    if (!Directory.Exists(curr_file_localsett_printer))
                    {
                        Directory.CreateDirectory(curr_file_localsett_printer);

                    }
                    _file_localsett_printer = System.IO.Path.Combine(curr_file_localsett_printer, "prt.set");
                }
                return _file_localsett_printer;
            }
        }
        public string file_localsett_upload
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_file_localsett_upload))
                {
                    var curr_file_localsett_upload = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg";
                    if (!Directory.Exists(curr_file_localsett_upload))
                    {
                        Directory.CreateDirectory(curr_file_localsett_upload);
                    }
                    _file_localsett_upload = System.IO.Path.Combine(curr_file_localsett_upload, "upload.set");
                }
                return _file_localsett_upload;
            }
        }


        /// <summary>
        /// Resolves to cache-cfg\srvlocal.set and is cached the same way as file_localsett_cam.
        /// </summary>
        public string file_localset_svr_local
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_file_localset_svr_local))
                {
                    var curr_file_localset_svr_local = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg";
                    if (!Directory.Exists(curr_file_localset_svr_local))
                    {
                        Directory.CreateDirectory(curr_file_localset_svr_local);

                    }
                    _file_localset_svr_local = System.IO.Path.Combine(curr_file_localset_svr_local, "srvlocal.set");
                }
                return _file_localset_svr_local;
            }
        }


        /// <summary>
        /// Auto-property with no default, so it is null until assigned.
        /// </summary>
        public string file_last_sign { get; set; }


        /// <summary>
        /// Each field stays null until its property's first read fills it.
        /// string.IsNullOrWhiteSpace also treats an empty or blank value as unset, so such a value
        /// gets rebuilt on the next read.
        /// </summary>
        string _file_localsett_cam;
        string _file_localsett_filename;
        string _file_localset_lock;
        string _file_localset_watchdir;
        string _file_localsett_printer;
        string _file_localsett_upload;
        string _file_localset_svr_local;

        List<PrintParamInfo> _pho_group_set_prt = null;


        [JsonIgnore]
        public List<PrintParamInfo> pho_group_set_prt
        {
            // Replaces null with an empty list on read, so after any read the property is non-null
            // even if null was assigned.
            get {
                if (_pho_group_set_prt==null)
                {
                    _pho_group_set_prt = new List<PrintParamInfo>();
                }
                return _pho_group_set_prt;
            }
        set
        {
            _pho_group_set_prt = value;
        }

         }


        [JsonIgnore]
        public PrintParamInfo pho_group_set_prt_curr
        {
            get {
                // With no print settings, every read deserializes a new default object: a 4 by 6
                // paper size, zero margins, fit to paper, print count 1 up to 10, and photypes 1
                // to 6. Changes made to that returned object are therefore lost on the next read.
                if (pho_group_set_prt == null || pho_group_set_prt.Count == 0)
                {
                    return Newtonsoft.Json.JsonConvert.DeserializeObject< PrintParamInfo> ("{\"id\":\"9f0cc51b-4463-4aab-8377-beb44e1d4186\",\"img_file_path\":null,\"printer_name\":\"Microsoft Print to PDF\",\"solu_name\":\"Common\",\"printer_type\":0,\"paper_size_hor\":{\"len\":4.0,\"len_unit\":2},\"paper_size_ver\":{\"len\":6.0,\"len_unit\":2},\"paper_margin_left\":{\"len\":0.0,\"len_unit\":0},\"paper_margin_top\":{\"len\":0.0,\"len_unit\":0},\"paper_margin_right\":{\"len\":0.0,\"len_unit\":0},\"paper_margin_bottom\":{\"len\":0.0,\"len_unit\":0},\"content_fit_to_paper_int\":0,\"content_fit_to_paper\":true,\"content_align_hor\":1,\"content_align_ver\":1,\"printer_dpi\":null,\"isLandscape\":null,\"paper_size_type\":1,\"print_default_count\":1,\"print_max_count\":10,\"print_enable\":true,\"disable_dnp_sdk_cmd\":true,\"cut_enable\":true,\"is_white_do\":true,\"print_rst_count\":0,\"adapt_to_photypes\":[1,2,3,4,5,6],\"isCommon\":true}");
                }
                else
                {
                    // The last matching entry wins. With entries A listing {1,2} and B listing
                    // {2,3}, and curr_photype numbered 2, B is returned. Entries whose
                    // adapt_to_photypes is null are skipped, and if no entry lists the current
                    // type the result is null.
                    return pho_group_set_prt.LastOrDefault(a => a.adapt_to_photypes != null && a.adapt_to_photypes.Contains(curr_photype));
                }            
             }
           
        }



        /// <summary>
        /// This field and the four settings objects below share one pattern: a null backing field
        /// is replaced by a new default instance on read. So these getters never return null, and
        /// assigning null just resets the object to defaults on the next read.
        /// </summary>
        PhotoApp.WatchDirInfo _pho_group_set_watchdir = null;

        [JsonIgnore]
        public PhotoApp.WatchDirInfo pho_group_set_watchdir
        {
            get {
                if (_pho_group_set_watchdir == null)
                {
                    _pho_group_set_watchdir = new PhotoApp.WatchDirInfo();
                }
                return _pho_group_set_watchdir;

            }
            set
            {
                _pho_group_set_watchdir = value;
            }
        }
        PhotoApp.PhoGroupInfo _pho_group_set_filename;

        public PhotoApp.PhoGroupInfo pho_group_set_filename
        {
            get {
                if (_pho_group_set_filename == null)
                {
                    _pho_group_set_filename = new PhotoApp.PhoGroupInfo();
                }
                return _pho_group_set_filename;
            }
            set
            {
                _pho_group_set_filename = value;
            }
        }

        PhotoApp.CfgUploadInfo _pho_group_set_upload;

        public PhotoApp.CfgUploadInfo pho_group_set_upload
        {
            get {
                if (_pho_group_set_upload == null)
                {
                    _pho_group_set_upload = new PhotoApp.CfgUploadInfo();
                }
                return _pho_group_set_upload;

            }
            set
            {
                _pho_group_set_upload = value;
            }
        }


        PhotoApp.AppLockInfo _pho_group_set_lock;

        public PhotoApp.AppLockInfo pho_group_set_lock
        {
            get {
                if (_pho_group_set_lock == null)
                {
                    _pho_group_set_lock = new PhotoApp.AppLockInfo();
                }
                return _pho_group_set_lock;

            }
            set
            {
                _pho_group_set_lock = value;
            }
        }



        PhotoApp.CfgOther _pho_group_set=null;

        public PhotoApp.CfgOther pho_group_set
        {
            get {
                if (_pho_group_set == null)
                {
                    _pho_group_set = new PhotoApp.CfgOther();
                }
                return _pho_group_set;

            }
            set
            {
                _pho_group_set = value;
            }
        }

        /// <summary>
        /// Computed once from the primary screen width as width / 1920 * 1.5, formatted to one
        /// decimal place, converted by StaticTool.ValDb, then raised to at least 1. A 1920-pixel
        /// screen gives "1.5" and a 3840-pixel screen "3.0". A 1024-pixel screen gives "0.8", which
        /// Math.Max lifts to 1.
        /// </summary>
        public double img_decode_scl {
            
            get 
            {
                // -1 marks the value as not yet computed. If the calculation throws, the exception
                // is swallowed, the field keeps -1, this read returns -1 and the next read tries
                // again.
                if (_img_decode_scl == -1)//1600,900
                {
                    try
                    {
                        _img_decode_scl = StaticTool.ValDb((Screen.PrimaryScreen.Bounds.Width / 1920.0*1.5).ToString("0.0"));
                      
                        _img_decode_scl = Math.Max(1, _img_decode_scl);
                    }
                    catch (Exception)
                    {

                    }
                }
                return _img_decode_scl;

            } 
        }
        private double _img_decode_scl =-1;
        /// <summary>
        /// 当前合成文件名
        /// </summary>
        public string curr_pho_merge_file { get; set; } = null;


        public pho_type curr_photype
        {
            get
            {
                return _curr_photype;
            }
            set
            {
                _curr_photype = value;//0 1 2 3 4 5
                // Copies the type into key_val_dict as the text of the enum's hash code, which for
                // an int-based enum is its numeric value. The indexer overwrites any earlier entry
                // instead of throwing on a duplicate key.
                key_val_dict["curr_photype"] = value.GetHashCode().ToString();
            }
        }
        /// <summary>
        /// Public field, so assigning it directly changes the photo type without updating
        /// key_val_dict. It starts as pho_type.AIZP.
        /// </summary>
        public pho_type _curr_photype = pho_type.AIZP;


        /// <summary>
        /// Internal, starts empty, and is excluded from JSON output.
        /// </summary>
        [JsonIgnore]
        internal List<System.Windows.UIElement> uipage_last = new List<System.Windows.UIElement>();


        /// <summary>
        /// 当前 批量任务ID     
        /// </summary>
        public string curr_group_uid = Guid.NewGuid().ToString();

        public bool KeyListenGo = true;


        public string plat_qr_cr_fore = "255,0,0,0";

        public string plat_qr_cr_back = "255,255,255,255";
        public string plat_text_cr_fore = "255,0,0,0";

        public string plat_text_cr_back = "255,255,255,255";

        /// <summary>
        /// Wraps the public field _isFirstAiGcResult, so writes through either one change the same
        /// value.
        /// </summary>
        public bool isFirstAiGcResult
        {
            get
            {
                return _isFirstAiGcResult;
            }

            set
            {
                _isFirstAiGcResult = value;
            }
        }
    }




}
