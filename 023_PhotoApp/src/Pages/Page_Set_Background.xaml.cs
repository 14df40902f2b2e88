/*
 * Edits the app's lock and standby settings, which are loaded from an encrypted local file into
 * the page's DataContext, and sets the screen and orientation controls by hand. The folder and
 * background pickers, the content and style combo boxes and the screen list all change controls on
 * this page. Saving writes the settings back to the file, stores them in GlobalInfo and publishes
 * SysDataChanged_SetLock. One button saves and closes, and another saves and then restarts the
 * history display.
 */
using Lib.Model;
using PhotoApp.PhoHistClient;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Shapes;
using Microsoft.Win32;
using Path = System.IO.Path;
using PhotoApp.Enums;
using System.Linq;

namespace PhotoApp.Pages
{
    public partial class Page_Set_Background : UserControl, IClose
    {
        public Action ActionClose;
        public Page_Set_Background()
        {
            InitializeComponent();
            // Each call passes a container or control to PepeLang.trans, and the tooltip is
            // translated as a string.
            PepeLang.trans(gridroot);
            PepeLang.trans(group_arsign);
            PepeLang.trans(gridarsign);
            PepeLang.trans(cb_playcontent);
            PepeLang.trans(cborder);
            PepeLang.trans(cbstyle);
            cb_3d_showborder.ToolTip = PepeLang.trans(StaticTool.ValStr(cb_3d_showborder.ToolTip));
            // Settings are read in Loaded rather than in the constructor, so the settings file is
            // read again each time the page is loaded.
            this.Loaded += Page_Set_Background_Loaded;
        }

        private void Page_Set_Background_Loaded(object sender, RoutedEventArgs e)
        {
            load();
        }

        private bool load()
        {
            // The AppLockInfo becomes the DataContext, and both save and the button handlers read
            // it back from there.
            AppLockInfo dataobj = LocalCfgGetter.GetCfg_Lock(GlobalInfo.file_localset_lock); 
            this.DataContext = dataobj;
            // Orientation is not bound, so exactly one of the two radio buttons is checked from
            // screenhist_ishor, and save reads it back from rb_epho_hor.
            if (dataobj.screenhist_ishor)
            {
                rb_epho_hor.IsChecked = true;
                rb_epho_ver.IsChecked = false;
            }
            else
            {
                rb_epho_hor.IsChecked = false;
                rb_epho_ver.IsChecked = true;
            }
            load_screens(dataobj.screenhist_idx);
            // This is the same as idx < Count. For example, with idx 2 and two screens, 3 <= 2 is
            // false and the current selection stays.
            if (dataobj.screenhist_idx + 1 <= cb_screen_lst.Items.Count)
                cb_screen_lst.SelectedIndex = dataobj.screenhist_idx;

            set_opacity_playcontent();

            SetBgVisibleByStandType();
            return true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The reference is taken before save, which fills the same object with the screen and
            // orientation before it is published.
            AppLockInfo dataobj = this.DataContext as AppLockInfo; ;
            bool isok = save(true);

            if (isok)
            {
                // The saved object goes into GlobalInfo and is published asynchronously so other
                // parts of the app can pick up the change. The page then closes through
                // action_close if one is set.
                GlobalInfo.pho_group_set_lock = dataobj;
                MsgManager.PublishMsgAsyn(PubMsgType.SysDataChanged_SetLock, GlobalInfo.pho_group_set_lock);
                action_close?.Invoke();
            }
            else
            {
                MessageBoxExt.Show(PepeLang.trans("保存失败！"));
            }
        }

