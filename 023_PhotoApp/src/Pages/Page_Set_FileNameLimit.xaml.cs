/*
 * Edits the photo file-naming settings. On each Loaded event the page reads a PhoGroupInfo from
 * the local settings file and derives helper fields for a shared save folder and a file-name
 * format from the stored single and merge path formats. It then binds that object as DataContext
 * so the controls edit it in place. Saving validates the object, lets the user override a failed
 * check, fixes a few flags, writes it back and publishes the change. An optional focus animation
 * runs while the page is loaded and is stopped on unload.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Threading;
using PhotoApp.Enums;
using System.Windows.Media;
using System.Windows.Forms;
using Lib.Model;
using System.CodeDom;

namespace PhotoApp.Pages
{
    /// <summary>
    /// Page_Set_FileNameLimit.xaml 的交互逻辑
    /// </summary>
    public partial class Page_Set_FileNameLimit : System.Windows.Controls.UserControl, IClose
    {
        /// <summary>
        /// Storyboard returned by AnimationHelper.StartFocusAnimation; kept so Unloaded can stop
        /// it, and null while no animation is running.
        /// </summary>
        private System.Windows.Media.Animation.Storyboard _focusStoryboard;

        public Action ActionClose;
        bool enable_focus_animation = false;

        public Page_Set_FileNameLimit(bool p_enable_focus_animation = false)
        {
            // Stored before InitializeComponent so the flag is in place before any Loaded event
            // can fire.
            enable_focus_animation = p_enable_focus_animation;
            InitializeComponent();
            PepeLang.trans(this.gridroot);
            // Hooking Loaded instead of calling load here means the settings are re-read from file
            // each time the page enters the visual tree.
            this.Loaded += Page_Set_FileNameLimit_Loaded;
            this.Unloaded += Page_Set_FileNameLimit_Unloaded;
        }

        private void Page_Set_FileNameLimit_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clearing the field means a later Loaded passes null to StartFocusAnimation, and
            // hiding rect_focus leaves no half-faded frame if the page is shown again.
            if (_focusStoryboard != null)
            {
                _focusStoryboard.Stop();
                _focusStoryboard = null;
            }
            rect_focus.Opacity = 0;
        }

        private void Page_Set_FileNameLimit_Loaded(object sender, RoutedEventArgs e)
        {
            if (enable_focus_animation)
            {
                // The animation is started through StaticTool.do_ui with 300 as its last argument,
                // and opacity is reset first so it starts from invisible.
                StaticTool.do_ui(this, () =>
                {
                    rect_focus.Opacity = 0;
                    _focusStoryboard = AnimationHelper.StartFocusAnimation(_focusStoryboard, rect_focus);
                }, 300);

            }
            load();
        }
        PhoGroupInfo cfginfo = null;
        CfgUploadInfo cfg_upload = null;
        string tip = "路径或内容，在设置“格式”时，支持内定的占位符号，包含：\r\n\r\n{yyyy}表示4位长度的当前年份，\r\n{yy}表示2位长度的当前年份，\r\n{MM}表示2位长度的当前月份，\r\n{M}表示1位长度的当前月份，\r\n{dd}表示2位长度的当前日，\r\n{d}表示1位长度的当前日，\r\n{HH}表示2位长度的当前小时，\r\n{H}表示1位长度的当前小时，\r\n{mm}表示2位长度的当前分钟，\r\n{m}表示1位长度的当前分钟，\r\n{ss}表示2位长度的当前秒，\r\n{s}表示1位长度的当前秒，\r\n\r\n{f}表示2位长度的当前毫秒，f的个数表示毫秒显示长度，\r\n\r\n{g}表示当前组编号，g的个数表示编号显示长度，\r\n\r\n{a}表示当前活动编号，\r\n\r\n{p}表示当前组内的拍照序号，p的个数表示拍照序号显示长度";
        private bool load()
        {
            // Re-read from file on every load, so edits not yet saved are discarded when the page
            // is loaded again.
            cfginfo = LocalCfgGetter.GetCfg_FileName(GlobalInfo.file_localsett_filename);
            rt_cr_back.Background = cfginfo.cr_back.ToBrush();
            // A result_scale_mode of 0 checks rbscl_0, and any other value checks rbscl_1.
            if (cfginfo.result_scale_mode == 0)
                rbscl_0.IsChecked = true;
            else
                rbscl_1.IsChecked = true;

            // Split on backslash; a null format becomes one empty segment, so each array has at
            // least one element.
            string[] single = (cfginfo.file_fullname_single_fmt ?? "").Split('\\');
            string[] merge = (cfginfo.file_fullname_merge_fmt ?? "").Split('\\');
            // Helper fields are derived only when enable_fastset is false; otherwise the stored
            // helper values are shown unchanged.
            if (cfginfo.enable_fastset == false)
            {
                // Counts the leading folder segments common to both formats, compared
                // case-insensitively and stopping at the first mismatch, never including the last
                // segment of the shorter path. Example: single 'out\{yyyy}\{a}{g}_{p}.jpg' and
                // merge 'out\{yyyy}\{a}{g}.jpg' both have 3 segments, so temp is single; i=0
                // matches 'out' and i=1 matches 'out\{yyyy}', giving a count of 2.
                int same_dir_count = 0;
                var all = new List<string[]> { single, merge };
                var temp = all.OrderBy(a => a.Length).First();
                // If either format has no folder part, the count stays 0 and help_savedir keeps
                // its loaded value.
                if (single.Length > 1 && merge.Length > 1)
                {
                    for (int i = 0; i < temp.Length - 1; i++)
                    {
                        var pathtmp = string.Join("\\", temp.Take(i + 1));
                        if (all.All(a => string.Join("\\", a.Take(i + 1)).ToLower() == pathtmp.ToLower()))
                        {
                            same_dir_count++;
                        }
                        else
                            break;
                    }
                }
                // With the example above, help_savedir becomes 'out\{yyyy}', keeping temp's own
                // casing.
                if (same_dir_count > 0)
                    cfginfo.help_savedir = string.Join("\\", temp.Take(same_dir_count));
                //---------保存目录格式化 - 提取后------------
                if (single.Any() && merge.Any() && !string.IsNullOrWhiteSpace(single.Last()) && !string.IsNullOrWhiteSpace(merge.Last()))
                {
                    // The extension is taken from the merge name, starting at its last dot; if
                    // there is no dot, nothing is derived.
                    var ind = merge.Last().LastIndexOf(".");
                    var ext = ind == -1 ? null : merge.Last().Substring(ind);
                    if (ext != null && single.Last().EndsWith(ext) && merge.Last().EndsWith(ext))
                    {
                        // Continuing the example: ext is '.jpg', singlelast is '{a}{g}_{p}' and
                        // mergelast is '{a}{g}'. The single name starts with the merge name, so
                        // help_filename_fmt becomes '{a}{g}.jpg'. This StartsWith test is
                        // case-sensitive, unlike the folder comparison.
                        var singlelast = single.Last().Substring(0, single.Last().Length - ext.Length);
                        var mergelast = merge.Last().Substring(0, merge.Last().Length - ext.Length);
                        if (singlelast.StartsWith(mergelast))
                        {
                            cfginfo.help_filename_fmt = merge.Last();
                        }
                    }
                }
            }
            tb_savedir.Text = cfginfo.help_savedir;
            this.DataContext = cfginfo;
            Gen_Path();

            cfg_upload = LocalCfgGetter.GetCfg_Upload(GlobalInfo.file_localsett_upload);


            return true;
        }

        private void Gen_Path()
        {
            string prefix = tb_savedir.Text;
            string suffix = "{a}{g}.jpg";
            string media_name = "{yyyy}{MM}{dd}{HH}{mm}{ss}{fff}";
            string sep_media_dir = "";

            // Splits the suffix at its last dot: '{a}{g}.jpg' has the dot at index 6, giving
            // file_name '{a}{g}' and file_ext 'jpg' without the dot. With no dot, both are empty.
            int ind_singledot = suffix.LastIndexOf('.');
            string file_name = ind_singledot == -1 ? "" : suffix.Substring(0, ind_singledot);
            string file_ext = ind_singledot == -1 ? "" : suffix.Substring(ind_singledot + 1);

        }


        private void Button_Click(object sender, RoutedEventArgs e)
        {

            // The group date-time format is overwritten with a fixed pattern on every save,
            // whatever was loaded.
            cfginfo.curr_pho_group_dt_fmt = "{yyyy}{MM}{dd}{HH}{mm}{ss}{fff}";

            string failmsg = "";
            // A failed check does not block saving: failmsg is shown, and answering Yes continues.
            if (!DataCheck.IsValid(cfginfo, out failmsg))
            {
                if (MessageBoxExt.Show((PepeLang.trans("当前设置无效：") + failmsg + PepeLang.trans("\r\n是否继续保存？")), PepeLang.trans("提醒"), MessageBoxButton.YesNo
                         , MessageBoxImage.None, false, null, false, "", "", "") != MessageBoxResult.Yes)
                    return;
            }
            // Group naming is forced to date-time mode, with numbered naming turned off, before
            // writing.
            cfginfo.enable_groupname_dt = true;
            cfginfo.enable_groupname_no = false;
            var bok = save();
            if (bok)
            {
                GlobalInfo.pho_group_set_filename = this.DataContext as PhoGroupInfo;
                // The global copy is replaced only after a successful write. The page then closes
                // through its host: it expects its Parent to be a ContentControl inside a Grid
                // whose parent implements IClose. Any other host makes one of the as-casts null
                // and the call throw.
                MsgManager.PublishMsgAsyn(PubMsgType.SysDataChanged_FileName, GlobalInfo.pho_group_set_filename);
                (((this.Parent as ContentControl).Parent as Grid).Parent as IClose).action_close?.Invoke();

            }
            else
                MessageBoxExt.Show(PepeLang.trans("保存失败！"), "", MessageBoxButton.OK
                        , MessageBoxImage.None, false, null, false, "", "", "");

        }

        /// <summary>Writes the bound settings to their local file (LocalCfgGetter.Save); false on failure.</summary>
        bool save()
        {
            return (this.DataContext as PhoGroupInfo).Save(GlobalInfo.file_localsett_filename);
        }

        /// <summary>
        /// Set by the host and invoked by Button_Click_1 to close without saving; a successful save
        /// closes through the parent chain instead.
        /// </summary>
        public Action action_close { get; set; }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            action_close?.Invoke();
        }

        private void rt_cr_back_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Opens a WinForms ColorDialog seeded from the stored colour string. On OK it paints
            // the sender and stores the colour as the ToJoinStr string. The sender must be a
            // Rectangle.
            var curr_cfg = this.DataContext as PhoGroupInfo;
            ColorDialog aboutInfo = new ColorDialog();
            aboutInfo.Color = curr_cfg.cr_back.ToColorGdi();
            if (aboutInfo.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                (sender as Rectangle).Fill = aboutInfo.Color.ToJoinStr().ToBrush();
                curr_cfg.cr_back = aboutInfo.Color.ToJoinStr();
            }
        }

        private void rt_cr_back_Click(object sender, RoutedEventArgs e)
        {
            // Same pattern as the rectangle handler, but the sender must be a Button, and its
            // Background is painted.
            var curr_cfg = this.DataContext as PhoGroupInfo;
            ColorDialog aboutInfo = new ColorDialog();
            aboutInfo.Color = curr_cfg.cr_back.ToColorGdi();
            if (aboutInfo.ShowDialog() == DialogResult.OK)
            {
                (sender as System.Windows.Controls.Button).Background = aboutInfo.Color.ToJoinStr().ToBrush();
                curr_cfg.cr_back = aboutInfo.Color.ToJoinStr();
            }
        }

        private void TextBlock_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var curr_cfg = this.DataContext as PhoGroupInfo;

            ColorDialog aboutInfo = new ColorDialog();
            // Edits cr_fore instead of cr_back, still painting a Rectangle sender.
            aboutInfo.Color = curr_cfg.cr_fore.ToColorGdi();
            if (aboutInfo.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                (sender as Rectangle).Fill = aboutInfo.Color.ToJoinStr().ToBrush();
                curr_cfg.cr_fore = aboutInfo.Color.ToJoinStr();
            }
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // The initial folder is the box text relative to the application base directory, then
            // the text as given, then empty.
            string initdir = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, tb_savedir.Text);
            if (!Directory.Exists(initdir))
            {
                initdir = tb_savedir.Text;
                if (!Directory.Exists(initdir))
                    initdir = string.Empty;
            }
            FolderSelectDialog sfd = new FolderSelectDialog();
            sfd.Title = PepeLang.trans("选择文件夹");
            sfd.Multiselect = false;
            sfd.InitialDirectory = initdir;
            if (!sfd.ShowDialog()) return;
            // A folder under the base directory is stored relative to it, so base 'C:\App\' and
            // choice 'C:\App\photos' give 'photos'. The prefix test is case-sensitive, and other
            // folders stay absolute.
            if (sfd.FileName.StartsWith(AppDomain.CurrentDomain.BaseDirectory))
                tb_savedir.Text = sfd.FileName.Replace(AppDomain.CurrentDomain.BaseDirectory, string.Empty);
            else
                tb_savedir.Text = sfd.FileName;
        }

        private void rb_addpre_before_filename_Click(object sender, RoutedEventArgs e)
        {
            // Both the option click and format edits re-run Gen_Path.
            Gen_Path();
        }

        private void tb_filename_fmt_TextChanged(object sender, TextChangedEventArgs e)
        {
            Gen_Path();
        }
    }
}
