/*
 * Picks a printer configuration for an AI style from the online category settings, splits each
 * print request into per-printer child jobs, and runs one background worker thread per printer
 * name to drain that printer's job list. print_item_into_queue resolves a configuration for each
 * copy, groups the copies by configuration id, and adds deep-copied child jobs to
 * printer_queue_dict before starting the worker. The worker removes finished jobs, passes the
 * first enabled job that has copies left to do_print, and exits after about five idle seconds.
 * do_print validates the image, prepares the NFC content, then prints through DNP groups, a single
 * batch submission or the sticker service. After each confirmed submission it reports the finish,
 * lowers pcount, updates the history counts and saves the queue.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PhotoApp.Models;
using PhotoApp.Tool;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading;
using Windows.UI.Xaml.Controls;

namespace PhotoApp
{

    partial class PrintPool
    {

        /// <summary>
        /// Loads the local printer list and returns its first entry when the style is blank.
        /// Otherwise it looks for aistyle among the lst_style ids of each first-level category in
        /// lst_cat. A match yields that category's type and id. It then takes the last
        /// configuration that lists the type, has no group_id, and either has no detail entry for
        /// the type or lists the category id in that entry. With auto_goto_next_printer it rotates
        /// through the group. Any exception is logged and null is returned.
        /// </summary>
        internal static PrintParamInfo get_print_param_info(string aistyle, bool auto_goto_next_printer = false)
        {
            try
            {
                List<PrintParamInfo> print_param_sett_list = LocalCfgGetter.GetCfg_Printer_List(System.GlobalInfo.Instance.file_localsett_printer);
                // Returns null when the local list is empty.
                if (string.IsNullOrWhiteSpace(aistyle)) return print_param_sett_list.FirstOrDefault();
                //判断得到具体是哪个类型的打印策略
                JsonElement sett_config_data = ServerVersionHelper.setting_data; //获取全局 online setting 设置

                // lst_cat is serialized and parsed again, so the array is read from its own
                // independent document.
                var lst_cat_jsonelem = JsonDocument.Parse(sett_config_data.GetPropertySafe("lst_cat").ToString()).RootElement;

                // Holds the id of the outer category that owns the matched style, not the style
                // id. It stays empty when no style matches, and then photype keeps its default
                // value.
                string target_cat_2_id = "";
                pho_type photype = default;
                if (lst_cat_jsonelem.GetArrayLength() > 0)
                {
                    int count = lst_cat_jsonelem.GetArrayLength();
                    for (int i = 0; i < count; i++)
                    {
                        JsonElement cat1 = JsonDocument.Parse(lst_cat_jsonelem[i].ToString()).RootElement;
                        var lst_style = cat1.GetPropertySafe("lst_style");
                        int count_style = lst_style.GetArrayLength();
                        for (int j = 0; j < count_style; j++)
                        {
                            JsonElement cat2 = lst_style[j];
                            string cat2_id = cat2.GetPropertySafe("id").ValStr();
                            if (cat2_id == aistyle)
                            {
                                // The category type is read as a string, converted to an int and
                                // cast to pho_type.
                                photype = (pho_type)cat1.GetPropertySafe("type").ValStr().ValInt();
                                target_cat_2_id = cat1.GetPropertySafe("id").ToString();
                                break;
                            }
                        }
                        // Leaves the outer loop after the first match, but only when the matched
                        // category id is non-blank.
                        if (!string.IsNullOrWhiteSpace(target_cat_2_id)) break;
                    }
                }

                // LastOrDefault means that, of several qualifying entries, the one later in the
                // local list wins. Entries with a group_id are members of a group and never
                // qualify here. Only group heads and standalone printers are chosen, and the
                // rotation below reaches the members.
                PrintParamInfo pinfo = print_param_sett_list.LastOrDefault(a => a.adapt_to_photypes != null && a.adapt_to_photypes.Contains(photype) && string.IsNullOrWhiteSpace(a.group_id) && (a.adapt_to_photypes_detail != null && a.adapt_to_photypes_detail.Count > 0 && a.adapt_to_photypes_detail.ContainsKey(photype) ? a.adapt_to_photypes_detail[photype].Contains(target_cat_2_id) : true));

                if (pinfo != null && auto_goto_next_printer)
                {
                    // The candidate set is the head plus every entry whose group_id equals the
                    // head's id, kept only when child_enable is true. The head itself needs
                    // child_enable to be part of the rotation.
                    List<PrintParamInfo> lst_printer = print_param_sett_list.Where(a => (a.id == pinfo.id || a.group_id == pinfo.id) && a.child_enable).ToList();
                    // The rotation index is kept per head id in printer_queue_idx_dict and starts
                    // at -1, so the first call selects position 0. print_item_into_queue calls
                    // this method while holding printer_queue_locker.
                    int printer_queue_idx = -1;
                    if (printer_queue_idx_dict.ContainsKey(pinfo.id))
                    {
                        printer_queue_idx = printer_queue_idx_dict[pinfo.id];
                    }
                    printer_queue_idx++;
                    // Wraps to the start. For three enabled printers with a stored index of 2, the
                    // index goes 2 → 3 → 0. If none are enabled, the index becomes 0,
                    // lst_printer[0] throws, and the catch returns null.
                    if (printer_queue_idx > lst_printer.Count - 1) printer_queue_idx = 0;
                    printer_queue_idx_dict[pinfo.id] = printer_queue_idx;
                    pinfo = lst_printer[printer_queue_idx];
                }
                return pinfo;

            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return null;
            }
        }

        /// <summary>
        /// Returns id → cat_name for every first-level category whose type equals phoType. If an id
        /// repeats, the later name overwrites the earlier one. When an exception occurs, the
        /// entries gathered so far are returned.
        /// </summary>
        internal static Dictionary<string, string> get_cat2_by_cat(pho_type phoType)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();

            try
            {
                //判断得到具体是哪个类型的打印策略
                JsonElement sett_config_data = ServerVersionHelper.setting_data; //获取全局 online setting 设置
                var lst_cat_jsonelem = JsonDocument.Parse(sett_config_data.GetPropertySafe("lst_cat").ToString()).RootElement;
                if (lst_cat_jsonelem.GetArrayLength() > 0)
                {
                    int count = lst_cat_jsonelem.GetArrayLength();
                    for (int i = 0; i < count; i++)
                    {
                        JsonElement cat1 = JsonDocument.Parse(lst_cat_jsonelem[i].ToString()).RootElement;
                        pho_type photype = (pho_type)cat1.GetPropertySafe("type").ValStr().ValInt();
                        if (photype != phoType) continue;
                        string cat_id = cat1.GetPropertySafe("id").ValStr();
                        string cat_name = cat1.GetPropertySafe("cat_name").ValStr();
                        dict[cat_id] = cat_name;
                    }
                }
                return dict;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return dict;
            }
        }

        //启动打印机队列处理线程
        internal static void start_print_queue_processor(string printername)
        {
            // At most one worker thread exists per printer name. The registry check and the
            // registration both happen under printerpool_thread_dict_locker, so two concurrent
            // calls cannot both start a thread.
            lock (printerpool_thread_dict_locker)
            {
                if (printerpool_thread_dict.ContainsKey(printername)) return; //如果该打印机处理线程已存在，则直接返回
                if (!printer_queue_dict.ContainsKey(printername)) printer_queue_dict[printername] = new List<PrintQueueItemInfo>(); //如果打印机队列中不存在该打印机，则新建一个打印机队列
                // The worker loops until its idle check decides to close. Each pass purges
                // finished jobs, picks one job, prints it and records the finish time.
                Thread thrd = new Thread(() =>
                {
                    while (true)
                    {
                        try
                        {
                            //首先检查当前队列的情况，如果为空，则等待插入
                            //清除已完成或已取消的任务
                            List<PrintQueueItemInfo> lst_done;
                            PrintQueueItemInfo job;
                            bool close = false;
                            lock (printer_queue_locker)
                            {
                                // Jobs with pcount <= 0 are removed. Disabled jobs that still have
                                // copies stay in the list but are skipped by the selection below,
                                // so they persist until cleared elsewhere.
                                lst_done = printer_queue_dict[printername].Where(a => a.pcount <= 0).ToList();
                                foreach (PrintQueueItemInfo done in lst_done)
                                {
                                    printer_queue_dict[printername].Remove(done);
                                }
                                // Only the first enabled job with copies left is taken per pass,
                                // so jobs for one printer run strictly in list order.
                                job = printer_queue_dict[printername].FirstOrDefault(a => a.pcount > 0 && !a.disable);
                                if (job == null)
                                {
                                    // The first idle pass with no timestamp starts the clock. The
                                    // thread closes once more than 5 seconds have passed since the
                                    // last finished job or since that first idle pass. For
                                    // example, a job that ends at t is followed by 500 ms idle
                                    // checks, and the close happens at about t+5.5 s.
                                    if (!printer_queue_dict_lasttime.ContainsKey(printername)) printer_queue_dict_lasttime[printername] = DateTime.Now;
                                    close = DateTime.Now - printer_queue_dict_lasttime[printername] > TimeSpan.FromSeconds(5);
                                    // The thread unregisters itself before returning, so a later
                                    // start_print_queue_processor call creates a fresh thread. The
                                    // lock order here is printer_queue_locker, then
                                    // printerpool_thread_dict_locker, the same order
                                    // print_item_into_queue uses. Keep that order when changing
                                    // either path.
                                    if (close)
                                    {
                                        // This removal is done under printerpool_thread_dict_locker.
                                        lock (printerpool_thread_dict_locker) printerpool_thread_dict.Remove(printername);
                                    }
                                }
                            }
                            // The queue is saved outside printer_queue_locker so the file write
                            // does not hold up enqueuing.
                            if (lst_done.Any()) save_print_queue();
                            if (job == null)
                            {
                                // close is only true when no job was found, so the thread never
                                // exits while work is pending.
                                if (close) return;
                                Thread.Sleep(500);
                                continue;
                            }
                            try
                            {
                                // The job runs outside the queue lock. do_print itself lowers
                                // job.pcount or sets job.disable, and those changes decide whether
                                // the next pass removes, skips or repeats the job.
                                do_print(job, job.fname, job.pcount, job.template_wd, job.template_ht, job.pinfo, job.cut_type, job.isClient);
                            }
                            catch (Exception ex)
                            {
                                Loger.error(ex);
                            }
                            //记录上一次处理的时间戳，用于空闲5秒后主动关闭线程
                            lock (printer_queue_locker) printer_queue_dict_lasttime[printername] = DateTime.Now;
                            // A short pause between jobs.
                            Thread.Sleep(200);
                        }
                        catch (Exception ex)
                        {
                            // A failure outside the print call backs off for 2 seconds and the
                            // loop continues, so the thread survives errors.
                            Thread.Sleep(2000);
                            Loger.error(ex);
                        }
                    }
                });
                // As a background thread, it does not keep the process alive on shutdown.
                thrd.IsBackground = true;
                thrd.Start();
                // The thread is registered while the lock is still held, so a concurrent caller
                // sees it as soon as it can enter.
                printerpool_thread_dict[printername] = thrd;
            }
        }

        /// <summary>
        /// Removes only the saved queue file, cache\prt.task under the application base directory.
        /// The in-memory printer_queue_dict is not touched. Exceptions are logged, not thrown.
        /// </summary>
        internal static void delete_print_queue()
        {
            try
            {
                string storePath = AppDomain.CurrentDomain.BaseDirectory + "cache\\prt.task";
                if (File.Exists(storePath))
                {
                    StaticTool.Try_Delete(storePath, 3, 500);
                    Loger.info("成功清空了存储的打印任务，剩余任务份数：0");
                }
            }
            catch (Exception ex)
            {
                Loger.error("存储打印任务时发生了异常：" + ex);
            }
        }

        /// <summary>
        /// Prints one job's copies. printqueue_info may be null, as in test prints. In that case
        /// there is no finish report, no history count update and no queue persistence, and
        /// cancellation checks are skipped. The method may overwrite pinfo.NFC_Url and
        /// pinfo.print_NFC. Because queued jobs carry their own deep-copied pinfo, these changes
        /// stay with that job.
        /// </summary>
        public static void do_print(PrintQueueItemInfo printqueue_info, string fname, int pcount, double template_wd, double template_ht, PrintParamInfo pinfo, int cut_type = 120, bool isClient = true, bool isTest = false)
        {
            if (pinfo == null)
            {
                // The UI error is published only once per file name for the life of the process,
                // using printer_queue_tip_error_file_hist. Later calls for the same file return
                // silently, and the job is left as it is.
                if (!printer_queue_tip_error_file_hist.ContainsKey(fname))
                {
                    Loger.error("未检测到匹配的打印参数，跳过打印任务：" + fname);
                    MsgManager.PublishMsg(Enums.PubMsgType.Message, new object[] { Enums.LogMessageType.UI_Error, "未检测到匹配的打印参数，跳过打印任务：" + fname.Split('\\').LastOrDefault() });
                    printer_queue_tip_error_file_hist[fname] = "done";
                }
                return;
            }

            try
            {
                // The file counts as ready only if the path is non-blank, the file exists and both
                // image dimensions are positive. Otherwise the method returns with pcount and
                // disable unchanged, so the job stays queued.
                bool finalImageReady = !string.IsNullOrWhiteSpace(fname) && File.Exists(fname);
                var finalImageSize = finalImageReady ? ImgHelper.GetImgSize(fname) : new System.Drawing.Size(0, 0);
                finalImageReady = finalImageReady && finalImageSize.Width > 0 && finalImageSize.Height > 0;
                if (!finalImageReady)
                {
                    Loger.error("print: 最终打印文件未就绪，已阻止入队/提交打印服务并保留任务：code=" + (printqueue_info?.code ?? "<null>") + "，groupUid=" + (printqueue_info?.group_uid ?? "<null>") + "，file=" + (fname ?? "<null>"));
                    PrintFlowDiagnostics.LogQueue("print-file-not-ready", printqueue_info, pinfo, "file=" + (fname ?? "<null>") + ",exists=" + File.Exists(fname ?? string.Empty));
                    return;
                }
                Loger.info("print", "最终打印文件校验成功：" + fname + "，尺寸=" + finalImageSize.Width + "x" + finalImageSize.Height);
            }
            catch (Exception ex)
            {
                Loger.error("print: 校验最终打印文件异常，已阻止打印并保留任务：" + ex);
                return;
            }

            //队列状态的持久化：任务出队执行打印时，立刻保存队列状态（业务扩展：持久化打印任务）
            if (printqueue_info != null)
            {
                // The queue is saved as soon as a job starts printing, before any printer command
                // is sent.
                save_print_queue();
            }

            bool? isLandscape = pinfo.isLandscape;
            if (isLandscape == null)
            {
                Loger.info("print", "使用【自动】排版方向：当前模板尺寸：" + template_wd + "*" + template_ht);
                // Automatic orientation compares height and width after StaticTool.RoundInt of
                // each divided by 100. A 1200×1800 template gives 12 < 18 → portrait (false).
                // 1800×1200 gives landscape, and equal sides also give landscape.
                isLandscape = StaticTool.RoundInt(template_ht / 100) > StaticTool.RoundInt(template_wd / 100) ? false : true;
                Loger.info("print", "当前模板方向：" + (isLandscape == true ? "横" : "竖"));
            }
            else
            {
                Loger.info("print", "使用【指定】排版方向：当前模板方向：" + (isLandscape == true ? "横" : "竖"));
            }

            //查询得到当前的拍照二维码地址
            EphonumInfo curr_eph_info = null;
            // The NFC URL comes from the QR of the ephonum record whose mergename equals the job
            // code. If no record matches, the configured NFC_Url is kept.
            if (pinfo.print_NFC && printqueue_info != null)
            {
                curr_eph_info = GlobalInfo.ephonum_info_dict.FirstOrDefault(t => t.Value.mergename == printqueue_info.code).Value;
                if (curr_eph_info != null) pinfo.NFC_Url = curr_eph_info.QR;
            }

            // Test prints write the plat-domain app setting, trimmed, or a built-in default when
            // that setting is empty.
            if (pinfo.print_NFC & isTest)
            {
                string nfc_str = System.Configuration.ConfigurationManager.AppSettings["plat-domain"].ValStr().Trim();
                if (string.IsNullOrEmpty(nfc_str)) nfc_str = "https://photo-platform.example";
                pinfo.NFC_Url = nfc_str;
            }

            // 本地NFC写入方式开关：1-H5相册地址；2-微信小程序scheme。
            // 只有本次物理打印NFC写入时才转换，绝不修改二维码展示地址。
            if (pinfo.print_NFC)
            {
                // Mode selection: with NfcEnabled off, NFC writing is dropped for this print only.
                // AlbumOpenType 2 needs a WeChat scheme. Any other value keeps the H5 URL.
                int album_open_type = DataCache.AlbumOpenType;
                bool nfc_enabled = DataCache.NfcEnabled;
                if (!nfc_enabled)
                {
                    pinfo.print_NFC = false;
                    pinfo.NFC_Url = string.Empty;
                    Loger.info("print", "NFC写入已由DeviceConfigV2.NfcEnabled关闭，本次仅执行打印");
                }
                else if (album_open_type == 2)
                {
                    // The H5 address saved with the photo record is preferred. When it is blank,
                    // it is rebuilt from the current NFC_Url and the group uid.
                    string group_uid = printqueue_info?.group_uid.ValStr();
                    string nfc_h5_url = curr_eph_info?.NfcH5Url.ValStr();
                    if (string.IsNullOrWhiteSpace(nfc_h5_url))
                    {
                        nfc_h5_url = CfgHelper.GetNfcH5AlbumUrl(pinfo.NFC_Url, group_uid);
                        Loger.info("print", "NFC原始H5地址未随任务保存，已按业务任务恢复：" + nfc_h5_url);
                    }
                    // The conversion key is the group uid, or the job code when the group uid is
                    // blank.
                    string code = string.IsNullOrWhiteSpace(group_uid) ? printqueue_info?.code.ValStr() : group_uid;
                    if (nfc_h5_url.StartsWith("weixin://", StringComparison.OrdinalIgnoreCase))
                    {
                        Loger.info("print", "NFC写入方式AlbumOpenType=2：复用已获取的微信小程序Scheme");
                    }
                    else if (PlatHelper.TryGetWxNfcScheme(code, nfc_h5_url, group_uid, out string wx_scheme, out string convert_error))
                    {
                        // Only the NFC payload is replaced. The QR shown to users stays the server
                        // value.
                        pinfo.NFC_Url = wx_scheme;
                        Loger.info("print", "NFC写入方式AlbumOpenType=2：二维码地址保持服务端输出，原始H5地址已转换为微信小程序Scheme，qrUrl=" + curr_eph_info?.QR + "，nfcH5Url=" + nfc_h5_url);
                    }
                    else
                    {
                        // AlbumOpenType=2要求写入微信scheme；原始H5绝不写入物理NFC。
                        pinfo.NFC_Url = string.Empty;
                        // The job is disabled and saved, and nothing is printed, so an H5 address
                        // is never written to the tag in this mode.
                        Loger.error("NFC写入方式AlbumOpenType=2获取微信Scheme失败，已阻止本次物理打印：" + convert_error);
                        MsgManager.PublishMsg(Enums.PubMsgType.Message, new object[] { Enums.LogMessageType.UI_Error, PepeLang.trans("获取微信小程序NFC地址失败，本次打印已暂停，请重试：") + convert_error });
                        if (printqueue_info != null) { printqueue_info.disable = true; save_print_queue(); }
                        return;
                    }
                }
                else
                {
                    Loger.info("print", "NFC写入方式AlbumOpenType=1：沿用常规H5相册URL");
                }
            }

            // Diagnostic log of the final NFC state after the adjustments above.
            if (pinfo.print_NFC)
            {
                bool find_match_photo = printqueue_info != null && GlobalInfo.ephonum_info_dict.Any(t => t.Value.mergename == printqueue_info.code);
                Loger.info("print", "NFC写入诊断：print_NFC=" + pinfo.print_NFC + "，isTest=" + isTest + "，任务code=" + (printqueue_info?.code ?? "<null>") + "，匹配到照片记录=" + find_match_photo + "，最终NFC_Url=" + (string.IsNullOrWhiteSpace(pinfo.NFC_Url) ? "<空>" : pinfo.NFC_Url));
            }

            Loger.info("print", "当前拍照类型：" + System.StaticTool.GetEnumDescription(System.GlobalInfo.curr_photype));
            // printer_type 1 takes the sticker branch. Every other type goes through the DNP group
            // path or the single batch submission.
            if (pinfo.printer_type != 1) //非贴纸机打印
            {
                // The DNP cut-and-group path runs only when the current photo type is KP and DNP
                // SDK commands are allowed. Otherwise the batch path is used.
                if ((GlobalInfo.curr_photype == pho_type.KP || GlobalInfo.curr_photype == pho_type.KP || GlobalInfo.curr_photype == pho_type.KP) && !pinfo.disable_dnp_sdk_cmd)
                {
                    Loger.info("print", "是否发送切割指令-是-：" + cut_type);
                    int query_pcount = 0;
                    string query_err_msg = "";
                    string query_res_code = "";
                    bool state_full = true;
                    int err_code = 0;
                    // Queries the remaining media count and the group state, which together decide
                    // whether printing starts in full-group or half-group mode.
                    bool res = do_query_printer_sta(pinfo.printer_name, out query_pcount, out query_err_msg, out query_res_code, out state_full, out err_code);
                    if (!res) //查询打印机状态失败
                    {
                        Loger.error("获取DNP打印机纸张数量失败，默认数量为0");
                    }
                    bool loop_full = false;
                    // An even count with state_full starts in full-group mode. An odd count, or
                    // state_full false, starts in half-group mode. A count of 0 is even.
                    if (query_pcount % 2 == 0) loop_full = true;
                    if (!state_full) loop_full = false;
                    if (loop_full) Loger.info("print", "DNP组状态：整组");
                    else Loger.info("print", "DNP组状态：半组");
                    // One pass per copy, but a full-group pass may move i forward by an extra step
                    // to cover two copies.
                    for (int i = 0; i < pcount; i++)
                    {
                        if (!pinfo.disable_dnp_sdk_cmd)
                        {
                            Loger.info("print", "准备向DNP发送切割命令:" + pinfo.printer_name + ",切割类型：" + cut_type);
                            query_res_code = "";
                            res = do_cut(pinfo.printer_name, cut_type, out query_res_code);
                            Loger.info("print", "DNP处理结果:" + res + ",消息：" + query_res_code);
                            //部分更新打印数量记录为1
                            int count_cut = 1;
                            // count_cut only feeds the UI message. It is 1 in half-group mode, 2
                            // for a full-group pass that is not the last copy, and 1 for the last.
                            // For pcount=3 in full mode the messages read 2, then 1.
                            if (!loop_full) count_cut = 1;
                            else if (i < pcount - 1) count_cut = 2;
                            else count_cut = 1;
                            if (res) MsgManager.PublishMsg(Enums.PubMsgType.Message, new object[] { Enums.LogMessageType.UI_OK, PepeLang.trans_fmt("向DNP发送切割：{0} 张", count_cut) });
                            else MsgManager.PublishMsg(Enums.PubMsgType.Message, new object[] { Enums.LogMessageType.UI_Error, PepeLang.trans_fmt("失败：向DNP发送切割：{0} 张", count_cut) });
                            // One-second pause after each cut command before the print is
                            // submitted.
                            Thread.Sleep(1000);
                        }
                        else
                        {
                            Loger.info("print", "DNP动态切割命令已被禁用，因此跳过");
                        }

                        // When enabled, the watermark command is sent before each print
                        // submission. Its result is only logged.
                        if (pinfo.OpenWaterMake)
                        {
                            Loger.info("print", "准备向DNP发送水印打印命令:" + pinfo.printer_name + ",水印图片地址：" + pinfo.WaterMakeImgUrl);
                            query_res_code = "";
                            res = do_Water(pinfo.printer_name, pinfo.WaterMakeImgUrl, pinfo.WaterMarkOvcoat, out query_res_code);
                            Loger.info("print", "DNP水印打印处理结果:" + res + ",消息：" + query_res_code);
                        }

                        // Half-group mode submits exactly one copy. After a successful submission
                        // with state_full true, it switches to full-group mode. With pcount=3, an
                        // odd media count and state_full true, the passes print 1 copy (half),
                        // then 2 copies (full, i jumps to 2), and the loop ends.
                        if (!loop_full)
                        {
                            Loger.info("print", "准备进入【半组】DNP打印:" + pinfo.printer_name + "，打印数量：" + 1 + ",横向：" + isLandscape + ",纸张宽度：" + pinfo.paper_size_hor.len + ",纸张高度：" + pinfo.paper_size_ver.len);

                            // A cancellation, seen as disable set on the job, is checked before
                            // each submission. break leaves pcount at the number of copies not yet
                            // printed.
                            if (printqueue_info != null && printqueue_info.disable)
                            {
                                MsgManager.PublishMsg(Enums.PubMsgType.Message, new object[] { Enums.LogMessageType.UI_Warning, "打印任务被取消了 " + printqueue_info.pcount + " 份：" + printqueue_info.code });
                                Loger.info("检测到打印任务被取消了,将不再继续打印剩余的 " + printqueue_info.pcount + " 份：" + printqueue_info.code);
                                break;
                            }
                            PrintFlowDiagnostics.LogQueue("print-service-call-before-half-group", printqueue_info, pinfo, "file=" + fname + ",submitCount=1");
                            // Only the fields listed here reach PrintHelper.Print, so a new
                            // PrintParamInfo setting must be added to this initializer and to the
                            // two below to take effect.
                            bool ret_1_print = PrintHelper.Print(new PrintParamInfo()
                            {
                                printer_type = pinfo.printer_type,
                                uv_type = pinfo.uv_type,
                                img_file_path = fname,
                                printer_dpi = pinfo.printer_dpi,
                                printer_name = pinfo.printer_name,
                                isLandscape = isLandscape,
                                paper_margin_left = pinfo.paper_margin_left,
                                paper_margin_top = pinfo.paper_margin_top,
                                paper_margin_right = pinfo.paper_margin_right,
                                paper_margin_bottom = pinfo.paper_margin_bottom,
                                paper_size_hor = pinfo.paper_size_hor,
                                paper_size_ver = pinfo.paper_size_ver,
                                print_fore_img = pinfo.print_fore_img,
                                print_content_inner_left = pinfo.print_content_inner_left,
                                print_content_inner_right = pinfo.print_content_inner_right,
                                print_content_inner_top = pinfo.print_content_inner_top,
                                print_content_inner_bottom = pinfo.print_content_inner_bottom,
                                content_align_hor = pinfo.content_align_hor,
                                content_align_ver = pinfo.content_align_ver,
                                content_fit_to_paper_int = pinfo.content_fit_to_paper_int,
                                print_rst_count = 1,
                                print_NFC = pinfo.print_NFC,
                                NFC_Url = pinfo.NFC_Url,
                                NFC_Device = pinfo.NFC_Device,
                                OpenSealPrint = pinfo.OpenSealPrint,       //章
                                SealIP = pinfo.SealIP,
                                SealPort = pinfo.SealPort,
                                SealLeft = pinfo.SealLeft,
                                SealTop = pinfo.SealTop,
                                ModelX = pinfo.ModelX,
                                ModelY = pinfo.ModelY,
                                ModelHeight = pinfo.ModelHeight,
                                ModelWidth = pinfo.ModelWidth,
                                SealModelImgPath = pinfo.SealModelImgPath,
                                OpenPrintMore = pinfo.OpenPrintMore,
                                sealPrintInfos = pinfo.sealPrintInfos
                            });
                            // When the submission is not confirmed, the helper disables and saves
                            // the job, and break stops the remaining copies without a finish
                            // report.
                            if (!handle_print_submit_result(ret_1_print, printqueue_info, pinfo, 1, "half-group")) break;
                            PrintFlowDiagnostics.LogQueue("print-service-call-returned-half-group", printqueue_info, pinfo, "completed=true,note=" + get_print_completion_evidence(pinfo));
                            if (printqueue_info != null)
                            {
                                PrintFlowDiagnostics.LogQueue("PrintFinish-report-before-half-group", printqueue_info, pinfo, "reportCount=1,note=" + get_print_completion_evidence(pinfo));
                                // The finish report for one copy is sent before the local counts
                                // change.
                                ServerVersionHelper.do_ext_print_finish(printqueue_info.code, printqueue_info.group_uid, 1);
                            }

                            // The success toast appears only when the log line list contains
                            // "msg-info-import".
                            if (Loger.lns_all.Contains("msg-info-import"))
                            {
                                MsgManager.PublishMsg(Enums.PubMsgType.Message, new object[] { Enums.LogMessageType.UI_OK, PepeLang.trans_fmt("普通打印了：{0} 张", 1) });
                            }

                            //更新打印份数
                            if (printqueue_info != null)
                            {
                                // pcount is lowered and saved after every submission, so a
                                // restored queue resumes with only the copies still unprinted.
                                printqueue_info.pcount = printqueue_info.pcount - 1;
                                update_print_add(printqueue_info.code, 1);
                                //队列状态的持久化
                                save_print_queue();
                            }
                            // Five-second wait between DNP submissions.
                            Thread.Sleep(5000);
                            if (state_full) loop_full = true;
                        }
                        else
                        {
                            // A full-group pass that is not the last copy covers two copies. It
                            // submits 2, or only 1 when OpenSealPrint is set, and moves i past the
                            // second copy either way. The last copy, or a single copy, is
                            // submitted as 1.
                            bool skip_step = false;
                            int actual_pcount = 1;
                            if (i < pcount - 1)
                            {
                                if (!pinfo.OpenSealPrint)
                                    actual_pcount = 2;
                                skip_step = true;
                            }
                            if (skip_step) i++;

                            Loger.info("print", "准备进入【整组】DNP打印:" + pinfo.printer_name + "，打印数量：" + actual_pcount + ",横向：" + isLandscape + ",纸张宽度：" + pinfo.paper_size_hor.len + ",纸张高度：" + pinfo.paper_size_ver.len);

                            if (printqueue_info != null && printqueue_info.disable)
                            {

                                MsgManager.PublishMsg(Enums.PubMsgType.Message, new object[] { Enums.LogMessageType.UI_Warning, "打印任务被取消了 " + printqueue_info.pcount + " 份：" + printqueue_info.code });
                                Loger.info("检测到打印任务被取消了,将不再继续打印剩余的 " + printqueue_info.pcount + " 份：" + printqueue_info.code);
                                break;
                            }
                            PrintFlowDiagnostics.LogQueue("print-service-call-before-full-group", printqueue_info, pinfo, "file=" + fname + ",submitCount=" + actual_pcount);
                            // Same request as the half-group call, except for the copy count and
                            // the added job code.
                            bool ret_2_print = PrintHelper.Print(new PrintParamInfo()
                            {
                                printer_type = pinfo.printer_type,
                                uv_type = pinfo.uv_type,
                                img_file_path = fname,
                                printer_dpi = pinfo.printer_dpi,
                                printer_name = pinfo.printer_name,
                                isLandscape = isLandscape,
                                paper_margin_left = pinfo.paper_margin_left,
                                paper_margin_top = pinfo.paper_margin_top,
                                paper_margin_right = pinfo.paper_margin_right,
                                paper_margin_bottom = pinfo.paper_margin_bottom,
                                paper_size_hor = pinfo.paper_size_hor,
                                paper_size_ver = pinfo.paper_size_ver,
                                print_fore_img = pinfo.print_fore_img,
                                print_content_inner_left = pinfo.print_content_inner_left,
                                print_content_inner_right = pinfo.print_content_inner_right,
                                print_content_inner_top = pinfo.print_content_inner_top,
                                print_content_inner_bottom = pinfo.print_content_inner_bottom,
                                content_align_hor = pinfo.content_align_hor,
                                content_align_ver = pinfo.content_align_ver,
                                content_fit_to_paper_int = pinfo.content_fit_to_paper_int,
                                print_rst_count = actual_pcount,
                                print_NFC = pinfo.print_NFC,
                                NFC_Url = pinfo.NFC_Url,
                                NFC_Device = pinfo.NFC_Device,
                                OpenSealPrint = pinfo.OpenSealPrint,       //章
                                SealIP = pinfo.SealIP,
                                SealPort = pinfo.SealPort,
                                SealLeft = pinfo.SealLeft,
                                SealTop = pinfo.SealTop,
                                ModelX = pinfo.ModelX,
                                ModelY = pinfo.ModelY,
                                ModelHeight = pinfo.ModelHeight,
                                ModelWidth = pinfo.ModelWidth,
                                SealModelImgPath = pinfo.SealModelImgPath,
                                OpenPrintMore = pinfo.OpenPrintMore,
                                sealPrintInfos = pinfo.sealPrintInfos,
                                //增加自带二维码
                                code = printqueue_info?.code
                            });
                            // When the submission is not confirmed, the job is disabled, saved and
                            // the loop stops.
                            if (!handle_print_submit_result(ret_2_print, printqueue_info, pinfo, actual_pcount, "full-group")) break;
                            PrintFlowDiagnostics.LogQueue("print-service-call-returned-full-group", printqueue_info, pinfo, "completed=true,note=" + get_print_completion_evidence(pinfo));

                            //云平台扩展的回调
                            if (printqueue_info != null)
                            {
                                PrintFlowDiagnostics.LogQueue("PrintFinish-report-before-full-group", printqueue_info, pinfo, "reportCount=" + actual_pcount + ",note=" + get_print_completion_evidence(pinfo));
                                ServerVersionHelper.do_ext_print_finish(printqueue_info.code, printqueue_info.group_uid, actual_pcount);
                            }

                            if (Loger.lns_all.Contains("msg-info-import"))
                            {
                                MsgManager.PublishMsg(Enums.PubMsgType.Message, new object[] { Enums.LogMessageType.UI_OK, PepeLang.trans_fmt("普通打印了：{0} 张", actual_pcount) });
                            }

                            //更新打印份数
                            if (printqueue_info != null)
                            {
                                // Subtracts the copies actually submitted. With OpenSealPrint set
                                // that is 1 per pass, even though the pass moved i by two.
                                printqueue_info.pcount = printqueue_info.pcount - actual_pcount;
                                update_print_add(printqueue_info.code, actual_pcount);
                                //队列状态的持久化
                                save_print_queue();
                            }

                            Thread.Sleep(5000);
                        }
                    }
                }
                else //其他打印机直接打印
                {
                    // The batch path sends all pcount copies in a single PrintHelper.Print call,
                    // with no cut or watermark commands.
                    Loger.info("print", "是否发送切割指令-否");

                    Loger.info("print", "准备进入【批量】普通打印:" + pinfo.printer_name + "，打印数量：" + pcount + ",横向：" + isLandscape + ",纸张宽度：" + pinfo.paper_size_hor.len + ",纸张高度：" + pinfo.paper_size_ver.len);

                    // A cancelled job returns before anything is submitted.
                    if (printqueue_info != null && printqueue_info.disable)
                    {
                        MsgManager.PublishMsg(Enums.PubMsgType.Message, new object[] { Enums.LogMessageType.UI_Warning, "打印任务被取消了 " + printqueue_info.pcount + " 份：" + printqueue_info.code });
                        Loger.info("检测到打印任务被取消了,将不再继续打印剩余的 " + printqueue_info.pcount + " 份：" + printqueue_info.code);
                        return;
                    }
                    PrintFlowDiagnostics.LogQueue("print-service-call-before-batch", printqueue_info, pinfo, "file=" + fname + ",submitCount=" + pcount);
                    bool ret_3_print = PrintHelper.Print(new PrintParamInfo()
                    {
                        printer_type = pinfo.printer_type,
                        uv_type = pinfo.uv_type,
                        img_file_path = fname,
                        printer_dpi = pinfo.printer_dpi,
                        printer_name = pinfo.printer_name,
                        isLandscape = isLandscape,
                        paper_margin_left = pinfo.paper_margin_left,
                        paper_margin_top = pinfo.paper_margin_top,
                        paper_margin_right = pinfo.paper_margin_right,
                        paper_margin_bottom = pinfo.paper_margin_bottom,
                        paper_size_hor = pinfo.paper_size_hor,
                        paper_size_ver = pinfo.paper_size_ver,
                        print_fore_img = pinfo.print_fore_img,
                        print_content_inner_left = pinfo.print_content_inner_left,
                        print_content_inner_right = pinfo.print_content_inner_right,
                        print_content_inner_top = pinfo.print_content_inner_top,
                        print_content_inner_bottom = pinfo.print_content_inner_bottom,
                        content_align_hor = pinfo.content_align_hor,
                        content_align_ver = pinfo.content_align_ver,
                        content_fit_to_paper_int = pinfo.content_fit_to_paper_int,
                        print_rst_count = pcount,
                        print_NFC = pinfo.print_NFC,
                        NFC_Url = pinfo.NFC_Url,
                        NFC_Device = pinfo.NFC_Device,
                        OpenSealPrint = pinfo.OpenSealPrint,       //章
                        SealIP = pinfo.SealIP,
                        SealPort = pinfo.SealPort,
                        SealLeft = pinfo.SealLeft,
                        SealTop = pinfo.SealTop,
                        ModelX = pinfo.ModelX,
                        ModelY = pinfo.ModelY,
                        ModelHeight = pinfo.ModelHeight,
                        ModelWidth = pinfo.ModelWidth,
                        SealModelImgPath = pinfo.SealModelImgPath,
                        OpenPrintMore = pinfo.OpenPrintMore,
                        sealPrintInfos = pinfo.sealPrintInfos,
                    });
                    // When the submission is not confirmed, the helper has already disabled and
                    // saved the job, so the method returns without a finish report.
                    if (!handle_print_submit_result(ret_3_print, printqueue_info, pinfo, pcount, "batch")) return;
                    PrintFlowDiagnostics.LogQueue("print-service-call-returned-batch", printqueue_info, pinfo, "completed=true,note=" + get_print_completion_evidence(pinfo));

                    //云平台扩展的回调
                    if (printqueue_info != null)
                    {
                        PrintFlowDiagnostics.LogQueue("PrintFinish-report-before-batch", printqueue_info, pinfo, "reportCount=" + pcount + ",note=" + get_print_completion_evidence(pinfo));
                        ServerVersionHelper.do_ext_print_finish(printqueue_info.code, printqueue_info.group_uid, pcount);
                    }

                    if (Loger.lns_all.Contains("msg-info-import"))
                    {
                        MsgManager.PublishMsg(Enums.PubMsgType.Message, new object[] { Enums.LogMessageType.UI_OK, PepeLang.trans_fmt("普通打印了：{0} 张", pcount) });
                    }

                    //更新打印份数
                    if (printqueue_info != null)
                    {
                        // pcount is set to 0 so the worker drops the job on its next pass.
                        printqueue_info.pcount = 0;
                        update_print_add(printqueue_info.code, pcount);
                        //队列状态的持久化
                        save_print_queue();
                    }
                }
            }
            else //贴纸机打印
            {
                // Cutting happens only when cut_type equals 1, so the default 120 does not cut.
                // White-edge handling follows isClient.
                bool isClient_ = isClient;
                bool actCut = cut_type == 1;

                string errmsg = "";
                string print_discribe = "打印";
                if (Loger.lns_all.Contains("msg-info-import"))
                {
                    if (actCut) print_discribe += PepeLang.trans("/切割");
                    if (isClient_) print_discribe += PepeLang.trans("/白边处理");
                    MsgManager.PublishMsg(Enums.PubMsgType.Message, new object[] { Enums.LogMessageType.UI_OK, PepeLang.trans("开始对贴纸") + print_discribe });
                }
                // The default sticker paper is 6 cm by 4 cm. A 3:4 template switches it to 6 cm by
                // 8 cm.
                int arr = 6;//纸张宽度，单位厘米
                int bmp = 4;//纸张高度，单位厘米；模板为3:4时为8厘米
                System.Drawing.Size size = get_curr_tmplt_size();
                if (size.Width > 0)
                {
                    // The sides are divided by 100 with integer division before the ratio is
                    // taken, then compared exactly with 4/3. 1200×1600 gives 16/12 → 6×8 cm.
                    // 1000×1500 gives 1.5 → it stays 6×4 cm. A zero-size template skips the test.
                    if ((double)Math.Max(size.Width / 100, size.Height / 100) / Math.Min(size.Width / 100, size.Height / 100) == 1.3333333333333333) //6*8
                    {
                        arr = 6;
                        bmp = 8;
                    }
                }
                Loger.info("print", "准备进入贴纸打印:" + pinfo.printer_name + "，打印数量：" + pcount + ",切割：" + actCut + ",处理白边：" + isClient_);
                // The sticker service receives the job's print_request_id as its code. That field
                // was assigned when the job was enqueued.
                bool b_ret = PlatHelper.CallPrintCutter(new PrintParamInfo()
                {
                    img_file_path = fname,
                    printer_name = pinfo.printer_name,
                    api_token = pinfo.api_token,
                    paper_size_hor = new SizeItem() { len = arr, len_unit = PUnitType.cm },
                    paper_size_ver = new SizeItem() { len = bmp, len_unit = PUnitType.cm },
                    print_rst_count = pcount,
                    is_white_do = isClient_,
                    cut_enable = actCut,
                    //增加自带二维码
                    code = printqueue_info?.print_request_id
                }, out errmsg);
                Loger.info("print", "结束打印，返回消息:" + errmsg);
                if (b_ret)
                {
                    // The sticker service can answer before the physical print is done. An
                    // accepted-only answer writes a pending record and sets pcount to 0 so the job
                    // leaves the queue. It sends no finish report and no history count update.
                    bool accepted_only = sticker_response_is_accepted_only(errmsg, out string central_request_id, out string central_message);
                    PrintFlowDiagnostics.LogQueue("print-service-submit-success-sticker", printqueue_info, pinfo, "submitted=true,acceptedOnly=" + accepted_only + ",centralRequestId=" + central_request_id + ",submitCount=" + pcount + ",note=" + (accepted_only ? "打印服务已保存照片，尚未确认物理打印完成" : "打印服务响应包含完成依据"));
                    if (accepted_only)
                    {
                        MsgManager.PublishMsg(Enums.PubMsgType.Message, new object[] { Enums.LogMessageType.UI_OK, PepeLang.trans("打印中控已接收照片，正在等待实际打印完成") });
                        save_sticker_pending_ack(printqueue_info, pinfo, pcount, central_request_id, central_message);
                        if (printqueue_info != null)
                        {
                            printqueue_info.pcount = 0;
                            save_print_queue();
                        }
                        return;
                    }
                    // The response showed completion or gave no sign of acceptance, so this is
                    // treated as printed and the finish report and count update follow.
                    MsgManager.PublishMsg(Enums.PubMsgType.Message, new object[] { Enums.LogMessageType.UI_OK, PepeLang.trans_fmt("贴纸打印了：{0} 张", pcount) });
                    //云平台扩展的回调
                    if (printqueue_info != null) ServerVersionHelper.do_ext_print_finish(printqueue_info.code, printqueue_info.group_uid, pcount);

                    //更新打印份数
                    if (printqueue_info != null)
                    {
                        printqueue_info.pcount = 0;
                        update_print_add(printqueue_info.code, pcount);
                        //队列状态的持久化
                        save_print_queue();
                    }
                }
                else
                {
                    // On failure the job keeps its pcount and is disabled, so the worker leaves it
                    // in place without retrying.
                    PrintFlowDiagnostics.LogQueue("print-service-submit-failed-sticker", printqueue_info, pinfo, "submitted=false,submitCount=" + pcount + ",note=不上报PrintFinish且保留任务");
                    MsgManager.PublishMsg(Enums.PubMsgType.Message, new object[] { Enums.LogMessageType.UI_Error, PepeLang.trans_fmt("失败：贴纸打印了：{0} 张", pcount) });
                    //如果出现其他错误情况，禁用该任务
                    if (printqueue_info != null)
                    {
                        printqueue_info.disable = true;
                        save_print_queue();
                    }
                }
            }
        }
        /// <summary>
        /// Serializes appends to the pending sticker file within this process.
        /// </summary>
        private static readonly object sticker_pending_locker = new object();
        /// <summary>
        /// Returns true only when the service accepted the photo without reporting completion.
        /// Completion evidence is completed=true, a status or state of completed, printed or done,
        /// or a message containing the completion phrase, and it always yields false. Otherwise a
        /// non-blank request_id or an acceptance phrase in msg yields true. {"request_id":"r1"} →
        /// true, and {"status":"Done"} → false. Blank or unparsable text → false, which the caller
        /// treats as completed.
        /// </summary>
        private static bool sticker_response_is_accepted_only(string json, out string centralRequestId, out string centralMessage)
        {
            centralRequestId = string.Empty;
            centralMessage = string.Empty;
            if (string.IsNullOrWhiteSpace(json)) return false;
            try
            {
                var obj = Newtonsoft.Json.Linq.JObject.Parse(json);
                centralRequestId = obj.Value<string>("request_id") ?? string.Empty;
                centralMessage = obj.Value<string>("msg") ?? string.Empty;
                string status = (obj.Value<string>("status") ?? obj.Value<string>("state") ?? string.Empty).Trim().ToLowerInvariant();
                bool completed = obj.Value<bool?>("completed") == true || status == "completed" || status == "printed" || status == "done" || centralMessage.IndexOf("打印完成", StringComparison.OrdinalIgnoreCase) >= 0;
                if (completed) return false;
                bool acceptedOnly = !string.IsNullOrWhiteSpace(centralRequestId)
                    || centralMessage.IndexOf("photo saved", StringComparison.OrdinalIgnoreCase) >= 0
                    || centralMessage.IndexOf("queued", StringComparison.OrdinalIgnoreCase) >= 0
                    || centralMessage.IndexOf("已接收", StringComparison.OrdinalIgnoreCase) >= 0
                    || centralMessage.IndexOf("保存", StringComparison.OrdinalIgnoreCase) >= 0;
                return acceptedOnly;
            }
            catch (Exception ex)
            {
                Loger.error("解析贴纸服务响应状态失败，沿用兼容完成逻辑：" + ex.Message + "，response=" + json);
                return false;
            }
        }
        /// <summary>
        /// Appends one JSON line per accepted sticker submission to
        /// cache\sticker-print-pending.jsonl. The line records both request ids, the job identity,
        /// the count and the printer, with state accepted_waiting_completion. Write failures are
        /// only logged, and the caller has already cleared the job either way.
        /// </summary>
        private static void save_sticker_pending_ack(PrintQueueItemInfo item, PrintParamInfo pinfo, int count, string centralRequestId, string centralMessage)
        {
            try
            {
                string path = AppDomain.CurrentDomain.BaseDirectory + "cache\\sticker-print-pending.jsonl";
                FileNameHelper.CheckDir(path);
                var record = new
                {
                    time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"),
                    printRequestId = item?.print_request_id ?? string.Empty,
                    centralRequestId = centralRequestId ?? string.Empty,
                    code = item?.code ?? string.Empty,
                    groupUid = item?.group_uid ?? string.Empty,
                    file = item?.fname ?? string.Empty,
                    count,
                    printer = pinfo?.printer_name ?? string.Empty,
                    acceptedMessage = centralMessage ?? string.Empty,
                    finalReadyState = "accepted_waiting_completion"
                };
                lock (sticker_pending_locker)
                {
                    File.AppendAllLines(path, new[] { Newtonsoft.Json.JsonConvert.SerializeObject(record) });
                }
                Loger.info("贴纸打印已记录为等待中控完成：printRequestId=" + (item?.print_request_id ?? string.Empty) + "，centralRequestId=" + (centralRequestId ?? string.Empty));
            }
            catch (Exception ex)
            {
                Loger.error("保存贴纸打印待完成记录失败：" + ex);
            }
        }

        /// <summary>
        /// Returns submitted unchanged after logging the stage. When it is false, the job is
        /// disabled and saved and a UI error is published, so the caller must stop and send no
        /// finish report.
        /// </summary>
        private static bool handle_print_submit_result(bool submitted, PrintQueueItemInfo printqueue_info, PrintParamInfo pinfo, int submitCount, string printStage)
        {
            PrintFlowDiagnostics.LogQueue(submitted ? "print-service-completed-" + printStage : "print-service-completion-unconfirmed-" + printStage, printqueue_info, pinfo, "completed=" + submitted + ",submitCount=" + submitCount + ",note=" + (submitted ? get_print_completion_evidence(pinfo) : "未取得可确认的完成结果"));
            if (submitted) return true;
            Loger.error("print: 打印任务未确认完成，停止上报PrintFinish并暂停当前任务：" + (printqueue_info?.code ?? string.Empty) + ",数量：" + submitCount);
            if (printqueue_info != null) { printqueue_info.disable = true; save_print_queue(); }
            MsgManager.PublishMsg(Enums.PubMsgType.Message, new object[] { Enums.LogMessageType.UI_Error, PepeLang.trans("打印未确认完成，任务已暂停保留，请检查打印机和队列后再决定是否重试") });
            return false;
        }

        /// <summary>
        /// Describes the kind of confirmation behind a successful submission, for the logs only.
        /// printer_type 3 has its own text. A 6 wide by 8, 14 or 20 long paper uses the long-image
        /// text. Everything else gets the Windows print queue text.
        /// </summary>
        private static string get_print_completion_evidence(PrintParamInfo pinfo)
        {
            if (pinfo == null) return "完成依据未知";
            if (pinfo.printer_type == 3) return "已收到UV设备status=2完成回执"; //UV
            if (pinfo.paper_size_hor.len == 6 && (pinfo.paper_size_ver.len == 8 || pinfo.paper_size_ver.len == 14 || pinfo.paper_size_ver.len == 20)) return "长图打印SDK已返回成功；该SDK未提供独立物理出纸回执";
            return "Windows打印队列已结束；不等同于所有型号都具备纸张落盘传感器回执";
        }
        //更新已完成的打印份数（云平台扩展）添加详细日志
        internal static bool update_print_add(string code, int printAddCount)
        {
            lock (update_print_add_locker)
            {
                try
                {
                    string storePath = AppDomain.CurrentDomain.BaseDirectory + "cache-pho\\prt.hist.fast";
                    FileNameHelper.CheckDir(storePath);
                    if (!File.Exists(storePath)) File.WriteAllText(storePath, "");
                    if (File.Exists(storePath))
                    {
                        string[] lst_file = File.ReadAllLines(storePath);
                        bool found = false;
                        int count_new = 0;
                        for (int i = 0; i < lst_file.Length; i++)
                        {
                            string line_text = lst_file[i];
                            // Lines with fewer than three fields are skipped. Any fields after the
                            // third are kept because the array is joined back with ':'.
                            string[] arr = line_text.Split(new char[] { ':' });
                            if (arr.Length < 3) continue;
                            string cname = arr[0];
                            if (cname == code)
                            {
                                // The new total is the stored count plus the increment. ValInt
                                // parses the stored field.
                                count_new = arr[2].ValInt();
                                count_new += printAddCount;
                                arr[2] = count_new + "";
                                string newstr = string.Join(":", arr);
                                lst_file[i] = newstr;
                                found = true;

                                File.WriteAllLines(storePath, lst_file); // 写回修改

                                Loger.info("成功更新打印总数量为：" + code + "=>" + count_new);
                                break;
                            }
                        }
                        if (!found)
                        {
                            count_new = printAddCount;
                            File.AppendAllLines(storePath, new string[] { code + ":" + pho_type.KP.GetHashCode() + ":" + count_new });
                            Loger.info("成功更新打印总数量为：" + code + "=>" + count_new);
                            return false;
                        }
                        //通知历史相册及时更新数据（业务扩展：检测重印情况）
                        System.MsgManager.PublishMsgToSubscriber_NoWait("hist-print-count-change", new object[] { code, count_new }); //ui-logic
                        PhoHistClient.Hist_Msg_Server.TellClient_ReloadHistData();
                        if (UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey("hist-lst"))
                        {
                            // Takes the first element registered under hist-lst and uses it only
                            // if it is a GridView.
                            var grid_view = UI_INST_Uwp.uielement_uiitem_uicode_fe["hist-lst"].First() as GridView;
                            if (grid_view != null)
                            {
                                // Updates the matching history item's PrintedCount on the UI
                                // thread, stopping at the first item whose GroupNo equals the
                                // code.
                                StaticTool.begin_do_ui(grid_view, () =>
                                {
                                    var item = grid_view.ItemsSource as IList<HstInfo>;
                                    if (item != null)
                                    {
                                        foreach (var kp in item)
                                        {
                                            if (code == kp.GroupNo)
                                            {
                                                kp.PrintedCount = count_new;
                                                break;
                                            }
                                        }
                                    }
                                });
                            }
                        }
                        return true;
                    }
                    else
                    {
                        Loger.error("未找到对应的打印任务，无法更新打印数量，导致历史相册中无法查看正确的打印数量!");
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                    return false;
                }
            }
        }


        /// <summary>
        /// 获取当前所选风格的模板尺寸
        /// </summary>
        /// <returns></returns>
        public static System.Drawing.Size get_curr_tmplt_size()
        {
            // Uses the current AI style id to find its print style entry and templates under the
            // empty-string key. It returns the first visible template's width and height, or a 0×0
            // size when the style entry is missing or no template is visible.
            string aiStyle = FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}");
            var curr_print_style_item = GlobalInfo.curr_print_style_lst[""].FirstOrDefault(a => a.aistyle_id == aiStyle);
            var curr_template_lst = GlobalInfo.curr_print_tmplt_lst[""].Where(a => a.aistyle_id == aiStyle).ToList();
            if (curr_print_style_item != null && curr_template_lst != null && curr_template_lst.Any(a => a.visible))
            {
                int wd = (curr_template_lst.First(a => a.visible).width).ValInt();
                int ht = (curr_template_lst.First(a => a.visible).height).ValInt();
                return new System.Drawing.Size(wd, ht);
            }
            return default;
        }

        /// <summary>
        /// Rejects null arguments or a pcount of zero or less, and fills in a request id. It skips
        /// exact duplicates, pending duplicates and repeated history reprints. It then resolves a
        /// configuration for every copy and enqueues one deep-copied child job per distinct
        /// configuration id, starting each printer's worker. It returns true once children are
        /// queued. Queue persistence runs in the background.
        /// </summary>
        internal static bool print_item_into_queue(PrintQueueItemInfo print_queue_info, PrintParamInfo pinfo, bool useProvidedPrinter = false)
        {
            PrintFlowDiagnostics.LogQueue("print-queue-enter", print_queue_info, pinfo);
            try
            {
                if (print_queue_info == null || pinfo == null || print_queue_info.pcount <= 0)
                {
                    PrintFlowDiagnostics.LogQueue("print-queue-invalid", print_queue_info, pinfo);
                    Loger.error("打印队列参数无效，已拒绝入队");
                    return false;
                }

                // 每个入队任务都保留独立请求标识
                if (string.IsNullOrWhiteSpace(print_queue_info.print_request_id))
                {
                    // The id is 'print-' + code + '-' + a 32-digit hex GUID, so 'A1' gives
                    // 'print-A1-' followed by the hex digits.
                    print_queue_info.print_request_id = "print-" + (print_queue_info.code ?? string.Empty) + "-" + Guid.NewGuid().ToString("N");
                }

                List<PrintParamInfo> lst_print_param_info = new List<PrintParamInfo>();

                lock (printer_queue_locker)
                {
                    string target_printer = pinfo.printer_name ?? string.Empty;
                    // The guid check only looks at the list of the printer named by the passed
                    // pinfo. The request-id check below covers every printer.
                    if (printer_queue_dict != null && printer_queue_dict.ContainsKey(target_printer)
                        && printer_queue_dict[target_printer].Any(a => a.guid == print_queue_info.guid))
                    {
                        PrintFlowDiagnostics.LogQueue("print-queue-duplicate-skipped", print_queue_info, pinfo);
                        Loger.info("打印队列收到重复打印任务，跳过，不处理：" + print_queue_info.guid + ":" + print_queue_info.fname);
                        return false;
                    }
                    // Pending means not disabled with copies left, across all printers. Finished
                    // or disabled jobs never block a new request.
                    var pending_jobs = printer_queue_dict == null
                        ? Enumerable.Empty<PrintQueueItemInfo>()
                        : printer_queue_dict.Values.Where(a => a != null).SelectMany(a => a).Where(a => a != null && a.pcount > 0 && !a.disable);
                    if (!string.IsNullOrWhiteSpace(print_queue_info.print_request_id)
                        && pending_jobs.Any(a => string.Equals(a.print_request_id, print_queue_info.print_request_id, StringComparison.OrdinalIgnoreCase)))
                    {
                        PrintFlowDiagnostics.LogQueue("print-queue-request-id-duplicate-skipped", print_queue_info, pinfo);
                        Loger.info("打印队列收到相同printRequestId，跳过重复入队：" + print_queue_info.print_request_id);
                        return false;
                    }

                    // A history reprint is skipped when another pending history reprint has the
                    // same group uid and code. When the new job has no group uid, a matching code
                    // alone is enough. Both comparisons ignore case.
                    if (print_queue_info.is_history_reprint && pending_jobs.Any(a => a.is_history_reprint
                        && (!string.IsNullOrWhiteSpace(print_queue_info.group_uid) && string.Equals(a.group_uid, print_queue_info.group_uid, StringComparison.OrdinalIgnoreCase) && string.Equals(a.code, print_queue_info.code, StringComparison.OrdinalIgnoreCase)
                        || string.IsNullOrWhiteSpace(print_queue_info.group_uid) && string.Equals(a.code, print_queue_info.code, StringComparison.OrdinalIgnoreCase))
                    ))
                    {
                        PrintFlowDiagnostics.LogQueue("print-queue-history-pending-skipped", print_queue_info, pinfo);
                        Loger.info("历史照片已有打印任务正在排队，跳过连续重复入队：code=" + print_queue_info.code + "，groupUid=" + print_queue_info.group_uid);
                        return false;
                    }
                    // Each copy is resolved separately. With rotation, each get_print_param_info
                    // call moves the group index on, so 3 copies over printers P1 and P2 starting
                    // fresh go P1, P2, P1. One failed resolution rejects the whole request before
                    // anything is queued, although rotation indices already moved stay moved.
                    for (int i = 0; i < print_queue_info.pcount; i++)
                    {
                        PrintParamInfo pinfo_sett = useProvidedPrinter ? pinfo : get_print_param_info(print_queue_info.aiStyle, true);
                        if (pinfo_sett == null)
                        {
                            PrintFlowDiagnostics.LogQueue("print-queue-printer-resolve-failed", print_queue_info, pinfo);
                            Loger.error("未能解析打印方案，已拒绝入队：" + print_queue_info.aiStyle);
                            return false;
                        }
                        lst_print_param_info.Add(pinfo_sett);
                    }

                    //根据打印机的信息再分组，实现将组内的图片进行平均分配
                    //分组后的子任务，我们必须深拷贝，否则会和源对象相互影响
                    foreach (var printerparaminfo_group in lst_print_param_info.GroupBy(a => a.id))
                    {
                        // Each child is a deep copy with its own guid, the number of copies for
                        // its configuration, and its own copy of that configuration. Later changes
                        // by do_print therefore touch neither the caller's object nor sibling
                        // children. pcount_init keeps the child's starting count.
                        PrintQueueItemInfo child_info = StaticTool.DeepCopy(print_queue_info);
                        child_info.guid = Guid.NewGuid().ToString();
                        child_info.pcount = printerparaminfo_group.Count();
                        child_info.pinfo = StaticTool.DeepCopy(printerparaminfo_group.First());
                        child_info.pcount_init = child_info.pcount;

                        string child_printer = child_info.pinfo.printer_name ?? string.Empty;
                        // Children are queued by their own resolved printer name, which can differ
                        // from the printer in the passed pinfo. Starting the worker does nothing
                        // if one is already registered.
                        if (!printer_queue_dict.ContainsKey(child_printer)) printer_queue_dict[child_printer] = new List<PrintQueueItemInfo>();
                        printer_queue_dict[child_printer].Add(child_info);
                        PrintFlowDiagnostics.LogQueue("print-queue-item-added", child_info, child_info.pinfo, "queueCount=" + printer_queue_dict[child_printer].Count + ",sourceGuid=" + print_queue_info.guid);
                        Loger.info("print", "打印任务加入了打印机队列：" + child_printer + ":" + child_info.fname + ":" + child_info.pcount + "份");
                        //启动打印机队列（如果已启动则啥也不做）
                        start_print_queue_processor(child_printer);
                    }
                }

                // 持久化只是恢复/审计辅助，不能阻塞已经入队并将启动打印线程的主流程。
                System.Threading.Tasks.Task.Run(() =>
                {
                    // Any exception from saving is logged inside the task, so it cannot change the
                    // true result already decided.
                    try { save_print_queue(); }
                    catch (Exception ex) { Loger.error(ex); }
                });
                return true;
            }
            catch (Exception ex)
            {
                PrintFlowDiagnostics.LogQueue("print-queue-exception", print_queue_info, pinfo, "exception=" + ex);
                Loger.error(ex);
                return false;
            }
        }

        /// <summary>
        /// Appends the full record as code:json to cache-pho\prt.hist and a code:type:0 line to
        /// cache-pho\prt.hist.fast. update_print_add later finds that zero-count line by code and
        /// raises it. Exceptions are only logged.
        /// </summary>
        public static void SavePrintInfoToHist(PrintQueueItemInfoHist print_info, pho_type ptype)
        {
            try
            {
                string path_hist = AppDomain.CurrentDomain.BaseDirectory + "cache-pho\\prt.hist";
                if (!File.Exists(path_hist)) File.WriteAllText(path_hist, "");
                File.AppendAllLines(path_hist, new string[] { print_info.code + ":" + JsonConvert.SerializeObject(print_info) });

                path_hist = AppDomain.CurrentDomain.BaseDirectory + "cache-pho\\prt.hist.fast";
                if (!File.Exists(path_hist)) File.WriteAllText(path_hist, "");
                File.AppendAllLines(path_hist, new string[] { print_info.code + ":" + ptype.GetHashCode() + ":" + 0 });
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Printer name → jobs in print order. Enqueuing and the worker's purge and selection run
        /// under printer_queue_locker.
        /// </summary>
        internal static Dictionary<string, List<PrintQueueItemInfo>> printer_queue_dict = new Dictionary<string, List<PrintQueueItemInfo>>();
        /// <summary>
        /// Printer name → time of the last finished job or of the first idle pass. The worker uses
        /// it to close after 5 idle seconds.
        /// </summary>
        internal static Dictionary<string, DateTime> printer_queue_dict_lasttime = new Dictionary<string, DateTime>();
        /// <summary>
        /// Group head id → index of the last printer chosen in that group's rotation.
        /// </summary>
        private static Dictionary<string, int> printer_queue_idx_dict = new Dictionary<string, int>();

        private static object update_print_add_locker = new object();
        /// <summary>
        /// Returns the Base64 of the text's UTF-8 bytes, so "ab" becomes "YWI=". A null input
        /// throws from GetBytes.
        /// </summary>
        public static string _StringToBase64(string input)
        {
            // 将字符串转换为字节数组，使用UTF-8编码
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(input);
            // 将字节数组转换为Base64字符串
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// Guards printer_queue_dict and printer_queue_dict_lasttime in the enqueue and worker
        /// paths. When held together with printerpool_thread_dict_locker, it is taken first.
        /// </summary>
        private static object printer_queue_locker = new object();
        private static Dictionary<string, bool> printer_queue_busy_dict = new Dictionary<string, bool>();
        /// <summary>
        /// Printer name → its running worker thread. The worker removes its own entry before
        /// exiting, which lets the next enqueue start a new one.
        /// </summary>
        private static Dictionary<string, Thread> printerpool_thread_dict = new Dictionary<string, Thread>();
        private static object printerpool_thread_dict_locker = new object();
        private static object save_print_queue_locker = new object();
        /// <summary>
        /// File name → "done" for files whose missing-configuration error has already been shown.
        /// It is never cleared, so each file shows the error once per process.
        /// </summary>
        private static Dictionary<string, string> printer_queue_tip_error_file_hist = new Dictionary<string, string>();

    }
}
