/*
 * Polls the platform for AI composition results for a batch of instances and hands each returned
 * entry to the instance whose group uid matches its task id. A template instance supplies the
 * group uid for the request. A response without success marks every instance in the batch as
 * failed. A successful one bumps each instance's query counters and then walks the data array. For
 * each entry, the candidate URLs are gathered, de-duplicated and checked against its error fields,
 * then passed through foreground second-AI gating, a stability wait and a claim step. A URL that
 * gets through is either stored on the instance as a second-AI result or published as an
 * "aigc-server-success" event.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using OpenCvSharp.Flann;
using PhotoApp;
using PhotoApp.Enums;
using PhotoApp.ModelsServer;
using PhotoApp.Tool;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace PhotoApp;

public static partial class PlatHelper
{
    /// <summary>
    /// A non-blank exactTaskUid switches from the device-wide task list query to a single-task
    /// query. In that mode, entries without a taskid are attributed to exactTaskUid, and accepted
    /// results are only added to SecondAIResult, never published.
    /// </summary>
    internal static void QueryTaskBatch(System.Collections.Generic.List<System.GlobalInfoInst> instList, string exactTaskUid = null)
    {
        // A null or empty batch returns before any request is made, so nothing is logged, counted
        // or failed.
        if (instList == null || !System.Linq.Enumerable.Any(instList))
        {
            return;
        }

        // Enumerable.ToList builds a new list, so the loops below run over this copy. The catch
        // block still reads the caller's instList.
        var queryInsts = System.Linq.Enumerable.ToList(instList);
        if (!System.Linq.Enumerable.Any(queryInsts))
        {
            return;
        }

        try
        {
            // An instance with a non-blank curr_group_uid is preferred because that uid goes into
            // the request and into the log keys. If none has one, the first instance is used
            // anyway; First cannot throw here because the list was checked to be non-empty.
            var templateInst = System.Linq.Enumerable.FirstOrDefault(queryInsts, a => !string.IsNullOrWhiteSpace(a.curr_group_uid))
                ?? System.Linq.Enumerable.First(queryInsts);
            var exactQuery = !string.IsNullOrWhiteSpace(exactTaskUid);
            // The exact query fills url_querytask with the task uid, while the list query fills
            // url_querytasklist with the server-side device id.
            string urlQuery = exactQuery ? string.Format(url_querytask, exactTaskUid) : string.Format(url_querytasklist, System.GlobalInfo.DeviceId_Server);

            string postParameters = "";
            // The response comes back through the out parameter.
            PhotoApp.Tool.SecHelper.GetCommon(urlQuery, templateInst.curr_group_uid, out postParameters);

            // An empty or whitespace response is only logged. It returns without failing any
            // instance and without counting a query.
            if (string.IsNullOrWhiteSpace(postParameters))
            {
                System.Loger.info_detail_group_api("API-" + templateInst.pho_group_set_filename.curr_pho_group_no + "-" + templateInst.curr_group_uid, "从平台接收（查询合成）：" + postParameters);
                return;
            }

            // A missing "success" field is treated the same as false. errorMessage is collected up
            // front because only the failure branch uses it.
            dynamic obj = JsonConvert.DeserializeObject(postParameters);
            string errorMessage = ExtractAllMsgJoinedFilterEmpty(postParameters);
            // For example, {"success":false} publishes one failure per batch instance. Each
            // failure text uses that instance's own formatted name but the template's group uid.
            if (!(obj["success"] != null && (bool)obj["success"]))
            {
                System.Loger.info_detail_group_api("API-" + templateInst.pho_group_set_filename.curr_pho_group_no + "-" + templateInst.curr_group_uid, "从平台接收（查询合成） not success ：" + postParameters);
                foreach (var inst in queryInsts)
                {
                    var failStr = System.FileNameHelper.GetFmtName("{mergename}", "", inst) + "(“" + templateInst.curr_group_uid + "”)-AI合成失败，平台接口返回了消息“" + errorMessage + System.PepeLang.trans("”");
                    PublishStyleTaskFailed(inst, urlQuery, postParameters, failStr, null, null);
                }
                return;
            }
            // Counters advance only after a successful response and before the entries are
            // examined, so they count even when "data" is missing or empty.
            foreach (var inst in queryInsts)
            {
                inst.aigc_query_times_done++;
                inst.aigc_query_time_manul_last = System.DateTime.Now;
            }
            if (obj["data"] != null)
            {
                // Each entry has its own try block, so an entry that throws is logged and the
                // remaining entries are still processed.
                for (int x = 0; x < obj["data"].Count; x++)
                {
                    try
                    {
                        string taskUid = (string)obj["data"][x]["taskid"];
                        if (string.IsNullOrWhiteSpace(taskUid) && exactQuery)
                        {
                            taskUid = exactTaskUid;
                        }
                        string lstIdx = (string)obj["data"][x]["lstIdx"];
                        string eleIdx = (string)obj["data"][x]["eleIdx"];
                        string aiimgUrl = (string)obj["data"][x]["aiimgUrl"];
                        string errorType = (string)obj["data"][x]["errorType"];
                        string entryErrorMessage = (string)obj["data"][x]["errorMessage"];
                        // When the layer parse succeeds and has a usable base, the first layer's
                        // URL replaces aiimgUrl, and aiimgList is later ignored when collecting
                        // URLs.
                        var imgLayerList = PhotoApp.Tool.AiImageLayer.ParseFromResult((JToken)obj["data"][x], out var _imgLayerSuccess);
                        bool hasImgLayer = _imgLayerSuccess && PhotoApp.Tool.AiImageLayer.HasUsableBase(imgLayerList);
                        if (hasImgLayer)
                        {
                            aiimgUrl = imgLayerList[0].Url;
                        }

                        // 找到的是那个结果
                        var inst = System.GlobalInfo.GetGlobalInfoBy_curr_group_uid(taskUid);
                        // The lookup is global, so the matched instance need not be one of the
                        // queried ones; a task id that matches no instance drops the entry without
                        // any log.
                        if (inst != null)
                        {
                            var strCall = System.FileNameHelper.GetFmtName("{mergename}", "", inst);
                            var reqUrl_lst = new System.Collections.Generic.List<string>();
                            if (!string.IsNullOrWhiteSpace(aiimgUrl) && System.StaticTool.ValStr(aiimgUrl).ToLower().StartsWith("http") &&
                                !System.StaticTool.ValStr(aiimgUrl).ToLower().EndsWith(".mp4"))
                            {
                                reqUrl_lst.Add(aiimgUrl);
                            }
                            string aiimgListStr = "";
                            System.Collections.Generic.List<string> aiimgUrlList = new System.Collections.Generic.List<string>();
                            try
                            {
                                // If aiimgList is missing or cannot be parsed, the exception is
                                // caught here and aiimgUrlList stays empty, so only aiimgUrl can
                                // supply a result.
                                aiimgListStr = obj["data"][x]["aiimgList"].ToString();
                                aiimgUrlList = get_stringlst_from_jsonstr(aiimgListStr).ToList();
                                if (!hasImgLayer && aiimgUrlList != null && aiimgUrlList.Any())
                                {
                                    reqUrl_lst.AddRange(aiimgUrlList);
                                }
                            }
                            catch (System.Exception)
                            {
                            }
                            // Blank entries and duplicates that differ only in case are removed,
                            // so a URL present in both aiimgUrl and aiimgList is claimed once.
                            reqUrl_lst = reqUrl_lst.Where(a => !string.IsNullOrWhiteSpace(a)).Distinct(System.StringComparer.OrdinalIgnoreCase).ToList();
                            bool hasTerminalError = !string.IsNullOrWhiteSpace(errorType) || !string.IsNullOrWhiteSpace(entryErrorMessage);
                            // When the error is judged recoverable given the collected URLs, the
                            // error fields are blanked in everything delivered below, so results
                            // look clean to consumers.
                            bool canRecoverTerminalError = CanRecoverStyleTaskMediaResult(errorType, entryErrorMessage, reqUrl_lst);
                            string acceptedErrorType = canRecoverTerminalError ? null : errorType;
                            string acceptedErrorMessage = canRecoverTerminalError ? null : entryErrorMessage;

                            // An unrecoverable error fails the task whether or not the entry
                            // carries URLs, and none of its URLs is delivered.
                            if (hasTerminalError && !canRecoverTerminalError)
                            {
                                // A blank error type is reported as "-" so the failure text and
                                // the published fields always carry a value.
                                string safeErrType = string.IsNullOrWhiteSpace(errorType) ? "-" : errorType.Trim();
                                string safeErrMsg = System.StaticTool.ValStr(entryErrorMessage);
                                string terminalMsg = strCall + System.PepeLang.trans("合成失败，平台错误类型：") + safeErrType + System.PepeLang.trans("，说明：") + safeErrMsg;
                                System.Loger.info_detail_group_api("API-" + inst.pho_group_set_filename.curr_pho_group_no + "-" + inst.curr_group_uid, string.Format("主动查询 到ai任务错误：{0}", JsonConvert.SerializeObject(obj["data"][x])));
                                PublishStyleTaskFailed(inst, urlQuery, postParameters, terminalMsg, safeErrType, safeErrMsg);
                                continue;
                            }

                            // Each URL goes through the gating steps on its own, so one entry with
                            // several URLs can deliver several results.
                            foreach (var item in reqUrl_lst)
                            {
                                string cacheKey = get_airesult_cache_key(inst, item, strCall, eleIdx, lstIdx);
                                // The URL counts as a foreground second-AI pre-submit result only
                                // when the task id equals SecondAIGroupID (case-insensitive), the
                                // style pair selects the second-AI path, the first result has
                                // already been taken, and the task id is not in
                                // SecondAIGroupIDBackList.
                                bool isForegroundSecondAiPreSubmit = string.Equals(taskUid, inst.SecondAIGroupID, System.StringComparison.OrdinalIgnoreCase) &&
                                    inst.mergeStyleId != 1 &&
                                    inst.ImgStyleId != 0 &&
                                    !inst.SecondAIIsFirstResult &&
                                    (inst.SecondAIGroupIDBackList == null || !inst.SecondAIGroupIDBackList.Contains(taskUid));
                                bool waitForNextForegroundPoll = isForegroundSecondAiPreSubmit && IsForegroundSecondAiFastPathReady(taskUid);
                                // Until the fast path is ready, such a URL is only remembered and
                                // skipped.
                                if (isForegroundSecondAiPreSubmit && !waitForNextForegroundPoll)
                                {
                                    RememberForegroundSecondAiPreSubmitResult(taskUid, item);
                                    continue;
                                }
                                // Once the fast path is ready, URLs remembered earlier are
                                // skipped, so only URLs that arrived after the pre-submit are
                                // delivered.
                                if (waitForNextForegroundPoll && IsForegroundSecondAiPreSubmitResult(taskUid, item))
                                {
                                    continue;
                                }
                                // Outside the fast path, a URL is held back on this poll when the
                                // one-second stability check keyed by cacheKey asks to wait.
                                if (!waitForNextForegroundPoll && ShouldWaitForAiResultStability(cacheKey, System.TimeSpan.FromSeconds(1)))
                                {
                                    continue;
                                }
                                if (canRecoverTerminalError)
                                {
                                    System.Loger.info_detail_group_api("API-" + inst.pho_group_set_filename.curr_pho_group_no + "-" + inst.curr_group_uid, "主动查询收到平台空引用错误，但同时存在可用媒体结果，启用客户端兜底继续下载校验。taskid:" + taskUid + ", result:" + item);
                                }
                                // A URL is delivered only after TryClaimAiResult accepts it for
                                // this instance, task and index pair; a refusal skips it.
                                if (!TryClaimAiResult(inst, taskUid, item, System.StaticTool.ValInt(eleIdx), System.StaticTool.ValInt(lstIdx)))
                                {
                                    continue;
                                }
                                if (exactQuery)
                                {
                                    System.Loger.info_detail_group_api("API-" + inst.pho_group_set_filename.curr_pho_group_no + "-" + inst.curr_group_uid, "前台二次AI精确查询命中结果。taskUid:" + taskUid + ", result:" + item);
                                }
                                if (!System.String.IsNullOrWhiteSpace(item))
                                {
                                    // The argument carries SecondAIGroupID rather than the entry's
                                    // task id, and always has success set to true. After a
                                    // recovered error, msg and msgType come from the blanked error
                                    // fields.
                                    var secondAIResultModel = new PhotoApp.Tool.SecondAIResultModel
                                    {
                                        arguments = new PhotoApp.Tool.Argument[] { new PhotoApp.Tool.Argument
                                        {
                                            taskUid = inst.SecondAIGroupID,
                                            msg = acceptedErrorMessage,
                                            success = true,
                                            msgType = System.StaticTool.ValInt(acceptedErrorType),
                                            data = new PhotoApp.Tool.Data { EleIdx = System.StaticTool.ValInt(eleIdx), LstIdx = System.StaticTool.ValInt(lstIdx), ImgUrl = item }
                                        }}
                                    };
                                    // AiimgList holds just the first layer URL when layers exist;
                                    // otherwise it holds the whole parsed list, including entries
                                    // that were filtered out of reqUrl_lst.
                                    var gcResult = new PhotoApp.Tool.GcResult
                                    {
                                        EleIdx = System.StaticTool.ValInt(eleIdx),
                                        LstIdx = System.StaticTool.ValInt(lstIdx),
                                        ImgUrl = item,
                                        AiimgList = hasImgLayer ? new[] { imgLayerList[0].Url } : aiimgUrlList.ToArray(),
                                        ImgLayer = hasImgLayer ? imgLayerList : null,
                                        ErrorType = acceptedErrorType,
                                        ErrorMessage = acceptedErrorMessage,
                                    };

                                    // 是否需要显示多选一  需要就显示让其重新选择完成
                                    if (exactQuery)
                                    {
                                        // The continue skips the style routing below, so exact
                                        // queries never publish an event.
                                        inst.SecondAIResult.Add(secondAIResultModel);
                                        inst.SecondAISucces = true;
                                        continue;
                                    }

                                    // Routing: the second-AI style pair stores or publishes
                                    // depending on SecondAIIsFirstResult; style 1 client tasks
                                    // store; everything else publishes unless a multi-select is
                                    // needed.
                                    if (inst.mergeStyleId != 1 && inst.ImgStyleId != 0)
                                    {
                                        if (!inst.SecondAIIsFirstResult)
                                        {
                                            inst.SecondAIResult.Add(secondAIResultModel);
                                            inst.SecondAISucces = true;
                                        }
                                        else
                                        {
                                            // A ".mp4" first result is ignored and leaves the flag
                                            // set. Any other URL clears the flag, so later URLs in
                                            // the same entry go to SecondAIResult and are
                                            // re-checked against the foreground pre-submit
                                            // conditions.
                                            if (!System.StaticTool.ValStr(item).ToLower().EndsWith(".mp4"))
                                            {
                                                inst.SecondAIIsFirstResult = false;
                                                // The success event is published only when
                                                // NeedMultiSltOne_OnlyGet returns false for this
                                                // result.
                                                if (!PhotoApp.ModelsServer.AiMultiResultHelper.NeedMultiSltOne_OnlyGet(gcResult, true, inst))
                                                {
                                                    System.MsgManager.PublishMsgAsyn(PubMsgType.DoEventCommon, new System.do_event_info
                                                    {
                                                        do_event = System.eventtype.event_ext,
                                                        event_ext_name = "aigc-server-success",
                                                        subscriber_data = new object[] { gcResult, true, inst }
                                                    });
                                                }
                                            }
                                            else
                                            {
                                                // video not in this AI step
                                            }
                                        }
                                    }
                                    else if (inst.mergeStyleId == 1 && inst.IsClienttask)
                                    {
                                        // Style 1 client tasks collect their results the same way
                                        // as second-AI results, without publishing.
                                        inst.SecondAIResult.Add(secondAIResultModel);
                                        inst.SecondAISucces = true;
                                    }
                                    else
                                    {
                                        // 此处已经是 ok了
                                        if (!PhotoApp.ModelsServer.AiMultiResultHelper.NeedMultiSltOne_OnlyGet(gcResult, true, inst))
                                        {
                                            // Same event payload as the second-AI first-result
                                            // branch: the result, true and the instance.
                                            System.MsgManager.PublishMsgAsyn(PubMsgType.DoEventCommon, new System.do_event_info
                                            {
                                                do_event = System.eventtype.event_ext,
                                                event_ext_name = "aigc-server-success",
                                                subscriber_data = new object[] { gcResult, true, inst }
                                            });
                                        }
                                    }
                                }
                                else
                                {
                                    // 无结果？
                                }
                            }

                        }

                    }
                    catch (System.Exception th1)
                    {
                        // An entry that throws is logged and the loop continues with the next
                        // entry.
                        System.Loger.error(th1);
                    }
                }
            }

        }
        catch (System.Exception th)
        {
            // The instance for the log key comes from the caller's original list, falling back to
            // GlobalInfo.Instance. The message names the last path segment of url_querytasklist
            // even for exact queries.
            var firstInst = System.Linq.Enumerable.FirstOrDefault(instList, a => a != null) ?? System.GlobalInfo.Instance;
            if (firstInst == null) return;
            System.Loger.info_detail_group_api("API-" + firstInst.pho_group_set_filename.curr_pho_group_no + "-" + firstInst.curr_group_uid, System.Linq.Enumerable.LastOrDefault(url_querytasklist.Split('/')) + "向平台请求发生了异常：" + th);
        }
    }
}
