using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;

namespace Demo.BadgePrint.WPF
{
    /// <summary>
    /// One badge slot (hole) of a template as it goes to the merge: init_ is the hole found in the
    /// template, curr_ where and how large it is placed on the sheet; file is the photo for it.
    /// </summary>
    public class Print_BadgeLocInfo
    {
        public int init_x { get; set; }
        public int init_y { get; set; }
        public int init_w { get; set; }
        public int init_h { get; set; }
        public int curr_x { get; set; }
        public int curr_y { get; set; }
        public int curr_w { get; set; }
        public int curr_h { get; set; }
        public bool curr_enable { get; set; }
        /// <summary>The slot's channel (水印/通道 text).</summary>
        public string curr_hd { get; set; }
        public string file { get; set; }
        public string holeid { get; set; }
        /// <summary>Unique code of the photo put in this slot.</summary>
        public string uid { get; set; }
        /// <summary>NFC chip USB bound to this slot.</summary>
        public string usb { get; set; }
    }

    /// <summary>
    /// A slot as shown in the editing windows: the slot values plus the controls that show it.
    /// </summary>
    public class UI_BadgeLocInfo : Print_BadgeLocInfo
    {
        public bool init_enable { get; set; }
        public string init_hd { get; set; }
        public string nfc_usb { get; set; }
        [JsonIgnore] public UC_ItemLoc ui_des { get; set; }
        [JsonIgnore] public UC_ItemLoc_Auto ui_des_auto { get; set; }
        [JsonIgnore] public UC_ItemLoc_Manual ui_des_manual { get; set; }
        [JsonIgnore] public FrameworkElement ui_hole { get; set; }
        [JsonIgnore] public CheckBox ui_check { get; set; }
    }
}
