/*
 * Holds the shared static state of ServerVersionHelper and its history-album reprint handler. The
 * state includes reflection property handles, dictionaries keyed by style, layout and photo-type
 * codes, locks and busy flags. The reprint handler reads the selected history code from the global
 * key-value store and drops a repeat request for the same code within two seconds. For a code that
 * belongs to a group still being processed, it also requires the merge to be finished. It then
 * finds that code's record in cache-pho\prt.hist and may lay the border image over the print
 * image. Finally it builds a print queue item on the UI thread and hands it to the main process.
 */
using Lib.Model;
using Lib.Trans;
using Newtonsoft.Json;
using OpenCvSharp;
using PhotoApp.Enums;
using PhotoApp.Models;
using PhotoApp.ModelsServer;
using PhotoApp.PhoHistClient;
using PhotoApp.UC;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Media;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Xml.Serialization;
using Windows.Storage.Streams;
using Windows.UI;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Animation;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using System.ComponentModel.Design.Serialization;
using Windows.System.Threading;
using Window = Windows.UI.Xaml.Window;
using Application = System.Windows.Application;
using NAudio.Wave;
using Windows.ApplicationModel.DataTransfer;
using Windows.UI.Popups;

namespace PhotoApp.Tool
{
    public static partial class ServerVersionHelper
    {
        private static string _dir_local_serveraasets_tmp = "";
        /// <summary>
        /// Reflection handles for item and parameter properties; every one starts as null.
        /// </summary>
        public static PropertyInfo p_event_enable = null;
        public static PropertyInfo p_event_enable_init = null;
        public static PropertyInfo p_evcondi_target_val = null;
        public static PropertyInfo p_param_val = null;
        public static PropertyInfo p_param_target_uicode = null;
        public static PropertyInfo p_param_key = null;
        public static PropertyInfo p_param_valtext = null;
        public static PropertyInfo p_sourcefileinfo_val_img_path = null;
        public static PropertyInfo p_param_val_api_param = null;
        public static PropertyInfo p_item_text = null;
        public static PropertyInfo p_item_bg_color = null;
        public static PropertyInfo p_item_text_color = null;
        public static PropertyInfo p_item_file_path = null;
        public static PropertyInfo p_item_layertype = null;
        public static PropertyInfo p_item_bitmap_caling_mode = null;
        public static PropertyInfo p_item_layer_type = null;
        public static PropertyInfo p_item_bg_img_file_key = null;
        public static PropertyInfo p_item_pho_idx = null;
        public static PropertyInfo p_item_bg_img_file_type = null;
        public static PropertyInfo p_item_strech = null;
        public static PropertyInfo p_elechilds = null;
        public static PropertyInfo p_item_ext_3 = null;
        public static PropertyInfo p_item_ext_2 = null;
        public static PropertyInfo p_item_visible = null;
        public static PropertyInfo p_item_opacity = null;
        public static PropertyInfo p_item_left = null;
        public static PropertyInfo p_item_top = null;
        public static PropertyInfo p_item_width = null;
        public static PropertyInfo p_item_height = null;
        public static PropertyInfo p_fit_to_screen_scl = null;
        public static PropertyInfo p_fit_to_parent_scl = null;
        internal static string text_set_local_all = string.Empty;
        private static string text_set_local_photype = string.Empty;
        private static WebClient webclient = new WebClient();
        private static Thread thead_loop_receive_aigc_reuslt = null;
        private static object thead_loop_receive_aigc_reuslt_locker = new object();
        internal static List<GcTask> curr_gctasks_to_api = new List<GcTask>();
        private static string idtag_template_leftmenu = "slt-one-aistyle";
        private static string idtag_template_rightcontent = "slt-one-aistyle-content";
        internal static string curr_photype_name = "";
        /// <summary>
        /// Seven translated photo-type display names, built once when the class is first used, so
        /// their order is fixed for the life of the process.
        /// </summary>
        internal static string[] all_photype_name = new string[] { PepeLang.trans("AI照片"), PepeLang.trans("贴纸"), PepeLang.trans("冰箱贴"), PepeLang.trans("翻转画"), PepeLang.trans("AI抠像"), PepeLang.trans("卡片"), PepeLang.trans("AR签") };
        internal static Dictionary<int, List<JsonElement>> photype_cat_dict = new Dictionary<int, List<JsonElement>>();
        internal static List<JsonElement> photype_cat_slt = new List<JsonElement>();
        internal static Dictionary<string, string> id_param_card_update_text_lst_dict = new Dictionary<string, string>();
        internal static Dictionary<string, string> id_param_card_key_lst_dict = new Dictionary<string, string>();
        internal static Dictionary<string, uiitem_base> stylecode_3dmask_dict = new Dictionary<string, uiitem_base>();
        internal static Dictionary<string, int[]> stylecode_3dmask_outmm_dict = new Dictionary<string, int[]>();
        private static List<uiitem_base> group_layout_idx_loading_mask_whengc = new List<uiitem_base>();
        internal static Dictionary<string, List<uiitem_base>> aicode_dynamicImg_dict_ai = new Dictionary<string, List<uiitem_base>>();
        private static Dictionary<string, List<uiitem_base>> aicode_dynamicImg_dict_init = new Dictionary<string, List<uiitem_base>>();
        internal static Dictionary<string, List<uiitem_base>> aicode_dynamicImg_dict = new Dictionary<string, List<uiitem_base>>();
        private static Dictionary<string, string> card_fmtStr_counterName_dict = new Dictionary<string, string>();
        private static Dictionary<string, uiitem_base> leftmenuAndContent_phoTmplt_id_elechild_dict = new Dictionary<string, uiitem_base>();
        private static string item_style_template_jstr = "";
        internal static uiitem_base curr_slt_aiitem = null;
        private static Dictionary<string, Dictionary<int, uiitem_base>> photype_lst = new Dictionary<string, Dictionary<int, uiitem_base>>();
        private static Dictionary<string, Dictionary<int, uiitem_base>> photype_lst_face = new Dictionary<string, Dictionary<int, uiitem_base>>();
        private static Dictionary<pho_type, Dictionary<int, string>> photype_num_nemubg_normal = new Dictionary<pho_type, Dictionary<int, string>>();
        private static Dictionary<pho_type, Dictionary<int, string>> photype_num_nemubg_slt = new Dictionary<pho_type, Dictionary<int, string>>();
        private static Dictionary<pho_type, bool> photype_num_enable_stylemenu_text = new Dictionary<pho_type, bool>();
        private static Dictionary<string, Dictionary<int, uiitem_base>> photype_lst_border = new Dictionary<string, Dictionary<int, uiitem_base>>();
        internal static Dictionary<string, List<VideoLayerActionInfo>> layout_videolayers_dict = new Dictionary<string, List<VideoLayerActionInfo>>();
        internal static Dictionary<string, List<VideoLayerActionInfo>> layout_videolayers_dict_guide = new Dictionary<string, List<VideoLayerActionInfo>>();
        internal static Dictionary<string, List<VideoLayerActionInfo>> layout_videolayers_dict_init = new Dictionary<string, List<VideoLayerActionInfo>>();
        internal static Dictionary<string, string> styleid_demoimg_dict = new Dictionary<string, string>();
        private static object findUrlsLocker = new object();
        private static Dictionary<string, string> url_localfile_dict = new Dictionary<string, string>();
        private static object url_localfile_dict_locker = new object();
        private static readonly object qiniu_domain_locker = new object();
        private static string qiniu_access_domain_normal = string.Empty;
        private static string qiniu_upload_global_domain = string.Empty;
        private static int http_timeout_sec = -1;
        private static Dictionary<pho_type, List<string>> codes_all_of_hover_border = new Dictionary<pho_type, List<string>>();
        private static List<string> codes_all_of_hover_color = new List<string>();
        private static bool set_takearea_pho_going = false;
        /// <summary>
        /// Item codes listed here form a fixed two-entry set that callers can test membership
        /// against.
        /// </summary>
        internal static string[] itemcode_only_adjust_size = new string[] { "bd-pho-tmplate", "bd-pho-tmplate2" };
        private static Dictionary<string, string> url_file_dict = new Dictionary<string, string>();
        /// <summary>
        /// Starts at MinValue, so the first reprint request of any code is never treated as a
        /// duplicate.
        /// </summary>
        private static DateTime last_prt_hist_time = DateTime.MinValue;
        /// <summary>
        /// Code of the last reprint that passed the duplicate check; read and written together with
        /// last_prt_hist_time.
        /// </summary>
        private static string last_prt_hist_code = "";
        /// <summary>
        /// Guards the time and code pair so two near-simultaneous clicks cannot both pass the
        /// duplicate check.
        /// </summary>
        private static object prt_hist_lock = new object();
        private static bool do_ext_make_video_fromframescache_arsign_going = false;
        private static CancellationTokenSource _cancellationTokenSource = null;
        private static Task timer_task = null;
        internal static double _record_pho_scale = -1d;
        private static bool do_ext_curr_page_code_pageup_going = false;
        private static bool do_ext_reload_hist_data_going = false;

