/*
 * Edits the watched-folder settings. On load a WatchDirInfo is read from the local settings file
 * and bound as DataContext, and the bound controls edit it in place. Saving validates it and lets
 * the user save anyway after a failed check. On a successful write it replaces the global copy,
 * publishes SysDataChanged_WatchDir and closes through action_close.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using Lib.Model;
using PhotoApp.Enums;

namespace PhotoApp.Pages
{
    /// <summary>
    /// Page_Set_ListenDir.xaml 的交互逻辑
    /// </summary>
    public partial class Page_Set_ListenDir : System.Windows.Controls.UserControl, IClose, IMsgManager
    {
        public Action ActionClose;
        public Page_Set_ListenDir()
        {
            InitializeComponent();
            this.Loaded += Page_Set_ListenDir_Loaded;
        }
        public void SubscribeRemove()
        {
        }
        private void Page_Set_ListenDir_Loaded(object sender, RoutedEventArgs e)
        {
            load();
        }
        private bool load()
        {
            var cfg = LocalCfgGetter.GetCfg_WatchDir(GlobalInfo.file_localset_watchdir);

            this.DataContext = cfg;

            return true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var cfg = this.DataContext as WatchDirInfo;

            string failmsg = "";
            // failmsg from DataCheck is shown, and any answer other than Yes cancels the save.
            if (!DataCheck.IsValid(cfg, out failmsg))
            {
                if (MessageBoxExt.Show((PepeLang.trans("当前设置无效：") + failmsg + PepeLang.trans("\r\n是否继续保存？")), PepeLang.trans("提醒"), MessageBoxButton.YesNo
                         , MessageBoxImage.None, false, null, false, "", "", "") != MessageBoxResult.Yes)
                    return;
            }

            var bok = save();
            if (bok)
            {
                GlobalInfo.pho_group_set_watchdir = this.DataContext as WatchDirInfo;
                MsgManager.PublishMsgAsyn(PubMsgType.SysDataChanged_WatchDir, GlobalInfo.pho_group_set_watchdir);
                // Unlike the file-name page, closing goes through the action_close property set by
                // the host, and nothing happens if it is unset.
                action_close?.Invoke();
            }
            else
                MessageBoxExt.Show(PepeLang.trans("保存失败！"), "", MessageBoxButton.OK
                        , MessageBoxImage.None, false, null, false, "", "", "");

        }

        /// <summary>
        /// Writes the bound settings to their local file, encrypted like LocalCfgGetter.Save, which
        /// GetCfg_* reads back; false on failure.
        /// </summary>
        bool save()
        {
            try
            {
                // The settings are serialised to JSON with Newtonsoft.Json and passed through
                // get_enc_data_str before being written, replacing the whole file.
                var strinfo = Newtonsoft.Json.JsonConvert.SerializeObject(this.DataContext as WatchDirInfo);
                System.IO.File.WriteAllText(GlobalInfo.file_localset_watchdir, strinfo.get_enc_data_str());
                return true;
            }
            catch (Exception ex)
            {
                // Any serialisation or I/O exception is logged and reported as false, which
                // Button_Click turns into a failure message.
                Loger.error(ex);
            }
            return false;
        }

        public Action action_close { get; set; }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            action_close?.Invoke();
        }
    }
}
