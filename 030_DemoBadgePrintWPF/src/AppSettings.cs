/*
 * Holds the settings the application saves between runs as a tree of plain get/set properties. A
 * root object owns one printer section and one main-window section, and the main-window section
 * carries an array of badge placement entries. Initializers give a freshly constructed object
 * non-null sections, an empty badge array and fixed printer defaults, so code reading new settings
 * does not need to null-check them first.
 */
using System;

namespace Demo.BadgePrint.WPF
{
    /// <summary>
    /// Saved with Newtonsoft JsonConvert (AppSettingsManager). [Serializable] only matters
    /// for binary or other formatters.
    /// </summary>
    [Serializable]
    public class AppSettings
    {
        public PrinterSettings Printer { get; set; } = new PrinterSettings();
        public MainWindowSettings MainWindow { get; set; } = new MainWindowSettings();
    }

    // 添加運行設置類
    [Serializable]
    public class PrinterSettings
    {
        public string IpAddress { get; set; } = "192.168.2.126";
        public int Port { get; set; } = 63333;
        public bool AutoConnect { get; set; } = false;
        public bool EnableHeartbeat { get; set; } = true;
        /// <summary>
        /// Stays null until a connection time is assigned.
        /// </summary>
        public DateTime? LastConnectedTime { get; set; }
    }

    // 添加運行設置類
    [Serializable]
    public class MainWindowSettings
    {
        /// <summary>
        /// 待打印 上传类型
        /// </summary>
        public int UploadType { get; set; }
        public string PrintIP { get; set; }
        public string PrintPort { get; set; }
        public string TemplateImagePath { get; set; } = "";    //添加这一行来保存模板图片的完整路径
        public string UserImagePath { get; set; } = "";    //保存用户图片的完整路径
        public string ChannelType { get; set; } = "1";
        public string MM_Wd { get; set; } = "";
        public string MM_Ht { get; set; } = "";
        public bool ModeAuto { get; set; } = false;
        public string Channel { get; set; } = "1";
        public bool PrintWhite { get; set; } = false;
        public bool EnableUV { get; set; } = false;
        /// <summary>
        /// Starts as an empty array rather than null, so enumerating the badge list on new settings
        /// yields nothing instead of throwing.
        /// </summary>
        public BadgeLocationSettings[] BadgeLocations { get; set; } = new BadgeLocationSettings[0];
    }
    [Serializable]
    public class BadgeLocationSettings
    {
        private string _id;
        /// <summary>
        /// The id is created on first read: a null, empty or whitespace value is replaced by a new
        /// GUID string, and later reads return that same string. Reading the property, for example
        /// while serializing, therefore always yields a non-blank id.
        /// </summary>
        public string id { get { if (string.IsNullOrWhiteSpace(_id)) _id = Guid.NewGuid().ToString(); return _id; } set { _id = value; } }  //标签ID

        public int InitX { get; set; }  //初始  x坐标	
        public int InitY { get; set; }   //初始  y坐标
        public int InitWidth { get; set; }  //初始  宽度
        public int InitHeight { get; set; }    //初始  高度

        public int CurrentX { get; set; }  //当前  x坐标	
        public int CurrentY { get; set; }  //当前  y坐标
        public int CurrentWidth { get; set; }  //当前  宽度
        public int CurrentHeight { get; set; }   //当前  高度

        public string CurrentHD { get; set; }    //当前  水印文字

        public bool IsEnabled { get; set; }    //是否启用
        public string NfcUsb { get; set; } //已綁定的芯片
    }


}
