using msg.tool;
using Newtonsoft.Json;
using PhotoApp.Pages;
using PhotoApp.Tool;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;

namespace PhotoApp
{
    /// <summary>
    /// The start chain: local settings, the station's solution (page tree) and the licence-invalid handler.
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// 加载本地设置：相机（加密文件，缺省时默认值）、文件名、打印、锁定、上传、监听目录。
        /// </summary>
        private async Task LocalCfg_Load()
        {
            await Task.Run(LocalCfg_Read);
        }

        /// <summary>Reads the local settings files into GlobalInfo (photo.hist's AppHist reads them the same way).</summary>
        public static void LocalCfg_Read()
        {
            try
            {
                string str = GlobalInfo.file_localsett_cam;
                if (File.Exists(str))
                    GlobalInfo.curr_localcfg = JsonConvert.DeserializeObject<LocalCfgInfo>(EncHelper.get_dec_str_safe(File.ReadAllText(str)));
                else
                    GlobalInfo.curr_localcfg = JsonConvert.DeserializeObject<LocalCfgInfo>("{\"Camera_Pho\":\"Canon EOS R100\",\"Camera_Live\":\"Canon EOS R100\",\"Camera_Pho_AutoFocus\":false,\"LiveFrameCount\":15,\"Camera_Live_Cut_Left\":0,\"Camera_Live_Cut_Top\":0,\"Camera_Live_Cut_Width\":960,\"Camera_Live_Cut_Height\":640,\"Camera_Live_Rotate\":0,\"Camera_Pho_Rotate\":0,\"curr_live_rotate_angle_str\":\"None\",\"curr_live_flip_str\":\"None\",\"curr_pho_rotate_angle_str\":\"None\",\"curr_pho_flip_str\":\"None\",\"Camera_Pho_Cut_Left\":0,\"Camera_Pho_Cut_Top\":0,\"Camera_Pho_Size\":\"2400, 1600\",\"Camera_Pho_Size_Init\":\"2400, 1600\",\"Camera_Live_Size\":\"960, 640\",\"Camera_Live_Size_Init\":\"960, 640\",\"Camera_Pho_Cut_Width\":2400,\"Camera_Pho_Cut_Height\":1600,\"Camera_Type\":0,\"TakeArea_Type\":0,\"pho_auto_start\":false,\"pho_continue\":false,\"pho_audio\":true}");
                // The camera type in use is the saved one (as the camera menu sets it), so CameraManager starts it.
                GlobalInfo.Curr_Camera_Type = GlobalInfo.curr_localcfg.Camera_Type;
                GlobalInfo.pho_group_set_filename = LocalCfgGetter.GetCfg_FileName(GlobalInfo.file_localsett_filename);
                GlobalInfo.pho_group_set_prt = LocalCfgGetter.GetCfg_Printer_List(GlobalInfo.file_localsett_printer);
                GlobalInfo.pho_group_set_lock = LocalCfgGetter.GetCfg_Lock(GlobalInfo.file_localset_lock);
                GlobalInfo.pho_group_set_upload = LocalCfgGetter.GetCfg_Upload(GlobalInfo.file_localsett_upload);
                GlobalInfo.pho_group_set_watchdir = LocalCfgGetter.GetCfg_WatchDir(GlobalInfo.file_localset_watchdir);
            }
            catch (Exception e)
            {
                Loger.error(e);
            }
        }

