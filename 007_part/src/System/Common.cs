/*
 * Provides the file logger and the serializable print-job settings that the printing tool shares.
 * Loger adds timestamped lines to daily text files in a log folder beside the executable, with one
 * file per category. Every write method takes the same lock, so calls made at the same time do not
 * mix their lines. PrintParamInfo holds everything one job needs: paper size and margins as
 * SizeItem values with units, layout mode and alignment, NFC tag data and copy counts. Main fills
 * it from JSON and passes it to the print routine.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.Runtime.InteropServices;
namespace System
{
    public static class Loger
    {
        /// <summary>
        /// Shared by all four write methods, so error, info, time and categorized lines are written
        /// one at a time, even from different threads.
        /// </summary>
        static object logLockerInfo = new object();
        static DateTime dtlast = DateTime.MinValue;
        /// <summary>
        /// Appends to the error- file of the day, with each line prefixed by local time to the
        /// millisecond and a space. Any exception is caught and dropped, including the one from a
        /// null argument whose ToString fails. Logging therefore never throws to the caller, and
        /// the line is lost.
        /// </summary>
        public static void error(object str)
        {
            lock (logLockerInfo)
            {
                try
                {
                    str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + str.ToString();
                    // BaseDirectory ends with a separator, so this gives a log folder beside the
                    // executable, created on first use.
                    var path = AppDomain.CurrentDomain.BaseDirectory + "log";
                    if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                    // DateTime.Today picks the file by local date, so a new file starts each day;
                    // the stamp inside the line comes from a separate DateTime.Now call.
                    var fname = "error-" + DateTime.Today.ToString("yyyyMMdd") + ".txt";
                    var fpath = Path.Combine(path, fname);
                    // Both branches write one line: CreateText when the file does not exist yet,
                    // AppendText when it already holds earlier lines.
                    if (!File.Exists(fpath))
                    {
                        using (var sw = File.CreateText(fpath))
                        {
                            sw.WriteLine(str);
                        }
                    }
                    else
                    {
                        using (var sw = File.AppendText(fpath))
                        {
                            sw.WriteLine(str);
                        }
                    }
                }
                catch (Exception ex)
                {

                }
            }
        }
        /// <summary>
        /// Same steps as error, but the line goes to the info- file of the day.
        /// </summary>
        public static void info(object str)
        {
            lock (logLockerInfo)
            {
                try
                {
                    str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + str.ToString();
                    var path = AppDomain.CurrentDomain.BaseDirectory + "log";
                    if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                    var fname = "info-" + DateTime.Today.ToString("yyyyMMdd") + ".txt";
                    var fpath = Path.Combine(path, fname);
                    if (!File.Exists(fpath))
                    {
                        using (var sw = File.CreateText(fpath))
                        {
                            sw.WriteLine(str);
                        }
                    }
                    else
                    {
                        using (var sw = File.AppendText(fpath))
                        {
                            sw.WriteLine(str);
                        }
                    }
                }
                catch (Exception ex)
                {

                }
            }
        }
        /// <summary>
        /// Same steps again, writing to the time- file.
        /// </summary>
        public static void time(object str)
        {
            lock (logLockerInfo)
            {
                try
                {
                    str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + str.ToString();
                    var path = AppDomain.CurrentDomain.BaseDirectory + "log";
                    if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                    var fname = "time-" + DateTime.Today.ToString("yyyyMMdd") + ".txt";
                    var fpath = Path.Combine(path, fname);
                    if (!File.Exists(fpath))
                    {
                        using (var sw = File.CreateText(fpath))
                        {
                            sw.WriteLine(str);
                        }
                    }
                    else
                    {
                        using (var sw = File.AppendText(fpath))
                        {
                            sw.WriteLine(str);
                        }
                    }
                }
                catch (Exception ex)
                {

                }
            }
        }



        /// <summary>
        /// Generalizes the fixed-name methods: logcat becomes the file prefix, so info("nfc", msg)
        /// writes to nfc-yyyyMMdd.txt in the same folder. A logcat with characters not allowed in
        /// file names makes the open fail, and that failure is swallowed like any other.
        /// </summary>
        public static void info(string logcat, object str)
        {
            lock (logLockerInfo)
            {
                try
                {
                    str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + str.ToString();
                    var path = AppDomain.CurrentDomain.BaseDirectory + "log";
                    if (!Directory.Exists(path)) Directory.CreateDirectory(path);
                    var fname = logcat + "-" + DateTime.Today.ToString("yyyyMMdd") + ".txt";
                    var fpath = Path.Combine(path, fname);
                    if (!File.Exists(fpath))
                    {
                        using (var sw = File.CreateText(fpath))
                        {
                            sw.WriteLine(str);
                        }
                    }
                    else
                    {
                        using (var sw = File.AppendText(fpath))
                        {
                            sw.WriteLine(str);
                        }
                    }
                }
                catch (Exception ex)
                {

                }
            }
        }
        public static string[] lns_all = new string[] { };
    }
    /// <summary>
    /// Filled by JSON deserialization. Fields with initializers keep their defaults for any
    /// property the JSON leaves out.
    /// </summary>
    [Serializable]
    public class PrintParamInfo
    {
        string _id;
        public string NFC_Device { get; set; }
        public string NFC_Url { get; set; }
        /// <summary>
        /// Defaults to true, so the NFC write is attempted whenever NFC_Url is non-empty unless the
        /// JSON turns it off.
        /// </summary>
        bool _print_NFC = true;
        public bool print_NFC { get { return _print_NFC; } set { _print_NFC = value; } }
        /// <summary>
        /// Assigns a new GUID string the first time it is read while empty or whitespace; later
        /// reads return that same value until it is set again.
        /// </summary>
        public string id
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_id))
                    _id = Guid.NewGuid().ToString();
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public string img_file_path { get; set; }//数据项目保存页面（设计时全屏打印图）
        public string printer_name { get; set; }
        public string solu_name { get; set; }
        public int printer_type { get; set; }
        /// <summary>
        /// Turned into hundredths of an inch for a custom paper size, but only when the
        /// simu_papersize marker file exists.
        /// </summary>
        public SizeItem paper_size_hor { get; set; }//纸张宽度
        public SizeItem paper_size_ver { get; set; }//纸张高度
        /// <summary>
        /// All four margins are converted to hundredths of an inch and truncated to whole units for
        /// the PrintDocument margins.
        /// </summary>
        public SizeItem paper_margin_left { get; set; }//左边距
        public SizeItem paper_margin_top { get; set; }//上边距
        public SizeItem paper_margin_right { get; set; }//右边距
        public SizeItem paper_margin_bottom { get; set; }//下边距
        int _content_fit_to_paper_int = 0;
        /// <summary>
        /// Selects the layout in the PrintPage handler. 0 scales the image into the margin box and
        /// keeps its aspect ratio. 1 stretches it to fill the box. Any other value prints it at
        /// physical size, computed from a DPI.
        /// </summary>
        public int content_fit_to_paper_int { get { return _content_fit_to_paper_int; } set { _content_fit_to_paper_int = value; } }
        public bool content_fit_to_paper { get; set; }
        PAlignHor _content_align_hor = PAlignHor.center;
        public PAlignHor content_align_hor { get { return _content_align_hor; } set { _content_align_hor = value; } }
        PAlignVer _content_align_ver = PAlignVer.center;
        public PAlignVer content_align_ver { get { return _content_align_ver; } set { _content_align_ver = value; } }
        /// <summary>
        /// Used only by the physical-size layout. A Custom kind supplies its X DPI directly; other
        /// kinds are mapped onto the printer's reported custom resolutions.
        /// </summary>
        public PrinterResolution printer_dpi { get; set; }
        /// <summary>
        /// Null and false both give portrait; only true sets landscape.
        /// </summary>
        bool? _isLandscape = null;
        public bool? isLandscape { get { return _isLandscape; } set { _isLandscape = value; } }
        public int paper_size_type { get; set; }
        int _print_default_count = 1;
        public int print_default_count { get { return _print_default_count; } set { _print_default_count = value; } }
        int _print_max_count = 10;
        public int print_max_count { get { return _print_max_count; } set { _print_max_count = value; } }
        bool _print_enable = true;
        public bool print_enable { get { return _print_enable; } set { _print_enable = value; } }
        bool _disable_dnp_sdk_cmd = false;
        public bool disable_dnp_sdk_cmd { get { return _disable_dnp_sdk_cmd; } set { _disable_dnp_sdk_cmd = value; } }
        bool _cut_enable = false;
        public bool cut_enable { get { return _cut_enable; } set { _cut_enable = value; } }
        bool _is_white_do = false;//是否执行去白边操作
        public bool is_white_do { get { return _is_white_do; } set { _is_white_do = value; } }
        /// <summary>
        /// Sent to the printer as the copy count, cast to short; it is 0 when the JSON omits it.
        /// </summary>
        public int print_rst_count { get; set; }
        public bool isCommon { get; set; }
        /// <summary>
        /// Overlay image drawn over the background with the same placement in layouts 0 and 1. A
        /// missing file or a load failure leaves it out.
        /// </summary>
        public string print_fore_img { get; set; }
        /// <summary>
        /// Insets in hundredths of an inch taken off the final drawing area. Left and top move its
        /// origin, and all four shrink its size.
        /// </summary>
        public int print_content_inner_left { get; set; }
        public int print_content_inner_right { get; set; }
        public int print_content_inner_top { get; set; }
        public int print_content_inner_bottom { get; set; }
    }
    /// <summary>
    /// A length paired with its unit; SizeHelper converts it to inches or centimeters.
    /// </summary>
    public struct SizeItem
    {
        public float len { get; set; }
        public PUnitType len_unit { get; set; }
    }
}
