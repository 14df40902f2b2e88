/*
 * Shows one print profile and its sub-profiles as a stack of item views in a single Grid, and
 * routes the items' actions to the owner's delegates or to local handlers. Do_LoadItems reads the
 * saved profile list, keeps the profiles in the current profile's group, builds and wires one item
 * per profile, then reveals only the selected profile's details. When the selection changes, items
 * stay in the layout and are shifted off-screen or back by a translate transform. Adding a
 * sub-profile or saving all items goes through action_save and, on success, rebuilds the views by
 * calling Do_LoadItems again.
 */
using Demo.BadgePrint.WPF;
using Newtonsoft.Json;
using OpenCvSharp;
using PhotoApp.Enums;
using PhotoApp.Pages;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using static PhotoApp.Pages.Page_Set_Print_Item2_Container;

namespace PhotoApp.Pages
{
    /// <summary>
    /// 定义方案组页面
    /// </summary>
    public partial class Page_Set_Print_Item2_Container : Grid, IClose, ILoadItems
    {
        public Action action_close { get; set; }
        /// <summary>
        /// Set by the owner before loading, since each load copies these into the item views;
        /// action_save reports success as a bool and also saves new and bulk-saved profiles.
        /// </summary>
        internal Func<PrintParamInfo, bool> action_del;
        internal Func<string, List<PrintParamInfo>> action_refresh;
        internal Func<PrintParamInfo, bool> action_save;

        bool is_common = false;
        UC_Simple_Manual uc_simple_manual = null;
        UC_Simple_Auto uc_simple_auto = null;
        PrintParamInfo curr_printparaminfo = null;

        /// <summary>
        /// Maps each profile id to its item view, cleared and refilled on every load; with
        /// duplicate ids the later item replaces the earlier here while both stay in Children.
        /// </summary>
        Dictionary<string, Page_Set_Print_Item2> id_setitem_dict = new Dictionary<string, Page_Set_Print_Item2>();

        bool enable_focus_animation = false;

        public Page_Set_Print_Item2_Container(PrintParamInfo printparaminfo, bool is_common, bool p_enable_focus_animation = false)
        {
            this.enable_focus_animation = p_enable_focus_animation;
            this.is_common = is_common;
            this.curr_printparaminfo = printparaminfo;
            InitializeComponent();
        }

        public void LoadItems()
        {
            Do_LoadItems();
        }

        public void Do_LoadItems(string sltid = "")
        {
            List<PrintParamInfo> list = LocalCfgGetter.GetCfg_Printer_List(GlobalInfo.file_localsett_printer);
            // A missing config yields null, which is treated as an empty profile list.
            if (list == null)
            {
                list = new List<PrintParamInfo>();
            }
            //清理方案组
            id_setitem_dict.Clear();
            // Children are cleared along with the dictionary, otherwise a reload would stack new
            // views on top of the old ones.
            this.Children.Clear();
            //过滤同组idgroupid方案
            List<PrintParamInfo> filter_list = list.Where(is_in_curr_group).ToList();
            // With no requested selection the group's first profile is selected, so the filtered
            // list must not be empty at this point.
            if (string.IsNullOrWhiteSpace(sltid)) sltid = filter_list.First().id;
            foreach (PrintParamInfo pinfo in filter_list)
            {
                // Only the selected item gets the focus animation, and only while the flag is
                // still set.
                Page_Set_Print_Item2 item = new Page_Set_Print_Item2(filter_list, pinfo, sltid, is_common, enable_focus_animation && pinfo.id == sltid);
                item.AddNewPrintChild = new Action<string>(AddNewPrintChild);
                item.action_del = action_del;
                item.action_close = action_close;
                item.action_save = action_save_local;
                item.action_saveall = action_save_localall;
                item.action_copy = action_save;
                item.action_refresh = action_refresh;
                item.action_sltchild = action_sltchild;
                item.action_childenable_changed = action_childenable_changed;
                // Both parts start shifted off-screen, and the lines after the loop reveal only
                // the ones to show.
                vitrual_hide(item.groupbox_soluname);
                vitrual_hide(item.grid_setdetail);
                this.Children.Add(item);
                id_setitem_dict[pinfo.id] = item;
                // Disabled sub-profiles are dimmed to 40% opacity rather than hidden.
                if (pinfo.child_enable) item.grid_setdetail.Opacity = 1; else item.grid_setdetail.Opacity = 0.4;
            }
            enable_focus_animation = false;// 防止再次调用时，还写入了true,再取消。（为了交互体验，刷新体验）
            Page_Set_Print_Item2 item0 = id_setitem_dict.Values.First();
            // sltid must be a profile id in this group or this indexer throws; a new id from
            // AddNewPrintChild is found because its group_id points to this group's profile.
            Page_Set_Print_Item2 selectedItem = id_setitem_dict[sltid];
            vitrual_show(selectedItem.grid_setdetail);
            // The name box is shown only on the first dictionary entry, so it appears once for the
            // whole group.
            vitrual_show(item0.groupbox_soluname);
        }