        /// <summary>
        /// 加载默认方案并显示：平台设置（DeviceConfigV2），设备授权的方案（平台登录时取得，离线时为本地缓存），
        /// 管理员的界面调整（UISetFast），元素缓存，然后在 UWP 窗口中生成方案的界面。进度从 pct_from 到 pct_to。
        /// </summary>
        private async Task InitAndGotoDefaultSolu(double pct_from, double pct_to)
        {
            try
            {
                PipeMessageService.SendMessage_Loading_MsgDetail_Common(PepeLang.trans("正在加载方案.."));
                await Task.Run(() =>
                {
                    if (PlatHelper.GetAllSettings(GlobalInfo.DeviceCode, out JsonElement setting_data, out string errorMsg))
                        ServerVersionHelper.setting_data = setting_data;
                    else
                        Loger.error("获取平台设置失败：" + errorMsg);
                    // The raw platform data (printAuthTiming, userDomain, openUrl, …) is read through DataPlat.
                    if (!string.IsNullOrWhiteSpace(DataCache.Plat_ConfigJson))
                        DataCache.DataPlat = StaticTool.GetPropertySafe(JsonDocument.Parse(DataCache.Plat_ConfigJson).RootElement, "data");
                });
                progress_goto(pct_from + (pct_to - pct_from) * 0.3);

                // The solution in use among those the platform authorised for this device.
                var auth = GlobalInfo.AuthDeviceInfo_Init;
                PSolu solu = auth?._SolusAllAuth?.FirstOrDefault(a => a?.solu != null && (a.solu.id == auth.soluIDInUse || a.solu.uicode == auth.soluIDInUse))
                    ?? auth?._SolusAllAuth?.FirstOrDefault(a => a?.solu != null);
                if (solu == null)
                {
                    Loger.error("没有可用的方案！");
                    MsgManager.PublishMsg(Enums.PubMsgType.Message, Enums.LogMessageType.UI_Error, PepeLang.trans("没有可用的方案！"));
                    return;
                }
                GlobalInfo.DefaultSolution = solu;
                // The built-in pages (View/solu_builtin, in the solution's orientation) join it: each page whose
                // uicode the solution lacks. They are built here once, with the handlers their GetPage registers.
                var solu_codes = StaticTool.SearchObjectsWithAttribute<uiitem_base>(solu.solu).Select(a => a.uicode).ToList();
                (solu.solu.ele_childs ??= new List<uiitem_base>()).AddRange(View.solu_builtin.Get(solu.solu.width > solu.solu.height).solu.ele_childs.Where(a => !solu_codes.Contains(a.uicode)));
                await Task.Run(ResourceGetter.load_solution_resources);

                List<uiitem_base> items = StaticTool.SearchObjectsWithAttribute<uiitem_base>(solu.solu);
                UISetFast.init();
                UISetFast.update_admin_set_ui(items);
                // "uidesign" start (Tool.Set): the editable elements can be moved on screen.
                if (GlobalInfo.UserDesignSolu != null) UISetFast.enter_design_mode(items);
                reset_and_ready_cache_for_eles(solu.solu);
                progress_goto(pct_from + (pct_to - pct_from) * 0.6);

                await Dispatcher.InvokeAsync(() =>
                {
                    var winuwp = new WinUwp();
                    UI_INST_Uwp.curr_win_uwp = winuwp;
                    winuwp.init(solu.solu.width, solu.solu.height);
                    winuwp.Show();
                    var solu_view = UI_INST_Uwp.Get_View(solu.solu);
                    // The second screen (enable_screen2, set in Page_Set_ARSign): its window, sized and placed
                    // as saved there, takes the pages with a space_name (the S_ pages, "s2") before the
                    // solution's view joins the main window; goto_page_uwp shows them there.
                    if (GlobalInfo.enable_screen2)
                    {
                        UI_INST.curr_win_uwp_800 = new WinUwp800();
                        UI_INST.curr_win_uwp_800.SetContentSize(GlobalInfo.curr_localcfg.screen2_loc_width, GlobalInfo.curr_localcfg.screen2_loc_height);
                        UI_INST.curr_win_uwp_800.init(GlobalInfo.curr_localcfg.screen2_loc_width, GlobalInfo.curr_localcfg.screen2_loc_height);
                        Page_Set_ARSign.show_screen2(UI_INST.curr_win_uwp_800);
                        foreach (var fe in solu.solu.ele_childs.Where(a => a.isScreen2() && UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(a.uicode)).Select(a => UI_INST_Uwp.uielement_uiitem_uicode_fe[a.uicode].First()))
                        {
                            (fe.Parent as Windows.UI.Xaml.Controls.Panel)?.Children.Remove(fe);
                            UI_INST.curr_win_uwp_800.gridContainer.Children.Add(fe);
                        }
                    }
                    winuwp.gridContainer.Children.Add(solu_view);
                    show_uwp_fullscreen_under_overlay();
                    new Branch.VideoIdx().init();

                    if (GlobalInfo.UserDesignSolu != null)
                    {
                        DesignHelper.SoluItem = solu.solu.DeepCopy<uiitem_base>();
                        DesignHelper.AllItemsInitDict = new Dictionary<string, uiitem_base>();
                        foreach (var item in StaticTool.SearchObjectsWithAttribute<uiitem_base>(DesignHelper.SoluItem))
                            DesignHelper.AllItemsInitDict[item.id] = item;
                        WinDesignItem.Design(null, 0, GlobalInfo.UserDesignSolu.user_soluname);
                    }
                });
                progress_goto(pct_to);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Every object of the tree by id with what lies under it (elements, events, event groups, conditions,
        /// params), every element by id and by uicode with its parent, child elements and events, the events by
        /// event id and by the id of any object holding them, and the visible/hide-ref rules. The tables hold the
        /// solution's own objects, the ones the screens are built from (a reset restores the values its control
        /// saved first into the item; enable/disable and subscriber events act on the events in use).
        /// </summary>
        internal static void ready_cache_for_eles(uiitem_base root)
        {
            if (root == null) return;
            foreach (object obj in root.SearchObjectsWithAttribute(ref solu_itemid_childsall_dict))
            {
                string id = obj.GetPropertyValue<string>("id");
                if (string.IsNullOrWhiteSpace(id) || !solu_itemid_childsall_dict.ContainsKey(id)) continue;
                List<object> objs = solu_itemid_childsall_dict[id];
                solu_id_objectall_dict[id] = objs[0];
                solu_allid_events_dict[id] = objs.OfType<do_event_info>().ToList();
                if (objs[0] is uiitem_base it)
                {
                    solu_id_item_dict[id] = it;
                    solu_itemid_childs_dict[id] = objs.Skip(1).OfType<uiitem_base>().ToList();
                    solu_itemid_events_dict[id] = objs.OfType<do_event_info>().ToList();
                }
                if (obj is do_event_info ev)
                {
                    if (!solu_evid_events_dict.ContainsKey(id)) solu_evid_events_dict[id] = new List<do_event_info>();
                    if (!solu_evid_events_dict[id].Contains(ev)) solu_evid_events_dict[id].Add(ev);
                }
            }
            foreach (uiitem_base item in StaticTool.SearchObjectsWithAttribute<uiitem_base>(root))
            {
                if (item == null) continue;
                if (!string.IsNullOrWhiteSpace(item.uicode)) solu_code_item_dict[item.uicode] = item;
                if (item.ele_childs == null) continue;
                foreach (uiitem_base child in item.ele_childs)
                {
                    if (child != null) UI_INST.item_parent_dict[child.id] = item;
                }
            }
            SetVisibleRef();
        }

        /// <summary>
        /// The caches of a previous solution are dropped before the new one is read.
        /// </summary>
        internal static void reset_and_ready_cache_for_eles(uiitem_base root)
        {
            solu_code_item_dict.Clear();
            solu_id_objectall_dict.Clear();
            solu_id_item_dict.Clear();
            solu_itemid_childs_dict.Clear();
            solu_itemid_childsall_dict.Clear();
            solu_itemid_events_dict.Clear();
            solu_evid_events_dict.Clear();
            solu_allid_events_dict.Clear();
            solu_item_cut_by_template.Clear();
            solu_item_cut_by_pho.Clear();
            UI_INST.item_parent_dict.Clear();
            // The solution's pages (is_page: goto_page adds them, their after-load events run when shown) are its
            // top-level items; a solution that marks none of its own (the joined built-in pages are marked) has those marked.
            if (root != null && root.ele_childs != null && !StaticTool.SearchObjectsWithAttribute<uiitem_base>(root).Except(View.solu_builtin.Instance?.solu.ele_childs ?? new List<uiitem_base>()).Any(a => a.is_page))
                root.ele_childs.ForEach(a => { if (a != null) a.is_page = true; });
            ready_cache_for_eles(root);
        }

        /// <summary>
        /// The licence watcher had the platform refuse the licence 10 times in a row: tell the operator and exit.
        /// </summary>
        private void OnAuthUnvalid()
        {
            Loger.error("授权无效！程序即将退出！");
            StaticTool.begin_do_ui(this, () =>
            {
                try
                {
                    MessageBoxExt.Show(PepeLang.trans("授权无效！\r\n程序即将退出！"), PepeLang.trans("授权过期"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
                do_animation_beforeclosing();
            }, 0);
        }
    }
}
