/*
 * Holds application-wide settings as bindable properties: second-screen history window placement,
 * standby slideshow options, AI video switches, hotkey strings for each page and the unlock
 * options. Each setter, with one exception near the top, first writes its backing field and then
 * calls ModelBase.cc. Because cc takes the caller's name, it raises PropertyChanged named after
 * that property, so bound views refresh. Defaults come only from the field initializers. No setter
 * validates, clamps or compares values, so any value is stored as given, and assigning the same
 * value again still raises a notification.
 */
namespace PhotoApp
{
    public class AppLockInfo : ModelBase
    {
        #region USB拉伸大屏
        public bool screenhist_ishor { get; set; }
        private string _screenhist_name;
        /// <summary>
        /// Has no initializer, so it reads as null until assigned. The presskey strings further
        /// down start as "" instead, so code comparing these strings must handle null here.
        /// </summary>
        public string screenhist_name 
        {
            get
            {
                return _screenhist_name;
            }
            set
            {
                // The field is written before cc runs so that a PropertyChanged handler reading
                // the property back sees the new value; swapping these two lines would hand
                // handlers the stale name. Every notifying setter below keeps the same order.
                _screenhist_name = value;
                cc();
            }
        }
        private int _screenhist_idx;
        /// <summary>
        /// Starts at 0. Nothing here checks it against the real number of screens, so a stale index
        /// stays stored after the screen layout changes.
        /// </summary>
        public int screenhist_idx 
        {
            get
            {
                return _screenhist_idx;
            }
            set
            {
                _screenhist_idx = value;
                cc();
            }
        }

        /// <summary>
        /// Defaults to true, so the restriction described below is on unless a saved configuration
        /// turns it off.
        /// </summary>
        private bool _screenhist_showonlytoday = true;
        /// <summary>
        /// 电子相框只展示前一天或者当天
        /// </summary>
        public bool screenhist_showonlytoday 
        {
            get
            {
                return _screenhist_showonlytoday;
            }
            set
            {
                _screenhist_showonlytoday = value;
                cc();
            }
        }

        
        /// <summary>
        /// Starts true, like aivideo_show_enable, so both AI video switches are on in a fresh
        /// configuration.
        /// </summary>
        private bool _aivideo_download_enable = true;
        public bool aivideo_download_enable
        {
            get
            {
                return _aivideo_download_enable;
            }
            set
            {
                _aivideo_download_enable = value;
                cc();
            }
        }


        /// <summary>
        /// Border display defaults to on. It is an independent flag: nothing in this class ties it
        /// to standby_pho_style_type.
        /// </summary>
        private bool _standby_d3style_showborder = true;
        public bool standby_d3style_showborder 
        {
            get
            {
                return _standby_d3style_showborder;
            }
            set
            {
                _standby_d3style_showborder = value;
                cc();
            }
        }

        #endregion



        /// <summary>
        /// No initializer, so the value is null until set, not an empty path.
        /// </summary>
        private string _standby_normal_bg;
        public string standby_normal_bg 
        {
            get
            {
                return _standby_normal_bg;
            }
            set
            {
                _standby_normal_bg = value;
                cc();
            }
        }

        private bool _aivideo_show_enable = true;
        public bool aivideo_show_enable 
        {
            get
            {
                return _aivideo_show_enable;
            }
            set
            {
                _aivideo_show_enable = value;
                cc();
            }
        }

        /// <summary>
        /// A plain integer code starting at 0. No mapping or range check exists here, so whatever
        /// number is assigned is what consumers receive.
        /// </summary>
        private int _aivideo_show_type = 0;
        public int aivideo_show_type
        {
            get
            {
                return _aivideo_show_type;
            }
            set
            {
                _aivideo_show_type = value;
                cc();
            }
        }

        #region screenhist
        /// <summary>
        /// Left and top default to 0 and width and height default to 500, so an untouched
        /// configuration describes a 500 by 500 area at the origin. None of the four setters clamps
        /// values, so zero, negative or off-screen numbers are stored unchanged.
        /// </summary>
        private int _screenhist_loc_left;
        public int screenhist_loc_left 
        {
            get
            {
                return _screenhist_loc_left;
            }
            set
            {
                _screenhist_loc_left = value;
                cc();
            }
        }
        
