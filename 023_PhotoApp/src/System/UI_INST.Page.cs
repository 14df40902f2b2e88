using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using PhotoApp;

namespace System
{
    public static partial class UI_INST
    {
        /// <summary>The item property the show/hide calls set (uiitem_base.visible).</summary>
        private static readonly PropertyInfo p_visible = typeof(uiitem_base).GetProperty("visible");

        /// <summary>Pages (by uicode) whose first showing has been taken (IsFirstTime).</summary>
        private static readonly HashSet<string> first_time_taken_codes = new HashSet<string>();

        /// <summary>
        /// Gives a page element the click and visibility handlers an element gets when it is built
        /// (SetFeWhenCreate), once: goto_page calls it before the page is shown.
        /// </summary>
        internal static void register_ui_item_event(FrameworkElement fe)
        {
            if (fe == null) return;
            var s = fe.DataContext as uiitem_base;
            if (s != null && StaticTool.ValStr(s.ext_1) != "enable-multi-click")
            {
                fe.MouseLeftButtonDown -= Uc_MouseLeftButtonDown;
                fe.MouseLeftButtonDown += Uc_MouseLeftButtonDown;
            }
            fe.IsVisibleChanged -= Fe_IsVisibleChanged;
            fe.IsVisibleChanged += Fe_IsVisibleChanged;
        }

        /// <summary>
        /// Builds the views of the page's child items (ele_childs of the item with this uicode) into
        /// the page element's panel; children already in it stay.
        /// </summary>
        internal static void load_uc_Children(FrameworkElement fe, string uicode)
        {
            var panel = fe as Panel;
            var item = uicode?.GetItem();
            if (panel == null || item?.ele_childs == null) return;
            foreach (var child in item.ele_childs)
            {
                var view = Refresh_View_Wpf(child);
                if (view == null || panel.Children.Contains(view)) continue;
                (VisualTreeHelper.GetParent(view) as Panel)?.Children.Remove(view);
                panel.Children.Add(view);
            }
        }

        /// <summary>
        /// True the first time a page (the targeted item's uicode, else the element's item) is
        /// asked for; isInit takes that first time, so later calls give false.
        /// </summary>
        internal static bool IsFirstTime(FrameworkElement fe, uiitem_base ui_item_targeted = null, bool isInit = false)
        {
            var code = ui_item_targeted?.uicode ?? (fe?.DataContext as uiitem_base)?.uicode ?? fe?.Name;
            if (string.IsNullOrEmpty(code)) return false;
            lock (first_time_taken_codes)
            {
                if (first_time_taken_codes.Contains(code)) return false;
                if (isInit) first_time_taken_codes.Add(code);
                return true;
            }
        }

        /// <summary>
        /// Hides the items of this uicode on every screen (screen-name prefixes), WPF or UWP.
        /// </summary>
        internal static void hide_ele(string uicode)
        {
            set_visible_all_screens(uicode, false);
        }

        private static void set_visible_all_screens(string uicode, bool visible)
        {
            foreach (var sname in GlobalInfo.ScreenNamePreArr)
            {
                var item = MainWindow.solu_code_item_dict.Get(sname + uicode);
                if (item != null) _ = UI_INST_Uwp.SetPropertyValue_With_Visible(item, p_visible, visible);
            }
        }

        /// <summary>
        /// Shows the AIGC-running loading block ("loading-when-aigcdoing") while the UI runs and the
        /// result images load, or hides it.
        /// </summary>
        internal static void show_highlight_block_for_UI_Running_And_Img_Loading(GlobalInfoInst glbinfo, PhotoApp.Tool.PayInfo payinfo, bool show)
        {
            set_visible_all_screens("loading-when-aigcdoing", show);
        }

        /// <summary>
        /// Shows the one image-loading UI named (a key of img_loading_judge_ui_rules, or any
        /// "ishowimgloading_ui_..." item) with the message as its text, and hides the group's other
        /// loading UIs; no name hides them all.
        /// </summary>
        internal static void RecalcisShowLoadingUiState(GlobalInfoInst glbinfo, string msg, string ishowloading_ui = null)
        {
            var names = glbinfo.img_loading_judge_ui_rules.Keys.ToList();
            if (!string.IsNullOrWhiteSpace(ishowloading_ui) && !names.Contains(ishowloading_ui)) names.Add(ishowloading_ui);
            foreach (var name in names)
            {
                bool show = name == ishowloading_ui;
                if (show && !string.IsNullOrWhiteSpace(msg))
                {
                    foreach (var sname in GlobalInfo.ScreenNamePreArr)
                    {
                        var item = MainWindow.solu_code_item_dict.Get(sname + name);
                        if (item != null) item.text = PepeLang.trans(msg);
                    }
                }
                set_visible_all_screens(name, show);
            }
        }

        /// <summary>
        /// Puts the photo counts and the price of a multi-photo job where the template texts read
        /// them (glbinfo.key_val_dict: photo_num, curr_pho_num, pay_price, read by
        /// {key:photo_num}-style fields of texts, FileNameHelper.GetFmtName) and refreshes the template views of the group. With
        /// useEditCodeFlag the group's layout count (api_edited_code_group_layout_count, which the
        /// AIGC result handler compares its downloaded results with) is set: the layout's items for
        /// a multi-layout, else the photo count.
        /// </summary>
        internal static void AutoChangeText_MultiPhoto(GlobalInfoInst glbinfo, string[] codesTmplate, in PhotoApp.Tool.PayInfo payinfo, in int photo_num, in int curr_pho_num, List<uiitem_base> lst_layout, in bool multi_layout, bool useEditCodeFlag = false)
        {
            glbinfo.key_val_dict["photo_num"] = photo_num.ToString();
            glbinfo.key_val_dict["curr_pho_num"] = curr_pho_num.ToString();
            glbinfo.key_val_dict["pay_price"] = (payinfo?.sumPrice ?? 0).ToString("0.##");
            if (useEditCodeFlag)
            {
                int count = multi_layout ? lst_layout.Count : photo_num;
                glbinfo.Action_Aigc_GetGroupLstInfo(new string[] { "api_edited_code_group_layout_count", count.ToString() });
            }
            foreach (var code in codesTmplate.Concat(lst_layout.Select(a => a.uicode)).Where(a => !string.IsNullOrEmpty(a)).Distinct())
            {
                foreach (var fe in code.GetFe())
                {
                    fe.Rebind_DataContext_For_Refresh();
                }
            }
        }

        /// <summary>
        /// Makes an element read its item again (its bindings re-evaluate).
        /// </summary>
        public static void Rebind_DataContext_For_Refresh(this FrameworkElement fe)
        {
            var dc = fe.DataContext;
            fe.DataContext = null;
            fe.DataContext = dc;
        }
    }
}
