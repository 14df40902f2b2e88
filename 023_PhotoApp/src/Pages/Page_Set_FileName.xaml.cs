/*
 * Edits the photo file-naming settings: the `PhoGroupInfo` read from the local config file becomes
 * the DataContext, and two rectangles show its background and foreground colours. Saving validates
 * the model, then warns when the last segment of either name format starts with neither the upload
 * `sp_dir` nor "{a}". On success it updates `GlobalInfo`, publishes `SysDataChanged_FileName` and
 * invokes the close action of the `IClose` ancestor found at a fixed depth.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PhotoApp.Pages
{
    /// <summary>
    /// Page_Set_FileName.xaml 的交互逻辑
    /// </summary>
    public partial class Page_Set_FileName : UserControl,IClose
    {
        public Action ActionClose;

        public Page_Set_FileName()
        {
            InitializeComponent();
            // The help text lists the placeholders allowed in the path and name formats.
            this.tb_tip.Text = tip;
            this.Loaded += Page_Set_FileName_Loaded;
        }

        private void Page_Set_FileName_Loaded(object sender, RoutedEventArgs e)
        {
            this.load();
        }
         string tip = @"路径或内容，在设置“格式”时，支持内定的占位符号，包含：

{yyyy}表示4位长度的当前年份，
{yy}表示2位长度的当前年份，
{MM}表示2位长度的当前月份，
{M}表示1位长度的当前月份，
{dd}表示2位长度的当前日，
{d}表示1位长度的当前日，
{HH}表示2位长度的当前小时，
{H}表示1位长度的当前小时，
{mm}表示2位长度的当前分钟，
{m}表示1位长度的当前分钟，
{ss}表示2位长度的当前秒，
{s}表示1位长度的当前秒，

{f}表示2位长度的当前毫秒，f的个数表示毫秒显示长度，

{g}表示当前组编号，g的个数表示编号显示长度，

{a}表示当前活动编号，

{p}表示当前组内的拍照序号，p的个数表示拍照序号显示长度";
        /// <summary>
        /// Loads on every `Loaded` event, so unsaved edits are discarded when the control is shown
        /// again.
        /// </summary>
        bool load()
        {
            var obj = LocalCfgGetter.GetCfg_FileName(GlobalInfo.file_localsett_filename);
            this.rt_cr_back.Fill = StaticTool.ToBrush(obj.cr_back);
            this.rt_cr_fore.Fill = StaticTool.ToBrush(obj.cr_fore);
            this.DataContext = obj;
            return true;
        }

       

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // An invalid model can still be saved if the user confirms.
            if (!DataCheck.IsValid(this.DataContext as PhoGroupInfo, out var err))
            {
                if (MessageBoxExt.Show(PepeLang.trans("当前设置无效：") + err + PepeLang.trans("\r\n是否继续保存？"), PepeLang.trans("提醒"), MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                    return;
            }
            var data = this.DataContext as PhoGroupInfo;
            var tmp_cfg_upload=  LocalCfgGetter.GetCfg_Upload(GlobalInfo.file_localsett_upload);
            if(tmp_cfg_upload!=null && !string.IsNullOrWhiteSpace(tmp_cfg_upload.sp_dir)){
                // Both formats must pass this check. Only the text after the last backslash is
                // tested; for example, with `sp_dir` "A1", "D:\\out\\A1_{g}" passes,
                // "D:\\out\\{a}_{p}" passes and "D:\\out\\x_{g}" triggers the prompt.
                if ((((data.file_fullname_merge_fmt.Split('\\').LastOrDefault() ?? "").StartsWith(tmp_cfg_upload.sp_dir) || (data.file_fullname_merge_fmt.Split('\\').LastOrDefault() ?? "").StartsWith("{a}")) &&
                    ((data.file_fullname_single_fmt.Split('\\').LastOrDefault() ?? "").StartsWith(tmp_cfg_upload.sp_dir) || (data.file_fullname_single_fmt.Split('\\').LastOrDefault() ?? "").StartsWith("{a}")))
                    == false
                )
                {
                    if (MessageBoxExt.Show(PepeLang.trans("当前存储文件的名称前缀与活动名称不一致，是否继续保存？")+tmp_cfg_upload.sp_dir, PepeLang.trans("提醒"), MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                        return;
                }
            }
            var issucc= this.save();
            if (issucc)
            {
                // Other parts of the app pick up the new settings through the global field and the
                // asynchronous message.
                GlobalInfo.pho_group_set_filename = this.DataContext as PhoGroupInfo;
                MsgManager.PublishMsgAsyn(Enums.PubMsgType.SysDataChanged_FileName, new object[1] { GlobalInfo.pho_group_set_filename });
                (((this.Parent as ContentControl).Parent as Grid).Parent as IClose).action_close?.Invoke();
            }
            else
                MessageBoxExt.Show( PepeLang.trans("保存失败！"));


        }

        /// <summary>Writes the bound settings to their local file (LocalCfgGetter.Save); false on failure.</summary>
        bool save()
        {
            return (this.DataContext as PhoGroupInfo).Save(GlobalInfo.file_localsett_filename);
        }

        public Action action_close { get; set; }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.action_close?.Invoke();
        }

        private void rt_cr_back_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

            PhoGroupInfo data = this.DataContext as PhoGroupInfo;
            System.Windows.Forms.ColorDialog clr = new System.Windows.Forms.ColorDialog();
            // The dialog opens on the current colour. On OK, both the rectangle fill and the
            // model's colour string are updated, so the next save stores the choice.
            clr.Color=StaticTool.ToColorGdi(data.cr_back);
            
            if (clr.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                (sender as Rectangle).Fill = StaticTool.ToBrush(StaticTool.ToJoinStr(clr.Color));
                data.cr_back = StaticTool.ToJoinStr(clr.Color);
            }
        }

        /// <summary>
        /// Same flow as the background picker, applied to `cr_fore`.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PhoGroupInfo data = this.DataContext as PhoGroupInfo;
            System.Windows.Forms.ColorDialog clr = new System.Windows.Forms.ColorDialog();
            clr.Color = StaticTool.ToColorGdi(data.cr_fore);

            if (clr.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                (sender as Rectangle).Fill = StaticTool.ToBrush(StaticTool.ToJoinStr(clr.Color));
                data.cr_fore = StaticTool.ToJoinStr(clr.Color);
            }
        }
    }
}
