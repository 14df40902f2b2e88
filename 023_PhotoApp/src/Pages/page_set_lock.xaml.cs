/*
 * Edits the lock and shortcut-key settings. On load it reads them from a local config file into
 * the DataContext. Key strings arrive as PressKeyChanged messages and go into whichever hotkey
 * text box has focus. Saving validates the settings, serializes them to JSON, encodes the result
 * with get_enc_data_str and writes the same file. A checkbox disables and dims the group boxes
 * tagged "fastkey_page". The owner closes the page through action_close, and the message
 * subscription is removed only by SubscribeRemove.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using PhotoApp.Enums;
using PhotoApp.Tool;

namespace PhotoApp.Pages
{
    /// <summary>
    /// Page_Set_Lock.xaml 的交互逻辑
    /// </summary>
    public partial class Page_Set_Lock : UserControl, IClose,IMsgManager
    {        
        /// <summary>
        /// Holds the running focus animation. It is passed to AnimationHelper.StartFocusAnimation
        /// and replaced by the storyboard it returns, and Unloaded stops and clears it.
        /// </summary>
        Storyboard _focusStoryboard;

        public Action ActionClose;

        /// <summary>
        /// 是否启用 聚焦框的动画效果
        /// </summary>
        bool enable_focus_animation = false;
        /// <summary>
        /// p_enable_focus_animation decides whether Loaded starts the focus-rectangle animation.
        /// </summary>
        public Page_Set_Lock(bool p_enable_focus_animation)
        {
            enable_focus_animation = p_enable_focus_animation;
            InitializeComponent();
            // Translates the texts of the root grid, the group box container, cv and each group
            // box through PepeLang before the page is shown.
            PepeLang.trans(gridroot);
            PepeLang.trans(sp_groupbox_container);
            PepeLang.trans(cv);


            PepeLang.trans(group_page_idx);
            PepeLang.trans(group_page_photype_slt);
            PepeLang.trans(group_page_style_slt);
            PepeLang.trans(group_page_payment);
            PepeLang.trans(group_page_pho);
            PepeLang.trans(group_pho_confirm);
            PepeLang.trans(group_page_aigc);
            PepeLang.trans(group_page_template);
            PepeLang.trans(group_page_print);

            
            // This order is also the scan order in OnPressKeyChanged, where the first focused box
            // found receives the key string. Every box listed here is emptied by Button_Click_4.
            textbox_lst = new TextBox[] {
                                        tb_presskey_home
                                        ,tb_presskey_pageup
                                        ,tb_presskey
                                        , tb_presskey_page_idx_start
                                        ,tb_presskey_page_styleslt_home
                                        , tb_presskey_page_styleslt_pageup
                                        , tb_presskey_page_styleslt_changestyle
                                        , tb_presskey_page_styleslt_confirm
                                        , tb_presskey_page_pay_return
                                        ,tb_presskey_kl
                                        ,tb_presskey_tl
                                        ,tb_presskey_cl
                                        ,tb_presskey_kp
                                        ,tb_presskey_cp
                                        ,tb_presskey_tp
                                        ,tb_presskey_page_vdconfirm_home
                                        ,tb_presskey_page_vdconfirm_pageup
                                        ,tb_presskey_page_vdconfirm_repho
                                        ,tb_presskey_page_vdconfirm_next
                                        ,tb_presskey_page_aigc_home
                                        ,tb_presskey_page_aigc_pageup
                                        ,tb_presskey_page_aigc_remake
                                        ,tb_presskey_page_aigc_next
                                        ,tb_presskey_page_template_home
                                        ,tb_presskey_page_template_next
                                        ,tb_presskey_page_prt_home
                                        ,tb_presskey_page_prt_prt

                                        // photype select
                                        ,tb_presskey_page_photype_home
                                        ,tb_presskey_page_photype_catchange
                                        ,tb_presskey_page_photype_confirm

                                    };
            Loaded += Page_Set_Lock_Loaded;

            // Subscribed once per instance. Unloaded does not remove it, so an unloaded instance
            // keeps receiving PressKeyChanged until SubscribeRemove is called.
            MsgManager.SubscribeAdd(PubMsgType.PressKeyChanged, OnPressKeyChanged);
            this.Unloaded += Page_Set_Lock_Unloaded;
        }

        /// <summary>
        /// Stops the focus storyboard and hides rect_focus, so a later Loaded starts again from an
        /// invisible rectangle.
        /// </summary>
        private void Page_Set_Lock_Unloaded(object sender, RoutedEventArgs e)
        {
            //移除聚焦动画
            if (_focusStoryboard != null)
            {
                _focusStoryboard.Stop();  // 停止动画，释放资源
                _focusStoryboard = null;  // 清除引用
            }
            rect_focus.Opacity = 0;
        }
        public void SubscribeRemove()
        {
            MsgManager.SubscribeRemove(PubMsgType.PressKeyChanged, OnPressKeyChanged);
        }
        /// <summary>
        /// ps[0] is cast to string, and the cast throws if it holds another type. The search runs
        /// inside StaticTool.begin_do_ui with tb_presskey as the target element. If no box in
        /// textbox_lst has focus, the key string is dropped.
        /// </summary>
        void OnPressKeyChanged(object[] ps)
        {
            string keys = (string)ps[0];
            StaticTool.begin_do_ui(tb_presskey, () => {
                foreach (TextBox c in textbox_lst)
                {
                    if (c.IsFocused)
                    {
                        c.Text = keys;
                        break;
                    }
                }
            });
        }
        /// <summary>
        /// The animation start is passed to StaticTool.do_ui with 300. load runs straight away,
        /// whatever the animation flag is.
        /// </summary>
        private void Page_Set_Lock_Loaded(object sender, RoutedEventArgs e)
        {
            if (enable_focus_animation)
                StaticTool.do_ui(this, () =>
                {
                    rect_focus.Opacity = 0;
                    _focusStoryboard = AnimationHelper.StartFocusAnimation(_focusStoryboard, rect_focus);
                }, 300); //由于有动画先隐藏，需要延迟获取元素的宽度高度，所以要延迟300ms
            load();
        }
        /// <summary>
        /// Replaces the DataContext with settings read from GlobalInfo.file_localset_lock and
        /// returns true in every path. The page-fast check is queued only after the new DataContext
        /// is set.
        /// </summary>
        bool load()
        {
            var set_data =  LocalCfgGetter.GetCfg_Lock(GlobalInfo.file_localset_lock);
            this.DataContext = set_data;

            StaticTool.begin_do_ui(this, () => {
                check_pagefast_enable();
            },50);
            return true;
        }
        #region ui event

        /// <summary>
        /// A failing DataCheck.IsValid only warns: errstr is shown, and answering Yes saves anyway.
        /// On success the same object becomes GlobalInfo.pho_group_set_lock, is published
        /// asynchronously with SysDataChanged_SetLock, and action_close closes the page. On failure
        /// the page stays open.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            AppLockInfo col = this.DataContext as AppLockInfo;
            string errstr = "";
            if (!DataCheck.IsValid(col, out errstr))
            {
                if (MessageBoxExt.Show(PepeLang.trans("当前设置无效：") + errstr + PepeLang.trans("\r\n是否继续保存？"), PepeLang.trans("提醒"), MessageBoxButton.YesNo, MessageBoxImage.None, false, null, false,"","","") != MessageBoxResult.Yes)
                    return;
            }

            var ret = save();
            if (ret)
            {
                CfgHelper.TipNetStatusChangedFirst = true;
                GlobalInfo.pho_group_set_lock = col;
                MsgManager.PublishMsgAsyn(PubMsgType.SysDataChanged_SetLock, GlobalInfo.pho_group_set_lock);
                this.action_close?.Invoke();
            }
            else
                MessageBoxExt.Show(PepeLang.trans("保存失败！"), "", MessageBoxButton.OK, MessageBoxImage.None, false, null, false,"","","");
        }
        /// <summary>
        /// Writes the bound settings to their local file, encrypted like LocalCfgGetter.Save, which
        /// GetCfg_* reads back; false on failure.
        /// </summary>
        bool save()
        {
            try
            {
                // If DataContext is not an AppLockInfo, the as-cast yields null and that null is
                // what gets serialized.
                var strinfo = Newtonsoft.Json.JsonConvert.SerializeObject(this.DataContext as AppLockInfo);
                // The JSON passes through get_enc_data_str before writing. Any exception from
                // serializing, encoding or writing is logged and turns into false.
                System.IO.File.WriteAllText(GlobalInfo.file_localset_lock, strinfo.get_enc_data_str());
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
            return false;
        }

        public Action action_close { get; set; }

        /// <summary>
        /// Closes without saving, so edits are written neither to the file nor to GlobalInfo.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.action_close?.Invoke();
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {

        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Clear button for one row. It expects its parent to be a StackPanel whose second child is
        /// a StackPanel with the TextBox first. With another layout, the casts give null or the
        /// index is out of range, and the exception is only logged.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            try
            {
                StackPanel parent = (sender as Button).Parent as StackPanel;
                TextBox tb = ((parent.Children[1] as StackPanel).Children[0] as TextBox);
                tb.Text = string.Empty;
            }
            catch (Exception ex) {
                Loger.error(ex);
            }
            
        }

        private void Button_Click_32(object sender, RoutedEventArgs e)
        {
            // Clears only tb_presskey and leaves every other box as it is.
            this.tb_presskey.Text = string.Empty;
        }

        /// <summary>
        /// Re-evaluates the page-fast group boxes after the checkbox is toggled, queued through
        /// begin_do_ui with 50.
        /// </summary>
        private void cb_disable_fast_in_page_Click(object sender, RoutedEventArgs e)
        {
            StaticTool.begin_do_ui(this, () => {
                check_pagefast_enable();
            }, 50);
        }

        /// <summary>
        /// Starts empty, so OnPressKeyChanged and Button_Click_4 loop over nothing until the
        /// constructor assigns the real list.
        /// </summary>
        TextBox[] textbox_lst=new TextBox[0];
        /// <summary>
        /// When checked, each GroupBox directly inside sp_groupbox_container whose Tag reads
        /// "fastkey_page" is disabled and drawn at opacity 0.5. Unchecking restores both. A null
        /// IsChecked counts as unchecked, and nested or differently tagged group boxes are
        /// untouched.
        /// </summary>
        void check_pagefast_enable()
        {
            bool ck = cb_disable_fast_in_page.IsChecked.GetValueOrDefault();
            if (ck)
            {
                foreach(var c in this.sp_groupbox_container.Children)
                {
                    if (c is GroupBox)
                    {
                        GroupBox gp = c as GroupBox;
                        if (StaticTool.ValStr(gp.Tag) == "fastkey_page")
                        {
                            gp.IsEnabled = false;
                            gp.Opacity = 0.5;
                        }
                    }
                }
            }
            else
            {
                foreach (var c in this.sp_groupbox_container.Children)
                {
                    if (c is GroupBox)
                    {
                        GroupBox gp = c as GroupBox;
                        if (StaticTool.ValStr(gp.Tag) == "fastkey_page")
                        {
                            gp.IsEnabled = true;
                            gp.Opacity = 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// After confirmation, empties every box in textbox_lst. Nothing reaches the file until the
        /// save handler runs.
        /// </summary>
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            if (MessageBoxExt.Show(PepeLang.trans("是否确认清空所有快捷键设置？"), PepeLang.trans("操作确认"), MessageBoxButton.YesNo, MessageBoxImage.Question, false,null,false,"","","") != MessageBoxResult.Yes)
                return;

            foreach (TextBox tb in this.textbox_lst)
                tb.Text = string.Empty;
        }
        #endregion
    }
}