        private int _screenhist_loc_top;
        public int screenhist_loc_top 
        {
            get
            {
                return _screenhist_loc_top;
            }
            set
            {
                _screenhist_loc_top = value;
                cc();
            }
        }
        
        /// <summary>
        /// Defaults to false, unlike standby_first_topmost below, which starts true; the two
        /// topmost flags are stored separately.
        /// </summary>
        private bool _screenhist_topmost;
        public bool screenhist_topmost
        {
            get
            {
                return _screenhist_topmost;
            }
            set
            {
                _screenhist_topmost = value;
                cc();
            }
        }
        
        private int _screenhist_loc_width = 500;
        public int screenhist_loc_width 
        {
            get
            {
                return _screenhist_loc_width;
            }
            set
            {
                _screenhist_loc_width = value;
                cc();
            }
        }
        
        private int _screenhist_loc_height = 500;
        public int screenhist_loc_height 
        {
            get
            {
                return _screenhist_loc_height;
            }
            set
            {
                _screenhist_loc_height = value;
                cc();
            }
        }
        /// <summary>
        /// The setter still stores the value and raises a notification, but the getter ignores the
        /// field. A read after assigning false therefore still yields true.
        /// </summary>
        private bool _HistPageShowInSinglePage;
        public bool HistPageShowInSinglePage 
        {
            get
            {
                //为了统一，所有分页列表一律用一维的正方形列表呈现。
                return true;
            }
            set
            {
                _HistPageShowInSinglePage = value;
                cc();
            }
        }
        #endregion
        #region modebg
        /// <summary>
        /// Mode background is off by default. AutoPrintCountBackground beside it starts at 0 and
        /// accepts any integer, including negatives.
        /// </summary>
        private bool _EnableModeBackground;
        public bool EnableModeBackground 
        {
            get
            {
                return _EnableModeBackground;
            }
            set
            {
                _EnableModeBackground = value;
                cc();
            }
        }
        private int _AutoPrintCountBackground;
        public int AutoPrintCountBackground 
        {
            get
            {
                return _AutoPrintCountBackground;
            }
            set
            {
                _AutoPrintCountBackground = value;
                cc();
            }
        }
        #endregion

        #region presskey

        /// <summary>
        /// 全局按键，只用于功能触发。如截图，封锁
        /// </summary>
        private string _presskey = "";
        public string presskey 
        {
            get
            {
                return _presskey;
            }
            set
            {
                _presskey = value;
                cc();
            }
        }

        /// <summary>
        /// 热键，通过种类选择的，会移除
        /// </summary>
        private string _presskeyTP = "";
        public string presskeyTP 
        {
            get
            {
                return _presskeyTP;
            }
            set
            {
                _presskeyTP = value;
                cc();
            }
        }

        /// <summary>
        /// 热键，通过种类确认的，会移除
        /// </summary>
        private string _presskeyKP = "";
        public string presskeyKP 
        {
            get
            {
                return _presskeyKP;
            }
            set
            {
                _presskeyKP = value;
                cc();
            }
        }

        /// <summary>
        /// 热键，种类确定后、各种流程进行中开启关闭的，会移除
        /// </summary>
        private string _presskeyCP = "";
        public string presskeyCP 
        {
            get
            {
                return _presskeyCP;
            }
            set
            {
                _presskeyCP = value;
                cc();
            }
        }

        /// <summary>
        /// 热键，主流程关注的。会移除
        /// </summary>
        private string _presskeyCL = "";
        public string presskeyCL 
        {
            get
            {
                return _presskeyCL;
            }
            set
            {
                _presskeyCL = value;
                cc();
            }
        }

        /// <summary>
        /// 热键，只重置所选的风格，不关乎流程。
        /// </summary>
        private string _presskeyTL = "";
        public string presskeyTL 
        {
            get
            {
                return _presskeyTL;
            }
            set
            {
                _presskeyTL = value;
                cc();
            }
        }