        /// <summary>
        /// Takes the screen and orientation chosen here (set by hand, not bound) into the lock
        /// settings and writes them to their local file, encrypted like LocalCfgGetter.Save.
        /// is_save_btn: true from 保存, false from 应用并重启; both save the same way.
        /// </summary>
        bool save(bool is_save_btn)
        {
            AppLockInfo dataobj = this.DataContext as AppLockInfo;
            dataobj.screenhist_ishor = rb_epho_hor.IsChecked == true;
            // When nothing is selected, the screen index and name already held in the settings are
            // kept.
            if (cb_screen_lst.SelectedIndex >= 0)
            {
                dataobj.screenhist_idx = cb_screen_lst.SelectedIndex;
                dataobj.screenhist_name = StaticTool.ValStr(cb_screen_lst.SelectedItem);
            }
            try
            {
                var strinfo = Newtonsoft.Json.JsonConvert.SerializeObject(dataobj);
                // The JSON goes through get_enc_data_str before it is written, so the file never
                // holds plain JSON. On failure the exception is logged and false is returned.
                File.WriteAllText(GlobalInfo.file_localset_lock, strinfo.get_enc_data_str());
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
            return false;
        }

        public Action action_close { get; set; }
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            action_close?.Invoke();
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            try
            {
                string initialDir = tb_playdir.Text; 
                FolderSelectDialog dialog = new FolderSelectDialog();
                dialog.Title = PepeLang.trans("选择文件夹");
                dialog.Multiselect = false;
                dialog.InitialDirectory = initialDir;
                if (!dialog.ShowDialog())
                {
                    return;
                }
                // A folder under the app's base directory is stored as a relative path. For
                // example, with base C:\App\ and choice C:\App\media the result is "media", while
                // other folders keep their full path.
                if (dialog.FileName.StartsWith(AppDomain.CurrentDomain.BaseDirectory))
                    tb_playdir.Text = dialog.FileName.Replace(AppDomain.CurrentDomain.BaseDirectory, string.Empty);
                else
                    tb_playdir.Text = dialog.FileName;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        private void Button_Click_22(object sender, RoutedEventArgs e)
        {
            try
            {
                string initialDir = tb_standby_normalbg.Text;
                Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
                dialog.Title = PepeLang.trans("选择背景图");
                dialog.Multiselect = false;
                dialog.InitialDirectory = initialDir;
                if (!(bool)dialog.ShowDialog())
                {
                    return;
                }
                // This uses the same rule as the folder picker: a file under the base directory is
                // stored relative to it, and any other file keeps its full path.
                if (dialog.FileName.StartsWith(AppDomain.CurrentDomain.BaseDirectory))
                {
                    tb_standby_normalbg.Text = dialog.FileName.Replace(AppDomain.CurrentDomain.BaseDirectory, string.Empty);
                }
                else
                    tb_standby_normalbg.Text = dialog.FileName;

            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            set_opacity_playcontent();
        }
        private void set_opacity_playcontent()
        {
            StaticTool.do_ui(this, () =>
            {
                // Returns early if the combo box does not exist yet.
                if (cb_playcontent == null) return;
                int sltIdx = cb_playcontent.SelectedIndex;
                // Selections 3 and 4 bring tb_watcherdir to full opacity and dim tb_firstrole to
                // 0.4. Every other selection does the reverse.
                if (sltIdx == 3 || sltIdx == 4)
                {
                    tb_watcherdir.Opacity = 1;
                    tb_firstrole.Opacity = 0.4;
                }
                else
                {
                    tb_watcherdir.Opacity = 0.4;
                    tb_firstrole.Opacity = 1;
                }
            }, 50);
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            AppLockInfo dataobj = this.DataContext as AppLockInfo; ;
                // The restart below runs whether or not the save succeeded. The settings are only
                // stored and published when the save succeeds.
                bool isok = save(false);
                if (isok)
                {
                    GlobalInfo.pho_group_set_lock = dataobj;
                    MsgManager.PublishMsgAsyn(PubMsgType.SysDataChanged_SetLock, GlobalInfo.pho_group_set_lock);
                }
                restart_epho();
        }

        private void restart_epho()
        {
            try
            {
                // Steps run in this order: stop the process protection, dispose the existing
                // history UI if its container exists, prepare a new one, drop the shared-memory
                // server reference, then start the message server. Any exception is logged.
                WinHistProcessHelper.CloseProcessProtect();
                if (WinHistProcessHelper.win_hist_container != null)
                {
                    WinHistProcessHelper.DisposeExistsHistUI();
                }
                WinHistProcessHelper.Ready_To_Show_HistUI(true);
                GlobalInfo.ShareMemHelperPhoHist_Server = null;
                Hist_Msg_Server.Start(false);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        private void btn_refresh_screen_Click(object sender, RoutedEventArgs e)
        {
            // Refreshing keeps the selection by its description text, not by its index.
            string sltName = StaticTool.ValStr(cb_screen_lst.SelectedItem);
            load_screens(sltName);
        }
        void load_screens(string sltName)
        {
            cb_screen_lst.ItemsSource = null;
            List<string> screenDesc = new List<string>();
            foreach (System.Windows.Forms.Screen each in System.Windows.Forms.Screen.AllScreens)
            {
                // Each screen is shown as device name plus pixel size, for example
                // "\\.\DISPLAY1(1920×1080)". After a resolution change the text differs, so a
                // saved name no longer matches.
                string desc = each.DeviceName + "(" + each.Bounds.Width + "×" + each.Bounds.Height + ")";
                screenDesc.Add(desc);
            }
            cb_screen_lst.ItemsSource = screenDesc;
            // If the previous name is gone, the first screen is selected. If there are no screens,
            // nothing is selected.
            if (screenDesc.Contains(sltName))
                cb_screen_lst.SelectedItem = sltName;
            else if (screenDesc.Count > 0)
                cb_screen_lst.SelectedIndex = 0;
        }
        void load_screens(int sltIdx)
        {
            cb_screen_lst.ItemsSource = null;
            List<string> screenDesc = new List<string>();
            foreach (System.Windows.Forms.Screen each in System.Windows.Forms.Screen.AllScreens)
            {
                string desc = each.DeviceName + "(" + each.Bounds.Width + "×" + each.Bounds.Height + ")";
                screenDesc.Add(desc);
            }
            cb_screen_lst.ItemsSource = screenDesc;
            // An index beyond the current screen count leaves the list unselected.
            if (screenDesc.Count > sltIdx)
                cb_screen_lst.SelectedIndex = sltIdx; 
        }

        private void cbstyle_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SetBgVisibleByStandType();
        }
        private void SetBgVisibleByStandType()
        {
            // These guards let the method return when it is called before the controls exist, for
            // example from a selection event raised while the XAML is still loading.
            if (cb_3d_showborder == null) return;
            if (cbstyle == null) return;
            StaticTool.begin_do_ui(this, () =>
            {
                // Style 0 hides the 3D border checkbox and shows the normal background picker. Any
                // other style does the reverse. Hidden keeps the layout space.
                if (cbstyle.SelectedIndex == 0)
                {
                    cb_3d_showborder.Visibility = Visibility.Hidden;
                    sp_standby_normalbg.Visibility = Visibility.Visible;
                } else
                {
                    cb_3d_showborder.Visibility = Visibility.Visible;
                    sp_standby_normalbg.Visibility = Visibility.Hidden;
                }
            },100);
        }
    }
}
