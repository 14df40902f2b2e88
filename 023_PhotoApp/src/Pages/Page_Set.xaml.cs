/*
 * Hosts the settings screen: a column of tab radio buttons on the left selects which settings page
 * is shown in the content host `cc`. Tab tags are mapped to pages by `slt_item`, which builds each
 * page on first use and reuses it from `cache_uc_lst`, except "打印方案" and "错误统计", which are rebuilt
 * every time. The tag to preselect comes from the constructor and is applied once, 300 ms after
 * `Loaded`. The close action given to this control is handed to every page that implements
 * `IClose`, and the last chosen tag is kept in `DataCache.CommonData["page-set-slt-title"]`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;

namespace PhotoApp.Pages
{
    public partial class Page_Set : UserControl,IClose
    {
        private Action _action_close;
        public Action action_close 
        {
            get { return _action_close; }
             set { _action_close = value; }
        }
        /// <summary>
        /// `slt_tag` is the tab tag to open first; `enable_focus_animation` is passed only to the
        /// first page built with it, because `slt_item` clears it afterwards. Both sub-tab panels
        /// start collapsed until a tab in their group is selected.
        /// </summary>
        public Page_Set(string slt_tag="",bool enable_focus_animation=false)
        {
            default_slt_item_tag = slt_tag;
            this.enable_focus_animation = enable_focus_animation;
            InitializeComponent();
            this.spcontainer_tasklst.Visibility = Visibility.Collapsed;
            this.spcontainer_advance.Visibility = Visibility.Collapsed;
            PepeLang.trans(this.gridroot, null);
            // Any common message re-reads `GlobalInfo.exists_new_version` and updates the
            // new-version dot on the UI thread, whatever the message payload is.
            MsgManager.SubscribeAdd(Enums.PubMsgType.DoEventCommon, this.OnMsgCommon);
            this.Loaded += Page_Set_Loaded;
        }

        private void OnMsgCommon(object[] ps)
        {
            var v=ps != null && ps.Length > 0&&StaticTool.ValStr( ps[0])== "exists_new_version";
            StaticTool.begin_do_ui(this,()=> {
                if (GlobalInfo.exists_new_version)
                {
                    this.ell_versionnew.Visibility = Visibility.Visible;
                }
                else
                {
                    this.ell_versionnew.Visibility = Visibility.Collapsed;
                }
            },0);
        }

        string default_slt_item_tag = "";
        bool enable_focus_animation=false;
        /// <summary>
        /// Pages already built, keyed by the resolved tab tag, so switching tabs keeps each page's
        /// state.
        /// </summary>
        Dictionary<string, FrameworkElement> cache_uc_lst = new Dictionary<string, FrameworkElement>();
        private void Page_Set_Loaded(object sender, RoutedEventArgs e)
        {

            // The badge tab is shown only when the config allows badges.
            if(Tool.CfgHelper.CanUseBadge) this.rb_tab_badge.Visibility = Visibility.Visible;
            else this.rb_tab_badge.Visibility = Visibility.Collapsed;
            if (GlobalInfo.exists_new_version)
            {
                ell_versionnew.Visibility = Visibility.Visible;
            }
            else
            {
                ell_versionnew.Visibility = Visibility.Collapsed;
            }
            {
                // The second assignment replaces the first, so only the "监控" tab is hidden here.
                var hide_items =
                    "监控,上传".Split(',');
                    hide_items =
                    "监控".Split(',');
                // Assumes every child of `spcontainer` is a RadioButton; matching is on the
                // visible caption text, not the tag.
                var items_hide = spcontainer.Children.Cast<RadioButton>().Where(a => hide_items.Contains(a.Content.ToString())).ToList();
                foreach (var item in items_hide) item.Visibility = Visibility.Collapsed;
            }
            // Delayed 300 ms so the tabs are laid out before a default is picked. Order of
            // preference: a visible top tab whose tag equals `default_slt_item_tag`, then a
            // sub-tab with that tag, then a visible top tab that is already checked, then the
            // first visible top tab.
            StaticTool.begin_do_ui(this, () =>
            {
                var debounces = spcontainer.Children.Cast<RadioButton>().Where(a=>a.Visibility == Visibility.Visible).ToList();
                var item_deft = debounces.FirstOrDefault(a=>StaticTool.ValStr( a.Tag) == default_slt_item_tag);
                if (item_deft == null)
                {
                    var item = spcontainer_advance.Children.Cast<RadioButton>().Concat(spcontainer_tasklst.Children.Cast<RadioButton>()).FirstOrDefault(a => StaticTool.ValStr(a.Tag) == default_slt_item_tag);
                    if(item!=null)
                    {
                        // For a sub-tab, its group's top tab is checked as well, so both levels
                        // show the selection; for example "快捷键" is found in `spcontainer_advance`,
                        // so "高级设置" is checked.
                        var group_tag =spcontainer_advance.Children.Contains(item)?  "高级设置": "任务管理";
                        var group_item = debounces.FirstOrDefault(a => StaticTool.ValStr(a.Tag) == group_tag);
                        if (group_item != null) group_item.IsChecked=true;
                        item.IsChecked =true;
                        slt_item(default_slt_item_tag);
                        return;
                    }
                }
                if (item_deft!=null)
                {
                    item_deft.IsChecked = true;
                }
                item_deft = debounces.FirstOrDefault(a => a.IsChecked.GetValueOrDefault());
                if (item_deft == null) item_deft = debounces.FirstOrDefault();
                slt_item(item_deft.Tag.ToString());
            },300);

        }
        private void RadioButton_Checked(object sender, MouseButtonEventArgs e)
        {
            var tag = StaticTool.ValStr((sender as RadioButton).Tag);
            // Clicks that arrive before the content host exists are ignored.
            if (cc==null)return;
            // The page switch runs 50 ms later on the UI thread, after the click has been
            // processed.
            StaticTool.do_ui(this,()=> {
                slt_item(tag);
            },50);

        }

        /// <summary>
        /// Resolves a tab tag to a page and shows it in `cc`. Steps: remember the tag, show or
        /// collapse the two sub-tab panels, map a group tag to its first sub-tab, build or fetch
        /// the page, then attach the close action and play a fade-up animation.
        /// </summary>
        private void slt_item(string str)
        {
            DataCache.CommonData["page-set-slt-title"]= str;
            FrameworkElement uc_slt = null;

            if ((str == "任务管理" || str == "上传任务"||str== "印章打印任务"|| str== "全部打印任务"))
            {
                //上传列表
                this.spcontainer_tasklst.Visibility = Visibility.Visible;
                if (str == "任务管理")
                {
                    foreach (RadioButton item in this.spcontainer_tasklst.Children) item.IsChecked = false;
                    (this.spcontainer_tasklst.Children[0] as RadioButton).IsChecked = true;
                }
            }
            else
                spcontainer_tasklst.Visibility = Visibility.Collapsed;

            if ((str == "高级设置" || str == "本地文件" ||  str == "快捷键"|| str == "AR签" || str == "后台模式"|| str=="错误统计"||str=="网络测试"))
            {
                //本地文件
                this.spcontainer_advance.Visibility = Visibility.Visible;
                if (str == "高级设置")
                {
                    foreach (RadioButton item in this.spcontainer_advance.Children) item.IsChecked = false;
                    (this.spcontainer_advance.Children[0] as RadioButton).IsChecked = true;
                }
            }
            else
                spcontainer_advance.Visibility = Visibility.Collapsed;

            // Group tags have no page of their own; "任务管理" opens "上传任务" and "高级设置" opens "本地文件".
            if (str == "任务管理") str = "上传任务";
            if (str == "高级设置") str = "本地文件";
            // These two pages are created anew on every selection, so they always show fresh data;
            // all other pages are cached.
            if (str == "打印方案" || str == "错误统计")
            {
                if (str == "打印方案") cache_uc_lst[str] = new Page_Set_Print_List(this.enable_focus_animation);
                if (str == "错误统计") cache_uc_lst[str] = new Page_Set_ErrorStats();
            }
            else
            {
                if (!cache_uc_lst.ContainsKey(str))
                {

                    if(str == "打印列表" || str == "印章打印任务")
                    {
                        // The "uv" tag marks the print-queue grid, which holds a manual queue and
                        // an auto queue; `set_uv_queue_visible_by_uvtype` depends on this tag and
                        // on their child order.
                        Grid gd = new Grid() {Tag="uv" };
                        gd.Children.Add(new Demo.BadgePrint.WPF.Pages.UC_PrtFast_Queue_Simple_Manual());
                        gd.Children.Add(new Demo.BadgePrint.WPF.Pages.UC_PrtFast_Queue_Simple_Auto());
                        cache_uc_lst[str] = gd;
                    }
                    if (str == "平台设置") cache_uc_lst[str] = new Page_Set_WebQR();
                    if (str == "本地文件") cache_uc_lst[str] = new Page_Set_FileName_Container(this.enable_focus_animation);
                    if (str == "快捷键") cache_uc_lst[str] = new Page_Set_Lock(this.enable_focus_animation);
                    if (str == "上传") cache_uc_lst[str] = new Page_Set_Upload_Simple();
                    if (str == "上传队列") cache_uc_lst[str] = new Page_List_Upload();
                    if (str == "监控") cache_uc_lst[str] = new Page_Set_ListenDir();
                    if (str == "清理资源") cache_uc_lst[str] = new Page_Set_ClearAssets();
                    if (str == "AR签") cache_uc_lst[str] = new Page_Set_ARSign();
                    if (str == "关于") cache_uc_lst[str] = new Page_About();
                    if (str == "相机设置") cache_uc_lst[str] = new Page_Set_Camera();
                    if (str == "更新日志") cache_uc_lst[str] = new Page_Set_Log();
                    if (str == "上传" || str == "上传任务") cache_uc_lst[str] = new Page_List_Upload();
                    if (str == "全部打印任务") cache_uc_lst[str] = new Page_List_Upload2();

                    if (str == "扫码控制") cache_uc_lst[str] = new Page_Set_ClientControl();
                    if (str == "后台模式") cache_uc_lst[str] = new Page_Set_Background();

                    if (str == "贴纸") cache_uc_lst[str] = new Page_Set_TZ();

                    if (str == "网络测试") cache_uc_lst[str] = new Page_Test_Net();
                    if (str == "环境自检") cache_uc_lst[str] = new Page_Set_Environment();

                }
            }
            // A tag that matches no page leaves `uc_slt` null, and the method returns without
            // changing the content.
            if (cache_uc_lst.ContainsKey(str))
                uc_slt = cache_uc_lst[str];
            // Cleared here so the focus animation applies only to the first page opened.
            enable_focus_animation = false;
            if (uc_slt == null) return;
            // Every time the print-queue grid is shown, its visible queue is switched to the
            // current auto/manual mode.
            if (StaticTool.ValStr(uc_slt.Tag) == "uv")
            {
                set_uv_queue_visible_by_uvtype(uc_slt as Grid);
            }
            // Lets the inner page close the whole settings screen.
            if (uc_slt is IClose)
                (uc_slt as IClose).action_close = this.action_close;
            this.cc.Content = uc_slt;
            AnimationHelper.apply_animation_for_ui(new param_info() { animation_type = ShaderEffectType.fade_up, animation_dur_millsec = 800 }, uc_slt, null);
        }

        /// <summary>
        /// Relies on child 0 being the manual queue and child 1 the auto queue, the order used when
        /// the grid is built. Only the queue for the current `ModeAuto` setting is made visible and
        /// enabled, and its data is refreshed 500 ms later.
        /// </summary>
        private void set_uv_queue_visible_by_uvtype(Grid grid)
        {
            var uv_manual = grid.Children[0] as Demo.BadgePrint.WPF.Pages.UC_PrtFast_Queue_Simple_Manual;
            var uv_auto = grid.Children[1] as Demo.BadgePrint.WPF.Pages.UC_PrtFast_Queue_Simple_Auto;
            var appsett= Demo.BadgePrint.WPF.AppSettingsManager.Instance.GetMainWindowSettings();
            var mode_auto = Demo.BadgePrint.WPF.AppSettingsManager.Instance.GetMainWindowSettings().ModeAuto;
            if (!mode_auto)
            {
                uv_manual.Visibility = Visibility.Visible;
                uv_auto.Visibility = Visibility.Collapsed;
                uv_auto.set_enable(false);
                uv_manual.set_enable(true);
                StaticTool.do_ui(this, () =>
                {
                    uv_manual.Refresh_Data_Source();
                }, 500);
            }
            else
            {
                uv_manual.Visibility = Visibility.Collapsed;
                uv_auto.Visibility = Visibility.Visible;
                uv_manual.set_enable(false);
                uv_auto.set_enable(true);
                StaticTool.do_ui(this, () =>
                {
                    uv_auto.Refresh_Data_Source();
                }, 500);
            }
        }
        private void RadioButton_Checked_del_cache(object sender, MouseButtonEventArgs e)
        {
            // Marks the mouse event as handled so the radio button does not go on to treat the
            // click as a selection.
            e.Handled = true;
            if (System.MessageBoxExt.Show(PepeLang.trans("该操作将删除本地从服务器下载的所有资源，并自动重新启动，重新下载资源，可能需要花费较长时间，请谨慎操作。是否继续？"), PepeLang.trans("提醒"), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;
            // File deletion runs off the UI thread. Each folder is deleted in its own try block,
            // so a failure on one is logged and the other is still tried.
            Task.Run(async () =>
            {
                List<string> dir_lst = new List<string>();
                dir_lst.Add(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cache\\gif"));
                dir_lst.Add(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "solu_assets\\server"));
                foreach (var dir in dir_lst)
                {
                    try
                    {
                        if (System.IO.Directory.Exists(dir))
                            System.IO.Directory.Delete(dir, true);
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                }
                // The restart flag is set before the main window closes, on the dispatcher.
                MainWindow.is_need_restart = true;
                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        Application.Current.MainWindow.Close();
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                }));
            });

        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Clears the stored tab so the next settings session does not reopen it.
            DataCache.CommonData["page-set-slt-title"] = string.Empty;
            this.action_close?.Invoke();

        }
    }

}
