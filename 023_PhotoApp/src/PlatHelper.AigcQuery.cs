/*
 * Helpers on the partial PlatHelper class for AI compositing tasks, printing and server settings.
 * A background thread sleeps, gathers instances that still have queued AI elements, queries them
 * in one batch and then saves the merge-name task dictionary to a cache file through
 * save_aigc_task. ShouldQueryTaskInst limits how often an instance is queried, and
 * PublishStyleTaskFailed reports a failure once per group uid. Other helpers blank image-attribute
 * fields in a JSON string, merge server upload-domain settings into a key:value text file, post a
 * print and cut request to a sticker service, and keep lock-guarded fast-path state for each task
 * uid.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PhotoApp.Enums;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.IO;
using System.IO.Compression;
using System.IO.Ports;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Text.RegularExpressions;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using System.Web;

using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows;
using System;

namespace PhotoApp
{
    public static partial class PlatHelper
    {
        /// <summary>
        /// Blanks some "bN" image fields in a JSON string according to the "typeN" flags, using
        /// regex text matching rather than parsing. For example, if type1 and type3 are true and
        /// type2 and type5 are false, only type1 is counted. Then b1 is blanked because the count
        /// is 1, b3 is blanked because type2 is false, b5 is blanked because type3 always
        /// qualifies, and b4 is blanked because type5 is false.
        /// </summary>
        private static string FilterUnAuthGif(string json)
        {
            /*
             
            未授权 "imgatts":"{"type1":true,"type2":false,"type3":true,"type5":false,"b1":"d6d0c050d7681b21","b3":"aa8c8ec9b2a2bd26"}",
            授权 "imgatts":"{"type1":true,"type3":true,"type4":false,"type5":false,"type6":true,"type7":false,"b1":"d6d0c050d7681b21","b3":"aa8c8ec9b2a2bd26","b6":"8dbca38b58791cbc","b5":"705598143a0b15ae"}",
             
             */
            try
            {
                // Null or empty input comes back unchanged.
                if (string.IsNullOrEmpty(json))
                    return json;

                // 有效的类型和图片字段对应关系
                var typeToBField = new Dictionary<int, int>
                {
                    {1, 1},
                    {2, 3},
                    {3, 5},
                    {4, 2},
                    {5, 4},
                    {6, 6},
                    {8, 7}
                };

                // 统计为true的类型数量
                int validTypeCount = 0;
                // Counts the mapped types whose flag is literally true. The closing quote in the
                // pattern keeps "type1" from matching "type10". Matching ignores case.
                foreach (var kvp in typeToBField)
                {
                    string typePattern = $"\"type{kvp.Key}\"\\s*:\\s*true";
                    if (Regex.IsMatch(json, typePattern, RegexOptions.IgnoreCase))
                    {
                        // type3 never adds to the count, so a JSON with only type1 and type3 true
                        // still counts as one.
                        if (kvp.Key == 3) continue;
                        validTypeCount++;
                    }
                }

                // 处理为false的类型、type3，以及为true的类型不超过一个的情况
                foreach (var kvp in typeToBField)
                {
                    // 检查type是否为false，或者是type3，或者是type为true但validTypeCount不超过1的情况
                    bool isTypeFalse = Regex.IsMatch(json, $"\"type{kvp.Key}\"\\s*:\\s*false", RegexOptions.IgnoreCase);
                    // A true flag leads to blanking only when at most one counted type is true.
                    // Key 3 always qualifies, whatever its flag. A type that is missing from the
                    // text matches neither pattern and keeps its field.
                    bool isType2TrueWithOthers = kvp.Key == 3 ||
                                                (Regex.IsMatch(json, $"\"type{kvp.Key}\"\\s*:\\s*true", RegexOptions.IgnoreCase) && validTypeCount <= 1);

                    if (isTypeFalse || isType2TrueWithOthers)
                    {
                        // Matches a null or a quoted value of the mapped field. Only the first
                        // occurrence is rewritten to an empty string, and a field that is absent
                        // is left alone.
                        string bPattern = $"\"b{kvp.Value}\"\\s*:\\s*(null|\"[^\"]*\")";
                        // 先创建Regex对象，再调用Replace方法
                        json = new Regex(bPattern, RegexOptions.IgnoreCase).Replace(json, $"\"b{kvp.Value}\": \"\"", 1);
                    }
                }

                return json;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                // json is reassigned inside the loop, so on an exception the caller gets the
                // string as modified up to that point.
                return json;
            }
        }

        /// <summary>
        /// Merges the server's upload-domain JSON into the key:value lines of the domain.upload.txt
        /// config. Lines not named by the server are kept. If zonestr is blank nothing is touched;
        /// if parsing or writing throws, the error is logged and the file is left as it was.
        /// </summary>
        private static void CheckServerQiniuZone(string zonestr)
        {
            if (string.IsNullOrWhiteSpace(zonestr))
            {
                return;
            }
            /*
             * 
             * "enbale-target-domain":1
             * "qiniu-u17":"upload.qiniup.com"
             * 
             */
            try
            {
                //每次都检测，进行增量更新
                string kfgpath = AppDomain.CurrentDomain.BaseDirectory + @"api\Qiniu\domain.upload.txt";
                // Starts empty when the file does not exist, so the file is created from the
                // server values alone.
                List<string> lns_exists = new List<string>();
                if (File.Exists(kfgpath))
                {
                    lns_exists = File.ReadAllLines(kfgpath, Encoding.Default).ToList();
                }
                //{"enb": 1, "u17": ["upload.qiniup.com"]}
                JObject jzone = JObject.Parse(zonestr);
                // Each top-level property becomes one "name:value" line. A non-array value is
                // written as the token's ToString text, so a number 1 becomes "1".
                foreach (JProperty prop in jzone.Properties())
                {
                    var key = prop.Name;
                    var val = prop.Value.ToString();
                    if (prop.Value.Type == JTokenType.Array)
                    {
                        //如果是数组，选择多个上传域名添加为半角逗号分割文本
                        var arr = prop.Value.ToObject<string[]>();
                        // An array such as {"u17":["a.com","b.com"]} is stored as the single line
                        // "u17:a.com,b.com".
                        Set_CommonCfg(ref lns_exists, key, string.Join(",", arr));
                    }
                    else
                    {
                        //如果是文本
                        Set_CommonCfg(ref lns_exists, key, val);
                    }
                }
                // Written after the server keys, so this flag ends as 1 even if the server sent
                // that key with another value.
                Set_CommonCfg(ref lns_exists, "enbale-target-domain", 1);
                File.WriteAllLines(kfgpath, lns_exists?.ToArray(), Encoding.Default);
                Loger.info("成功设置了从服务端同步的域名加速设置:" + zonestr);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Upserts a "key:value" line. The first line starting with key followed by a colon is
        /// replaced; otherwise a new line is appended. The colon keeps key "u1" from matching a
        /// "u17:" line. A null value yields "key:".
        /// </summary>
        private static void Set_CommonCfg(ref List<string> lns, string key, object? value)
        {
            for (var a = 0; a < lns.Count; a++)
            {
                if (lns[a].StartsWith(key + ":"))
                {
                    lns[a] = key + ":" + value?.ToString();
                    return;
                }
            }
            //如果到这儿了，说明没找到key-value 对象，需要新加
            lns.Add(key + ":" + value?.ToString());
        }
        /// <summary>
        /// 使用原生的http post 操作向贴纸服务发送打印和切割请求
        /// </summary>
        /// <param name="pinfo"></param>
        /// <param name="errorMsg"></param>
        /// <returns></returns>
        internal static bool CallPrintCutter(PrintParamInfo pinfo,out string errorMsg)
        {
            // Stays empty when validation fails or an exception is caught; those reasons only go
            // to the log.
            errorMsg = "";
            try
            {
                string filePath = pinfo.img_file_path;
                if (string.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath))
                {
                    errorMsg = "待打印或切割的贴纸图像无效，无法继续处理：" + filePath;
                    Loger.error(errorMsg);
                    return false;
                }
                if (pinfo.print_rst_count < 1)
                {
                    errorMsg = "待打印或切割的贴纸图像数量无效，无法继续处理：" + pinfo.print_rst_count.ToString();
                    Loger.error(errorMsg);
                    return false;
                }
                // printer_name holds the sticker service URL that the request is posted to, not a
                // local printer name.
                if (string.IsNullOrWhiteSpace(pinfo.printer_name))
                {
                    errorMsg = "贴纸服务配置无效，无法继续处理：" + pinfo.printer_name;
                    Loger.error(errorMsg);
                    return false;
                }
                var imgContent = File.ReadAllBytes(filePath);
                var imgstr =  Convert.ToBase64String(imgContent);
                // This first serialization is only for the log, with the image replaced by
                // placeholder text so the base64 payload stays out of the log.
                var jsonstr = JsonConvert.SerializeObject(new
                {
                    paperSize = pinfo.paper_size_hor.len.ToString() + "x" + pinfo.paper_size_ver.len.ToString(),
                    quantity = pinfo.print_rst_count,
                    isCut = pinfo.cut_enable.ToString().ToLower(),
                    isBlack = pinfo.is_white_do.ToString().ToLower(),
                    sign = string.IsNullOrEmpty(pinfo.api_token) ? pinfo.api_token : "***",
                    image = "省略"
                });
                Loger.info("print", "准备向贴纸服务" + pinfo.printer_name + "发送：" + jsonstr);
                Loger.info("print", "贴纸服务请求诊断：printRequestId=" + (pinfo.code ?? string.Empty) + "，imageBytes=" + imgContent.Length.ToString() + "，retry=0");

                // The real payload carries the whole file as base64, so the request body is about
                // four thirds of the image size.
                jsonstr = JsonConvert.SerializeObject(new
                {
                    paperSize = pinfo.paper_size_hor.len.ToString() + "x" + pinfo.paper_size_ver.len.ToString(),
                    quantity = pinfo.print_rst_count,
                    isCut = pinfo.cut_enable.ToString().ToLower(),
                    isBlack = pinfo.is_white_do.ToString().ToLower(),
                    sign = pinfo.api_token,
                    image = imgstr
                });
                // 发送HTTP请求
                var data = "";
                var printWatch = Stopwatch.StartNew();
                // Blocks the calling thread on the async call. ConfigureAwait(false) keeps the
                // continuation off any captured synchronization context while the thread waits.
                using (var content = new StringContent(jsonstr, Encoding.UTF8, "application/json"))
                using (var response = httpClient
                    .PostAsync(pinfo.printer_name, content)
                    .ConfigureAwait(false)
                    .GetAwaiter()
                    .GetResult())
                {
                    // A non-2xx status throws here and ends in the outer catch, which returns
                    // false and leaves errorMsg empty.
                    response.EnsureSuccessStatusCode();

                    data = response.Content
                        .ReadAsStringAsync()
                        .ConfigureAwait(false)
                        .GetAwaiter()
                        .GetResult();
                    printWatch.Stop();
                    Loger.info("print", "从贴纸服务" + pinfo.printer_name + "接收：" + data);
                    Loger.info("print", "贴纸服务请求完成：printRequestId=" + (pinfo.code ?? string.Empty) + "，imageBytes=" + imgContent.Length.ToString() + "，httpStatus=" + ((int)response.StatusCode).ToString() + "，elapsedMs=" + printWatch.ElapsedMilliseconds.ToString() + "，retry=0");
                }
                // The raw response body is returned through errorMsg whether the call succeeded or
                // failed.
                errorMsg = data;
                bool success = false;
                try
                {
                    JObject ret = JObject.Parse(data);
                    // A JSON reply counts as success only when "success" is boolean true; a
                    // missing field counts as failure.
                    success = ret.Value<bool?>("success") == true;
                }
                catch
                {
                    // A reply that is not JSON counts as success if the word "success" appears
                    // anywhere in it, in any case.
                    success = data.IndexOf("success", StringComparison.OrdinalIgnoreCase) >= 0;
                }
                if (!success)
                {
                    Loger.error("call printcutter error:" + data);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(pinfo.printer_name + "向贴纸服务请求发生了异常：" + ex);
                return false;
            }
        }

        /// <summary>
        /// 启动合成任务的循环检查task任务列表
        /// </summary>
        internal static void start_query_aigc_loop()
        {
            // Starts at most one polling thread per process once the field is set; later calls
            // return at once.
            if (thread_query_aigc_result != null) return;
            thread_query_aigc_result = new Thread(() =>
            {
                try
                {
                    var check_sleep = 2000;
                    // The poll interval in milliseconds can be overridden by a number stored in
                    // cache-cfg\aigc-q. A value of zero, a negative value or one that parses to
                    // zero falls back to 2000.
                    var cache_file = AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\aigc-q";
                    FileNameHelper.CheckDir(cache_file);
                    if (File.Exists(cache_file))
                    {
                        check_sleep = StaticTool.ValInt(File.ReadAllText(cache_file));
                        if (check_sleep <= 0) check_sleep = 2000;
                    }
                    //处于服务端轮询
                    while (true)
                    {
                        // Sleeps before each round, so the first query happens one interval after
                        // start.
                        Thread.Sleep(check_sleep);
                        try
                        {
                            var queryInsts = new List<GlobalInfoInst>();
                            var mergInsts = GlobalInfo.mergename_global_dict.Select(a => a.Value).ToList();
                            // Only instances with a group uid and a non-empty element queue are
                            // queried.
                            queryInsts.AddRange(mergInsts.Where(HasPendingAiResults));
                            // The current instance is added only when it has pending results and
                            // no instance with the same group uid was already collected, so a
                            // group is not queried twice in one round.
                            if (HasPendingAiResults(GlobalInfo.Instance) &&
                                !queryInsts.Any(a => a.curr_group_uid == GlobalInfo.Instance.curr_group_uid))
                            {
                                // 合成完成后即释放mergename，大图走layout-upload和MultiInput，
                                // 后台轮询必须继续覆盖当前最新实例，避免second-ai资源入队后没人再查询。
                                queryInsts.Add(GlobalInfo.Instance);
                            }
                            if (queryInsts.Any())
                            {
                                // The batch query runs before the save, so the saved dictionary
                                // reflects this round's results.
                                QueryTaskBatch(queryInsts);
                                save_aigc_task();
                            }
                        }
                        catch (Exception ex)
                        {
                            // An error in one round is logged and polling carries on with the next
                            // round.
                            Loger.error(ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Reached only by failures outside the loop, such as reading the interval
                    // file; the thread then ends and is not restarted, because the field stays
                    // non-null.
                    Loger.error(ex);
                }
            });
            // A background thread does not keep the process alive at shutdown.
            thread_query_aigc_result.IsBackground = true;
            thread_query_aigc_result.Start();
            Loger.info("成功启动了ai合成任务的轮询查询任务");
        }

        private static void check_response_error(HttpResponseMessage response)
        {
            // Only reports the status code to the UI; the body is not read and nothing is thrown.
            if (!response.IsSuccessStatusCode)
            {
                MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans("平台消息：") + response.StatusCode.ToString());
            }
        }

        private static void check_response_error_json(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return;
            // Invalid JSON makes DeserializeObject throw, and the exception reaches the caller. A
            // reply without a "success" field is treated as a failure.
            dynamic result = JsonConvert.DeserializeObject(json);
            if (result["success"] != null && (bool)result["success"]) return;
            // Indented output puts each property on its own line, so the line scan below finds
            // "msg" values at any nesting depth.
            json = JsonConvert.SerializeObject(result, Formatting.Indented);
            // Keeps lines beginning with "msg": and strips the key, the trailing comma and the
            // quotes. For example, {"success":false,"data":{"msg":"bad"}} yields "bad", and
            // several messages are joined with semicolons.
            List<string> msgs = Regex.Split(json, "[\r\n]").Select(a=>a.Trim())
                .Where(a => a.StartsWith("\"msg\":"))
                .Select(a => a.Trim().Replace("\"msg\":", string.Empty)
                    .Trim().TrimEnd(',').Trim().Trim('"')).Where(a=>!string.IsNullOrWhiteSpace(a)).ToList();
            if (msgs.Any())
            {
                MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans("平台消息：") + string.Join(";", msgs));
            }
        }

        /// <summary>
        /// 把合成任务列表先列出来，序列化保存起来
        /// ***----------------------------------------------------------------------------------
        /// </summary>
        internal static bool save_aigc_task()
        {
            //需要转换全局变量GlobalInfo.mergename_global_dict为json格式，如果字符串数量很大（超过一万行）
            //那么，持久化到压缩文件中，下次加载时，再解压。
            //在本地测试机器上，99408 行 （GlobalInfo.mergename_global_dict数量为”2”） 的字符串，可以正常1秒内写入和读取。
            for (int j = 0; j < 5; j++)
            {
                // Up to five attempts, with a 500 ms pause before each retry. Returns true on the
                // first write that succeeds and false after all five fail.
                try
                {
                    if (j > 0) Thread.Sleep(500); // 先睡一下，有可能webview2正在写文件
                    // The lock serializes saves between the polling thread and any other caller of
                    // this method.
                    lock (save_aigc_task_locker)
                    {
                        // 确保全局合成任务字典不为空

                        //在生成任务时，第一个屏幕也完成了
                        //在保存时，将当前页面中复制到任务字典中
                        //现在任务字典存储了两个条目
                        //所以将当前页面中的最新数据更新任务字典

                        var globalInstDict = GlobalInfo.mergename_global_dict;
                        // With no dictionary, an empty one is serialized, so the cache file holds
                        // "{}".
                        if (globalInstDict == null)
                        {
                            globalInstDict = new Dictionary<string, GlobalInfoInst>();
                        }

                        // 配置JSON序列化选项，设置引用循环处理为忽略
                        var settings = new JsonSerializerSettings
                        {
                            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                        };

                        // 序列化任务字典为JSON字符串
                        string? json = JsonConvert.SerializeObject(globalInstDict, settings);

                        // 确保缓存目录存在
                        FileNameHelper.CheckDir(contextCacheFile);

                        // Overwrites the whole cache file with the full dictionary on each save.
                        File.WriteAllText(contextCacheFile, json);

                        
                    }
                    // 写入成功，跳出循环
                    return true;
                }
                catch (Exception ex)
                {
                    // Failures are logged at info level and the loop moves to the next attempt.
                    Loger.info("存储aigc任务状态数据时发生了异常：" + ex);
                    //可能上次写入了一半，所以之前读取时发生了异常
                    //于是就会删除这个文件
                    //加载不到之前的任务
                }
            }
            return false;
        }

        /// <summary>
        /// Decides whether the polling thread collects an instance. Unlike ShouldQueryTaskInst, it
        /// does not need a task uid and does not look at query counts.
        /// </summary>
        private static bool HasPendingAiResults(GlobalInfoInst? inst)
        {
            return inst != null
                   && !string.IsNullOrWhiteSpace(inst.curr_group_uid)
                   && inst.gc_task_ele_queue_dict != null
                   && inst.gc_task_ele_queue_dict.Count > 0;
        }

        /// <summary>
        /// Gates a query by attempt count, with ai_query_times_max called M here. With M = 10,
        /// counts 0 to 10 query; count 11 logs once, moves to 12 and skips; from 12 on, a query
        /// runs only as a late retry.
        /// </summary>
        private static bool ShouldQueryTaskInst(GlobalInfoInst inst)
        {
            if (inst == null) return false;
            if (string.IsNullOrWhiteSpace(inst.curr_group_uid)) return false;
            if (string.IsNullOrWhiteSpace(inst.curr_aigc_taskuid)) return false;
            if (inst.gc_task_ele_queue_dict == null) return false;
            if (inst.gc_task_ele_queue_dict.Count == 0) return false;

            // Late retries need the state to compare below LayoutMergeDone by GetHashCode and more
            // than 10 seconds since aigc_query_time_manul_last.
            if (inst.aigc_query_times_done > ai_query_times_max + 1)
            {
                if (inst.ContextProcessState.GetHashCode() < ContextProcessState.LayoutMergeDone.GetHashCode()
                    && (DateTime.Now - inst.aigc_query_time_manul_last).TotalSeconds > 10
                   )
                {
                    return true;
                }

                return false;
            }
            else if (inst.aigc_query_times_done > ai_query_times_max)
            {
                //继续向服务端查询两次，如果已经有了结果，那么也可以查询到
                Loger.info_detail_group_api("API-" + inst.pho_group_set_filename.curr_pho_group_no + "-" + inst.curr_group_uid,
                    inst.curr_aigc_taskuid + " 已经超过了最高查询次数" + ai_query_times_max + "跳过");
                // The increment pushes the count past M + 1, so this log line is written once per
                // instance.
                inst.aigc_query_times_done++;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Publishes a style-task failure at most once per group uid. The marker in
        /// GlobalInfo.key_val_dict is set before any notification, so later failures for the same
        /// group return at the first check.
        /// </summary>
        private static void PublishStyleTaskFailed(GlobalInfoInst inst, string url, string json, string failMsg, string? platformErrorType = null, string? platformErrorMessage = null)
        {
            string resultApiKey = "styletask-failed-ui-publish-" + inst.curr_group_uid;
            if (GlobalInfo.key_val_dict.ContainsKey(resultApiKey))
            {
                return;
            }

            GlobalInfo.key_val_dict[resultApiKey] = "done";
            // Records the failure with the merge name, URL, response JSON and message before the
            // UI is told.
            ModelsServer.Step_Watch.Failed_WaitAI_1_Result(FileNameHelper.GetFmtName("{mergename}", "", inst), url, json, failMsg);
            MsgManager.PublishMsgToSubscriber_NoWait("styletask-failed");
            MsgManager.PublishMsg(PubMsgType.Message,LogMessageType.UI_Error, failMsg);
            // A blocking message box appears only for the current instance and only when the
            // current page code is known and is not "page-default".
            if (inst.curr_group_uid == GlobalInfo.Instance.curr_group_uid &&
                GlobalInfo.Instance.key_val_dict.ContainsKey("curr_page_code") &&
                GlobalInfo.Instance.key_val_dict["curr_page_code"] != "page-default")
            {
                MessageBoxExt.Show(failMsg);
            }
            else if (!string.IsNullOrWhiteSpace(platformErrorType) || !string.IsNullOrWhiteSpace(platformErrorMessage))
            {
                // Otherwise the retry alert is shown only when the platform gave an error type or
                // message; with neither, only the published messages remain.
                ShowStyleTaskPlatformErrorAlertAsync(inst, platformErrorType, platformErrorMessage);
            }
        }

        private static void ShowStyleTaskPlatformErrorAlertAsync(GlobalInfoInst inst, string? platformErrorType, string? platformErrorMessage)
        {
            // Passes the arguments straight to Step_Watch.TryShowPlatformAiErrorRetryAlertAsync.
            ModelsServer.Step_Watch.TryShowPlatformAiErrorRetryAlertAsync(inst, platformErrorType, platformErrorMessage);
        }
        /// <summary>
        /// 根据合成任务表，去查询服务端已经生成的合成结果
        /// 分发查询次数
        /// </summary>
        /// <param name="inst"></param>
        internal static void QueryTask(GlobalInfoInst inst, string? exactTaskUid = null)
        {
            // Queries a single instance through the same batch path, optionally limited to one
            // task uid.
            QueryTaskBatch(new List<GlobalInfoInst> { inst }, exactTaskUid);
        }
        /// <summary>
        /// 从字符串解码存储的变形图片数组
        /// </summary>
        /// <param name="aiimgListStr"></param>
        /// <returns></returns>
        static string[] get_stringlst_from_jsonstr(string? aiimgListStr)
        {
            // Accepts a JSON string array, a comma-separated list or a single value. Text that
            // contains brackets but is not valid JSON falls back to the comma and single-value
            // handling.
            var aiimgLst = new string[] { };
            if (!string.IsNullOrWhiteSpace(aiimgListStr))
            {
                if (aiimgListStr.Contains("[") && aiimgListStr.Contains("]"))
                {
                    try
                    {
                        aiimgLst = JsonConvert.DeserializeObject<string[]>(aiimgListStr);
                    }
                    catch (Exception)
                    {
                        if (aiimgListStr.Contains(","))
                            aiimgLst = aiimgListStr.Split(',').Where(a => !string.IsNullOrWhiteSpace(a)).ToArray();
                        else
                            aiimgLst = new string[] { aiimgListStr };
                    }
                }
                else
                {
                    if (aiimgListStr.Contains(","))
                        aiimgLst = aiimgListStr.Split(',').Where(a => !string.IsNullOrWhiteSpace(a)).ToArray();
                    else
                        aiimgLst = new string[] { aiimgListStr };
                }
            }

            var urlList = aiimgLst.Where(a => a.ToLower().StartsWith("http")).ToArray();

            return urlList;
        }

        /// <summary>
        /// Clears the ready flag and replaces the URL set with a new empty one, so a reused task
        /// uid starts with no remembered results.
        /// </summary>
        internal static void ResetForegroundSecondAiFastPath(string taskUid)
        {
            if (string.IsNullOrWhiteSpace(taskUid)) return;
            lock (foreground_second_ai_fast_path_locker)
            {
                foreground_second_ai_ready_taskids.Remove(taskUid);
                foreground_second_ai_presubmit_urls[taskUid] = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Blank uids are ignored here and by the other fast-path methods. Every read and write of
        /// the ready set and the URL map goes through the same lock.
        /// </summary>
        internal static void MarkForegroundSecondAiFastPathReady(string taskUid)
        {
            if (string.IsNullOrWhiteSpace(taskUid)) return;
            lock (foreground_second_ai_fast_path_locker)
            {
                foreground_second_ai_ready_taskids.Add(taskUid);
            }
        }

        internal static bool IsForegroundSecondAiFastPathReady(string taskUid)
        {
            if (string.IsNullOrWhiteSpace(taskUid)) return false;
            lock (foreground_second_ai_fast_path_locker)
            {
                return foreground_second_ai_ready_taskids.Contains(taskUid);
            }
        }

        /// <summary>
        /// Adds the trimmed URL to the task's case-insensitive set, creating the set if neither
        /// Reset nor an earlier call has made one.
        /// </summary>
        internal static void RememberForegroundSecondAiPreSubmitResult(string taskUid, string? resultUrl)
        {
            if (string.IsNullOrWhiteSpace(taskUid) || string.IsNullOrWhiteSpace(resultUrl)) return;
            lock (foreground_second_ai_fast_path_locker)
            {
                if (!foreground_second_ai_presubmit_urls.TryGetValue(taskUid, out var urls))
                {
                    urls = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                    foreground_second_ai_presubmit_urls[taskUid] = urls;
                }
                urls.Add(resultUrl.Trim());
            }
        }

        /// <summary>
        /// Compares the trimmed URL with the task's set, ignoring case. A task with no set returns
        /// false.
        /// </summary>
        internal static bool IsForegroundSecondAiPreSubmitResult(string taskUid, string? resultUrl)
        {
            if (string.IsNullOrWhiteSpace(taskUid) || string.IsNullOrWhiteSpace(resultUrl)) return false;

            lock (foreground_second_ai_fast_path_locker)
            {
                return foreground_second_ai_presubmit_urls.TryGetValue(taskUid, out var urls)
                       && urls.Contains(resultUrl.Trim());
            }
        }

        /// <summary>
        /// Removes both the ready flag and the URL set for the task, so afterwards both checks
        /// return false until Reset or Remember add entries again.
        /// </summary>
        internal static void CompleteForegroundSecondAiFastPath(string taskUid)
        {
            if (string.IsNullOrWhiteSpace(taskUid)) return;
            lock (foreground_second_ai_fast_path_locker)
            {
                foreground_second_ai_ready_taskids.Remove(taskUid);
                foreground_second_ai_presubmit_urls.Remove(taskUid);
            }
        }

    }


}
