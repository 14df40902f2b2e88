/*
 * Extension event handlers for a photo app, plus private helpers that move and refresh layout
 * items. Each handler takes a do_event_info and an optional GlobalInfoInst (defaulting to
 * GlobalInfo.Instance where it is used) and returns true on success. Handlers find controls by
 * uicode in the UI_INST and UI_INST_Uwp dictionaries and run UI changes through
 * StaticTool.begin_do_ui or the WPF dispatcher. Some handlers signal their changes by publishing
 * MsgManager messages. The helpers branch on GlobalInfo.IsUwp: the WPF path uses the UI_INST
 * dictionaries, and the UWP path uses the UI_INST_Uwp ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using PhotoApp.Enums;
using System.Threading.Tasks;
using System.Windows.Media;
using Windows.UI;
using PhotoApp.UC_Uwp;
using Windows.UI.Xaml.Controls;
using System.Net.WebSockets;
using Windows.UI.Xaml.Media.Imaging;
using Microsoft.Win32;
using Windows.UI.Core;
using System.Web;
using Windows.UI.Xaml;
using System.Drawing;

namespace PhotoApp.Tool
{
    public static partial class ServerVersionHelper
    {

        #region api新
        /// <summary>
        /// Detaches the picture from every Img layer whose background path matches the path given
        /// in do_event_param.val. Returns true once the loop has been handed to begin_do_ui; a
        /// failure on one item is logged and the loop moves on to the next item without changing
        /// the result.
        /// </summary>
        internal static bool do_ext_set_imgsource_to_null_by_imgpath(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                // Defaulted first because the per-item catch below logs this instance's group
                // number and uid.
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                // Both this path and each item's path go through GetFmtName and then absolutePath,
                // so two spellings of the same file compare equal.
                var _param_slt_src = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(ev_info.do_event_param.val));

                // Flattens the item lists of every uicode into one list before filtering, so
                // matching images are found on any page.
                var _lst_imgs = UI_INST_Uwp.uielement_uiitem_uicode_item.SelectMany(a => a.Value).ToList();
                _lst_imgs = _lst_imgs.Where(a => (a.layer_type == layertype.Img
                  && (FileNameHelper.absolutePath(FileNameHelper.GetFmtName(UI_INST.GetBgImgPath(a))))
                  == (_param_slt_src))).ToList();

                // The element updates below run through begin_do_ui with the current UWP window's
                // container as the anchor.
                StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () =>
                {
                    foreach (var _item in _lst_imgs)
                    {
                        // An item with no created element is skipped silently.
                        if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(_item.uicode))
                        {
                            continue;
                        }
                        try
                        {
                            // Only the first element registered for a uicode is cleared.
                            var _fe = UI_INST_Uwp.uielement_uiitem_uicode_fe[_item.uicode].FirstOrDefault();
                            Windows.UI.Xaml.Controls.Image img = _fe as Windows.UI.Xaml.Controls.Image;
                            if (img == null)
                            {
                                // When the element is not an Image itself, the Image is looked up
                                // inside it as a view container.
                                img = StaticTool.GetContent_Image_uwp(_fe as IViewContainer);
                            }
                            if (img == null) continue;
                            // For a BitmapImage the UriSource is cleared as well as the Source, so
                            // the bitmap no longer refers to the file path.
                            if ((img.Source as BitmapImage) != null)
                            {
                                (img.Source as BitmapImage).UriSource = null;
                            }
                            img.Source = null;
                        }
                        catch (Exception ex)
                        {
                            Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" +
                                glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                        }
                    }
                });
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }


        /// <summary>
        /// Chooses the page that follows a successful payment from CfgHelper.PhoSourceType and
        /// queues the matching UI events in one do_events call. ev_info and glbinfo are not read.
        /// </summary>
        internal static bool do_ext_after_pay_success(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            if (CfgHelper.PhoSourceType == 0)
            {
                // Source type 0 opens the main photo page and raises curr-page-code-change.
                // val_text is "ai1-page_slt_comic_style" only when custom_ui_type is 4, and an
                // empty string otherwise.
                UI_INST.do_events(new List<do_event_info>()
                    {
                        new do_event_info(){ do_event = eventtype.add_page,do_event_param = new param_info(){ target_uicode = "page-pho-main",val_text = CfgHelper.custom_ui_type==4?"ai1-page_slt_comic_style":"" } },
                        new do_event_info(){ do_event = eventtype.event_ext, event_ext_name = "curr-page-code-change" },
                    });
            }
            else if (CfgHelper.PhoSourceType == 1)
            {
                // Source type 1 opens the upload page alone: its back button (nothing to go back
                // to) is hidden and the give-up button (take photos instead) shown.
                UI_INST.do_events(new List<do_event_info>()
                    {
                        new do_event_info(){ do_event = eventtype.add_page, do_event_param = new param_info(){ target_uicode = "page-pho-upload", } },
            //隐藏返回
            new do_event_info(){ do_event = eventtype.hide, do_event_param = new param_info(){ target_uicode = "btn-upload-back" } },
            //显示去拍照
            new do_event_info(){ do_event = eventtype.visible, do_event_param = new param_info(){ target_uicode = "btn-upload-giveup" } }
                    });
            }
            else if (CfgHelper.PhoSourceType == 2)
            {
                // Source type 2 opens the photo-type choice page: on the upload page opened from
                // it the back button (back to the choice) is shown and the give-up button hidden.
                UI_INST.do_events(new List<do_event_info>()
                    {
                        new do_event_info(){ do_event = eventtype.add_page, do_event_param = new param_info(){ target_uicode = "page-sltphotype" } },
                        new do_event_info(){ do_event = eventtype.event_ext,event_ext_name = "curr-page-code-change" },
            //显示返回
            new do_event_info(){ do_event = eventtype.visible, do_event_param = new param_info(){ target_uicode = "btn-upload-back" } },
                        //隐藏去拍照
                        new do_event_info(){ do_event = eventtype.hide, do_event_param = new param_info(){ target_uicode = "btn-upload-giveup" } }
                    });
            }

            // Returns true for every PhoSourceType. When the value is none of 0, 1 or 2, no events
            // are queued.
            return true;
        }
        /// <summary>
        /// Forwards do_event_param.val as a DoEventCommon message to subscribers.
        /// </summary>
        internal static bool do_ext_publish_msg(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            // Returns false, publishing nothing, when the event, its parameter, or a non-blank val
            // is missing.
            if (ev_info == null || ev_info.do_event_param == null || string.IsNullOrWhiteSpace(ev_info.do_event_param.val))
            {
                return false;
            }

            MsgManager.PublishMsg(PubMsgType.DoEventCommon, ev_info.do_event_param.val);
            return true;
        }

        /// <summary>
        /// Delegates to DrawHelper.Reset and always returns true; neither argument is read.
        /// </summary>
        internal static bool do_ext_draw_reset_canceloperate(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            DrawHelper.Reset();
            return true;
        }
        /// <summary>
        /// Delegates to DrawHelper.Do_Once_Cancel_Not and always returns true.
        /// </summary>
        internal static bool do_ext_draw_operate_cancel_not(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            DrawHelper.Do_Once_Cancel_Not();
            return true;
        }
        /// <summary>
        /// Delegates to DrawHelper.Do_Once_Cancel and always returns true.
        /// </summary>
        internal static bool do_ext_draw_operate_cancel(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            DrawHelper.Do_Once_Cancel();
            return true;
        }
        /// <summary>
        /// Publishes the fixed text "TransTextBox_LeaveFocus" on the DoEventCommon channel. This is
        /// the same as do_ext_publish_msg called with that text as val.
        /// </summary>
        internal static bool do_ext_TransTextBox_LeaveFocus(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            MsgManager.PublishMsg(PubMsgType.DoEventCommon, "TransTextBox_LeaveFocus");
            return true;
        }

        /// <summary>
        /// Applies a color stored in GlobalInfo.key_val_dict_object to every UC_SltThick_Uwp
        /// control named in target_uicode, then publishes SltPenThickChanged.
        /// </summary>
        internal static bool do_ext_update_pen_color(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                var _key = ev_info.do_event_param.key;
                // A target_uicode such as "a,b" yields the codes "a" and "b". Empty pieces are not
                // filtered out; they are looked up like any other code.
                var uicodes = FileNameHelper.GetFmtName(StaticTool.ValStr(ev_info.do_event_param.target_uicode)).Split(new[] { ',' });
                // A key that was never stored returns false before any control is touched.
                if (!GlobalInfo.key_val_dict_object.ContainsKey(_key))
                {
                    return false;
                }
                // Unboxing cast: the stored object must be a Windows.UI.Color. Anything else
                // throws InvalidCastException, which the catch logs before returning false.
                var color = (Windows.UI.Color)GlobalInfo.key_val_dict_object[_key];
                //找到控件
                //改变控件和画笔的颜色
                foreach (var _uicode in uicodes)
                {
                    // Codes with no element, a null first element, or an element of another
                    // control type are skipped without making the result false.
                    if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(_uicode))
                    {
                        continue;
                    }
                    var _fe = UI_INST_Uwp.uielement_uiitem_uicode_fe[_uicode].FirstOrDefault();
                    if (_fe == null)
                    {
                        continue;
                    }
                    var fe_cr = _fe as UC_SltThick_Uwp;
                    if (fe_cr == null)
                    {
                        continue;
                    }
                    // Each control is updated on its own UI thread via begin_do_ui, anchored on
                    // that control.
                    StaticTool.begin_do_ui(fe_cr, () =>
                    {
                        fe_cr.do_set_color(color);
                    });
                }
                // is_asyn picks the async or the sync publish. The message goes out even when no
                // control matched.
                if (ev_info.is_asyn)
                    MsgManager.PublishMsgAsyn(PubMsgType.SltPenThickChanged);
                else
                    MsgManager.PublishMsg(PubMsgType.SltPenThickChanged);
                Loger.ev(ev_info.id + "事件中，成功通知了画笔宽度改变事件。");
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" +
                    glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Same flow as do_ext_update_pen_color, but the color goes to UC_SltFont_Uwp controls.
        /// </summary>
        internal static bool do_ext_update_font_color(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                var _key = ev_info.do_event_param.key;
                // Split on commas exactly as in the pen handler, with no filtering of empty
                // pieces.
                var uicodes = FileNameHelper.GetFmtName(StaticTool.ValStr(ev_info.do_event_param.target_uicode)).Split(new[] { ',' });
                if (!GlobalInfo.key_val_dict_object.ContainsKey(_key))
                {
                    return false;
                }
                // A stored value that is not a Windows.UI.Color throws here and yields false
                // through the catch.
                var color = (Windows.UI.Color)GlobalInfo.key_val_dict_object[_key];
                //找到控件
                //改变控件和画笔的颜色
                foreach (var _uicode in uicodes)
                {
                    if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(_uicode))
                    {
                        continue;
                    }
                    var _fe = UI_INST_Uwp.uielement_uiitem_uicode_fe[_uicode].FirstOrDefault();
                    if (_fe == null)
                    {
                        continue;
                    }
                    // Only UC_SltFont_Uwp controls take the color; any other element type is
                    // skipped.
                    var fe_cr = _fe as UC_SltFont_Uwp;
                    if (fe_cr == null)
                    {
                        continue;
                    }
                    StaticTool.begin_do_ui(fe_cr, () =>
                    {
                        fe_cr.do_set_color(color);
                    });
                }
                // The same SltPenThickChanged message as the pen handlers is published, so its
                // subscribers also run after a font color change.
                if (ev_info.is_asyn)
                    MsgManager.PublishMsgAsyn(PubMsgType.SltPenThickChanged);
                else
                MsgManager.PublishMsg(PubMsgType.SltPenThickChanged);
                Loger.ev(ev_info.id + "事件中，成功通知了画笔宽度改变事件。");
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" +
                    glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Parses do_event_param.val with StaticTool.ValInt, stores it as the current drawing pen
        /// thickness, and publishes SltPenThickChanged.
        /// </summary>
        internal static bool do_ext_pen_thick_changed(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                int val = StaticTool.ValInt(ev_info.do_event_param.val);
                {
                    // Stored before publishing, so a subscriber that reads curr_drawing_penthick
                    // when the message arrives sees the new value.
                    glbinfo.curr_drawing_penthick = val;
                    if (ev_info.is_asyn)
                        MsgManager.PublishMsgAsyn(PubMsgType.SltPenThickChanged);
                    else
                    MsgManager.PublishMsg(PubMsgType.SltPenThickChanged);
                    Loger.ev(ev_info.id + "事件中，成功通知了画笔宽度改变事件。");
                }
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" +
                    glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// Accepts the event and returns true without reading or changing any state.
        /// </summary>
        internal static bool do_ext_reset_curr_groupid(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            return true;
        }
        /// <summary>
        /// Accepts the event and returns true without reading or changing any state.
        /// </summary>
        internal static bool do_ext_mergeresult_ai_process(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            return true;
        }
        /// <summary>
        /// Asks the history client to hide its UI. Dispatcher.Invoke runs the call on the WPF UI
        /// thread and waits for it, so an exception thrown there reaches the catch and returns
        /// false.
        /// </summary>
        internal static bool do_ext_page_epho_close(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    PhotoApp.PhoHistClient.Hist_Msg_Client.TellServer_HideHistUI(); //需要隐藏epho
                });
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }

        /// <summary>
        /// Shows the WPF main window and then activates it, both on the UI thread. Show comes first
        /// because a hidden window cannot be activated.
        /// </summary>
        internal static bool do_ext_page_epho_restore(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    System.Windows.Application.Current.MainWindow.Show();
                    System.Windows.Application.Current.MainWindow.Activate();
                });
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }

        /// <summary>
        /// Queues an AIGC task with BackgroundTaskManager. glbinfo is defaulted first because the
        /// catch logs its group fields.
        /// </summary>
        internal static bool do_ext_addto_task_background(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {

                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                BackgroundTaskManager.AddTaskToQueue_Aigc();

                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" +
                    glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Restarts GIF playback on the elements named in target_uicode. Returns true after every
        /// code has been handed to the UI thread.
        /// </summary>
        internal static bool do_ext_gif_play_reset(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                var param = ev_info.do_event_param;
                // Blank pieces are dropped, so "a,,b" visits only "a" and "b".
                var uicodes = FileNameHelper.GetFmtName(param.target_uicode).Split(new[] { ',' }).Where(a => !string.IsNullOrWhiteSpace(a));
                foreach (var _uicode in uicodes)
                {
                    // A code with no content elements is skipped. Otherwise the first element
                    // anchors begin_do_ui and the whole list is processed in that one call.
                    var fes = UI_INST.GetFeContent(_uicode);
                    if (fes.Any())
                    {
                        StaticTool.begin_do_ui(fes[0], () =>
                        {
                            foreach (var fe in fes)
                            {
                                var item_0 = fe.DataContext as uiitem_base;
                                // Only Gif layers that have a player registered in
                                // itemid_gifmagic_dict under their item id are reset.
                                if (item_0.layer_type == layertype.Gif && UI_INST.itemid_gifmagic_dict.ContainsKey(item_0.id))
                                {
                                    UI_INST.itemid_gifmagic_dict[item_0.id].play_reset();
                                }
                            }
                        }
                        );
                    }
                }
                Loger.ev(ev_info.id + "事件中，成功重置了媒体文件播放。");
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" +
                    glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }
        #endregion


        #region  辅助函数
        /// <summary>
        /// Removes from the item registered under code every child whose ext_1 equals tag. Each
        /// child is removed from the item's ele_childs and its element from its parent panel. Does
        /// nothing when the code is unknown, the DataContext is not a uiitem_base, or no child
        /// matches.
        /// </summary>
        private static async Task remove_child_by_type_opt(string code, string tag)
        {
            if (!GlobalInfo.IsUwp)
            {
                // Awaiting the DispatcherOperation returned by BeginInvoke makes the WPF path
                // complete only after the removal has run on the UI thread.
                await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        if (!UI_INST.uielement_uiitem_uicode_fe.ContainsKey(code)) return;
                        var fe = UI_INST.uielement_uiitem_uicode_fe[code].First();
                        var item = fe.DataContext as uiitem_base;
                        if (item == null) return; 
                        // Children are matched on ext_1 by plain string equality.
                        var childs = item.ele_childs.Where(a => a.ext_1 == tag).ToList();
                        if (childs.Count == 0) return;
                        // Except uses set semantics, so apart from removing matches it also
                        // collapses duplicate entries among the remaining children. For example,
                        // children [A(tag), B, C(tag)] with that tag leave [B].
                        item.ele_childs = item.ele_childs.Except(childs).ToList(); 
                        foreach (var child in childs)
                        {
                            if (!UI_INST.uielement_uiitem_uicode_fe.ContainsKey(child.uicode))
                            {
                                continue;
                            }
                            var child_fe = UI_INST.uielement_uiitem_uicode_fe[child.uicode].First();
                            // A child element whose parent is not a Panel stays in the visual
                            // tree, although it is already gone from ele_childs.
                            var child_parent = child_fe.Parent as System.Windows.Controls.Panel;
                            if (child_parent != null)
                            {
                                child_parent.Children.Remove(child_fe);
                            }
                        }
                    
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                }));
                return;
            }
            // UWP path: the same steps against the UI_INST_Uwp dictionaries and Windows.UI.Xaml
            // panels, run through begin_do_ui.
            StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () =>
            {
                try
                {
                    if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(code)) return;
                    var fe = UI_INST_Uwp.uielement_uiitem_uicode_fe[code].First();
                    var item = fe.DataContext as uiitem_base;
                    if (item == null) return; 
                    var childs = item.ele_childs.Where(a => a.ext_1 == tag).ToList();
                    if (childs.Count == 0) return;
                    item.ele_childs = item.ele_childs.Except(childs).ToList();
                    foreach (var child in childs)
                    {
                        if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(child.uicode))
                        {
                            continue;
                        }
                        var child_fe = UI_INST_Uwp.uielement_uiitem_uicode_fe[child.uicode].First();
                        var child_parent = child_fe.Parent as Windows.UI.Xaml.Controls.Panel;
                        if (child_parent != null)
                        {
                            child_parent.Children.Remove(child_fe);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            });
        }

        /// <summary>
        /// Resizes the live-view items to match the chosen AI style. In manual take-area mode it
        /// first stores a new camera cut rectangle in curr_localcfg. It then recenters and resizes
        /// each live item for every screen prefix, and refreshes each item's view.
        /// </summary>
        private static async Task set_takearea_live(uiitem_base curr_slt_aiitem)
        {
            //默认逻辑
            if (GlobalInfo.Curr_TakeArea_Type == TakeArea_Type.Manual)
            {
                //先设置动态为默认。
                if (curr_slt_aiitem != null && aicode_dynamicImg_dict.ContainsKey(curr_slt_aiitem.aistyle_id) &&
                    aicode_dynamicImg_dict.Get(curr_slt_aiitem.aistyle_id).Any())
                {
                    // Only the first dynamic image listed for the style supplies the width and
                    // height.
                    var dyn_live_wd = aicode_dynamicImg_dict.Get(curr_slt_aiitem.aistyle_id).First().width;
                    var dyn_live_ht = aicode_dynamicImg_dict.Get(curr_slt_aiitem.aistyle_id).First().height;
                    // The cut rectangle is whatever GetScaledRectangle returns for the live frame
                    // size (after rotate/flip) and the dynamic image size. Its X, Y, Width and
                    // Height are saved as the camera cut.
                    var rect_pho_fitmax = UI_INST.GetScaledRectangle(new Rectangle(0, 0, GlobalInfo.curr_live_size_2_after_rotateflip.Width,
                            GlobalInfo.curr_live_size_2_after_rotateflip.Height), new Rectangle(0, 0,
                            dyn_live_wd.RoundInt(), dyn_live_ht.RoundInt())
                        );
                    GlobalInfo.curr_localcfg.Camera_Live_Cut_Left = rect_pho_fitmax.X;
                    GlobalInfo.curr_localcfg.Camera_Live_Cut_Top = rect_pho_fitmax.Y;
                    GlobalInfo.curr_localcfg.Camera_Live_Cut_Width = rect_pho_fitmax.Width;
                    GlobalInfo.curr_localcfg.Camera_Live_Cut_Height = rect_pho_fitmax.Height;
                }
            }
            // The shape defaults to the cut size, possibly updated just above. It is replaced by
            // the style's dynamic image size when one exists.
            double item_live_wd = GlobalInfo.curr_localcfg.Camera_Live_Cut_Width;
            double item_live_ht = GlobalInfo.curr_localcfg.Camera_Live_Cut_Height;
            if (curr_slt_aiitem != null && aicode_dynamicImg_dict.ContainsKey(curr_slt_aiitem.aistyle_id) &&
                    aicode_dynamicImg_dict.Get(curr_slt_aiitem.aistyle_id).Any())
            {
                item_live_wd = aicode_dynamicImg_dict.Get(curr_slt_aiitem.aistyle_id).First().width;
                item_live_ht = aicode_dynamicImg_dict.Get(curr_slt_aiitem.aistyle_id).First().height;
            }
            //同步用户的框
            foreach (var sname in GlobalInfo.ScreenNamePreArr)
            {
                // The array has two codes. Each code is appended to every screen-name prefix to
                // form a key in solu_code_item_dict, and missing or null entries are skipped.
                foreach (var code in new[] { "real_1", "bg-white-merge-result-backprint-curr_slt_printtmplt-initprint-curr_slt_printtmplt-init2" })
                {
                    if (!MainWindow.solu_code_item_dict.ContainsKey(sname + code))
                    {
                        continue;
                    }
                    var item_real = MainWindow.solu_code_item_dict[sname + code];
                    if (item_real == null)
                    {
                        continue;
                    }
                    UI_INST.cache_loc_size(item_real);
                    // The centre comes from the *_init geometry. For example, left_init 100 and
                    // width_init 300 give center_x 250.
                    var center_x = (item_real.left_init + item_real.width_init / 2d).RoundInt();
                    var center_y = (item_real.top_init + item_real.height_init / 2d).RoundInt();
                    var rt_new = new Rectangle(center_x, center_y, 0, 0);
                    // Both sides are multiplied by 100000 after rounding. This keeps the
                    // width:height ratio (3x4 becomes 300000x400000) while making the rectangle
                    // far larger than the item. A rounded side above 21474 would overflow int.
                    var rect_pho_fitmax = UI_INST.GetScaledRectangle(new Rectangle(item_real.left_init.RoundInt(), item_real.top_init.RoundInt(),
                            item_real.width_init.RoundInt(), item_real.height_init.RoundInt()), new Rectangle(0, 0,
                            item_live_wd.RoundInt() * 100000, item_live_ht.RoundInt() * 100000)
                        ); //获取显示像素比例后的矩形
                    // Inflate grows the zero-size rectangle by half the size on each side, using
                    // integer division. Centre 250 with width 201 gives 100 per side, so X is 150
                    // and Width is 200, and an odd size loses one pixel.
                    rt_new.Inflate(rect_pho_fitmax.Width / 2,
                        rect_pho_fitmax.Height / 2);
                    // The new geometry goes into left/top/width/height, while the *_init values
                    // used as input are left unchanged here.
                    item_real.left = rt_new.X;
                    item_real.top = rt_new.Y;
                    item_real.width = rt_new.Width;
                    item_real.height = rt_new.Height;
                    //更新ui
                    if (!GlobalInfo.IsUwp)
                    {
                        // On WPF, each item's refresh is awaited before the next item is
                        // processed. On UWP, the refresh is handed to begin_do_ui.
                        await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                UI_INST.Refresh_View_Wpf(item_real);
                            }
                            catch (Exception ex)
                            {
                                Loger.error(ex);
                            }
                        }));
                    }
                    else
                    {
                        StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () =>
                        {
                            try
                            {
                                UI_INST_Uwp.Refresh_View(item_real);
                            }
                            catch (Exception ex)
                            {
                                Loger.error(ex);
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Re-applies layout for each code. The item's relative location is corrected first, then
        /// pushed to its element. Codes whose item is null are skipped, and a null element is
        /// passed on as it is.
        /// </summary>
        private static async Task refresh_view(string[] codes)
        {
            try
            {
                // WPF path: one dispatcher call per code, each awaited in turn, so codes are
                // processed in array order.
                if (!GlobalInfo.IsUwp)
                {
                    foreach (var tcode in codes)
                    {
                        var tmpltitem = UI_INST.uielement_uiitem_uicode_item.Get(tcode).FirstOrDefault();
                        var tmpltitemFe = UI_INST.uielement_uiitem_uicode_fe.Get(tcode).FirstOrDefault();

                        if (tmpltitem != null)
                        {
                            await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                            {
                                try
                                {
                                    // Location is corrected on the item before the element is
                                    // updated, so the element receives the corrected values.
                                    UI_INST.correct_relative_location(tmpltitem);
                                    UI_INST.correct_fe_update_to_itemval(tmpltitem, tmpltitemFe);
                                }
                                catch (Exception ex)
                                {
                                    Loger.error(ex);
                                }
                            }), new object[0]);
                        }
                    }
                }
                else
                {

                    // UWP path: a single begin_do_ui call covers all codes. An exception for one
                    // code is logged and the loop continues with the next.
                    StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () =>
                    {
                        foreach (var tcode in codes)
                        {
                            var tmpltitem = UI_INST_Uwp.uielement_uiitem_uicode_item.Get(tcode).FirstOrDefault();
                            var tmpltitemFe = UI_INST_Uwp.uielement_uiitem_uicode_fe.Get(tcode).FirstOrDefault();

                            if (tmpltitem != null)
                            {
                                try
                                {
                                    UI_INST.correct_relative_location(tmpltitem);
                                    UI_INST_Uwp.correct_fe_update_to_itemval(tmpltitem, tmpltitemFe);
                                }
                                catch (Exception ex)
                                {
                                    Loger.error(ex);
                                }
                            }
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // Catches failures that escape the per-code handlers, such as a null codes array,
                // and logs them. The task still completes normally.
                Loger.error(ex);
            }
        }




        #endregion
    }
}
