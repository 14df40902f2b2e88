/*
 * Defines the print job parameters exchanged as JSON, and the small value types and enums they
 * use. PrintParamInfo gathers printer, paper, layout, copy-count and seal-printer settings.
 * Several of its properties use backing fields with initial values, so a JSON document that omits
 * them keeps those defaults when Json.NET deserializes it. Sizes and margins are SizeItem values
 * that pair a length with a PUnitType, and alignment and resolution use PAlignHor, PAlignVer and
 * PrinterResolution. The enum members carry DescriptionAttribute labels for display.
 */
using System;
using System.ComponentModel;

namespace System
{
    //传入的客户端入参
    [System.Serializable]
    public class PrintParamInfo
    {
        public string NFC_Device { get; set; }
        public string NFC_Url { get; set; }
        /// <summary>
        /// Starts as true, so NFC printing stays on unless the incoming data sets print_NFC to
        /// false.
        /// </summary>
        private bool _print_NFC = true;
        /// <summary>
        /// 是否打印NFC
        /// </summary>
        public bool print_NFC
        {
            get { return _print_NFC; }
            set { _print_NFC = value; }
        }
        
        /// <summary>
        /// SealIP and SealPort give the endpoint that the seal tool connects to over TCP, and also
        /// the host and port of its HTTP request; SealTop and SealLeft are kept as strings.
        /// </summary>
        public string SealIP { get; set; }
        public string SealTop { get; set; }
        public string SealLeft { get; set; }
        public bool OpenSealPrint { get; set; } = false;
        /// <summary>
        /// Defaults to port 63333 when the job data gives no port.
        /// </summary>
        public int SealPort { get; set; } = 63333;

        private string _id;
        /// <summary>
        /// 唯一标识
        /// </summary>
        public string id
        {
            get
            {
                // On first read, the getter replaces a null, empty or whitespace id (such as "  ")
                // with a new GUID and stores it, so later reads of the same object return that
                // same value.
                if (string.IsNullOrWhiteSpace(_id))
                    _id = Guid.NewGuid().ToString();
                return _id;
            }
            set { _id = value; }
        }
        //本地图片绝对路径
        public string img_file_path { get; set; }
        /// <summary>
        /// 打印机名称
        /// </summary>
        public string printer_name { get; set; }
        /// <summary>
        /// 打印机方案
        /// </summary>
        public string solu_name { get; set; }
        /// <summary>
        /// 打印机类型
        /// </summary>
        public int printer_type { get; set; }
        /// <summary>
        /// 打印纸张横向像素宽
        /// </summary>
        public SizeItem paper_size_hor { get; set; }
        /// <summary>
        /// 打印纸张纵向像素高
        /// </summary>
        public SizeItem paper_size_ver { get; set; }
        /// <summary>
        /// 打印纸张左边距像素
        /// </summary>
        public SizeItem paper_margin_left { get; set; }
        /// <summary>
        /// 打印纸张上边距像素
        /// </summary>
        public SizeItem paper_margin_top { get; set; }
        /// <summary>
        /// 打印纸张右边距像素
        /// </summary>
        public SizeItem paper_margin_right { get; set; }
        /// <summary>
        /// 打印纸张下边距像素
        /// </summary>
        public SizeItem paper_margin_bottom { get; set; }
        /// <summary>
        /// 整型自适应
        /// </summary>
        private int _content_fit_to_paper_int = 0;
        /// <summary>
        /// 整型自适应
        /// </summary>
        public int content_fit_to_paper_int { get { return _content_fit_to_paper_int; } set { _content_fit_to_paper_int = value; } }
        /// <summary>
        /// 是否满版打印
        /// </summary>
        public bool content_fit_to_paper { get; set; }

        /// <summary>
        /// Horizontal and vertical alignment both start at center, the middle member of their
        /// enums.
        /// </summary>
        private PAlignHor _content_align_hor = PAlignHor.center;
        /// <summary>
        /// 左右对齐
        /// </summary>
        public PAlignHor content_align_hor
        {
            get { return _content_align_hor; }
            set { _content_align_hor = value; }
        }

        private PAlignVer _content_align_ver = PAlignVer.center;
        /// <summary>
        /// 上下对齐
        /// </summary>
        public PAlignVer content_align_ver
        {
            get { return _content_align_ver; }
            set { _content_align_ver = value; }
        }
        /// <summary>
        /// 分辨率选择
        /// </summary>
        public PrinterResolution printer_dpi { get; set; }
        /// <summary>
        /// 横纵向
        /// </summary>
        private bool? _isLandscape = null;
        /// <summary>
        /// 横纵向
        /// </summary>
        public bool? isLandscape { get { return _isLandscape; } set { _isLandscape = value; } }

        //纸张大小1=支持的类型
        public int paper_size_type { get; set; }
        /// <summary>
        /// The copy count starts at 1 and the maximum below starts at 10; this class itself does
        /// not clamp either value.
        /// </summary>
        private int _print_default_count = 1;
        /// <summary>
        /// 打印张数，每增加1张会额外多打印一张副本
        /// </summary>
        public int print_default_count { get { return _print_default_count; } set { _print_default_count = value; } }
        private int _print_max_count = 10;
        /// <summary>
        /// 打印最大张数
        /// </summary>
        public int print_max_count { get { return _print_max_count; } set { _print_max_count = value; } }

