/*
 * Event handlers on the main window that change the UI items registered in UI_INST (WPF) and
 * UI_INST_Uwp (Windows.UI.Xaml). Both registries map uicode and id to model items (uiitem_base)
 * and to their framework elements. Each EVENT_ handler takes a do_event_info, passes the
 * LogMethodCall gate, resolves the GlobalInfoInst to use, then acts: it sets pen colour, publishes
 * reset-draw or test messages, invokes a method named in a text parameter, or moves or copies an
 * item into a container. The add handlers keep the model's ele_childs list and the container
 * canvas's Children in step, changing the model first and then the visual tree on the UI thread.
 * do_set_item_property writes one property to several items, both on the model and, for layout
 * names, on the element.
 */
using CameraControl.Devices;
using Lib.CanonNative;
using Newtonsoft.Json.Linq;
using PhotoApp.Enums;
using PhotoApp.Tool;
using PhotoApp.UC;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Color = System.Drawing.Color;
using Image = System.Drawing.Image;

namespace PhotoApp
{
    #region MainWindow
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Returns true only when every non-blank id in the comma-separated target_itemid was
        /// resolved; an unresolved id returns false at once, and ids processed before it stay
        /// updated.
        /// </summary>
        internal async Task<bool> do_set_item_property(string target_itemid, string target_propertyname, string target_propertyvalue, bool enc_base64)
        {
            try
            {
                // Base64 encoding happens before GetFmtName formatting, so the formatter sees the
                // encoded text, not the raw value.
                if (enc_base64) target_propertyvalue = StringToBase64Safe(target_propertyvalue);
                target_propertyvalue = FileNameHelper.GetFmtName(target_propertyvalue, "");
                // ValStr normalises the id string before the split, so "a,,b" processes a and b
                // and skips the blank entry.
                foreach (var t_id in StaticTool.ValStr(target_itemid).Split(','))
                {
                    if (string.IsNullOrWhiteSpace(t_id)) continue;
                    FrameworkElement fe_to_update = null;
                    uiitem_base item_to_update = null;
                    // Lookup by uicode takes priority over lookup by id. A uicode can map to
                    // several items, and only the first registered item and element are used.
                    if (UI_INST.uielement_uiitem_uicode_item.ContainsKey(t_id))
                    {
                        fe_to_update = UI_INST.uielement_uiitem_uicode_fe[t_id].FirstOrDefault();
                        item_to_update = UI_INST.uielement_uiitem_uicode_item[t_id].FirstOrDefault();
                    }
                    else if (UI_INST.uielement_uiitem_id_item.ContainsKey(t_id))
                    {
                        fe_to_update = UI_INST.uielement_uiitem_id_fe[t_id];
                        item_to_update = UI_INST.uielement_uiitem_id_item[t_id];
                    }

                    if (item_to_update == null)
                        return false;
                    // The model is updated by reflection for every property name, even ones the
                    // switch below ignores and even when no element exists.
                    ReflectHelper.SetItemPropertyVal(item_to_update, t_id, target_propertyname, target_propertyvalue);

                    if (fe_to_update != null)
                    {
                        // The element update is awaited on the element's dispatcher, so the loop
                        // only moves to the next id after the visual change ran.
                        await StaticTool.begin_do_ui(fe_to_update, () =>
                        {
                            // ValDb converts the text value to a number for every case, and the
                            // name match is case-insensitive, so "Left" and "LEFT" both set
                            // Canvas.Left.
                            double val = StaticTool.ValDb(target_propertyvalue);
                            switch (target_propertyname.ToLower())
                            {
                                case "left":
                                    Canvas.SetLeft(fe_to_update, val);
                                    break;
                                case "top":
                                    Canvas.SetTop(fe_to_update, val);
                                    break;
                                case "right":
                                    Canvas.SetRight(fe_to_update, val);
                                    break;
                                case "bottom":
                                    Canvas.SetBottom(fe_to_update, val);
                                    break;
                                case "width":
                                    fe_to_update.Width = val;
                                    break;
                                case "height":
                                    fe_to_update.Height = val;
                                    break;
                                case "render_scale":
                                    // render_scale applies the same value to both axes, and only
                                    // when the element's RenderTransform is a TransformGroup
                                    // holding a ScaleTransform.
                                    if (fe_to_update.RenderTransform is TransformGroup)
                                    {
                                        ScaleTransform st = (fe_to_update.RenderTransform as TransformGroup).Children.OfType<ScaleTransform>().FirstOrDefault();
                                        st.ScaleX = val;
                                        st.ScaleY = val;
                                    }
                                    break;
                            }
                        });
                    }
                    item_to_update = null;

                }
                // An empty or all-blank id list reaches here without touching anything and still
                // returns true.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception, from the reflection write or from the awaited UI work, is logged
                // and reported as false.
                Loger.error(ex);
                return false;
            }
        }
        /// <summary>
        /// Sets the drawing pen colour from the centre pixel of the image at val_img_path, then
        /// publishes SltPenBrushChanged so listeners pick up the new brush.
        /// </summary>
        internal bool EVENT_pen_color_changed(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                // LogMethodCall acts as a gate: when it returns false the handler stops before any
                // state changes.
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info))
                    return false;
                // An event-level ginfo overrides the passed glbinfo. If ginfo is set but is not a
                // GlobalInfoInst, the cast yields null and the singleton is used instead of the
                // argument.
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null)
                    glbinfo = GlobalInfo.Instance;
                //使用色板图中心的颜色，修改了画笔颜色。
                string img_path = ev_info.do_event_param.val_img_path;
                // With no file at the path the pen falls back to black.
                Color pix = Color.Black;
                if (File.Exists(img_path))
                {
                    var bmp = Image.FromFile(img_path) as Bitmap;
                    // Integer division picks the centre pixel: a 101×51 image samples (50, 25),
                    // and a 100×50 image samples (50, 25) as well.
                    pix = bmp.GetPixel(bmp.Width / 2, bmp.Height / 2);
                    // Disposing the bitmap releases the file handle that Image.FromFile keeps
                    // open.
                    bmp.Dispose();
                }
                // Only R, G and B are copied, and FromRgb makes the pen colour fully opaque
                // whatever the pixel's alpha was.
                glbinfo.curr_drawing_pencolor = System.Windows.Media.Color.FromRgb(pix.R, pix.G, pix.B);
                // is_asyn selects the asynchronous publish variant; the message type is the same
                // either way.
                if (ev_info.is_asyn)
                    MsgManager.PublishMsgAsyn(PubMsgType.SltPenBrushChanged);
                else
                    MsgManager.PublishMsg(PubMsgType.SltPenBrushChanged);
                Loger.ev(ev_info.id + "事件中，成功通知了画笔颜色改变事件。");
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions go to the per-group API log, keyed by the current photo group number
                // and group uid.
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex.ToString() + "," + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// Publishes ResetDraw with a payload of the formatted target_uicode, or an empty string
        /// when the event has no parameters.
        /// </summary>
        internal bool EVENT_reset_draw(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info))
                    return false;
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null)
                    glbinfo = GlobalInfo.Instance;
                // The target uicode is formatted against the resolved glbinfo before publishing,
                // so placeholders resolve for that instance.
                if (ev_info.is_asyn)
                    MsgManager.PublishMsgAsyn(PubMsgType.ResetDraw, ev_info.do_event_param == null ? "" : FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo));
                else
                    MsgManager.PublishMsg(PubMsgType.ResetDraw, ev_info.do_event_param == null ? "" : FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo));
                Loger.ev(ev_info.id + "事件中，成功通知了画板重置事件。");
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex.ToString() + "," + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// Publishes a UI_OK message, using the event's val text when it is present and not blank,
        /// and "OK" otherwise.
        /// </summary>
        internal bool EVENT_test_msg(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info))
                    return false;
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null)
                    glbinfo = GlobalInfo.Instance;
                // The success line is logged before the message is published.
                Loger.ev(ev_info.id + "事件中，成功发出了测试消息。");
                if (ev_info.do_event_param != null && !string.IsNullOrWhiteSpace(ev_info.do_event_param.val))
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, ev_info.do_event_param.val);
                else
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, "OK");
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }

        }
        /// <summary>
        /// Invokes a method described by val_api_param in the form
        /// isstatic,typepath,methodname[,types[,args]], with types and args separated by
        /// semicolons.
        /// </summary>
        internal bool EVENT_find_method(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info))
                    return false;

                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null)
                    glbinfo = GlobalInfo.Instance;

                // Missing parameters or a blank api string fail before any parsing.
                param_info info_paramer = ev_info.do_event_param;
                if (info_paramer == null || string.IsNullOrWhiteSpace(info_paramer.val_api_param))
                {
                    Loger.ev(ev_info.id + "事件中，参数错误，无法处理。");
                    return false;
                }

                // For example, "false,,ResetView,System.String,abc" looks up an instance method
                // ResetView(string) on this window and calls it with "abc".
                var api_parts = info_paramer.val_api_param.Split(',');
                // The first three fields are required; typepath may be empty for instance calls
                // because it is only read in the static branch.
                if (api_parts.Length < 3)
                {
                    Loger.ev(ev_info.id + "事件中，参数不足，无法处理。");
                    return false;
                }
                //是否是静态方法
                bool isstatic = api_parts[0].ToLower() == "true";
                //类的路径
                string typepath = api_parts[1];
                //方法名
                string methodname = api_parts[2];
                if (string.IsNullOrWhiteSpace(methodname))
                {
                    Loger.ev(ev_info.id + "事件中，目标方法无效，无法处理。");
                    return false;
                }
                // An empty types array matches only parameterless overloads.
                Type[] types = Type.EmptyTypes;
                // Without a types field, types stays empty. Type.GetType returns null for names it
                // cannot resolve, and those nulls go into the signature array.
                if (api_parts.Length > 3)
                    types = StaticTool.ValStr(api_parts[3]).Split(';').Where(a => !string.IsNullOrWhiteSpace(a)).Select(a => Type.GetType(a)).ToArray();
                //参数
                object[] parameters = null;
                // Arguments are always passed as strings, so the resolved signature must take
                // strings. Without an args field, parameters stays null and Invoke calls the
                // method with no arguments.
                if (api_parts.Length > 4)
                    parameters = StaticTool.ValStr(api_parts[4]).Split(';').Where(a => !string.IsNullOrWhiteSpace(a)).Select(a => (object)a).ToArray();
                // target stays null for static methods, which is what MethodInfo.Invoke expects.
                MethodInfo mtd = null;
                object target = null;
                if (!isstatic)
                {
                    target = this;
                    // Only non-public instance methods of this window's runtime type are searched,
                    // so internal handlers such as these EVENT_ methods are reachable.
                    mtd = GetType().GetMethod(methodname, BindingFlags.Instance | BindingFlags.NonPublic, null, types, null);
                    if (mtd == null)
                    {
                        // When the plain name is not found, the same name with a "_uwp" suffix is
                        // tried. This lets one event name reach the Uwp variant of a handler.
                        mtd = GetType().GetMethod(methodname + "_uwp", BindingFlags.Instance | BindingFlags.NonPublic, null, types, null);
                    }
                }
                else
                {
                    // The static branch resolves typepath with Type.GetType and searches only
                    // non-public static methods, again falling back to the "_uwp" name.
                    var type_ = Type.GetType(typepath);
                    if (type_ != null)
                        mtd = Type.GetType(typepath).GetMethod(methodname, BindingFlags.Static | BindingFlags.NonPublic, null, types, null);
                    if (mtd == null)
                    {
                        mtd = Type.GetType(typepath).GetMethod(methodname + "_uwp", BindingFlags.Static | BindingFlags.NonPublic, null, types, null);
                    }
                }
                if (mtd == null)
                {
                    Loger.ev(ev_info.id + "事件中，目标方法未找到，无法处理。");
                    return false;
                }

                // Exceptions thrown inside the invoked method arrive wrapped in
                // TargetInvocationException and are handled by the catch below as a false result.
                mtd.Invoke(target, parameters);
                Loger.ev(ev_info.id + "事件中，成功找到了对应的方法并执行。");
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex.ToString() + "," + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// Moves an existing item, or a fresh copy of it, under the container given by
        /// target_uicode. It updates both the model child list and the container's WPF canvas.
        /// </summary>
        internal bool EVENT_add_ele_to_ui(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info))
                    return false;
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null)
                    glbinfo = GlobalInfo.Instance;
                // The container uicode is formatted with glbinfo before lookup, while val_uicode
                // for the source item further down is used as given.
                string target_uicode = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo);
                if (!UI_INST.uielement_uiitem_uicode_item.ContainsKey(target_uicode))
                {
                    Loger.ev("※※※" + ev_info.id + "事件中，添加元素到容器失败，因为目标对象不存在" + target_uicode + "，跳过。");
                    return false;
                }
                // The first item registered under the uicode is the container, and its child list
                // is created on first use.
                var uiitem = UI_INST.uielement_uiitem_uicode_item[target_uicode].FirstOrDefault();
                if (uiitem.ele_childs == null)
                    uiitem.ele_childs = new List<uiitem_base>();

                // An explicit val_ele wins; the val_uicode lookup is only tried when val_ele is
                // null.
                uiitem_base uiinfo_new = ev_info.do_event_param.val_ele;
                if (uiinfo_new == null && !string.IsNullOrWhiteSpace(ev_info.do_event_param.val_uicode))
                {
                    if (UI_INST.uielement_uiitem_uicode_item.ContainsKey(ev_info.do_event_param.val_uicode))
                        uiinfo_new = UI_INST.uielement_uiitem_uicode_item[ev_info.do_event_param.val_uicode].FirstOrDefault();
                }
                //复制一份新的
                if (ev_info.do_event_param.is_create_new)
                {
                    // The copy gets new GUIDs for id and uicode, so the parent search below finds
                    // no existing parent for it and the original stays where it was.
                    uiinfo_new = uiinfo_new.DeepCopy();
                    uiinfo_new.id = Guid.NewGuid().ToString();
                    uiinfo_new.uicode = Guid.NewGuid().ToString();
                }
                // The container must also be registered by id, because its element is fetched from
                // the id map on the next line.
                if (uiinfo_new == null || !UI_INST.uielement_uiitem_id_item.ContainsKey(uiitem.id))
                {
                    Loger.ev("※※※" + ev_info.id + "事件中，添加元素到容器失败，因为目标对象无效" + target_uicode + "，跳过。");
                    return false;
                }
                var uiv = UI_INST.uielement_uiitem_id_fe[uiitem.id];
                // The result below is true once this block is handed to do_ui, because exceptions
                // inside the block are caught and logged there and never reach the return value.
                StaticTool.do_ui(Application.Current, () =>
                {
                    try
                    {
                        //从其他子元素中减去
                        var parent = UI_INST.uielement_uiitem.Values.FirstOrDefault(a => a.ele_childs != null && a.ele_childs.Any(b => b.id == uiinfo_new.id));
                        // An item already under another parent is detached from that parent's
                        // child list and its element is removed from its Panel. The item is
                        // therefore moved, not duplicated.
                        if (parent != null)
                        {
                            parent.ele_childs.Remove(parent.ele_childs.First(a => a.id == uiinfo_new.id));
                            if (UI_INST.uielement_uiitem_id_item.ContainsKey(uiinfo_new.id))
                            {
                                var uiv_ = UI_INST.uielement_uiitem_id_fe[uiinfo_new.id];
                                var pr = uiv_.Parent as Panel;
                                if (pr != null)
                                    pr.Children.Remove(uiv_);
                            }

                        }
                        //添加到当前父元素中
                        if (ev_info.do_event_param.add_idx > -1)
                        {
                            // The index is clamped to [0, Count], so a requested index at or past
                            // the end appends. With 3 children and add_idx 5, the new item goes in
                            // at 3. With an empty list, it goes in at 0.
                            uiitem.ele_childs.Insert(Math.Max(0, Math.Min(uiitem.ele_childs.Count, ev_info.do_event_param.add_idx)), uiinfo_new);
                        }
                        else
                            uiitem.ele_childs.Add(uiinfo_new);

                        // The canvas is the cv of a UC_BG or UC_BG_ViewBox, either the container
                        // itself or the ContentEle of an IViewContainer. For any other container
                        // type the block returns after the model list was already changed.
                        FrameworkElement p = uiv;
                        Canvas canv = null;
                        if (p is IViewContainer)
                        {
                            if ((p as IViewContainer).ContentEle is UC_BG_ViewBox)
                                canv = ((p as IViewContainer).ContentEle as UC_BG_ViewBox).cv;
                            else if ((p as IViewContainer).ContentEle is UC_BG)
                                canv = ((p as IViewContainer).ContentEle as UC_BG).cv;

                        }
                        else if (p is UC_BG)
                        {
                            canv = (p as UC_BG).cv;
                        }
                        else if (p is UC_BG_ViewBox)
                        {
                            canv = (p as UC_BG_ViewBox).cv;
                        }

                        if (canv == null)
                            return;
                        // Get_View supplies the element for the item; a null result stops the
                        // block with the model already updated.
                        UIElement target_add = UI_INST.Get_View(uiinfo_new);
                        if (target_add == null)
                            return;
                        // A WPF element can have only one visual parent, so it is removed from its
                        // current Panel before being added to the canvas.
                        Panel partent_ = (target_add as FrameworkElement).Parent as Panel;
                        if (partent_ != null)
                            partent_.Children.Remove(target_add);

                        // The new element is placed above all current children: with z-indexes 0,
                        // 2 and 5 it gets 6, and on an empty canvas it gets 1.
                        var z_ = canv.Children.OfType<UIElement>().ToList();
                        int z_max_ = 0;
                        if (z_.Any())
                            z_max_ = z_.Max(a => Panel.GetZIndex(a));
                        z_max_++;
                        Panel.SetZIndex(target_add, z_max_);
                        (target_add as FrameworkElement).DataContext.As<uiitem_base>().is_del_into_cache = false;
                        // The canvas insert uses the same [0, Count] clamp as the model list. The
                        // two positions match only when both lists hold the same children in the
                        // same order.
                        if (ev_info.do_event_param.add_idx > -1)
                        {
                            canv.Children.Insert(Math.Max(0, Math.Min(canv.Children.Count, ev_info.do_event_param.add_idx)), target_add);
                        }
                        else
                            canv.Children.Add(target_add);

                        // visible_after_event is tri-state: true shows, false collapses, and any
                        // other value leaves both the element and the model flag as they were.
                        if (ev_info.do_event_param.visible_after_event == true)
                        {
                            target_add.Visibility = Visibility.Visible;
                            uiinfo_new.visible = true;
                        }
                        else if (ev_info.do_event_param.visible_after_event == false)
                        {
                            target_add.Visibility = Visibility.Collapsed;
                            uiinfo_new.visible = false;
                        }
                        Loger.ev(ev_info.id + "事件中，成功将指定元素添加到目标容器中。");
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
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex.ToString() + "," + ex.StackTrace);
                return false;
            }

        }
        /// <summary>
        /// The Uwp counterpart of EVENT_add_ele_to_ui, using UI_INST_Uwp and Windows.UI.Xaml types.
        /// It adds text formatting and translation, a DrawHelper check, a width override for
        /// TransTextBox items, and renumbering of all z-indexes after the insert.
        /// </summary>
        internal bool EVENT_add_ele_to_ui_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info))
                    return false;
                if (ev_info.ginfo != null)
                    glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null)
                    glbinfo = GlobalInfo.Instance;
                string target_uicode = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo);
                // Same container lookup as the WPF version, but against the Uwp registries.
                if (!UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(target_uicode))
                {
                    Loger.ev("※※※" + ev_info.id + "事件中，添加元素到容器失败，因为目标对象不存在" + target_uicode + "，跳过。");
                    return false;
                }
                var uiitem = UI_INST_Uwp.uielement_uiitem_uicode_item[target_uicode].FirstOrDefault();
                if (uiitem.ele_childs == null)
                    uiitem.ele_childs = new List<uiitem_base>();

                uiitem_base uiinfo_new = ev_info.do_event_param.val_ele;
                if (uiinfo_new == null && !string.IsNullOrWhiteSpace(ev_info.do_event_param.val_uicode))
                {
                    if (UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(ev_info.do_event_param.val_uicode))
                        uiinfo_new = UI_INST_Uwp.uielement_uiitem_uicode_item[ev_info.do_event_param.val_uicode].FirstOrDefault();
                }
                //复制一份新的
                if (ev_info.do_event_param.is_create_new)
                {
                    // As in the WPF version, the copy gets new GUIDs so it is not found under an
                    // existing parent.
                    uiinfo_new = uiinfo_new.DeepCopy();
                    uiinfo_new.id = Guid.NewGuid().ToString();
                    uiinfo_new.uicode = Guid.NewGuid().ToString();
                }
                if (uiinfo_new == null || !UI_INST_Uwp.uielement_uiitem_id_item.ContainsKey(uiitem.id))
                {
                    Loger.ev("※※※" + ev_info.id + "事件中，添加元素到容器失败，因为目标对象无效" + target_uicode + "，跳过。");
                    return false;
                }
                //将翻译显示到目标元素中
                bool istrans_textbox = uiinfo_new.layer_type == layertype.Ext && uiinfo_new.ext_1 == "TransTextBox";
                // Text, colour and font are formatted, and the text is translated via
                // PepeLang.trans, for text inputs, images and TransTextBox ext items. This runs
                // before the view is built, so the view sees the final values.
                if (uiinfo_new.layer_type == layertype.TextInput || uiinfo_new.layer_type == layertype.Img || istrans_textbox)
                {
                    uiinfo_new.text = PepeLang.trans(FileNameHelper.GetFmtName(StaticTool.ValStr(uiinfo_new.text), "", glbinfo));
                    uiinfo_new.text_color = FileNameHelper.GetFmtName(StaticTool.ValStr(uiinfo_new.text_color), "", glbinfo);
                    uiinfo_new.text_font = FileNameHelper.GetFmtName(StaticTool.ValStr(uiinfo_new.text_font), "", glbinfo);
                }
                // DrawHelper.Check_AddOperate_AddEle is called before any UI work, with the event,
                // the new item and the formatted container uicode.
                DrawHelper.Check_AddOperate_AddEle(ev_info, uiinfo_new, target_uicode);
                var uiv = UI_INST_Uwp.uielement_uiitem_id_fe[uiitem.id];
                // The work is dispatched through the Uwp window's gridContainer, with extra
                // arguments 0, 20 and 2000 passed to do_ui.
                StaticTool.do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () =>
                {
                    try
                    {
                        //从其他子元素中减去
                        var parent = UI_INST_Uwp.uielement_uiitem.Values.FirstOrDefault(a => a.ele_childs != null && a.ele_childs.Any(b => b.id == uiinfo_new.id));
                        if (parent != null)
                        {
                            // Detaching from a previous parent works as in the WPF version, using
                            // the Uwp Panel type.
                            parent.ele_childs.Remove(parent.ele_childs.First(a => a.id == uiinfo_new.id));
                            if (UI_INST_Uwp.uielement_uiitem_id_item.ContainsKey(uiinfo_new.id))
                            {
                                var uiv_ = UI_INST_Uwp.uielement_uiitem_id_fe[uiinfo_new.id];
                                var pr = uiv_.Parent as Windows.UI.Xaml.Controls.Panel;
                                if (pr != null)
                                    pr.Children.Remove(uiv_);
                            }

                        }
                        //添加到当前父元素中
                        if (ev_info.do_event_param.add_idx > -1)
                        {
                            uiitem.ele_childs.Insert(Math.Max(0, Math.Min(uiitem.ele_childs.Count, ev_info.do_event_param.add_idx)), uiinfo_new);
                        }
                        else
                            uiitem.ele_childs.Add(uiinfo_new);

                        Windows.UI.Xaml.FrameworkElement p = uiv;
                        Windows.UI.Xaml.Controls.Canvas canv = null;
                        if (p is IViewContainer)
                        {
                            if ((p as IViewContainer).ContentEle is UC_BG_ViewBox_Uwp)
                                canv = ((p as IViewContainer).ContentEle as UC_BG_ViewBox_Uwp).cv;
                            else if ((p as IViewContainer).ContentEle is UC_BG_Uwp)
                                canv = ((p as IViewContainer).ContentEle as UC_BG_Uwp).cv;

                        }
                        else if (p is UC_BG_Uwp)
                        {
                            canv = (p as UC_BG_Uwp).cv;
                        }
                        else if (p is UC_BG_ViewBox_Uwp)
                        {
                            canv = (p as UC_BG_ViewBox_Uwp).cv;
                        }

                        if (canv == null)
                            return;

                        // For a TransTextBox the item's width is overwritten with the value from
                        // get_display_height before its view is fetched.
                        if (istrans_textbox)
                        {
                            //覆盖宽度
                            uiinfo_new.width = UC_TransTextBox_Uwp.get_display_height(uiinfo_new);
                        }
                        Windows.UI.Xaml.UIElement target_add = UI_INST_Uwp.Get_View(uiinfo_new);
                        if (target_add == null)
                            return;
                        Windows.UI.Xaml.Controls.Panel partent_ = (target_add as Windows.UI.Xaml.FrameworkElement).Parent as Windows.UI.Xaml.Controls.Panel;
                        if (partent_ != null)
                            partent_.Children.Remove(target_add);

                        // The max+1 z-index set here is temporary: the loop after the insert
                        // renumbers every child.
                        var z_ = canv.Children.OfType<Windows.UI.Xaml.UIElement>().ToList();
                        int z_max_ = 0;
                        if (z_.Any())
                            z_max_ = z_.Max(a => Windows.UI.Xaml.Controls.Canvas.GetZIndex(a));
                        z_max_++;
                        Windows.UI.Xaml.Controls.Canvas.SetZIndex(target_add, z_max_);
                        (target_add as Windows.UI.Xaml.FrameworkElement).DataContext.As<uiitem_base>().is_del_into_cache = false;
                        if (ev_info.do_event_param.add_idx > -1)
                        {
                            canv.Children.Insert(Math.Max(0, Math.Min(canv.Children.Count, ev_info.do_event_param.add_idx)), target_add);
                        }
                        else
                            canv.Children.Add(target_add);
                        // Each child's z-index is set to its position in Children, so stacking
                        // follows list order. For example, inserting at add_idx 1 among three
                        // children gives z-indexes 0 to 3, and the new element ends up at 1, not
                        // on top.
                        for (int i = 0; i < canv.Children.Count; i++)
                        {
                            Windows.UI.Xaml.Controls.Canvas.SetZIndex(canv.Children[i], i);
                        }
                        // Visibility follows the same tri-state rule as the WPF version.
                        if (ev_info.do_event_param.visible_after_event == true)
                        {
                            target_add.Visibility = Windows.UI.Xaml.Visibility.Visible;
                            uiinfo_new.visible = true;
                        }
                        else if (ev_info.do_event_param.visible_after_event == false)
                        {
                            target_add.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                            uiinfo_new.visible = false;
                        }
                        Loger.ev(ev_info.id + "事件中，成功将指定元素添加到目标容器中。");
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                }, 0, 20, 2000);


                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex.ToString() + "," + ex.StackTrace);
                return false;
            }

        }

    }
    #endregion 
}
