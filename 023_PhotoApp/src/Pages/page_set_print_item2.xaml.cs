/*
 * Edits one print configuration (a PrintParamInfo) that belongs to a group of printers, inside a
 * WPF user control. The constructor builds one radio entry per printer in the group. The Loaded
 * handler then copies the configuration into four sets of controls: normal, API, DNP and UV.
 * get_data_fromui reads the controls back into a deep copy, and the delegates the owner supplies
 * (action_save, action_saveall, action_del, action_copy, action_refresh) persist or reload it.
 * Most UI work is deferred through StaticTool.begin_do_ui with small delays. The flags
 * selectionChangeGo, _uv_printer_type_changing and radiobutton_down stop handlers from reacting to
 * the code's own control changes.
 */
using Demo.BadgePrint.WPF;
using Lib.CameraRemote;
using PhotoApp.Enums;
using PhotoApp.Models;
using PhotoApp.Pages;
using PhotoApp.Tool;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace PhotoApp.Pages
{
    /// <summary>
    /// Page_Set_Print_Item2.xaml 的交互逻辑
    /// </summary>
    public partial class Page_Set_Print_Item2 : UserControl, IClose, ILoadItems
    {
        /// <summary>
        /// Invoked from Rb_Checked once a printer's enable CheckBox has been copied into that
        /// printer's child_enable, passing the same PrintParamInfo object that sits in
        /// curr_printparaminfo_groups.
        /// </summary>
        internal Action<PrintParamInfo> action_childenable_changed;
        /// <summary>
        /// Invoked from Rb_PreviewMouseLeftButtonDown with the DataContext of the pressed printer
        /// entry, before the delete buttons are updated.
        /// </summary>
        internal Action<PrintParamInfo> action_sltchild;
        /// <summary>
        /// Both delete paths treat anything other than a true result as failure, so a null
        /// delegate, which gives null through ?.Invoke, shows the failure message.
        /// </summary>
        internal Func<PrintParamInfo, bool> action_del;
        /// <summary>
        /// Called with the id that should be selected after a refresh; every call site here
        /// discards the returned list.
        /// </summary>
        internal Func<string, List<PrintParamInfo>> action_refresh;
        /// <summary>
        /// Called with get_data_fromui() and false after a printer type or UV setting changes,
        /// usually followed by a SysDataChanged_Prt publish.
        /// </summary>
        internal Func<PrintParamInfo, bool, bool> action_save;
        /// <summary>
        /// Called with null and false before a printer is deleted or added, and with the full UI
        /// data by Button_Click, whose true or false result picks the success or failure message.
        /// </summary>
        internal Func<PrintParamInfo, bool, bool> action_saveall;
        /// <summary>
        /// Called once per entry by btnCopySolu_Click through All, so copying stops at the first
        /// entry for which it returns false.
        /// </summary>
        internal Func<PrintParamInfo, bool> action_copy;
        /// <summary>
        /// Passed back into AnimationHelper.StartFocusAnimation and replaced by whatever it
        /// returns, so the helper receives the previous storyboard on each start.
        /// </summary>
        private System.Windows.Media.Animation.Storyboard _focusStoryboard;

        public Action ActionClose;
        /// <summary>
        /// Shows the print pool tip only when more than one printer in the group has child_enable
        /// set. With three printers and two enabled the tip is visible; with one enabled it is
        /// collapsed. The constructor calls it, and Rb_Checked calls it after each enable change.
        /// </summary>
        private void set_printpool_mode()
        {
            try
            {
                if (curr_printparaminfo_groups.Count(a => a.child_enable) > 1)
                    bd_printpoolmode_tip.Visibility = Visibility.Visible;
                else
                    bd_printpoolmode_tip.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Shows a fixed explanatory message with a translated title when the pool tip is clicked;
        /// nothing is saved.
        /// </summary>
        private void sp_printpool_tip_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var str = @"什么是 智能打印池 模式";
                MessageBoxExt.Show(PepeLang.trans(str), PepeLang.trans("打印池模式"), MessageBoxButton.OK);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Chooses between the *_common and *_normal layout methods in set_to_mode_simple,
        /// set_to_mode_detail and MenuItem_Click.
        /// </summary>
        Boolean is_common = false;
        /// <summary>
        /// Created on first need by check_init_uv_manual and added to cv_set_uv_content once; it
        /// stays null until the UV panel asks for the manual control.
        /// </summary>
        private UC_Simple_Manual uc_simple_manual = null;
        /// <summary>
        /// Counterpart of uc_simple_manual for UV type 1, created by check_init_uv_auto; both
        /// controls can sit in cv_set_uv_content, and only their Visibility decides which one
        /// shows.
        /// </summary>
        private UC_Simple_Auto uc_simple_auto = null;
        /// <summary>
        /// Last accepted index of cb_uv_printer_type. The selection handler compares against it to
        /// ignore no-op changes, and restores it when the user declines the switch.
        /// </summary>
        private int _prev_uv_printer_type_index = 0;
        /// <summary>
        /// Last accepted index of cb_uv_upload_type; cb_uv_printer_type_SelectionChanged2 returns
        /// early when the new index equals it.
        /// </summary>
        private int _prev_uv_upload_type_index = 0;
        /// <summary>
        /// Set while code itself changes cb_uv_printer_type, so both UV selection handlers return
        /// at once instead of asking for confirmation or saving.
        /// </summary>
        private bool _uv_printer_type_changing = false;

        /// <summary>
        /// Stores the group list and the edited entry, builds and translates the controls, chooses
        /// the layout and builds the printer list. Loading values into the controls waits for the
        /// Loaded event. sltid decides which printer radio starts checked.
        /// </summary>
        public Page_Set_Print_Item2(List<PrintParamInfo> printparaminfo_groups, PrintParamInfo printparaminfo, string sltid, Boolean is_common, Boolean p_enable_focus_animation = false)
        {
            try
            {
                // Must be set before the Loaded handler runs, since Page_Set_Print_Item2_Loaded
                // reads it once and then clears it.
                enable_focus_animation = p_enable_focus_animation;
                this.curr_printparaminfo_groups = printparaminfo_groups;
                this.curr_printparaminfo = printparaminfo;
                InitializeComponent();
                sp_uploadmethod.Visibility = Visibility.Collapsed;
                // Appending the printer id gives each page instance its own radio groups, so the
                // type and stretch radios of one page do not uncheck those of another page shown
                // in the same window.
                rb_printtype_normal.GroupName += printparaminfo.id;
                rb_printtype_dnp.GroupName += printparaminfo.id;
                rb_printtype_api.GroupName += printparaminfo.id;
                rb_printtype_uv.GroupName += printparaminfo.id;
                // Both stored previous indices start at 0, so if the selection handlers fire for
                // these assignments they see no change and return; load_uv later sets the real
                // values.
                cb_uv_printer_type.SelectedIndex = 0;
                cb_uv_upload_type.SelectedIndex = 0;
                rb_strech_fit.GroupName += printparaminfo.id;
                rb_strech_fit_fill.GroupName += printparaminfo.id;
                rb_strech_init.GroupName += printparaminfo.id;
                // The normal panel is the starting view; set_set_visible, called from load,
                // switches to the panel that matches the checked printer type.
                cv_set_normal.Visibility = Visibility.Visible;
                cv_set_api.Visibility = Visibility.Collapsed;
                cv_set_uv.Visibility = Visibility.Collapsed;
                // lst_size must be filled before load_normal binds cb_size_lst to it and looks up
                // paper_size_type.
                init_printer_size();
                PepeLang.trans(this.gridroot);
                PepeLang.trans(this.tb_add_new_photype);
                PepeLang.trans(this.cb_paper_wd_len_unit);
                PepeLang.trans(this.cb_paper_ht_len_unit);
                PepeLang.trans(this.tb_margin_unit_top);
                PepeLang.trans(this.tb_margin_unit_bottom);
                PepeLang.trans(this.tb_margin_unit_left);
                PepeLang.trans(this.tb_margin_unit_right);
                PepeLang.trans(this.cb_gc_h_hv_linetype);
                PepeLang.trans(this.cb_gc_v_linetype);
                PepeLang.trans(this.gridContent);
                PepeLang.trans(this.cb_uv_printer_type);
                PepeLang.trans(this.cb_uv_upload_type);
                // set_to_mode_simple reads is_common, so this assignment has to come before the
                // call below.
                this.is_common = is_common;
                // Values are loaded in the Loaded handler, so the controls are filled each time
                // the control enters the visual tree, not once in the constructor.
                this.Loaded += Page_Set_Print_Item2_Loaded;
                set_to_mode_simple();
                init_printertitle_lst(sltid);
                // Runs after the list is built, using the child_enable flags of the group as they
                // arrived.
                set_printpool_mode();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Rebuilds spcontainer with one RadioButton per group entry, in list order, labelled with
        /// a 1-based index (Printer 1, Printer 2, ...). Each radio's content is a horizontal
        /// StackPanel holding, by position, the enable CheckBox at 0, the label at 1 and a hidden
        /// delete Button at 2. Rb_Checked and Rb_PreviewMouseLeftButtonDown reach those children by
        /// index.
        /// </summary>
        private void init_printertitle_lst(string sltid)
        {
            try
            {
                spcontainer.Children.Clear();
                var idx = 0;
                foreach (var item in curr_printparaminfo_groups)
                {
                    idx++;
                    // IsChecked is set in the initializer, before any handler is attached, so
                    // building the list raises no Rb_Checked calls.
                    var rb = new RadioButton() { IsChecked = (item.id == sltid), DataContext = item };
                    var contentitem = new StackPanel() { Orientation = Orientation.Horizontal };
                    rb.Content = contentitem;
                    // Tag holds the same PrintParamInfo instance as the group list, so Rb_Checked
                    // writes child_enable straight into that shared object.
                    contentitem.Children.Add(new CheckBox() { IsChecked = item.child_enable, Margin = new Thickness(0, 0, 3, 0), Tag = item });
                    contentitem.Children.Add(new TextBlock() { Text = PepeLang.trans("打印机") + " " + idx.ToString(), Tag = item });
                    // Hidden at first; Rb_PreviewMouseLeftButtonDown shows it only for the pressed
                    // entry, and never for the first entry.
                    var btn = new Button() { Tag = item, Visibility = Visibility.Collapsed };
                    btn.PreviewMouseLeftButtonDown += Btn_PreviewMouseLeftButtonDown;
                    contentitem.Children.Add(btn);
                    rb.Checked += Rb_Checked;
                    rb.Unchecked += Rb_Checked;
                    var cb_enable = contentitem.Children[0] as CheckBox;
                    // The CheckBox events are forwarded with the RadioButton as sender, because
                    // Rb_Checked finds the CheckBox through the RadioButton's Content panel.
                    cb_enable.Checked += (s, e) => Rb_Checked(rb, e);
                    cb_enable.Unchecked += (s, e) => Rb_Checked(rb, e);
                    // Handled in the Preview phase so the owner is told about the selection as
                    // soon as the mouse goes down, before the radio's own click handling.
                    rb.PreviewMouseLeftButtonDown += Rb_PreviewMouseLeftButtonDown;
                    spcontainer.Children.Add(rb);
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Deletes one printer of the group after a Yes answer. It first calls action_saveall with
        /// null, then action_del with the entry in the button's Tag. On success it refreshes with
        /// the id of the first entry whose group_id is blank; that id is null when no such entry
        /// exists.
        /// </summary>
        private void Btn_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var data = (sender as Button).Tag as PrintParamInfo;
                if (MessageBoxExt.Show(PepeLang.trans("是否确认删除该打印机？"), PepeLang.trans("删除确认"), MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;
                action_saveall?.Invoke(null, false);
                if (!(action_del?.Invoke(data) == true))
                {
                    MessageBoxExt.Show(PepeLang.trans("删除失败！"));
                }
                else
                {
                    var oldid = curr_printparaminfo_groups.FirstOrDefault(a => string.IsNullOrWhiteSpace(a.group_id))?.id;
                    action_refresh(oldid);
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        private void Btn_Click(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Fills the preset paper sizes. Ids 1 to 5 are matched against paper_size_type in
        /// load_normal and written back by get_data_fromui_normal. The last entry is the custom
        /// choice and carries 4×6 inch as default lengths, which cb_size_lst_SelectionChanged
        /// writes into the boxes when it is picked.
        /// </summary>
        private void init_printer_size()
        {
            try
            {
                lst_size = new List<PhoSizeType>();
                lst_size.Add(new PhoSizeType() { id = 1, wd = new SizeItem() { len = 4, len_unit = PUnitType.inch }, ht = new SizeItem() { len = 6, len_unit = PUnitType.inch }, desc = PepeLang.trans("4英寸×6英寸") });
                lst_size.Add(new PhoSizeType() { id = 2, wd = new SizeItem() { len = 5, len_unit = PUnitType.inch }, ht = new SizeItem() { len = 7, len_unit = PUnitType.inch }, desc = PepeLang.trans("5英寸×7英寸") });
                lst_size.Add(new PhoSizeType() { id = 3, wd = new SizeItem() { len = 8, len_unit = PUnitType.inch }, ht = new SizeItem() { len = 10, len_unit = PUnitType.inch }, desc = PepeLang.trans("8英寸×10英寸") });
                lst_size.Add(new PhoSizeType() { id = 4, wd = new SizeItem() { len = 11, len_unit = PUnitType.inch }, ht = new SizeItem() { len = 14, len_unit = PUnitType.inch }, desc = PepeLang.trans("11英寸×14英寸") });
                lst_size.Add(new PhoSizeType() { id = 5, wd = new SizeItem() { len = 4, len_unit = PUnitType.inch }, ht = new SizeItem() { len = 6, len_unit = PUnitType.inch }, desc = PepeLang.trans("自定义") });
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Fires on both Checked and Unchecked of a printer button and of its enable CheckBox. The enable flag is taken from
        /// that printer's CheckBox, not from the radio state. The work runs after a 50 ms UI delay,
        /// then the pool tip is re-evaluated and the owner is notified.
        /// </summary>
        private void Rb_Checked(object sender, RoutedEventArgs e)
        {
            // The 50 ms delay lets the CheckBox finish its own state change, so the IsChecked read
            // inside reflects the click that raised the event.
            StaticTool.begin_do_ui(this, () =>
            {
                try
                {
                    var spc = (sender as RadioButton).Content as StackPanel;

                    var cb = (spc.Children[0] as CheckBox);
                    var btn = (spc.Children[2] as Button);
                    var check = cb.IsChecked == true;
                    var itemdata = cb.Tag as PrintParamInfo;
                    // The change goes straight into the shared group entry, with no copy, so later
                    // saves of the group see it without going through get_data_fromui.
                    itemdata.child_enable = check;
                    set_printpool_mode();
                    action_childenable_changed?.Invoke(itemdata);
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }, 50);
        }
        /// <summary>
        /// Checks the pressed radio, reports its data through action_sltchild, and 50 ms later
        /// walks the entries to show the delete button only on the pressed one. With three entries,
        /// pressing the second shows its button and hides the others; pressing the first hides all
        /// three, so the first entry has no delete button here.
        /// </summary>
        private void Rb_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                RadioButton rb = sender as RadioButton;

                // Checking from code raises Checked when the radio was unchecked, which routes
                // through Rb_Checked and refreshes child_enable.
                rb.IsChecked = true;
                var pinfo = rb.DataContext as PrintParamInfo;
                action_sltchild?.Invoke(pinfo);

                StaticTool.begin_do_ui(this, () =>
                {
                    try
                    {
                        int idx = 0;
                        foreach (var item in spcontainer.Children)
                        {
                            idx++;
                            var spc = (item as RadioButton).Content as StackPanel;
                            var btn = (spc.Children[2] as Button);
                            var itemdata = (item as RadioButton).DataContext as PrintParamInfo;
                            // Entries are matched by id, and idx counts from 1, so idx != 1
                            // excludes the first entry.
                            if (itemdata.id == pinfo.id && idx != 1)
                                btn.Visibility = Visibility.Visible;
                            else
                                btn.Visibility = Visibility.Collapsed;
                        }
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                }, 50);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Creates the manual UV control for this configuration id once, hooks the
        /// cross-configuration UV check into it, hides its bottom buttons and adds it to the UV
        /// panel. Later calls do nothing while the field is set.
        /// </summary>
        private void check_init_uv_manual()
        {
            try
            {
                if (uc_simple_manual == null)
                {
                    uc_simple_manual = new UC_Simple_Manual(curr_printparaminfo.id);
                    uc_simple_manual.Visibility = Visibility.Visible;
                    uc_simple_manual.ActionEnableChangedCanContinue = ActionEnableChangedCanContinue;
                    uc_simple_manual.SetBottomBtnsVisible(false);
                    cv_set_uv_content.Children.Add(uc_simple_manual);
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Same one-time creation as check_init_uv_manual, for the automatic UV control used when
        /// uv_type or the printer type combo selects index 1.
        /// </summary>
        private void check_init_uv_auto()
        {
            try
            {
                if (uc_simple_auto == null)
                {
                    uc_simple_auto = new UC_Simple_Auto(curr_printparaminfo.id);
                    uc_simple_auto.Visibility = Visibility.Visible;
                    uc_simple_auto.ActionEnableChangedCanContinue = ActionEnableChangedCanContinue;
                    uc_simple_auto.SetBottomBtnsVisible(false);
                    cv_set_uv_content.Children.Add(uc_simple_auto);
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Given the id of the configuration whose UV is being enabled, reads the printer list from
        /// the local settings file. It collects every other configuration whose
        /// cache-cfg\prtsolu-uv JSON has MainWindow.EnableUV set. With none found it returns true
        /// at once. Otherwise it lists their solu_name values and asks; No returns false, and Yes
        /// turns EnableUV off in each of them through AppSettingsManager and saves. Any exception
        /// is logged and the method returns true.
        /// </summary>
        bool ActionEnableChangedCanContinue(string p_cfgid)
        {
            try
            {
                System.Collections.Generic.List<PrintParamInfo> group_lst = LocalCfgGetter.GetCfg_Printer_List(GlobalInfo.file_localsett_printer);
                bool uv_used = false;
                var arr_names = new List<string>();
                foreach (var p in group_lst)
                {
                    if (p.id == p_cfgid) continue;
                    // BaseDirectory is joined by plain concatenation, and the relative part by
                    // Path.Combine. For an id "p1" this gives BaseDirectory followed by
                    // cache-cfg\prtsolu-uv\p1.json.
                    string uv_cfg_path = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory + System.IO.Path.Combine(@"cache-cfg\prtsolu-uv", p.id + ".json"));
                    if (!System.IO.File.Exists(uv_cfg_path))
                    {
                        continue;
                    }
                    string uvJson = System.IO.File.ReadAllText(uv_cfg_path, System.Text.Encoding.UTF8);
                    // A file whose JSON gives null, or no MainWindow section, throws at the next
                    // line; the catch then returns true.
                    var uv_settings = Newtonsoft.Json.JsonConvert.DeserializeObject<Demo.BadgePrint.WPF.AppSettings>(uvJson);
                    if (!uv_settings.MainWindow.EnableUV)
                    {
                        continue;
                    }
                    uv_used = true;
                    arr_names.Add(p.solu_name);
                }
                if (!uv_used) return true;
                // The prompt lists the affected solution names one per line; any answer other than
                // Yes leaves every other configuration unchanged.
                if (MessageBoxExt.Show(PepeLang.trans_fmt("如果启用当前uv设置，会自动关闭以下打印方案中的uv设置：\r\n{0}，\r\n是否继续？", string.Join("\r\n", arr_names)), "", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return false;
                // This pass reads settings through AppSettingsManager, not the JSON files of the
                // first pass, and skips configurations whose manager or main-window settings are
                // null.
                foreach (var p in group_lst)
                {
                    if (p.id == p_cfgid) continue;
                    var man = Demo.BadgePrint.WPF.AppSettingsManager.get_instance(p.id);
                    if (man?.GetMainWindowSettings() == null)
                    {
                        continue;
                    }
                    if (!man.GetMainWindowSettings().EnableUV)
                    {
                        continue;
                    }
                    man.GetMainWindowSettings().EnableUV = false;
                    Demo.BadgePrint.WPF.AppSettingsManager.get_instance(p.id).SaveSettings();
                }
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return true;
            }
        }
        /// <summary>
        /// Picks the common or normal simple layout from is_common; the constructor and load both
        /// call it.
        /// </summary>
        private void set_to_mode_simple()
        {
            if (is_common)
                set_to_simple_common();
            else
                set_to_simple_normal();
        }
        /// <summary>
        /// Detail counterpart of set_to_mode_simple; in this file only MenuItem_Click reaches the
        /// detail layouts, and it calls them directly.
        /// </summary>
        private void set_to_mode_detail()
        {
            if (is_common)
                set_to_detail_common();
            else
                set_to_detail_normal();
        }
        /// <summary>
        /// The common layout hides the editable name border, delete and auto-name buttons, type
        /// list and add-type border, and shows the read-only name text and common description. The
        /// simple variant also hides the four detail button borders. sp_uploadmethod is left
        /// untouched here.
        /// </summary>
        private void set_to_simple_common()
        {
            try
            {
                bd_solu.Visibility = Visibility.Collapsed;
                btnDelSolu.Visibility = Visibility.Collapsed;
                btnCopySolu.Visibility = Visibility.Visible;
                btn_auto_name.Visibility = Visibility.Collapsed;
                itemctl.Visibility = Visibility.Collapsed;
                bd_solu_fit_type_add.Visibility = Visibility.Collapsed;
                bd_oepate_btns_detail1.Visibility = Visibility.Collapsed;
                bd_oepate_btns_detail2.Visibility = Visibility.Collapsed;
                bd_oepate_btns_detail3.Visibility = Visibility.Collapsed;
                bd_oepate_btns_detail4.Visibility = Visibility.Collapsed;
                tb_soluname_textonly.Visibility = Visibility.Visible;
                tb_solu_fitcommon_des.Visibility = Visibility.Visible;
                bd_goto_advance.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Same as set_to_simple_common except that the four detail button borders and
        /// sp_uploadmethod are shown.
        /// </summary>
        private void set_to_detail_common()
        {
            try
            {
                bd_solu.Visibility = Visibility.Collapsed;
                btnDelSolu.Visibility = Visibility.Collapsed;
                btnCopySolu.Visibility = Visibility.Visible;
                btn_auto_name.Visibility = Visibility.Collapsed;
                itemctl.Visibility = Visibility.Collapsed;
                bd_solu_fit_type_add.Visibility = Visibility.Collapsed;
                bd_oepate_btns_detail1.Visibility = Visibility.Visible;
                bd_oepate_btns_detail2.Visibility = Visibility.Visible;
                bd_oepate_btns_detail3.Visibility = Visibility.Visible;
                bd_oepate_btns_detail4.Visibility = Visibility.Visible;
                tb_soluname_textonly.Visibility = Visibility.Visible;
                tb_solu_fitcommon_des.Visibility = Visibility.Visible;
                bd_goto_advance.Visibility = Visibility.Visible;
                sp_uploadmethod.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// The normal layout shows the editable name border, the delete, copy and auto-name
        /// buttons, the type list and the add-type border, and hides the two read-only text
        /// elements. The detail borders are collapsed, and sp_uploadmethod keeps whatever
        /// visibility it last had.
        /// </summary>
        private void set_to_simple_normal()
        {
            try
            {
                bd_solu.Visibility = Visibility.Visible;
                btnDelSolu.Visibility = Visibility.Visible;
                btnCopySolu.Visibility = Visibility.Visible;
                btn_auto_name.Visibility = Visibility.Visible;
                itemctl.Visibility = Visibility.Visible;
                bd_solu_fit_type_add.Visibility = Visibility.Visible;
                bd_oepate_btns_detail1.Visibility = Visibility.Collapsed;
                bd_oepate_btns_detail2.Visibility = Visibility.Collapsed;
                bd_oepate_btns_detail3.Visibility = Visibility.Collapsed;
                bd_oepate_btns_detail4.Visibility = Visibility.Collapsed;
                tb_soluname_textonly.Visibility = Visibility.Collapsed;
                tb_solu_fitcommon_des.Visibility = Visibility.Collapsed;
                bd_goto_advance.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Normal layout with the four detail button borders and sp_uploadmethod visible;
        /// MenuItem_Click reaches it after the simple layout has been applied.
        /// </summary>
        private void set_to_detail_normal()
        {
            try
            {
                bd_solu.Visibility = Visibility.Visible;
                btnDelSolu.Visibility = Visibility.Visible;
                btnCopySolu.Visibility = Visibility.Visible;
                btn_auto_name.Visibility = Visibility.Visible;
                itemctl.Visibility = Visibility.Visible;
                bd_solu_fit_type_add.Visibility = Visibility.Visible;
                bd_oepate_btns_detail1.Visibility = Visibility.Visible;
                bd_oepate_btns_detail2.Visibility = Visibility.Visible;
                bd_oepate_btns_detail3.Visibility = Visibility.Visible;
                bd_oepate_btns_detail4.Visibility = Visibility.Visible;
                tb_soluname_textonly.Visibility = Visibility.Collapsed;
                tb_solu_fitcommon_des.Visibility = Visibility.Collapsed;
                bd_goto_advance.Visibility = Visibility.Visible;
                sp_uploadmethod.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// One-shot flag: cleared on the first Loaded, so later Loaded events of the same instance
        /// skip the focus animation.
        /// </summary>
        bool enable_focus_animation = false;
        /// <summary>
        /// WPF can raise Loaded more than once, for example when the control is re-added to a tree.
        /// Each time, load() refills the controls from curr_printparaminfo, overwriting edits that
        /// were not saved.
        /// </summary>
        private void Page_Set_Print_Item2_Loaded(object sender, RoutedEventArgs e)
        {
            if (enable_focus_animation)
            {
                enable_focus_animation = false;
                StaticTool.do_ui(this, () =>
                {
                    // Opacity starts at 0 so the rectangle stays hidden until the animation
                    // started 300 ms later takes it over.
                    this.rect_focus.Opacity = 0;
                    this._focusStoryboard = AnimationHelper.StartFocusAnimation(_focusStoryboard, this.rect_focus);
                }, 300);
            }
            this.load();
        }
        /// <summary>
        /// Builds the PhoTypeInfo rows for itemctl. For a common configuration it first overwrites
        /// adapt_to_photypes with every pho_type except None and BXT. Otherwise it shows the stored
        /// list, created empty when null, skipping None and BXT in the display without removing
        /// them. Cat2Count is the length of the type's detail array, or 0 when there is none.
        /// </summary>
        private void set_valid_photype()
        {
            try
            {
                var lst_data = new List<PhoTypeInfo>();
                if (cfginfo.isCommon)
                {
                    // This replaces the list on the shared cfginfo object, which is
                    // curr_printparaminfo, so the change is carried into every later
                    // get_data_fromui copy.
                    cfginfo.adapt_to_photypes = new List<pho_type>();
                    foreach (var item in (pho_type[])Enum.GetValues(typeof(pho_type)))
                    {
                        if (item == pho_type.None) continue;
                        // 明确不添加 3
                        if (item == pho_type.BXT) continue;
                        cfginfo.adapt_to_photypes.Add(item);

                        var curr_cat3_count = 0;
                        if (cfginfo.adapt_to_photypes_detail != null && cfginfo.adapt_to_photypes_detail.ContainsKey(item) && cfginfo.adapt_to_photypes_detail[item] != null)
                            curr_cat3_count = cfginfo.adapt_to_photypes_detail[item].Length;

                        // Inside this branch isCommon is true, so DelVisible resolves to
                        // Collapsed; in the else branch below the same expression resolves to
                        // Visible.
                        lst_data.Add(new PhoTypeInfo() { Cat2Count = curr_cat3_count.ToString(), PhoType = item, PhoTypeName = PepeLang.trans((StaticTool.GetEnumDescription(item))), DelVisible = cfginfo.isCommon ? Visibility.Collapsed : Visibility.Visible });
                    }
                }
                else
                {
                    if (cfginfo.adapt_to_photypes == null) cfginfo.adapt_to_photypes = new List<pho_type>();
                    foreach (var item in cfginfo.adapt_to_photypes)
                    {
                        if (item == pho_type.None) continue;
                        // 明确不添加 3
                        if (item == pho_type.BXT) continue;
                        var curr_cat3_count = 0;
                        if (cfginfo.adapt_to_photypes_detail != null && cfginfo.adapt_to_photypes_detail.ContainsKey(item) && cfginfo.adapt_to_photypes_detail[item] != null)
                            curr_cat3_count = cfginfo.adapt_to_photypes_detail[item].Length;

                        lst_data.Add(new PhoTypeInfo() { Cat2Count = curr_cat3_count.ToString(), PhoType = item, PhoTypeName = PepeLang.trans((StaticTool.GetEnumDescription(item))), DelVisible = cfginfo.isCommon ? Visibility.Collapsed : Visibility.Visible });
                    }
                }
                // A new list is assigned each time; update_photype_source reads it back as
                // List<PhoTypeInfo> to work out which types can still be added.
                itemctl.ItemsSource = lst_data;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// The entry passed to the constructor; load and the loaders assign it to cfginfo, so both
        /// names refer to one object that edits change in place.
        /// </summary>
        PrintParamInfo curr_printparaminfo = null;
        /// <summary>
        /// The same list instance the owner passed in; init_printertitle_lst and set_printpool_mode
        /// read it, and Rb_Checked changes its entries.
        /// </summary>
        List<PrintParamInfo> curr_printparaminfo_groups = null;
        /// <summary>
        /// Loads the configuration into every panel in a fixed order and then picks the visible
        /// one. update_photype_source is queued for 100 ms, so it runs after load_normal has filled
        /// itemctl through set_valid_photype. Each loader writes the shared checkboxes and name box
        /// from the same object, and load_uv runs last. It returns false when there is no
        /// configuration or when loading throws.
        /// </summary>
        private bool load()
        {
            try
            {
                if (CfgHelper.CanUseBadge)
                    rb_printtype_uv.Visibility = Visibility.Visible;
                else
                    rb_printtype_uv.Visibility = Visibility.Collapsed;
                cfginfo = curr_printparaminfo;
                if (cfginfo == null) return false;
                update_photype_source();
                load_normal();
                load_api();
                load_dnp();
                load_uv();
                // Printer type 2 (DNP) is not set here; load_normal, load_api and load_dnp have
                // already checked its radio.
                if (cfginfo.printer_type == 0) rb_printtype_normal.IsChecked = true;
                if (cfginfo.printer_type == 1) rb_printtype_api.IsChecked = true;
                if (cfginfo.printer_type == 3) rb_printtype_uv.IsChecked = true;
                // Runs after 100 ms, when the type radios set above are final, and for UV type it
                // creates the matching UV control if load_uv_ui has not done so.
                set_set_visible(null, 100);
                RefreshColorCount();
                set_to_mode_simple();
                // Queued at 50 ms, before set_set_visible at 100 ms, so for a UV configuration
                // load_uv_ui shows and reloads, or creates, the control that matches
                // cb_uv_printer_type.
                if (cfginfo.printer_type == 3) StaticTool.begin_do_ui(this, () => load_uv_ui(), 50);
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }
        /// <summary>
        /// Preset paper sizes from init_printer_size; check_size searches it and cb_size_lst is
        /// bound to it.
        /// </summary>
        List<PhoSizeType> lst_size = new List<PhoSizeType>();
        /// <summary>
        /// One entry per PUnitType value, rebuilt by load_normal. The unit combos,
        /// cb_size_lst_SelectionChanged and check_size look up entries in it by type.
        /// </summary>
        List<PhoSizeUnitType> lst_unit_type = new List<PhoSizeUnitType>();
        PrintParamInfo cfginfo = null;
        /// <summary>
        /// Cleared while update_photype_source rebuilds the add-type combo, so
        /// tb_add_new_photype_SelectionChanged ignores the selection changes caused by the rebuild.
        /// </summary>
        bool selectionChangeGo = true;
        /// <summary>
        /// Fills the normal-printer panel: printer names, preset size, units and lengths of paper
        /// size and margins, copies, inner content offsets, foreground image, grid line types,
        /// flags, orientation, stretch mode and the 3×3 alignment grid. It then sets the read-only
        /// state for common configurations.
        /// </summary>
        private bool load_normal()
        {
            try
            {
                cfginfo = curr_printparaminfo;
                if (cfginfo == null) return false;
                set_valid_photype();
                var lst_printer = PrintHelper.GetPrinters();
                cb_lst_printer.Items.Clear();
                foreach (var item in lst_printer) cb_lst_printer.Items.Add(item);
                // The combo text is set directly from the stored name, so a printer that is no
                // longer installed still appears as the saved value.
                cb_lst_printer.Text = cfginfo.printer_name;
                cb_size_lst.ItemsSource = lst_size;
                cb_size_lst.DisplayMemberPath = "desc";
                // A paper_size_type that matches no preset id leaves the combo with no selection;
                // get_data_fromui_normal then writes 0.
                cb_size_lst.SelectedItem = lst_size.FirstOrDefault(a => a.id == cfginfo.paper_size_type);
                // Built here because the unit combos below are bound to it; it has to exist before
                // their SelectedItem lookups run.
                lst_unit_type = ((PUnitType[])Enum.GetValues(typeof(PUnitType))).Select(a => new PhoSizeUnitType() { desc = PepeLang.trans(StaticTool.GetEnumDescription(a)), type = a }).ToList();
                if (cfginfo.printer_type == 0)
                    rb_printtype_normal.IsChecked = true;
                else if (cfginfo.printer_type == 1)
                    rb_printtype_api.IsChecked = true;
                else if (cfginfo.printer_type == 2)
                    rb_printtype_dnp.IsChecked = true;
                else if (cfginfo.printer_type == 3)
                    rb_printtype_uv.IsChecked = true;
                tb_solu_name.Text = PepeLang.trans(cfginfo.solu_name);
                cb_paper_wd_len_unit.ItemsSource = lst_unit_type;
                cb_paper_ht_len_unit.ItemsSource = lst_unit_type;
                tb_margin_unit_top.ItemsSource = lst_unit_type;
                tb_margin_unit_bottom.ItemsSource = lst_unit_type;
                tb_margin_unit_left.ItemsSource = lst_unit_type;
                tb_margin_unit_right.ItemsSource = lst_unit_type;
                cb_paper_wd_len_unit.DisplayMemberPath = "desc";
                cb_paper_ht_len_unit.DisplayMemberPath = "desc";
                tb_margin_unit_top.DisplayMemberPath = "desc";
                tb_margin_unit_bottom.DisplayMemberPath = "desc";
                tb_margin_unit_left.DisplayMemberPath = "desc";
                tb_margin_unit_right.DisplayMemberPath = "desc";
                cb_paper_wd_len_unit.SelectedItem = lst_unit_type.FirstOrDefault(a => a.type == cfginfo.paper_size_hor.len_unit);
                cb_paper_ht_len_unit.SelectedItem = lst_unit_type.FirstOrDefault(a => a.type == cfginfo.paper_size_ver.len_unit);
                tb_margin_unit_top.SelectedItem = lst_unit_type.FirstOrDefault(a => a.type == cfginfo.paper_margin_top.len_unit);
                tb_margin_unit_bottom.SelectedItem = lst_unit_type.FirstOrDefault(a => a.type == cfginfo.paper_margin_bottom.len_unit);
                tb_margin_unit_left.SelectedItem = lst_unit_type.FirstOrDefault(a => a.type == cfginfo.paper_margin_left.len_unit);
                tb_margin_unit_right.SelectedItem = lst_unit_type.FirstOrDefault(a => a.type == cfginfo.paper_margin_right.len_unit);
                cb_paper_wd_len.Text = StaticTool.ValStr(cfginfo.paper_size_hor.len);
                cb_paper_ht_len.Text = StaticTool.ValStr(cfginfo.paper_size_ver.len);
                tb_margin_top.Text = StaticTool.ValStr(cfginfo.paper_margin_top.len);
                tb_margin_bottom.Text = StaticTool.ValStr(cfginfo.paper_margin_bottom.len);
                tb_margin_left.Text = StaticTool.ValStr(cfginfo.paper_margin_left.len);
                tb_margin_right.Text = StaticTool.ValStr(cfginfo.paper_margin_right.len);
                tb_default_copy.Text = StaticTool.ValStr(cfginfo.print_default_count);
                tb_content_inner_left.Text = StaticTool.ValStr(cfginfo.print_content_inner_left);
                tb_content_inner_right.Text = StaticTool.ValStr(cfginfo.print_content_inner_right);
                tb_content_inner_top.Text = StaticTool.ValStr(cfginfo.print_content_inner_top);
                tb_content_inner_bottom.Text = StaticTool.ValStr(cfginfo.print_content_inner_bottom);
                tb_print_fore_img.Text = StaticTool.ValStr(cfginfo.print_fore_img);
                cb_gc_h_hv_linetype.SelectedIndex = cfginfo.gc_linetype_h_hv;
                cb_gc_v_linetype.SelectedIndex = cfginfo.gc_linetype_v;
                tb_max_copy.Text = StaticTool.ValStr(cfginfo.print_max_count);
                cb_enable_print.IsChecked = cfginfo.print_enable;
                cb_enable_print_animation.IsChecked = cfginfo.print_animation;
                cb_enable_print_whitebg.IsChecked = cfginfo.print_whitebg;
                cb_disable_dynamic_cut_dnp.IsChecked = cfginfo.disable_dnp_sdk_cmd;
                cb_enable_printNFC.IsChecked = cfginfo.print_NFC;
                // isLandscape is a nullable flag: true selects horizontal, false vertical, and
                // null the automatic choice.
                if (cfginfo.isLandscape == true)
                    rb_fx_hor.IsChecked = true;
                else if (cfginfo.isLandscape == false)
                    rb_fx_ver.IsChecked = true;
                else rb_fx_auto.IsChecked = true;
                // 0 selects fit, 1 fit-fill, and any other value the original-size radio, matching
                // what get_data_fromui_normal writes back.
                if (cfginfo.content_fit_to_paper_int == 0)
                    rb_strech_fit.IsChecked = true;
                else if (cfginfo.content_fit_to_paper_int == 1)
                    rb_strech_fit_fill.IsChecked = true;
                else
                    rb_strech_init.IsChecked = true;
                // For an int-based enum GetHashCode returns the underlying value, so horidx and
                // veridx are the column and row numbers.
                var horidx = cfginfo.content_align_hor.GetHashCode();
                var veridx = cfginfo.content_align_ver.GetHashCode();
                var rwc = 3;
                // The nine alignment radios are treated as a row-major 3×3 grid. Row 1 and column
                // 2 give 1*3+2 = 5, the sixth radio; a row or column outside 0..2 gives an index
                // that throws below.
                var idx = veridx * rwc + horidx;
                // Cast<RadioButton> requires every child of the container to be a RadioButton; any
                // other child type throws and load_normal returns false.
                var lst_rb = wp_align_rb_container.Children.Cast<RadioButton>().ToList();
                foreach (var item in lst_rb)
                    item.IsChecked = false;
                lst_rb[idx].IsChecked = true;

                // Common configurations get a grey read-only name box and lose the add-type,
                // delete and auto-name controls; load_api and load_dnp apply the same rule.
                if (cfginfo.isCommon)
                {
                    this.tb_add_new_photype.Visibility = Visibility.Collapsed;
                    this.btnDelSolu.Visibility = Visibility.Collapsed;
                    this.btn_auto_name.Visibility = Visibility.Collapsed;
                    this.bd_solu.Background = new SolidColorBrush(Color.FromRgb(241, 241, 241));
                    this.tb_solu_name.IsReadOnly = true;
                }
                else
                {
                    this.tb_add_new_photype.Visibility = Visibility.Visible;
                    this.btnDelSolu.Visibility = Visibility.Visible;
                    this.btn_auto_name.Visibility = Visibility.Visible;
                    this.bd_solu.Background = Brushes.White;
                    this.tb_solu_name.IsReadOnly = false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }
        /// <summary>
        /// Sets the UV printer-type combo from uv_type (0 gives index 0, any other value index 1)
        /// and shows whichever UV controls already exist to match. The guard flag keeps
        /// cb_uv_printer_type_SelectionChanged from asking for confirmation. The previous-index
        /// fields are then updated, and the upload combo gets index 0 for uv_upload_type 0 and 1
        /// otherwise.
        /// </summary>
        private bool load_uv()
        {
            try
            {
                cfginfo = curr_printparaminfo;
                if (cfginfo == null) return false;
                _uv_printer_type_changing = true;
                if (cfginfo.uv_type == 0)
                {
                    cb_uv_printer_type.SelectedIndex = 0;
                    if (uc_simple_manual != null) uc_simple_manual.Visibility = Visibility.Visible;
                    if (uc_simple_auto != null) uc_simple_auto.Visibility = Visibility.Collapsed;
                }
                else
                {
                    cb_uv_printer_type.SelectedIndex = 1;
                    if (uc_simple_manual != null) uc_simple_manual.Visibility = Visibility.Collapsed;
                    if (uc_simple_auto != null) uc_simple_auto.Visibility = Visibility.Visible;
                }
                _prev_uv_printer_type_index = cb_uv_printer_type.SelectedIndex;
                _prev_uv_upload_type_index = cb_uv_upload_type.SelectedIndex;
                _uv_printer_type_changing = false;
                cb_uv_upload_type.SelectedIndex = (cfginfo.uv_upload_type == 0) ? 0 : 1;
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }
        /// <summary>
        /// Fills the API panel: the service address box takes printer_name only when it is not
        /// blank, plus the token and default and maximum copies. It repeats the shared flags, type
        /// radios and common-configuration rule of load_normal.
        /// </summary>
        private bool load_api()
        {
            try
            {
                cfginfo = curr_printparaminfo;
                if (cfginfo == null) return false;
                set_valid_photype();
                if (!string.IsNullOrWhiteSpace(cfginfo.printer_name))
                {
                    cb_cuter_addr.Text = cfginfo.printer_name;
                }
                var lst_other_unit_type = lst_size.Take(0).ToList();
                if (cfginfo.printer_type == 0)
                    rb_printtype_normal.IsChecked = true;
                else if (cfginfo.printer_type == 1)
                    rb_printtype_api.IsChecked = true;
                else if (cfginfo.printer_type == 2)
                    rb_printtype_dnp.IsChecked = true;
                else if (cfginfo.printer_type == 3)
                    rb_printtype_uv.IsChecked = true;
                tb_solu_name.Text = PepeLang.trans(cfginfo.solu_name);
                tb_api_token.Text = StaticTool.ValStr(cfginfo.api_token);
                tb_default_copy_api.Text = StaticTool.ValStr(cfginfo.print_default_count);
                tb_max_copy_api.Text = StaticTool.ValStr(cfginfo.print_max_count);
                cb_enable_print.IsChecked = cfginfo.print_enable;
                cb_enable_print_animation.IsChecked = cfginfo.print_animation;
                cb_enable_print_whitebg.IsChecked = cfginfo.print_whitebg;
                cb_disable_dynamic_cut_dnp.IsChecked = cfginfo.disable_dnp_sdk_cmd;
                cb_enable_printNFC.IsChecked = cfginfo.print_NFC;
                if (cfginfo.isCommon)
                {
                    this.tb_add_new_photype.Visibility = Visibility.Collapsed;
                    this.btnDelSolu.Visibility = Visibility.Collapsed;
                    this.btn_auto_name.Visibility = Visibility.Collapsed;
                    this.bd_solu.Background = new SolidColorBrush(Color.FromRgb(241, 241, 241));
                    this.tb_solu_name.IsReadOnly = true;
                }
                else
                {
                    this.tb_add_new_photype.Visibility = Visibility.Visible;
                    this.btnDelSolu.Visibility = Visibility.Visible;
                    this.btn_auto_name.Visibility = Visibility.Visible;
                    this.bd_solu.Background = Brushes.White;
                    this.tb_solu_name.IsReadOnly = false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }
        /// <summary>
        /// Fills the DNP view, which reuses the normal panel, with the shared flags, type radios,
        /// name and common-configuration rule; it also writes printer_name into the API address box
        /// when it is not blank.
        /// </summary>
        private bool load_dnp()
        {
            try
            {
                cfginfo = curr_printparaminfo;
                if (cfginfo == null) return false;
                set_valid_photype();
                if (!string.IsNullOrWhiteSpace(cfginfo.printer_name))
                {
                    cb_cuter_addr.Text = cfginfo.printer_name;
                }
                var lst_other_unit_type = lst_size.Take(0).ToList();
                if (cfginfo.printer_type == 0)
                    rb_printtype_normal.IsChecked = true;
                else if (cfginfo.printer_type == 1)
                    rb_printtype_api.IsChecked = true;
                else if (cfginfo.printer_type == 2)
                    rb_printtype_dnp.IsChecked = true;
                else if (cfginfo.printer_type == 3)
                    rb_printtype_uv.IsChecked = true;
                tb_solu_name.Text = PepeLang.trans(cfginfo.solu_name);
                cb_enable_print.IsChecked = cfginfo.print_enable;
                cb_enable_print_animation.IsChecked = cfginfo.print_animation;
                cb_enable_print_whitebg.IsChecked = cfginfo.print_whitebg;
                cb_disable_dynamic_cut_dnp.IsChecked = cfginfo.disable_dnp_sdk_cmd;
                cb_enable_printNFC.IsChecked = cfginfo.print_NFC;
                if (cfginfo.isCommon)
                {
                    this.tb_add_new_photype.Visibility = Visibility.Collapsed;
                    this.btnDelSolu.Visibility = Visibility.Collapsed;
                    this.btn_auto_name.Visibility = Visibility.Collapsed;
                    this.bd_solu.Background = new SolidColorBrush(Color.FromRgb(241, 241, 241));
                    this.tb_solu_name.IsReadOnly = true;
                }
                else
                {
                    this.tb_add_new_photype.Visibility = Visibility.Visible;
                    this.btnDelSolu.Visibility = Visibility.Visible;
                    this.btn_auto_name.Visibility = Visibility.Visible;
                    this.bd_solu.Background = Brushes.White;
                    this.tb_solu_name.IsReadOnly = false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }
        /// <summary>
        /// Dispatches on the checked type radio, in the order normal, API, DNP, UV. It returns null
        /// when none is checked, which the test-print handlers check for.
        /// </summary>
        internal PrintParamInfo get_data_fromui()
        {

            if (rb_printtype_normal.IsChecked == true) return get_data_fromui_normal();
            if (rb_printtype_api.IsChecked == true) return get_data_fromui_api();
            if (rb_printtype_dnp.IsChecked == true) return get_data_fromui_dnp();
            if (rb_printtype_uv.IsChecked == true) return get_data_fromui_uv();
            return null;
        }
        /// <summary>
        /// Copies every normal-panel field into a deep copy of cfginfo, so nothing changes on the
        /// shared object until the owner saves. On an exception the partly filled copy is still
        /// returned. If a unit combo has no selection, for example, the cast at the paper width
        /// throws, and the copy keeps the new name, type and size id with the rest from cfginfo.
        /// </summary>
        private PrintParamInfo get_data_fromui_normal()
        {
            var r = StaticTool.DeepCopy(cfginfo);
            try
            {
                r.printer_name = StaticTool.ValStr(cb_lst_printer.Text);
                r.solu_name = tb_solu_name.Text;
                // The type is read again from the radios instead of assumed; -1 is stored when no
                // radio is checked.
                if (rb_printtype_normal.IsChecked == true)
                    r.printer_type = 0;
                else
                {
                    if (rb_printtype_api.IsChecked == true)
                        r.printer_type = 1;
                    else
                    {
                        if (rb_printtype_dnp.IsChecked == true)
                            r.printer_type = 2;
                        else
                        {
                            if (rb_printtype_uv.IsChecked == true)
                                r.printer_type = 3;
                            else
                                r.printer_type = -1;
                        }
                    }
                }
                r.paper_size_type = cb_size_lst.SelectedItem == null ? 0 : (cb_size_lst.SelectedItem as PhoSizeType).id;

                // Each length is parsed by StaticTool.ValFlt and paired with the unit chosen in
                // its own combo, so width, height and each margin can use different units.
                r.paper_size_hor = new SizeItem() { len = StaticTool.ValFlt(cb_paper_wd_len.Text), len_unit = (cb_paper_wd_len_unit.SelectedItem as PhoSizeUnitType).type };

                r.paper_size_ver = new SizeItem() { len = StaticTool.ValFlt(cb_paper_ht_len.Text), len_unit = (cb_paper_ht_len_unit.SelectedItem as PhoSizeUnitType).type };

                r.paper_margin_top = new SizeItem() { len = StaticTool.ValFlt(tb_margin_top.Text), len_unit = (tb_margin_unit_top.SelectedItem as PhoSizeUnitType).type };
                r.paper_margin_bottom = new SizeItem() { len = StaticTool.ValFlt(tb_margin_bottom.Text), len_unit = (tb_margin_unit_bottom.SelectedItem as PhoSizeUnitType).type };
                r.paper_margin_left = new SizeItem() { len = StaticTool.ValFlt(tb_margin_left.Text), len_unit = (tb_margin_unit_left.SelectedItem as PhoSizeUnitType).type };
                r.paper_margin_right = new SizeItem() { len = StaticTool.ValFlt(tb_margin_right.Text), len_unit = (tb_margin_unit_right.SelectedItem as PhoSizeUnitType).type };
                r.print_default_count = StaticTool.ValInt(tb_default_copy.Text);
                r.print_content_inner_left = StaticTool.ValInt(tb_content_inner_left.Text);
                r.print_content_inner_right = StaticTool.ValInt(tb_content_inner_right.Text);
                r.print_content_inner_top = StaticTool.ValInt(tb_content_inner_top.Text);
                r.print_content_inner_bottom = StaticTool.ValInt(tb_content_inner_bottom.Text);
                r.print_fore_img = tb_print_fore_img.Text;
                r.gc_linetype_h_hv = cb_gc_h_hv_linetype.SelectedIndex;
                r.gc_linetype_v = cb_gc_v_linetype.SelectedIndex;
                r.print_max_count = StaticTool.ValInt(tb_max_copy.Text);
                r.print_enable = cb_enable_print.IsChecked == true;
                r.print_animation = cb_enable_print_animation.IsChecked == true;
                r.print_whitebg = cb_enable_print_whitebg.IsChecked == true;
                r.disable_dnp_sdk_cmd = cb_disable_dynamic_cut_dnp.IsChecked == true;
                // Only DNP (type 2) keeps the checkbox value; every other type stores true.
                if (r.printer_type != 2)
                {
                    r.disable_dnp_sdk_cmd = true;
                }
                // NFC settings are taken only while the checkbox is visible, which set_set_visible
                // allows for the normal and UV types; the device name is always the printer name.
                if (cb_enable_printNFC.Visibility == Visibility.Visible)
                {
                    r.print_NFC = cb_enable_printNFC.IsChecked == true;
                    r.NFC_Device = r.printer_name;
                }
                if (rb_fx_hor.IsChecked == true)
                    r.isLandscape = true;
                else if (rb_fx_ver.IsChecked == true)
                    r.isLandscape = false;
                else r.isLandscape = null;

                // 0 自动缩放 不变形居中
                // 1 自动拉伸  变形充满
                // 2 原始尺寸  不变形靠左上
                if (rb_strech_fit.IsChecked == true)
                    r.content_fit_to_paper_int = 0;
                else if (rb_strech_fit_fill.IsChecked == true)
                    r.content_fit_to_paper_int = 1;
                else
                    r.content_fit_to_paper_int = 2;
                // Converts the checked radio back to column and row, the inverse of load_normal.
                // Index 5 gives ceil(6/3)-1 = 1 for the row and 5 % 3 = 2 for the column. First
                // throws when no alignment radio is checked, and the catch then returns the
                // partial copy.
                var lst_rb = wp_align_rb_container.Children.Cast<RadioButton>().ToList();
                var idx = lst_rb.IndexOf(lst_rb.First(a => a.IsChecked == true));
                var idxdiv3 = Math.Ceiling(((double)(idx + 1)) / 3) - 1;
                var mod3 = idx % 3;
                /*
                 *     1 2 3
                 *     4 5 6
                 *     7 8 9
                 */
                r.content_align_hor = (PAlignHor)(mod3);
                r.content_align_ver = (PAlignVer)(idxdiv3);
                // The UV combo choices are copied even for a normal printer, so switching to UV
                // later starts from the UV settings last shown.
                r.uv_type = cb_uv_printer_type.SelectedIndex == 0 ? 0 : 1;
                r.uv_upload_type = cb_uv_upload_type.SelectedIndex == 0 ? 0 : 1;
                return r;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return r;
            }
        }
        /// <summary>
        /// Reads the API panel into a deep copy of cfginfo: the address box becomes printer_name,
        /// plus token and default and maximum copies. Paper, margin and alignment values are
        /// carried over unchanged from cfginfo.
        /// </summary>
        private PrintParamInfo get_data_fromui_api()
        {
            var r = StaticTool.DeepCopy(cfginfo);
            try
            {

                r.printer_name = StaticTool.ValStr(cb_cuter_addr.Text);
                r.solu_name = tb_solu_name.Text;
                if (rb_printtype_normal.IsChecked == true)
                    r.printer_type = 0;
                else
                {
                    if (rb_printtype_api.IsChecked == true)
                        r.printer_type = 1;
                    else
                    {
                        if (rb_printtype_dnp.IsChecked == true)
                            r.printer_type = 2;
                        else
                        {
                            if (rb_printtype_uv.IsChecked == true)
                                r.printer_type = 3;
                            else
                                r.printer_type = -1;
                        }
                    }
                }
                r.api_token = tb_api_token.Text;

                r.print_default_count = StaticTool.ValInt(tb_default_copy_api.Text);
                r.print_max_count = StaticTool.ValInt(tb_max_copy_api.Text);
                r.print_enable = cb_enable_print.IsChecked == true;
                r.print_animation = cb_enable_print_animation.IsChecked == true;
                r.print_whitebg = cb_enable_print_whitebg.IsChecked == true;
                r.disable_dnp_sdk_cmd = cb_disable_dynamic_cut_dnp.IsChecked == true;
                if (r.printer_type != 2)
                {
                    r.disable_dnp_sdk_cmd = true;
                }
                if (cb_enable_printNFC.Visibility == Visibility.Visible)
                {
                    r.print_NFC = cb_enable_printNFC.IsChecked == true;
                    r.NFC_Device = r.printer_name;
                }
                return r;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return r;
            }
        }
        /// <summary>
        /// Reads the UV choices into a deep copy. printer_type is fixed at 3, printer_name is kept
        /// from cfginfo, and disable_dnp_sdk_cmd becomes true because 3 is not the DNP type.
        /// </summary>
        private PrintParamInfo get_data_fromui_uv()
        {
            var r = StaticTool.DeepCopy(cfginfo);
            try
            {
                r.solu_name = tb_solu_name.Text;
                r.uv_type = cb_uv_printer_type.SelectedIndex == 0 ? 0 : 1;
                r.uv_upload_type = cb_uv_upload_type.SelectedIndex == 0 ? 0 : 1;
                r.printer_type = 3;
                r.print_enable = cb_enable_print.IsChecked == true;
                r.print_animation = cb_enable_print_animation.IsChecked == true;
                r.print_whitebg = cb_enable_print_whitebg.IsChecked == true;
                if (r.printer_type != 2)
                {
                    r.disable_dnp_sdk_cmd = true;
                }
                if (cb_enable_printNFC.Visibility == Visibility.Visible)
                {
                    r.print_NFC = cb_enable_printNFC.IsChecked == true;
                    r.NFC_Device = r.printer_name;
                }
                return r;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return r;
            }
        }
        /// <summary>
        /// Reads only the shared flags and type for DNP. printer_name and the paper settings are
        /// kept from cfginfo, so the DNP view does not change them.
        /// </summary>
        private PrintParamInfo get_data_fromui_dnp()
        {
            var r = StaticTool.DeepCopy(cfginfo);
            try
            {

                r.solu_name = tb_solu_name.Text;
                if (rb_printtype_normal.IsChecked == true)
                    r.printer_type = 0;
                else
                {
                    if (rb_printtype_api.IsChecked == true)
                        r.printer_type = 1;
                    else
                    {
                        if (rb_printtype_dnp.IsChecked == true)
                            r.printer_type = 2;
                        else
                        {
                            if (rb_printtype_uv.IsChecked == true)
                                r.printer_type = 3;
                            else
                                r.printer_type = -1;
                        }
                    }
                }

                r.print_enable = cb_enable_print.IsChecked == true;
                r.print_animation = cb_enable_print_animation.IsChecked == true;
                r.print_whitebg = cb_enable_print_whitebg.IsChecked == true;
                r.disable_dnp_sdk_cmd = cb_disable_dynamic_cut_dnp.IsChecked == true;
                if (r.printer_type != 2)
                {
                    r.disable_dnp_sdk_cmd = true;
                }
                if (cb_enable_printNFC.Visibility == Visibility.Visible)
                {
                    r.print_NFC = cb_enable_printNFC.IsChecked == true;
                    r.NFC_Device = r.printer_name;
                }
                return r;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return r;
            }
        }
        /// <summary>
        /// Saves the whole UI through action_saveall. On success it refreshes with the saved id,
        /// publishes SysDataChanged_Prt for the printer group settings, closes through action_close
        /// and shows a self-closing success message; otherwise it shows the failure message.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var r = get_data_fromui();
                if (action_saveall(r, false))
                {
                    action_refresh?.Invoke(r.id);
                    MsgManager.PublishMsgAsyn(PubMsgType.SysDataChanged_Prt, GlobalInfo.pho_group_set_prt);
                    action_close?.Invoke();
                    MessageBoxExt.ShowAutoClose(PepeLang.trans("保存成功！"));
                }
                else MessageBoxExt.Show(PepeLang.trans("保存失败！"));
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Called after a successful save or copy, and by Button_Click_1, to let the owner close
        /// this page.
        /// </summary>
        public Action action_close { get; set; }
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            action_close?.Invoke();
        }
        /// <summary>
        /// Opens a WinForms color dialog seeded from the DataContext's cr_back. On OK it paints the
        /// clicked rectangle and stores the color as the string produced by StaticTool.ToJoinStr.
        /// </summary>
        private void rt_cr_back_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var m = this.DataContext as PhoGroupInfo;
            System.Windows.Forms.ColorDialog openFileDialog = new System.Windows.Forms.ColorDialog();
            openFileDialog.Color = StaticTool.ToColorGdi(m.cr_back);
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                (sender as Rectangle).Fill = StaticTool.ToBrush(StaticTool.ToJoinStr(openFileDialog.Color));
                m.cr_back = StaticTool.ToJoinStr(openFileDialog.Color);
            }
        }
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same flow as the background picker, for the cr_fore color of the DataContext.
            var m = this.DataContext as PhoGroupInfo;
            System.Windows.Forms.ColorDialog openFileDialog = new System.Windows.Forms.ColorDialog();
            openFileDialog.Color = StaticTool.ToColorGdi(m.cr_fore);
            if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                (sender as Rectangle).Fill = StaticTool.ToBrush(StaticTool.ToJoinStr(openFileDialog.Color));
                m.cr_fore = StaticTool.ToJoinStr(openFileDialog.Color);
            }
        }
        /// <summary>
        /// When a preset is picked, copies its width, height and units into the size boxes. The
        /// text and unit handlers are detached during the copy, so check_size does not run and
        /// reselect a preset from half-updated values. Picking the custom entry writes 4 and 6
        /// inches.
        /// </summary>
        private void cb_size_lst_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                var sizet = cb_size_lst.SelectedItem as PhoSizeType;
                if (sizet == null) return;
                this.cb_paper_wd_len.TextChanged -= cb_paper_wd_len_TextChanged;
                // Both size text boxes share cb_paper_wd_len_TextChanged, and both unit combos
                // share cb_paper_wd_len_unit_SelectionChanged, so one handler is removed and
                // re-added for each pair.
                this.cb_paper_ht_len.TextChanged -= cb_paper_wd_len_TextChanged;
                this.cb_paper_wd_len_unit.SelectionChanged -= cb_paper_wd_len_unit_SelectionChanged;
                this.cb_paper_ht_len_unit.SelectionChanged -= cb_paper_wd_len_unit_SelectionChanged;
                cb_paper_wd_len.Text = StaticTool.ValStr(sizet.wd.len);
                cb_paper_ht_len.Text = StaticTool.ValStr(sizet.ht.len);
                cb_paper_wd_len_unit.SelectedItem = lst_unit_type.FirstOrDefault(a => a.type == sizet.wd.len_unit);
                cb_paper_ht_len_unit.SelectedItem = lst_unit_type.FirstOrDefault(a => a.type == sizet.ht.len_unit);
                this.cb_paper_wd_len.TextChanged += cb_paper_wd_len_TextChanged;
                this.cb_paper_ht_len.TextChanged += cb_paper_wd_len_TextChanged;
                this.cb_paper_wd_len_unit.SelectionChanged += cb_paper_wd_len_unit_SelectionChanged;
                this.cb_paper_ht_len_unit.SelectionChanged += cb_paper_wd_len_unit_SelectionChanged;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        private void cb_paper_wd_len_TextChanged(object sender, TextChangedEventArgs e)
        {
            check_size();
        }
        /// <summary>
        /// After 100 ms, converts the entered width and height to inches with SizeHelper.val_inch
        /// and selects the first preset whose width and height both match exactly; if none matches,
        /// it selects the custom entry. Entering 4 by 6 inches selects id 1, never the custom id 5,
        /// since FirstOrDefault returns the earliest match. 6 by 4 matches nothing and falls to
        /// custom.
        /// </summary>
        private void check_size()
        {
            StaticTool.begin_do_ui(this, () =>
            {
                try
                {
                    var wdlen = StaticTool.ValFlt(this.cb_paper_wd_len.Text);
                    var wdlen_type = (this.cb_paper_wd_len_unit.SelectedItem as PhoSizeUnitType).type;
                    var w_item = new SizeItem() { len = wdlen, len_unit = wdlen_type };
                    var htlen = StaticTool.ValFlt(this.cb_paper_ht_len.Text);
                    var htlen_type = (this.cb_paper_ht_len_unit.SelectedItem as PhoSizeUnitType).type;
                    var h_item = new SizeItem() { len = htlen, len_unit = htlen_type };

                    var slted = lst_size.FirstOrDefault(a => SizeHelper.val_inch(a.wd) == SizeHelper.val_inch(w_item) && SizeHelper.val_inch(a.ht) == SizeHelper.val_inch(h_item));
                    // The custom entry is found by its description containing "custom" or the
                    // translated custom label, because its sizes could match an ordinary preset.
                    if (slted == null) slted = lst_size.FirstOrDefault(a => a.desc.Contains("custom") || a.desc.Contains(PepeLang.trans("自定义")));
                    // The size handler is detached while the selection is set, so selecting a
                    // preset here does not write its lengths back over what the user typed.
                    this.cb_size_lst.SelectionChanged -= cb_size_lst_SelectionChanged;
                    this.cb_size_lst.SelectedItem = slted;
                    this.cb_size_lst.SelectionChanged += cb_size_lst_SelectionChanged;
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }, 100);
        }
        private void cb_paper_wd_len_unit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            check_size();
        }
        public void LoadItems()
        {
        }
        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        /// <summary>
        /// After 100 ms, rebuilds the add-type combo: a placeholder item first, then every pho_type
        /// not already in itemctl, skipping None and BXT, with the placeholder selected. It relies
        /// on set_valid_photype having set itemctl.ItemsSource; otherwise dv is null and the
        /// exception is logged.
        /// </summary>
        private void update_photype_source()
        {
            StaticTool.begin_do_ui(this, () =>
            {
                try
                {
                    var dv = this.itemctl.ItemsSource as List<PhoTypeInfo>;
                    var lst = ((pho_type[])Enum.GetValues(typeof(pho_type))).Except(dv.Select(a => a.PhoType)).ToList();
                    if (lst.Count == 0)
                    {
                        // When every type is already listed, only the placeholder is offered;
                        // selectionChangeGo is lowered so the rebuild does not count as a user
                        // choice.
                        selectionChangeGo = false;
                        this.tb_add_new_photype.Items.Clear();
                        this.tb_add_new_photype.Items.Add(PepeLang.trans("+ 新增"));
                        this.tb_add_new_photype.SelectedIndex = 0;
                        selectionChangeGo = true;
                        return;
                    }
                    selectionChangeGo = false;
                    this.tb_add_new_photype.Items.Clear();
                    this.tb_add_new_photype.Items.Add(PepeLang.trans("+ 新增"));
                    foreach (var item in lst)
                    {
                        if (item == pho_type.None) continue;
                        // 明确不添加 3
                        if (item == pho_type.BXT) continue;
                        this.tb_add_new_photype.Items.Add(PepeLang.trans(StaticTool.GetEnumDescription(item)));
                    }
                    this.tb_add_new_photype.SelectedIndex = 0;
                    selectionChangeGo = true;
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }, 100);
        }
        /// <summary>
        /// Maps the chosen display text back to a pho_type by comparing it with the translated
        /// description of every enum value. The placeholder matches none and returns. A match is
        /// appended to cfginfo.adapt_to_photypes and the list is redrawn; the combo items are
        /// rebuilt later by DropDownClosed.
        /// </summary>
        private void tb_add_new_photype_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!selectionChangeGo) return;

            StaticTool.begin_do_ui(this, () =>
            {
                try
                {
                    if (tb_add_new_photype.SelectedItem != null)
                    {
                        var sltstr = StaticTool.ValStr(tb_add_new_photype.SelectedItem);
                        var lst = ((pho_type[])Enum.GetValues(typeof(pho_type))).Select(a => new PhoTypeItem<pho_type, String>(a, PepeLang.trans(StaticTool.GetEnumDescription(a)))).ToList();
                        // Because the combo offers only types not yet listed, a type cannot be
                        // appended twice through this path.
                        if (lst.Count == 0 || !lst.Any(a => a.value == sltstr))
                        {
                            return;
                        }
                        var slt_new_type = lst.First(a => a.value == sltstr).key;
                        if (cfginfo.adapt_to_photypes == null) cfginfo.adapt_to_photypes = new List<pho_type>();
                        cfginfo.adapt_to_photypes.Add(slt_new_type);
                        set_valid_photype();
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }, 0);
        }
        /// <summary>
        /// Deletes the whole configuration, and only for entries with a blank group_id; child
        /// printers return at once. It asks for confirmation first.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(cfginfo.group_id)) return;
            if (MessageBoxExt.Show(PepeLang.trans("数据删除后将不可恢复，是否继续？"), PepeLang.trans("删除确认"), MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;
            if (!(action_del?.Invoke(cfginfo) == true))
            {
                MessageBoxExt.Show(PepeLang.trans("删除失败！"));
            }
            else
            {
                action_refresh(""); //便于回去自动选择
            }
        }
        /// <summary>
        /// Rebuilding on close removes the type just added from the choices and shows the
        /// placeholder again.
        /// </summary>
        private void tb_add_new_photype_DropDownClosed(object sender, EventArgs e)
        {
            update_photype_source();
        }

        /// <summary>
        /// Removes the type named by the clicked grid's Tag from adapt_to_photypes, together with
        /// its detail categories, then redraws the list and, after 100 ms, the add-type choices.
        /// e.Handled keeps the click from reaching parent elements. An unknown Tag makes Enum.Parse
        /// throw, which is logged.
        /// </summary>
        private async void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                e.Handled = true;
                var key = StaticTool.ValStr((sender as Grid).Tag);
                var slt_new_type = (pho_type)Enum.Parse(typeof(pho_type), key);
                if (cfginfo.adapt_to_photypes == null) cfginfo.adapt_to_photypes = new List<pho_type>();
                cfginfo.adapt_to_photypes.Remove(slt_new_type);
                // 同步删除小分类；
                if (cfginfo.adapt_to_photypes_detail != null && cfginfo.adapt_to_photypes_detail.ContainsKey(slt_new_type))
                    cfginfo.adapt_to_photypes_detail.Remove(slt_new_type);
                set_valid_photype();
                StaticTool.do_ui(this, () =>
                {
                    update_photype_source();
                }, 100);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Builds a solution name from the translated descriptions of the chosen types joined by
        /// "/": two types A and B give "A/B". Only the text box changes; the name is saved with the
        /// next get_data_fromui.
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            try
            {
                if (cfginfo.adapt_to_photypes == null) cfginfo.adapt_to_photypes = new List<pho_type>();
                if (cfginfo.adapt_to_photypes.Count == 0)
                {
                    MessageBoxExt.Show(PepeLang.trans("请先设置 “适用拍照类型” ！"));
                    return;
                }
                tb_solu_name.Text = string.Join("/", cfginfo.adapt_to_photypes.Select(a => PepeLang.trans(StaticTool.GetEnumDescription(a))));
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Copies a root configuration (blank group_id) together with its child printers read from
        /// the local settings file. Each copy gets a fresh GUID, the children's group_id points at
        /// the new root, and the root name gets a translated copy suffix. After action_copy
        /// succeeds for all entries, each UV JSON file that exists is copied to the new id, and the
        /// page refreshes to the new root.
        /// </summary>
        private void btnCopySolu_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!string.IsNullOrWhiteSpace(cfginfo.group_id)) return;
                var group_printer_list = new List<PrintParamInfo>();
                var newid = StaticTool.DeepCopy(cfginfo);
                if (newid.isCommon)
                {
                    // A common source is turned into a normal copy that lists every pho_type
                    // value, None and BXT included, since this loop skips nothing.
                    newid.adapt_to_photypes = new List<pho_type>();
                    foreach (var item in (pho_type[])Enum.GetValues(typeof(pho_type)))
                        newid.adapt_to_photypes.Add(item);
                }
                newid.isCommon = false;
                group_printer_list.Add(newid);

                // Maps each old id to its new GUID. A root r with children c1 and c2 yields three
                // pairs, and c1 and c2 both get group_id set to r's new GUID.
                var renewidlst = new Dictionary<string, string>();
                var oldid = newid.id;
                renewidlst[newid.id] = Guid.NewGuid().ToString();
                var newgroupid = renewidlst[newid.id];
                //上组打印机数据一起复制
                var all_printers = LocalCfgGetter.GetCfg_Printer_List(GlobalInfo.file_localsett_printer);
                var child_printers_of_cmnset = all_printers.Where(a => a.group_id == oldid).ToList();
                foreach (var item in child_printers_of_cmnset)
                {
                    renewidlst[item.id] = Guid.NewGuid().ToString();
                    item.id = renewidlst[item.id];
                    item.group_id = newgroupid;
                    group_printer_list.Add(item);
                }
                newid.id = newgroupid;
                newid.solu_name = newid.solu_name + "-" + PepeLang.trans("副本");
                // All stops at the first false result, so later entries are not copied, no UV
                // files are copied and the failure message is shown.
                bool is_okall = group_printer_list.All(a => action_copy.Invoke(a));
                if (is_okall)
                {
                    //复制uv文件
                    foreach (var item in renewidlst)
                    {
                        var fold = AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\prtsolu-uv\";
                        var fromfile = fold + item.Key + ".json";
                        var tofile = fold + item.Value + ".json";
                        FileNameHelper.CheckDir(tofile);
                        // Configurations without a UV file are skipped; CheckDir is called on the
                        // target path before the copy.
                        if (File.Exists(fromfile))
                            File.Copy(fromfile, tofile);
                    }

                    action_refresh?.Invoke(newgroupid);
                    MsgManager.PublishMsgAsyn(PubMsgType.SysDataChanged_Prt, GlobalInfo.pho_group_set_prt);
                    action_close?.Invoke();
                    MessageBoxExt.ShowAutoClose(PepeLang.trans("复制成功！"));
                }
                else MessageBoxExt.Show(PepeLang.trans("保存失败！"));
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Shows a warning 200 ms after the DNP cut option is checked; unchecking shows nothing,
        /// and nothing is saved here.
        /// </summary>
        private void cb_enable_cut_Click(object sender, RoutedEventArgs e)
        {
            StaticTool.begin_do_ui(this, () =>
            {
                var n = sender as System.Windows.Controls.CheckBox;
                if (n.IsChecked == true)
                {
                    MessageBoxExt.Show(PepeLang.trans("该设置仅对DNP-DS620打印机有效；当禁用动态切割后，如果仍然需要切割，则使用打印机的自带驱动切割！"), PepeLang.trans("重要提醒"));
                }
            }, 200);
        }
        /// <summary>
        /// Sends a test print for the normal printer: it needs a printer name and a default copy
        /// count above 0, then asks for a file in WinTestPrint. The image is opened only to read
        /// its pixel size and is disposed at once, which releases the file lock that
        /// System.Drawing.Image.FromFile holds. The print runs on a worker thread, and the success
        /// message appears as soon as it is queued.
        /// </summary>
        private void btn_auto_name复制__C__Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var pname = cb_lst_printer.Text;
                if (string.IsNullOrWhiteSpace(pname))
                {
                    MessageBoxExt.Show(PepeLang.trans("请先设置有效的打印机！"));
                    return;
                }
                var pinfo = get_data_fromui();
                if (pinfo == null)
                {
                    MessageBoxExt.Show(PepeLang.trans("参数设置无效，请检查设置！"));
                    return;
                }
                if (pinfo.print_default_count <= 0)
                {
                    MessageBoxExt.Show(PepeLang.trans("请设置有效的默认打印数量！"));
                    return;
                }
                var win = new WinTestPrint(true);
                if (win.ShowDialog() != true) return;
                var fname = win.set_pinfo.PrtFile;
                var img = System.Drawing.Image.FromFile(fname);
                var imgsize = img.Size;
                img.Dispose();
                var pcount = pinfo.print_default_count;
                var template_wd = imgsize.Width;
                var template_ht = imgsize.Height;
                var cut_type = win.set_pinfo.CutType;
                var isClient = true;
                StaticTool.do_thread_action(this, () =>
                {
                    PrintPool.do_print(null, fname, pcount, template_wd, template_ht, pinfo, cut_type, isClient, true);
                }, 0);
                MessageBoxExt.ShowAutoClose(PepeLang.trans("成功发送了打印！"));
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Acts only when radiobutton_down was set by a real mouse press, so type changes made by
        /// the loaders do not save. The flag is cleared first. After 200 ms the panels are
        /// switched, and the UI is then saved and a change published.
        /// </summary>
        private void rb_printtype_normal_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!radiobutton_down) return;
                radiobutton_down = false;
                // With no action_save delegate the flag is still consumed, but the visible panel
                // is not switched.
                if (action_save == null) return;
                set_set_visible(() =>
                {
                    action_save(get_data_fromui(), false);
                    MsgManager.PublishMsgAsyn(PubMsgType.SysDataChanged_Prt, GlobalInfo.pho_group_set_prt);
                }, 200);
               
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// After the given delay, shows the panel for the checked type. Normal shows the normal
        /// panel with NFC, DNP the normal panel with the cut option, API the API panel, and UV the
        /// UV panel with NFC, hiding the upload method and creating the UV control for
        /// cfginfo.uv_type. With no type checked every panel is hidden. The callback runs only
        /// after this, so get_data_fromui inside it sees the NFC visibility of the new type.
        /// </summary>
        async void set_set_visible(Action callback=null,int delay=200)
        {
            await StaticTool.begin_do_ui(this, () =>
            {
                if (rb_printtype_normal.IsChecked == true)
                {
                    cv_set_normal.Visibility = Visibility.Visible;
                    cv_set_api.Visibility = Visibility.Collapsed;
                    cv_set_uv.Visibility = Visibility.Collapsed;
                    this.cb_disable_dynamic_cut_dnp.Visibility = Visibility.Collapsed;
                    this.cb_enable_printNFC.Visibility = Visibility.Visible;
                }
                else if (rb_printtype_dnp.IsChecked == true)
                {
                    cv_set_normal.Visibility = Visibility.Visible;
                    cv_set_api.Visibility = Visibility.Collapsed;
                    cv_set_uv.Visibility = Visibility.Collapsed;
                    this.cb_disable_dynamic_cut_dnp.Visibility = Visibility.Visible;
                    this.cb_enable_printNFC.Visibility = Visibility.Collapsed;
                }
                else if (rb_printtype_api.IsChecked == true)
                {
                    cv_set_normal.Visibility = Visibility.Collapsed;
                    cv_set_api.Visibility = Visibility.Visible;
                    cv_set_uv.Visibility = Visibility.Collapsed;
                    this.cb_disable_dynamic_cut_dnp.Visibility = Visibility.Collapsed;
                    this.cb_enable_printNFC.Visibility = Visibility.Collapsed;
                }
                else if (rb_printtype_uv.IsChecked == true)
                {
                    cv_set_normal.Visibility = Visibility.Collapsed;
                    cv_set_api.Visibility = Visibility.Collapsed;
                    cv_set_uv.Visibility = Visibility.Visible;
                    sp_uploadmethod.Visibility = Visibility.Collapsed;
                    this.cb_disable_dynamic_cut_dnp.Visibility = Visibility.Collapsed;
                    this.cb_enable_printNFC.Visibility = Visibility.Visible;
                    if (this.cfginfo.uv_type == 0)
                        check_init_uv_manual();
                    else
                        check_init_uv_auto();
                }
                else
                {
                    cv_set_normal.Visibility = Visibility.Collapsed;
                    cv_set_api.Visibility = Visibility.Collapsed;
                    cv_set_uv.Visibility = Visibility.Collapsed;
                    this.cb_disable_dynamic_cut_dnp.Visibility = Visibility.Collapsed;
                    this.cb_enable_printNFC.Visibility = Visibility.Collapsed;
                }
                callback?.Invoke();
            }, delay);
        }
        /// <summary>
        /// Lets the user browse for the foreground image path; the path is stored only when the
        /// configuration is next collected.
        /// </summary>
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.OpenFileDialog f = new System.Windows.Forms.OpenFileDialog();
            f.Title = PepeLang.trans("打开");
            if (f.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                tb_print_fore_img.Text = f.FileName;
            }
        }
        /// <summary>
        /// Test print through the API: it needs both the service address and the token, plus a
        /// default count above 0. The collected copy is forced to printer_type 1 before printing,
        /// whatever type radio is checked.
        /// </summary>
        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            try
            {
                var url = cb_cuter_addr.Text;
                if (string.IsNullOrWhiteSpace(url))
                {
                    MessageBoxExt.Show(PepeLang.trans("请先设置有效的 切割服务地址！"));
                    return;
                }
                var apikey = tb_api_token.Text;
                if (string.IsNullOrWhiteSpace(apikey))
                {
                    MessageBoxExt.Show(PepeLang.trans("请先设置有效的 API Token！"));
                    return;
                }
                var pinfo = get_data_fromui();
                if (pinfo == null)
                {
                    MessageBoxExt.Show(PepeLang.trans("参数设置无效，请检查设置！"));
                    return;
                }
                if (pinfo.print_default_count <= 0)
                {
                    MessageBoxExt.Show(PepeLang.trans("请设置有效的默认打印数量！"));
                    return;
                }
                var win = new WinTestPrintApi(true);
                if (win.ShowDialog() != true) return;
                var fname = win.set_pinfo.PrtFile;
                var img = System.Drawing.Image.FromFile(fname);
                var imgsize = img.Size;
                img.Dispose();
                var pcount = pinfo.print_default_count;
                var template_wd = imgsize.Width;
                var template_ht = imgsize.Height;
                var cut_type = win.set_pinfo.CutType;
                var isClient = true;
                pinfo.printer_type = 1;
                StaticTool.do_thread_action(this, () =>
                {

                    PrintPool.do_print(null, fname, pcount, template_wd, template_ht, pinfo, cut_type, isClient, true);
                }, 0);
                MessageBoxExt.ShowAutoClose(PepeLang.trans("成功发送了打印！"));
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// The NFC dialog writes its values straight into cfginfo. get_data_fromui copies them, but
        /// replaces both whenever cb_enable_printNFC is visible.
        /// </summary>
        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            NFCControl nfc = new NFCControl();
            nfc.UsingNFC = cfginfo.print_NFC;
            nfc.Device_Name = cfginfo.NFC_Device;
            nfc.eventhandle += () =>
            {
                cfginfo.print_NFC = nfc.UsingNFC;
                cfginfo.NFC_Device = nfc.Device_Name;
            };
            nfc.ShowDialog();
        }

        /// <summary>
        /// The watermark dialog writes its on/off flag, image path and overcoat value straight into
        /// the shared cfginfo; they persist with the next save's deep copy.
        /// </summary>
        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            try
            {
                WaterMarkPrint water = new WaterMarkPrint();
                water.OpenWaterPrint = cfginfo.OpenWaterMake;
                water.ImgUrl = cfginfo.WaterMakeImgUrl;
                water.eventhandle += () =>
                {
                    cfginfo.OpenWaterMake = water.OpenWaterPrint;
                    cfginfo.WaterMakeImgUrl = water.ImgUrl;
                    cfginfo.WaterMarkOvcoat = water.WaterOvcoat;
                };
                water.ShowDialog();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Opens the manual UV window modeless, owned by the application's main window, independent
        /// of this page's UV control.
        /// </summary>
        private void Button_Click_8(object sender, RoutedEventArgs e)
        {
            try
            {
                WinSimple_Manual win = new WinSimple_Manual();
                win.Owner = Application.Current.MainWindow;
                win.Show();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Opens the color-processing window on the file tied to this configuration id, then
        /// refreshes the badge count once the modal window closes.
        /// </summary>
        private void Button_Click_9(object sender, RoutedEventArgs e)
        {
            try
            {
                var cfgfile = WPF调色.ColorSettingsManager.CfgFileByPrtSoluId(cfginfo.id);
                var win = new WPF调色.WinImgProcess(cfgfile);
                win.ShowDialog();
                RefreshColorCount();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Shows the count from ColorSettingsManager for this configuration; the badge is visible
        /// only when the count is above 0.
        /// </summary>
        void RefreshColorCount()
        {
            try
            {
                var cnt = WPF调色.ColorSettingsManager.IsNeedProcessByPrtSoluId(cfginfo.id);
                this.tb_color_count.Text = cnt.ToString();
                if (cnt > 0)
                    this.bd_color_count.Visibility = Visibility.Visible;
                else
                    this.bd_color_count.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Opens the button's context menu with a left click, anchored to the button.
        /// </summary>
        private void Button_Click_10(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null && button.ContextMenu != null)
            {
                button.ContextMenu.PlacementTarget = button;
                button.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Applies the simple layout first, then the detail layout 300 ms later.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (is_common)
            {
                set_to_simple_common();
                StaticTool.begin_do_ui(this, () => set_to_detail_common(), 300);
            }
            else
            {
                set_to_simple_normal();
                StaticTool.begin_do_ui(this, () => set_to_detail_normal(), 300);
            }
        }

        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Handles a change between manual (index 0) and automatic (index 1) UV printers. No-op
        /// changes are ignored, and the prompt names the target mode. On No, the previous index is
        /// restored under the guard flag, so this handler does not run again. On Yes, 50 ms later
        /// it refreshes the UV view, saves and publishes, creates the target control, disables UV
        /// on the old one and asks the new one to save with the current upload type.
        /// </summary>
        private async void cb_uv_printer_type_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_uv_printer_type_changing) return;
            int newIndex = cb_uv_printer_type.SelectedIndex;
            if (newIndex == _prev_uv_printer_type_index) return;

            // is_manual describes the mode being left: a previous index of 0 means the switch goes
            // to automatic.
            bool is_manual = (_prev_uv_printer_type_index == 0);
            if (System.Windows.MessageBox.Show(PepeLang.trans_fmt("您即将更换为 {0} 打印模式，更换后需要重新配置UV打印机参数，\r\n是否确认更换？", PepeLang.trans(is_manual ? "自动" : "手动")), PepeLang.trans("更换提醒"), MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {

                _uv_printer_type_changing = true;
                cb_uv_printer_type.SelectedIndex = _prev_uv_printer_type_index;
                _uv_printer_type_changing = false;
                return;
            }
            _prev_uv_printer_type_index = newIndex;



            await StaticTool.begin_do_ui(this, () =>
            {
                try
                {
                    // cfginfo.uv_type is not changed by this handler, so load_uv_ui only toggles
                    // controls that already exist; the check_init call below creates the target
                    // control when it is missing.
                    load_uv_ui();
                    this.action_save(this.get_data_fromui(), false);
                    MsgManager.PublishMsgAsyn(PubMsgType.SysDataChanged_Prt, GlobalInfo.pho_group_set_prt);
                    if (is_manual)
                    {
                        check_init_uv_auto();
                        uc_simple_manual?.DisableUv();
                        uc_simple_auto?.TriggerDelaySave(cb_uv_upload_type.SelectedIndex);
                    }
                    else
                    {
                        check_init_uv_manual();
                        uc_simple_auto?.DisableUv();
                        uc_simple_manual?.TriggerDelaySave(cb_uv_upload_type.SelectedIndex);
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }, 50);
        }
        /// <summary>
        /// Handles a change of UV upload type without confirmation. It records the new index, then
        /// after 50 ms saves, publishes and passes the index to whichever UV control matches the
        /// printer-type combo.
        /// </summary>
        private async void cb_uv_printer_type_SelectionChanged2(object sender, SelectionChangedEventArgs e)
        {
            if (_uv_printer_type_changing) return;
            int newIndex = cb_uv_upload_type.SelectedIndex;
            if (newIndex == _prev_uv_upload_type_index) return;

            bool is_manual = (cb_uv_printer_type.SelectedIndex == 0);
            _prev_uv_upload_type_index = newIndex;
            await StaticTool.begin_do_ui(this, () =>
            {
                try
                {
                    this.action_save(this.get_data_fromui(), false);
                    MsgManager.PublishMsgAsyn(PubMsgType.SysDataChanged_Prt, GlobalInfo.pho_group_set_prt);
                    if (!is_manual)
                    {
                        uc_simple_auto?.TriggerDelaySave(cb_uv_upload_type.SelectedIndex);
                    }
                    else
                    {
                        uc_simple_manual?.TriggerDelaySave(cb_uv_upload_type.SelectedIndex);
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }, 50);
        }
        /// <summary>
        /// Shows the UV control that matches the printer-type combo and hides the other, then
        /// reloads the shown one with LoadAll(false) after 20 ms. A missing control is created only
        /// when cfginfo.uv_type agrees with the combo index.
        /// </summary>
        private void load_uv_ui()
        {
            try
            {
                if (cb_uv_printer_type.SelectedIndex == 0)
                {
                    if (uc_simple_manual != null) uc_simple_manual.Visibility = Visibility.Visible;
                    if (uc_simple_auto != null) uc_simple_auto.Visibility = Visibility.Collapsed;
                    if (uc_simple_manual != null)
                    {
                        StaticTool.begin_do_ui(this, () =>
                        {
                            this.uc_simple_manual.LoadAll(false);
                        }, 20);
                    }
                    else
                    {
                        if (cfginfo.uv_type == 0)
                            check_init_uv_manual();
                    }
                }
                else
                {
                    if (uc_simple_manual != null) uc_simple_manual.Visibility = Visibility.Collapsed;
                    if (uc_simple_auto != null) uc_simple_auto.Visibility = Visibility.Visible;
                    if (uc_simple_auto != null) StaticTool.begin_do_ui(this, () =>
                    {
                        uc_simple_auto.LoadAll(false);
                    }, 20);
                    else
                    {
                        if (cfginfo.uv_type == 1)
                            check_init_uv_auto();
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Opens the detail-category picker for the clicked type row. When no details exist for any
        /// type, the user is first asked to confirm. After an OK, the row's Cat2Count is recounted
        /// from the dictionary, and is "0" when the type has no entry.
        /// </summary>
        private void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (curr_printparaminfo.adapt_to_photypes_detail == null || curr_printparaminfo.adapt_to_photypes_detail.Count == 0)
                {
                    if (MessageBox.Show(PepeLang.trans("未指定适用的小分类，是否现在指定？"), PepeLang.trans("设置提醒"), MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;
                }
                var curr_cat1_data = (sender as FrameworkElement).DataContext as PhoTypeInfo;
                var win = new Win_SltPrtCatDetail(curr_printparaminfo, curr_cat1_data);
                if (win.ShowDialog() == true)
                {
                    curr_cat1_data.Cat2Count = "0";
                    if (curr_printparaminfo.adapt_to_photypes_detail != null && curr_printparaminfo.adapt_to_photypes_detail.ContainsKey(curr_cat1_data.PhoType))
                    {
                        curr_cat1_data.Cat2Count = curr_printparaminfo.adapt_to_photypes_detail[curr_cat1_data.PhoType].Length.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Mouse handler that, after 50 ms, saves every entry through action_saveall with null and
        /// then asks the owner to add a printer under a new GUID.
        /// </summary>
        private void RadioButton_Checked(object sender, MouseButtonEventArgs e)
        {
            StaticTool.begin_do_ui(this, () =>
            {
                action_saveall?.Invoke(null, false);
                var newid = Guid.NewGuid().ToString();
                AddNewPrintChild?.Invoke(newid);
            }, 50);
        }
        /// <summary>
        /// Receives the GUID generated in RadioButton_Checked; the owner creates the new child
        /// printer entry with it.
        /// </summary>
        internal Action<string> AddNewPrintChild;
        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Set by a mouse press on the type radio and consumed by rb_printtype_normal_Checked,
        /// which acts only when it is true.
        /// </summary>
        bool radiobutton_down = false;
        private void rb_printtype_normal_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            radiobutton_down = true;
        }

        /// <summary>
        /// Translates each menu item's header when it loads, reading the current header text as the
        /// lookup key.
        /// </summary>
        private void MenuItem_Loaded(object sender, RoutedEventArgs e)
        {
            (sender as MenuItem).Header = PepeLang.trans(StaticTool.ValStr((sender as MenuItem).Header));
        }
    }
}