        /// <summary>
        /// 热键，只重置所选的风格，不关乎流程。
        /// </summary>
        private string _presskeyPageup = "";
        public string presskeyPageup 
        {
            get
            {
                return _presskeyPageup;
            }
            set
            {
                _presskeyPageup = value;
                cc();
            }
        }
        /// <summary>
        /// Home and KL hotkeys follow the same pattern: an empty string by default and no format
        /// check.
        /// </summary>
        private string _presskeyHome = "";
        public string presskeyHome 
        {
            get
            {
                return _presskeyHome;
            }
            set
            {
                _presskeyHome = value;
                cc();
            }
        }
        private string _presskeyKL = "";
        public string presskeyKL 
        {
            get
            {
                return _presskeyKL;
            }
            set
            {
                _presskeyKL = value;
                cc();
            }
        }
        #endregion

        /// <summary>
        /// The unlock key starts as "". This class never compares it against anything, so deciding
        /// what an empty key means is left to the code that reads it.
        /// </summary>
        private string _unlock_key = "";
        public string unlock_key 
        {
            get
            {
                return _unlock_key;
            }
            set
            {
                _unlock_key = value;
                cc();
            }
        }
        /// <summary>
        /// Defaults to true, so a configuration that never sets this flag has the lock behavior
        /// enabled.
        /// </summary>
        private bool _auto_lock_whenstart = true;

        public bool auto_lock_whenstart 
        {
            get
            {
                return _auto_lock_whenstart;
            }
            set
            {
                _auto_lock_whenstart = value;
                cc();
            }
        }
        /// <summary>
        /// Defaults to false, unlike most of the nearby boolean switches, which start true.
        /// </summary>
        private bool _show_sys_msg;
        public bool show_sys_msg 
        {
            get
            {
                return _show_sys_msg;
            }
            set
            {
                _show_sys_msg = value;
                cc();
            }
        }


        /// <summary>
        /// Audio switch, on by default.
        /// </summary>
        private bool _enable_audio_ka = true;
        public bool enable_audio_ka 
        {
            get
            {
                return _enable_audio_ka;
            }
            set
            {
                _enable_audio_ka = value;
                cc();
            }
        }

        /// <summary>
        /// From here on, the presskey_page_* properties each keep one key string per screen and
        /// action, such as the style selection, payment, video confirmation, AI generation,
        /// template, print and photo type pages. All default to "", and none is checked for clashes
        /// with another, so one key may be assigned to several actions.
        /// </summary>
        private string _presskey_page_idx_start = "";
        public string presskey_page_idx_start 
        {
            get
            {
                return _presskey_page_idx_start;
            }
            set
            {
                _presskey_page_idx_start = value;
                cc();
            }
        }
        private string _presskey_page_styleslt_home = "";
        public string presskey_page_styleslt_home 
        {
            get
            {
                return _presskey_page_styleslt_home;
            }
            set
            {
                _presskey_page_styleslt_home = value;
                cc();
            }
        }
        private string _presskey_page_styleslt_pageup = "";
        public string presskey_page_styleslt_pageup 
        {
            get
            {
                return _presskey_page_styleslt_pageup;
            }
            set
            {
                _presskey_page_styleslt_pageup = value;
                cc();
            }
        }
        private string _presskey_page_styleslt_changestyle = "";
        public string presskey_page_styleslt_changestyle 
        {
            get
            {
                return _presskey_page_styleslt_changestyle;
            }
            set
            {
                _presskey_page_styleslt_changestyle = value;
                cc();
            }
        }
        private string _presskey_page_styleslt_confirm = "";
        public string presskey_page_styleslt_confirm 
        {
            get
            {
                return _presskey_page_styleslt_confirm;
            }
            set
            {
                _presskey_page_styleslt_confirm = value;
                cc();
            }
        }
        
        private string _presskey_page_pay_return = "";
        public string presskey_page_pay_return 
        {
            get
            {
                return _presskey_page_pay_return;
            }
            set
            {
                _presskey_page_pay_return = value;
                cc();
            }
        }

