/*
 * Drives the editor for one print scheme (a PrintParamInfo), in several printer modes: normal
 * printer, cutting-service API, DNP and UV. When the control loads, load() takes the scheme from
 * DataContext into cfginfo and fills each mode's controls from it. Saving reverses the flow:
 * get_data_fromui deep-copies cfginfo, overwrites the fields of the checked printer type from the
 * form, and hands the copy to the host's action_save. After that comes action_refresh, a
 * SysDataChanged_Prt broadcast and action_close. Several handlers (photo-type add/remove, NFC,
 * watermark) write straight into cfginfo, so their changes reach storage only through the deep
 * copy taken at the next save. The two UV sub-controls are created lazily, and the simple/detail
 * layout toggles depend on is_common.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using WinForms = System.Windows.Forms;
using PhotoApp;
using PhotoApp.Enums;
using PhotoApp.Models;
using Demo.BadgePrint.WPF;
using WPF调色;

namespace PhotoApp.Pages
{
    public partial class Page_Set_Print_Item : UserControl, IClose, ILoadItems
    {
        #region 初始化
        /// <summary>
        /// Host-supplied delete delegate, called with cfginfo by Button_Click_2. It is invoked with
        /// ?. so, when unset, the result is null, GetValueOrDefault gives false, and the "delete
        /// failed" message is shown.
        /// </summary>
        internal Func<PrintParamInfo, bool> action_del;
        /// <summary>
        /// Host-supplied reload delegate, called with the saved scheme id after a save or copy and
        /// with an empty string after a delete; its returned list is not used here. Button_Click_2
        /// calls it without a null check, so it must be assigned before a delete succeeds.
        /// </summary>
        internal Func<string, List<PrintParamInfo>> action_refresh;
        /// <summary>
        /// Host-supplied persistence delegate returning success. Button_Click, btnCopySolu_Click,
        /// rb_printtype_normal_Checked and the UV mode switch all call it directly without a null
        /// check, so it has to be assigned before any of those can run.
        /// </summary>
        internal Func<PrintParamInfo, bool> action_save;
        /// <summary>
        /// Closing from inside this class goes through the action_close property, not this field.
        /// </summary>
        public Action ActionClose;
        /// <summary>
        /// Chooses between the common and normal layout variants in set_to_mode_simple,
        /// set_to_mode_detail and MenuItem_Click; it comes from the constructor argument, not from
        /// cfginfo.isCommon.
        /// </summary>
        private bool is_common = false;
        /// <summary>
        /// Created at most once by check_init_uv_manual and null until then, which is why every use
        /// of it is null-checked.
        /// </summary>
        private UC_Simple_Manual uc_simple_manual = null;
        /// <summary>
        /// Created at most once by check_init_uv_auto; it can exist alongside the manual control in
        /// cv_set_uv_content, and Visibility decides which one is seen.
        /// </summary>
        private UC_Simple_Auto uc_simple_auto = null;
        /// <summary>
        /// The scheme passed to the constructor. Its id keys both UV controls, and the sub-category
        /// window in Border_MouseLeftButtonDown_1 edits this object rather than cfginfo.
        /// </summary>
        private PrintParamInfo curr_printparaminfo = null;
        /// <summary>
        /// Paper size presets shown in cb_size_lst; check_size matches typed sizes against it and
        /// falls back to the custom entry.
        /// </summary>
        private List<PhoSizeType> lst_size = new List<PhoSizeType>();
        /// <summary>
        /// Shared ItemsSource for all six unit combo boxes; it is rebuilt with new instances on
        /// each load_normal, so SelectedItem must always be looked up from this list.
        /// </summary>
        private List<PhoSizeUnitType> lst_unit_type = new List<PhoSizeUnitType>();
        /// <summary>
        /// Reassigned from DataContext at the start of every load_* method; most handlers read and
        /// mutate it, and every get_data_fromui_* variant starts from a deep copy of it.
        /// </summary>
        private PrintParamInfo cfginfo = null;
        /// <summary>
        /// While false, tb_add_new_photype_SelectionChanged ignores changes, so refilling the add
        /// combo does not add a photo type by accident.
        /// </summary>
        private bool selectionChangeGo = true;

        /// <summary>
        /// Translates the visible texts, builds the size presets and shows the simple layout. Form
        /// data is filled on Loaded because load() reads DataContext rather than the constructor
        /// argument.
        /// </summary>
        public Page_Set_Print_Item(PrintParamInfo printparaminfo, bool is_common)
        {
            curr_printparaminfo = printparaminfo;
            InitializeComponent();

            // The normal-printer panel is shown first; set_set_visible later swaps panels
            // according to the checked printer type.
            cv_set_normal.Visibility = Visibility.Visible;
            cv_set_api.Visibility = Visibility.Collapsed;
            cv_set_uv.Visibility = Visibility.Collapsed;
            PepeLang.trans(gridroot);
            PepeLang.trans(tb_add_new_photype);
            PepeLang.trans(cb_paper_wd_len_unit);
            PepeLang.trans(cb_paper_ht_len_unit);
            PepeLang.trans(tb_margin_unit_top);
            PepeLang.trans(tb_margin_unit_bottom);
            PepeLang.trans(tb_margin_unit_left);
            PepeLang.trans(tb_margin_unit_right);
            PepeLang.trans(cb_gc_h_hv_linetype);
            PepeLang.trans(cb_gc_v_linetype);
            PepeLang.trans(gridContent);
            // Preset widths are the shorter side, in inches (id 1 is 4 wide by 6 high). The custom
            // entry, id 5, reuses 4×6, so picking it fills 4 and 6 into the fields.
            lst_size = new List<PhoSizeType>();

            //6/4
            lst_size.Add(new PhoSizeType()
            {
                id = 1,
                wd = new SizeItem() { len = 4, len_unit = PUnitType.inch },
                ht = new SizeItem() { len = 6, len_unit = PUnitType.inch },
                desc = PepeLang.trans("4英寸×6英寸"),
            });
            //7/5
            lst_size.Add(new PhoSizeType()
            {
                id = 2,
                wd = new SizeItem() { len = 5, len_unit = PUnitType.inch },
                ht = new SizeItem() { len = 7, len_unit = PUnitType.inch },
                desc = PepeLang.trans("5英寸×7英寸"),
            });
            //10/8
            lst_size.Add(new PhoSizeType()
            {
                id = 3,
                wd = new SizeItem() { len = 8, len_unit = PUnitType.inch },
                ht = new SizeItem() { len = 10, len_unit = PUnitType.inch },
                desc = PepeLang.trans("8英寸×10英寸"),
            });
            //14/11
            lst_size.Add(new PhoSizeType()
            {
                id = 4,
                wd = new SizeItem() { len = 11, len_unit = PUnitType.inch },
                ht = new SizeItem() { len = 14, len_unit = PUnitType.inch },
                desc = PepeLang.trans("11英寸×14英寸"),
            });
            //自定义
            lst_size.Add(new PhoSizeType()
            {
                id = 5,
                wd = new SizeItem() { len = 4, len_unit = PUnitType.inch },
                ht = new SizeItem() { len = 6, len_unit = PUnitType.inch },
                desc = PepeLang.trans("自定义"),
            });
            // Must be assigned before set_to_mode_simple below, which branches on it.
            this.is_common = is_common;
            // load() runs on every Loaded event, so the form is refilled from DataContext each
            // time the control enters the visual tree.
            Loaded += Page_Set_Print_Item_Loaded;
            // Applies the layout before any data is present; load() applies it again after filling
            // the controls.
            set_to_mode_simple();
        }

        /// <summary>
        /// Builds the manual UV control for this scheme's id on first need only. It wires
        /// ActionEnableChangedCanContinue so that enabling UV there first turns UV off in other
        /// schemes, and hides the control's own bottom buttons because saving is driven from this
        /// page.
        /// </summary>
        private void check_init_uv_manual()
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
        /// <summary>
        /// Same lazy creation as check_init_uv_manual, for the automatic UV control, sharing the
        /// same container and the same UV-exclusivity callback.
        /// </summary>
        private void check_init_uv_auto()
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
        /// <summary>
        /// 当前的打印方案可以启用uv设置，但其它的方案不能启用uv设置
        /// </summary>
        private bool ActionEnableChangedCanContinue(string p_cfgid)
        {
            // Keeps UV enabled in at most one scheme. A first pass reads each other scheme's
            // cache-cfg\prtsolu-uv\<id>.json to collect those with EnableUV; if none are found it
            // returns true without asking. If any are found, the user sees their names, and only
            // Yes continues. A second pass then switches them off through AppSettingsManager and
            // saves. Example: for current A, B with UV on and C with no file, C is skipped, B is
            // listed, and Yes sets B's EnableUV to false.
            try
            {
                List<PrintParamInfo> lst = LocalCfgGetter.GetCfg_Printer_List(GlobalInfo.file_localsett_printer);
                bool is_have_other_on = false;
                List<string> lst_uv_on_names = new List<string>();
                foreach (PrintParamInfo item in lst)
                {
                    // The scheme being enabled is never counted or switched off.
                    if (item.id == p_cfgid)
                        continue;
                    // Schemes without a UV settings file cannot have UV on and are skipped.
                    string file_settings = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\prtsolu-uv", item.id + ".json");
                    if (!File.Exists(file_settings))
                        continue;
                    string strset = File.ReadAllText(file_settings, Encoding.UTF8);
                    var item_set = Newtonsoft.Json.JsonConvert.DeserializeObject<AppSettings>(strset);
                    if (!item_set.MainWindow.EnableUV)
                        continue;
                    is_have_other_on = true; lst_uv_on_names.Add(item.solu_name);
                }
                if (!is_have_other_on)
                    return true;
                // The names are joined one per line; any answer other than Yes returns false and
                // leaves every scheme unchanged.
                if (System.MessageBoxExt.Show(PepeLang.trans_fmt("如果启用当前uv设置，会自动关闭以下打印方案中的uv设置：\r\n{0}，\r\n是否继续？", string.Join("\r\n", lst_uv_on_names)), "", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    return false;
                foreach (PrintParamInfo item in lst)
                {
                    if (item.id == p_cfgid)
                        continue;
                    // The second pass goes through the AppSettingsManager instance instead of the
                    // file, and skips schemes whose instance or main-window settings are null.
                    var item_set = AppSettingsManager.get_instance(item.id);
                    if (item_set == null || item_set.GetMainWindowSettings() == null)
                        continue;
                    if (!item_set.GetMainWindowSettings().EnableUV)
                        continue;
                    item_set.GetMainWindowSettings().EnableUV = false;
                    // Each scheme whose flag was cleared is saved straight away, one at a time.
                    AppSettingsManager.get_instance(item.id).SaveSettings();
                }
                return true;
            }
            catch (Exception exc)
            {
                Loger.error(exc);
                // Any exception is logged and still returns true, so a read or parse error does
                // not stop the current scheme from enabling UV.
                return true;
            }
        }
        #endregion

        #region 模式切换
        /// <summary>
        /// Simple mode keeps the detail button rows collapsed; the variant comes from is_common.
        /// </summary>
        private void set_to_mode_simple()
        {
            if (is_common)
                set_to_simple_common();
            else
                set_to_simple_normal();
        }
        /// <summary>
        /// Detail mode shows the four detail button rows; the variant again comes from is_common.
        /// </summary>
        private void set_to_mode_detail()
        {
            if (is_common)
                set_to_detail_common();
            else
                set_to_detail_normal();
        }

        /// <summary>
        /// For a common scheme, hides the scheme selector, delete button, auto-name button,
        /// photo-type list and add border, and shows the read-only name and description. The detail
        /// variant differs only in showing bd_oepate_btns_detail1–4.
        /// </summary>
        private void set_to_simple_common()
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

        private void set_to_detail_common()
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
        }
        /// <summary>
        /// The normal-scheme layout shows the editable name, the photo-type list and the add
        /// border, and hides the read-only name and description. The detail variant differs only in
        /// the four detail rows, and bd_goto_advance is visible in all four layouts.
        /// </summary>
        private void set_to_simple_normal()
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

        private void set_to_detail_normal()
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
        }
        #endregion

        /// <summary>
        /// Fills the form each time the control is loaded.
        /// </summary>
        private void Page_Set_Print_Item_Loaded(object sender, RoutedEventArgs e)
        {
            load();
        }
        /// <summary>
        /// Rebuilds the photo-type rows in itemctl. For a common scheme, adapt_to_photypes is
        /// replaced by every pho_type value, so a common scheme always covers all types and its old
        /// list is dropped. Otherwise the stored list is used, created empty when null. Cat2Count
        /// is the length of that type's sub-category array, or "0". Example: [A, B] with detail {A:
        /// 3 items} gives rows "A 3" and "B 0".
        /// </summary>
        private void set_valid_photype()
        {
            List<PhoTypeInfo> lst_items = new List<PhoTypeInfo>();
            if (cfginfo.isCommon)
            {
                cfginfo.adapt_to_photypes = new List<pho_type>();
                foreach (pho_type item in Enum.GetValues(typeof(pho_type)))
                {
                    cfginfo.adapt_to_photypes.Add(item);
                    int catdet_count = 0;
                    // The sub-category count stays 0 when the detail map, its key, or its array is
                    // missing.
                    if (cfginfo.adapt_to_photypes_detail != null && cfginfo.adapt_to_photypes_detail.ContainsKey(item) && cfginfo.adapt_to_photypes_detail[item] != null)
                        catdet_count = cfginfo.adapt_to_photypes_detail[item].Length;
                    lst_items.Add(new PhoTypeInfo() { Cat2Count = catdet_count.ToString(), PhoType = item, PhoTypeName = PepeLang.trans(StaticTool.GetEnumDescription(item)), DelVisible = cfginfo.isCommon ? Visibility.Collapsed : Visibility.Visible });
                }
            }
            else
            {
                if (cfginfo.adapt_to_photypes == null)
                    cfginfo.adapt_to_photypes = new List<pho_type>();
                foreach (var item in cfginfo.adapt_to_photypes)
                {
                    int catdet_count = 0;
                    if (cfginfo.adapt_to_photypes_detail != null && cfginfo.adapt_to_photypes_detail.ContainsKey(item) && cfginfo.adapt_to_photypes_detail[item] != null)
                        catdet_count = cfginfo.adapt_to_photypes_detail[item].Length;
                    lst_items.Add(new PhoTypeInfo() { Cat2Count = catdet_count.ToString(), PhoType = item, PhoTypeName = PepeLang.trans(StaticTool.GetEnumDescription(item)), DelVisible = cfginfo.isCommon ? Visibility.Collapsed : Visibility.Visible });
                }
            }
            // A new list is assigned on every call; update_photype_source reads this same list
            // back from ItemsSource.
            itemctl.ItemsSource = lst_items;
        }

        /// <summary>
        /// Returns false without touching the form when DataContext is not a PrintParamInfo.
        /// update_photype_source is deferred by 100 ms, so by the time it runs, load_normal has
        /// already set itemctl.ItemsSource through set_valid_photype. The API and DNP loaders reset
        /// the shared printer-type radios, name and flags with the same values. The UV panel is
        /// refreshed 50 ms later, after load_uv has set the mode radios.
        /// </summary>
        private bool load()
        {
            cfginfo = this.DataContext as PrintParamInfo;
            if (cfginfo == null)
                return false;

            update_photype_source();
            load_normal();
            load_api();
            load_dnp();
            load_uv();
            RefreshColorCount();
            set_to_mode_simple();
            StaticTool.begin_do_ui(this, load_uv_ui, 50);
            return true;
        }

        private bool load_normal()
        {
            // Re-reads DataContext, so the method also works when called without load().
            cfginfo = this.DataContext as PrintParamInfo;

            if (cfginfo == null) return false;

            set_valid_photype();

            // The printer list is cleared before refilling, so repeated loads do not duplicate
            // entries.
            List<string> lst_printer = PrintHelper.GetPrinters();
            cb_lst_printer.Items.Clear();
            foreach (string item in lst_printer)            
                cb_lst_printer.Items.Add(item);
            // A blank stored printer name leaves the combo text as it was.
            if (!string.IsNullOrWhiteSpace(cfginfo.printer_name))
            {
                cb_lst_printer.Text = cfginfo.printer_name;
            }

            cb_size_lst.ItemsSource = lst_size;
            cb_size_lst.DisplayMemberPath = "desc";
            // Selects the preset by id; 0 or an unknown id leaves nothing selected. The width and
            // height text is written further down, so the stored values win over any preset values
            // the size handler might write.
            cb_size_lst.SelectedItem = lst_size.FirstOrDefault(a => a.id == cfginfo.paper_size_type);

            // One entry per PUnitType value with a translated description; the six unit combos and
            // every SelectedItem lookup depend on these exact instances.
            lst_unit_type = Enum.GetValues(typeof(PUnitType)).Cast<PUnitType>().Select(a => new PhoSizeUnitType() { desc = PepeLang.trans(StaticTool.GetEnumDescription(a)), type = a }).ToList();

            // printer_type codes are 0 normal, 1 API, 2 DNP and 3 UV; any other value leaves all
            // four radios as they were.
            if (cfginfo.printer_type == 0)
                rb_printtype_normal.IsChecked = true;
            else if (cfginfo.printer_type == 1)
                rb_printtype_api.IsChecked = true;
            else if (cfginfo.printer_type == 2)
                rb_printtype_dnp.IsChecked = true;
            else if (cfginfo.printer_type == 3)
                rb_printtype_uv.IsChecked = true;

            // The name is shown translated, and the get_data_fromui_* methods store the box text
            // as typed, so a save keeps the translated form.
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

            // Line types are stored as plain combo indexes and restored by index.
            cb_gc_h_hv_linetype.SelectedIndex = cfginfo.gc_linetype_h_hv;
            cb_gc_v_linetype.SelectedIndex = cfginfo.gc_linetype_v;

            tb_max_copy.Text = StaticTool.ValStr(cfginfo.print_max_count);
            cb_enable_print.IsChecked = cfginfo.print_enable;
            cb_enable_print_animation.IsChecked = cfginfo.print_animation;
            cb_enable_print_whitebg.IsChecked = cfginfo.print_whitebg;
            cb_disable_dynamic_cut_dnp.IsChecked = cfginfo.disable_dnp_sdk_cmd;

            // isLandscape is tri-state: true is horizontal, false is vertical, null is automatic.
            if (cfginfo.isLandscape == true)
                rb_fx_hor.IsChecked = true;
            else if (cfginfo.isLandscape == false)
                rb_fx_ver.IsChecked = true;
            else
                rb_fx_auto.IsChecked = true;

            // 0 means fit and 1 means fit-fill; any other value selects the original-size option,
            // which get_data_fromui_normal writes back as 2.
            if (cfginfo.content_fit_to_paper_int == 0)
                rb_strech_fit.IsChecked = true;
            else if (cfginfo.content_fit_to_paper_int == 1)
                rb_strech_fit_fill.IsChecked = true;
            else
                rb_strech_init.IsChecked = true;

            // An enum's GetHashCode returns its underlying integer, so the radios are indexed as
            // ver*3+hor, read as rows of three. Example: hor 2 and ver 1 give index 5, the sixth
            // button. Cast throws if the container holds anything other than RadioButtons.
            int cur_hor = cfginfo.content_align_hor.GetHashCode();
            int cur_ver = cfginfo.content_align_ver.GetHashCode();
            int cur_idx = (cur_ver * 3 + cur_hor);
            List<RadioButton> lst_rb = wp_align_rb_container.Children.Cast<RadioButton>().ToList();
            // Every radio is cleared before one is checked, so exactly one alignment ends up
            // selected.
            foreach (var item in lst_rb)
                item.IsChecked = false;
            lst_rb[cur_idx].IsChecked = true;

            // A common scheme cannot be renamed or deleted, gets no new photo types, and its name
            // box is greyed out with RGB 241.
            if (cfginfo.isCommon)
            {
                tb_add_new_photype.Visibility = Visibility.Collapsed;
                btnDelSolu.Visibility = Visibility.Collapsed;
                btn_auto_name.Visibility = Visibility.Collapsed;
                bd_solu.Background = new SolidColorBrush(Color.FromRgb(241, 241, 241));
                tb_solu_name.IsReadOnly = true;
            }
            else
            {
                tb_add_new_photype.Visibility = Visibility.Visible;
                btnDelSolu.Visibility = Visibility.Visible;
                btn_auto_name.Visibility = Visibility.Visible;
                bd_solu.Background = Brushes.White;
                tb_solu_name.IsReadOnly = false;
            }

            return true;
        }

        /// <summary>
        /// uv_type 0 selects manual and any other value selects automatic. Only UV controls that
        /// already exist are shown or hidden; creating them is left to set_set_visible and
        /// load_uv_ui.
        /// </summary>
        private bool load_uv()
        {
            cfginfo = this.DataContext as PrintParamInfo;
            if (cfginfo == null) return false;
            if (cfginfo.uv_type == 0)
            {
                rb_uv_type_manual.IsChecked = true;
                rb_uv_type_auto.IsChecked = false;
                if (uc_simple_manual != null)
                    uc_simple_manual.Visibility = Visibility.Visible;
                if (uc_simple_auto != null)
                    uc_simple_auto.Visibility = Visibility.Collapsed;
            }
            else
            {
                rb_uv_type_manual.IsChecked = false;
                rb_uv_type_auto.IsChecked = true;
                if (uc_simple_manual != null)
                    uc_simple_manual.Visibility = Visibility.Collapsed;
                if (uc_simple_auto != null)
                    uc_simple_auto.Visibility = Visibility.Visible;
            }
            return true;
        }
        /// <summary>
        /// Fills the API panel: the address box receives printer_name, and the token, default
        /// copies and maximum copies are written as text.
        /// </summary>
        private bool load_api()
        {
            cfginfo = this.DataContext as PrintParamInfo;

            if (cfginfo == null) return false;

            set_valid_photype();
            // 切割服务地址 赋值
            if (!string.IsNullOrWhiteSpace(cfginfo.printer_name))
            {
                cb_cuter_addr.Text = cfginfo.printer_name;
            }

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

            if (cfginfo.isCommon)
            {
                tb_add_new_photype.Visibility = Visibility.Collapsed;
                btnDelSolu.Visibility = Visibility.Collapsed;
                btn_auto_name.Visibility = Visibility.Collapsed;
                bd_solu.Background = new SolidColorBrush(Color.FromRgb(241, 241, 241));
                tb_solu_name.IsReadOnly = true;
            }
            else
            {
                tb_add_new_photype.Visibility = Visibility.Visible;
                btnDelSolu.Visibility = Visibility.Visible;
                btn_auto_name.Visibility = Visibility.Visible;
                bd_solu.Background = Brushes.White;
                tb_solu_name.IsReadOnly = false;

            }

            return true;
        }
        /// <summary>
        /// Resets the shared type radios, name and print flags; like load_api, it writes
        /// printer_name into cb_cuter_addr.
        /// </summary>
        private bool load_dnp()
        {
            cfginfo = this.DataContext as PrintParamInfo;

            if (cfginfo == null) return false;

            set_valid_photype();
            // 绑定打印机
            if (!string.IsNullOrWhiteSpace(cfginfo.printer_name))
            {
                cb_cuter_addr.Text = cfginfo.printer_name;
            }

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


            if (cfginfo.isCommon)
            {
                tb_add_new_photype.Visibility = Visibility.Collapsed;
                btnDelSolu.Visibility = Visibility.Collapsed;
                btn_auto_name.Visibility = Visibility.Collapsed;
                bd_solu.Background = new SolidColorBrush(Color.FromRgb(241, 241, 241));
                tb_solu_name.IsReadOnly = true;
            }
            else
            {
                tb_add_new_photype.Visibility = Visibility.Visible;
                btnDelSolu.Visibility = Visibility.Visible;
                btn_auto_name.Visibility = Visibility.Visible;
                bd_solu.Background = Brushes.White;
                tb_solu_name.IsReadOnly = false;

            }

            return true;
        }

        /// <summary>
        /// Picks the reader for the checked printer-type radio, checked in the order normal, API,
        /// DNP, UV; returns null when no type radio is checked.
        /// </summary>
        private PrintParamInfo get_data_fromui()
        {
            if (rb_printtype_normal.IsChecked.GetValueOrDefault())
            {

                return get_data_fromui_normal();
            }
            else if (rb_printtype_api.IsChecked.GetValueOrDefault())
            {
                return get_data_fromui_api();
            }
            else if (rb_printtype_dnp.IsChecked.GetValueOrDefault())
            {
                return get_data_fromui_dnp();
            }
            else if (rb_printtype_uv.IsChecked.GetValueOrDefault())
            {
                return get_data_fromui_uv();
            }

            return null;
        }

        /// <summary>
        /// Works on a deep copy, so form values reach cfginfo only if the host stores the copy.
        /// Fields the form lacks (id, photo types, NFC, watermark) carry over from cfginfo. An
        /// exception, for example a unit combo with no selection, is logged, and the copy keeps the
        /// loaded values for every field after the failing one.
        /// </summary>
        private PrintParamInfo get_data_fromui_normal()
        {
            PrintParamInfo pinfo = StaticTool.DeepCopy(cfginfo);
            try
            {
                pinfo.printer_name = StaticTool.ValStr(cb_lst_printer.Text);
                pinfo.solu_name = tb_solu_name.Text;
                if (rb_printtype_normal.IsChecked.GetValueOrDefault())
                    pinfo.printer_type = 0;
                else if (rb_printtype_api.IsChecked.GetValueOrDefault())
                    pinfo.printer_type = 1;
                else if (rb_printtype_dnp.IsChecked.GetValueOrDefault())
                    pinfo.printer_type = 2;
                else if (rb_printtype_uv.IsChecked.GetValueOrDefault())
                    pinfo.printer_type = 3;
                else
                    pinfo.printer_type = -1;
                // 0 is stored when no preset is selected.
                pinfo.paper_size_type = cb_size_lst.SelectedItem == null ? 0 : (cb_size_lst.SelectedItem as PhoSizeType).id;
                pinfo.paper_size_hor = new SizeItem() { len = StaticTool.ValFlt(cb_paper_wd_len.Text), len_unit = (cb_paper_wd_len_unit.SelectedItem as PhoSizeUnitType).type };
                pinfo.paper_size_ver = new SizeItem() { len = StaticTool.ValFlt(cb_paper_ht_len.Text), len_unit = (cb_paper_ht_len_unit.SelectedItem as PhoSizeUnitType).type };
                pinfo.paper_margin_top = new SizeItem() { len = StaticTool.ValFlt(tb_margin_top.Text), len_unit = (tb_margin_unit_top.SelectedItem as PhoSizeUnitType).type };
                pinfo.paper_margin_bottom = new SizeItem() { len = StaticTool.ValFlt(tb_margin_bottom.Text), len_unit = (tb_margin_unit_bottom.SelectedItem as PhoSizeUnitType).type };
                pinfo.paper_margin_left = new SizeItem() { len = StaticTool.ValFlt(tb_margin_left.Text), len_unit = (tb_margin_unit_left.SelectedItem as PhoSizeUnitType).type };
                pinfo.paper_margin_right = new SizeItem() { len = StaticTool.ValFlt(tb_margin_right.Text), len_unit = (tb_margin_unit_right.SelectedItem as PhoSizeUnitType).type };
                pinfo.print_default_count = StaticTool.ValInt(tb_default_copy.Text);
                pinfo.print_content_inner_left = StaticTool.ValInt(tb_content_inner_left.Text);
                pinfo.print_content_inner_right = StaticTool.ValInt(tb_content_inner_right.Text);
                pinfo.print_content_inner_top = StaticTool.ValInt(tb_content_inner_top.Text);
                pinfo.print_content_inner_bottom = StaticTool.ValInt(tb_content_inner_bottom.Text);
                pinfo.print_fore_img = tb_print_fore_img.Text;
                pinfo.gc_linetype_h_hv = cb_gc_h_hv_linetype.SelectedIndex;
                pinfo.gc_linetype_v = cb_gc_v_linetype.SelectedIndex;

                pinfo.print_max_count = StaticTool.ValInt(tb_max_copy.Text);
                pinfo.print_enable = cb_enable_print.IsChecked.GetValueOrDefault();
                pinfo.print_animation = cb_enable_print_animation.IsChecked.GetValueOrDefault();
                pinfo.print_whitebg = cb_enable_print_whitebg.IsChecked.GetValueOrDefault();
                pinfo.disable_dnp_sdk_cmd = cb_disable_dynamic_cut_dnp.IsChecked.GetValueOrDefault();

                if (rb_fx_hor.IsChecked.GetValueOrDefault())
                    pinfo.isLandscape = true;
                else if (rb_fx_ver.IsChecked.GetValueOrDefault())
                    pinfo.isLandscape = false;
                else
                    pinfo.isLandscape = null;

                if (rb_strech_fit.IsChecked.GetValueOrDefault())
                    pinfo.content_fit_to_paper_int = 0;
                else if (rb_strech_fit_fill.IsChecked.GetValueOrDefault())
                    pinfo.content_fit_to_paper_int = 1;
                else
                    pinfo.content_fit_to_paper_int = 2;

                List<RadioButton> lst_rbitem = wp_align_rb_container.Children.Cast<RadioButton>().ToList();
                // First throws if no alignment radio is checked; the exception is caught by the
                // catch below.
                int idx = lst_rbitem.IndexOf(lst_rbitem.First(a => a.IsChecked.GetValueOrDefault()));

                // Reverses the load mapping. Example: index 5 gives ceil(6/3)-1 = 1 vertical and 5
                // % 3 = 2 horizontal; index 0 gives 0 and 0.
                double idx_ver = Math.Ceiling((idx + 1) / 3d) - 1;
                int idx_hor = idx % 3;

                pinfo.content_align_hor = (PAlignHor)idx_hor;
                pinfo.content_align_ver = (PAlignVer)idx_ver;

                // The UV mode is read even in the normal reader, so switching type does not lose
                // it.
                if (rb_uv_type_manual.IsChecked.GetValueOrDefault())
                    pinfo.uv_type = 0;
                else
                    pinfo.uv_type = 1;

            }
            catch (Exception exc)
            {
                Loger.error(exc);
            }
            return pinfo;
        }

        /// <summary>
        /// The cutting-service address from cb_cuter_addr is stored in printer_name, the same field
        /// the normal reader fills from the printer combo.
        /// </summary>
        private PrintParamInfo get_data_fromui_api()
        {
            PrintParamInfo pinfo = StaticTool.DeepCopy(cfginfo);
            try
            {
                pinfo.printer_name = StaticTool.ValStr(cb_cuter_addr.Text);
                pinfo.solu_name = tb_solu_name.Text;
                if (rb_printtype_normal.IsChecked.GetValueOrDefault())
                    pinfo.printer_type = 0;
                else if (rb_printtype_api.IsChecked.GetValueOrDefault())
                    pinfo.printer_type = 1;
                else if (rb_printtype_dnp.IsChecked.GetValueOrDefault())
                    pinfo.printer_type = 2;
                else if (rb_printtype_uv.IsChecked.GetValueOrDefault())
                    pinfo.printer_type = 3;
                else
                    pinfo.printer_type = -1;

                pinfo.api_token = tb_api_token.Text;
                pinfo.print_default_count = StaticTool.ValInt(tb_default_copy_api.Text);
                pinfo.print_max_count = StaticTool.ValInt(tb_max_copy_api.Text);

                pinfo.print_enable = cb_enable_print.IsChecked.GetValueOrDefault();
                pinfo.print_animation = cb_enable_print_animation.IsChecked.GetValueOrDefault();
                pinfo.print_whitebg = cb_enable_print_whitebg.IsChecked.GetValueOrDefault();
                pinfo.disable_dnp_sdk_cmd = cb_disable_dynamic_cut_dnp.IsChecked.GetValueOrDefault();
            }
            catch (Exception exc)
            {
                Loger.error(exc);
            }
            return pinfo;
        }

        private PrintParamInfo get_data_fromui_uv()
        {
            // Only the name, UV mode and the three print flags are taken from the form; everything else
            // stays as loaded.
            PrintParamInfo pinfo = StaticTool.DeepCopy(cfginfo);
            try
            {
                pinfo.solu_name = tb_solu_name.Text;
                if (rb_uv_type_manual.IsChecked.GetValueOrDefault())
                    pinfo.uv_type = 0;
                else
                    pinfo.uv_type = 1;
                
                // Fixed to 3 regardless of the radios, since this reader is only reached when the
                // UV radio is checked.
                pinfo.printer_type = 3;
                pinfo.print_enable = cb_enable_print.IsChecked.GetValueOrDefault();
                pinfo.print_animation = cb_enable_print_animation.IsChecked.GetValueOrDefault();
                pinfo.print_whitebg = cb_enable_print_whitebg.IsChecked.GetValueOrDefault();
            }
            catch (Exception exc)
            {
                Loger.error(exc);
            }
            return pinfo;
        }

        /// <summary>
        /// printer_name is not read here, so a DNP save keeps the printer name from the loaded
        /// scheme.
        /// </summary>
        private PrintParamInfo get_data_fromui_dnp()
        {
            PrintParamInfo pinfo = StaticTool.DeepCopy(cfginfo);
            try
            {

                pinfo.solu_name = tb_solu_name.Text;
                if (rb_printtype_normal.IsChecked.GetValueOrDefault())
                    pinfo.printer_type = 0;
                else if (rb_printtype_api.IsChecked.GetValueOrDefault())
                    pinfo.printer_type = 1;
                else if (rb_printtype_dnp.IsChecked.GetValueOrDefault())
                    pinfo.printer_type = 2;
                else if (rb_printtype_uv.IsChecked.GetValueOrDefault())
                    pinfo.printer_type = 3;
                else
                    pinfo.printer_type = -1;
                pinfo.print_enable = cb_enable_print.IsChecked.GetValueOrDefault();
                pinfo.print_animation = cb_enable_print_animation.IsChecked.GetValueOrDefault();
                pinfo.print_whitebg = cb_enable_print_whitebg.IsChecked.GetValueOrDefault();
                pinfo.disable_dnp_sdk_cmd = cb_disable_dynamic_cut_dnp.IsChecked.GetValueOrDefault();
            }
            catch (Exception exc)
            {
                Loger.error(exc);
            }
            return pinfo;
        }

        /// <summary>
        /// Save button. Only normal-printer settings go through DataCheck.IsValid, and an invalid
        /// result can still be saved if the user confirms. On success the list is reloaded with the
        /// saved id, other views are notified, the page closes, and a 300 ms toast is shown; on
        /// failure the page stays open.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            PrintParamInfo item = get_data_fromui();

            string err_msg = "";
            if (item.printer_type == 0 && !DataCheck.IsValid(item, out err_msg))
            {
                if (MessageBoxExt.Show(PepeLang.trans("当前设置无效：") + err_msg + PepeLang.trans("\r\n是否继续保存？"), PepeLang.trans("提醒"), MessageBoxButton.YesNo, MessageBoxImage.None) != MessageBoxResult.Yes)
                    return;
            }
            bool is_han = action_save(item);
            if (is_han)
            {
                action_refresh?.Invoke(item.id);
                MsgManager.PublishMsgAsyn(PubMsgType.SysDataChanged_Prt, new object[] { GlobalInfo.pho_group_set_prt });
                action_close?.Invoke();
                MessageBoxExt.ShowAutoClose(PepeLang.trans("保存成功！"), 300, false, "");
            }
            else
                MessageBoxExt.Show(PepeLang.trans("保存失败！"), "", MessageBoxButton.OK);
        }

        #region 关闭
        /// <summary>
        /// Invoked after a successful save or copy and by the cancel button; it may be null.
        /// </summary>
        public Action action_close { get; set; }
        #endregion

        #region 事件

        /// <summary>
        /// Closes without saving. Edits already written into cfginfo by the photo-type, NFC or
        /// watermark handlers are not reverted here.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            action_close?.Invoke();
        }

        #endregion
        #region 数据事件



        /// <summary>
        /// Opens a WinForms colour dialog seeded with the group's background colour. On OK it
        /// paints the clicked rectangle and stores the colour as the joined string from
        /// StaticTool.ToJoinStr.
        /// </summary>
        private void rt_cr_back_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PhoGroupInfo group = this.DataContext as PhoGroupInfo;

            System.Windows.Forms.ColorDialog cd = new WinForms.ColorDialog();
            cd.Color = StaticTool.ToColorGdi(group.cr_back);
            if (cd.ShowDialog() == WinForms.DialogResult.OK)
            {
                (sender as System.Windows.Shapes.Rectangle).Fill = StaticTool.ToBrush(StaticTool.ToJoinStr(cd.Color));
                //更新到实体
                group.cr_back = StaticTool.ToJoinStr(cd.Color);
            }
        }

        /// <summary>
        /// Same flow as rt_cr_back_MouseLeftButtonDown for the foreground colour; the sender is
        /// painted as a Rectangle.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            PhoGroupInfo group = this.DataContext as PhoGroupInfo;

            System.Windows.Forms.ColorDialog cd = new WinForms.ColorDialog();
            cd.Color = StaticTool.ToColorGdi(group.cr_fore);

            if (cd.ShowDialog() == WinForms.DialogResult.OK)
            {
                (sender as System.Windows.Shapes.Rectangle).Fill = StaticTool.ToBrush(StaticTool.ToJoinStr(cd.Color));
                //更新到实体
                group.cr_fore = StaticTool.ToJoinStr(cd.Color);
            }
        }

        /// <summary>
        /// Writes the chosen preset's width, height and units into the fields. The four change
        /// handlers are detached while writing so check_size does not re-pick the preset. Example:
        /// choosing custom writes 4×6, which check_size would resolve to id 1.
        /// </summary>
        private void cb_size_lst_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            PhoSizeType sizet = cb_size_lst.SelectedItem as PhoSizeType;
            if (sizet == null) return;

            cb_paper_wd_len.TextChanged -= cb_paper_wd_len_TextChanged;
            cb_paper_ht_len.TextChanged -= cb_paper_wd_len_TextChanged;
            cb_paper_wd_len_unit.SelectionChanged -= cb_paper_wd_len_unit_SelectionChanged;
            cb_paper_ht_len_unit.SelectionChanged -= cb_paper_wd_len_unit_SelectionChanged;

            cb_paper_wd_len.Text = StaticTool.ValStr(sizet.wd.len);
            cb_paper_ht_len.Text = StaticTool.ValStr(sizet.ht.len);
            cb_paper_wd_len_unit.SelectedItem = lst_unit_type.FirstOrDefault(a => a.type == sizet.wd.len_unit);
            cb_paper_ht_len_unit.SelectedItem = lst_unit_type.FirstOrDefault(a => a.type == sizet.ht.len_unit);

            cb_paper_wd_len.TextChanged += cb_paper_wd_len_TextChanged;
            cb_paper_ht_len.TextChanged += cb_paper_wd_len_TextChanged;
            cb_paper_wd_len_unit.SelectionChanged += cb_paper_wd_len_unit_SelectionChanged;
            cb_paper_ht_len_unit.SelectionChanged += cb_paper_wd_len_unit_SelectionChanged;
        }

        private void cb_paper_wd_len_TextChanged(object sender, TextChangedEventArgs e)
        {
            check_size();
        }

        /// <summary>
        /// After 100 ms, converts both typed dimensions to inches with SizeHelper.val_inch and
        /// selects the first preset whose width and height both match; otherwise it selects the
        /// custom entry. Matching depends on orientation: width 6 and height 4 match no preset and
        /// show custom. The selection handler is detached so the user's values are not overwritten.
        /// </summary>
        private void check_size()
        {
            StaticTool.begin_do_ui(this, () =>
            {
                float w_len = StaticTool.ValFlt(cb_paper_wd_len.Text);
                PUnitType w_unit_y = (cb_paper_wd_len_unit.SelectedItem as PhoSizeUnitType).type;
                SizeItem w_item = new SizeItem() { len = w_len, len_unit = w_unit_y };
                float h_len = StaticTool.ValFlt(cb_paper_ht_len.Text);
                PUnitType h_unit_y = (cb_paper_ht_len_unit.SelectedItem as PhoSizeUnitType).type;
                SizeItem h_item = new SizeItem() { len = h_len, len_unit = h_unit_y };
                PhoSizeType true_sizet = lst_size.FirstOrDefault(a =>
                    SizeHelper.val_inch(a.wd) == SizeHelper.val_inch(w_item)
                    && SizeHelper.val_inch(a.ht) == SizeHelper.val_inch(h_item));

                if (true_sizet == null)
                    true_sizet = lst_size.FirstOrDefault(a => a.desc.Contains("custom") || a.desc.Contains(PepeLang.trans("自定义")));

                cb_size_lst.SelectionChanged -= cb_size_lst_SelectionChanged;
                cb_size_lst.SelectedItem = true_sizet;
                cb_size_lst.SelectionChanged += cb_size_lst_SelectionChanged;
            }, 
            100);
        }

        /// <summary>
        /// A unit change also re-matches the preset, since the same length in another unit converts
        /// to different inches.
        /// </summary>
        private void cb_paper_wd_len_unit_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            check_size();
        }

        #endregion

        /// <summary>
        /// The ILoadItems member has an empty body, so calling it does nothing here.
        /// </summary>
        public void LoadItems()
        {
        }

        private void Border_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// After 100 ms, refills the add combo with the header entry at index 0, followed by
        /// translated names of the pho_type values not yet in itemctl's rows. Example: five types
        /// with two used gives the header plus three names. selectionChangeGo stays false while the
        /// items are cleared, added and selected, so none of this adds a type.
        /// </summary>
        private void update_photype_source()
        {
            StaticTool.begin_do_ui(this, () =>
            {
                List<PhoTypeInfo> lst_items = itemctl.ItemsSource as List<PhoTypeInfo>;


                List<pho_type> lst_remain = ((pho_type[])Enum.GetValues(typeof(pho_type))).Except(lst_items.Select(b => b.PhoType)).ToList();
                if (lst_remain.Count == 0)
                {
                    selectionChangeGo = false;
                    tb_add_new_photype.Items.Clear();
                    tb_add_new_photype.Items.Add(PepeLang.trans("+ 新增"));
                    tb_add_new_photype.SelectedIndex = 0;
                    selectionChangeGo = true;
                }
                else
                {
                    selectionChangeGo = false;
                    tb_add_new_photype.Items.Clear();
                    tb_add_new_photype.Items.Add(PepeLang.trans("+ 新增"));
                    foreach (pho_type item in lst_remain)
                    {
                        tb_add_new_photype.Items.Add(PepeLang.trans(StaticTool.GetEnumDescription(item)));
                    }
                    tb_add_new_photype.SelectedIndex = 0;
                    selectionChangeGo = true;
                }
            }, 100);
        }

        /// <summary>
        /// Adds the chosen type when the selected text equals a translated enum description. The
        /// header text matches none of them, so selecting it does nothing. The combo itself is
        /// refreshed later by DropDownClosed, which drops the added type from the choices.
        /// </summary>
        private void tb_add_new_photype_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!selectionChangeGo) return;
            StaticTool.begin_do_ui(this, () =>
            {
                if (tb_add_new_photype.SelectedItem != null)
                {
                    string sltstr = StaticTool.ValStr(tb_add_new_photype.SelectedItem);
                    var lst_phot = ((pho_type[])Enum.GetValues(typeof(pho_type))).Select(a => new PhoTypeItem<pho_type, string>(a, PepeLang.trans(StaticTool.GetEnumDescription(a)))).ToList();
                    if (lst_phot.Count == 0 || !lst_phot.Any(a => a.value == sltstr))
                    {
                        return;
                    }
                    // If two types share one translated description, the first enum value wins.
                    pho_type item = lst_phot.First(a => a.value == sltstr).key;
                    if (cfginfo.adapt_to_photypes == null)
                        cfginfo.adapt_to_photypes = new List<pho_type>();
                    cfginfo.adapt_to_photypes.Add(item);
                    set_valid_photype();
                }
            }, 0);
        }
        /// <summary>
        /// After confirmation, deletes through the host. Only on success does it remove the
        /// scheme's UV JSON (three tries, 500 ms apart) and the .png files in the UV folder whose
        /// file name contains the id. The file list is built on the UI thread and deleted on a
        /// background task, then the list reloads with no id. The page is not closed here.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            if (MessageBoxExt.Show(PepeLang.trans("数据删除后将不可恢复，是否继续？"), PepeLang.trans("删除确认"), MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                return;
            bool? is_han = action_del?.Invoke(cfginfo);
            if (!is_han.GetValueOrDefault())
            {
                MessageBoxExt.Show(PepeLang.trans("删除失败！"), "", MessageBoxButton.OK);
            }
            else
            {
                string file_name = AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\prtsolu-uv\" + cfginfo.id + ".json";
                if (File.Exists(file_name))
                    StaticTool.Try_Delete(file_name, 3, 500);

                string path_uv_img = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\prtsolu-uv";
                List<string> lst_to_del = Directory.Exists(path_uv_img) ? Directory.GetFiles(path_uv_img).Where(a => a.EndsWith(".png") && a.Split(new char[] { '\\' }).Last().Contains(cfginfo.id)).ToList() : new List<string>();
                Task.Run(() =>
                {
                    foreach (string item in lst_to_del)
                    {
                        StaticToolUv.Try_DeleteUv(item, 3, 500);
                    }
                });

                action_refresh("");
            }
        }

        /// <summary>
        /// Rebuilds the add combo once the dropdown closes, so a type that was just added
        /// disappears from the choices.
        /// </summary>
        private void tb_add_new_photype_DropDownClosed(object sender, EventArgs e)
        {
            update_photype_source();
        }

        /// <summary>
        /// Removes one photo type, named by the row's Tag through Enum.Parse, together with its
        /// sub-category entry, then rebuilds the rows. Handled stops the click from bubbling to
        /// enclosing elements.
        /// </summary>
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;

            string tag = StaticTool.ValStr((sender as Grid).Tag);
            pho_type item = (pho_type)Enum.Parse(typeof(pho_type), tag);
            if (cfginfo.adapt_to_photypes == null)
                cfginfo.adapt_to_photypes = new List<pho_type>();
            cfginfo.adapt_to_photypes.Remove(item);

            if (cfginfo.adapt_to_photypes_detail != null && cfginfo.adapt_to_photypes_detail.ContainsKey(item))
                cfginfo.adapt_to_photypes_detail.Remove(item);

            set_valid_photype();
        }

        /// <summary>
        /// 名称复制适用分类
        /// </summary>
        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            // An empty list shows a prompt instead of clearing the name. Otherwise the name
            // becomes the translated type names joined by "/" in list order, for example "A/B".
            if (cfginfo.adapt_to_photypes == null)
                cfginfo.adapt_to_photypes = new List<pho_type>();
            if (cfginfo.adapt_to_photypes.Count == 0)
            {
                MessageBoxExt.Show(PepeLang.trans("请先设置 “适用拍照类型” ！"), "", MessageBoxButton.OK);
                return;
            }
            tb_solu_name.Text = string.Join("/", cfginfo.adapt_to_photypes.Select(a => PepeLang.trans(StaticTool.GetEnumDescription(a))));
        }

        /// <summary>
        /// Copies the scheme as loaded, not the unsaved form values, under a new GUID and a name
        /// ending in the translated copy suffix. After a successful save it copies the UV JSON to
        /// the new id, creating the folder first; UV images are not copied. The list then reloads
        /// on the new id, other views are notified, and the page closes.
        /// </summary>
        private void btnCopySolu_Click(object sender, RoutedEventArgs e)
        {
            PrintParamInfo pinfo = StaticTool.DeepCopy(cfginfo);
            var oldid = pinfo.id;
            pinfo.id = Guid.NewGuid().ToString();
            pinfo.solu_name = pinfo.solu_name + "-" + PepeLang.trans("副本");
            bool is_han = action_save(pinfo);
            if (is_han)
            {
                string file_name_old = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\prtsolu-uv\\" + oldid + ".json";
                string file_name_new = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\prtsolu-uv\\" + pinfo.id + ".json";

                FileNameHelper.CheckDir(file_name_new);
                if (File.Exists(file_name_old))
                    File.Copy(file_name_old, file_name_new);

                action_refresh?.Invoke(pinfo.id);
                MsgManager.PublishMsgAsyn(PubMsgType.SysDataChanged_Prt, new object[] { GlobalInfo.pho_group_set_prt });
                action_close?.Invoke();
                MessageBoxExt.ShowAutoClose(PepeLang.trans("复制成功！"), 300, false, "");
            }
            else
                MessageBoxExt.Show(PepeLang.trans("保存失败！"), "", MessageBoxButton.OK);
        }

        /// <summary>
        /// The warning appears 200 ms after the box is checked; unchecking shows nothing.
        /// </summary>
        private void cb_enable_cut_Click(object sender, RoutedEventArgs e)
        {
            StaticTool.begin_do_ui(this, () =>
            {
                CheckBox cb = sender as CheckBox;
                if (cb.IsChecked.GetValueOrDefault())
                {
                    MessageBoxExt.Show(PepeLang.trans("该设置仅对DNP-DS620打印机有效；当禁用动态切割后，如果仍然需要切割，则使用打印机的自带驱动切割！"), PepeLang.trans("重要提醒"), MessageBoxButton.OK);
                }
            }, 200);
        }

        /// <summary>
        /// 测试打印
        /// </summary>
        private void btn_auto_name复制__C__Click(object sender, RoutedEventArgs e)
        {
            // Test print using the unsaved form values. It needs a printer name, a readable form
            // and a default count above zero. WinTestPrint supplies the file and cut type, and the
            // image is opened only to read its pixel size and is disposed at once. The print is
            // handed to StaticTool.do_thread_action, and the toast follows the hand-off. Errors
            // are logged.
            try
            {
                string printer = cb_lst_printer.Text;
                if (string.IsNullOrWhiteSpace(printer))
                {
                    MessageBoxExt.Show(PepeLang.trans("请先设置有效的打印机！"), "", MessageBoxButton.OK);
                    return;
                }

                PrintParamInfo pinfo = get_data_fromui();
                if (pinfo == null)
                {
                    MessageBoxExt.Show(PepeLang.trans("参数设置无效，请检查设置！"), "", MessageBoxButton.OK);
                    return;
                }

                if (pinfo.print_default_count <= 0)
                {
                    MessageBoxExt.Show(PepeLang.trans("请设置有效的默认打印数量！"), "", MessageBoxButton.OK);
                    return;
                }

                WinTestPrint win = new WinTestPrint(true);
                if (win.ShowDialog() != true) return;
                string fname = win.set_pinfo.PrtFile;

                var img_temp = System.Drawing.Image.FromFile(fname);
                System.Drawing.Size size = img_temp.Size;
                img_temp.Dispose();

                int pcount = pinfo.print_default_count;
                int template_wd = size.Width;
                int template_ht = size.Height;
                int cut_type = win.set_pinfo.CutType;

                bool isClient = true;
                StaticTool.do_thread_action(this, () =>
                {
                    PrintPool.do_print(null, fname, pcount, template_wd, template_ht, pinfo, cut_type, isClient, false);
                }, 0);

                MessageBoxExt.ShowAutoClose(PepeLang.trans("成功发送了打印！"), 300, false, "");
            }
            catch (Exception exc)
            {
                Loger.error(exc);
            }
        }

        /// <summary>
        /// Changing the printer type switches the panels after 200 ms, then saves the form straight
        /// away and notifies other views, without waiting for the Save button.
        /// </summary>
        private void rb_printtype_normal_Checked(object sender, RoutedEventArgs e)
        {
            set_set_visible(() =>
            {
                action_save(get_data_fromui());
                MsgManager.PublishMsgAsyn(PubMsgType.SysDataChanged_Prt, new object[] { GlobalInfo.pho_group_set_prt });
            });
        }
        /// <summary>
        /// After 200 ms, shows the panel for the checked type. DNP, or no type, hides all three
        /// panels. For UV, only the sub-control that matches cfginfo.uv_type is created. The
        /// callback runs last, after the visibility change.
        /// </summary>
        private void set_set_visible(Action callback = null)
        {
            StaticTool.begin_do_ui(this, () =>
            {
                if (rb_printtype_normal.IsChecked.GetValueOrDefault())
                {
                    cv_set_normal.Visibility = Visibility.Visible;
                    cv_set_api.Visibility = Visibility.Collapsed;
                    cv_set_uv.Visibility = Visibility.Collapsed;
                }
                else if (rb_printtype_api.IsChecked.GetValueOrDefault())
                {
                    cv_set_normal.Visibility = Visibility.Collapsed;
                    cv_set_api.Visibility = Visibility.Visible;
                    cv_set_uv.Visibility = Visibility.Collapsed;
                }
                else if (rb_printtype_uv.IsChecked.GetValueOrDefault())
                {
                    cv_set_normal.Visibility = Visibility.Collapsed;
                    cv_set_api.Visibility = Visibility.Collapsed;
                    cv_set_uv.Visibility = Visibility.Visible;
                    if (cfginfo.uv_type == 0)
                        check_init_uv_manual();
                    else
                        check_init_uv_auto();

                }
                else
                {
                    cv_set_normal.Visibility = Visibility.Collapsed;
                    cv_set_api.Visibility = Visibility.Collapsed;
                    cv_set_uv.Visibility = Visibility.Collapsed;

                }

                callback?.Invoke();
            }, 200);

        }

        /// <summary>
        /// Only fills the path box; get_data_fromui_normal stores it at the next save.
        /// </summary>
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            WinForms.OpenFileDialog dlg = new WinForms.OpenFileDialog();
            dlg.Title = PepeLang.trans("打开");
            if (dlg.ShowDialog() == WinForms.DialogResult.OK)
            {
                tb_print_fore_img.Text = dlg.FileName;
            }
        }

        /// <summary>
        /// API test print: requires the service address and token, then follows the same steps as
        /// the normal test print. printer_type is forced to 1 on the copy, so the job goes through
        /// the API route whichever type radio is checked.
        /// </summary>
        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            try
            {
                string printer = cb_cuter_addr.Text;
                if (string.IsNullOrWhiteSpace(printer))
                {
                    MessageBoxExt.Show(PepeLang.trans("请先设置有效的 切割服务地址！"), "", MessageBoxButton.OK);
                    return;
                }
                string token = tb_api_token.Text;
                if (string.IsNullOrWhiteSpace(token))
                {
                    MessageBoxExt.Show(PepeLang.trans("请先设置有效的 API Token！"), "", MessageBoxButton.OK);
                    return;
                }

                PrintParamInfo pinfo = get_data_fromui();
                if (pinfo == null)
                {
                    MessageBoxExt.Show(PepeLang.trans("参数设置无效，请检查设置！"), "", MessageBoxButton.OK);
                    return;
                }

                if (pinfo.print_default_count <= 0)
                {
                    MessageBoxExt.Show(PepeLang.trans("请设置有效的默认打印数量！"), "", MessageBoxButton.OK);
                    return;
                }

                WinTestPrintApi win = new WinTestPrintApi(true);
                if (win.ShowDialog() != true) return;
                string fname = win.set_pinfo.PrtFile;

                var img_temp = System.Drawing.Image.FromFile(fname);
                System.Drawing.Size size = img_temp.Size;
                img_temp.Dispose();

                int pcount = pinfo.print_default_count;
                int template_wd = size.Width;
                int template_ht = size.Height;
                int cut_type = win.set_pinfo.CutType;

                bool isClient = true;

                pinfo.printer_type = 1;

                StaticTool.do_thread_action(this, () =>
                {
                    PrintPool.do_print(null, fname, pcount, template_wd, template_ht, pinfo, cut_type, isClient, false);
                }, 0);

                MessageBoxExt.ShowAutoClose(PepeLang.trans("成功发送了打印！"), 300, false, "");
            }
            catch (Exception exc)
            {
                Loger.error(exc);
            }
        }

        /// <summary>
        /// The NFC dialog is seeded from cfginfo, and its callback writes the result straight into
        /// cfginfo; it is stored at the next save through the deep copy.
        /// </summary>
        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            NFCControl NFCDevice = new NFCControl();
            NFCDevice.UsingNFC = cfginfo.print_NFC;
            NFCDevice.Device_Name = cfginfo.NFC_Device;
            NFCDevice.eventhandle += () =>
            {
                cfginfo.print_NFC = NFCDevice.UsingNFC;
                cfginfo.NFC_Device = NFCDevice.Device_Name;
            };
            NFCDevice.ShowDialog();
        }

        /// <summary>
        /// Same pattern as NFC for the watermark; WaterMarkOvcoat is read back from the dialog but
        /// is not seeded into it.
        /// </summary>
        private void Button_Click_7(object sender, RoutedEventArgs e)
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

        /// <summary>
        /// Opens a non-modal window owned by the main window, so this page stays usable.
        /// </summary>
        private void Button_Click_8(object sender, RoutedEventArgs e)
        {
            WinSimple_Manual win = new WinSimple_Manual();
            win.Owner = Application.Current.MainWindow;
            win.Show();
        }

        /// <summary>
        /// Opens the colour-processing window on this scheme's config file as a modal dialog, then
        /// refreshes the badge count; errors are logged.
        /// </summary>
        private void Button_Click_9(object sender, RoutedEventArgs e)
        {
            try
            {
                string cfg_file = ColorSettingsManager.CfgFileByPrtSoluId(cfginfo.id);
                new WinImgProcess(cfg_file).ShowDialog();

                RefreshColorCount();
            }
            catch (Exception exc)
            {
                Loger.error(exc);
            }
        }
        /// <summary>
        /// The badge shows the count from ColorSettingsManager and is visible only when that count
        /// is above zero.
        /// </summary>
        private void RefreshColorCount()
        {
            try
            {
                int cou = ColorSettingsManager.IsNeedProcessByPrtSoluId(cfginfo.id);
                tb_color_count.Text = cou.ToString();
                if (cou > 0)
                    bd_color_count.Visibility = Visibility.Visible;
                else
                    bd_color_count.Visibility = Visibility.Collapsed;
            }
            catch (Exception exc)
            {
                Loger.error(exc);
            }
        }

        /// <summary>
        /// Opens the button's context menu on a normal click, placed against the button.
        /// </summary>
        private void Button_Click_10(object sender, RoutedEventArgs e)
        {
            if (sender is Button fe && fe.ContextMenu != null)
            {
                fe.ContextMenu.PlacementTarget = fe;
                fe.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Applies the simple layout first and the detail layout 300 ms later; the two differ only
        /// in the four detail button rows.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (is_common)
            {
                set_to_simple_common();
                StaticTool.begin_do_ui(this, set_to_detail_common, 300);
            }
            else
            {
                set_to_simple_normal();
                StaticTool.begin_do_ui(this, set_to_detail_normal, 300);
            }
        }

        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs in the preview phase, so the switch can be cancelled before the radio changes;
        /// clicking the mode that is already active does nothing. The prompt names the target mode,
        /// and declining sets Handled to block the click. On Yes, after 50 ms, it flips the radios,
        /// shows the matching panel, saves and notifies. It then disables UV in the old mode's
        /// control and triggers a delayed save with -1 in the other control.
        /// </summary>
        private async void rb_uv_type_manual_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            bool is_manual = rb_uv_type_manual.IsChecked.GetValueOrDefault();
            if (is_manual && sender == rb_uv_type_manual || (!is_manual && sender == rb_uv_type_auto))
                return;
            if (System.Windows.MessageBox.Show(PepeLang.trans_fmt("您即将更换为 {0} 打印模式，更换后需要重新配置UV打印机参数，\r\n是否确认更换？", PepeLang.trans(is_manual ? "自动" : "手动")),
                PepeLang.trans("更换提醒"), MessageBoxButton.YesNo) != MessageBoxResult.Yes)
            {
                e.Handled = true;
                return;
            }
            await StaticTool.begin_do_ui(this, () =>
            {
                try
                {
                    //更改ui显示
                    if (rb_uv_type_manual.IsChecked.GetValueOrDefault())
                        rb_uv_type_auto.IsChecked = true;
                    else
                        rb_uv_type_manual.IsChecked = true;
                    
                    load_uv_ui();
                    action_save(get_data_fromui());
                    MsgManager.PublishMsgAsyn(PubMsgType.SysDataChanged_Prt, new object[] { GlobalInfo.pho_group_set_prt });
                    if (is_manual)
                    {
                        if (uc_simple_manual != null)
                            uc_simple_manual.DisableUv();
                        if (uc_simple_auto != null)
                            uc_simple_auto.TriggerDelaySave(-1);
                    }
                    else
                    {
                        if (uc_simple_auto != null)
                            uc_simple_auto.DisableUv();
                        if (uc_simple_manual != null)
                            uc_simple_manual.TriggerDelaySave(-1);
                    }

                }
                catch (Exception exc)
                {
                    Loger.error(exc);
                }

            }, 50);
        }

        /// <summary>
        /// Shows the control for the checked UV mode and hides the other. An existing control
        /// reloads through LoadAll(false) after 20 ms; a missing one is created instead, and no
        /// LoadAll call is made on it here.
        /// </summary>
        private void load_uv_ui()
        {
            if (rb_uv_type_manual.IsChecked.GetValueOrDefault())
            {
                if (uc_simple_manual != null)
                    uc_simple_manual.Visibility = Visibility.Visible;
                if (uc_simple_auto != null)
                    uc_simple_auto.Visibility = Visibility.Collapsed;
                if (uc_simple_manual != null)
                {
                    StaticTool.begin_do_ui(this, () =>
                    {
                        uc_simple_manual.LoadAll(false);
                    }, 20);
                }
                else
                    check_init_uv_manual();
            }
            else
            {
                if (uc_simple_manual != null)
                    uc_simple_manual.Visibility = Visibility.Collapsed;
                if (uc_simple_auto != null)
                    uc_simple_auto.Visibility = Visibility.Visible;
                if (uc_simple_auto != null)
                    StaticTool.begin_do_ui(this, () =>
                    {
                        uc_simple_auto.LoadAll(false);
                    }, 20);
                else
                    check_init_uv_auto();
            }
        }

        /// <summary>
        /// Edits the sub-categories for the clicked photo-type row on curr_printparaminfo; when
        /// none are set yet, the user is asked first. After OK, the row's count is reset to "0",
        /// then set to the stored array length for that type when one exists.
        /// </summary>
        private void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            if (curr_printparaminfo.adapt_to_photypes_detail == null || curr_printparaminfo.adapt_to_photypes_detail.Count == 0)
            {
                if (System.Windows.MessageBox.Show(PepeLang.trans("未指定适用的小分类，是否现在指定？"),
                PepeLang.trans("设置提醒"), MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                    return;
            }
            var sender_fe = sender as FrameworkElement;
            var model = sender_fe.DataContext as PhoTypeInfo;
            Win_SltPrtCatDetail win = new Win_SltPrtCatDetail(curr_printparaminfo, model);
            if (win.ShowDialog() == true)
            {
                model.Cat2Count = "0";
                if (curr_printparaminfo.adapt_to_photypes_detail != null && curr_printparaminfo.adapt_to_photypes_detail.ContainsKey(model.PhoType))
                {
                    model.Cat2Count = curr_printparaminfo.adapt_to_photypes_detail[model.PhoType].Length.ToString();
                }
            }


        }
    }
}
