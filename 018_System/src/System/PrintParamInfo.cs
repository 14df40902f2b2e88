using Lib.Model.PhoSet;
using System;

namespace System
{
    /// <summary>
    /// 打印参数
    /// </summary>
    [Serializable]
    public class PrintParamInfo
    {
        string _id;
        /// <summary>
        /// Id
        /// </summary>
        public string id
        {
            // Lazily assigns a new GUID the first time the id is read while unset. Reading it then
            // fixes the value.
            get { if (string.IsNullOrWhiteSpace(_id)) { _id = Guid.NewGuid().ToString(); } return _id; }
            set { _id = value; }
        }

        /// <summary>
        /// 文件地址
        /// </summary>
        public string img_file_path { get; set; }

        /// <summary>
        /// 打印机名
        /// </summary>
        public string printer_name { get; set; }

        /// <summary>
        /// 方案名
        /// </summary>
        public string solu_name { get; set; }

        /// <summary>
        /// 打印机类型
        /// </summary>
        public int printer_type { get; set; }


        /// <summary>
        /// 纸宽
        /// </summary>
        public SizeItem paper_size_hor { get; set; }
        /// <summary>
        /// 纸高
        /// </summary>
        public SizeItem paper_size_ver { get; set; }



        /// <summary>
        /// 边距-左
        /// </summary>
        public SizeItem paper_margin_left { get; set; }
        /// <summary>
        /// 边距-上
        /// </summary>
        public SizeItem paper_margin_top { get; set; }
        /// <summary>
        /// 边距-右
        /// </summary>
        public SizeItem paper_margin_right { get; set; }

        /// <summary>
        /// 边距-下
        /// </summary>
        public SizeItem paper_margin_bottom { get; set; }


        /// <summary>
        /// Defaults to true, so printing fits the page unless the caller turns this off.
        /// </summary>
        bool _content_fit_to_paper = true;
        /// <summary>
        /// 缩放至纸张尺寸
        /// </summary>
        public bool content_fit_to_paper
        {
            get { return _content_fit_to_paper; }
            set { _content_fit_to_paper = value; }
        }
        PAlignHor _content_align_hor = PAlignHor.center;
        /// <summary>
        /// 横向对齐
        /// </summary>
        public PAlignHor content_align_hor
        {
            get { return _content_align_hor; }
            set { _content_align_hor = value; }
        }
        PAlignVer _content_align_ver = PAlignVer.center;
        /// <summary>
        /// 纵向对齐
        /// </summary>
        public PAlignVer content_align_ver
        {
            get { return _content_align_ver; }
            set { _content_align_ver = value; }
        }
        /// <summary>
        /// 打印dpi
        /// </summary>
        public PrinterResolution printer_dpi { get; set; }

        /// <summary>
        /// Null means portrait, because Print uses GetValueOrDefault.
        /// </summary>
        bool? _isLandscape;
        /// <summary>
        /// 是否横向打印
        /// </summary>
        public bool? isLandscape
        {
            get { return _isLandscape; }
            set { _isLandscape = value; }
        }

        /// <summary>
        /// 打印尺寸类型
        /// </summary>
        public int paper_size_type { get; set; }
        int _print_default_count = 1;
        /// <summary>
        /// 默认打印数量
        /// </summary>
        public int print_default_count
        {
            get { return _print_default_count; }
            set { _print_default_count = value; }
        }
        /// <summary>
        /// Defaults to 10.
        /// </summary>
        int _print_max_count = 10;
        /// <summary>
        /// 打印最大数量
        /// </summary>
        public int print_max_count
        {
            get { return _print_max_count; }
            set { _print_max_count = value; }
        }

        bool _print_enable = true;
        /// <summary>
        /// 是否允许打印
        /// </summary>
        public bool print_enable
        {
            get { return _print_enable; }
            set { _print_enable = value; }
        }
        /// <summary>
        /// 是否打开切割
        /// </summary>
        bool _cut_enable = false;
        public bool cut_enable
        {
            get { return _cut_enable; }
            set { _cut_enable = value; }
        }
        /// <summary>
        /// 本次打印份数
        /// </summary>
        public int print_rst_count { get; set; }

        /// <summary>
        /// 是否打印公共部分
        /// </summary>
        public bool isCommon { get; set; }
    }



    /// <summary>
    /// 尺寸
    /// </summary>
    public struct SizeItem
    {
        /// <summary>
        /// 长度
        /// </summary>
        public float len { get; set; }
        /// <summary>
        /// 长度单位
        /// </summary>
        public PUnitType len_unit { get; set; }
    }
    /// <summary>
    /// 尺寸类型
    /// </summary>
    [Serializable]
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
        /// 描述
        /// </summary>
        public string desc { get; set; }
        public int id { get; set; }
    }
    /// <summary>
    /// 尺寸单位类型
    /// </summary>
    [Serializable]
    public class PhoSizeUnitType
    {
        /// <summary>
        /// 单位
        /// </summary>
        public PUnitType type { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string desc { get; set; }
    }

    /// <summary>
    /// Dpi类型
    /// </summary>
    [Serializable]
    public class PResolutionType
    {
        /// <summary>
        /// 分辨率
        /// </summary>
        public PrinterResolution dpi { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string desc { get; set; }
    }
}