        #region vdconfirm
        /// <summary>
        /// Four key strings for the video confirmation page: home, page up, retake and next. They
        /// are independent of the style selection keys above, even where the action names match.
        /// </summary>
        private string _presskey_page_vdconfirm_home = "";
        public string presskey_page_vdconfirm_home 
        {
            get
            {
                return _presskey_page_vdconfirm_home;
            }
            set
            {
                _presskey_page_vdconfirm_home = value;
                cc();
            }
        }
        private string _presskey_page_vdconfirm_pageup = "";
        public string presskey_page_vdconfirm_pageup 
        {
            get
            {
                return _presskey_page_vdconfirm_pageup;
            }
            set
            {
                _presskey_page_vdconfirm_pageup = value;
                cc();
            }
        }
        private string _presskey_page_vdconfirm_repho = "";
        public string presskey_page_vdconfirm_repho 
        {
            get
            {
                return _presskey_page_vdconfirm_repho;
            }
            set
            {
                _presskey_page_vdconfirm_repho = value;
                cc();
            }
        }
        private string _presskey_page_vdconfirm_next = "";
        public string presskey_page_vdconfirm_next 
        {
            get
            {
                return _presskey_page_vdconfirm_next;
            }
            set
            {
                _presskey_page_vdconfirm_next = value;
                cc();
            }
        }
        #endregion

        #region aigc
        /// <summary>
        /// The AI generation page has its own home, page up, remake and next keys, separate from
        /// the video confirmation set.
        /// </summary>
        private string _presskey_page_aigc_home = "";
        public string presskey_page_aigc_home 
        {
            get
            {
                return _presskey_page_aigc_home;
            }
            set
            {
                _presskey_page_aigc_home = value;
                cc();
            }
        }
        private string _presskey_page_aigc_pageup = "";
        public string presskey_page_aigc_pageup 
        {
            get
            {
                return _presskey_page_aigc_pageup;
            }
            set
            {
                _presskey_page_aigc_pageup = value;
                cc();
            }
        }
        private string _presskey_page_aigc_remake = "";
        public string presskey_page_aigc_remake 
        {
            get
            {
                return _presskey_page_aigc_remake;
            }
            set
            {
                _presskey_page_aigc_remake = value;
                cc();
            }
        }
        private string _presskey_page_aigc_next = "";
        public string presskey_page_aigc_next 
        {
            get
            {
                return _presskey_page_aigc_next;
            }
            set
            {
                _presskey_page_aigc_next = value;
                cc();
            }
        }
        #endregion

        #region tp
        /// <summary>
        /// The template page exposes only home and next keys; there is no page up entry in this
        /// group.
        /// </summary>
        private string _presskey_page_template_home = "";
        public string presskey_page_template_home 
        {
            get
            {
                return _presskey_page_template_home;
            }
            set
            {
                _presskey_page_template_home = value;
                cc();
            }
        }
        
        private string _presskey_page_template_next = "";
        public string presskey_page_template_next 
        {
            get
            {
                return _presskey_page_template_next;
            }
            set
            {
                _presskey_page_template_next = value;
                cc();
            }
        }
        #endregion

        /// <summary>
        /// The print page has a home key and a print action key, both empty by default.
        /// </summary>
        private string _presskey_page_prt_home = "";
        public string presskey_page_prt_home 
        {
            get
            {
                return _presskey_page_prt_home;
            }
            set
            {
                _presskey_page_prt_home = value;
                cc();
            }
        }
        private string _presskey_page_prt_prt = "";
        public string presskey_page_prt_prt 
        {
            get
            {
                return _presskey_page_prt_prt;
            }
            set
            {
                _presskey_page_prt_prt = value;
                cc();
            }
        }

        #region photype
        /// <summary>
        /// Photo type page keys for home, category change and confirm.
        /// </summary>
        private string _presskey_page_photype_home = "";
        public string presskey_page_photype_home 
        {
            get
            {
                return _presskey_page_photype_home;
            }
            set
            {
                _presskey_page_photype_home = value;
                cc();
            }
        }

