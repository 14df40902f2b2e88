/*
 * Handles event-driven image and element work for the main window: it makes thumbnails, refreshes
 * image sources on WPF and UWP UI items, removes elements together with their item trees and audio
 * players, and runs an external processing executable. Each EVENT_ method follows one pattern: a
 * LogMethodCall gate, then the global info is resolved from the event, then the body runs, and any
 * exception is logged and turned into false. The image-refresh and removal paths share the UI_INST
 * and UI_INST_Uwp registries and solu_itemid_childs_dict, and they queue their UI work onto a
 * dispatcher. process_by_api_serialized wraps process_by_api and holds a shared lock for raster
 * APIs. process_by_api passes its inputs and reads its results as Base64 through the helper
 * methods in this file.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using System.Web;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Windows.Media;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using static System.Net.Mime.MediaTypeNames;
using static System.Windows.Forms.LinkLabel;
using Button = System.Windows.Controls.Button;
using Color = System.Windows.Media.Color;
using ComboBox = System.Windows.Controls.ComboBox;
using Image = Microsoft.Toolkit.Wpf.UI.XamlHost.WindowsXamlHost;
using Orientation = System.Windows.Controls.Orientation;
using Panel = System.Windows.Forms.Panel;
using Size = System.Windows.Size;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;
using Image2 = System.Drawing.Image;
using Image3 = System.Windows.Controls.Image;
using System.Drawing.Drawing2D;
using System.Security.Cryptography;
using System.Linq.Expressions;
using System.Text.Json;
using System.Text.Json.Nodes;
using Point2 = System.Drawing.Point;
using CameraControl.Devices;
using System.Dynamic;
using System.Media;

using System.CodeDom.Compiler;
using System.Windows.Documents;

using System.Data.SQLite;
using Lib.Trans;
using Microsoft.Win32;
using Microsoft.Web.WebView2.Wpf;
using System.Net.Http;
using Windows.Graphics.DirectX.Direct3D11;
using Windows.UI.Xaml.Media.Animation;
using Path = System.IO.Path;
using Timer = System.Timers.Timer;
using PhotoApp.Models;
using Key = System.Windows.Input.Key;
using System.Windows.Input;

namespace PhotoApp
{
    public partial class MainWindow : Window, INotifyPropertyChanged
    {
        #region ****************************
        /// <summary>
        /// Builds a scaled-down copy of one image file: the source and output paths come from the
        /// event parameters, and the divisor comes from pinfo.val. It returns false when the source
        /// is missing, the divisor is not positive, or any step throws.
        /// </summary>
        internal bool EVENT_img_to_thumb(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            param_info pinfo;
            String src_path, thumb_path;
            int mul;
            Image2 src_img, thumb_img;
            try
            {
                // When LogMethodCall returns false, the event does nothing and reports failure;
                // every event method here starts with this gate.
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodInfo.GetCurrentMethod(), ev_info))
                    return false;
                // The event's own ginfo overrides the argument; if it is not a GlobalInfoInst, the
                // `as` cast yields null and the next line falls back to the singleton.
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                //-------------<方法正体>---------------
                pinfo = ev_info.do_event_param;
                // The configured path is first expanded through GetFmtName (the second argument is
                // empty) and then made absolute, so placeholders in configuration resolve per
                // session.
                src_path = (FileNameHelper.absolutePath(FileNameHelper.GetFmtName(pinfo.val_img_path.ValStr(), "", glbinfo)));
                if (string.IsNullOrWhiteSpace(src_path) || !File.Exists(src_path))
                {
                    Loger.ev("※※※" + ev_info.id + "事件中，源图像不存在:" + src_path);
                    return false;
                }
                thumb_path = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(pinfo.out_pho_path.ValStr(), "", glbinfo));// 缩略图片的完整路径
                FileNameHelper.CheckDir(thumb_path);
                mul = pinfo.val.ValInt();
                // Zero would divide by zero in the size calculation below, and a negative value
                // would give negative dimensions, so both are rejected before the file is opened.
                if (mul <= 0)
                {
                    Loger.ev("※※※" + ev_info.id + "事件中，缩略图倍数错误:" + pinfo.val);
                    return false;
                }
                src_img = Image2.FromFile(src_path);
                // Integer division truncates: a 4000x3000 source with mul 3 gives a 1333x1000
                // thumbnail.
                thumb_img = src_img.GetThumbnailImage(
                    src_img.Width / mul, src_img.Height / mul,
                   () => false, IntPtr.Zero
                );
                thumb_img.Save(thumb_path);
                thumb_img.Dispose();
                src_img.Dispose(); // 杜绝图片句柄占用
                // ---------------</方法正体>---------------
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }
        // 注意：此方法只针对WPF
        internal bool EVENT_update_img_source(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            param_info pinfo;
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodInfo.GetCurrentMethod(), ev_info))
                    return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                //-------------<方法正体>---------------
                pinfo = ev_info.do_event_param;
                // The comparison is exact and case-sensitive; any other value, including null,
                // takes the no-cache update path.
                bool is_from_cache = pinfo.val_api_param == "from-cache";
                foreach (String code in FileNameHelper.GetFmtName(pinfo.target_uicode, "", glbinfo).Split(',').Where(a => !string.IsNullOrWhiteSpace(a)))
                {
                    if (!UI_INST.uielement_uiitem_uicode_item.ContainsKey(code))
                    {
                        Loger.ev("※※※" + ev_info.id + "事件中，执行图像更新事件失败，因为对象不存在:" + code);
                        continue;
                    }
                    // Only the first item registered under the code is used, even if several share
                    // it.
                    var target_group = UI_INST.uielement_uiitem_uicode_item[code].FirstOrDefault();
                    List<uiitem_base> items_to_update = new List<uiitem_base>();

                    if (target_group.layer_type == layertype.Img)
                    {// 如果当前需要更新的元素本身就是抠像点，那么直接加进去
                        items_to_update.Add(target_group);
                    }
                    else
                    {// 如果需要更新的合成图层，那么更新下级的所有抠像点txt
                        if (solu_itemid_childs_dict.ContainsKey(target_group.id))
                        {
                            // Only children whose layer type is Img are kept, and only their ids
                            // are collected here.
                            List<String> ids_childs = solu_itemid_childs_dict[target_group.id].Where(a => a.layer_type == layertype.Img).Select(a => a.id).ToList();
                            // The ids are matched against the items that currently have a live
                            // element, so children without a registered element are silently
                            // skipped.
                            List<uiitem_base> uis = UI_INST.uielement_uiitem.Values.Where(a => ids_childs.Contains(a.id)).ToList();
                            if (uis.Any())
                            {
                                items_to_update.AddRange(uis);
                            }
                        }
                    }

                    // One dispatcher call is made per target code. Because a foreach variable is
                    // scoped per iteration, each queued lambda logs its own code, not the last
                    // one.
                    StaticTool.do_ui(System.Windows.Application.Current, () =>
                    {
                        String msg = "";
                        foreach (uiitem_base ui in items_to_update)
                        {
                            // msg receives the failure reason from whichever update method was
                            // chosen, and it is reused across the items of this code.
                            var updated = is_from_cache ? StaticTool.do_update_imgsource(ui, out msg) : StaticTool.do_update_imgsource_nocache(ui, out msg);
                            if (!updated)
                                Loger.ev("※※※" + ev_info.id + "事件中，执行图像更新事件失败，" + code + ";" + msg);
                            else
                            {
                                Loger.ev(ev_info.id + "事件中，成功执行了图像更新");
                            }
                        }
                    });
                }
                // ---------------</方法正体>---------------
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }
        /// <summary>
        /// This is the UWP counterpart of EVENT_update_img_source. It resolves targets against
        /// UI_INST_Uwp and dispatches on the current UWP window's gridContainer. A val_text of
        /// exactly "wait" selects StaticTool.do_ui; any other value selects begin_do_ui.
        /// </summary>
        internal bool EVENT_update_img_source_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            param_info pinfo;
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodInfo.GetCurrentMethod(), ev_info))
                    return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                //-------------<方法正体>---------------
                pinfo = ev_info.do_event_param;
                bool is_from_cache = pinfo.val_api_param == "from-cache";
                bool isexcutewait = pinfo.val_text == "wait";
                foreach (String code in FileNameHelper.GetFmtName(pinfo.target_uicode,"",glbinfo).Split(',').Where(a => !string.IsNullOrWhiteSpace(a)))
                {
                    if (!UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(code))
                    {
                        Loger.ev("※※※" + ev_info.id + "事件中，执行图像更新事件失败，因为对象不存在:" + code);
                        continue;
                    }
                    var target_group = UI_INST_Uwp.uielement_uiitem_uicode_item[code].FirstOrDefault();
                    var items_to_update = new List<uiitem_base>();

                    if (target_group.layer_type == layertype.Img)
                    {// 如果当前需要更新的元素本身就是抠像点，那么直接加进去
                        items_to_update.Add(target_group);
                    }
                    else
                    {// 如果需要更新的合成图层，那么更新下级的所有抠像点txt
                        if (solu_itemid_childs_dict.ContainsKey(target_group.id))
                        {
                            List<String> ids_childs = solu_itemid_childs_dict[target_group.id].Where(a => a.layer_type == layertype.Img).Select(a => a.id).ToList();
                            var uis = UI_INST_Uwp.uielement_uiitem.Values.Where(a => ids_childs.Contains(a.id)).ToList();
                            if (uis.Any())
                            {
                                items_to_update.AddRange(uis);
                            }
                        }
                    }
                    // The two branches differ in the dispatcher helper used and in whether glbinfo
                    // is passed to the update methods.
                    if (!isexcutewait)
                    {
                        StaticTool.begin_do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () =>
                        {
                            String msg = "";
                            foreach (uiitem_base ui in items_to_update)
                            {
                                // Unlike the "wait" branch, this call passes glbinfo to both the
                                // cached and the uncached update.
                                var updated = is_from_cache ? StaticTool.do_update_imgsource_uwp(ui, glbinfo) : StaticTool.do_update_imgsource_nocache_uwp(ui, glbinfo);

                                if (!updated)
                                    Loger.ev("※※※" + ev_info.id + "事件中，执行图像更新事件失败，" + code + ";" + msg);
                                else
                                {
                                    Loger.ev(ev_info.id + "事件中，成功执行了图像更新");
                                }
                            }
                        });
                    }
                    else
                    {
                        StaticTool.do_ui(UI_INST_Uwp.curr_win_uwp.gridContainer, () =>
                        {
                            String msg = "";
                            foreach (uiitem_base ui in items_to_update)
                            {
                                // The update methods here are called without glbinfo.
                                var updated = is_from_cache ? StaticTool.do_update_imgsource_uwp(ui) : StaticTool.do_update_imgsource_nocache_uwp(ui);
                                if (!updated)
                                    Loger.ev("※※※" + ev_info.id + "事件中，执行图像更新事件失败，" + code + ";" + msg);
                                else
                                {
                                    Loger.ev(ev_info.id + "事件中，成功执行了图像更新");
                                }
                            }
                        });
                    }
                }
                // ---------------</方法正体>---------------
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }


        #region 工具
        /// <summary>
        /// Walks the item tree depth-first in pre-order and appends every non-null item's
        /// takepho_idx to sumcount, keeping duplicates. For example, a root with index 1 and
        /// children with 2 and 3 appends 1, 2, 3. An exception is logged and leaves the list partly
        /// filled.
        /// </summary>
        protected void find_pho_count(List<uiitem_base> us, ref List<int> sumcount)
        {
            try
            {
                if (us == null || us.Count == 0)
                    return;
                foreach (uiitem_base u in us)
                {
                    if (u == null)
                        continue;
                    sumcount.Add(u.takepho_idx);
                    if (u.ele_childs != null && u.ele_childs.Any())
                    {
                        find_pho_count(u.ele_childs, ref sumcount);
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Detaches a WPF element from its parent Panel and unregisters it. An element whose parent
        /// is not a Panel is left untouched. The work is queued through begin_do_ui, and exceptions
        /// inside it are swallowed without logging.
        /// </summary>
        public static void remove_element(FrameworkElement uc_to_remove, bool clear_level_all = true)
        {
            try
            {
                var p2 = uc_to_remove.Parent as System.Windows.Controls.Panel;
                if (p2 != null)
                {
                    StaticTool.begin_do_ui(uc_to_remove, () =>
                    {
                        try
                        {
                            p2.Children.Remove(uc_to_remove);
                            (uc_to_remove.DataContext as uiitem_base).is_del_into_cache = true;
                            // With clear_level_all false, the element is only detached and
                            // flagged: it stays in UI_INST.uielement_uiitem, and no after-removed
                            // events run.
                            if (!clear_level_all) return;
                            List<uiitem_base> uilst = new List<uiitem_base>();
                            // Collects the removed element's item together with its descendants,
                            // so every step below covers the whole subtree.
                            StaticTool.FindAllUIItem(uc_to_remove.DataContext as uiitem_base, ref uilst);
                            foreach (uiitem_base it in uilst)
                            {// 删除所有的通过音频控件创建出来的语音播放对象
                                // Only Audio-layer items with a non-blank uicode go on to the
                                // player cleanup; every other item is skipped.
                                if (it.layer_type == layertype.Audio)
                                {
                                }
                                else
                                    continue;
                                if (string.IsNullOrWhiteSpace(it.uicode))
                                {
                                    continue;
                                }
                                // 查询当前页面是否有相同uicode的控件
                                List<SoundPlayer> sounds_uiitem = UI_INST.audios_uiitem.Where(a => a.Value.uicode == it.uicode).Select(a => a.Key).ToList();
                                // Players are matched by uicode rather than by item identity, so
                                // players of any item sharing that uicode are stopped, disposed
                                // and unregistered as well.
                                foreach (SoundPlayer snd in sounds_uiitem)
                                {
                                    snd.Stop();
                                    snd.Dispose();
                                    UI_INST.audios_uiitem.Remove(snd);
                                }
                            }
                            // The registry is copied to a list first so that entries can be
                            // removed from it inside the following loop.
                            List<KeyValuePair<FrameworkElement, uiitem_base>> temp = UI_INST.uielement_uiitem.ToList();
                            List<FrameworkElement> uc_remove_all = temp.Where(a => uilst.Any(b => b == a.Value)).Select(a => a.Key).ToList();
                            // For each element bound to an item in the subtree, the item is
                            // flagged, the element is unregistered, and the item's
                            // events_after_removed are run, in that order.
                            foreach (FrameworkElement uc_removing in uc_remove_all)
                            {
                                (uc_removing.DataContext as uiitem_base).is_del_into_cache = true;
                                UI_INST.uielement_uiitem.Remove(uc_removing);
                                uiitem_base removing_item = uc_removing.DataContext as uiitem_base;
                                if (removing_item != null)
                                    UI_INST.do_events(removing_item.events_after_removed);
                            }
                            // The root element is unregistered and its after-removed events are
                            // run last.
                            UI_INST.uielement_uiitem.Remove(uc_to_remove);
                            uiitem_base removed_item = uc_to_remove.DataContext as uiitem_base;
                            if (removed_item != null)
                                UI_INST.do_events(removed_item.events_after_removed);
                            // This clears only the captured local variable; the caller's reference
                            // is unchanged.
                            uc_to_remove = null;
                        }
                        catch (Exception)
                        {
                        }

                    });
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// This is the UWP counterpart of remove_element. A null element returns at once. The
        /// parent check runs inside the dispatched lambda, and exceptions there are logged rather
        /// than swallowed.
        /// </summary>
        public static void remove_element_uwp(Windows.UI.Xaml.FrameworkElement uc_to_remove, bool clear_level_all = true)
        {
            try
            {
                if (uc_to_remove == null) return;

                StaticTool.begin_do_ui(uc_to_remove, () =>
                {
                    try
                    {
                        // Only a UWP Panel parent is supported; any other parent ends the lambda
                        // without changes.
                        var p2 = uc_to_remove.Parent as Windows.UI.Xaml.Controls.Panel;
                        if (p2 == null) return;
                        p2.Children.Remove(uc_to_remove);
                        (uc_to_remove.DataContext as uiitem_base).is_del_into_cache = true;
                        if (!clear_level_all) return;
                        List<uiitem_base> uilst = new List<uiitem_base>();
                        StaticTool.FindAllUIItem(uc_to_remove.DataContext as uiitem_base, ref uilst);
                        foreach (uiitem_base it in uilst)
                        {// 删除所有的通过音频控件创建出来的语音播放对象
                            if (it.layer_type == layertype.Audio)
                            {
                            }
                            else
                                continue;
                            if (string.IsNullOrWhiteSpace(it.uicode))
                            {
                                continue;
                            }

                            // 查询当前页面是否有相同uicode的控件
                            List<SoundPlayer> sounds_uiitem = UI_INST_Uwp.audios_uiitem.Where(a => a.Value.uicode == it.uicode).Select(a => a.Key).ToList();
                            foreach (SoundPlayer snd in sounds_uiitem)
                            {
                                snd.Stop();
                                snd.Dispose();
                                UI_INST_Uwp.audios_uiitem.Remove(snd);
                            }
                        }
                        // The registry is copied first so that entries can be removed while
                        // iterating the matches.
                        List<KeyValuePair<Windows.UI.Xaml.FrameworkElement, uiitem_base>> temp = UI_INST_Uwp.uielement_uiitem.ToList();
                        List<Windows.UI.Xaml.FrameworkElement> uc_remove_all = temp.Where(a => uilst.Any(b => b == a.Value)).Select(a => a.Key).ToList();
                        foreach (Windows.UI.Xaml.FrameworkElement uc_removing in uc_remove_all)
                        {
                            (uc_removing.DataContext as uiitem_base).is_del_into_cache = true;
                            UI_INST_Uwp.uielement_uiitem.Remove(uc_removing);
                            uiitem_base removing_item = uc_removing.DataContext as uiitem_base;
                            if (removing_item != null)
                                UI_INST.do_events(removing_item.events_after_removed);
                        }
                        UI_INST_Uwp.uielement_uiitem.Remove(uc_to_remove);
                        uiitem_base removed_item = uc_to_remove.DataContext as uiitem_base;
                        if (removed_item != null)
                            UI_INST.do_events(removed_item.events_after_removed);
                        uc_to_remove = null;
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }

                }, 0, Windows.UI.Core.CoreDispatcherPriority.Normal);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// 输入若已是合法的Base64则原样返回，否则将其编码为Base64
        /// </summary>
        public static string StringToBase64Safe(string input)
        {
            // Null becomes "" and whitespace is trimmed before the test. "abcd" decodes as Base64
            // and is returned as is, while "hello" (five characters) fails and is encoded to
            // "aGVsbG8=".
            input = (input ?? "").Trim();
            try
            {
                // 先检查是否合法再决定是否编码
                byte[] testDecode = Convert.FromBase64String(input);
                // 如果成功（不抛异常），说明是标准Base64，直接返回
                return input;
            }
            catch (Exception ex)
            {
                return _StringToBase64(input);
            }
        }
        public static string _StringToBase64(string input)
        {
            // Encodes the string's UTF-8 bytes; for example, "hi" becomes "aGk=".
            byte[] stringBytes = Encoding.UTF8.GetBytes(input);
            return Convert.ToBase64String(stringBytes);
        }
        /// <summary>
        /// Decodes Base64 into a UTF-8 string, so "dHJ1ZQ==" gives "true". Input that is not valid
        /// Base64 is returned unchanged, and decoded bytes that are not valid UTF-8 become
        /// replacement characters.
        /// </summary>
        public static String Base64ToString(string input)
        {
            try
            {
                byte[] outputBytes = Convert.FromBase64String(input);
                return Encoding.UTF8.GetString(outputBytes);
            }
            catch (Exception ex)
            {
                return input;
            }
        }

        /// <summary>
        /// Non-raster APIs go straight to process_by_api. Raster APIs run one at a time under a
        /// shared lock: a stale rst.png is deleted, the process runs, and its result is checked for
        /// freshness and validity. The result is then copied to a unique file, whose path becomes
        /// rstfile.
        /// </summary>
        private bool process_by_api_serialized(param_info pinfo, string ai_param_str, GlobalInfoInst ginfo, out string rstfile, out string msg)
        {
            if (!RasterHelper.IsRasterApi(pinfo))
                return process_by_api(pinfo, ai_param_str, ginfo, out rstfile, out msg);

            // The time is taken before entering the lock, so the first log line reports how long
            // this call waited for other raster runs.
            DateTime waitStartedAt = DateTime.Now;
            lock (RasterHelper.RasterProcessLock)
            {
                string group_no = FileNameHelper.GetFmtName("{mergename}", "", ginfo);
                Loger.info("光栅进程获得串行锁：组号=" + group_no + "，等待=" + ((DateTime.Now - waitStartedAt).TotalMilliseconds).RoundInt() + "ms");
                rstfile = string.Empty;
                msg = string.Empty;
                try
                {
                    string apiPath = FileNameHelper.absolutePath(pinfo.apipath.ValStr());
                    // The deleted file sits beside the API executable; clearing it beforehand
                    // helps keep an earlier run's output from being accepted.
                    string rstpath = Path.Combine(Path.GetDirectoryName(apiPath), "rst.png");
                    if (File.Exists(rstpath))
                        StaticTool.Try_Delete(rstpath, 3, 500);

                    DateTime processStartedAt = DateTime.Now;
                    bool ok = process_by_api(pinfo, ai_param_str, ginfo, out string sharedrst, out msg);
                    if (!ok)
                        return false;
                    // A result fails if the path is blank, the file is missing, it is not a valid
                    // image, or its write time is more than one second before the run started. A
                    // file written half a second before the start passes; one written three
                    // seconds before is treated as left over.
                    if (string.IsNullOrWhiteSpace(sharedrst) || !File.Exists(sharedrst) ||
                        !ImgHelper.ValidateImageFile(sharedrst) || File.GetLastWriteTime(sharedrst) < processStartedAt.AddSeconds(-1))
                    {
                        msg = "3D.exe未生成本次有效的新结果：" + sharedrst;
                        Loger.error(msg);
                        return false;
                    }

                    // Each task gets its own file, named group number, a dash, 32 hex digits from
                    // the GUID, then the original extension, under cache/raster/results. A later
                    // raster run overwriting the shared output then cannot change this task's
                    // result.
                    string taskrst = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cache", "raster", "results",
                        group_no + "-" + Guid.NewGuid().ToString("N") + Path.GetExtension(sharedrst));
                    FileNameHelper.CheckDir(taskrst);
                    // Overwriting is allowed, and the copy is re-validated as an image before its
                    // path is returned.
                    File.Copy(sharedrst, taskrst, true);
                    if (!File.Exists(taskrst) || !ImgHelper.ValidateImageFile(taskrst))
                    {
                        msg = "光栅共享结果复制到任务独立文件失败：" + taskrst;
                        Loger.error(msg);
                        return false;
                    }

                    rstfile = taskrst;
                    Loger.info("光栅进程释放串行锁：组号=" + group_no + "，耗时=" + ((DateTime.Now - processStartedAt).TotalMilliseconds).RoundInt() + "ms，独立结果=" + rstfile);
                    return true;
                }
                catch (Exception ex)
                {
                    // The lock statement releases the lock on every return path, including this
                    // one.
                    msg = "串行执行3D.exe异常：" + ex.Message;
                    Loger.error(msg + Environment.NewLine + ex);
                    return false;
                }
            }
        }

        /// <summary>
        /// Runs the executable at pinfo.apipath and waits for it. The first argument is the Base64
        /// of all input image paths joined with commas; the second is ai_param_str with its
        /// whitespace runs normalized. The output is read as three Base64 lines: success flag,
        /// result file, and message.
        /// </summary>
        protected bool process_by_api(param_info pinfo, string ai_param_str, GlobalInfoInst ginfo, out string rstfile, out string msg)
        {
            rstfile = "";
            msg = "";
            try
            {
                ProcessStartInfo psInfo = new ProcessStartInfo();
                psInfo.FileName = pinfo.apipath;
                // Splitting on whitespace and dropping empty parts turns " a  b\tc " into "a    b
                // c", joined with four spaces.
                string ps = string.Join("    ", (from a in Regex.Split(ai_param_str??"", "[\\s]+") where !string.IsNullOrWhiteSpace(a) select a));

                // Each entry in lst_files_for_api is resolved to a concrete path through
                // GetImgPathFromType, using its source type, path, key and photo index.
                psInfo.Arguments = StringToBase64Safe(string.Join(",", from a in pinfo.lst_files_for_api select UI_INST.GetImgPathFromType(a.val_img_source_type, a.val_img_path, a.val_img_source_key, a.param_pho_idx, ginfo))) + " " + ps;
                psInfo.UseShellExecute = false;
                //隐藏子进程CMD窗口
                psInfo.CreateNoWindow = true;
                psInfo.WindowStyle = ProcessWindowStyle.Hidden;
                // Standard output is redirected because the results are read from it; shell
                // execution must be off for redirection to work.
                psInfo.RedirectStandardOutput = true;

                Process p = Process.Start(psInfo);
                // This is a one-shot 180-second watchdog. If it fires, the process is killed,
                // which lets WaitForExit return; a kill failure is ignored.
                System.Timers.Timer kill_timer = new System.Timers.Timer(180 * 1000.0);
                kill_timer.AutoReset = false;
                kill_timer.Elapsed += (a, b) =>
                {
                    kill_timer.Stop(); kill_timer.Close(); kill_timer.Dispose();
                    try { p.Kill(); } catch (Exception) { }
                };
                kill_timer.Start();

                p.WaitForExit();
                // Once the process has exited, output is read and the timer is stopped and
                // disposed so it cannot fire afterwards.
                string result = p.StandardOutput.ReadToEnd(); kill_timer.Stop(); kill_timer.Close(); kill_timer.Dispose();
                if (string.IsNullOrWhiteSpace(result))
                {
                    msg = PepeLang.trans("处理可能被中断");
                    return false;
                }
                // Splitting on '\r' and trimming removes the '\n' of CRLF endings.
                // "dHJ1ZQ==\r\nL3BhdGg=\r\nb2s=" yields "true", "/path" and "ok"; lines after the
                // third are ignored.
                var output_lines = result.Trim().Split('\r').Select(a => a.Trim()).ToArray();
                if (output_lines.Length < 3)
                {
                    msg = PepeLang.trans("返回结果错误");
                    return false;
                }
                // Comparison is case-insensitive, and because Base64ToString passes undecodable
                // text through, a plain "true" is accepted too.
                bool success = Base64ToString(output_lines[0]).ToLower() == "true";
                // rstfile and msg are filled even when the flag reports failure.
                rstfile = Base64ToString(output_lines[1]);
                msg = Base64ToString(output_lines[2]);

                return success;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                msg = ex.Message;
                return false;
            }
        }


        /// <summary>
        /// Appends the item and then its descendants in pre-order, including the root itself. A
        /// root with children A (which holds A1) and B gives root, A, A1, B.
        /// </summary>
        protected void FindItem(uiitem_base it, ref List<uiitem_base> rstlst)
        {
            rstlst.Add(it);
            if (it.ele_childs != null)
            {
                foreach (uiitem_base child in it.ele_childs)
                    FindItem(child, ref rstlst);
            }
        }
        #endregion
        #endregion
        #region 事件方法

        /// <summary>
        /// Does no work beyond the logging gate; its result is the gate's result.
        /// </summary>
        private bool EVENT_none(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodInfo.GetCurrentMethod(), ev_info))
                    return false;
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }
        /// <summary>
        /// Shows the on-screen touch keyboard through TouchKeyBoardHelper; the hide event below
        /// mirrors it.
        /// </summary>
        private bool EVENT_touch_keyboard_on(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodInfo.GetCurrentMethod(), ev_info))
                    return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                //-------------<方法正体>---------------
                PhotoApp.Tool.TouchKeyBoardHelper.Show();
                // ---------------</方法正体>---------------
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }
        private bool EVENT_touch_keyboard_off(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodInfo.GetCurrentMethod(), ev_info))
                    return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                //-------------<方法正体>---------------
                PhotoApp.Tool.TouchKeyBoardHelper.Hide();
                // ---------------</方法正体>---------------
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }
        // 发布消息事件
        private bool EVENT_publish_subscriber(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            // Publishes to subscribers with the parameter's val as the first argument, or "" when
            // the event has no parameter, and passes the whole parameter object along.
            try
            {
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodInfo.GetCurrentMethod(), ev_info))
                    return false;
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                //-------------<方法正体>---------------
                MsgManager.PublishMsgToSubscriber_Wait(ev_info.do_event_param == null ? "" : ev_info.do_event_param.val, ev_info.do_event_param);
                // ---------------</方法正体>---------------
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }
        #endregion
        #region 其它方法

        public void SavePrintInfoToHist(PhotoApp.Models.PrintQueueItemInfoHist print_info)
        {
        }
        #endregion
    }
}
