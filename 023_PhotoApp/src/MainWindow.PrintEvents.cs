/*
 * Event handlers on the main window. They route extended UI events, pick a print template, prepare
 * and queue a print job, advance the photo index, render the code image for the current session,
 * and change the print count. Each handler first passes the event through LogMethodCall, then uses
 * ev_info.ginfo or GlobalInfo.Instance as its state, and returns false when it rejects the event
 * or catches an exception. The print path spans three methods: do_check_qr_to_img draws code
 * images into the merged picture, and when that file is locked it writes a ".qr.jpg" side file.
 * do_apply_pending_qr swaps that side file back in, and EVENT_print calls it before queuing.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Diagnostics;
using System.Diagnostics.Eventing.Reader;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.IO.Ports;
using System.Linq;
using System.Linq.Expressions;
using System.Media;
using System.Net.Http;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Json;
using System.Runtime.Versioning;
using System.Security.Policy;
using System.Text.Json;
using System.Threading;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System.Xml.Linq;
using System.Xml.Serialization;
using Windows.UI.Xaml.Automation.Peers;
using Newtonsoft.Json;
using OpenCvSharp;
using Lib.Model;
using PhotoApp.Enums;
using PhotoApp.Models;

namespace PhotoApp
{
    //主窗口 win名，
    public partial class MainWindow : System.Windows.Window, INotifyPropertyChanged
    {

        internal MainWindow win;


        #region 事件部分完整版本......

        #region 事件处理的核心逻辑

        /// <summary>
        /// Routes an extended event by event_ext_name. The empty name and three listed names go to
        /// EVENT_event_ext, the media cases call their helpers and report true, and any other name
        /// goes to ServerVersionHelper.EVENT_event_ext. The two animation cases and the
        /// window-close case do their work inside queued delegates, so the true they return only
        /// means the work was handed off.
        /// </summary>
        internal bool EVENT_event_ext_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {

            try
            {

                // A false from LogMethodCall stops the event before any state is touched; every
                // handler here opens the same way.
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info))
                    return false;

                // A context carried by the event wins over the argument. If ginfo is not a
                // GlobalInfoInst, the as cast yields null and the next line falls back to the
                // shared instance.
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;

                if (glbinfo == null) glbinfo = GlobalInfo.Instance;


                switch (ev_info.event_ext_name)
                {
                    // An event with no extended name is handled the same way as the three named
                    // cases below.
                    case "":
                    case "update_resource_from_plat":
                    case "auth_unvalid":
                    case "tip_dialog_warning":
                        return this.EVENT_event_ext(ev_info, glbinfo);
                    case "play-mp4-once":
                        this.PlayMp4Once(ev_info);
                        return true;
                    case "play-mp4-ready":
                        this.PrepareMp4ToStart(ev_info);
                        return true;
                    case "play-img-serial-once"://播放序列帧
                        this.PlayPngSerialOnce(ev_info);
                        return true;
                    case "play-img-serial-once-clear":
                        this.PlayPngSerialOnceClear(ev_info);
                        return true;
                    case "animation_local_stop":

                        // The target code list is formatted first, then split on commas with no
                        // trimming. For example "a,b" gives ["a","b"], but "a, b" gives " b",
                        // which matches no key and is skipped.
                        var tcodes_hide = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo).Split(new char[] { ',' });

                        // The UI work goes through begin_do_ui against the UWP window's grid, and
                        // the true below does not depend on what the delegate finds.
                        StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () =>
                        {
                            foreach (var tcode in tcodes_hide)
                            {
                                // Codes with no registered element are skipped without logging.
                                if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(tcode))
                                    continue;

                                // Only the first element registered for a code is used, and here
                                // it is the raw element; animation_local below passes it through
                                // try_get_container first.
                                Windows.UI.Xaml.FrameworkElement fe = UI_INST_Uwp.uielement_uiitem_uicode_fe[tcode].First();
                                AnimationHelper_Uwp.StopAnimationAll(fe);

                            }
                        });

                        return true;
                    case "close-win-hst":
                        // Queued on the WPF dispatcher, so this runs after the handler has already
                        // returned true. The WPF main window is shown and put in the taskbar
                        // before the UWP window is closed, so a window stays visible throughout.
                        Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            try
                            {
                                System.Windows.Application.Current.MainWindow.ShowInTaskbar = true;
                                System.Windows.Application.Current.MainWindow.Show();
                                if (UI_INST_Uwp.curr_win_uwp != null)
                                    UI_INST_Uwp.curr_win_uwp.Close();
                            }
                            catch (Exception ex)
                            {
                                // This catch is needed because the delegate runs after the outer
                                // try has completed, so errors here never reach the handler's own
                                // catch.
                                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex.ToString() + "," + ex.StackTrace);
                            }
                        }));
                        return true;
                    case "animation_local"://本地UI动画，传递target_uicode，执行目标UI的方式

                        // When this check reports true, the event counts as handled and nothing is
                        // animated.
                        if (check_event_page_outter(ev_info, "do_events:"))
                            return true;

                        string ev_val = ev_info.do_event_param.val;//动画类型,animation_local_once,animation_local_loop
                        var tcodes = FileNameHelper.GetFmtName(ev_info.do_event_param.target_uicode, "", glbinfo).Split(new char[] { ',' });

                        StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () =>
                        {
                            foreach (var tcode in tcodes)
                            {
                                if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(tcode))
                                    continue;


                                // FirstOrDefault with ?. lets an empty or null element list reach
                                // try_get_container as null.
                                Windows.UI.Xaml.FrameworkElement fe = UI_INST_Uwp.try_get_container(UI_INST_Uwp.uielement_uiitem_uicode_fe[tcode]?.FirstOrDefault());
                                // Running animations are stopped before the new one is applied, so
                                // repeated events do not stack animations on the same element.
                                AnimationHelper_Uwp.StopAnimationAll(fe);
                                // events_after_done is handed to the animation helper, so any
                                // follow-up events are tied to the animation and not run by this
                                // method.
                                AnimationHelper_Uwp.apply_animation_for_ui(ev_info, fe, ev_info.events_after_done, null, ev_info.do_event_param.val_text);


                                // The visibility override is applied only when the event sets
                                // visible_after_event and the element's DataContext is a
                                // uiitem_base.
                                uiitem_base ui = (fe.DataContext as uiitem_base);
                                if (ev_info.do_event_param.visible_after_event != null && ui != null)
                                    ui.visible = ev_info.do_event_param.visible_after_event.Value;
                            }
                        });
                        return true;
                    default:
                        // Names not listed above fall through to the server-side handler, which
                        // supplies the result.
                        return PhotoApp.Tool.ServerVersionHelper.EVENT_event_ext(ev_info, glbinfo);
                }

                return false;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex.ToString() + "," + ex.StackTrace);
                return false;
            }


        }


        /// <summary>
        /// Makes the template whose uicode equals the event's val_uicode the current one, then
        /// publishes SltPrintTmpltChanged with it. If no template matches, FirstOrDefault stores
        /// null and null is still published. The method returns false only when there is no
        /// template list or an exception is thrown.
        /// </summary>
        internal bool EVENT_slt_printtemplate_changed(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {

                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info))
                    return false;

                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;

                if (glbinfo == null) glbinfo = GlobalInfo.Instance;


                // Without a template list there is nothing to select from, so the event fails and
                // no message is sent.
                if (glbinfo.curr_print_tmplt_lst == null)
                    return false;

                param_info pagetarget = ev_info.do_event_param;

                //将索引更新 
                glbinfo.curr_print_tmplt = glbinfo.curr_print_tmplt_lst[""].FirstOrDefault((a) => { return a.uicode == pagetarget.val_uicode; });


                // is_asyn picks between the async and direct publish; the print count handlers
                // below follow the same rule.
                if (ev_info.is_asyn)
                    MsgManager.PublishMsgAsyn(PubMsgType.SltPrintTmpltChanged, new object[] { glbinfo.curr_print_tmplt });
                else
                    MsgManager.PublishMsg(PubMsgType.SltPrintTmpltChanged, new object[] { glbinfo.curr_print_tmplt });

                Loger.ev(ev_info.id + "事件中，成功通知了选定模板变化事件。");

                return true;
            }
            catch (Exception ex)
            {

                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex.ToString() + "," + ex.StackTrace);
                return false;

            }
        }


        /// <summary>
        /// Side-file path for an image with the code drawn in, made by appending ".qr.jpg" to the
        /// full name, e.g. "a.jpg" becomes "a.jpg.qr.jpg".
        /// </summary>
        internal static string get_qr_pending_path(string fname)
        {
            return fname + ".qr.jpg";
        }

        /// <summary>
        /// Returns the path that should be printed. With no side file this is fname. A side file
        /// older than fname is removed and fname is returned. Otherwise the side file is moved over
        /// fname, and if the move fails the side file itself is printed.
        /// </summary>
        internal static string do_apply_pending_qr(string fname)
        {
            try
            {
                string pending = get_qr_pending_path(fname);
                if (!File.Exists(pending))
                    return fname;

                // A side file older than the merged image predates the last write of that image,
                // so it is stale and is discarded rather than allowed to replace newer content.
                if (File.Exists(fname) && File.GetLastWriteTime(pending) < File.GetLastWriteTime(fname))
                {
                    StaticTool.Try_Delete(pending, 3, 500);
                    return fname;
                }

                // After a successful move, fname holds the picture with the code, and the side
                // file no longer exists.
                if (StaticTool.Try_Move_To(pending, fname, 5, 500))
                {
                    Loger.info("print", "打印前已把带二维码的打印图补回：" + fname);
                    return fname;
                }

                // fname is still held open, so the side file's path is printed for this job, and
                // it stays on disk for the next call.
                Loger.info("print", "打印图仍被占用，本次改为直接打印带二维码的暂存图：" + pending);
                return pending;
            }
            catch (Exception ex)
            {
                // Any error falls back to printing the original image unchanged.
                Loger.error("打印前补回二维码失败，按原图打印：" + ex.ToString() + ":" + fname);
                return fname;
            }
        }

        /// <summary>
        /// Draws the code image at qrpath into every visible code slot of the print view and writes
        /// the result back to fname. It returns true when there is nothing to draw (no item, no
        /// file, no code slots) or when fname was rewritten in place. It returns false on timeout,
        /// on error, or when the result could only be saved to the side file.
        /// </summary>
        public bool do_check_qr_to_img(PhotoMakerInfo curr_print_item, string fname, string qrpath, double print_do_valid_scale = 1, int maxWaitQr = 3000)
        {
            if (curr_print_item != null && File.Exists(fname))
            {
                // Collects the view's items, keeps the visible ones whose uicode starts with
                // "content-tmplt-", and flattens each into its own nested items. Items outside
                // those visible content templates are never checked for code slots.
                var c0_uis = StaticTool.SearchObjectsWithAttribute<uiitem_base>(curr_print_item.view);
                var content_uis = c0_uis.Where((a) =>
                  {
                      return StaticTool.ValStr(a.uicode).StartsWith("content-tmplt-") && a.visible;
                  }).SelectMany((a) => { return StaticTool.SearchObjectsWithAttribute<uiitem_base>(a); }).ToList();

                // Only items whose background type is file_qr receive the code image.
                var find_uis = content_uis.Where((a) =>
                {
                    return a.bg_img_file_type == bg_img_file_type.file_qr;
                }).ToList();
                if (find_uis.Any())
                {
                    try
                    {
                        Loger.info("print", "开始检测二维码");
                        int waitStep = 300;
                        // Integer division sets the number of polls: the default 3000 gives 10
                        // polls of 300 ms, 1000 gives 3 polls (900 ms), and anything under 300
                        // gives none, leaving only the check after the loop. Thread.Sleep blocks
                        // the calling thread for the whole wait.
                        int maxRetry = maxWaitQr / waitStep;

                        for (int i = 0; i < maxRetry; i++)
                        {
                            if (File.Exists(qrpath))
                            {
                                break;
                            }

                            Thread.Sleep(waitStep);
                        }

                        // Checked again after the loop, because the loop can end without the file
                        // having appeared.
                        bool qrExists = File.Exists(qrpath);
                        if (!qrExists)
                        {
                            Loger.info("print", "二维码等待超时，尚未生成，打印模板跳过二维码，直接打印");

                        }
                        else
                            Loger.info("print", "二维码已就绪，准备将二维码合成到结果图打印..");

                        if (qrExists)
                        {
                            //第二步，将qr图像绘制到fname对应的图片上
                            var finalMat = OpenCvSharp.Cv2.ImRead(fname);
                            // The merged image and the code image are each read once and reused
                            // for every slot.
                            var qrMat = OpenCvSharp.Cv2.ImRead(qrpath);

                            foreach (var ui in find_uis)
                            {
                                // Slot bounds come from the item's rounded left, top, width and
                                // height; a slot with zero or negative size is skipped.
                                var bounds = new System.Drawing.Rectangle(StaticTool.RoundInt(ui.left), StaticTool.RoundInt(ui.top), StaticTool.RoundInt(ui.width), StaticTool.RoundInt(ui.height));
                                if (bounds.Width <= 0 || bounds.Height <= 0)
                                    continue;


                                // Scaling comes after the size check. With 0.5, a slot at
                                // (100,200) sized 300x300 becomes (50,100) sized 150x150.
                                if (print_do_valid_scale != 1.0)
                                {
                                    bounds = new System.Drawing.Rectangle(
                                        StaticTool.RoundInt(bounds.X * print_do_valid_scale),
                                        StaticTool.RoundInt(bounds.Y * print_do_valid_scale),
                                        StaticTool.RoundInt(bounds.Width * print_do_valid_scale),
                                        StaticTool.RoundInt(bounds.Height * print_do_valid_scale));
                                }


                                // The same code image is drawn into each slot, with OverlayImage
                                // given the scaled rectangle.
                                ImgHelper.OverlayImage(finalMat, qrMat, new OpenCvSharp.Rect(bounds.Left, bounds.Top, bounds.Width, bounds.Height));
                            }
                            qrMat.Dispose();

                            // The result goes to a new file named with a GUID next to fname, so
                            // the original is not overwritten while it may still be open.
                            string bakname = fname + "." + Guid.NewGuid().ToString() + ".jpg";
                            finalMat.SaveImage(bakname);
                            finalMat.Dispose();
                            // The original is deleted first, and the move is attempted only if the
                            // file is really gone; otherwise the move would hit an existing
                            // target.
                            if(File.Exists(fname))
                               StaticTool.Try_Delete(fname, 10, 500);

                            if (!File.Exists(fname) && StaticTool.Try_Move_To(bakname, fname, 5, 500))
                            {
                                return true;
                            }
                            // When fname cannot be replaced, the result is parked at the side-file
                            // path, where do_apply_pending_qr will look for it before the next
                            // print.
                            string pending = get_qr_pending_path(fname);
                            if (StaticTool.Try_Move_To(bakname, pending, 3, 500))
                                Loger.error("打印图被占用，无法就地写入二维码，已将带二维码的图另存为：" + pending);
                            else
                            {
                                // When even the side-file move fails, the temporary file is
                                // deleted so GUID-named files do not pile up.
                                StaticTool.Try_Delete(bakname, 3, 500);
                                Loger.error("打印图被占用，且带二维码的临时图转存失败，本次打印将没有二维码：" + fname);
                            }
                            return false;
                        }
                        return false;
                    }
                    catch (Exception ex)
                    {
                        // Drawing errors are logged and reported as false; the print itself is
                        // left to go ahead.
                        Loger.error("打印时绘制二维码失败,但是不影响打印，跳过该错误：" + ex.ToString() + ":" + fname);
                        return false;
                    }
                }
            }

            return true;
        }



        /// <summary>
        /// Resolves the image and copy count, settles the printer parameters and style, then puts
        /// one PrintQueueItemInfo into PrintPool. The diagnostics before the try use ?. because
        /// glbinfo may still be null at that point.
        /// </summary>
        internal bool EVENT_print(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            
            PrintFlowDiagnostics.MarkEventPrintStart(ev_info, glbinfo);
            Loger.info_detail_group_api("API-" + glbinfo?.pho_group_set_filename?.curr_pho_group_no + "-" + glbinfo?.curr_group_uid, "进入打印----------------------------------------");
            try
            {

                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info))
                {
                    PrintFlowDiagnostics.Log("EVENT_print-rejected-by-LogMethodCall", glbinfo, "eventId=" + ev_info?.id);
                    return false;
                }


                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;

                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                PrintFlowDiagnostics.Log("EVENT_print-accepted", glbinfo, "eventId=" + ev_info?.id);

                // The default job is the current merged image printed curr_print_count times; a
                // history print replaces both the file and the count below.
                string fname = FileNameHelper.GetFmtName(glbinfo.pho_group_set_filename.file_fullname_merge_fmt, "", glbinfo);
                int pcount = glbinfo.curr_print_count;

                //打印历史结果
                if (ev_info.do_event_param != null && ev_info.do_event_param.print_hist)
                {
                    fname = FileNameHelper.GetFmtName(ev_info.do_event_param.print_hist_file, "", glbinfo);
                    pcount = ev_info.do_event_param.print_hist_count;
                }

                // The path is formatted a second time, which also covers history file names that
                // contain placeholders, and then made absolute.
                fname = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(fname, "", glbinfo));
                // The print copy lives in a "merge-print" folder beside the image's own folder.
                // For example "...\G1\merge\a.jpg" becomes "...\G1\merge-print\a.jpg". Only
                // backslashes are treated as separators.
                fname = Path.Combine(new FileInfo(fname).Directory.Parent.FullName, "merge-print", fname.Split(new char[] { '\\' }).Last());
                // A pending code image is swapped in first, and the returned path may be the side
                // file itself.
                fname = do_apply_pending_qr(fname);
               PrintFlowDiagnostics.LogPrintFile("EVENT_print-file-resolved", fname, pcount, glbinfo);

                // A missing file stops the job and publishes an error showing only the file name.
                if (string.IsNullOrWhiteSpace(fname) || !File.Exists(fname))
                {
                    Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "※※※" + ev_info.id + "事件中，打印失败，因为打印的目标文件" + fname + "不存在 ");


                    MsgManager.PublishMsg(PubMsgType.Message, new object[] { LogMessageType.Back_Error, PepeLang.trans("打印的文件不存在：") + (fname ?? "").Split(new char[] { '\\' }).LastOrDefault() });

                    return false;
                }


                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "将要打印文件：" + fname);
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "将要打印数量：" + pcount.ToString());
                // Printer parameters are looked up by the current style parameter name taken from
                // the format key.
                var pinfo = PrintPool.get_print_param_info(FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}", "", glbinfo), false);
                PrintFlowDiagnostics.Log("EVENT_print-printer-plan-resolved", glbinfo, "isNull=" + (pinfo == null).ToString() + ",printer=" + (pinfo?.printer_name ?? string.Empty) + ",solution=" + (pinfo?.solu_name ?? string.Empty));
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "使用打印方案：" + pinfo?.solu_name);


                // A history print that names a printer overrides the looked-up parameters
                // entirely.
                if (ev_info.do_event_param != null && ev_info.do_event_param.print_hist_param != null &&
                    !string.IsNullOrWhiteSpace(ev_info.do_event_param.print_hist_param.printer_name))
                {
                    pinfo = ev_info.do_event_param.print_hist_param;
                }
                string aiStyle = FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}", "", glbinfo);
                // The style is found within the list for the event's space name, by matching
                // aistyle_id against the same formatted key.
                var aistyle = GlobalInfo.curr_print_style_lst[StaticTool.ValStr(ev_info.space_name)].FirstOrDefault((a) => { return a.aistyle_id == aiStyle; });
                var mergeSize = PrintPool.get_curr_tmplt_size();
                int tmp_wd = mergeSize.Width;
                int tmp_ht = mergeSize.Height;

                // cut_type and isClient fall back to 0 and false when no style matches. The
                // template size comes from PrintPool, not from the image file.
                PrintQueueItemInfo item = new PrintQueueItemInfo
                {
                    guid = Guid.NewGuid().ToString(),
                    code = FileNameHelper.GetFmtName("{mergename}", "", glbinfo),
                    group_uid = glbinfo.curr_group_uid,

                    fname = fname,
                    pcount = pcount,

                    template_wd = tmp_wd,
                    template_ht = tmp_ht,
                    pinfo = StaticTool.DeepCopy(pinfo),//拷贝出一个副本，来实现 打印参数的临时化，而不影响原始的默认打印机参数

                    cut_type = aistyle?.cut_type ?? 0,
                    isClient = aistyle?.isClient ?? false,
                    aiStyle = aiStyle,

                };
                PrintFlowDiagnostics.LogQueue("EVENT_print-before-enqueue", item, pinfo, null);
                PrintPool.print_item_into_queue(item, pinfo, false);
                PrintFlowDiagnostics.LogQueue("EVENT_print-enqueue-method-returned", item, pinfo, "note=仅表示入队方法已返回，不代表打印机已出纸");//将打印请求发送给 打印管理，进行具体的打印执行
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, ev_info.id + "事件中，成功将文件" + fname + " 放入了打印队列");
                return true;
            }
            catch (Exception ex)
            {
                PrintFlowDiagnostics.Log("EVENT_print-exception", glbinfo, ex.ToString());
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex.ToString() + "," + ex.StackTrace);
                return false;
            }
        }


        /// <summary>
        /// Advances the shared photo index by one; no upper bound is checked here.
        /// </summary>
        internal bool EVENT_pho_next(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {

                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info))
                    return false;

                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;


                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                glbinfo.curr_pho_idx++;

                Loger.ev(ev_info.id + "事件中，成功应用了拍照索引变化，当前最新为：" + glbinfo.curr_pho_idx);
                return true;
            }
            catch (Exception ex)
            {

                Loger.error(ex);
                return false;

            }
        }




        /// <summary>
        /// Fallback code string taken from the entry that Last() reaches in the dictionary's
        /// enumeration order, or empty when the dictionary has no entries.
        /// </summary>
        internal string qr_last
        {
            get
            {
                if (GlobalInfo.ephonum_info_dict.Count == 0)
                    return string.Empty;
                return GlobalInfo.ephonum_info_dict.Last().Value.QR;
            }
        }

        /// <summary>
        /// Renders the session's code image to a file, records its path in Curr_ImgPath_Qr, and
        /// saves a thumbnail on a pool thread. It returns false when the folder cannot be prepared,
        /// when no string is found, or when ToQrImg reports failure, and it publishes a UI message
        /// for both the failure and the success result.
        /// </summary>
        internal bool EVENT_make_pho_qr(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info))
                    return false;

                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;

                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                //确定保存到哪个目录
                string fname = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(glbinfo.pho_group_set_filename.file_fullname_qr_fmt, "", glbinfo));
                // For a history print, the output path is the first comma-separated entry of
                // print_hist_file.
                if (ev_info.do_event_param != null && ev_info.do_event_param.print_hist)
                {
                    string[] paths = StaticTool.ValStr(FileNameHelper.GetFmtName(ev_info.do_event_param.print_hist_file, "", glbinfo)).Split(new char[] { ',' });
                    if (paths.Length > 0)
                        fname = paths[0];
                }

                fname = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(fname, "", glbinfo));

                // The target folder must exist or be creatable before anything is rendered.
                bool ok = FileNameHelper.CheckDir(fname);
                if (!ok)
                {

                    Loger.ev("※※※" + ev_info.id + "事件中，生成二维码失败，因为二维码的存储目录不存在或创建失败：" + fname);
                    return false;
                }


                // The string is looked up by the current phone number, and an empty or missing
                // entry falls back to qr_last. If both are empty, ok stays false and the event
                // fails.
                string qr_string = string.Empty;
                if (!string.IsNullOrWhiteSpace(glbinfo.curr_ephoto_phonumb) &&
                    GlobalInfo.ephonum_info_dict != null &&
                    GlobalInfo.ephonum_info_dict.TryGetValue(glbinfo.curr_ephoto_phonumb, out var curr_ephoto_info) &&
                    curr_ephoto_info != null)
                {
                    qr_string = curr_ephoto_info.QR ?? string.Empty;
                }
                if (string.IsNullOrWhiteSpace(qr_string))
                    qr_string = qr_last;
                ok = false;
                if (!string.IsNullOrWhiteSpace(qr_string))
                {
                    // Width and padding are cast to int, which truncates (12.7 becomes 12). When
                    // plat_qr_cr_back is blank, a fixed background string is passed instead.
                    ok = QR.ToQrImg(qr_string, fname, (int)glbinfo.pho_group_set_filename.qr_width, (int)glbinfo.pho_group_set_filename.qr_padding, string.IsNullOrWhiteSpace(glbinfo.plat_qr_cr_back) ? "0,0,0,0" : glbinfo.plat_qr_cr_back, glbinfo.plat_qr_cr_fore);
                }
                if (!ok)
                {
                    Loger.ev("※※※" + ev_info.id + "事件中，生成SP二维码失败：" + qr_string);
                    MsgManager.PublishMsg(PubMsgType.Message, new object[] { LogMessageType.Back_Error, PepeLang.trans("SP二维码 生成失败!") });
                    return false;
                }


                Loger.ev(ev_info.id + "事件中，生成SP二维码成功：" + qr_string);
                MsgManager.PublishMsg(PubMsgType.Message, new object[] { LogMessageType.Back_OK, PepeLang.trans("SP二维码 生成成功!") });
                // The path is recorded only after success, so a failed run leaves the previous
                // Curr_ImgPath_Qr in place.
                glbinfo.Curr_ImgPath_Qr = fname;
                //搞得缩略图保存，不然那里要二次读取原始图像，挺麻烦的
                StaticTool.do_thread_from_pool(this, () =>
                {
                    try
                    {
                        // The thumbnail reads Curr_ImgPath_Qr when the pool thread runs, not the
                        // local fname. If another event changes the path first, the newer file is
                        // thumbnailed; the handler has already returned true by then.
                        FileNameHelper.saveThumb(glbinfo.Curr_ImgPath_Qr, 150);
                        Loger.ev(ev_info.id + "事件中，成功存储了二维码缩略图：" + glbinfo.Curr_ImgPath_Qr);
                    }
                    catch (Exception ex)
                    {

                        Loger.ev("※※※" + ev_info.id + "事件中，存储二维码缩略图失败：" + ex);
                        Loger.error(ex);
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
        /// Raises the print count by one up to a limit. The limit is 1 when pho_group_set_prt is
        /// null and GlobalInfo.curr_print_count_max otherwise. At the limit the event still returns
        /// true but publishes nothing: with a limit of 3 and a count of 3, the count stays 3.
        /// </summary>
        internal bool EVENT_printcount_upper(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {

                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info))
                    return false;

                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;

                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                int curr_print_count_max = 1;

                if (glbinfo.pho_group_set_prt != null)
                    curr_print_count_max = GlobalInfo.curr_print_count_max;


                if (glbinfo.curr_print_count >= curr_print_count_max)
                {
                    Loger.ev("※※※" + string.Format("{0}事件中，打印数量已经达到上限{1}无法继续增加，跳过。", ev_info.id, curr_print_count_max));
                    return true;
                }
                glbinfo.curr_print_count++;
                if (ev_info.is_asyn)
                    MsgManager.PublishMsgAsyn(PubMsgType.PrintCountChanged, new object[] { glbinfo.curr_print_count });
                else
                    MsgManager.PublishMsg(PubMsgType.PrintCountChanged, new object[] { glbinfo.curr_print_count });
                Loger.ev(ev_info.id + "事件中，成功应用了打印数量累加，最新为：" + glbinfo.curr_print_count);
                return true;
            }
            catch (Exception ex)
            {

                Loger.error(ex);
                return false;

            }
        }

        /// <summary>
        /// Sets the print count to the formatted val parsed by ValInt, then publishes the new value
        /// with the same async rule as the other count handlers.
        /// </summary>
        internal bool EVENT_printcount_value(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {

                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info))
                    return false;

                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;


                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                glbinfo.curr_print_count = StaticTool.ValInt(FileNameHelper.GetFmtName(ev_info.do_event_param.val, "", glbinfo));

                if (ev_info.is_asyn)
                    MsgManager.PublishMsgAsyn(PubMsgType.PrintCountChanged, new object[] { glbinfo.curr_print_count });
                else
                    MsgManager.PublishMsg(PubMsgType.PrintCountChanged, new object[] { glbinfo.curr_print_count });
                Loger.ev(ev_info.id + "事件中，成功应用了打印数量重置，最新为：" + glbinfo.curr_print_count);
                return true;
            }
            catch (Exception ex)
            {

                Loger.error(ex);
                return false;

            }
        }
        /// <summary>
        /// Lowers the print count by one and publishes it. Unlike the upper event, no limit is
        /// checked before the decrement.
        /// </summary>
        internal bool EVENT_printcount_lower(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {

            try
            {

                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info))
                    return false;

                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                glbinfo.curr_print_count--;
                if (ev_info.is_asyn)
                    MsgManager.PublishMsgAsyn(PubMsgType.PrintCountChanged, new object[] { glbinfo.curr_print_count });
                else
                    MsgManager.PublishMsg(PubMsgType.PrintCountChanged, new object[] { glbinfo.curr_print_count });
                Loger.ev(ev_info.id + "事件中，成功应用了打印数量累减，最新为：" + glbinfo.curr_print_count);
                return true;
            }
            catch (Exception ex)
            {

                Loger.error(ex);
                return false;

            }

        }

        #endregion




        #endregion



    }
}