        private string _presskey_page_photype_catchange = "";
        public string presskey_page_photype_catchange 
        {
            get
            {
                return _presskey_page_photype_catchange;
            }
            set
            {
                _presskey_page_photype_catchange = value;
                cc();
            }
        }
        
        private string _presskey_page_photype_confirm = "";
        public string presskey_page_photype_confirm 
        {
            get
            {
                return _presskey_page_photype_confirm;
            }
            set
            {
                _presskey_page_photype_confirm = value;
                cc();
            }
        }
        #endregion

        /// <summary>
        /// Defaults to false. It is a separate switch from the key strings: setting it leaves every
        /// stored key untouched.
        /// </summary>
        private bool _disable_fastkey_inpage;
        public bool disable_fastkey_inpage 
        {
            get
            {
                return _disable_fastkey_inpage;
            }
            set
            {
                _disable_fastkey_inpage = value;
                cc();
            }
        }


        #region netchange
        /// <summary>
        /// The network change tip is on by default.
        /// </summary>
        private bool _enable_netchange_tip = true;
        public bool enable_netchange_tip 
        {
            get
            {
                return _enable_netchange_tip;
            }
            set
            {
                _enable_netchange_tip = value;
                cc();
            }
        }
        #endregion

        /// <summary>
        /// An integer code starting at 0, with no enum or range check. standby_dir_watch below
        /// starts as null, not "".
        /// </summary>
        private int _standby_pho_from_type;
        public int standby_pho_from_type {
            get
            {
                return _standby_pho_from_type;
            }
            set
            {
                _standby_pho_from_type = value;
                cc();
            }
        }
        private string _standby_dir_watch;
        public string standby_dir_watch {
            get
            {
                return _standby_dir_watch;
            }
            set
            {
                _standby_dir_watch = value;
                cc();
            }
        }
        /// <summary>
        /// Defaults to true.
        /// </summary>
        private bool _standby_first_topmost = true;
        /// <summary>
        /// 内置风格 和 待机图片 后显示，会覆盖掉音频拉伸情况下的隐藏
        /// </summary>
        public bool standby_first_topmost {
            get
            {
                return _standby_first_topmost;
            }
            set
            {
                _standby_first_topmost = value;
                cc();
            }
        }
        /// <summary>
        /// Defaults to true, so the newest images come first unless this is turned off.
        /// </summary>
        private bool _standby_first_new = true;
        /// <summary>
        /// 最新创作的图片显示在前，否则，在后
        /// </summary>
        public bool standby_first_new {
            get
            {
                return _standby_first_new;
            }
            set
            {
                _standby_first_new = value;
                cc();
            }
        }
        /// <summary>
        /// Both standby timings default to 5 seconds. Neither setter enforces a minimum, so 0 or
        /// negative values are stored as given.
        /// </summary>
        private int _standby_wait_sec = 5;
        public int standby_wait_sec {
            get
            {
                return _standby_wait_sec;
            }
            set
            {
                _standby_wait_sec = value;
                cc();
            }
        }

        /// <summary>
        /// With the default of 5, the next item comes every 5 seconds. Assigning 0 is accepted
        /// unchanged.
        /// </summary>
        private int _standby_playinteval_sec = 5;
        /// <summary>
        /// 每隔几秒播放下一个
        /// </summary>
        public int standby_playinteval_sec {
            get
            {
                return _standby_playinteval_sec;
            }
            set
            {
                _standby_playinteval_sec = value;
                cc();
            }
        }
        /// <summary>
        /// Order and style are integer codes starting at 0. Any integer can be assigned, since
        /// nothing here validates them.
        /// </summary>
        private int _standby_pho_order_type;
        public int standby_pho_order_type {
            get
            {
                return _standby_pho_order_type;
            }
            set
            {
                _standby_pho_order_type = value;
                cc();
            }
        }
        private int _standby_pho_style_type;
        public int standby_pho_style_type {
            get
            {
                return _standby_pho_style_type;
            }
            set
            {
                _standby_pho_style_type = value;
                cc();
            }
        }
    }
}