        private bool is_in_curr_group(PrintParamInfo pinfo)
        {
            // A profile belongs to the group if it is the group's own profile or a child whose
            // group_id refers to it.
            return pinfo.group_id == curr_printparaminfo.id || pinfo.id == curr_printparaminfo.id;
        }

        private void vitrual_show(FrameworkElement fe)
        {
            fe.RenderTransform = new TranslateTransform() { X = 0 };
        }
        private void vitrual_hide(FrameworkElement fe)
        {
            // Shifting by 100000 units moves the element out of view but leaves it in the layout
            // with its Visibility unchanged.
            fe.RenderTransform = new TranslateTransform() { X = 100000 };
        }

        private void action_sltchild(PrintParamInfo pinfo)
        {
            try
            {
                string curr_id = pinfo.id;
                foreach (KeyValuePair<string, Page_Set_Print_Item2> p in id_setitem_dict)
                {
                    // Only an exact id match is shown and every other item is hidden, so at most
                    // one detail panel is on-screen.
                    if (p.Key == curr_id)
                    {
                        vitrual_show(p.Value.grid_setdetail);
                    }
                    else
                    {
                        vitrual_hide(p.Value.grid_setdetail);
                    }
                }
            }
            catch (Exception e)
            {
                Loger.error(e);
            }
        }
        private void action_childenable_changed(PrintParamInfo pinfo)
        {
            try
            {
                foreach (KeyValuePair<string, Page_Set_Print_Item2> p in id_setitem_dict)
                {
                    if (p.Key != pinfo.id) continue;
                    if (pinfo.child_enable) p.Value.grid_setdetail.Opacity = 1; else p.Value.grid_setdetail.Opacity = 0.4;
                }
            }
            catch (Exception e)
            {
                Loger.error(e);
            }
        }

        /// <summary>
        /// Adds a sub-profile to this group: a copy of the group's profile under the new id, saved
        /// through the owner, then the group is reloaded with the new one selected.
        /// </summary>
        private void AddNewPrintChild(string newid)
        {
            var child = StaticTool.DeepCopy<PrintParamInfo>(curr_printparaminfo);
            child.id = newid;
            // Setting group_id to the parent's id is what lets is_in_curr_group include the copy
            // on reload.
            child.group_id = curr_printparaminfo.id;
            if (this.action_save.Invoke(child))
                Do_LoadItems(newid);
        }

        private bool action_save_local(PrintParamInfo pinfo, bool tip = true)
        {
            // Adapts the item's two-argument save delegate to the owner's one-argument save.
            return this.action_save.Invoke(pinfo);
        }
        private bool action_save_localall(PrintParamInfo pinfo, bool tip = true)
        {
            try
            {
                int sucount = 0;
                int facount = 0;
                string curr_id = "";
                foreach (KeyValuePair<string, Page_Set_Print_Item2> p in id_setitem_dict)
                {
                    // Each view's current UI state is read, so edits in every item are saved, not
                    // only in the one shown.
                    PrintParamInfo pinfo2 = p.Value.get_data_fromui();
                    bool ok = this.action_save.Invoke(pinfo2);
                    if (ok) sucount++; else facount++;
                    if (p.Value.Visibility == Visibility.Visible) curr_id = p.Key;
                }
                // Success needs at least one save and no failure: with three items, two saved and
                // one failed reports failure, and the two already saved stay saved.
                if (sucount > 0 && facount == 0)
                {
                    // Reloads, tells other listeners that printer settings changed, then closes;
                    // the success tip appears only when tip is true.
                    Do_LoadItems(curr_id);
                    MsgManager.PublishMsgAsyn(PubMsgType.SysDataChanged_Prt, GlobalInfo.pho_group_set_prt);
                    action_close?.Invoke();
                    if (tip) MessageBoxExt.ShowAutoClose(PepeLang.trans("保存成功！"));
                    return true;
                }
                else
                {
                    MessageBoxExt.Show(PepeLang.trans("保存失败！"));
                    return false;
                }
            }
            catch (Exception e)
            {
                // Any exception is logged and counts as a failed save, with no message box.
                Loger.error(e);
                return false;
            }
        }

    }

}
