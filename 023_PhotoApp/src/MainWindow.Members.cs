using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using PhotoApp.Tool;

namespace PhotoApp
{
    public partial class MainWindow : System.Windows.Window, INotifyPropertyChanged
    {
        #region 底部状态栏的绑定属性（MainWindow.xaml 绑定 PrinterOkVisible 等）
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public Visibility PrinterOkVisible { get { return _PrinterOkVisible; } set { _PrinterOkVisible = value; OnPropertyChanged(nameof(PrinterOkVisible)); } }
        public Visibility PrinterErrorVisible { get { return _PrinterErrorVisible; } set { _PrinterErrorVisible = value; OnPropertyChanged(nameof(PrinterErrorVisible)); } }
        public Visibility CameraOkVisible { get { return _CameraOkVisible; } set { _CameraOkVisible = value; OnPropertyChanged(nameof(CameraOkVisible)); } }
        public Visibility CameraErrorVisible { get { return _CameraErrorVisible; } set { _CameraErrorVisible = value; OnPropertyChanged(nameof(CameraErrorVisible)); } }
        public Visibility NetworkOkVisible { get { return _NetworkOkVisible; } set { _NetworkOkVisible = value; OnPropertyChanged(nameof(NetworkOkVisible)); } }
        public Visibility NetworkErrorVisible { get { return _NetworkErrorVisible; } set { _NetworkErrorVisible = value; OnPropertyChanged(nameof(NetworkErrorVisible)); } }

        /// <summary>
        /// 设备状态变化（WebSocketHelper 的 Ext:"DeviceStatusChanged"）时刷新底部状态栏。
        /// </summary>
        protected void OnExt(object[] ps)
        {
            if (ps == null || ps.Length == 0) return;
            if (StaticTool.ValStr(ps[0]) == "DeviceStatusChanged")
                StaticTool.begin_do_ui(this, () => set_status_bottom());
        }

        /// <summary>
        /// 网络状态变化时刷新底部状态栏。
        /// </summary>
        private void OnNetworkStatusChanged(object sender, NetworkStatusChangedEventArgs e)
        {
            StaticTool.begin_do_ui(this, () => set_status_bottom());
        }
        #endregion

        /// <summary>
        /// The session state the window's own page handling reads (the shared instance).
        /// </summary>
        internal GlobalInfoInst glbinfo { get { return GlobalInfo.Instance; } }

        #region 鼠标消息（打印动画随手势移动；Uwp 窗口打开时由它自己处理）
        void OnMouseMove(object[] ps)
        {
            if (UI_INST_Uwp.curr_win_uwp != null) return;
            foreach (var kv in UI_INST_Uwp.item_printani_dict.Values) kv.do_mousemove((double)ps[1], (double)ps[2]);
        }

        void OnMouseDn(object[] ps)
        {
            if (UI_INST_Uwp.curr_win_uwp != null) return;
            foreach (var kv in UI_INST_Uwp.item_printani_dict.Values) kv.do_mousedn((double)ps[1], (double)ps[2]);
        }

        void OnMouseUp(object[] ps)
        {
            if (UI_INST_Uwp.curr_win_uwp != null) return;
            foreach (var kv in UI_INST_Uwp.item_printani_dict.Values) kv.do_mouseup((double)ps[1], (double)ps[2]);
        }

        void OnMouseDragStop(object[] ps)
        {
            mouse_assist_going = false;
            StaticTool.begin_do_ui(this, () => grid_mouse_assit_drag.Visibility = Visibility.Collapsed);
        }
        #endregion

        /// <summary>
        /// 写入扫码控制（PicControl）读取的设置：cache-cfg\smart.set，每行 key=value，同名的键被替换。
        /// </summary>
        private void do_smart_settings_write(string key_val)
        {
            try
            {
                var key = key_val.Split('=')[0];
                string file = AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\smart.set";
                FileNameHelper.CheckDir(file);
                var lines = File.Exists(file) ? File.ReadAllLines(file).Where(a => a.Split('=')[0] != key).ToList() : new System.Collections.Generic.List<string>();
                lines.Add(key_val);
                File.WriteAllLines(file, lines);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
    }
}
