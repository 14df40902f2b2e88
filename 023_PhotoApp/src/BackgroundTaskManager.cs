/*
 * Provides three static helpers for the photo workflow. AddTaskToQueue_Aigc runs on the UI
 * dispatch queue and records the uicode of the last visible page in the container grid as
 * curr_page_code. It then starts one of two AI image handlers on the thread pool, chosen by that
 * code. AddPrintTask looks up a photo code in the cached print history file, deserializes its JSON
 * record, resolves printer parameters from the record's aiStyle and enqueues a print job; each
 * failure builds an ApiErrorDiagnostics, writes the step log to the code's detail log, reports it
 * and shows a UI message. convert_vars_to_static rewrites string fields of objects reachable from
 * a UI item through FileNameHelper.GetFmtName.
 */
using CameraControl.Devices;
using Newtonsoft.Json;
using PhotoApp.Enums;
using PhotoApp.Models;
using PhotoApp.ModelsServer;
using PhotoApp.UC;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels;
using Lib.CameraRemote;
namespace PhotoApp
{
    public partial class BackgroundTaskManager
    {
        public static TcpClient _client;
        public static NetworkStream _stream;
        public static int SelectID;

        /// <summary>
        /// Posts the work to the UWP UI queue with delay 0, because reading gridContainer children
        /// and their Visibility needs the UI thread; the chosen handler then runs off that thread.
        /// </summary>
        internal static void AddTaskToQueue_Aigc()
        {

            StaticTool.begin_do_ui_directly_into_uwpqueue(new Action(() =>
            {
                // Takes the last visible UC_BG_Uwp child; if none is visible, pagecode is null and
                // the curr_page_code stored by an earlier call stays in place, so the branch below
                // decides on that older page.
                var pagecode = UI_INST_Uwp.curr_win_uwp.gridContainer.Children.Cast<UC_BG_Uwp>().LastOrDefault(a => a.Visibility == Windows.UI.Xaml.Visibility.Visible)?.DataContext as uiitem_base;
                if (pagecode != null)
                    GlobalInfo.Instance.key_val_dict["curr_page_code"] = pagecode.uicode;

                var func = new Action(EVENT_aigenimg_alls_done);
                // Only the loading page selects the per-group preview handler; every other page
                // code, including a stale one, runs the all-done handler.
                if (GlobalInfo.Instance.key_val_dict["curr_page_code"] == "page_loading")
                {
                    func = new Action(EVENT_preview_ai_group_one);
                }

                try
                {
                    // Task.Run runs the handler on a thread-pool thread so the UI queue is not
                    // blocked. The try only catches failures to start it, not exceptions thrown
                    // inside the handler.
                    Task.Run(func);
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }), 0);
        }

        /// <summary>
        /// 添加打印任务到打印队列
        /// </summary>
        /// <param name="code">照片码</param>
        /// <returns>是否成功添加</returns>
        public static bool AddPrintTask(string code)
        {
            // ========== 详细日志：记录整个添加打印任务的流程 ==========
            var sb = new System.Text.StringBuilder();
            // Every step appends to sb; on each failure path the whole text goes to the code's
            // detail log and into the diagnostics record, so the log shows how far the method got.
            sb.AppendLine($"========== 添加打印任务详细日志 [{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}] ==========");
            sb.AppendLine($"[入参] Code: {code}");
            
            try
            {
                // 1. 读取打印数据
                sb.AppendLine("[步骤1] 检查打印数据文件");
                // The history file sits under the app's base directory in cache-pho; each line
                // holds a photo code, a colon and a JSON record.
                string prtdatapath = AppDomain.CurrentDomain.BaseDirectory + @"cache-pho\prt.hist";
                
                // A missing file returns false after reporting, without touching the print queue.
                if (!File.Exists(prtdatapath))
                {
                    var errDiag = new V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorDiagnostics
                    {
                        ErrorType = V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorType.PrintDataNotFound,
                        ErrorMessage = $"打印数据文件不存在：{prtdatapath}, Code={code}",
                        Severity = V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorType.PrintDataNotFound.GetSeverity(),
                        CallerMethod = "BackgroundTaskManager.AddPrintTask",
                        ApiUrl = $"LocalFile/{prtdatapath}"
                    };
                    errDiag.UserFriendlyMessage = "未找到打印数据，请重新生成照片！";
                    
                    sb.AppendLine($"[错误] {errDiag.ErrorMessage}");
                    Loger.info_detail_group_api("API-Print-" + code, sb.ToString());
                    errDiag.InnerExceptionMessage = sb.ToString();
                    
                    // 上报错误
                    PhotoApp.ModelsServer.Step_Watch.Report_Error_InGroup(code, errDiag);
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Warning, "未找到打印数据，请重新生成照片！".trans());
                    return false;
                }

                sb.AppendLine("[步骤2] 读取打印数据");
                // The whole file is read on every call; if several lines carry the same code, only
                // the first one is used.
                string[] prtarr = File.ReadAllLines(prtdatapath);
                // The colon keeps codes with a shared prefix apart: for code "12" the line
                // "123:{...}" does not match "12:", while "12:{...}" does.
                string toprtMsg = prtarr.FirstOrDefault(a => a.StartsWith(code + ":"));
                
                if (string.IsNullOrEmpty(toprtMsg))
                {
                    var errDiag = new V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorDiagnostics
                    {
                        ErrorType = V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorType.PrintDataNotFound,
                        ErrorMessage = $"打印数据中未找到对应Code：{code}，文件内共{prtarr.Length}条记录",
                        Severity = V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorType.PrintDataNotFound.GetSeverity(),
                        CallerMethod = "BackgroundTaskManager.AddPrintTask",
                        ApiUrl = $"LocalFile/{prtdatapath}"
                    };
                    errDiag.UserFriendlyMessage = "未找到该照片的打印数据，请重新生成！";
                    
                    sb.AppendLine($"[错误] {errDiag.ErrorMessage}");
                    // Lists the codes of at most the first 10 lines, taking the text before the
                    // first colon of each, to keep the log short.
                    sb.AppendLine($"[错误] 文件中所有Code: {string.Join(", ", prtarr.Take(10).Select(l => l.Split(':').FirstOrDefault()))}");
                    Loger.info_detail_group_api("API-Print-" + code, sb.ToString());
                    errDiag.InnerExceptionMessage = sb.ToString();
                    
                    PhotoApp.ModelsServer.Step_Watch.Report_Error_InGroup(code, errDiag);
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Warning, "未找到该照片的打印数据，请重新生成！".trans());
                    return false;
                }

                // 2. 获取打印数量
                int count = LocalCfgGetter.GetCfg_Lock(GlobalInfo.file_localset_lock).AutoPrintCountBackground;
                // The count comes from the locked local settings file; zero turns background
                // printing off and is returned as success (true), with no queue entry and no error
                // report.
                if (count == 0)
                {
                    Loger.info("后台打印数量配置为0，跳过打印：" + code);
                    return true;
                }

                // 3. 解析打印数据
                toprtMsg = toprtMsg.Replace(code + ":", string.Empty);
                // The code prefix has just been removed, so for the line "12:{...}" the
                // deserializer receives "{...}".
                var json = Newtonsoft.Json.JsonConvert.DeserializeObject<PrintQueueItemInfoHist>(toprtMsg);
                
                // 4. 选择打印机并添加到队列
                var prts = LocalCfgGetter.GetCfg_Printer_List(GlobalInfo.Instance.file_localsett_printer);
                // Printer parameters are looked up by the record's aiStyle; prts is read only to
                // list the configured printers in the failure log below.
                var pinfo = PrintPool.get_print_param_info(json.aiStyle, false);
                
                if (pinfo == null)
                {
                    // pho_type is cast to the enum so the message can show its description next to
                    // the raw number.
                    var typeName = ((pho_type)json.pho_type).GetEnumDescription();
                    var errDiag = new V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorDiagnostics
                    {
                        ErrorType = V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorType.PrinterNotFound,
                        ErrorMessage = $"未找到适用于照片类型的打印机：pho_type={typeName}({json.pho_type}), Code={code}",
                        Severity = V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorType.PrinterNotFound.GetSeverity(),
                        CallerMethod = "BackgroundTaskManager.AddPrintTask"
                    };
                    errDiag.UserFriendlyMessage = $"未配置适用于【{typeName}】的打印机，请在设置中配置打印机！";
                    
                    sb.AppendLine($"[错误] {errDiag.ErrorMessage}");
                    // A printer with null adapt_to_photypes is shown with an empty support list
                    // rather than failing the log line.
                    sb.AppendLine($"[错误] 已配置打印机列表: {string.Join(", ", prts.Select(p => p.printer_name + "(支持:" + string.Join(",", p.adapt_to_photypes?.Select(t => t.GetEnumDescription()) ?? new string[0]) + ")"))}");
                    Loger.info_detail_group_api("API-Print-" + code, sb.ToString());
                    errDiag.InnerExceptionMessage = sb.ToString();
                    
                    PhotoApp.ModelsServer.Step_Watch.Report_Error_InGroup(code, errDiag);
                    // A missing printer is shown as a UI error, while the two missing-data cases
                    // above show warnings.
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, errDiag.UserFriendlyMessage.trans());
                    return false;
                }