        /// <summary>
        /// Queues a reprint of the currently selected history photo and returns true once the
        /// submission callback has been handed to the UI dispatcher, or false on any check failure
        /// or exception. glbinfo supplies the context for formatting the border and print paths and
        /// for the log group key.
        /// </summary>
        internal static bool do_ext_prt_hist(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                // The flag goes back to "true" only inside the submission callback, so every early
                // return and the catch path leave it at "false".
                GlobalInfo.Instance.key_val_dict["slt-hist-can-print"] = "false";

                // With no selected code there is nothing to look up, so the user is told and the
                // method stops.
                if (!GlobalInfo.Instance.key_val_dict.ContainsKey("slt-hist-code"))
                {
                    StaticTool.begin_do_ui(Application.Current, () => { MessageBoxExt.Show(PepeLang.trans("当前没有可打印的照片！"), "", MessageBoxButton.OK); });
                    return false;
                }

                string code = GlobalInfo.Instance.key_val_dict["slt-hist-code"];

                lock (prt_hist_lock)
                {
                    TimeSpan ts = DateTime.Now - last_prt_hist_time;
                    // Example: code A accepted at 0 ms, A again at 1500 ms is rejected, B at 1500
                    // ms is accepted, and A at 2100 ms is accepted because the window compares
                    // with the last accepted request only.
                    if (ts.TotalMilliseconds < 2000 && last_prt_hist_code == code)
                    {
                        Loger.info($"防止重复打印：距离上次打印同一照片时间过短（{ts.TotalMilliseconds:F0}ms），code={code}");
                        return false;
                    }
                    // The timestamp is stored before the merge and file checks below, so an
                    // attempt that later fails still blocks the same code for two seconds.
                    last_prt_hist_time = DateTime.Now;
                    last_prt_hist_code = code;
                }

                //判断当前照片是否是临时照片作品目录下的，还是在原始目录下
                if (GlobalInfo.mergename_global_dict.Values.Any(ts => FileNameHelper.GetFmtName(@"{mergename}", "", ts) == code))
                {
                    //通过code主动调取服务器查询
                    bool has_chg_border = false;
                    // The err output is not read here; a null task or null step list simply leaves
                    // has_chg_border false.
                    var taskinfo = Step_Watch_DataHelper.LoadTaskByMergeName(code, out string err);
                    if(taskinfo!=null && taskinfo.Steps != null)
                    {
                        // Only enabled steps that are not hidden count toward the border-change
                        // test.
                        List<TaskStep> steps = taskinfo.Steps.Where(a => a.Enable == true && a.TaskHide == false).ToList();
                        // True when any counted step has TaskType 3 and StepDonePct exactly 1.
                        has_chg_border = steps.Any(a => a.StepDonePct == 1 && a.TaskType == 3);
                    }

                    // Same predicate as the Any check above, so First always finds a match here.
                    GlobalInfoInst gi = GlobalInfo.mergename_global_dict.Values.First(ts => FileNameHelper.GetFmtName(@"{mergename}", "", ts) == code);
                    // For an enum, GetHashCode returns its underlying value, so this is true for
                    // LayoutMergeDone and every state declared with a higher value.
                    bool gi_ok = (gi.ContextProcessState.GetHashCode() >= ContextProcessState.LayoutMergeDone.GetHashCode());
                    // Either condition is enough; the photo is blocked only when neither holds.
                    bool can_prt = has_chg_border || gi_ok;

                    if (!can_prt)
                    {
                        StaticTool.begin_do_ui(Application.Current, () => { MessageBoxExt.Show(PepeLang.trans("请等待合成完成后再打印！"), "", MessageBoxButton.OK); });
                        return false; 
                    }
                }
                //继续执行到原照片查找逻辑

                string path_prt_hist_txt = AppDomain.CurrentDomain.BaseDirectory + @"cache-pho\prt.hist";

                // Reprint metadata for every code comes from this single text file under the
                // application base directory; without it no reprint is possible.
                if (!File.Exists(path_prt_hist_txt))
                {
                    //通知用户当前照片没有打印信息啊
                    StaticTool.begin_do_ui(Application.Current, () => { MessageBoxExt.Show(PepeLang.trans("未检测到该图片的打印数据！"), "", MessageBoxButton.OK); });
                    return false;
                }

                // The whole file is read on each request.
                string[] lines = File.ReadAllLines(path_prt_hist_txt);
                // Records have the form code:json; the colon stops code A12 from matching a line
                // for A123, and the first matching line wins if a code appears twice.
                string line = lines.FirstOrDefault(a => a.StartsWith(code + ":"));
                
                if (string.IsNullOrEmpty(line))
                {
                    //通知用户当前照片没有打印信息啊
                    StaticTool.begin_do_ui(Application.Current, () => { MessageBoxExt.Show(PepeLang.trans("未检测到该图片的有效打印数据！"), "", MessageBoxButton.OK); });
                    return false;
                }

                
                // Both paths are read from GlobalInfo.key_val_dict, not
                // GlobalInfo.Instance.key_val_dict, and are formatted with glbinfo.
                string path_img = FileNameHelper.GetFmtName(StaticTool.ValStr(GlobalInfo.key_val_dict["slt-hst-item-path-border"]), "", glbinfo);
                string path_img_print_org = FileNameHelper.GetFmtName(StaticTool.ValStr(GlobalInfo.key_val_dict["slt-hst-item-path-print"]), "", glbinfo);
                // Defaults to the original print image; it is replaced only when a merged copy is
                // made below.
                string path_img_print = path_img_print_org;
                //检查边框文件和原图文件是否存在，存在进行合成，不存在则直接返回原图
                if(File.Exists(path_img) && File.Exists(path_img_print))
                {
                    //合成图片,路径上把 合成后的图片路径 从 merge 替换为merge-print-hist
                    string pre_pt = $@"{code}-PRINT{DateTime.Now.ToString("yyyyMMddHHmmss")}.jpg";
                    // Example: an original at X\merge\p.jpg gives
                    // X\merge-print-hist\{code}-PRINT{yyyyMMddHHmmss}.jpg, a sibling folder of the
                    // original's directory with a per-second timestamp in the name.
                    path_img_print = Path.Combine(new FileInfo(path_img_print).Directory.Parent.FullName, @"merge-print-hist") + @"\" + pre_pt;
                    
                    // Called for the output path before MergeImgs writes there.
                    FileNameHelper.CheckDir(path_img_print);
                    // If merging fails, path_img_print is reset to the original image so that the
                    // original is queued, as the log text says.
                    if (!ImgHelper.MergeImgs(path_img_print_org, path_img, path_img_print))
                    {
                        path_img_print = path_img_print_org;
                        Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "合成边框时发生的错误,但是继续打印原合成图:" + path_img_print_org+","+path_img);
                    }
                }

