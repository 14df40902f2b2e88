/*
 * Describes the configuration objects behind printing and event handling. PrintParamInfo gathers
 * one printer setting: paper size and margins as SizeItem values, fit and alignment choices, copy
 * counts, and watermark, seal, NFC and grouping data. param_info carries the parameters of one
 * event step. It can nest further do_event_info steps in do_events, list SourceFileInfo inputs and
 * embed a whole PrintParamInfo for history printing. The param_info___* classes are narrow shapes
 * whose members reuse param_info's names and types. Several classes create their GUID id on first
 * read, and many defaults live in initializers that run on construction.
 */
using Lib.Model;
using Lib.Model.PhoSet;
using Newtonsoft.Json;
using System;

namespace System
{
    /// <summary>
    /// One printer setting whose members are plain get/set pairs with no validation. Defaults come
    /// from field and property initializers, and Json.NET runs them because it calls the
    /// parameterless constructor. A new or JSON-loaded object therefore starts with center
    /// alignment, fit mode 0, one default copy, a maximum of 10, printing and print animation on,
    /// seal port 63333, an empty seal list and child_enable true.
    /// </summary>
    [Searchable]
    [Serializable]
    public class PrintParamInfo 
    {
        string _id;
        /// <summary>
        /// Created lazily: the first read while _id is null, empty or whitespace stores a new GUID
        /// string, and later reads return that same value. A serializer reading id therefore always
        /// writes a non-empty id. Setting it back to whitespace makes the next read generate a
        /// different one.
        /// </summary>
        public string id
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_id))
                {
                    _id = Guid.NewGuid().ToString();
                }
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public string img_file_path { get; set; }


        public string printer_name { get; set; }

        public string solu_name { get; set; }

        /// <summary>
        /// 0彩印，1，黑白
        /// </summary>
        public int printer_type { get; set; }

        /// <summary>
        /// 水平
        /// </summary>
        public SizeItem paper_size_hor { get; set; }

        /// <summary>
        /// 垂直
        /// </summary>
        public SizeItem paper_size_ver { get; set; }

        /// <summary>
        /// Each margin is a SizeItem value, so an unset margin is a zero length in the unit enum's
        /// zero member. Because SizeItem is a struct, change a margin by assigning a whole new
        /// SizeItem rather than setting len through the property.
        /// </summary>
        public SizeItem paper_margin_left { get; set; }
        public SizeItem paper_margin_top { get; set; }
        public SizeItem paper_margin_right { get; set; }
        public SizeItem paper_margin_bottom { get; set; }

        /// <summary>
        /// Starts at 0, the first mode in the summary below. The setter also accepts values outside
        /// 0 to 3.
        /// </summary>
        int _content_fit_to_paper_int = 0;
        /// <summary>
        /// 0(默认)以内缩放，
        /// 1:以外缩放
        /// 2:完全拉伸
        /// 3:无缩放
        /// </summary>
        public int content_fit_to_paper_int
        {
            get
            {
                return _content_fit_to_paper_int;
            }
            set
            {
                _content_fit_to_paper_int = value;
            }
        }
        public bool content_fit_to_paper { get; set; }//废弃 


        /// <summary>
        /// Alignment starts at center here and in _content_align_ver below, so a setting that never
        /// assigns either centers the content.
        /// </summary>
        PAlignHor _content_align_hor = PAlignHor.center;

        /// <summary>
        /// 水平对齐。AlignmentX.left、AlignmentX.right、AlignmentX.center
        /// </summary>
        public PAlignHor content_align_hor
        {
            get
            {
                return _content_align_hor;
            }
            set
            {
                _content_align_hor = value;
            }
        }

        PAlignVer _content_align_ver = PAlignVer.center;
        /// <summary>
        /// 垂直对齐：AlignmentY.center,AlignmentY.top,AlignmentY.bottom
        /// </summary>
        public PAlignVer content_align_ver
        {
            get
            {
                return _content_align_ver;
            }
            set
            {
                _content_align_ver = value;
            }
        }

        /// <summary>
        /// Stored as given; PResolutionType further down pairs a value of this same type with a
        /// desc string.
        /// </summary>
        public PrinterResolution printer_dpi { get; set; }
        /// <summary>
        /// Nullable, so a setting can leave the orientation unchosen (null), which is distinct from
        /// an explicit false. The getter and setter pass the value through unchanged.
        /// </summary>
        bool? _isLandscape;
        public bool? isLandscape
        {
            get
            {
                return _isLandscape;
            }
            set
            {
                _isLandscape = value;
            }
        }

        public int paper_size_type { get; set; }

        /// <summary>
        /// Starts at 1. Nothing here compares it with print_max_count, which starts at 10, so a
        /// default above the maximum or a zero or negative count is accepted.
        /// </summary>
        int _print_default_count = 1;
        public int print_default_count
        {
            get
            {
                return _print_default_count;
            }
            set
            {
                _print_default_count = value;
            }
        }

        /// <summary>
        /// 内边距：左
        /// </summary>
        public int print_content_inner_left { get; set; }
        /// <summary>
        /// 内边距：右
        /// </summary>
        public int print_content_inner_right { get; set; }
        /// <summary>
        /// 内边距：上
        /// </summary>
        public int print_content_inner_top { get; set; }
        /// <summary>
        /// 内边距:下
        /// </summary>
        public int print_content_inner_bottom { get; set; }

        /// <summary>
        /// Starts as an empty string rather than null, so print_fore_img on a new object reads "".
        /// A caller or deserializer can still set it to null.
        /// </summary>
        string _print_fore_img = "";
        /// <summary>
        /// 印制前景图
        /// </summary>
        public string print_fore_img
        {
            get
            {
                return _print_fore_img;
            }
            set
            {
                _print_fore_img = value;
            }
        }


        int _print_max_count = 10;
        /// <summary>
        /// 印制份数
        /// </summary>
        public int print_max_count
        {
            get
            {
                return _print_max_count;
            }
            set
            {
                _print_max_count = value;
            }
        }
        /// <summary>
        /// Printing is enabled unless turned off. JSON that omits print_enable leaves it true,
        /// because the field initializer runs when the object is constructed.
        /// </summary>
        bool _print_enable = true;

        /// <summary>
        /// 是否可印制
        /// </summary>
        public bool print_enable
        {
            get
            {
                return _print_enable;
            }
            set
            {
                _print_enable = value;
            }
        }




        /// <summary>
        /// 水印大小
        /// </summary>
        public int WaterMarkOvcoat { get; set; }



        /// <summary>
        /// 水印信息
        /// </summary>
        public string WaterMakeImgUrl { get; set; }

        /// <summary>
        /// 开启水印
        /// </summary>
        public bool OpenWaterMake { get; set; }


        /// <summary>
        /// 开启印章
        /// </summary>
        public bool OpenSealPrint { get; set; }

        /// <summary>
        /// 读卡器IP
        /// </summary>
        public string SealIP { get; set; }

        /// <summary>
        /// 印章显示位置top
        /// </summary>
        public string SealTop { get; set; }
        
        /// <summary>
        /// 印章左边距
        /// </summary>
        public string SealLeft { get; set; }


        /// <summary>
        /// 图层左边距
        /// </summary>
        public int ModelX { get; set; }
        /// <summary>
        /// 图层上边距
        /// </summary>
        public int ModelY{ get; set; }
        /// <summary>
        /// 图层宽度
        /// </summary>
        public int ModelWidth { get; set; }
        /// <summary>
        /// 图层高度
        /// </summary>
        public int ModelHeight { get; set; }

        /// <summary>
        /// 图章的图层路径
        /// </summary>
        public string SealModelImgPath { get; set; }

        /// <summary>
        /// 公安印章印制定义多份印章
        /// </summary>
        public System.Collections.Generic.List<SealPrintInfo> sealPrintInfos { get; set; } = new System.Collections.Generic.List<SealPrintInfo>();

        /// <summary>
        /// 印章端口,默认为63333
        /// </summary>
        public int SealPort { get; set; } = 63333;

        /// <summary>
        /// 公安印章印制定义多份印章
        /// </summary>
        public bool OpenPrintMore{ get; set; }

        /// <summary>
        /// 签收NFC联网的 URL地址
        /// </summary>
        public string NFC_Url { get; set; }
        /// <summary>
        /// nfc写卡器设备名称
        /// </summary>
        public string NFC_Device { get; set; }

        /// <summary>
        /// 是否开启打印签收NFC 信息
        /// </summary>
        public bool print_NFC { get; set; }

        /// <summary>
        /// The print animation is on by default, and only an explicit false turns it off.
        /// </summary>
        bool _print_animation=true;
        /// <summary>
        /// 是否开起打印动画
        /// </summary>
        public bool print_animation
        {
            get
            {
                return _print_animation;
            }
            set
            {
                _print_animation = value;
            }
        }

        /// <summary>
        /// Defaults to false, so the white background is used only when a setting enables it.
        /// </summary>
        bool _print_whitebg;
        /// <summary>
        /// 相纸定制线打印等时，底色给白色
        /// </summary>
        public bool print_whitebg
        {
            get
            {
                return _print_whitebg;
            }
            set
            {
                _print_whitebg = value;
            }
        }


        public string code { get; set; }
        /// <summary>
        /// 苹果直连SDK打印
        /// </summary>
        bool _disable_dnp_sdk_cmd;
        public bool disable_dnp_sdk_cmd
        {
            get
            {
                return _disable_dnp_sdk_cmd;
            }
            set
            {
                _disable_dnp_sdk_cmd = value;
            }
        }

        /// <summary>
        /// Defaults to false; like its neighbouring flags, the setter has no side effects.
        /// </summary>
        bool _cut_enable;
        public bool cut_enable
        {
            get
            {
                return _cut_enable;
            }
            set
            {
                _cut_enable = value;
            }
        }

        string _api_token;
        public string api_token
        {
            get
            {
                return _api_token;
            }
            set
            {
                _api_token = value;
            }
        }

        bool _is_white_do;
        public bool is_white_do
        {
            get
            {
                return _is_white_do;
            }
            set
            {
                _is_white_do = value;
            }
        }

        public int print_rst_count { get; set; }



        /// <summary>
        /// Null until assigned. adapt_to_photypes_detail below is also keyed by pho_type, but the
        /// two collections are separate properties that are set independently.
        /// </summary>
        public System.Collections.Generic.List<pho_type> adapt_to_photypes { get; set; }

        /// <summary>Sub-categories chosen per photo type.</summary>
        public System.Collections.Generic.Dictionary<pho_type, string[]> adapt_to_photypes_detail { get; set; }

        /// <summary>Id of the printer setting this one is grouped under; empty for a top-level setting.</summary>
        public string group_id { get; set; }

        /// <summary>
        /// Whether this printer takes part when its group prints (PrintPool picks the group's
        /// printers by it, the group's own setting included), so a setting saved without it prints.
        /// </summary>
        public bool child_enable { get; set; } = true;

        public int uv_type { get; set; }

        public int uv_upload_type { get; set; }

        public bool isCommon { get; set; }
        public int gc_linetype_h_hv { get; set; }

        public int gc_linetype_v { get; set; }
    }

    /// <summary>
    /// A length together with its unit. Because it is a struct, every read of a property returns a
    /// copy, so info.paper_size_hor.len = 5 does not compile. Write info.paper_size_hor = new
    /// SizeItem { len = 5, len_unit = u } instead.
    /// </summary>
    public struct SizeItem
    {
        public float len { get; set; }
        public PUnitType len_unit { get; set; }
    }
    /// <summary>
    /// A named size with width and height as SizeItem values, each with its own unit, plus a desc
    /// text and an int id. Unlike the GUID ids elsewhere, this id is not generated and stays 0
    /// unless set.
    /// </summary>
    [Serializable]
    [Searchable]
    public class PhoSizeType
    {
        public SizeItem wd { get; set; }
        public SizeItem ht { get; set; }

        public string desc { get; set; }
        public int id { get; set; }
    }

    /// <summary>
    /// Pairs a PUnitType with a desc string; PResolutionType below has the same shape for
    /// PrinterResolution.
    /// </summary>
    [Serializable]
    [Searchable]
    public class PhoSizeUnitType
    {
        public PUnitType type { get; set; }
        public String desc { get; set; }

    }

    [Serializable]
    [Searchable]
    public class PResolutionType
    {
        public PrinterResolution dpi { get; set; }
        public String desc { get; set; }

    }


    /// <summary>
    /// 1、配置：优先级： 1、自身配置，2、继承全局配置
    /// 2、写死 优先级：用哪种方法，执行后拿的到结果？
    /// </summary>
    [Serializable]
    [Searchable]
    public class param_info
    {

        /// <summary>
        /// One flat set of parameters serves every event type. The param_info___* shapes at the end
        /// of the file each carry a subset of these same member names and types.
        /// </summary>
        public string space_name { get; set; }
        public string target_uicode { get; set; }
        /// <summary>
        /// Has no initializer, so it stays 0 unless set, unlike api_max_wait_millsec, which starts
        /// at 5000.
        /// </summary>
        public int max_wait_millsec { get; set; }
        string _id;
        /// <summary>
        /// Follows the same lazy GUID rule as PrintParamInfo.id: a value is generated on the first
        /// read of a blank id and kept afterwards.
        /// </summary>
        public string id
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_id))
                {
                    _id = Guid.NewGuid().ToString();
                }
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        /// <summary>
        /// 500 unless set; the setter does not reject zero or negative durations.
        /// </summary>
        int _animation_dur_millsec = 500;
        /// <summary>
        /// 动画持续时间
        /// </summary>
        public int animation_dur_millsec
        {
            get
            {
                return _animation_dur_millsec;
            }
            set
            {
                _animation_dur_millsec = value;
            }
        }

        /// <summary>
        /// True by default, so a new element is created unless a setting turns this off.
        /// </summary>
        bool _is_create_new = true;
        /// <summary>
        /// 实现类为转场动画优化,是否创建新元素
        /// </summary>
        public bool is_create_new
        {
            get
            {
                return _is_create_new;
            }
            set
            {
                _is_create_new = value;
            }
        }
        /// <summary>
        /// 5000 milliseconds unless set, and kept separate from max_wait_millsec, which has no
        /// default.
        /// </summary>
        int _api_max_wait_millsec = 5000;
        /// <summary>
        /// API的话，最大请求时间，以防阻塞
        /// </summary>
        public int api_max_wait_millsec
        {
            get
            {
                return _api_max_wait_millsec;
            }
            set
            {
                _api_max_wait_millsec = value;
            }
        }
        /// <summary>
        /// The field name differs from the property name. Json.NET writes and reads
        /// visible_after_event, while binary serialization stores _visible_after_animation, so
        /// renaming either one changes a different saved format.
        /// </summary>
        bool? _visible_after_animation;
        /// <summary>
        /// 展示动画后，是否直接设置ele的isVisible=true
        /// null:什么也不做，会按照实现类的处理
        /// true/false：强制改变.
        /// </summary>
        public bool? visible_after_event
        {
            get
            {
                return _visible_after_animation;
            }
            set
            {
                _visible_after_animation = value;
            }
        }
        /// <summary>
        /// 动画类型
        /// </summary>
        public ShaderEffectType animation_type { get; set; }

        /// <summary>
        /// 展示名,给客户看的
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// 执行程序路径
        /// </summary>
        public string path_exe { get; set; }

        /// <summary>
        /// A delegate set at run time; no member in this file invokes it.
        /// </summary>
        public Action action { get; set; }

        /// <summary>
        /// 当是媒体时的：配置 项目
        /// </summary>
        public eventtype adjust_event { get; set; }

        public int media_start_pos_ms { get; set; }

        /// <summary>
        /// 当 1、触发程序为API时，程序来源
        /// </summary>
        public string apiname { get; set; }
        /// <summary>
        /// 当 1、触发程序为API时，API URL
        /// </summary>
        public string apipath { get; set; }

        /// <summary>
        /// 什么情形下 才触发这个参数
        /// </summary>
        public do_event_conditon[] conditions { get; set; }//废弃，条件也统一放置顶级空间中。不放入参数配置之中

        /// <summary>
        /// Nullable, so null means no time was given, rather than DateTime.MinValue.
        /// </summary>
        public DateTime? DateTime_Do { get; set; }

        /// <summary>
        /// Integer position and size. The wd and ht members further down are separate double
        /// values, so setting one pair does not change the other.
        /// </summary>
        public int val_wd { get; set; }
        public int val_ht { get; set; }
        public int val_left { get; set; }
        public int val_top { get; set; }
        /// <summary>
        /// 是否可以移动
        /// </summary>
        public bool can_move { get; set; }
        /// <summary>
        /// 是否可以缩放
        /// </summary>
        public bool can_scale { get; set; }
        /// <summary>
        /// 是否可以旋转
        /// </summary>
        public bool can_rotate { get; set; }


        public int param_pho_idx { get; set; }

        public double wd { get; set; }
        public double ht { get; set; }
        public double opt { get; set; }
        public string val_text { get; set; }
        public string val_img_path { get; set; }
        
        public string val_img_path_key { get; set; } 
        /// <summary>
        /// Shares its name and type with SourceFileInfo.val_img_source_type and
        /// param_info___add_img_to_ui.val_img_source_type.
        /// </summary>
        public bg_img_file_type val_img_source_type { get; set; }
        
        /// <summary>
        /// Null unless assigned; each SourceFileInfo in it gets its own lazily created GUID id.
        /// </summary>
        public SourceFileInfo[] lst_files_for_api { get; set; }
        
       
        public uiitem_base val_ele { get; set; }
        public string val_uicode { get; set; }
        public string val_id { get; set; }
        /// <summary>
        /// ref: eventtype_watch_file_name_endwith
        /// </summary>
        public string val_ele_id { get; set; }
        /// <summary>
        /// Each entry is a full do_event_info whose own do_event_param can hold more do_events, so
        /// parameters and events can nest to any depth. Code that walks them must stop at null
        /// arrays, which is the default.
        /// </summary>
        public do_event_info[] do_events { get; set; }
        public string animation_viewold_code { get; set; }
        /// <summary>
        /// UI中清除所有层级动画
        /// </summary>
        public bool clear_level_all { get; set; }
        
        public string val_api_param { get; set; }
        public string val { get; set; }





        //Call_Api 的枚举类型，则指向此。

        //可选：
        /// <summary>
        ///  Call Api 传参规则：
        ///  1、UI快照
        /// </summary>
        public bool use_global_snapshot { get; set; }

        /// <summary>
        /// Call Api 传参规则：
        /// 2、某事件完后的图片
        /// </summary>
        public string ref_event_name { get; set; }
        /// <summary>
        /// 参数获取方式：如果图片来源为照片中第几张的配置，那第几张照片是怎么配置的
        /// </summary>
        bg_img_file_type _api_out_img_source_type = bg_img_file_type.file_pho_done_p;
        /// <summary>
        /// Defaults to file_pho_done_p through the field above, so only settings that want another
        /// source need to set it.
        /// </summary>
        public bg_img_file_type api_out_img_source_type
        {
            get
            {
                return _api_out_img_source_type;
            }
            set
            {
                _api_out_img_source_type = value;
            }
        }

        /// <summary>
        /// API输出结果：
        /// 2、照片图片路径set get 
        /// </summary>
        public int api_out_pho_idx { get; set; }


        /// <summary>
        /// 特定照片的路径
        /// </summary>
        public string api_out_pho_path { get; set; }
        public string api_out_img_copyto { get; set; }

        /// <summary>
        /// 手动政府版，erp工号扩展参数
        /// </summary>
        public string ext_1 { get; set; }
        public string ext_2 { get; set; }
        public string ext_3 { get; set; }

        /// <summary>
        /// 盲水印分辨率
        /// </summary>
        int _dpi = 96;
        /// <summary>
        /// A pass-through over _dpi, which starts at 96.
        /// </summary>
        public int dpi
        {
            get
            {
                return _dpi;
            }
            set
            {
                _dpi = value;
            }
        }


        /// <summary>
        /// Off by default. It and upload_wait_max_milsec, which is 30000 unless set, are
        /// independent values with no check between them.
        /// </summary>
        bool _upload_wait;
        /// <summary>
        /// 结果等待上传服务返回。
        /// </summary>
        public bool upload_wait
        {
            get
            {
                return _upload_wait;
            }
            set
            {
                _upload_wait = value;
            }
        }
        int _upload_wait_max_milsec =30000;
        /// <summary>
        /// 上传等待最大时间，以防阻塞,当等待服务端返回时，属于OV网销有效，看回显
        /// </summary>
        public int upload_wait_max_milsec
        {
            get
            {
                return _upload_wait_max_milsec;
            }
            set
            {
                _upload_wait_max_milsec = value;
            }
        }
        /// <summary>
        /// 监听文件夹类型：和watch_dir配合使用
        /// 如果是以时间分类，则只需配置watch_dir。比如：xx/yyyy-MM-dd。filecount和 file_still_millsec的话，要配置，如果不配置没有约束，会监听到一些无关的文件。
        /// 如果是全部文件夹，则需要配置：filecount和file_still_millsec。
        /// 如果不习惯，可以给两个子类自己设置参数配置。
        /// </summary>
        public string watch_file_endwith { get; set; }



        /// <summary>
        /// 顶级配置：监控文件夹下文件个数
        /// </summary>
        public string watch_dir { get; set; }
        /// <summary>
        /// Backs the property watch_still_millsec rather than one of its own name, so JSON uses
        /// watch_still_millsec. It starts at 2000 milliseconds.
        /// </summary>
        int _file_still_millsec = 2000;
        /// <summary>
        /// match_type为 eventtypr_watch_file_dir_all_filecount_stilled 时用
        /// 文件静止时间，注意：如果这个时间太短，可能会造成图片没有写完整，读取到了，报找不到文件的问题。
        /// </summary>
        public int watch_still_millsec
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
        /// 监听文件夹类型：和watch_dir配合使用,数量
        /// 如果是以时间分类，则只需配置watch_dir。比如：xx/yyyy-MM-dd。filecount和 file_still_millsec的话，要配置，如果不配置没有约束，会监听到一些无关的文件。
        /// 如果是全部文件夹，则需要配置：filecount和file_still_millsec。
        /// 如果不习惯，可以给两个子类自己设置参数配置。
        /// </summary>

        int _listen_filecount=1;
        /// <summary>
        /// A pass-through over _listen_filecount, which starts at 1. JSON and other property-based
        /// code use the name watch_filecount.
        /// </summary>
        public int watch_filecount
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

        /// <summary>
        /// 当监听目录图片且返回多结果时，需要添加到同一个 ui集合场景内时
        /// </summary>
        int _add_idx = -1;


        /// <summary>
        /// 当监听目录图片且返回多结果时，需要添加到同一个 ui集合场景内时
        /// </summary>
        public int add_idx
        {
            // Returns _add_idx, which starts at -1, so an object that never set it can be told
            // apart from one set to 0.
            get
            {
                return _add_idx;
            }
            set
            {
                _add_idx = value;
            }
        }
        /// <summary>二维码直接展示的话
        /// 输出图片路径
        /// </summary>
        public string out_pho_path { get; set; }
        /// <summary>
        /// The property shares its name with its enum type. C# accepts this and still resolves a
        /// member access on that name to the enum when the member is static.
        /// </summary>
        public cut_area_type cut_area_type { get; set; }

        /// <summary>
        /// 使用鼠标写像素的话，当做key
        /// </summary>
        public string key { get; set; }
        /// <summary>
        /// 嵌入图片使用base64,反向解析之后给这个字段赋值
        /// </summary>
        public bool enc_base64 { get; set; }

        /// <summary>
        /// 扩展数据，非原始裁切图的数据，比如印章数据
        /// </summary>
        public SourceFileInfo upload_extfile { get; set; }

        /// <summary>
        /// 上传类型：0、通用扩展上传，1、招生考试专用上传,2、签收NFC数据上传
        /// </summary>
        public int uploda_type { get; set; }


        /// <summary>
        /// 在ECM存储名称(非常重用的参数):F:/XML文件名时间格式化字符串/图片名称时间格式化字符串
        /// </summary>
        public string upload_target_namefmt { get; set; }


        /// <summary>
        /// 历史照片中哪张照片用于打印
        /// </summary>
        public string print_hist_file { get; set; }

        /// <summary>
        /// 是否启动历史照片打印
        /// </summary>
        public bool print_hist { get; set; }


        /// <summary>
        /// Starts at 1, and the setter accepts any int. Nothing here checks it against the
        /// print_max_count inside print_hist_param.
        /// </summary>
        int _print_hist_count=1;
        /// <summary>
        /// 历史照片打印份数
        /// </summary>
        public int print_hist_count
        {
            get
            {
                return _print_hist_count;
            }
            set
            {
                _print_hist_count = value;
            }
        }

        /// <summary>
        /// 历史照片打印定义
        /// </summary>
        public PrintParamInfo print_hist_param { get; set; }
    }
    /// <summary>
    /// Points to one input file: val_img_source_type gives its kind, val_img_path a path and
    /// val_img_source_key a lookup key. Like the other models, it has a GUID id created on first
    /// read.
    /// </summary>
    [Searchable]
    public class SourceFileInfo
    {
        string _id;
        public string id
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_id))
                {
                    _id = Guid.NewGuid().ToString();
                }
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        /// <summary>
        /// 资源类型
        /// </summary>
        public bg_img_file_type val_img_source_type { get; set; }

        /// <summary>
        /// 扩展资源定义配置：参数配置类
        /// 当val_img_source_type=eventtype_update_param值，指向此
        /// Prex_M_，使用进程定义的内存变量
        /// </summary>
        public int param_pho_idx { get; set; }//废弃，客户要自动找最新的，应该设置添加参数一个

        public string val_img_path { get; set; }
        public string name { get; set; }

        /// <summary>
        /// 当val_img_source_type为{ximg_Prex_M_}时，指向对应的val_img_source_key
        /// 通常指向一个内存变量,通常是一个图片路径， 主要用于API触发
        /// 目前此开始的key:UI界面打算修改密码，传入用户编码
        /// Prex_M_
        /// </summary>
        public string val_img_source_key { get; set; }

    }

    /// <summary>
    /// The param_info___* classes below are narrow shapes for single event types, and every member
    /// name and type in them also exists on param_info. do_event_info's matching write-only
    /// properties turn an instance into its do_event_param.
    /// </summary>
    public class param_info___pen_color_changed
    {
        public string val_img_path { get; set; }
    }
    /// <summary>
    /// Position and size are ints here, matching param_info's val_left, val_top, val_wd and val_ht
    /// rather than its double wd and ht.
    /// </summary>
    public class param_info___add_img_to_ui
    {
        public string target_uicode { get; set; }
        public int val_left { get; set; }
        public int val_top { get; set; }
        public int val_wd { get; set; }
        public int val_ht { get; set; }

        /// <summary>
        /// 是否可以移动
        /// </summary>
        public bool can_move { get; set; }
        /// <summary>
        /// 是否可以缩放
        /// </summary>
        public bool can_scale { get; set; }
        /// <summary>
        /// 是否可以旋转
        /// </summary>
        public bool can_rotate { get; set; }

        public string val_img_path { get; set; }
        public bg_img_file_type val_img_source_type { get; set; }
    }

    /// <summary>
    /// Same layout as param_info___add_img_to_ui, without the image path and source type.
    /// </summary>
    public class param_info___add_drawing_to_ui
    {
        public string target_uicode { get; set; }
        public int val_left { get; set; }
        public int val_top { get; set; }
        public int val_wd { get; set; }
        public int val_ht { get; set; }

        /// <summary>
        /// 是否可以移动
        /// </summary>
        public bool can_move { get; set; }
        /// <summary>
        /// 是否可以缩放
        /// </summary>
        public bool can_scale { get; set; }
        /// <summary>
        /// 是否可以旋转
        /// </summary>
        public bool can_rotate { get; set; }
    }

    public class param_info___clear_children
    {
        public string target_uicode { get; set; }
    }

    /// <summary>
    /// Carries val_img_path_key rather than a path, matching param_info.val_img_path_key.
    /// </summary>
    public class param_info___save_ele_to_img
    {
        /// <summary>
        /// 空则默认相对于当前UI集合/当前界面
        /// </summary>
        public string target_uicode { get; set; }
        public string val_img_path_key { get; set; }
    }

    public class param_info___img_path_changed
    {  
        /// <summary>
        /// 空则默认相对于当前UI集合/当前界面
        /// </summary>
        public string target_uicode { get; set; }
        public string val_img_path { get; set; }
    }

    public class param_info___text_changed
    {
        /// <summary>
        /// 空则默认相对于当前UI集合/当前界面
        /// </summary>
        public string target_uicode { get; set; }
        public string val_text { get; set; }
    }
}