                // 添加打印任务到队列
                PrintPool.print_item_into_queue(new PrintQueueItemInfo
                {
                    guid = Guid.NewGuid().ToString(),
                    code = json.code,
                    group_uid = json.group_uid,
                    fname = json.fname,
                    pcount = count,
                    template_wd = json.template_wd,
                    template_ht = json.template_ht,
                    pinfo = StaticTool.DeepCopy<PrintParamInfo>(pinfo),
                    cut_type = json.cut_type,
                    isClient = json.isClient,
                    aiStyle = json.aiStyle
                }, pinfo, false);
                
                // Reached only after the enqueue call returns; a throw from it goes to the catch
                // below and the method returns false.
                Loger.info($"成功添加打印任务：Code={code}, 数量={count}, 打印机={pinfo.printer_name}");
                return true;
            }
            catch (Exception ex)
            {
                // ========== 异常诊断：上报并记录堆栈 ==========
                var diagnostics = new V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorDiagnostics
                {
                    ErrorType = V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorType.UnknownError,
                    ErrorMessage = $"添加打印任务发生异常：Code={code}, Exception={ex.Message}",
                    Severity = V3_X64_Uwp.ModelsServer.ApiModels.ApiErrorType.UnknownError.GetSeverity(),
                    CallerMethod = "BackgroundTaskManager.AddPrintTask",
                    ExceptionType = ex.GetType().Name,
                    ExceptionMessage = ex.Message,
                    StackTrace = ex.StackTrace
                };
                
                // Any exception in the steps above, such as an unreadable file or malformed JSON
                // rejected by the deserializer, lands here and is reported as UnknownError.
                if (ex.InnerException != null)
                {
                    diagnostics.InnerExceptionMessage = ex.InnerException.Message;
                }
                
                diagnostics.UserFriendlyMessage = "添加打印任务失败，请重试或联系客服！";
                
                sb.AppendLine($"[异常] {diagnostics.ErrorMessage}");
                sb.AppendLine($"[异常] 堆栈: {ex.StackTrace}");
                Loger.info_detail_group_api("API-Print-" + code, sb.ToString());
                // InnerExceptionMessage is then replaced by the full step log, so the report
                // carries the same text as the detail log.
                diagnostics.InnerExceptionMessage = sb.ToString();
                
                PhotoApp.ModelsServer.Step_Watch.Report_Error_InGroup(code, diagnostics);
                Loger.error(ex);
                MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, diagnostics.UserFriendlyMessage.trans());
                return false;
            }
        }

        /// <summary>
        /// 将静态变量绑定到控件UI中的字符串替换
        /// </summary>
        /// <param name="btn_readytomake"></param>
        public static void convert_vars_to_static(uiitem_base btn_readytomake)
        {
            // Each loop below takes the objects of one type that SearchObjectsWithAttribute
            // returns for the item and assigns GetFmtName's result back to their string fields.
            // The objects are changed in place, so later reads of the item see the formatted
            // values.
            foreach (var infonext in btn_readytomake.SearchObjectsWithAttribute<do_event_conditon>())
            {
                infonext.target_val = FileNameHelper.GetFmtName(infonext.target_val);
            }
            foreach (var info_item_tmp in btn_readytomake.SearchObjectsWithAttribute<uiitem_base>())
            {
                info_item_tmp.ext_2 = FileNameHelper.GetFmtName(info_item_tmp.ext_2);
                info_item_tmp.file_path = FileNameHelper.GetFmtName(info_item_tmp.file_path);
                info_item_tmp.text = FileNameHelper.GetFmtName(info_item_tmp.text);
            }
            foreach (var info_nextbg in btn_readytomake.SearchObjectsWithAttribute<SourceFileInfo>())
            {
                info_nextbg.val_img_path = FileNameHelper.GetFmtName(info_nextbg.val_img_path);
            }
            foreach (var info_print_send in btn_readytomake.SearchObjectsWithAttribute<param_info>())
            {
                info_print_send.upload_target_namefmt = FileNameHelper.GetFmtName(info_print_send.upload_target_namefmt);
                info_print_send.api_out_img_copyto = FileNameHelper.GetFmtName(info_print_send.api_out_img_copyto);
                info_print_send.api_out_pho_path = FileNameHelper.GetFmtName(info_print_send.api_out_pho_path);
                info_print_send.key = FileNameHelper.GetFmtName(info_print_send.key);
                info_print_send.target_uicode = FileNameHelper.GetFmtName(info_print_send.target_uicode);
                info_print_send.val = FileNameHelper.GetFmtName(info_print_send.val);
                info_print_send.val_img_path = FileNameHelper.GetFmtName(info_print_send.val_img_path);
                info_print_send.val_text = FileNameHelper.GetFmtName(info_print_send.val_text);
            }
        }
    }
}