                // Removing the code and colon leaves the JSON text that is deserialized next.
                line = line.Replace(code + ":", string.Empty);

                // The record supplies code, group uid, template size, cut type, client flag and AI
                // style for the new queue item.
                var row_info = JsonConvert.DeserializeObject<PrintQueueItemInfoHist>(line);

                // If no control is registered under this ui code, uc_pcount is null, the tb access
                // below throws, and the catch block reports the error.
                var uc_pcount = UI_INST_Uwp.uielement_uiitem_uicode_fe["curr_count_value-hist"].FirstOrDefault() as UC_PrintCountValue_Uwp;

                // Stays -1 until the callback reads the copy count from the control.
                int p_count = -1;
                // The count box is read and the queue item built on the control's own dispatcher
                // thread, since the text box must be read there.
                StaticTool.begin_do_ui(uc_pcount.tb, () =>
                {
                    // Whatever number the user left in the history count box becomes the copy
                    // count.
                    p_count = StaticTool.ValInt(uc_pcount.tb.Text);

                    //打印出来
                    PrintQueueItemInfo pinfo = new PrintQueueItemInfo()
                    {
                        guid = Guid.NewGuid().ToString(),
                        print_request_id = @"hist-" + code + "-" + Guid.NewGuid().ToString("N"),
                        is_history_reprint = true,
                        code = row_info.code,
                        group_uid = row_info.group_uid,
                        fname = path_img_print,//这里传图片的路径
                        pcount = p_count,//打印份数
                        template_wd = row_info.template_wd,
                        template_ht = row_info.template_ht,
                        cut_type = row_info.cut_type,
                        isClient = row_info.isClient,
                        aiStyle = row_info.aiStyle
                    };

                    //在单页面模式下，直接调用打印
                    if(GlobalInfo.pho_group_set_lock.HistPageShowInSinglePage && Process.GetCurrentProcess().ProcessName == @"photo.hist")
                    {
                        // Submission happens only in single-page history mode and only when the
                        // running process is named photo.hist; otherwise the callback still logs,
                        // re-enables printing and shows the notice.
                        Hist_Msg_Client.TellServer_AddPrintTask(pinfo, null);
                    }

                    Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid,
                        "历史相册，本次打印份数：" + p_count.ToString() + ",打印文件：" + path_img_print + ",printRequestId：" + pinfo.print_request_id + ",已提交主进程检查打印队列。");

                    // Re-enables printing only after a request has been built, so another click is
                    // possible once this point is reached.
                    GlobalInfo.Instance.key_val_dict["slt-hist-can-print"] = "true";

                    //打印请求已提交，请勿重复提交
                    StaticTool.begin_do_ui(Application.Current, () => { MessageBoxExt.Show(PepeLang.trans("打印请求已提交，请勿重复点击！"), "", MessageBoxButton.OK); });

                },0, CoreDispatcherPriority.Normal);

                // The return does not wait for the callback; whether it has run by now depends on
                // how begin_do_ui schedules it.
                return true;
            }
            catch (Exception e)
            {
                //通知用户执行出错
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + e + "," + e.StackTrace);
                // Any exception in the checks, file reads, merge or JSON parsing ends here; the
                // user sees a generic error and false is returned.
                StaticTool.begin_do_ui(Application.Current, () => { MessageBoxExt.Show(PepeLang.trans("打印照片发生了异常!"), "", MessageBoxButton.OK); });
                return false;
            }
        }
    }
}
