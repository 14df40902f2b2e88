/*
 * Holds process-wide application state as static members of a static class. Most members forward
 * to one GlobalInfoInst exposed as Instance, so replacing Instance swaps all of those values at
 * once while the plain static fields keep theirs. Extra GlobalInfoInst objects can be kept per
 * merge name and looked up by merge name or by group uid, with the lookups falling back to
 * Instance or null. Two small key/value caches, for merge QR data and upload data, are written by
 * appending key and value lines to files under the base directory. They are read from an in-memory
 * dictionary plus a copy of the file that is loaded once. The class also derives a RotateFlipType
 * from configured angle and flip strings and advances the group number used for naming.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using PhotoApp;
using PhotoApp.Enums;
using PhotoApp.Models;
using PhotoApp.PhoHistClient;
using Size = System.Drawing.Size;

namespace System
{
    public static class GlobalInfo
    {
        // ---- Members PhotoApp (023) uses that this older copy lacked ----

        /// <summary>Per-merge session state, keyed by merge name (the AI and upload tasks of one group).</summary>
        public static Dictionary<string, GlobalInfoInst> mergename_global_dict = new Dictionary<string, GlobalInfoInst>();

        /// <summary>
        /// The session state stored for a merge name; the shared Instance when none is stored, as
        /// FileNameHelper.GetFmtName does.
        /// </summary>
        public static GlobalInfoInst GetGlobalInfoByMergeName(string mergename)
        {
            // Blank names, missing keys and stored null entries all fall through to the shared
            // Instance, which the getter always creates if needed. Callers therefore always get a
            // non-null object, but it may be the shared state rather than a per-merge one.
            if (!string.IsNullOrWhiteSpace(mergename) && mergename_global_dict.TryGetValue(mergename, out GlobalInfoInst inst) && inst != null)
                return inst;
            return Instance;
        }

        /// <summary>The stored session state whose group uid (the AI task uid) is uid, or null.</summary>
        public static GlobalInfoInst GetGlobalInfoBy_curr_group_uid(string uid)
        {
            if (string.IsNullOrWhiteSpace(uid)) return null;
            // The shared Instance is checked before the dictionary, so if it and a stored entry
            // carry the same uid, Instance is returned. Among stored entries the first match in
            // dictionary enumeration order wins. Unlike the merge-name lookup there is no
            // fallback, so no match gives null.
            if (Instance != null && Instance.curr_group_uid == uid) return Instance;
            return mergename_global_dict.Values.FirstOrDefault(a => a != null && a.curr_group_uid == uid);
        }

        /// <summary>Screen scope (space name) of the page the current shot was taken on.</summary>
        public static string CurrShotScreenScope = "";

        /// <summary>Shared-memory channels to the face service and to the photo.hist program.</summary>
        public static Face_ShareMemHelper_Server ShareMemHelperFace_Server = null;
        public static Hist_ShareMemHelper_Client ShareMemHelperPhoHist_Client = null;
        public static Hist_ShareMemHelper_Server ShareMemHelperPhoHist_Server = null;

        /// <summary>The user's own design of the solution being edited (design mode).</summary>
        public static Lib.Model.USoluInfo UserDesignSolu = null;
        public static bool design_mode_enable = false;

        /// <summary>Pages hosted in their own view: the view by page name, its owner window, and what runs once it is shown.</summary>
        public static Dictionary<string, System.Windows.Controls.ContentControl> WinViewLocationDict = new Dictionary<string, System.Windows.Controls.ContentControl>();
        public static Dictionary<string, System.Windows.Window> WinViewOwner = new Dictionary<string, System.Windows.Window>();
        public static Dictionary<string, EventHandler> WinViewAfterShow = new Dictionary<string, EventHandler>();

        /// <summary>Cameras found by the DSLR/Canon back ends, and the names of the USB cameras.</summary>
        public static List<CameraControl.Devices.ICameraDevice> curr_camera_lst_dig = new List<CameraControl.Devices.ICameraDevice>();
        public static List<string> curr_camera_lst_usb = new List<string>();

        /// <summary>Pen thickness chosen for drawing.</summary>
        public static int curr_drawing_penthick = 5;

        /// <summary>Focus animation on the pages (switched from the hotkey settings).</summary>
        public static bool enbale_focus_animation = true;

        /// <summary>The multi-photo item being shot (its mul_pho_count sizes the small-photo cut areas).</summary>
        public static uiitem_base currItem = null;

        /// <summary>Platform account data: VIP days left and product code.</summary>
        public static int plat_vip_day = 0;
        public static string product_code = "";

        public static Dictionary<pho_type, List<string>> HistSltBorder = new Dictionary<pho_type, List<string>>();

        /// <summary>
        /// A second GlobalInfoInst registry keyed by a string; the two lookup methods above search
        /// only mergename_global_dict and Instance, never this one.
        /// </summary>
        public static Dictionary<string, GlobalInfoInst> aigc_uid_global_dict = new Dictionary<string, GlobalInfoInst>();

        public static bool root_enable_update_video_template = true;

        /// <summary>
        /// Platform and mode switches with their starting values; they are plain mutable statics
        /// with no change notification, so readers see a change only on their next read.
        /// </summary>
        public static bool IsUwp = true;
        public static bool MouseSimulateTouch = true;

        public static bool plat_enable_video_record = false;
        public static bool plat_enable_video_record_sign = false;
        public static bool _plat_is_screen_hor;
        public static bool IsTestMode = false;
        /// <summary>
        /// Shared lock object for file operations; it serializes only code that explicitly locks on
        /// it.
        /// </summary>
        public static object FileOperateCommonLock = new object();
        public static bool PageStaredSuccessed = false;
        internal static object LoginAuthFileLocker = new object();
        internal static Dictionary<string, string> server_setting_all = new Dictionary<string, string>();
        //双屏名称
        public static string Screen2Name = "s2";
        /// <summary>
        /// Holds the same text that ScreenNamePreArr builds as Screen2Name + "-"; changing
        /// Screen2Name after that array is cached does not change the cached prefix.
        /// </summary>
        public static string Screen2NamePre = "s2-";
        /// <summary>
        /// Backing cache of ScreenNamePreArr. Null means not yet computed, so setting it back to
        /// null makes the next read rebuild it from the current dual-screen setting.
        /// </summary>
        public static string[] _ScreenNamePreArr = null;
        /// <summary>
        /// False while no local config is loaded on the current Instance; otherwise mirrors that
        /// config's dual-screen flag.
        /// </summary>
        public static bool enable_screen2
        {
            get
            {
                if (GlobalInfo.Instance.curr_localcfg == null) return false;
                return GlobalInfo.Instance.curr_localcfg.enable_screen2;
            }
        }

        /// <summary>
        /// The null check is on curr_localcfg, but once a config exists the result comes from
        /// pho_group_set_lock.HistPageShowInSinglePage on the current Instance, not from the
        /// config.
        /// </summary>
        public static bool enable_screenhist
        {
            get
            {
                if (GlobalInfo.Instance.curr_localcfg == null) return false;
                return pho_group_set_lock.HistPageShowInSinglePage;
            }
        }

        /// <summary>
        /// Storage and upload settings held as plain statics rather than on Instance, so they keep
        /// their values when Instance is replaced.
        /// </summary>
        public static string qiniu_url { get; set; }
        public static string qiniu_uploaddir { get; set; }
        public static string qiniu_a_key { get; set; }
        public static string qiniu_s_key { get; set; }
        public static string qiniu_bucket { get; set; }
        public static int plat_free_re_cg_count { get; set; }
        public static int plat_free_re_prt_count { get; set; }
        public static int plat_price_cg_prt { get; set; }

        /// <summary>
        /// Computed on the first read and then fixed. With dual screen enabled it is ["", "s2-"],
        /// otherwise [""], so later changes to enable_screen2 are not seen until _ScreenNamePreArr
        /// is reset to null.
        /// </summary>
        public static string[] ScreenNamePreArr
        {
            get
            {
                if (_ScreenNamePreArr == null)
                {
                    if (GlobalInfo.enable_screen2)
                    {
                        _ScreenNamePreArr = new string[] { "", Screen2Name + "-" };
                    }
                    else
                    {
                        _ScreenNamePreArr = new string[] { "" };
                    }
                    // Side effect of the first read: the current Instance gets a print template
                    // dictionary holding lists under both "" and "s2", even when dual screen is
                    // off, so code indexing either key finds a list. Existing lists are kept, not
                    // replaced.
                    if (GlobalInfo.Instance.curr_print_tmplt_lst == null)
                    {
                        GlobalInfo.Instance.curr_print_tmplt_lst = new Dictionary<string, List<uiitem_base>>();
                    }
                    foreach (var item in (new string[] { "", GlobalInfo.Screen2Name }))
                    {
                        if (!GlobalInfo.Instance.curr_print_tmplt_lst.ContainsKey(item))
                        {
                            GlobalInfo.Instance.curr_print_tmplt_lst[item] = new List<uiitem_base>();
                        }
                    }
                }
                return _ScreenNamePreArr;
            }
        }

        /// <summary>
        /// Plain wrapper over _plat_is_screen_hor, which is itself public, so writes through either
        /// name are seen through both.
        /// </summary>
        public static bool plat_is_screen_hor
        {
            get
            {
                return _plat_is_screen_hor;
            }
            set
            {
                _plat_is_screen_hor = value;
            }
        }
        public static bool adv_is_video { get; internal set; } = false;

        /// <summary>
        /// Merge QR values added during this run; get_key_value_data_mergeqr consults it together
        /// with the copy loaded from file.
        /// </summary>
        private static Dictionary<string, string> cache_rstqr_inmemory = new Dictionary<string, string>();
        /// <summary>
        /// Loaded from the merge-qr file on first use and never re-read afterwards, so entries
        /// appended later in the run are visible only through cache_rstqr_inmemory.
        /// </summary>
        private static Dictionary<string, string> cache_rstqr_infile
        {
            get
            {
                if (_cache_rstqr_infile == null)
                {
                    lock (cache_rstqr_infile_locker)
                    {
                        _cache_rstqr_infile = get_key_value_data(AppDomain.CurrentDomain.BaseDirectory + FileNameHelper.GetFmtName("{cache-dir-name}\\merge\\merge-qr", ""));
                    }
                }
                return _cache_rstqr_infile;
            }
        }

        private static Dictionary<string, string> cache_upldsp_inmemory = new Dictionary<string, string>();
        /// <summary>
        /// Same load-once pattern as cache_rstqr_infile, applied to the upld-sp file.
        /// </summary>
        private static Dictionary<string, string> cache_upldsp_infile
        {
            get
            {
                if (_cache_upldsp_infile == null)
                {
                    lock (cache_upldsp_infile_locker)
                    {
                        _cache_upldsp_infile = get_key_value_data(AppDomain.CurrentDomain.BaseDirectory + FileNameHelper.GetFmtName("{cache-dir-name}\\upld-sp\\upld-sp", ""));
                    }
                }
                return _cache_upldsp_infile;
            }
        }
        /// <summary>
        /// Checks memory first, then the file copy, and the file copy's value replaces the memory
        /// one when both hold the key. The stored value is split on commas back into the parts
        /// given after the key to cache_key_value_data_mergeqr, e.g. stored "a,b" gives ["a","b"].
        /// An unknown key splits the empty string and returns a one-element array holding "", never
        /// an empty array.
        /// </summary>
        public static string[] get_key_value_data_mergeqr(string key)
        {
            var value = "";
            if (cache_rstqr_inmemory.ContainsKey(key))
            {
                value = cache_rstqr_inmemory[key];
            }
            if (cache_rstqr_infile.ContainsKey(key))
            {
                value = cache_rstqr_infile[key];
            }
            return value.Split(',');
        }

        /// <summary>
        /// Unlike the merge-QR lookup, the in-memory value wins here, and a missing key returns an
        /// empty string rather than null.
        /// </summary>
        public static string get_key_value_data_upldsp(string key)
        {
            if (cache_upldsp_inmemory.ContainsKey(key))
            {
                return cache_upldsp_inmemory[key];
            }
            if (cache_upldsp_infile.ContainsKey(key))
            {
                return cache_upldsp_infile[key];
            }
            return string.Empty;
        }

        private static Dictionary<string, string> get_key_value_data(string cachefile)
        {
            Dictionary<string, string> dict = null;
            if (!File.Exists(cachefile))
            {
                dict = new Dictionary<string, string>();
            }
            else
            {
                var lines = File.ReadAllLines(cachefile);
                if (lines.Length > 1 && lines.Length % 2 == 0)
                {
                    dict = new Dictionary<string, string>();
                    for (int i = 0; i < lines.Length; i += 2)
                    {
                        dict[lines[i]] = lines[i + 1];
                    }
                }
                else
                {
                    dict = new Dictionary<string, string>();
                }
            }
            return dict;
        }

        /// <summary>
        /// Persists one merge QR entry. The first argument is the key and the rest are joined with
        /// commas into one value line, so ("k","a","b") appends the lines "k" and "a,b" and stores
        /// "a,b" in memory. With only a key the value is the empty string. A part that itself
        /// contains a comma comes back as two parts when read.
        /// </summary>
        public static void cache_key_value_data_mergeqr(params string[] keyvalues)
        {
            if (keyvalues == null || keyvalues.Length == 0) return;
            var cachefile = AppDomain.CurrentDomain.BaseDirectory + FileNameHelper.GetFmtName("{cache-dir-name}\\merge\\merge-qr", "");
            // Given the full file path, the same one the lazy loader builds, before the file is
            // created.
            FileNameHelper.CheckDir(cachefile);
            if (!File.Exists(cachefile))
            {
                // CreateText opens a writer; disposing it at once leaves an empty file and
                // releases the handle before AppendAllLines opens it.
                File.CreateText(cachefile).Dispose();
            }
            var key = keyvalues[0];
            var val = string.Join(",", keyvalues.Skip(1));
            // Appending keeps older pairs in the file; on the next load the last-value-wins rule
            // of get_key_value_data makes the newest pair for a key the one read.
            File.AppendAllLines(cachefile, new string[] { key, val });
            // Only the in-memory map is updated here; a file copy that was already loaded keeps
            // what it read at load time.
            cache_rstqr_inmemory[key] = val;
        }

        /// <summary>
        /// Same append-and-remember scheme for upload data, but with a single value string and no
        /// comma joining; a blank key is ignored.
        /// </summary>
        public static void cache_key_value_data_upldsp(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key)) return;
            var cachefile = AppDomain.CurrentDomain.BaseDirectory + FileNameHelper.GetFmtName("{cache-dir-name}\\upld-sp\\upld-sp", "");
            FileNameHelper.CheckDir(cachefile);
            if (!File.Exists(cachefile))
            {
                File.CreateText(cachefile).Dispose();
            }
            File.AppendAllLines(cachefile, new string[] { key, value });
            cache_upldsp_inmemory[key] = value;
        }

        /// <summary>
        /// Server-side identity and endpoint values; these, ServerPort and ServerIP can be assigned
        /// only from inside the assembly.
        /// </summary>
        internal static string DeviceUserId_Server;
        internal static string DeviceId_Server;
        public static int ServerPort { get; internal set; }

        private static GlobalInfoInst _Instance;
        /// <summary>
        /// Created on the first read with no lock, so the getter never returns null. Assigning a
        /// new object redirects every forwarding property below to it at once.
        /// </summary>
        public static GlobalInfoInst Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new GlobalInfoInst();
                }

                return _Instance;
            }
            set
            {
                _Instance = value;
            }
        }

        /// <summary>
        /// Advances the group identifier in place on the current Instance's file-name settings.
        /// Number mode wins over date mode when both are enabled: it adds one to the ValInt reading
        /// of the stored value and writes back its ValStr. Date mode formats curr_pho_group_dt_fmt
        /// through FileNameHelper.GetFmtName. With neither mode enabled the value is left unchanged
        /// but is still logged as a new group.
        /// </summary>
        public static void MakeNewGroupNO()
        {
            if (Instance.pho_group_set_filename.enable_groupname_no_enable)
            {
                Instance.pho_group_set_filename.curr_pho_group_no = (Instance.pho_group_set_filename.curr_pho_group_no.ValInt() + 1).ValStr();
            }
            else if (Instance.pho_group_set_filename.enable_groupname_dt_enable)
            {
                Instance.pho_group_set_filename.curr_pho_group_no = FileNameHelper.GetFmtName(Instance.pho_group_set_filename.curr_pho_group_dt_fmt.ValStr(), "");
            }
            Loger.info("创建新组：" + Instance.pho_group_set_filename.curr_pho_group_no);
        }
        /// <summary>
        /// From here on, most static properties are pass-throughs to the same-named member of the
        /// current Instance and hold no state of their own.
        /// </summary>
        public static int curr_pho_idx
        {
            get
            {
                return GlobalInfo.Instance.curr_pho_idx;
            }
            set
            {
                GlobalInfo.Instance.curr_pho_idx = value;
            }
        }

        public static Dictionary<string, int> counter_add_val_dict
        {
            get
            {
                return GlobalInfo.Instance.counter_add_val_dict;
            }
            set
            {
                GlobalInfo.Instance.counter_add_val_dict = value;
            }
        }

        public static Dictionary<string, int> counter_base_val_dict
        {
            get
            {
                return GlobalInfo.Instance.counter_base_val_dict;
            }
            set
            {
                GlobalInfo.Instance.counter_base_val_dict = value;
            }
        }

        public static int curr_phocount
        {
            get
            {
                return GlobalInfo.Instance.curr_phocount;
            }
            set
            {
                GlobalInfo.Instance.curr_phocount = value;
            }
        }

        public static string ServerIP
        {
            get; internal set;
        }

        /// <summary>
        /// The raw image bytes live on Instance, while the decoded BitmapSource and Bitmap below
        /// are plain statics, so replacing Instance neither replaces nor clears them.
        /// </summary>
        public static byte[] pic_last_in_video
        {
            get
            {
                return Instance.pic_last_in_video;
            }
            set
            {
                Instance.pic_last_in_video = value;
            }
        }

        public static BitmapSource pic_last_in_video_bitmapsource = null;
        public static System.Drawing.Bitmap pic_last_in_video_bitmap = null;

        /// <summary>
        /// Object-valued bag held on GlobalInfo itself, separate from the string key_val_dict that
        /// lives on Instance.
        /// </summary>
        public static Dictionary<string, object> key_val_dict_object = new Dictionary<string, object>();

        public static string Curr_ImgPath_Face
        {
            get
            {
                return Instance.Curr_ImgPath_Face;
            }
            set
            {
                Instance.Curr_ImgPath_Face = value;
            }
        }
        public static string curr_adjust_uicode
        {
            get
            {
                return Instance.curr_adjust_uicode;
            }
            set
            {
                Instance.curr_adjust_uicode = value;
            }
        }

        public static string Curr_ImgPath_Qr
        {
            get
            {
                return Instance.Curr_ImgPath_Qr;
            }
            set
            {
                Instance.Curr_ImgPath_Qr = value;
            }
        }

        public static string Curr_ImgPath_PhoHistOne
        {
            get
            {
                return Instance.Curr_ImgPath_PhoHistOne;
            }
            set
            {
                Instance.Curr_ImgPath_PhoHistOne = value;
            }
        }

        public static Camera_Type Curr_Camera_Type
        {
            get
            {
                return Instance.Curr_Camera_Type;
            }
            set
            {
                Instance.Curr_Camera_Type = value;
            }
        }

        public static TakeArea_Type Curr_TakeArea_Type
        {
            get
            {
                return Instance.Curr_TakeArea_Type;
            }
            set
            {
                Instance.Curr_TakeArea_Type = value;
            }
        }

        public static Dictionary<int, string> CurrPhoGroupDict_Large
        {
            get
            {
                return Instance.CurrPhoGroupDict_Large;
            }
            set
            {
                Instance.CurrPhoGroupDict_Large = value;
            }
        }
        public static Dictionary<int, string> CurrVideoGroupDict_Large
        {
            get
            {
                return Instance.CurrVideoGroupDict_Large;
            }
            set
            {
                Instance.CurrVideoGroupDict_Large = value;
            }
        }

        public static Dictionary<int, string> CurrPhoGroupDict_Small
        {
            get
            {
                return Instance.CurrPhoGroupDict_Small;
            }
            set
            {
                Instance.CurrPhoGroupDict_Small = value;
            }
        }

        public static Dictionary<int, string> CurrPhoGroupDict_Beauty_Large
        {
            get
            {
                return Instance.CurrPhoGroupDict_Beauty_Large;
            }
            set
            {
                Instance.CurrPhoGroupDict_Beauty_Large = value;
            }
        }

        public static Dictionary<int, string> CurrPhoGroupDict_Beauty_Small
        {
            get
            {
                return Instance.CurrPhoGroupDict_Beauty_Small;
            }
            set
            {
                Instance.CurrPhoGroupDict_Beauty_Small = value;
            }
        }

        /// <summary>
        /// Unlike curr_print_tmplt_lst, the style list and curr_print_tmplt_lst_init are stored on
        /// GlobalInfo itself and are not swapped along with Instance.
        /// </summary>
        public static Dictionary<string, List<uiitem_base>> curr_print_style_lst { get; set; }
        public static Dictionary<string, List<uiitem_base>> curr_print_tmplt_lst
        {
            get
            {
                return Instance.curr_print_tmplt_lst;
            }
            set
            {
                Instance.curr_print_tmplt_lst = value;
            }
        }
        public static List<uiitem_base> curr_print_tmplt_lst_init { get; set; }
        public static List<uiitem_base> curr_phoing_tmplt_lst
        {
            get
            {
                return Instance.curr_phoing_tmplt_lst;
            }
            set
            {
                Instance.curr_phoing_tmplt_lst = value;
            }
        }
        public static uiitem_base curr_print_tmplt
        {
            get
            {
                return Instance.curr_print_tmplt;
            }
            set
            {
                Instance.curr_print_tmplt = value;
            }
        }
        public static uiitem_base curr_phoing_tmplt
        {
            get
            {
                return Instance.curr_phoing_tmplt;
            }
            set
            {
                Instance.curr_phoing_tmplt = value;
            }
        }
        /// <summary>
        /// These sizing and scale values, and AIGCUseSec with its default of 30, live on GlobalInfo
        /// rather than on Instance; the scales start at 1.
        /// </summary>
        public static Size curr_phoing_tmplt_size { get; set; }
        public static double curr_phoing_tmplt_scale = 1;
        public static double VideoRenderTransScale = 1;
        public static double PhoRenderTransScale = 1;
        public static int AIGCUseSec = 30;
        public static int curr_print_count
        {
            get
            {
                return Instance.curr_print_count;
            }
            set
            {
                Instance.curr_print_count = value;
            }
        }
        public static int curr_print_count_max
        {
            get
            {
                return Instance.curr_print_count_max;
            }
            set
            {
                Instance.curr_print_count_max = value;
            }
        }
        public static AuthDeviceInfo AuthDeviceInfo
        {
            get
            {
                return Instance.AuthDeviceInfo;
            }
            set
            {
                Instance.AuthDeviceInfo = value;
            }
        }
        public static AuthDeviceInfo AuthDeviceInfo_Init
        {
            get
            {
                return Instance.AuthDeviceInfo_Init;
            }
            set
            {
                Instance.AuthDeviceInfo_Init = value;
            }
        }
        public static PSolu DefaultSolution
        {
            get
            {
                return Instance.DefaultSolution;
            }
            set
            {
                Instance.DefaultSolution = value;
            }
        }
        public static string last_new_create_uicode
        {
            get
            {
                return Instance.last_new_create_uicode;
            }
            set
            {
                Instance.last_new_create_uicode = value;
            }
        }
        public static bool isFirstAiGcResult
        {
            get
            {
                return Instance.isFirstAiGcResult;
            }
            set
            {
                Instance.isFirstAiGcResult = value;
            }
        }
        public static string plat_qr_cr_fore
        {
            get
            {
                return Instance.plat_qr_cr_fore;
            }
            set
            {
                Instance.plat_qr_cr_fore = value;
            }
        }
        public static string plat_qr_cr_back
        {
            get
            {
                return Instance.plat_qr_cr_back;
            }
            set
            {
                Instance.plat_qr_cr_back = value;
            }
        }
        public static string plat_text_cr_fore
        {
            get
            {
                return Instance.plat_text_cr_fore;
            }
            set
            {
                Instance.plat_text_cr_fore = value;
            }
        }
        public static string plat_text_cr_back
        {
            get
            {
                return Instance.plat_text_cr_back;
            }
            set
            {
                Instance.plat_text_cr_back = value;
            }
        }

        public static pho_type curr_photype
        {
            get
            {
                return Instance.curr_photype;
            }
            set
            {
                Instance.curr_photype = value;
            }
        }

        public static string curr_pay_taskuid
        {
            get
            {
                return Instance.curr_pay_taskuid;
            }
            set
            {
                Instance.curr_pay_taskuid = value;
            }
        }

        public static string curr_paydone_ticketcode
        {
            get
            {
                return Instance.curr_paydone_ticketcode;
            }
            set
            {
                Instance.curr_paydone_ticketcode = value;
            }
        }

        /// <summary>
        /// Device identity values held as plain statics; deviceVer is a string and deviceVerInfo a
        /// Version, and nothing here keeps the two in step.
        /// </summary>
        public static string deviceVer
        {
            get; set;
        }

        public static Version deviceVerInfo { get; set; }

        public static string DeviceId { get; set; }

        public static string DeviceCode { get; set; }
        public static string PrivateCode { get; set; }

        public static bool ModeHistOnly { get; set; }



        /// <summary>
        /// Internal map from a string key to EphonumInfo; it starts empty and callers index it
        /// directly.
        /// </summary>
        internal static Dictionary<string, EphonumInfo> ephonum_info_dict = new Dictionary<string, EphonumInfo>();

        public static string curr_ephoto_phonumb
        {
            get
            {
                return Instance.curr_ephoto_phonumb;
            }
            set
            {
                Instance.curr_ephoto_phonumb = value;
            }
        }

        public static string curr_group_uid
        {
            get
            {
                return Instance.curr_group_uid;
            }
            set
            {
                Instance.curr_group_uid = value;
            }
        }

        public static int curr_task_upload_count
        {
            get
            {
                return Instance.curr_task_upload_count;
            }
            set
            {
                Instance.curr_task_upload_count = value;
            }
        }

        public static Style Stl_Button_FrameworkElement
        {
            get { return Instance.Stl_Button_FrameworkElement; }
            set { Instance.Stl_Button_FrameworkElement = value; }
        }

        public static Dictionary<string, string> CurrEleImgDict
        {
            get
            {
                return Instance.CurrEleImgDict;
            }
            set
            {
                Instance.CurrEleImgDict = value;
            }
        }

        public static Dictionary<string, string> key_val_dict
        {
            get { return Instance.key_val_dict; }
            set { Instance.key_val_dict = value; }
        }

        public static LocalCfgInfo curr_localcfg
        {
            get { return Instance.curr_localcfg; }
            set { Instance.curr_localcfg = value; }
        }

        public static System.Windows.Media.Color curr_drawing_pencolor
        {
            get { return Instance.curr_drawing_pencolor; }
            set { Instance.curr_drawing_pencolor = value; }
        }

        public static Size curr_pho_size_1_init
        {
            get { return Instance.curr_pho_size_1_init; }
            set { Instance.curr_pho_size_1_init = value; }
        }

        /// <summary>
        /// The photo size after rotate/flip is a plain static, while the matching live-view size
        /// and both initial sizes forward to Instance, so only this one keeps its value when
        /// Instance is replaced.
        /// </summary>
        public static Size curr_pho_size_2_after_rotateflip = new Size();

        public static Size curr_live_size_2_after_rotateflip
        {
            get { return Instance.curr_live_size_2_after_rotateflip; }
            set { Instance.curr_live_size_2_after_rotateflip = value; }
        }

        public static Size curr_live_size_1_init
        {
            get { return Instance.curr_live_size_1_init; }
            set { Instance.curr_live_size_1_init = value; }
        }

        public static Size curr_pho_size_small { get; set; }

        public static string curr_slt_solucode
        {
            get { return Instance.curr_slt_solucode; }
            set { Instance.curr_slt_solucode = value; }
        }

        /// <summary>
        /// The file and directory paths from here are read-only forwards; of them, only dir_phohist
        /// can be assigned through GlobalInfo.
        /// </summary>
        public static string file_task_upload
        {
            get { return Instance.file_task_upload; }
        }

        public static string file_localsett_cam
        {
            get { return Instance.file_localsett_cam; }
        }

        public static string file_localsett_filename
        {
            get { return Instance.file_localsett_filename; }
        }

        public static string file_localset_lock
        {
            get { return Instance.file_localset_lock; }
        }

        public static string file_localset_watchdir
        {
            get { return Instance.file_localset_watchdir; }
        }

        public static string file_localsett_printer
        {
            get { return Instance.file_localsett_printer; }
        }

        public static string file_localsett_upload
        {
            get { return Instance.file_localsett_upload; }
        }

        public static string file_localset_svr_local
        {
            get { return Instance.file_localset_svr_local; }
        }

        public static string dir_phohist
        {
            get { return Instance.dir_phohist; }
            set { Instance.dir_phohist = value; }
        }

        public static string dir_cache_assets
        {
            get { return Instance.dir_cache_assets; }
        }

        public static string curr_pho_merge_file
        {
            get { return Instance.curr_pho_merge_file; }
            set { Instance.curr_pho_merge_file = value; }
        }

        public static List<PrintParamInfo> pho_group_set_prt
        {
            get { return Instance.pho_group_set_prt; }
            set { Instance.pho_group_set_prt = value; }
        }

        /// <summary>
        /// Read-only forward; whichever entry of pho_group_set_prt it returns is chosen by
        /// Instance.
        /// </summary>
        public static PrintParamInfo pho_group_set_prt_curr
        {
            get { return Instance.pho_group_set_prt_curr; }
        }

        public static PhotoApp.WatchDirInfo pho_group_set_watchdir
        {
            get { return Instance.pho_group_set_watchdir; }
            set { Instance.pho_group_set_watchdir = value; }
        }

        public static PhotoApp.PhoGroupInfo pho_group_set_filename
        {
            get { return Instance.pho_group_set_filename; }
            set { Instance.pho_group_set_filename = value; }
        }

        public static CfgUploadInfo pho_group_set_upload
        {
            get { return Instance.pho_group_set_upload; }
            set { Instance.pho_group_set_upload = value; }
        }

        public static AppLockInfo pho_group_set_lock
        {
            get { return Instance.pho_group_set_lock; }
            set { Instance.pho_group_set_lock = value; }
        }

        public static CfgOther pho_group_set
        {
            get { return Instance.pho_group_set; }
            set { Instance.pho_group_set = value; }
        }

        public static bool KeyListenGo
        {
            get { return Instance.KeyListenGo; }
            set { Instance.KeyListenGo = value; }
        }

        /// <summary>
        /// Lock state is kept as a string in Instance.key_val_dict under "lock-state": "open" means
        /// open and any other value means closed. Reading writes "opennot" when the key is absent,
        /// so even a read changes the dictionary. The setter always writes one of those two values.
        /// </summary>
        public static bool is_lock_open
        {
            get
            {
                if (!Instance.key_val_dict.ContainsKey("lock-state"))
                {
                    Instance.key_val_dict["lock-state"] = "opennot";
                }
                return Instance.key_val_dict["lock-state"] == "open";
            }
            set
            {
                if (value)
                {
                    Instance.key_val_dict["lock-state"] = "open";
                }
                else
                {
                    Instance.key_val_dict["lock-state"] = "opennot";
                }
            }
        }

        public static double img_decode_scl
        {
            get { return Instance.img_decode_scl; }
        }

        public static List<UIElement> uipage_last
        {
            get { return Instance.uipage_last; }
            set { Instance.uipage_last = value; }
        }

        public static string file_last_sign
        {
            get { return Instance.file_last_sign; }
            set { Instance.file_last_sign = value; }
        }

        public static RecordingType curr_recording_type
        {
            get { return Instance.curr_recording_type; }
            set { Instance.curr_recording_type = value; }
        }

        /// <summary>
        /// Last captured photo paths, kept on GlobalInfo rather than on Instance.
        /// </summary>
        public static string capture_pho_last { get; set; }
        public static string capture_pho_last_small { get; set; }

        /// <summary>
        /// Builds the live-view transform from the local config's live angle and flip strings. With
        /// no config loaded both are empty, which get_rotateflip turns into RotateNoneFlipNone.
        /// </summary>
        public static RotateFlipType curr_live_rotateflip
        {
            get
            {
                var angle = Instance.curr_localcfg == null ? "" : Instance.curr_localcfg.curr_live_rotate_angle_str;
                var flip = Instance.curr_localcfg == null ? "" : Instance.curr_localcfg.curr_live_flip_str;
                return get_rotateflip(angle, flip);
            }
        }

        /// <summary>
        /// Same as curr_live_rotateflip, but uses the photo angle and flip strings.
        /// </summary>
        public static RotateFlipType curr_pho_rotateflip
        {
            get
            {
                var angle = Instance.curr_localcfg == null ? "" : Instance.curr_localcfg.curr_pho_rotate_angle_str;
                var flip = Instance.curr_localcfg == null ? "" : Instance.curr_localcfg.curr_pho_flip_str;
                return get_rotateflip(angle, flip);
            }
        }
        /// <summary>
        /// Seven independent per-type enable flags, each false until set.
        /// </summary>
        public static bool plat_photype_enable_1 { get; set; }
        public static bool plat_photype_enable_2 { get; set; }
        public static bool plat_photype_enable_3 { get; set; }
        public static bool plat_photype_enable_4 { get; set; }
        public static bool plat_photype_enable_5 { get; set; }
        public static bool plat_photype_enable_6 { get; set; }
        public static bool plat_photype_enable_7 { get; set; }

        internal static bool DeviceStatus_Camera_Live = true;//相机B是否打开： true已打开  false未打开
        internal static bool DeviceStatus_Camera_Pho = true;//相机A是否打开： true已打开  false未打开
        internal static bool DeviceStatus_Print = true;//打印机是否打开： true已打开  false未打开
        internal static int DeviceStatus_Print_PageLeft = 100;//当前打印余量
        internal static int DeviceStatus_Print_PageAll = 400;
        internal static int DeviceStatus_Qiniu_DiskSize = 300;
        /// <summary>
        /// These print-status fields start as not OK, with count 0, an empty status and
        /// DateTime.MinValue times, until other code assigns them.
        /// </summary>
        internal static int _620_DeviceStatus_Print_WarningCount = 10;
        internal static bool _620_DeviceStatus_Print_OK = false;
        internal static int _620_DeviceStatus_Print_Count = 0;
        internal static string _620_DeviceStatus_Print_Status = "";
        internal static DateTime _620_DeviceStatus_Print_Time = DateTime.MinValue;
        internal static DateTime _620_DeviceStatus_Print_Warning_Time = DateTime.MinValue;

        /// <summary>
        /// Maps config strings to a RotateFlipType by name. A blank or "0" angle becomes "None", a
        /// blank flip becomes "None", and the pieces are joined as Rotate{angle}Flip{flip}. For
        /// example, ("90","X") gives Rotate90FlipX and ("0","") gives RotateNoneFlipNone.
        /// Enum.Parse is case-sensitive here, so the strings must match the enum names exactly (90,
        /// 180, 270 and X, Y, XY). Any other text, such as "45", throws ArgumentException.
        /// </summary>
        public static RotateFlipType get_rotateflip(string curr_pho_rotate_angle_str, string curr_pho_flip_str)
        {
            if (string.IsNullOrWhiteSpace(curr_pho_rotate_angle_str) || curr_pho_rotate_angle_str == "0")
            {
                curr_pho_rotate_angle_str = "None";
            }
            if (string.IsNullOrWhiteSpace(curr_pho_flip_str))
            {
                curr_pho_flip_str = "None";
            }
            var rotateflipstr = "Rotate" + curr_pho_rotate_angle_str + "Flip" + curr_pho_flip_str;
            return (RotateFlipType)Enum.Parse(typeof(RotateFlipType), rotateflipstr);
        }
        internal static bool is_setting_mode = false;

        /// <summary>
        /// Two groups of four internal switches, all on by default.
        /// </summary>
        internal static bool plat_upload_ai_1 = true;
        internal static bool plat_upload_ai_2 = true;
        internal static bool plat_upload_ai_3 = true;
        internal static bool plat_upload_ai_4 = true;

        internal static bool plat_upload_init_1 = true;
        internal static bool plat_upload_init_2 = true;
        internal static bool plat_upload_init_3 = true;
        internal static bool plat_upload_init_4 = true;

        internal static string socket_token { get; set; }

        public static Size FitScreenScale_Size { get; set; }

        /// <summary>
        /// Turns paid style codes into display names via style_uid_name_dict, comma-joined in input
        /// order, and silently drops codes with no entry. For example, codes ["u1","u2"] with only
        /// u1 mapped to "Oil" give "Oil". Null, empty or all-unknown input gives an empty string.
        /// The sequence is enumerated twice, once by Count and once by Where.
        /// </summary>
        internal static string get_plat_style_taskname(IEnumerable<string> pay_ai_codes)
        {
            if (pay_ai_codes == null || pay_ai_codes.Count() == 0)
            {
                return string.Empty;
            }
            return string.Join(",", pay_ai_codes.Where(a => style_uid_name_dict.ContainsKey(a)).Select(a => style_uid_name_dict[a]));
        }

        /// <summary>
        /// Starts empty; until it is filled, every lookup in get_plat_style_taskname finds nothing.
        /// </summary>
        internal static Dictionary<string, string> style_uid_name_dict = new Dictionary<string, string>();

        public static bool PageStaredSuccessed_ReportStatus { get; internal set; }

        public static bool sim_live { get; internal set; }

        public static bool add_time_live { get; internal set; }
        public static uiitem_base curr_slt_aiitem { get; internal set; }
        public static bool enable_video_template { get; internal set; } = false;
        public static bool enable_video_template_forguide { get; internal set; } = false;
        public static bool enable_video_cutout { get; internal set; }

        public static bool exists_new_version { get; internal set; }

        public static bool is_startnew_by_upgrade { get; internal set; }


        public static string watch_file_last { get; set; }

        /// <summary>
        /// Locks and backing fields for the two file caches. Each field stays null until its
        /// property is first read and is then kept for the rest of the run.
        /// </summary>
        static object cache_rstqr_infile_locker = new object();
        static object cache_upldsp_infile_locker = new object();
        static Dictionary<string, string> _cache_rstqr_infile = null;
        static Dictionary<string, string> _cache_upldsp_infile = null;
    }
}
