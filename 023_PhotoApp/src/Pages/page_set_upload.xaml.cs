/*
 * Two settings pages edit the upload configuration, which is read from the local upload file and
 * bound as DataContext. Saving first runs DataCheck validation and then checks that the file-name
 * formats start with the activity name; the user may override either check. After that, the static
 * Page_Set_Upload.save writes the file, the global upload settings are replaced, a file-name
 * change message is published and the host's close action runs. Page_Set_Upload_Simple repeats the
 * same steps and saves through that static method.
 */
using PhotoApp.Enums;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PhotoApp.Pages
{
    /// <summary>
    /// Page_Set_Upload.xaml 的交互逻辑
    /// </summary>
    public partial class Page_Set_Upload : UserControl, IClose
    {
        public Action ActionClose;
        public Page_Set_Upload()
        {
            InitializeComponent();

             

            PepeLang.trans(gridroot);
            this.Loaded += Page_Set_Upload_Loaded;
        }

        private void Page_Set_Upload_Loaded(object sender, RoutedEventArgs e)
        {
            load();
        }
        bool load()
        {
            // The file is reread on every Loaded event, which WPF raises again each time the
            // control re-enters the visual tree, so unsaved edits are replaced by the file's
            // contents.
            var cfg = LocalCfgGetter.GetCfg_Upload(GlobalInfo.file_localsett_upload);
            this.DataContext = cfg;

            return true;
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string err = "";
            // An invalid configuration can still be saved: Yes goes on, and any other answer
            // leaves without saving.
            if (!DataCheck.IsValid(this.DataContext as CfgUploadInfo, out err))
            {
                if (MessageBoxExt.Show(PepeLang.trans("当前设置无效：") + err + PepeLang.trans("\r\n是否继续保存？"), PepeLang.trans("提醒"), MessageBoxButton.YesNo) == MessageBoxResult.Yes) { }
                else { return; }
            }

            { // 文件名前缀不一致提醒

                var nowobj = this.DataContext as CfgUploadInfo;
                var getter = LocalCfgGetter.GetCfg_FileName(GlobalInfo.file_localsett_filename);

                // The prefix check is skipped when there is no activity name.
                if (nowobj != null && !string.IsNullOrWhiteSpace(nowobj.sp_dir))
                {
                    // The check passes only when the last path segment of both the merge and the
                    // single file-name formats begins with sp_dir or with "{a}". With sp_dir
                    // "Expo", a merge format ending in \Expo_01 passes, but a single format ending
                    // in \img_01 brings up the prompt.
                    if (((getter.file_fullname_merge_fmt.Split('\\').LastOrDefault() ?? "").StartsWith(nowobj.sp_dir)
                        || (getter.file_fullname_merge_fmt.Split('\\').LastOrDefault() ?? "").StartsWith("{a}"))
                        && ((getter.file_fullname_single_fmt.Split('\\').LastOrDefault() ?? "").StartsWith(nowobj.sp_dir) || (getter.file_fullname_single_fmt.Split('\\').LastOrDefault() ?? "").StartsWith("{a}"))
                        ) ;
                    else
                    {
                        if (MessageBoxExt.Show(PepeLang.trans_fmt("当前的活动名称“{0}”与【本地文件】设置的文件名称前缀不一致，是否继续保存？", nowobj.sp_dir), PepeLang.trans("提醒"), MessageBoxButton.YesNo) == MessageBoxResult.Yes) { }
                        else { return; }
                    }
                }
            }

            bool issucc = save();
            if (issucc)
            {
                // The global upload settings are set to the bound object itself, and only after
                // the file write succeeded.
                GlobalInfo.pho_group_set_upload = this.DataContext as CfgUploadInfo;
                // The message carries the current file-name settings, not the upload settings just
                // saved.
                MsgManager.PublishMsgAsyn(PubMsgType.SysDataChanged_FileName, GlobalInfo.pho_group_set_filename);
                // The page closes only on success; a failed save shows a message and leaves the
                // page open.
                this.action_close?.Invoke(); ;

            }
            else
                MessageBoxExt.Show(PepeLang.trans("保存失败！"));

        }

        /// <summary>
        /// Writes the bound settings to their local file, encrypted like LocalCfgGetter.Save, which
        /// GetCfg_* reads back; false on failure.
        /// </summary>
        bool save() => save(this.DataContext as CfgUploadInfo);

        /// <summary>
        /// Writes the upload settings to their local file, encrypted like LocalCfgGetter.Save, which
        /// GetCfg_Upload reads back; false on failure. This page, Page_Set_Upload_Simple and
        /// Page_List_Upload save through it.
        /// </summary>
        internal static bool save(CfgUploadInfo info)
        {
            try
            {
                // Serialized with Json.NET defaults, so a null info becomes the JSON text null and
                // is still written.
                var strinfo = Newtonsoft.Json.JsonConvert.SerializeObject(info);
                System.IO.File.WriteAllText(GlobalInfo.file_localsett_upload, strinfo.get_enc_data_str());
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
            return false;
        }

        /// <summary>
        /// Set by the host. It runs after a successful save and from the second button, which
        /// closes without saving.
        /// </summary>
        public Action action_close { get; set; }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.action_close?.Invoke(); 
        }
    }



    /// <summary>
    /// Page_Set_Upload_Simple.xaml 的交互逻辑
    /// </summary>
    public partial class Page_Set_Upload_Simple : UserControl, IClose
    {
        public Action ActionClose;
        public Page_Set_Upload_Simple()
        {
            InitializeComponent();

             

            PepeLang.trans(gridroot);
            this.Loaded += Page_Set_Upload_Simple_Loaded;
        }

        private void Page_Set_Upload_Simple_Loaded(object sender, RoutedEventArgs e)
        {
            load();
        }
        bool load()
        {
            // Loads the same way as Page_Set_Upload: each Loaded event rereads the file into
            // DataContext.
            var cfg = LocalCfgGetter.GetCfg_Upload(GlobalInfo.file_localsett_upload);
            this.DataContext = cfg;

            return true;
        }
        /// <summary>
        /// Runs the same validation, prefix check, save and notification as
        /// Page_Set_Upload.Button_Click, so a change to one needs copying to the other.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string err = "";
            if (!DataCheck.IsValid(this.DataContext as CfgUploadInfo, out err))
            {
                if (MessageBoxExt.Show(PepeLang.trans("当前设置无效：") + err + PepeLang.trans("\r\n是否继续保存？"), PepeLang.trans("提醒"), MessageBoxButton.YesNo) == MessageBoxResult.Yes) { }
                else { return; }
            }

            { // 文件名前缀不一致提醒

                var nowobj = this.DataContext as CfgUploadInfo;
                var getter = LocalCfgGetter.GetCfg_FileName(GlobalInfo.file_localsett_filename);

                if (nowobj != null && !string.IsNullOrWhiteSpace(nowobj.sp_dir))
                {
                    if (((getter.file_fullname_merge_fmt.Split('\\').LastOrDefault() ?? "").StartsWith(nowobj.sp_dir)
                        || (getter.file_fullname_merge_fmt.Split('\\').LastOrDefault() ?? "").StartsWith("{a}"))
                        && ((getter.file_fullname_single_fmt.Split('\\').LastOrDefault() ?? "").StartsWith(nowobj.sp_dir) || (getter.file_fullname_single_fmt.Split('\\').LastOrDefault() ?? "").StartsWith("{a}"))
                        ) ;
                    else
                    {
                        if (MessageBoxExt.Show(PepeLang.trans_fmt("当前的活动名称“{0}”与【本地文件】设置的文件名称前缀不一致，是否继续保存？", nowobj.sp_dir), PepeLang.trans("提醒"), MessageBoxButton.YesNo) == MessageBoxResult.Yes) { }
                        else { return; }
                    }
                }
            }

            bool issucc = save();
            if (issucc)
            {
                GlobalInfo.pho_group_set_upload = this.DataContext as CfgUploadInfo;
                MsgManager.PublishMsgAsyn(PubMsgType.SysDataChanged_FileName, GlobalInfo.pho_group_set_filename);
                this.action_close?.Invoke(); ;

            }
            else
                MessageBoxExt.Show(PepeLang.trans("保存失败！"));

        }

        /// <summary>
        /// Writes the bound settings to their local file, encrypted like LocalCfgGetter.Save, which
        /// GetCfg_* reads back; false on failure.
        /// </summary>
        bool save() => Page_Set_Upload.save(this.DataContext as CfgUploadInfo);

        /// <summary>
        /// Follows the same close contract as Page_Set_Upload.action_close.
        /// </summary>
        public Action action_close { get; set; }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.action_close?.Invoke(); 
        }
    }
}
