/*
 * Handles scripted UI events for the photo window in two parallel forms: one for WPF elements
 * registered in UI_INST and one for UWP elements registered in UI_INST_Uwp. Adding an image finds
 * a target container and a source item by uicode, optionally clones the item, links it into the
 * container's child list and places its view above everything else on the container's canvas.
 * Resetting swaps items back to the copies held in solu_id_item_dict and repoints every lookup map
 * before asking the container to reset. Effect reset restores effects saved in AnimationHelper.
 * All handlers share the same preamble, a LogMethodCall gate and global-info resolution, and
 * change visual elements only inside a dispatcher or StaticTool callback.
 */
using PhotoApp.Tool;
using PhotoApp.UC;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace PhotoApp
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        #region Event

        /// <summary>
        /// Attaches an image item to the WPF container named by target_uicode. The image comes from
        /// val_ele or, failing that, from the item registered under val_uicode; with is_create_new
        /// it is cloned first. The model change and the visual change both run in one synchronous
        /// Dispatcher.Invoke, so the UI work has finished when true is returned. Errors inside that
        /// block are only logged and still yield true.
        /// </summary>
        internal bool EVENT_add_img_to_ui(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                //动作方法输出日志文件
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;
                // The event's own global info takes precedence. When it is absent or is not a
                // GlobalInfoInst, the shared GlobalInfo.Instance is used instead.
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null)
                    glbinfo = GlobalInfo.Instance;

                // target_uicode is passed through GetFmtName with glbinfo before the lookup; the
                // resulting string, not the raw parameter, is the key that is searched and logged.
                var curr_uicode = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo);
                if (!UI_INST.uielement_uiitem_uicode_item.ContainsKey(curr_uicode))
                {
                    // A missing container is logged to the event log and reported as failure, and
                    // nothing has been changed at this point.
                    Loger.ev("※※※" + ev_info.id + "事件中，添加图像到容器失败，因为目标对象不存在" + curr_uicode + "，跳过。");
                    return false;
                }
                // Several items may share one uicode; only the first is used as the container.
                var uiitem = (UI_INST.uielement_uiitem_uicode_item[curr_uicode]).FirstOrDefault();
                // Creates the child list lazily so that the Add inside the dispatcher block cannot
                // hit a null list.
                if (uiitem.ele_childs == null) uiitem.ele_childs = new List<uiitem_base>();
                // An explicit element in the event takes precedence over a uicode reference.
                // val_uicode is consulted only when val_ele is null and val_uicode is not blank.
                var uiinfo_new = ev_info.do_event_param.val_ele;
                if (uiinfo_new == null && !string.IsNullOrWhiteSpace(ev_info.do_event_param.val_uicode))
                {
                    if (UI_INST.uielement_uiitem_uicode_item.ContainsKey(ev_info.do_event_param.val_uicode))
                        uiinfo_new = (UI_INST.uielement_uiitem_uicode_item[ev_info.do_event_param.val_uicode]).FirstOrDefault();
                }
                // Logged as an error and aborted when neither source yields an item.
                if (uiinfo_new == null)
                {
                    Loger.error(ev_info.id + "事件中，添加图像到容器失败，因为目标对象未找到" + curr_uicode + "，跳过。");
                    return false;
                }
                // A clone gets fresh GUIDs for both id and uicode. This matters for the parent
                // search below: no existing parent lists the new id, so the source item stays
                // where it is and the copy is added. Without cloning, the same item is moved out
                // of its current parent.
                if (ev_info.do_event_param.is_create_new)
                {
                    uiinfo_new = uiinfo_new.DeepCopy();
                    uiinfo_new.id = Guid.NewGuid().ToString();
                    uiinfo_new.uicode = Guid.NewGuid().ToString();
                }

                // These assignments run before the UI block, so the item already points at its new
                // parent, layer and file when Get_View builds its element.
                uiinfo_new.parent_uicode = uiitem.uicode;
                uiinfo_new.layer_type = layertype.BG_Container;//用动画层，便于处理，比如清空时，会自动删除动画层中的所有元素
                // file_path is recomputed from the item through GetBgImgPath and tagged as a
                // normal file path, replacing whatever path the source item held.
                uiinfo_new.file_path = UI_INST.GetBgImgPath(uiinfo_new);
                uiinfo_new.bg_img_file_type = bg_img_file_type.file_path_normal;
                // Everything below changes visual elements and the shared registries, so it runs
                // on the WPF UI thread through Invoke, which blocks the caller until the block
                // ends.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // Finds any container whose child list already holds this id and detaches
                        // the item from that list. If the item is registered, its element is also
                        // removed from its visual parent panel. This turns an add into a move for
                        // an item that already lives elsewhere.
                        var old_parent_ui = UI_INST.uielement_uiitem.Values.FirstOrDefault(a => a.ele_childs != null && a.ele_childs.Any(b => b.id == uiinfo_new.id));
                        if (old_parent_ui != null)
                        {
                            old_parent_ui.ele_childs.Remove(old_parent_ui.ele_childs.First(a => a.id == uiinfo_new.id));
                            if (UI_INST.uielement_uiitem_id_item.ContainsKey(uiinfo_new.id))
                            {
                                var curr_ele = UI_INST.uielement_uiitem_id_fe[uiinfo_new.id];
                                var old_parent = curr_ele.Parent as Panel;
                                if (old_parent != null)
                                    old_parent.Children.Remove(curr_ele);
                            }
                        }
                        // The model link is made even when the container has no bound element or
                        // canvas, so the early returns below leave the item in ele_childs without
                        // a view.
                        uiitem.ele_childs.Add(uiinfo_new);
                        if (!UI_INST.uielement_uiitem_id_fe.ContainsKey(uiitem.id)) return;
                        var binded_ui = UI_INST.uielement_uiitem_id_fe[uiitem.id];
                        var binded_panel_fe = binded_ui;
                        Canvas cv = null;
                        // The drawing canvas is reached in three shapes: a view container wrapping
                        // a UC_BG_ViewBox or UC_BG, or either of those used directly. Any other
                        // element leaves cv null, and the view is not added.
                        if (binded_panel_fe is IViewContainer)
                        {
                            if ((binded_panel_fe as IViewContainer).ContentEle is UC_BG_ViewBox) cv = ((binded_panel_fe as IViewContainer).ContentEle as UC_BG_ViewBox).cv;
                            else if ((binded_panel_fe as IViewContainer).ContentEle is UC_BG) cv = ((binded_panel_fe as IViewContainer).ContentEle as UC_BG).cv;
                        }
                        else if (binded_panel_fe is UC_BG)
                        {
                            cv = (binded_panel_fe as UC_BG).cv;
                        }
                        else if (binded_panel_fe is UC_BG_ViewBox)
                        {
                            cv = (binded_panel_fe as UC_BG_ViewBox).cv;
                        }
                        if (cv == null) return;
                        // Get_View supplies the element for the item. That element may already sit
                        // in another panel, and a WPF element can have only one parent panel, so
                        // it is removed from the old panel before it is added here.
                        var ele = UI_INST.Get_View(uiinfo_new);
                        if (ele == null) return;
                        var old_panel = (ele as FrameworkElement).Parent as Panel;
                        if (old_panel != null) old_panel.Children.Remove(ele);
                        // Places the new element above everything on the canvas by giving it a
                        // z-index one higher than the largest current value. With children at
                        // z-index 0, 3 and 5 it gets 6; on an empty canvas it gets 1.
                        var list_ele = cv.Children.Cast<UIElement>().ToList();
                        int max_zindex = 0;
                        if (list_ele.Any())
                            max_zindex = list_ele.Max(a => Panel.GetZIndex(a));
                        max_zindex += 1;
                        Panel.SetZIndex(ele, max_zindex);

                        ((ele as FrameworkElement).DataContext as uiitem_base).is_del_into_cache = false;//防止这个对象被删除
                        cv.Children.Add(ele);
                        // Visibility changes only for an explicit true or false, and the model's
                        // visible flag is kept in step with the element. Any other value leaves
                        // both untouched.
                        if (ev_info.do_event_param.visible_after_event == true)
                        {
                            ele.Visibility = Visibility.Visible;
                            uiinfo_new.visible = true;
                        }
                        else if (ev_info.do_event_param.visible_after_event == false)
                        {
                            ele.Visibility = Visibility.Collapsed;
                            uiinfo_new.visible = false;
                        }
                        Loger.ev(ev_info.id + "事件中，成功将指定图像添加到目标容器中。");
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                });
                return true;
            }
            catch (Exception ex)
            {
                // An exception here is written to the group API log, tagged with the current group
                // number and group uid from glbinfo, and the event reports failure.
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// UWP counterpart of EVENT_add_img_to_ui, using the UI_INST_Uwp registries and
        /// Windows.UI.Xaml types. Before the UI step it also resizes the image through
        /// keep_img_size_scale and passes the item to DrawHelper.Check_AddOperate_AddImg. The UI
        /// work runs through StaticTool.do_ui on the window's gridContainer instead of the WPF
        /// dispatcher.
        /// </summary>
        internal bool EVENT_add_img_to_ui_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                //动作方法输出日志文件
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null)
                    glbinfo = GlobalInfo.Instance;

                var curr_uicode = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo);
                if (!UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(curr_uicode))
                {
                    Loger.ev("※※※" + ev_info.id + "事件中，添加图像到容器失败，因为目标对象不存在" + curr_uicode + "，跳过。");
                    return false;
                }
                var uiitem = (UI_INST_Uwp.uielement_uiitem_uicode_item[curr_uicode]).FirstOrDefault();
                if (uiitem.ele_childs == null) uiitem.ele_childs = new List<uiitem_base>();
                var uiinfo_new = ev_info.do_event_param.val_ele;
                if (uiinfo_new == null && !string.IsNullOrWhiteSpace(ev_info.do_event_param.val_uicode))
                {
                    if (UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(ev_info.do_event_param.val_uicode))
                        uiinfo_new = (UI_INST_Uwp.uielement_uiitem_uicode_item[ev_info.do_event_param.val_uicode]).FirstOrDefault();
                }
                if (uiinfo_new == null)
                {
                    Loger.error(ev_info.id + "事件中，添加图像到容器失败，因为目标对象未找到" + curr_uicode + "，跳过。");
                    return false;
                }
                if (ev_info.do_event_param.is_create_new)
                {
                    uiinfo_new = uiinfo_new.DeepCopy();
                    uiinfo_new.id = Guid.NewGuid().ToString();
                    uiinfo_new.uicode = Guid.NewGuid().ToString();
                }

                uiinfo_new.parent_uicode = uiitem.uicode;
                uiinfo_new.layer_type = layertype.BG_Container;//用动画层，便于处理，比如清空时，会自动删除动画层中的所有元素
                uiinfo_new.file_path = UI_INST.GetBgImgPath(uiinfo_new);
                uiinfo_new.bg_img_file_type = bg_img_file_type.file_path_normal;
                // The size is fitted to the image file before the item is recorded. An item whose
                // ext_1 is "face" gets twice the fitted width and height; any other item gets the
                // fitted size unchanged.
                keep_img_size_scale(uiinfo_new, uiinfo_new.ext_1.ValStr() == "face" ? 2 : 1);
                // Called with the final, possibly cloned, item, so any operation it records refers
                // to the object that is actually added.
                DrawHelper.Check_AddOperate_AddImg(ev_info, uiinfo_new, curr_uicode);//判断是否是添加贴图，如果是，则生成操作对象，并添加到历史记录

                // The trailing 0, 20 and 2000 are passed straight to StaticTool.do_ui. The block's
                // body follows the WPF version step by step, using UWP types.
                StaticTool.do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () =>
                {
                    try
                    {
                        var old_parent_ui = UI_INST_Uwp.uielement_uiitem.Values.FirstOrDefault(a => a.ele_childs != null && a.ele_childs.Any(b => b.id == uiinfo_new.id));
                        if (old_parent_ui != null)
                        {
                            old_parent_ui.ele_childs.Remove(old_parent_ui.ele_childs.First(a => a.id == uiinfo_new.id));
                            if (UI_INST_Uwp.uielement_uiitem_id_item.ContainsKey(uiinfo_new.id))
                            {
                                var curr_ele = UI_INST_Uwp.uielement_uiitem_id_fe[uiinfo_new.id];
                                var old_parent = curr_ele.Parent as Windows.UI.Xaml.Controls.Panel;
                                if (old_parent != null)
                                    old_parent.Children.Remove(curr_ele);
                            }
                        }
                        uiitem.ele_childs.Add(uiinfo_new);
                        if (!UI_INST_Uwp.uielement_uiitem_id_fe.ContainsKey(uiitem.id)) return;
                        var binded_ui = UI_INST_Uwp.uielement_uiitem_id_fe[uiitem.id];
                        var binded_panel_fe = binded_ui;
                        Windows.UI.Xaml.Controls.Canvas cv = null;
                        if (binded_panel_fe is IViewContainer)
                        {
                            if ((binded_panel_fe as IViewContainer).ContentEle is UC_BG_ViewBox_Uwp) cv = ((binded_panel_fe as IViewContainer).ContentEle as UC_BG_ViewBox_Uwp).cv;
                            else if ((binded_panel_fe as IViewContainer).ContentEle is UC_BG_Uwp) cv = ((binded_panel_fe as IViewContainer).ContentEle as UC_BG_Uwp).cv;
                        }
                        else if (binded_panel_fe is UC_BG_Uwp)
                        {
                            cv = (binded_panel_fe as UC_BG_Uwp).cv;
                        }
                        else if (binded_panel_fe is UC_BG_ViewBox_Uwp)
                        {
                            cv = (binded_panel_fe as UC_BG_ViewBox_Uwp).cv;
                        }
                        if (cv == null) return;
                        var ele = UI_INST_Uwp.Get_View(uiinfo_new);
                        if (ele == null) return;
                        var old_panel = (ele as Windows.UI.Xaml.FrameworkElement).Parent as Windows.UI.Xaml.Controls.Panel;
                        if (old_panel != null) old_panel.Children.Remove(ele);
                        // In UWP the z-index is read and written through Canvas.GetZIndex and
                        // SetZIndex; as in WPF, the new element gets the current maximum plus one.
                        var list_ele = cv.Children.Cast<Windows.UI.Xaml.UIElement>().ToList();
                        int max_zindex = 0;
                        if (list_ele.Any())
                            max_zindex = list_ele.Max(a => Windows.UI.Xaml.Controls.Canvas.GetZIndex(a));
                        max_zindex += 1;
                        Windows.UI.Xaml.Controls.Canvas.SetZIndex(ele, max_zindex);

                        ((ele as Windows.UI.Xaml.FrameworkElement).DataContext as uiitem_base).is_del_into_cache = false;//防止这个对象被删除
                        cv.Children.Add(ele);
                        if (ev_info.do_event_param.visible_after_event == true)
                        {
                            ele.Visibility = Windows.UI.Xaml.Visibility.Visible;
                            uiinfo_new.visible = true;
                        }
                        else if (ev_info.do_event_param.visible_after_event == false)
                        {
                            ele.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                            uiinfo_new.visible = false;
                        }
                        Loger.ev(ev_info.id + "事件中，成功将指定图像添加到目标容器中。");
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                }, 0, 20, 2000);
                // Returns true once do_ui returns; errors inside the UI callback are logged there
                // and do not change this result.
                return true;

            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Recomputes the item's width and height from its image file, multiplied by scale. The
        /// file is opened only to read its pixel size and is disposed right away, so it is not held
        /// open. The item's current width and height, rounded to int, and the image size times
        /// 10000 are given to UI_INST.GetScaledRectangle, and that rectangle's width and height
        /// become the new size. Nothing changes when the path is blank or the file is missing. Any
        /// failure, such as an unreadable image, is logged and not rethrown.
        /// </summary>
        private void keep_img_size_scale(uiitem_base uiinfo_new, double scale = 1)
        {
            try
            {
                var fp = uiinfo_new.file_path.ValStr();
                if (!string.IsNullOrWhiteSpace(fp) && File.Exists(fp))
                {
                    var img = System.Drawing.Image.FromFile(fp);
                    var old_img_size = img.Size;
                    img.Dispose();
                    var rect_scale = UI_INST.GetScaledRectangle(new System.Drawing.Rectangle(0, 0, uiinfo_new.width.RoundInt(), uiinfo_new.height.RoundInt()),
                        new System.Drawing.Rectangle(0, 0, old_img_size.Width * 10000, old_img_size.Height * 10000));
                    uiinfo_new.width = rect_scale.Width * scale;
                    uiinfo_new.height = rect_scale.Height * scale;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Restores WPF items to their stored initial state. Targets are a comma-separated list of
        /// uicodes or ids after GetFmtName, or the itemid_can_operate_movescalerotate list when no
        /// target is given. Each matched item is replaced by its copy in solu_id_item_dict, and the
        /// container's reset_operate is called with it. The first unknown code returns false, but
        /// items for earlier codes have already been dispatched by then.
        /// </summary>
        internal bool EVENT_reset_operate(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                //动作方法输出日志文件
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null)
                    glbinfo = GlobalInfo.Instance;

                var uicodes = new List<string>();
                // Split runs only for a non-blank target, so uicodes is empty only when the
                // parameter or its target is missing. A formatted value of "a,b" yields codes a
                // and b; Split does not trim, so spaces around commas become part of a code.
                if (ev_info.do_event_param != null && !string.IsNullOrWhiteSpace(ev_info.do_event_param.target_uicode))
                {
                    uicodes = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo).Split(',').ToList();
                }//可能是多对象，并用逗号分割
                if (uicodes.Count == 0)
                    uicodes = UI_INST.itemid_can_operate_movescalerotate;//如果为空，则默认放缩移动文字图片等作品都可以进行重置

                foreach (var curr_uicode in uicodes)
                {
                    // A code may name items by uicode, which can map to several items, or a single
                    // item by id. uicode is tried first.
                    if (!UI_INST.uielement_uiitem_uicode_item.ContainsKey(curr_uicode) && !UI_INST.uielement_uiitem_id_item.ContainsKey(curr_uicode))
                    {
                        Loger.ev("※※※" + ev_info.id + "事件中，重置编辑状态失败，因为目标对象不存在" + curr_uicode + "，跳过。");
                        return false;
                    }
                    var uiitems = new List<uiitem_base>();
                    if (UI_INST.uielement_uiitem_uicode_item.ContainsKey(curr_uicode))
                        uiitems.AddRange(UI_INST.uielement_uiitem_uicode_item[curr_uicode]);
                    else if (UI_INST.uielement_uiitem_id_item.ContainsKey(curr_uicode))
                        uiitems.Add(UI_INST.uielement_uiitem_id_item[curr_uicode]);
                    foreach (var uiitem in uiitems)
                    {
                        // The element is taken from the id map before the UI callback, and the
                        // callback closes over this element and uiitem.
                        var ele = UI_INST.uielement_uiitem_id_fe[uiitem.id];
                        StaticTool.do_ui(ele, () =>
                        {
                            try
                            {
                                var ui_panel = ele as IViewContainer;
                                if (ui_panel == null)
                                    return;
                                // solu_id_item_dict holds the stored item for each id; items
                                // without an entry are left alone.
                                if (!solu_id_item_dict.ContainsKey(uiitem.id)) return;
                                var uiitem_init = solu_id_item_dict[uiitem.id];
                                // All four lookups are repointed to the stored item before the
                                // reset. Later lookups by element, uicode or id then reach the
                                // restored object instead of the edited one.
                                UI_INST.uielement_uiitem[ele] = uiitem_init;
                                if (uiitem_init != null)
                                {
                                    UI_INST.uielement_uiitem_uicode_item_set(uiitem_init.uicode, uiitem_init);
                                    UI_INST.uielement_uiitem_uicode_fe_set(uiitem_init.uicode, ele);
                                    UI_INST.uielement_uiitem_id_item[uiitem_init.id] = uiitem_init;
                                    UI_INST.uielement_uiitem_id_fe[uiitem_init.id] = ele;
                                }

                                // reset_operate receives the item just stored in uielement_uiitem,
                                // which is the restored copy.
                                ui_panel.reset_operate(UI_INST.uielement_uiitem[ele]);
                                Loger.ev(ev_info.id + "事件中，重置编辑状态成功:" + uiitem.id);
                            }
                            catch (Exception ex)
                            {
                                // A failure for one item is logged and does not stop the remaining
                                // items.
                                Loger.ev(ev_info.id + "事件中，重置编辑状态失败，异常：" + ex);
                                Loger.error(ex);
                            }
                        }, 0);
                    }
                }
                // true means every code was found; failures inside the UI callbacks appear only in
                // the log.
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// UWP counterpart of EVENT_reset_operate, working over UI_INST_Uwp. Each item's restore is
        /// queued through StaticTool.begin_do_ui at Normal dispatcher priority.
        /// </summary>
        internal bool EVENT_reset_operate_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                //动作方法输出日志文件
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null)
                    glbinfo = GlobalInfo.Instance;

                var uicodes = new List<string>();
                if (ev_info.do_event_param != null && !string.IsNullOrWhiteSpace(ev_info.do_event_param.target_uicode))
                {
                    uicodes = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo).Split(',').ToList();
                }//可能是多对象，并用逗号分割
                if (uicodes.Count == 0)
                    uicodes = UI_INST_Uwp.itemid_can_operate_movescalerotate;//如果为空，则默认放缩移动文字图片等作品都可以进行重置

                foreach (var curr_uicode in uicodes)
                {
                    if (!UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(curr_uicode) && !UI_INST_Uwp.uielement_uiitem_id_item.ContainsKey(curr_uicode))
                    {
                        Loger.ev("※※※" + ev_info.id + "事件中，重置编辑状态失败，因为目标对象不存在" + curr_uicode + "，跳过。");
                        return false;
                    }
                    var uiitems = new List<uiitem_base>();
                    if (UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(curr_uicode))
                        uiitems.AddRange(UI_INST_Uwp.uielement_uiitem_uicode_item[curr_uicode]);
                    else if (UI_INST_Uwp.uielement_uiitem_id_item.ContainsKey(curr_uicode))
                        uiitems.Add(UI_INST_Uwp.uielement_uiitem_id_item[curr_uicode]);
                    foreach (var uiitem in uiitems)
                    {
                        var ele = UI_INST_Uwp.uielement_uiitem_id_fe[uiitem.id];
                        StaticTool.begin_do_ui(ele, () =>
                        {
                            try
                            {
                                var ui_panel = ele as IViewContainer;
                                if (ui_panel == null)
                                    return;
                                if (!solu_id_item_dict.ContainsKey(uiitem.id)) return;
                                var uiitem_init = solu_id_item_dict[uiitem.id];
                                UI_INST_Uwp.uielement_uiitem[ele] = uiitem_init;
                                if (uiitem_init != null)
                                {
                                    UI_INST_Uwp.uielement_uiitem_uicode_item_set(uiitem_init.uicode, uiitem_init);
                                    UI_INST_Uwp.uielement_uiitem_uicode_fe_set(uiitem_init.uicode, ele);
                                    UI_INST_Uwp.uielement_uiitem_id_item[uiitem_init.id] = uiitem_init;
                                    UI_INST_Uwp.uielement_uiitem_id_fe[uiitem_init.id] = ele;
                                }

                                ui_panel.reset_operate(UI_INST_Uwp.uielement_uiitem[ele]);
                                Loger.ev(ev_info.id + "事件中，重置编辑状态成功:" + uiitem.id);
                            }
                            catch (Exception ex)
                            {
                                Loger.ev(ev_info.id + "事件中，重置编辑状态失败，异常：" + ex);
                                Loger.error(ex);
                            }
                        }, 0, Windows.UI.Core.CoreDispatcherPriority.Normal);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }



        /// <summary>
        /// Restores the Effect of WPF elements to the value saved in
        /// AnimationHelper.ele_effect_init, which is keyed by the element's hash code. Unlike the
        /// operate reset, an unknown code is logged and skipped, and the remaining codes are still
        /// processed. There is no fallback list when no target is given.
        /// </summary>
        internal bool EVENT_reset_effect(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                //动作方法输出日志文件
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null)
                    glbinfo = GlobalInfo.Instance;

                var curr_uicodes = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo).Split(',');
                foreach (var curr_uicode in curr_uicodes)
                {
                    if (!UI_INST.uielement_uiitem_uicode_item.ContainsKey(curr_uicode))
                    {
                        Loger.ev("※※※" + ev_info.id + "事件中，重置编辑状态失败，因为目标对象不存在" + curr_uicode + "，跳过。");
                        continue;
                    }
                    // Only the first item registered under a uicode is reset.
                    var uiitem = (UI_INST.uielement_uiitem_uicode_item[curr_uicode]).FirstOrDefault();
                    var ele = UI_INST.uielement_uiitem_id_fe[uiitem.id];
                    StaticTool.begin_do_ui(ele, () =>
                    {
                        try
                        {
                            // The saved effect is looked up by GetHashCode, so it matches only
                            // when the element's hash code equals the one used when the effect was
                            // stored.
                            var unique = ele.GetHashCode();
                            if (AnimationHelper.ele_effect_init.ContainsKey(unique))
                            {
                                // Effect is assigned only when it differs from the saved value.
                                // Success is logged whenever a saved entry exists, whether or not
                                // anything changed.
                                if (AnimationHelper.ele_effect_init[unique] != ele.Effect)
                                {
                                    ele.Effect = AnimationHelper.ele_effect_init[unique];
                                }
                                Loger.ev(ev_info.id + "事件中，重置效果状态成功:" + uiitem.id);
                            }
                        }
                        catch (Exception ex)
                        {
                            Loger.ev(ev_info.id + "事件中，重置效果状态失败，异常：" + ex);
                            Loger.error(ex);
                        }
                    }, 0);
                }
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Resolves each comma-separated code in the UWP registries the same way as
        /// EVENT_reset_effect and skips unknown codes with a log entry. It queues one callback per
        /// element at Normal priority.
        /// </summary>
        internal bool EVENT_reset_effect_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                //动作方法输出日志文件
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null)
                    glbinfo = GlobalInfo.Instance;

                var curr_uicodes = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo).Split(',');
                foreach (var curr_uicode in curr_uicodes)
                {
                    if (!UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(curr_uicode))
                    {
                        Loger.ev("※※※" + ev_info.id + "事件中，重置编辑状态失败，因为目标对象不存在" + curr_uicode + "，跳过。");
                        continue;
                    }
                    var uiitem = (UI_INST_Uwp.uielement_uiitem_uicode_item[curr_uicode]).FirstOrDefault();
                    var ele = UI_INST_Uwp.uielement_uiitem_id_fe[uiitem.id];
                    StaticTool.begin_do_ui(ele, () =>
                    {
                        try
                        {
                            var unique = ele.GetHashCode();
                        }
                        catch (Exception ex)
                        {
                            Loger.ev(ev_info.id + "事件中，重置效果状态失败，异常：" + ex);
                            Loger.error(ex);
                        }
                    }, 0, Windows.UI.Core.CoreDispatcherPriority.Normal);
                }
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex + "," + ex.StackTrace);
                return false;
            }
        }

        #endregion
    }
}
