/*
 * Lists the printer profiles stored in the printer settings file as radio buttons and shows an
 * editor panel for the one that is picked. Loading, adding, deleting and saving each reread or
 * rewrite the whole list, then set both cfginfo and GlobalInfo.pho_group_set_prt, so the page and
 * the rest of the app share one current list. A profile whose group_id equals another profile's id
 * is a sub-profile: it gets no radio button, and choosing it checks its parent's button instead.
 * Editor panels are built once per profile id and call back into this page to delete, save or
 * reload.
 */
using PhotoApp.Pages;
using PhotoApp.Tool;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PhotoApp.Pages
{
    /// <summary>
    /// Page_Set_Print_List.xaml 的交互逻辑
    /// </summary>
    public partial class Page_Set_Print_List : UserControl
    {

        /// <summary>
        /// Only the first editor panel built receives this flag; show_print_item then resets it to
        /// false, so later panels open without the focus animation.
        /// </summary>
        private bool enable_focus_animation = false;
        public Page_Set_Print_List(bool p_enable_focus_animation = false)
        {
            this.enable_focus_animation = p_enable_focus_animation;
            InitializeComponent();
             

            PepeLang.trans(gridroot);

            this.Loaded += Page_Set_Print_List_Loaded;
        }

        private void Page_Set_Print_List_Loaded(object sender, RoutedEventArgs e)
        {
            StaticTool.do_thread_from_pool(this, () =>
            {
                refresh_soluu_lst("");
            }, 200);

        }

        /// <summary>
        /// Last profile list loaded or saved. It is null until the first load succeeds, and
        /// show_print_item clears the panel while it is null.
        /// </summary>
        List<PrintParamInfo> cfginfo = null;
        /// <summary>
        /// Editor panels cached by profile id, so a profile's panel is reused on later selections
        /// instead of rebuilt.
        /// </summary>
        Dictionary<string, Page_Set_Print_Item2_Container> id_printuiitem_dict = new Dictionary<string, Page_Set_Print_Item2_Container>();
        private void RadioButton_Checked(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Adds a profile, reloads the list from the file and selects the new entry. The new item
        /// is looked up again by id so that the object shown is the one now held in cfginfo.
        /// </summary>
        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var itemnew = do_add_newsolu();

            if (itemnew != null)
            {
                // refresh_soluu_lst returns cfginfo, which stays null if no load has ever
                // succeeded; in that case nothing more is done.
                var lst= refresh_soluu_lst(""); if (lst == null) return;
                itemnew = lst.FirstOrDefault(a => a.id == itemnew.id);
                if (itemnew == null) return;

                StaticTool.begin_do_ui(this, () =>
                {
                    var rbnew = spcontainer.Children.Cast<RadioButton>().FirstOrDefault(a => (a.Tag as PrintParamInfo).id == itemnew.id);
                    if (rbnew != null)
                    {
                        rbnew.IsChecked = true;
                    }
                    
                    this.show_print_item(itemnew); 
                }, 0);
            }
        }

        /// <summary>
        /// Adds a new top-level print profile, named after its place in the list, and saves the
        /// list; null when the save fails.
        /// </summary>
        PrintParamInfo do_add_newsolu()
        {
            var list = LocalCfgGetter.GetCfg_Printer_List(GlobalInfo.file_localsett_printer);
            // With two profiles already stored, the new one is named with the translated label
            // followed by 3.
            var itemnew = new PrintParamInfo() { id = Guid.NewGuid().ToString(), solu_name = PepeLang.trans("打印方案") + (list.Count + 1) };
            list.Add(itemnew);
            return save_printer_list(list) ? itemnew : null;
        }

        /// <summary>Deletes the profile, with its sub-profiles when it heads a group, and saves the list.</summary>
        bool do_del_newsolu(PrintParamInfo pinfo)
        {
            var list = LocalCfgGetter.GetCfg_Printer_List(GlobalInfo.file_localsett_printer);
            // Matching on id or group_id removes a group head together with every profile whose
            // group_id points at it.
            list.RemoveAll(a => a.id == pinfo.id || a.group_id == pinfo.id);
            return save_printer_list(list);
        }

        /// <summary>Puts the profile in place of the one with its id (or adds it) and saves the list.</summary>
        bool do_save_solu(PrintParamInfo pinfo)
        {
            var list = LocalCfgGetter.GetCfg_Printer_List(GlobalInfo.file_localsett_printer);
            int idx = list.FindIndex(a => a.id == pinfo.id);
            if (idx >= 0) list[idx] = pinfo; else list.Add(pinfo);
            return save_printer_list(list);
        }

        /// <summary>
        /// Writes the profiles to the printer file, encrypted like LocalCfgGetter.Save (what
        /// GetCfg_Printer_List reads), and makes them the current settings.
        /// </summary>
        bool save_printer_list(List<PrintParamInfo> list)
        {
            try
            {
                var strinfo = Newtonsoft.Json.JsonConvert.SerializeObject(list);
                System.IO.File.WriteAllText(GlobalInfo.file_localsett_printer, strinfo.get_enc_data_str());
                // Updating cfginfo here keeps show_print_item's lookups in step with the file
                // without a reload, although the radio buttons are not rebuilt.
                cfginfo = list;
                GlobalInfo.pho_group_set_prt = list;
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the radio buttons from the file and shows the profile with id sltid; an empty
        /// or unknown id falls back to the first profile. Returns the list it used, or an empty
        /// list if something outside the load throws.
        /// </summary>
        List<PrintParamInfo> refresh_soluu_lst(string sltid)
        {
            try
            {
                // A failed load is only logged, and cfginfo keeps whatever list it held before,
                // possibly null.
                try
                {
                    cfginfo = LocalCfgGetter.GetCfg_Printer_List(GlobalInfo.file_localsett_printer);
                    GlobalInfo.pho_group_set_prt = cfginfo;
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }

                StaticTool.begin_do_ui(this, () =>
                {
                    spcontainer.Children.Clear();
                    if (cfginfo != null)
                    {
                        foreach (var item in cfginfo)
                        {
                            // Skips sub-profiles. With A (id "1") and B (group_id "1"), only A
                            // gets a button.
                            if (cfginfo.Any(a => a != item && item.group_id == a.id)) continue;

                            var rbnew = new RadioButton()
                            {
                                Content = PepeLang.trans(item.solu_name),
                                GroupName = "gpphotype",
                                Tag = item
                            };

                            spcontainer.Children.Add(rbnew);
                            rbnew.Click += Rbnew_Click;
                        }

                        var sltitem = cfginfo.FirstOrDefault(a => a.id == sltid);
                        // For a profile in a group, the selection moves to the first profile in
                        // list order with the same group_id, which may be the profile itself.
                        if (sltitem != null && !string.IsNullOrWhiteSpace(sltitem.group_id))
                            sltitem = cfginfo.FirstOrDefault(a => a.group_id == sltitem.group_id);

                        if (sltitem == null)
                            sltitem = cfginfo.FirstOrDefault();

                        this.show_print_item(sltitem);
                    }

                }, 0);

                return cfginfo;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return new List<PrintParamInfo>();
            }
        }
        private void Rbnew_Click(object sender, RoutedEventArgs e)
        {
            var pinfo = (sender as RadioButton).Tag as PrintParamInfo;
            this.show_print_item(pinfo);
        }

        /// <summary>
        /// Checks the radio button for pinfo, or for its group head, and puts pinfo's cached panel
        /// into cc. Picking a sub-profile checks its parent but leaves cc as it was. A pinfo
        /// missing from cfginfo clears cc.
        /// </summary>
        private void show_print_item(PrintParamInfo pinfo)
        {
            if (pinfo == null || cfginfo == null)
            {
                cc.Content = null;
            }
            else
            {
                var sltitem = cfginfo.FirstOrDefault(a => a.id == pinfo.id);
                if (sltitem == null)
                {
                    cc.Content = null;
                }
                else if (cfginfo.Any())
                {
                    // Only the profile at index 0 is passed to a new panel as the first one: with
                    // profiles [A, B], A gets true and B gets false.
                    bool is_firstcommon = cfginfo.IndexOf(sltitem) == 0;
                    StaticTool.begin_do_ui(this, () =>
                    {
                        {
                            var tbcheck = this.spcontainer.Children.Cast<RadioButton>().FirstOrDefault(a => (a.Tag as PrintParamInfo).id == sltitem.id);
                            if (tbcheck == null)
                            {
                                // 如果是子方案则选择父方案
                                tbcheck = this.spcontainer.Children.Cast<RadioButton>().FirstOrDefault(a => (a.Tag as PrintParamInfo).id == sltitem.group_id);
                            }

                            if (tbcheck != null)
                            {
                                tbcheck.IsChecked = true;
                            }
                        }

                        {
                            // This is looked up again by sltitem's own id. A match means pinfo is
                            // top-level, so only top-level profiles reach the panel code below.
                            var tbcheck = this.spcontainer.Children.Cast<RadioButton>().FirstOrDefault(a => (a.Tag as PrintParamInfo).id == sltitem.id);

                            if (tbcheck != null)
                            {
                                if (!id_printuiitem_dict.ContainsKey(pinfo.id))
                                {
                                    var itemnew = new Page_Set_Print_Item2_Container(pinfo, is_firstcommon, enable_focus_animation)
                                    {
                                        Margin = new Thickness(0, -20, 0, 0)
                                    };
                                    enable_focus_animation = false;
                                    id_printuiitem_dict[pinfo.id] = itemnew;

                                    // The panel's delete, refresh and save callbacks are this
                                    // page's list methods, so edits made in the panel rewrite the
                                    // whole file.
                                    itemnew.action_del = (do_del_newsolu);
                                    itemnew.action_refresh = refresh_soluu_lst;
                                    itemnew.action_save = do_save_solu;
                                }

                                cc.Content = id_printuiitem_dict[pinfo.id];
                                // DataContext is reset to the pinfo passed in on every showing, so
                                // a cached panel binds to the latest object for that id.
                                id_printuiitem_dict[pinfo.id].DataContext = pinfo;

                                // isCommon is recomputed from the current list each time, since
                                // additions or deletions can change which profile sits first.
                                pinfo.isCommon = cfginfo.Select(a => a.id).ToList().IndexOf(pinfo.id) == 0;

                                (id_printuiitem_dict[pinfo.id] as ILoadItems).LoadItems();
                            }
                        }
                    }, 50);
                }
            }
        }
    }
}
