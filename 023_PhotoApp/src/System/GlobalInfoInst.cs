/*
 * Holds the process-wide runtime state of the photo app in one partial class: capture sizes and
 * group dictionaries, print settings, AI generation bookkeeping, payment ids and drawing settings.
 * Most reference-typed settings are created lazily on first read, so callers get a fresh default
 * object instead of null, even after assigning null. Each file-path property builds its path under
 * the application base directory on first read, creating the folder at that point, and then caches
 * the path. Public members without JsonIgnore can be written by Newtonsoft.Json, while callbacks,
 * device handles, templates and UI objects are kept out. Only the AI image layer dictionary is
 * guarded by a lock; the other collections have no synchronization here.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using PhotoApp;
using PhotoApp.Enums;
using PhotoApp.Tool;
using Newtonsoft.Json;
using CameraControl.Devices;

namespace System
{
    public partial class GlobalInfoInst
    {

        /// <summary>
        /// 流程状态
        /// </summary>
        [JsonIgnore]
        public Action ContextProcessStateChangeAction;



        /// <summary>
        /// 每台机型唯一标识
        /// </summary>
        public string _uid;
        /// <summary>
        /// Reading generates and stores a new GUID string whenever the stored id is null, empty or
        /// whitespace, so the first read fixes the id and later reads return the same value;
        /// assigning an empty string makes the next read create a fresh one.
        /// </summary>
        public string uid { set { if (value != _uid) { _uid = value; } } get { if (string.IsNullOrWhiteSpace(_uid)) { _uid = Guid.NewGuid().ToString();  } return _uid; } }

        private LocalCfgInfo _curr_localcfg = null;

        #region 当前视频录制参数
        public Dictionary<int, string> CurrVideoGroupDict_Large = new Dictionary<int, string>();
        public Dictionary<int, string> CurrPhoGroupDict_Large = new Dictionary<int, string>();
        public Dictionary<int, string> CurrPhoGroupDict_Small = new Dictionary<int, string>();
        public Dictionary<int, string> CurrPhoGroupDict_Beauty_Large = new Dictionary<int, string>();
        public Dictionary<int, string> CurrPhoGroupDict_Beauty_Small = new Dictionary<int, string>();

        public System.Drawing.Size curr_pho_size_3_after_cut { get; set; }
        public System.Drawing.Size curr_pho_size_1_init { get; set; }
        public System.Drawing.Size curr_live_size_2_after_rotateflip { get; set; }
        public System.Drawing.Size curr_live_size_1_init { get; set; }
        #endregion

        public string curr_slt_solucode { get; set; }


        //当前片宋生片的照片集的索引
        public int _curr_pho_idx = -1;
        public int curr_pho_idx
        {
            // The setter publishes two asynchronous PIdxChange messages: "pho_idx_changed" only
            // when the value differs, then "pho_idx_set" on every assignment. Example: assigning 2
            // when the index is already 2 publishes only pho_idx_set; assigning 3 publishes both,
            // changed first.
            set
            {
                if (value != _curr_pho_idx)
                {
                    _curr_pho_idx = value;
                    MsgManager.PublishMsgAsyn(PhotoApp.Enums.PubMsgType.PIdxChange, "pho_idx_changed");
                }
                MsgManager.PublishMsgAsyn(PhotoApp.Enums.PubMsgType.PIdxChange, "pho_idx_set");
            }
            get
            {
                return _curr_pho_idx;
            }
        }


        public string ErrorMsg { set; get; }
        private int _ErrorType = 0;

        /// <summary>
        /// 1震动
        /// </summary>
        public int ErrorType { set { if (value != _ErrorType) { _ErrorType = value; } } get { return _ErrorType; } }

        /// <summary>
        /// The process state starts as AigcDoing, and the setter stores any value directly without
        /// comparing it to the current one.
        /// </summary>
        private ContextProcessState _ContextProcessState = ContextProcessState.AigcDoing;
        public ContextProcessState ContextProcessState
        {
            get
            {
                return _ContextProcessState;
            }
            set
            {
                _ContextProcessState = value;
            }
        }

        /// <summary>
        /// Raw image bytes are excluded from JSON so they are not serialized with the rest of the
        /// state.
        /// </summary>
        [JsonIgnore]
        public byte[] pic_last_in_video { get; set; }

        public string Curr_ImgPath_Face { get; set; }

        public string curr_adjust_uicode { get; set; }

        public string Curr_ImgPath_Qr { get; set; }

        public string Curr_ImgPath_PhoHistOne { get; set; }


        /// <summary>
        /// 从config里摘出来的模版，用于适配大小,预览图,直接打印
        /// </summary>
        //当前的 大,小,2寸 模板且根据拍摄类型进行 换样式  string= Square  vertical  LongImg
        [JsonIgnore]
        public Dictionary<string, List<uiitem_base>> curr_print_tmplt_lst { get; set; }
        [JsonIgnore]
        public List<uiitem_base> curr_phoing_tmplt_lst { get; set; }

        [JsonIgnore]
        public uiitem_base curr_print_tmplt { get; set; }

        [JsonIgnore]
        public uiitem_base curr_phoing_tmplt { get; set; }

        private int _curr_print_count = 1;
        /// <summary>
        /// 当前要打印的份数
        /// </summary>
        public int curr_print_count
        {
            set
            {
                // Values of zero or below are stored as 1, so the count is never less than 1:
                // assigning 0 or -2 gives 1, assigning 5 gives 5. The count is not compared with
                // curr_print_count_max here.
                if (value <= 0) _curr_print_count = 1;
                else _curr_print_count = value;
            }
            get
            {
                return _curr_print_count;
            }
        }
        private int _curr_print_count_max = 3;
        /// <summary>
        /// 允许打印最大份数 现默认为3
        /// </summary>
        public int curr_print_count_max
        {
            // Uses the same clamping as the print count: non-positive input becomes 1, so the
            // default of 3 can only be replaced by a value of at least 1.
            set
            { if (value <= 0) _curr_print_count_max = 1; else _curr_print_count_max = value; }
            get
            { return _curr_print_count_max; }
        }

        //设备相关的设置及绑定
        public int curr_phocount = -1;
        //数码相机连接入口
        [JsonIgnore]
        public AuthDeviceInfo AuthDeviceInfo { set; get; }
        [JsonIgnore]
        public AuthDeviceInfo AuthDeviceInfo_Init { set; get; }

        //当前边框绑定
        [JsonIgnore]
        public PSolu DefaultSolution { set; get; }


        /// <summary>
        /// 图形底色相关          
        /// </summary>
        [JsonIgnore]
        public System.Windows.Style Stl_Button_FrameworkElement { set; get; }

        private Dictionary<string, string> _CurrEleImgDict = new Dictionary<string, string>();

        [JsonIgnore]
        public Dictionary<string, string> CurrEleImgDict
        { get { return _CurrEleImgDict; } set { _CurrEleImgDict = value; } }

        /// <summary>
        /// 当前相机集合
        /// </summary>
        [JsonIgnore]
        public List<ICameraDevice> curr_camera_lst { get; set; }

        /// <summary>
        /// A null backing field is replaced by a new LocalCfgInfo on read, so this getter never
        /// returns null.
        /// </summary>
        public LocalCfgInfo curr_localcfg { set { _curr_localcfg = value; } get { if (_curr_localcfg == null) _curr_localcfg = new LocalCfgInfo(); return _curr_localcfg; } }



        private string _file_task_upload = null;
        public string file_task_upload
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_file_task_upload))
                {
                    // Debug.WriteLine is compiled only into builds that define DEBUG, so release
                    // builds skip this output.
                    System.Diagnostics.Debug.WriteLine(AppDomain.CurrentDomain.BaseDirectory);
                    string dira = System.AppDomain.CurrentDomain.BaseDirectory + "cache-task";
                    if (!Directory.Exists(dira)) Directory.CreateDirectory(dira);
                    _file_task_upload = Path.Combine(dira, "upload.task");
                }
                return _file_task_upload;
            }
        }





        /// <summary>
        /// Builds the cam.set path under cache-cfg and caches it on first read, in the same way as
        /// the upload task file. The cache-cfg folder is shared by the settings files that follow.
        /// </summary>
        private string _file_localsett_cam = null;
        public string file_localsett_cam {
            get {
                if (string.IsNullOrWhiteSpace(_file_localsett_cam)) {
                    string dira = System.AppDomain.CurrentDomain.BaseDirectory + "cache-cfg";
                    if (!Directory.Exists(dira)) Directory.CreateDirectory(dira);
                    _file_localsett_cam = Path.Combine(dira, "cam.set");
                }
                return _file_localsett_cam;
            }
        }



        /// <summary>
        /// fname.set lives in the same cache-cfg folder. Each of these properties checks and
        /// creates the folder on its own, so whichever one is read first creates it.
        /// </summary>
        private string _file_localsett_filename = null;
        public string file_localsett_filename {
            get {
                if (string.IsNullOrWhiteSpace(_file_localsett_filename)) {
                    string dira = System.AppDomain.CurrentDomain.BaseDirectory + "cache-cfg";
                    if (!Directory.Exists(dira)) Directory.CreateDirectory(dira);
                    _file_localsett_filename = Path.Combine(dira, "fname.set");
                }
                return _file_localsett_filename;
            }
        }



        /// <summary>
        /// lock.set follows the same pattern; once cached, the path is returned even if the folder
        /// is deleted later.
        /// </summary>
        private string _file_localset_lock = null;
        public string file_localset_lock {
            get {
                if (string.IsNullOrWhiteSpace(_file_localset_lock)) {
                    string dira = System.AppDomain.CurrentDomain.BaseDirectory + "cache-cfg";
                    if (!Directory.Exists(dira)) Directory.CreateDirectory(dira);
                    _file_localset_lock = Path.Combine(dira, "lock.set");
                }
                return _file_localset_lock;
            }
        }


        /// <summary>
        /// watch.set uses the same lazily built, cached cache-cfg path.
        /// </summary>
        private string _file_localset_watchdir = null;
        public string file_localset_watchdir {
            get {
                if (string.IsNullOrWhiteSpace(_file_localset_watchdir)) {
                    string dira = System.AppDomain.CurrentDomain.BaseDirectory + "cache-cfg";
                    if (!Directory.Exists(dira)) Directory.CreateDirectory(dira);
                    _file_localset_watchdir = Path.Combine(dira, "watch.set");
                }
                return _file_localset_watchdir;
            }
        }

        /// <summary>
        /// prt.set uses the same lazily built, cached cache-cfg path.
        /// </summary>
        private string _file_localsett_printer = null;
        public string file_localsett_printer {
            get {
                if (string.IsNullOrWhiteSpace(_file_localsett_printer)) {
                    string dira = System.AppDomain.CurrentDomain.BaseDirectory + "cache-cfg";
                    if (!Directory.Exists(dira)) Directory.CreateDirectory(dira);
                    _file_localsett_printer = Path.Combine(dira, "prt.set");
                }
                return _file_localsett_printer;
            }
        }

        /// <summary>
        /// upload.set sits in cache-cfg and is a separate file from upload.task in cache-task,
        /// which file_task_upload returns.
        /// </summary>
        private string _file_localsett_upload = null;
        public string file_localsett_upload {
            get {
                if (string.IsNullOrWhiteSpace(_file_localsett_upload)) {
                    string dira = System.AppDomain.CurrentDomain.BaseDirectory + "cache-cfg";
                    if (!Directory.Exists(dira)) Directory.CreateDirectory(dira);
                    _file_localsett_upload = Path.Combine(dira, "upload.set");
                }
                return _file_localsett_upload;
            }
        }

        /// <summary>
        /// srvlocal.set uses the same lazily built, cached cache-cfg path.
        /// </summary>
        private string _file_localset_svr_local = null;
        public string file_localset_svr_local {
            get {
                if (string.IsNullOrWhiteSpace(_file_localset_svr_local)) {
                    string dira = System.AppDomain.CurrentDomain.BaseDirectory + "cache-cfg";
                    if (!Directory.Exists(dira)) Directory.CreateDirectory(dira);
                    _file_localset_svr_local = Path.Combine(dira, "srvlocal.set");
                }
                return _file_localset_svr_local;
            }
        }

        /// <summary>
        /// Unlike the cached paths, this checks for and creates cache-assets on every read. It
        /// returns the folder path itself, with no file name.
        /// </summary>
        public string dir_cache_assets {
            get {
                    string dira = System.AppDomain.CurrentDomain.BaseDirectory + "cache-assets";
                    if (!Directory.Exists(dira)) Directory.CreateDirectory(dira);
                    return dira;
            }
        }

        /// <summary>
        /// 当前输出文件 合拼的输出文件
        /// </summary>
        public string curr_pho_merge_file { get; set; }


        /// <summary>
        /// 用于保存批次 打印设置项
        /// 如果为空则采用默认配置
        /// </summary>
        private List<PrintParamInfo> _pho_group_set_prt = null;
        [JsonIgnore]
        public List<PrintParamInfo> pho_group_set_prt
        {
            set
            {
                _pho_group_set_prt = value;
            }
            get
            {
                // A read creates an empty list when the field is null, so the null test in
                // pho_group_set_prt_curr can never be true through this getter; only Count decides
                // which branch runs.
                if (_pho_group_set_prt == null) _pho_group_set_prt = new List<PrintParamInfo>();
                return _pho_group_set_prt;
            }
        }
        /// <summary>
        /// 当前批次可用的  打印设置项
        /// </summary>
        [JsonIgnore]
        public PrintParamInfo pho_group_set_prt_curr
        {
            get
            {
                var set_list = this.pho_group_set_prt;
                // With no entries, a built-in JSON default is deserialized on each read. Every
                // call therefore returns a separate object, and changes made to it are not kept.
                if (set_list == null || set_list.Count == 0) return Newtonsoft.Json.JsonConvert.DeserializeObject<PrintParamInfo>(@"{""id"":""9f0cc51b-4463-4aab-8377-beb44e1d4186"",""img_file_path"":null,""printer_name"":""Microsoft Print to PDF"",""solu_name"":""Common"",""printer_type"":0,""paper_size_hor"":{""len"":4.0,""len_unit"":2},""paper_size_ver"":{""len"":6.0,""len_unit"":2},""paper_margin_left"":{""len"":0.0,""len_unit"":0},""paper_margin_top"":{""len"":0.0,""len_unit"":0},""paper_margin_right"":{""len"":0.0,""len_unit"":0},""paper_margin_bottom"":{""len"":0.0,""len_unit"":0},""content_fit_to_paper_int"":0,""content_fit_to_paper"":true,""content_align_hor"":1,""content_align_ver"":1,""printer_dpi"":null,""isLandscape"":null,""paper_size_type"":1,""print_default_count"":1,""print_max_count"":10,""print_enable"":true,""disable_dnp_sdk_cmd"":true,""cut_enable"":true,""is_white_do"":true,""print_rst_count"":0,""adapt_to_photypes"":[1,2,3,4,5,6],""isCommon"":true}");
                else {
                    // With at least one entry, the list contents are not used. Instead, settings
                    // are looked up in PrintPool under the name that FileNameHelper.GetFmtName
                    // produces for the curr-ai-style-param-name key, with this instance passed in
                    // to resolve it.
                    var p = PrintPool.get_print_param_info(FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}", "", this), false);
                    return p;
                }
            }
        }


        private WatchDirInfo _pho_group_set_watchdir = null;
        [JsonIgnore]
        public WatchDirInfo pho_group_set_watchdir
        {
            set
            {
                _pho_group_set_watchdir = value;
            }
            get
            {
                // A null field gets a new WatchDirInfo on read, so callers can use its members
                // without null checks.
                if (_pho_group_set_watchdir == null) _pho_group_set_watchdir = new WatchDirInfo();
                return _pho_group_set_watchdir;
            }
        }

        /// <summary>
        /// Unlike the watch-dir setting, this property and the three after it have no JsonIgnore,
        /// so they are included when this object is serialized.
        /// </summary>
        private PhoGroupInfo _pho_group_set_filename = null;
        public PhoGroupInfo pho_group_set_filename
        {
            set
            {
                _pho_group_set_filename = value;
            }
            get
            {
                // A null field gets a new PhoGroupInfo on read.
                if (_pho_group_set_filename == null) _pho_group_set_filename = new PhoGroupInfo();
                return _pho_group_set_filename;
            }
        }
        private CfgUploadInfo _pho_group_set_upload = null;
        public CfgUploadInfo pho_group_set_upload
        {
            set
            {
                _pho_group_set_upload = value;
            }
            get
            {
                // A null field gets a new CfgUploadInfo on read.
                if (_pho_group_set_upload == null) _pho_group_set_upload = new CfgUploadInfo();
                return _pho_group_set_upload;
            }
        }
        private AppLockInfo _pho_group_set_lock = null;
        public AppLockInfo pho_group_set_lock
        {
            set
            {
                _pho_group_set_lock = value;
            }
            get
            {
                // A null field gets a new AppLockInfo on read.
                if (_pho_group_set_lock == null) _pho_group_set_lock = new AppLockInfo();
                return _pho_group_set_lock;
            }
        }
        private CfgOther _pho_group_set = null;
        public CfgOther pho_group_set
        {
            set
            {
                _pho_group_set = value;
            }
            get
            {
                // A null field gets a new CfgOther on read.
                if (_pho_group_set == null) _pho_group_set = new CfgOther();
                return _pho_group_set;
            }
        }


        /// <summary>
        /// Computed once: the primary screen width is divided by 1920, multiplied by 1.5, formatted
        /// to one decimal, converted with StaticTool.ValDb and raised to at least 1. Example: width
        /// 1920 gives the text "1.5", and width 1024 gives "0.8", which Math.Max lifts to 1. If
        /// anything throws before the field is assigned, it stays -1 and the whole computation runs
        /// again on the next read.
        /// </summary>
        public double img_decode_scl { get { if (_img_decode_scl == -1) { try { _img_decode_scl = StaticTool.ValDb((System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / 1920.0 * 1.5).ToString("0.0")); _img_decode_scl = Math.Max(1, _img_decode_scl); } catch (Exception) { } } return _img_decode_scl; } }
        /// <summary>
        /// -1 marks the scale as not yet computed.
        /// </summary>
        double _img_decode_scl = -1;

        public string file_last_sign { set; get; }
        public RecordingType curr_recording_type { set; get; }

        public string last_new_create_uicode { set; get; }
        [JsonIgnore]
        internal List<UIElement> uipage_last = new List<UIElement>();


        //当前拍摄设备类型类型
        public Camera_Type Curr_Camera_Type = Camera_Type.USB;
        //相机或键盘进入标识
        public TakeArea_Type Curr_TakeArea_Type = TakeArea_Type.Auto;


        public Dictionary<string, int> counter_add_val_dict = new Dictionary<string, int>();
        public Dictionary<string, int> counter_base_val_dict = new Dictionary<string, int>();

        /// <summary>
        /// Besides other uses, the curr_photype setter writes to this dictionary under the key
        /// curr_photype_global.
        /// </summary>
        public Dictionary<string, string> key_val_dict = new Dictionary<string, string>();

        public List<string> gc_task_ele_queue_dict = new List<string>();
        public List<string> gc_task_ele_queue_dict_init = new List<string>();

        public Dictionary<int, bool> layoutidx_alltaskdone_dict = new Dictionary<int, bool>();
        public Dictionary<int, bool> layoutidx_aitaskexists_dict = new Dictionary<int, bool>();

        public string dir_phohist = "E:\\";
        public bool KeyListenGo = true;

        public bool isFirstAiGcResult { get { return _isFirstAiGcResult; } set { _isFirstAiGcResult = value; } }
        public bool _isFirstAiGcResult = true;


        public string curr_aigc_taskuid { get { return _curr_aigc_taskuid; } set { _curr_aigc_taskuid = value; } }
        public string _curr_aigc_taskuid;

        /// <summary>
        /// The two AI callbacks can be set only from inside this assembly and are excluded from
        /// JSON.
        /// </summary>
        [JsonIgnore]
        public Action<int> Action_Aigc_Group_Finish { get; internal set; }
        [JsonIgnore]
        public Action Action_Aigc_Done_CountChange { get; internal set; }


        /// <summary>
        /// 一段了ai任务后，接收绘画任务返回结果的key，轮询开始时，遍历此key，把已经取得的结果，从中移除
        /// 放入不同的临时文件下边
        /// key aireturn值
        /// value 结果文件
        /// </summary>
        public List<string> thead_loop_receive_aigc_reuslt_keys = new List<string>();


        /// <summary>
        /// key aireturn值
        /// value 结果文件
        /// </summary>
        public Dictionary<string, string> thead_loop_receive_aigc_reuslt_keys_url_localfile = new Dictionary<string, string>();
        /// <summary>
        /// aikey
        ///  长时间未返回的会被移除掉
        /// </summary>
        public Dictionary<string, DateTime> thead_loop_receive_aigc_reuslt_keys_time = new Dictionary<string, DateTime>();


        /// <summary>
        /// 各 slot 的 AI 分镜
        /// key=slot value=分镜列表
        /// </summary>
        public Dictionary<string, List<AiImageLayer>> ai_image_layers_by_slot { get; set; } = new Dictionary<string, List<AiImageLayer>>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Guards ai_image_layers_by_slot in SetAiImageLayers and GetAiImageLayersSnapshot. Code
        /// that reaches the dictionary directly through its public property does not take this
        /// lock.
        /// </summary>
        [JsonIgnore]
        private readonly object ai_image_layers_locker = new object();

        public void SetAiImageLayers(string slotKey, IEnumerable<AiImageLayer> layers)
        {
            // A null, empty or whitespace slot key is ignored and nothing changes.
            if (string.IsNullOrWhiteSpace(slotKey)) return;
            lock (ai_image_layers_locker)
            {
                // A null sequence counts as empty and null layers are dropped. Each remaining
                // layer is copied field by field into a new AiImageLayer, so later changes to the
                // caller's objects do not reach the stored list.
                var copy = (layers ?? Enumerable.Empty<AiImageLayer>())
                    .Where(l => l != null)
                    .Select(l => new AiImageLayer { Url = l.Url, W = l.W, H = l.H, Top = l.Top, Left = l.Left, Index = l.Index, LocalPath = l.LocalPath })
                    .ToList();
                // An empty result removes the slot instead of storing an empty list, so a slot
                // either has layers or is absent. The default dictionary compares keys with
                // OrdinalIgnoreCase, so "Main" and "main" refer to the same slot.
                if (copy.Count == 0) ai_image_layers_by_slot.Remove(slotKey);
                else ai_image_layers_by_slot[slotKey] = copy;
            }
        }

        public Dictionary<string, List<AiImageLayer>> GetAiImageLayersSnapshot()
        {
            lock (ai_image_layers_locker)
            {
                // Returns a deep copy built under the lock: a new dictionary with a
                // case-insensitive comparer, new lists and new layer objects. Callers can iterate
                // or change it while other threads call SetAiImageLayers.
                return ai_image_layers_by_slot.ToDictionary(
                    kv => kv.Key,
                    kv => kv.Value.Select(l => new AiImageLayer { Url = l.Url, W = l.W, H = l.H, Top = l.Top, Left = l.Left, Index = l.Index, LocalPath = l.LocalPath }).ToList(),
                    StringComparer.OrdinalIgnoreCase);
            }
        }

        //将生图字典放入此队列中进行串行AI任务执行  
        public List<do_event_info> thead_loop_receive_aigc_reuslt_tasklst = new List<do_event_info>();

        public int curr_task_upload_count = 0;


        // 写入一个片宋生片的事件，事件中包含很多的aigc的任务.每个aigc任务都是一个片宋的,绘画指令
        private do_event_info _aigccache_ev_makepho = null;
        public do_event_info aigccache_ev_makepho { get { return _aigccache_ev_makepho; } set { _aigccache_ev_makepho = value; } }
        // 写入一个上传的事件
        public do_event_info aigccache_ev_upload { get; set; }
        public do_event_info aigccache_ev_3d { get; set; }


        /// <summary>
        /// key 生图的索引，以片宋生片确定
        /// val 打印参数,可能为null
        /// </summary>
        public Dictionary<int, object> aigccache_print_param_lst { set; get; }

        //当前AI传回的 批次uid号,通过查看状态而确定当前 
        public string curr_aigc_taskuid_result { get; set; }

        public bool mergeResultStyleTaskSuccess { get; set; }

        public int aigc_query_times_done { set; get; } = 0;

        /// <summary>
        /// These colours are kept as strings of four comma-separated numbers, so they serialize as
        /// plain text.
        /// </summary>
        public string plat_qr_cr_fore = "255,0,0,0";
        public string plat_qr_cr_back = "255,255,255,255";
        public string plat_text_cr_fore = "255,0,0,0";
        public string plat_text_cr_back = "255,255,255,255";


        public bool IsClienttask { get; set; } = false;

        public List<SecondAIResultModel> SecondAIResult { get; set; } = new List<SecondAIResultModel>();

        /// <summary>
        /// 记录已经调用过二次AI的 groupid
        /// </summary>
        public Dictionary<string, string> SecondCheckAI { get; set; } = new Dictionary<string, string>();
        /// <summary>
        /// 记录第二个次ai继续生成
        /// </summary>
        public List<string> SecondAIGroupIDBackList { get; set; } = new List<string>();


        /// <summary>
        /// This is the public backing field of SecondAIIsFirstResult, so writing it directly has
        /// the same effect as using the property.
        /// </summary>
        public bool _SecondAIIsFirstResult = false;

        public Lib.Model.PhoSet.PatternInfo SelectPatternInfo { get; set; }

        /// <summary>
        /// 使用二次生图记录状态
        /// </summary>
        private bool _SecondAISucces = false;
        public bool SecondAISucces { get { return _SecondAISucces; } set { _SecondAISucces = value; } }


        /// <summary>
        /// 调用主页面的图片编号
        /// </summary>
        public int ImgStyleId { get; set; }

        public int mergeStyleId { get; set; }

        /// <summary>
        /// 调用视频生成的ID
        /// </summary>
        public int SecondaiID { get; set; }

        public bool SecondAIIsVideo { get; set; }

        public int SecondAIWaittime { get; set; } = 0;


        /// <summary>
        /// 二维码中第二次ai返回的group
        /// </summary>

        public string SecondAIGroupID { get; set; }
        /// <summary>
        /// 从哪个接口生成
        /// </summary>

        public bool SecondAIIsFirstResult { get { return _SecondAIIsFirstResult; } set { _SecondAIIsFirstResult = value; } }

        /// <summary>
        /// 二次生图风格编号
        /// </summary>
        public int SecondAIStyleID { get; set; }

        /// <summary>
        /// 最后一次ai生成的时间 (每页生成间隔时间控制)
        /// 指人工点击 '重新生成' 的时间
        /// </summary>
        public DateTime aigc_query_time_manul_last { set; get; } = DateTime.MinValue;



        /// <summary>
        /// 当前画笔色
        /// </summary>
        [JsonIgnore]
        public System.Windows.Media.Color curr_drawing_pencolor = System.Windows.Media.Color.FromRgb(0, 0, 0);
        /// <summary>
        /// The pen settings are JsonIgnore fields, so a new instance starts with black, thickness 5
        /// and type 0 rather than having them restored from JSON.
        /// </summary>
        [JsonIgnore]
        public int curr_drawing_penthick = 5;

        /// <summary>
        /// 当前画笔类型 0:实线 1：点1 2：点2 3：点3 4：点4
        /// </summary>
        [JsonIgnore]
        public int curr_drawing_pentype = 0;


        /// <summary>
        /// 当前片宋对应的事件
        /// </summary>
        public string curr_ephoto_phonumb { internal set; get; }




        #region 手机端在本地生成的二维码界面 科技感播报版本

        /// <summary>
        /// 手机端二次生图后的播报命令参数，以及检测当前数据是否是已经下载保存过的数据
        /// </summary> 
        public PhotoApp.Models.EphonumInfo ephonum_info_snapshot { set; get; }


        public string curr_group_uid { get { return _curr_group_uid; } set { _curr_group_uid = value; } }

        /// <summary>
        /// The group uid, pay task uid and paid ticket code default to empty strings, not null, so
        /// string operations on them need no null check unless null is assigned.
        /// </summary>
        string _curr_group_uid = "";
        /// <summary>
        /// 当前支付任务的 taskid
        /// </summary>
        public string curr_pay_taskuid { get { return _curr_pay_taskuid; } set { _curr_pay_taskuid = value; } }
        string _curr_pay_taskuid = "";
        /// <summary>
        /// 当前支付的二维码id 以支付成功后发送的流程
        /// </summary>
        public string curr_paydone_ticketcode { get { return _curr_paydone_ticketcode; } set { _curr_paydone_ticketcode = value; } }
        string _curr_paydone_ticketcode = "";


        /// <summary>
        /// Has no initializer and is null until assigned.
        /// </summary>
        public List<PhotoApp.Models.Mp4UploadTaskInfo> Mp4UploadTaskList { get; set; }

        #endregion


        public pho_type _curr_photype = pho_type.AIZP;
        public pho_type curr_photype
        {
            set
            {
                _curr_photype = value;
                // Also stores the type in key_val_dict under curr_photype_global, as the enum
                // value's hash code in text. This happens only through the setter, so the default
                // AIZP is not in the dictionary until the first assignment.
                key_val_dict["curr_photype_global"] = value.GetHashCode().ToString();
            }
            get
            {

                return _curr_photype;
            }
        }

    }
}