        /// <summary>
        /// Printing is enabled by default, while the DNP SDK switch, paper cutting and white-paper
        /// printing below all default to false.
        /// </summary>
        private bool _print_enable = true;
        /// <summary>
        /// 是否启用打印
        /// </summary>
        public bool print_enable { get { return _print_enable; } set { _print_enable = value; } }
        private bool _disable_dnp_sdk_cmd = false;
        /// <summary>
        /// 是否禁用DNPSDK打印
        /// </summary>
        public bool disable_dnp_sdk_cmd { get { return _disable_dnp_sdk_cmd; } set { _disable_dnp_sdk_cmd = value; } }
        private bool _cut_enable = false;
        /// <summary>
        /// 是否启用切纸
        /// </summary>
        public bool cut_enable { get { return _cut_enable; } set { _cut_enable = value; } }
        private bool _is_white_do = false;
        /// <summary>
        /// 是否白纸打印
        /// </summary>
        public bool is_white_do { get { return _is_white_do; } set { _is_white_do = value; } }
        //打印的份数
        public int print_rst_count { get; set; }
        //是否修图打印,1=修图过后的，0=原是
        public bool isCommon { get; set; }
        //独立的前景图
        public string print_fore_img { get; set; }
        //整体偏移设置
        public int print_content_inner_left { get; set; }
        public int print_content_inner_right { get; set; }
        public int print_content_inner_top { get; set; }
        public int print_content_inner_bottom { get; set; }
    }
    /// <summary>
    /// Pairs a length with its unit. As a struct it is copied on assignment, and its default is len
    /// 0 in mm, because mm is the first, zero-valued PUnitType member.
    /// </summary>
    public struct SizeItem
    {
        public float len { get; set; }
        public PUnitType len_unit { get; set; }
    }

    /// <summary>
    /// 尺寸类型
    /// </summary>
    [System.Serializable]
    public class PhoSizeType
    {
        /// <summary>
        /// 宽
        /// </summary>
        public SizeItem wd { get; set; }
        /// <summary>
        /// 高
        /// </summary>
        public SizeItem ht { get; set; }
        /// <summary>
        /// 说明
        /// </summary>
        public string desc { get; set; }
        /// <summary>
        /// 唯一标识
        /// </summary>
        public int id { get; set; }
    }

    /// <summary>
    /// 尺寸单位
    /// </summary>
    [System.Serializable]
    public class PhoSizeUnitType
    {
        /// <summary>
        /// 单位
        /// </summary>
        public PUnitType type { get; set; }
        /// <summary>
        /// 说明
        /// </summary>
        public string desc { get; set; }
    }

    /// <summary>
    /// 尺寸显示说明
    /// </summary>
    [Serializable]
    public class PResolutionType
    {
        /// <summary>
        /// 单位
        /// </summary>
        public PrinterResolution dpi { get; set; }
        /// <summary>
        /// 说明
        /// </summary>
        public string desc { get; set; }
    }

    /// <summary>
    /// 尺寸单位
    /// </summary>
    public enum PUnitType
    {
        /// <summary>
        /// The members take implicit values mm = 0, cm = 1 and inch = 2; the Description labels are
        /// Chinese display names that can be read through reflection.
        /// </summary>
        [Description("毫米")]
        mm,
        [Description("厘米")]
        cm,
        [Description("英寸")]
        inch
    }
    /// <summary>
    /// 页面元素左右对齐方式
    /// </summary>
    public enum PAlignHor
    {
        /// <summary>
        /// Per their labels, near = 0 means left and far = 2 means right, with center = 1 between
        /// them.
        /// </summary>
        [Description("左对齐")]
        near,
        [Description("居中")]
        center,
        [Description("右对齐")]
        far
    }
    /// <summary>
    /// 页面元素上下对齐方式
    /// </summary>
    public enum PAlignVer
    {
        /// <summary>
        /// Likewise, near means top and far means bottom.
        /// </summary>
        [Description("顶部对齐")]
        near,
        [Description("居中")]
        center,
        [Description("底部对齐")]
        far
    }

    /// <summary>
    /// A resolution is a kind plus X and Y values; because this is a class, printer_dpi is null
    /// when the data leaves it out.
    /// </summary>
    public class PrinterResolution
    {
        public PrinterResolutionKind Kind { get; set; }
        public int X { get; set; }
        public int Y { get; set; }
    }
    public enum PrinterResolutionKind
    {
        /// <summary>
        /// The named presets are negative, from High = -4 up to Draft = -1, while Custom is 0 and
        /// is therefore also the value of a default PrinterResolutionKind.
        /// </summary>
        High = -4,
        Medium = -3,
        Low = -2,
        Draft = -1,
        Custom = 0,
    }
}
