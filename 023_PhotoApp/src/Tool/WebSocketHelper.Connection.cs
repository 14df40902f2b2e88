/*
 * Keeps the device connected to the server's device hub over a WebSocket, dispatches what the
 * server pushes, and reconnects in an endless loop. initAsync negotiates a connection token over
 * HTTPS and opens the socket into the shared client field. It then sends a protocol handshake and
 * a LoginV2 invocation, and alternates between handling one received message and flushing pending
 * device-status and heartbeat payloads. Each send in this file is serialized through
 * semaphore_send_all, while lock_send_device_status and lock_send_heatbeat guard the pending flags
 * that other threads share. ReceiveWholeMessageAsync joins a fragmented message into one growing
 * buffer, so each pass sees a whole message.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PhotoApp.Enums;
using PhotoApp.ModelsServer;
using PhotoApp.功能;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace PhotoApp.Tool
{
    public partial class WebSocketHelper
    {
        /// <summary>
        /// Never returns on its own: each pass of the outer loop is one connection attempt. Every
        /// failure path either waits one second or, when the server closes the socket or a relogin
        /// is needed, falls straight back to a fresh negotiate. Exceptions from every step are
        /// caught inside the loop, so the returned task does not fault from them and keeps running
        /// for the life of the caller.
        /// </summary>
        public async Task initAsync()
        {
            // Negotiate runs over HTTPS against url_domain, and the same value is reused below
            // with wss for the socket, so url_domain must hold a host without a scheme.
            string negotiateUrl = "https://" + url_domain + "/deviceHub/negotiate?negotiateVersion=1";

            while (true)
            {
                try
                {
                    // Posts with an empty body through the shared PlatHelper.httpClient. A network
                    // failure, or a response body that is not JSON, throws into the outermost
                    // catch, which waits one second and negotiates again.
                    HttpResponseMessage negotiateResponse = await PlatHelper.httpClient.PostAsync(negotiateUrl, null);
                    if (negotiateResponse.IsSuccessStatusCode)
                    {
                        string negotiateContent = await negotiateResponse.Content.ReadAsStringAsync();

                        // 解析连接令牌
                        JObject negotiateData = JObject.Parse(negotiateContent);
                        // If the response has no connectionToken the cast yields null, and the
                        // string concatenation below then leaves the id in the connection URL
                        // empty.
                        string connectionToken = (string)negotiateData["connectionToken"];

                        // 构建WebSocket连接URL
                        string connectionUrl = "wss://" + url_domain + "/deviceHub?id=" + connectionToken;

                        // 连接WebSocket
                        try
                        {
                            // The new socket is stored in the class field client, not in a local,
                            // so other members that send on this connection can reach it. The
                            // using disposes it when this connection's loop ends, and client is
                            // reset to null just after. Between those two steps a reader can still
                            // get the disposed object, and the senders below catch
                            // ObjectDisposedException for that case.
                            using (client = new ClientWebSocket())
                            {
                                try
                                {
                                    // ConnectAsync is given no cancellation token, so the loop
                                    // waits as long as the connect does. A thrown failure,
                                    // including a malformed connection URL, lands in the catch
                                    // near the end of this block, which waits one second before
                                    // the next attempt.
                                    await client.ConnectAsync(new Uri(connectionUrl), CancellationToken.None);

                                    // 发送协议消息
                                    byte[] protocolMessage = Encoding.UTF8.GetBytes("{\"protocol\":\"json\", \"version\":1}" + char.ConvertFromUtf32(30));
                                    // The handshake names JSON as the protocol and ends with char
                                    // 30, the ASCII record separator, which frames every message
                                    // in both directions. The send is taken under
                                    // semaphore_send_all because the status and heartbeat senders
                                    // share this socket, and a WebSocket allows only one send in
                                    // flight at a time.
                                    await semaphore_send_all.WaitAsync();
                                    try
                                    {
                                        await client.SendAsync(new ArraySegment<byte>(protocolMessage), WebSocketMessageType.Text, true, CancellationToken.None);
                                    }
                                    finally
                                    {
                                        semaphore_send_all.Release();
                                    }

                                    // 发送登录消息
                                    string rstToken = "";
                                    string errorMsg = "";
                                    // A new token is fetched for every connection attempt and kept
                                    // in GlobalInfo.socket_token, which the LoginV2 invocation
                                    // below reads back.
                                    PlatHelper.Get_SocketToken(out rstToken, out errorMsg);
                                    GlobalInfo.socket_token = rstToken;
                                    // Builds an invocation record with type 1, target LoginV2,
                                    // invocation id "0" and the token as its only argument. It is
                                    // serialized to JSON and ends with char 30 like the handshake.
                                    byte[] contentMessage = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { arguments = new string[] { GlobalInfo.socket_token }, invocationId = "0", target = "LoginV2", type = 1 }) + char.ConvertFromUtf32(30));
                                    await semaphore_send_all.WaitAsync();
                                    try
                                    {
                                        await client.SendAsync(new ArraySegment<byte>(contentMessage), WebSocketMessageType.Text, true, CancellationToken.None);
                                    }
                                    finally
                                    {
                                        semaphore_send_all.Release();
                                    }
                                    // The half-second pause separates the login from the first
                                    // status or heartbeat flush below; without it those payloads
                                    // would follow the login with no gap.
                                    await Task.Delay(500);

                                    // 连接建立后，如果有待上报的设备状态或心跳，立即尝试发送
                                    if (need_report_device_status && bytes_report_device_status != null)
                                    {
                                        TrySendDeviceStatusImmediately();
                                    }

                                    // 连接建立后，如果有待上报的心跳，立即尝试发送
                                    if (need_report_heatbeat && bytes_report_heatbeat != null)
                                    {
                                        TrySendHeatbeatImmediately();
                                    }

                                    // 接收消息
                                    byte[] buffer = new byte[1024 * 4];// 4K 消息缓冲

                                    // The first receive happens before the loop, and each later
                                    // one at the end of the loop's finally, so every pass handles
                                    // a message that has already been received.
                                    // ReceiveWholeMessageAsync can replace the buffer with a
                                    // larger array, so the returned buffer is taken back and kept
                                    // for later receives.
                                    var firstReceived = await ReceiveWholeMessageAsync(client, buffer);
                                    WebSocketReceiveResult result = firstReceived.Item1;
                                    buffer = firstReceived.Item2;

                                    //如果连接是正常的，那么不会从这个while退出
                                    bool loop_in_once_conn = true;
                                    // needRelogin is set when a pushed record outside the known
                                    // message types reports success false. It breaks the foreach
                                    // and then the while, which drops this connection and starts a
                                    // new negotiate and login without any delay.
                                    bool needRelogin = false;
                                    while (loop_in_once_conn)
                                    {
                                        // A close frame ends this connection at once. This check
                                        // sits before the try, so the finally with its sends and
                                        // next receive is skipped, and the outer loop negotiates
                                        // again with no wait.
                                        if (result.CloseStatus.HasValue)
                                        {
                                            Loger.error("与服务器断开了连接，服务器可能关闭了连接");
                                            break;
                                        }
                                        try
                                        {
                                            // The count leaves out the last byte, which is the
                                            // char 30 terminator. The pieces of a longer message
                                            // are joined into the buffer before this point. An empty
                                            // frame makes the count negative, so the call throws
                                            // and the catch below waits one second before the next
                                            // receive.
                                            string receive_msg = Encoding.UTF8.GetString(buffer, 0, result.Count - 1);//末尾有一个char30,
                                            // Every received message refreshes LastHeatTime,
                                            // including ones ignored below, so it records the last
                                            // time the server was heard from, not the last useful
                                            // message.
                                            LastHeatTime = DateTime.Now;
                                            // A message that is blank, or exactly {} once its
                                            // final separator is cut off, has nothing to dispatch
                                            // and is passed over.
                                            if (!string.IsNullOrWhiteSpace(receive_msg) && receive_msg != "{}")
                                            {
                                                // One frame can carry several records. Example: a
                                                // frame of A, char 30, B, char 30 is decoded without
                                                // its last byte to A, char 30, B, which this split
                                                // turns into A and B; empty pieces from doubled
                                                // separators are dropped. The whole frame is handled
                                                // inside one try, so an exception on one record
                                                // skips the records after it in the same frame.
                                                string[] msg_arr = Regex.Split(receive_msg, ((char)30).ToString()).Where(a => !string.IsNullOrWhiteSpace(a)).ToArray();
                                                foreach (var msg in msg_arr)
                                                {
                                                    // Each record is read as a dynamic JSON object. A
                                                    // missing property gives null, and a wrong shape
                                                    // throws only when a member is used, which sends
                                                    // control to the catch after the loop.
                                                    var rstinfo = JsonConvert.DeserializeObject<dynamic>(msg);
                                                    // Records whose type is 6 are skipped, and so are
                                                    // records without arguments. Every other record must
                                                    // have an object at arguments[0] with msgType, and
                                                    // taskUid is read from that object for every branch
                                                    // below.
                                                    if ((int)rstinfo.type == 6)
                                                        continue;
                                                    if (rstinfo.arguments == null)
                                                        continue;
                                                    // msgType chooses the branch. A missing msgType
                                                    // makes this int cast throw, which abandons the rest
                                                    // of the frame.
                                                    int type = (int)rstinfo.arguments[0].msgType;
                                                    string taskUid = (string)rstinfo.arguments[0].taskUid;

                                                    // msgType 22, logged as a payment success, is acted
                                                    // on only when success is true and the task id
                                                    // matches the payment currently awaited.
                                                    if (type == 22)
                                                    {
                                                        Loger.info("socket", "收到服务器数据（付款成功）): " + msg);
                                                        bool ok = (bool)rstinfo.arguments[0].success;
                                                        if (ok)
                                                        {
                                                            // The payment context comes from GlobalInfo.Instance
                                                            // rather than from a lookup by taskUid, so a result
                                                            // is accepted only for the payment that instance is
                                                            // waiting on. A null instance or a different
                                                            // curr_pay_taskuid logs the record and drops it.
                                                            GlobalInfoInst ginfo = GlobalInfo.Instance;
                                                            if (ginfo == null)
                                                            {
                                                                Loger.error("未查询到" + taskUid + "的上下文缓存信息，不处理本次付款结果！！可能是用户丢弃的数据：" + rstinfo.arguments[0].data);
                                                            }
                                                            else if (taskUid != ginfo.curr_pay_taskuid)
                                                            {
                                                                Loger.error("支付信息已过时,可能是用户丢弃的数据：" + rstinfo.arguments[0].data);
                                                            }
                                                            else
                                                            {
                                                                // The ticket code is saved on the context before
                                                                // anything else, so it is set even when the
                                                                // deduction confirmation below throws.
                                                                ginfo.curr_paydone_ticketcode = (string)rstinfo.arguments[0].data.payTicketCode;

                                                                try
                                                                {
                                                                    // payPrice is divided by 100 before the
                                                                    // confirmation. Example: 1990 gives 19.90. A
                                                                    // missing, zero or negative price leaves the amount
                                                                    // at 0 and skips Step_Watch.ConfirmStylePayPaid. A
                                                                    // value that Convert.ToDecimal cannot read throws
                                                                    // into the catch below, which only logs, so the
                                                                    // payment is still published.
                                                                    dynamic payPriceObj = rstinfo.arguments[0].data.payPrice;
                                                                    decimal amountYuan = 0m;//预扣费金额单位元)
                                                                    if (payPriceObj != null)
                                                                    {
                                                                        decimal payFen = Convert.ToDecimal(payPriceObj);
                                                                        if (payFen > 0)
                                                                        {
                                                                            amountYuan = payFen / 100m;//预扣费金额单位元)
                                                                        }
                                                                    }

                                                                    // 支付成功后二次确认扣费，避免自动扣费跳过后的幽灵剩余额度
                                                                    if (amountYuan > 0)
                                                                    {
                                                                        Step_Watch.ConfirmStylePayPaid(ginfo, amountYuan, ginfo.curr_paydone_ticketcode);
                                                                    }
                                                                }
                                                                catch (Exception payEx)
                                                                {
                                                                    Loger.error(payEx);
                                                                }

                                                                // A second match is required, this time against the
                                                                // static GlobalInfo.curr_pay_taskuid, separate from
                                                                // the instance field checked above. Both must equal
                                                                // taskUid before the diagnostics record is written
                                                                // and PayHelper.PulishPaySuccess runs.
                                                                if (taskUid != GlobalInfo.curr_pay_taskuid)
                                                                {
                                                                    Loger.info("socket", "收到支付成功，但是该任务与当前支付任务不一致，跳过：" + taskUid);
                                                                }
                                                                else
                                                                {
                                                                    PrintFlowDiagnostics.Log("payment-success-source-socket", ginfo, "taskUid=" + taskUid + ",ticket=" + ginfo.curr_paydone_ticketcode);
                                                                    PayHelper.PulishPaySuccess(ginfo, taskUid);
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else if (type == 42)
                                                    {
                                                        // msgType 42, logged as a synthesis success, carries
                                                        // an AI result. The same record is read three ways:
                                                        // success from the dynamic object, the whole record
                                                        // as SecondAIResultModel, and arguments[0].data
                                                        // re-serialized and read as GcResult, so GcResult
                                                        // sees only the data object.
                                                        Loger.info("socket", "收到服务器数据（合成成功）): " + msg);

                                                        bool rst_success = (bool)rstinfo.arguments[0].success;
                                                        SecondAIResultModel secondAiresult = JsonConvert.DeserializeObject<SecondAIResultModel>(msg);
                                                        GcResult rst = JsonConvert.DeserializeObject<GcResult>(JsonConvert.SerializeObject(rstinfo.arguments[0].data));

                                                        if (rst != null)
                                                        {
                                                            bool socketHasImgLayerField;
                                                            // Image layers are parsed from the raw data token,
                                                            // and the out flag says whether the record had a
                                                            // layer field at all. Layers are used only when that
                                                            // field exists and AiImageLayer.HasUsableBase
                                                            // accepts them. Otherwise ImgLayer is set to null,
                                                            // even if GcResult's own deserialization filled it.
                                                            List<AiImageLayer> socketImgLayers = AiImageLayer.ParseFromResult((JToken)rstinfo.arguments[0].data, out socketHasImgLayerField);
                                                            bool useSocketImgLayers = socketHasImgLayerField && AiImageLayer.HasUsableBase(socketImgLayers);
                                                            rst.ImgLayer = useSocketImgLayers ? socketImgLayers : null;

                                                            if (useSocketImgLayers)
                                                            {
                                                                // With usable layers, layer 0 becomes the single
                                                                // result: its URL replaces ImgUrl and AiimgList is
                                                                // cut to that one URL, so the URL list built further
                                                                // down holds one distinct address. When the
                                                                // SecondAIResultModel has data, the same URL and
                                                                // layers are copied into it, which keeps the two
                                                                // views of the record in step.
                                                                rst.ImgUrl = rst.ImgLayer[0].Url;
                                                                rst.AiimgList = new string[] { rst.ImgUrl };

                                                                if (secondAiresult?.arguments != null && secondAiresult.arguments.Length > 0 && secondAiresult.arguments[0]?.data != null)
                                                                {
                                                                    secondAiresult.arguments[0].data.ImgUrl = rst.ImgUrl;
                                                                    secondAiresult.arguments[0].data.ImgLayer = rst.ImgLayer;
                                                                }

                                                                Loger.info("socket", $"Socket推送命中有效ImgLayer，优先按分层结果处理：taskUid={taskUid}，count={rst.ImgLayer.Count}，base={rst.ImgUrl}");
                                                            }
                                                            else if (socketHasImgLayerField)
                                                            {
                                                                Loger.info("socket", "Socket推送包含ImgLayer，但数组为空或第0层没有有效URL，继续使用原ImgUrl：taskUid=" + taskUid + "，url=" + rst.ImgUrl);
                                                            }
                                                        }

                                                        // Both taskUid and vtaskUid are passed to
                                                        // Step_Watch_DataHelper.IsQuitedByUser. When it
                                                        // reports that the user quit, the record is dropped
                                                        // here, before any video matching, claim or failure
                                                        // handling.
                                                        string vdtaskUid = rstinfo.arguments[0].vtaskUid;
                                                        string quit_msg = "";
                                                        bool quited_by_user = Step_Watch_DataHelper.IsQuitedByUser(taskUid, vdtaskUid, out quit_msg);

                                                        if (quited_by_user)
                                                        {
                                                            Loger.info("服务端推送了用户已经放弃的拍照：taskUid：" + taskUid + "，vtaskUid：" + vdtaskUid + "，不再继续处理");
                                                            continue;
                                                        }
                                                        else
                                                        {
                                                            //处理结果
                                                            bool process_img_in_socket = false;
                                                            // When Step_WaitAiResult.IsMatchWaitedVideo returns
                                                            // true, nothing else in this branch runs, including
                                                            // the failure path. Only a false result goes on to
                                                            // the image handling below.
                                                            if (!Step_WaitAiResult.IsMatchWaitedVideo(msg, rstinfo))//这个函数将会从socket收到结果中的视频结果提取出来，放到waitestep中的m3u8集合中，后续来处理
                                                            {
                                                                // Unlike the payment branch, the context is looked
                                                                // up by a group uid equal to taskUid. A miss logs
                                                                // the record and drops it.
                                                                GlobalInfoInst ginfo =
                                                                   GlobalInfo.GetGlobalInfoBy_curr_group_uid(taskUid);
                                                                if (ginfo == null)
                                                                {
                                                                    Loger.error(PepeLang.trans("AI结果图匹配失败（用户可能未等到所有合成完成就继续了下一步）：") + taskUid + ",可能是用户丢弃的数据，或者二次ai不需要展示的数据：" + rstinfo.arguments[0].data);
                                                                    continue;
                                                                }
                                                                // Only a successful record whose ImgUrl starts with
                                                                // http and is not an .mp4 file is considered for a
                                                                // claim. Every other record can still reach the
                                                                // branches below, but with process_img_in_socket
                                                                // left false.
                                                                if (rst_success && rst != null &&
                                                                    !string.IsNullOrWhiteSpace(rst.ImgUrl) &&
                                                                    rst.ImgUrl.StartsWith("http", StringComparison.OrdinalIgnoreCase) &&
                                                                    !rst.ImgUrl.EndsWith(".mp4", StringComparison.OrdinalIgnoreCase))
                                                                {
                                                                    // The URL list joins ImgUrl with the entries of
                                                                    // AiimgList that start with http and are not .mp4
                                                                    // files. Example: ImgUrl a.jpg with AiimgList
                                                                    // [a.jpg, A.JPG] has one distinct address when case
                                                                    // is ignored, so it counts as a single image; adding
                                                                    // b.jpg makes two, and then no claim is made here.
                                                                    List<string> resultUrls = new List<string>();
                                                                    resultUrls.Add(rst.ImgUrl);
                                                                    if (rst.AiimgList != null)
                                                                    {
                                                                        resultUrls.AddRange(rst.AiimgList.Where(a => !string.IsNullOrWhiteSpace(a) && a.StartsWith("http", StringComparison.OrdinalIgnoreCase) && !a.EndsWith(".mp4", StringComparison.OrdinalIgnoreCase)));
                                                                    }

                                                                    bool isSingleImageResult = resultUrls.Distinct(StringComparer.OrdinalIgnoreCase).Count() == 1;


                                                                    // isSecondAiResult is true in two cases: a client
                                                                    // task with mergeStyleId 1, or any other merge style
                                                                    // with a non-zero ImgStyleId once
                                                                    // SecondAIIsFirstResult is false. A first-AI result
                                                                    // is claimed only when this is false.
                                                                    bool isSecondAiResult =
                                                                        (ginfo.mergeStyleId == 1 && ginfo.IsClienttask) ||
                                                                        (ginfo.mergeStyleId != 1 && ginfo.ImgStyleId != 0 && ginfo.SecondAIIsFirstResult == false);

                                                                    // The foreground phase also requires taskUid to
                                                                    // equal SecondAIGroupID, ignoring case, and to be
                                                                    // absent from SecondAIGroupIDBackList; a null back
                                                                    // list counts as not containing it.
                                                                    bool isForegroundSecondAiPhase =
                                                                        ginfo.mergeStyleId != 1 &&
                                                                        ginfo.ImgStyleId != 0 &&
                                                                        ginfo.SecondAIIsFirstResult == false &&
                                                                        string.Equals(taskUid, ginfo.SecondAIGroupID, StringComparison.OrdinalIgnoreCase) &&
                                                                        (ginfo.SecondAIGroupIDBackList == null || !ginfo.SecondAIGroupIDBackList.Contains(taskUid));

                                                                    bool isForegroundSecondAiResult =
                                                                        isForegroundSecondAiPhase &&
                                                                        PlatHelper.IsForegroundSecondAiFastPathReady(taskUid);

                                                                    // isForegroundSecondAiResult adds
                                                                    // PlatHelper.IsForegroundSecondAiFastPathReady to
                                                                    // the phase test. When the phase matches but the
                                                                    // fast path is not ready, the URL is only remembered
                                                                    // through
                                                                    // PlatHelper.RememberForegroundSecondAiPreSubmitResult
                                                                    // and is not claimed.
                                                                    if (isForegroundSecondAiPhase && !isForegroundSecondAiResult)
                                                                    {
                                                                        PlatHelper.RememberForegroundSecondAiPreSubmitResult(taskUid, rst.ImgUrl);
                                                                    }

                                                                    // The expected slot key joins the current AI style
                                                                    // name, the list index and the element index with
                                                                    // underscores. Example: style name s with LstIdx 0
                                                                    // and EleIdx 2 gives s_0_2, and
                                                                    // gc_task_ele_queue_dict must contain that key for a
                                                                    // first-AI result to be claimed.
                                                                    string aiStyle = FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}", "", ginfo);
                                                                    string expectedSlot = aiStyle + "_" + rst.LstIdx + "_" + rst.EleIdx;

                                                                    bool isExpectedFirstAiSlot =
                                                                        ginfo.gc_task_ele_queue_dict != null &&
                                                                        ginfo.gc_task_ele_queue_dict.Contains(expectedSlot);

                                                                    // A claim is tried only for a single image that is
                                                                    // either an expected first-AI slot outside a
                                                                    // second-AI run, or a ready foreground second-AI
                                                                    // result. PlatHelper.TryClaimAiResult decides
                                                                    // whether this socket path owns the result. When it
                                                                    // returns false, the log records the result as
                                                                    // already handled and the code below treats it as
                                                                    // unclaimed.
                                                                    if (isSingleImageResult && ((!isSecondAiResult && isExpectedFirstAiSlot) || isForegroundSecondAiResult))
                                                                    {
                                                                        process_img_in_socket = PlatHelper.TryClaimAiResult(ginfo, taskUid, rst.ImgUrl, rst.EleIdx, rst.LstIdx);
                                                                        Loger.info_detail_group_api(
                                                                            "API-" + ginfo.pho_group_set_filename.curr_pho_group_no + "-" + ginfo.curr_group_uid,
                                                                            process_img_in_socket
                                                                                ? "收到" + (isForegroundSecondAiResult ? "前台二次AI" : "首次AI") + "完成推送，立即处理结果。" +
                                                                                  "taskUid=" + taskUid + ", slot=" + expectedSlot + ", url=" + rst.ImgUrl
                                                                                : (isForegroundSecondAiResult ? "前台二次AI" : "首次AI") + "完成推送已由其他链路处理，跳过重复结果。" +
                                                                                  "taskUid=" + taskUid + ", slot=" + expectedSlot + ", url=" + rst.ImgUrl);
                                                                    }
                                                                }

                                                                //for pc对于用户自拍，此时只有一个结果，现在用户进入了过渡界面，因此我们把这个图放到ginfo中，当用户由过渡页面转移到三联图页面后，让修图匹配并且添加边框，加字，然后直接进入支付界面
                                                                if ((ginfo.mergeStyleId == 1) && rst_success && ginfo.IsClienttask)
                                                                {
                                                                    // For a client task in merge style 1, a claimed
                                                                    // result is stored on the context and SecondAISucces
                                                                    // is set. Claimed or not, the record stops here, so
                                                                    // it never reaches the success event below.
                                                                    if (process_img_in_socket)
                                                                    {
                                                                        ginfo.SecondAIResult.Add(secondAiresult);
                                                                        ginfo.SecondAISucces = true;
                                                                    }
                                                                    continue;
                                                                }

                                                                //二次Ai逻辑
                                                                if (((ginfo.mergeStyleId != 1) && (ginfo.ImgStyleId != 0)) && rst_success)//任务失败要在后面处理，防止导致二次Ai进度不再更新
                                                                {
                                                                    // In a second-AI run, a claimed result is stored and
                                                                    // handling stops once the first result has passed.
                                                                    // While SecondAIIsFirstResult is still true, the
                                                                    // flag is cleared instead, and the record goes on to
                                                                    // the success publication below.
                                                                    if (process_img_in_socket)
                                                                    {
                                                                        if (!ginfo.SecondAIIsFirstResult)
                                                                        {
                                                                            ginfo.SecondAIResult.Add(secondAiresult);
                                                                            ginfo.SecondAISucces = true;
                                                                            continue;
                                                                        }
                                                                        else
                                                                        {
                                                                            ginfo.SecondAIIsFirstResult = false;//通知轮询：一次ai结果已经收到了socket推送或者轮询，可以进入下一步了
                                                                        }
                                                                    }
                                                                }
                                                                // A blank taskUid ends the record here with only a
                                                                // log entry.
                                                                if (string.IsNullOrWhiteSpace(taskUid))
                                                                {
                                                                    Loger.info("socket", "平台推送的任务ID为空，用户可能放弃了这组照片：" + taskUid);
                                                                    continue;
                                                                }
                                                                else if (ginfo == null)
                                                                {
                                                                    Loger.info("socket", "未找到有效任务，用户可能放弃了这组照片：" + taskUid);
                                                                    continue;
                                                                }
                                                                else if (rst_success == false)
                                                                {
                                                                    // A failed synthesis is reported in three ways:
                                                                    // Step_Watch.Failed_WaitAI_1_Result with the merge
                                                                    // name and the raw record, a translated UI error
                                                                    // message, and the aigc-result-error notice when
                                                                    // taskUid equals curr_aigc_taskuid of
                                                                    // GlobalInfo.Instance. The server's msg text becomes
                                                                    // the failure message when present, otherwise a
                                                                    // translated default is used.
                                                                    Loger.error("被推送：ai合成失败：" + rstinfo.arguments[0].data);
                                                                    string mergeName = FileNameHelper.GetFmtName("{mergename}", "", ginfo);
                                                                    dynamic failMessage = (string)rstinfo.arguments[0].msg;
                                                                    if (string.IsNullOrWhiteSpace(failMessage)) failMessage = PepeLang.trans("平台通知：AI任务处理失败！");
                                                                    Step_Watch.Failed_WaitAI_1_Result(typeof(Step_Watch), mergeName, "Socket StyleTask", msg, failMessage);
                                                                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans("平台通知：AI任务处理失败！"));
                                                                    if (taskUid == GlobalInfo.Instance.curr_aigc_taskuid) MsgManager.PublishMsgToSubscriber_NoWait("aigc-result-error");
                                                                }
                                                                else
                                                                {
                                                                    // Success is published only by the path that claimed
                                                                    // the result, and only when
                                                                    // AiMultiResultHelper.NeedMultiSltOne returns false.
                                                                    // The event carries the GcResult, the success flag
                                                                    // and the context.
                                                                    if (process_img_in_socket)
                                                                    {
                                                                        if (!PhotoApp.ModelsServer.AiMultiResultHelper.NeedMultiSltOne(rst, rst_success, ginfo))
                                                                        {
                                                                            MsgManager.PublishMsgAsyn(PubMsgType.DoEventCommon, new do_event_info { do_event = eventtype.event_ext, event_ext_name = "aigc-server-success", subscriber_data = new object[] { rst, rst_success, ginfo } });//不等待，尽快返回，否则还未通知，socket就会断连接
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                    else if (type == 66)
                                                    {
                                                        Loger.info("socket", "收到服务器数据（用户上传图片成功）): " + msg);
                                                        bool ok = (bool)rstinfo.arguments[0].success;
                                                        if (ok)
                                                        {
                                                            // msgType 66, logged as a user upload, stores the
                                                            // task id and uploaded URL under fixed keys in
                                                            // GlobalInfo.key_val_dict before notifying
                                                            // user-upload-done. A subscriber can therefore read
                                                            // them from either place. A false success drops the
                                                            // record.
                                                            string url = (string)rstinfo.arguments[0].data.url;
                                                            GlobalInfo.key_val_dict["uploadinfo-taskuid"] = taskUid;
                                                            GlobalInfo.key_val_dict["uploadinfo-url"] = url;
                                                            MsgManager.PublishMsgToSubscriber_NoWait("user-upload-done", taskUid, url);
                                                        }
                                                    }
                                                    else if (type == 65)
                                                    {
                                                        Loger.info("socket", "收到服务器数据（用户上传多图片成功）): " + msg);
                                                        // msgType 65 needs success plus a non-empty data
                                                        // array. Its entries are joined with commas into one
                                                        // string, which is stored under the same keys as a
                                                        // single upload. Example: data [u1, u2] gives u1,u2.
                                                        bool ok = (bool)rstinfo.arguments[0].success && rstinfo.arguments[0].data != null && rstinfo.arguments[0].data.Count > 0;
                                                        if (ok)
                                                        {
                                                            var imgLen = rstinfo.arguments[0].data.Count;
                                                            List<string> urls_lst = new List<string>();
                                                            for (int i = 0; i < imgLen; i++)
                                                            {
                                                                urls_lst.Add((string)rstinfo.arguments[0].data[i]);
                                                            }
                                                            string url = string.Join(",", urls_lst);
                                                            GlobalInfo.key_val_dict["uploadinfo-taskuid"] = taskUid;
                                                            GlobalInfo.key_val_dict["uploadinfo-url"] = url;
                                                            MsgManager.PublishMsgToSubscriber_NoWait("user-upload-done", taskUid, url);
                                                        }
                                                    }
                                                    else if (type >= 1001 && type <= 1003 || type == 1004)
                                                    {
                                                        Loger.info("socket", "收到服务器数据（上报日志）): " + msg);
                                                        // Page_About.log_upload_going gates log uploads:
                                                        // while it is true, a new order is refused with a
                                                        // message box. It is set to true here, before the
                                                        // upload starts on another thread.
                                                        if (Pages.Page_About.log_upload_going == true)
                                                        {
                                                            MessageBoxExt.Show(PepeLang.trans_fmt("日志已经在上传中，因此不对收到的 日志上报 指令 进行执行：{0}", type));
                                                            continue;
                                                        }
                                                        // msgTypes 1001 to 1004 order a log upload, and the
                                                        // type minus 1001 gives the index passed to
                                                        // do_upload_log, from 0 to 3. Example: 1003 gives 2.
                                                        int upload_time_type_idx = type - 1001;
                                                        Pages.Page_About.log_upload_going = true;
                                                        // The upload runs on a pool thread through
                                                        // Task.Run, so the receive loop is not blocked.
                                                        // Nothing waits for it or looks at its result.
                                                        Task.Run(new Action(() =>
                                                        {
                                                            string uploadMsg = "";
                                                            Pages.Page_About.do_upload_log(upload_time_type_idx, out uploadMsg, true);
                                                        }));
                                                    }
                                                    else if (type == 2001)
                                                    {
                                                        Loger.info("socket", "收到服务器数据（NFC确认成功）): " + msg);
                                                        // msgType 2001, logged as an NFC confirmation, is
                                                        // forwarded as the nfc-auth-success event with no
                                                        // further checks.
                                                        MsgManager.PublishMsg(PubMsgType.DoEventCommon, "nfc-auth-success");
                                                    }
                                                    else
                                                    {
                                                        // Any other record containing the text
                                                        // "success":false triggers a relogin. The test runs
                                                        // on the raw JSON text, so it matches only that
                                                        // exact spelling, with no space after the colon.
                                                        if (msg.Contains("\"success\":false"))
                                                        {
                                                            Loger.info("socket", "收到服务器数据（控制命令）)-error: " + msg);
                                                            needRelogin = true;
                                                            break;
                                                        }
                                                        if (!msg.Contains("commandType")) continue;
                                                        Loger.info("socket", "收到服务器数据（控制命令）): " + msg);
                                                        // Records without the text commandType were skipped
                                                        // above. For the rest, data.commandType 2 publishes
                                                        // update_resource_from_plat, 1 runs the Windows
                                                        // shutdown command with /r /t 0 to restart at once,
                                                        // and 0 runs it with /s /t 0 to power off at once;
                                                        // other values do nothing.
                                                        int cmdType = (int)rstinfo.arguments[0].data.commandType;
                                                        switch (cmdType)
                                                        {
                                                            case 2:
                                                                MsgManager.PublishMsgAsyn(PubMsgType.DoEventCommon, new do_event_info { do_event = eventtype.event_ext, event_ext_name = "update_resource_from_plat" });
                                                                break;
                                                            case 1:
                                                                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                                                                {
                                                                    FileName = "shutdown",
                                                                    Arguments = "/r /t 0",
                                                                    WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden,
                                                                    CreateNoWindow = true,
                                                                    UseShellExecute = false
                                                                });
                                                                break;
                                                            case 0:
                                                                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo { FileName = "shutdown", Arguments = "/s /t 0", WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden, CreateNoWindow = true, UseShellExecute = false });
                                                                break;
                                                        }
                                                    }
                                                }
                                                // Carries the relogin request out of the record
                                                // loop. The break is inside the try, so the finally
                                                // still runs its sends and its next receive first,
                                                // and the relogin happens only after that receive
                                                // returns.
                                                if (needRelogin)
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        catch (Exception e2)
                                        {
                                            // Exception details are logged only when a file named
                                            // test.socket exists in the application base
                                            // directory; the same check gates the other diagnostic
                                            // logs in this method. After a failed record the
                                            // finally still sends and receives as usual.
                                            if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "test.socket"))
                                            {
                                                Loger.info("socket", e2);
                                            }

                                            await Task.Delay(1000);
                                        }
                                        finally
                                        {
                                            // 在循环的每次迭代结束时，如果有数据需要发送且连接可用，尝试发送（独立try-catch避免影响主循环）
                                            try
                                            {
                                                // The status flush decides under
                                                // lock_send_device_status and sends outside it.
                                                // is_sending_device_status is set while still inside
                                                // the lock, so any other code that takes the lock
                                                // sees the flag and does not send the same payload
                                                // in parallel.
                                                bool shouldSend = false;
                                                byte[] dataToSend = null;

                                                lock (lock_send_device_status)
                                                {
                                                    if (is_sending_device_status)
                                                    {
                                                        shouldSend = false;
                                                    }
                                                    else
                                                    {
                                                        // Nothing is sent unless a report is pending, its
                                                        // bytes exist and the socket is open. This runs once
                                                        // per received message, so a pending status waits
                                                        // for the next incoming message unless another
                                                        // sender pushes it first.
                                                        if (need_report_device_status && bytes_report_device_status != null)
                                                        {
                                                            // 检查连接是否可用
                                                            if (client != null && client.State == WebSocketState.Open)
                                                            {
                                                                // 立即标记为发送中，防止并发发送
                                                                is_sending_device_status = true;
                                                                shouldSend = true;
                                                                // 复制数据引用，因为bytes_report_device_status可能会被其他线程修改
                                                                dataToSend = bytes_report_device_status;
                                                            }
                                                            else
                                                            {
                                                                if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "test.socket"))
                                                                {
                                                                    Loger.info("socket", "设备状态上报失败：WebSocket连接未打开");
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                                if (shouldSend && dataToSend != null)
                                                {
                                                    // 使用信号量加锁，确保同一时刻只有一个线程执行WebSocket发送操作
                                                    await semaphore_send_all.WaitAsync();
                                                    // The state is checked again after the semaphore
                                                    // wait, because the connection may have closed or
                                                    // been replaced while this send was queued.
                                                    try
                                                    {
                                                        WebSocket currentClient = null;
                                                        try
                                                        {
                                                            currentClient = client;
                                                            if (currentClient != null && currentClient.State == WebSocketState.Open)
                                                            {
                                                                // The send is given three seconds. A timeout throws
                                                                // OperationCanceledException, which skips the
                                                                // success block and is counted in the catch below.
                                                                // Other exceptions besides ObjectDisposedException
                                                                // also reach the outer catches, after the finally
                                                                // has released the semaphore.
                                                                using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(3)))
                                                                {
                                                                    await currentClient.SendAsync(
                                                                        new ArraySegment<byte>(dataToSend),
                                                                        WebSocketMessageType.Text,
                                                                        true,
                                                                        cts.Token);

                                                                    // Success clears the pending flag, resets the
                                                                    // failure count, stamps last_send_device_status_time
                                                                    // and clears the sending flag, all under the same
                                                                    // lock used for the decision above.
                                                                    lock (lock_send_device_status)
                                                                    {
                                                                        need_report_device_status = false;//可以直到发送完毕，才设置为不需要发送了
                                                                        device_status_send_fail_count = 0;
                                                                        last_send_device_status_time = DateTime.Now;
                                                                        is_sending_device_status = false;// 发送成功，重置发送标志
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // When the socket closed between the decision and
                                                                // the send, only the sending flag is cleared, so the
                                                                // report stays pending for a later pass.
                                                                lock (lock_send_device_status)
                                                                {
                                                                    is_sending_device_status = false;// 连接不可用，重置发送标志
                                                                }
                                                            }
                                                            currentClient = null;
                                                        }
                                                        catch (ObjectDisposedException)
                                                        {
                                                            // 对象已释放，安全忽略
                                                            lock (lock_send_device_status)
                                                            {
                                                                is_sending_device_status = false;// 对象已释放，重置发送标志
                                                            }
                                                        }
                                                    }
                                                    finally
                                                    {
                                                        semaphore_send_all.Release();
                                                    }
                                                }
                                            }
                                            catch (OperationCanceledException)
                                            {
                                                // Each failure path adds one to
                                                // device_status_send_fail_count, stamps
                                                // last_send_device_status_time and clears
                                                // is_sending_device_status. Clearing that flag lets
                                                // a later pass try again, and
                                                // need_report_device_status stays set, so the same
                                                // report remains queued.
                                                lock (lock_send_device_status)
                                                {
                                                    Loger.error("socket: 发送设备状态超时（3秒）");
                                                    device_status_send_fail_count++;
                                                    last_send_device_status_time = DateTime.Now;
                                                    is_sending_device_status = false;// 发送失败，重置发送标志
                                                }
                                            }
                                            catch (ObjectDisposedException)
                                            {
                                                lock (lock_send_device_status)
                                                {
                                                    Loger.error("socket: 发送设备状态时 WebSocket 对象已释放");
                                                    device_status_send_fail_count++;
                                                    last_send_device_status_time = DateTime.Now;
                                                    is_sending_device_status = false;// 发送失败，重置发送标志
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                lock (lock_send_device_status)
                                                {
                                                    Loger.error($"socket: 发送设备状态异常 - {ex}");
                                                    device_status_send_fail_count++;
                                                    last_send_device_status_time = DateTime.Now;
                                                    is_sending_device_status = false;// 发送失败，重置发送标志
                                                }
                                                if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "test.socket"))
                                                {
                                                    Loger.info("socket", ex);
                                                }
                                            }

                                            // 心跳发送
                                            try
                                            {
                                                // The heartbeat flush mirrors the status flush with
                                                // its own lock, flags and counters, except that a
                                                // closed socket is not logged. It runs after the
                                                // status send, so both can go out in the same pass,
                                                // one after the other through the semaphore.
                                                bool shouldSend = false;
                                                byte[] dataToSend = null;

                                                lock (lock_send_heatbeat)
                                                {
                                                    if (is_sending_heatbeat)
                                                    {
                                                        shouldSend = false;
                                                    }
                                                    else
                                                    {
                                                        if (need_report_heatbeat && bytes_report_heatbeat != null)
                                                        {
                                                            if (client != null && client.State == WebSocketState.Open)
                                                            {
                                                                is_sending_heatbeat = true;
                                                                shouldSend = true;
                                                                dataToSend = bytes_report_heatbeat;
                                                            }
                                                        }
                                                    }
                                                }

                                                if (shouldSend && dataToSend != null)
                                                {
                                                    await semaphore_send_all.WaitAsync();
                                                    try
                                                    {
                                                        WebSocket currentClient = null;
                                                        try
                                                        {
                                                            currentClient = client;
                                                            if (currentClient != null && currentClient.State == WebSocketState.Open)
                                                            {
                                                                using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(3)))
                                                                {
                                                                    await currentClient.SendAsync(
                                                                        new ArraySegment<byte>(dataToSend),
                                                                        WebSocketMessageType.Text,
                                                                        true,
                                                                        cts.Token);

                                                                    lock (lock_send_heatbeat)
                                                                    {
                                                                        // last_send_heatbeat_time is stamped on success and
                                                                        // also in each failure catch below, so it marks the
                                                                        // last send that finished, whether or not it
                                                                        // succeeded.
                                                                        need_report_heatbeat = false;
                                                                        heatbeat_send_fail_count = 0;
                                                                        last_send_heatbeat_time = DateTime.Now;//发送成功才更新最近上报时间
                                                                        is_sending_heatbeat = false;
                                                                    }
                                                                }
                                                            }
                                                            else
                                                            {
                                                                lock (lock_send_heatbeat)
                                                                {
                                                                    is_sending_heatbeat = false;
                                                                }
                                                            }
                                                            currentClient = null;
                                                        }
                                                        catch (ObjectDisposedException)
                                                        {
                                                            lock (lock_send_heatbeat)
                                                            {
                                                                is_sending_heatbeat = false;
                                                            }
                                                        }
                                                    }
                                                    finally
                                                    {
                                                        semaphore_send_all.Release();
                                                    }
                                                }
                                            }
                                            catch (OperationCanceledException)
                                            {
                                                // A heartbeat that timed out or failed keeps
                                                // need_report_heatbeat set and adds one to
                                                // heatbeat_send_fail_count.
                                                lock (lock_send_heatbeat)
                                                {
                                                    Loger.error("socket: 发送心跳超时（3秒）");
                                                    heatbeat_send_fail_count++;
                                                    last_send_heatbeat_time = DateTime.Now;
                                                    is_sending_heatbeat = false;
                                                }
                                            }
                                            catch (ObjectDisposedException)
                                            {
                                                lock (lock_send_heatbeat)
                                                {
                                                    Loger.error("socket: 发送心跳时 WebSocket 对象已释放");
                                                    heatbeat_send_fail_count++;
                                                    last_send_heatbeat_time = DateTime.Now;
                                                    is_sending_heatbeat = false;
                                                }
                                            }
                                            catch (Exception ex)
                                            {
                                                lock (lock_send_heatbeat)
                                                {
                                                    Loger.error($"socket: 发送心跳异常 - {ex}");
                                                    heatbeat_send_fail_count++;
                                                    last_send_heatbeat_time = DateTime.Now;
                                                    is_sending_heatbeat = false;
                                                }
                                                if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "test.socket"))
                                                {
                                                    Loger.info("socket", ex);
                                                }
                                            }

                                            // 接收新的消息 - 这个try-catch必须确保循环能够继续
                                            try
                                            {
                                                // The wait of socket_data_receive_inteval_millsec
                                                // comes before each receive, so it spaces out
                                                // passes. The receive itself has no timeout and
                                                // waits until the server sends something or the
                                                // socket fails.
                                                await Task.Delay(socket_data_receive_inteval_millsec);
                                                // The buffer returned here may be larger than the
                                                // one passed in, and it is kept for the receives
                                                // that follow.
                                                var received = await ReceiveWholeMessageAsync(client, buffer);
                                                result = received.Item1;
                                                buffer = received.Item2;
                                                if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "test.socket"))
                                                {
                                                    Loger.info("socket", "成功接收：" + buffer.Length);
                                                }
                                                LastHeatTime = DateTime.Now;
                                            }
                                            catch (Exception er)
                                            {
                                                // Clearing loop_in_once_conn makes the while exit
                                                // after this finally. The connection then closes
                                                // through the using, and the outer loop negotiates
                                                // again without any delay.
                                                loop_in_once_conn = false;//跳出该次连接的循环
                                                if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "test.socket"))
                                                {
                                                    Loger.info("socket", "socket接收异常，准备重新连接:" + er?.ToString());
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (Exception ee)
                                {
                                    // Errors during connect, handshake, login or the first receive
                                    // land here and wait one second; most failures later in the
                                    // loop are caught inside it instead.
                                    if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "test.socket"))
                                    {
                                        Loger.info("socket", ee);
                                    }
                                    await Task.Delay(1000);// 延时 1秒后，重试
                                }
                                // Reached after every connection ends, normally or not, just
                                // before the using disposes the socket.
                                Loger.info("socket", "连接主动或被动关闭，准备重新连接");
                            }
                            // client is cleared only after disposal, so between the two steps the
                            // field still points at the disposed socket.
                            client = null;
                        }
                        catch (Exception exconn)
                        {
                            if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "test.socket"))
                            {
                                Loger.info("socket", exconn);
                            }
                            // Failures outside the inner try, such as creating or disposing the
                            // socket, wait one second here before the next negotiate.
                            await Task.Delay(1000);// 延时 1秒后，重试
                        }
                    }
                    else
                    {
                        // A non-success negotiate status is retried after one second, with no
                        // limit on the number of attempts.
                        if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "test.socket"))
                        {
                            Loger.info("socket", "Negotiate请求失败: " + negotiateResponse.StatusCode);
                        }
                        await Task.Delay(1000);// 延时 1秒后，重试
                    }
                }
                catch (Exception ex)
                {
                    if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + "test.socket"))
                    {
                        Loger.info("socket", "WebSocket连接错误: " + ex);
                    }
                    await Task.Delay(1000);// 延时 1秒后，重试
                }
            }
        }

        /// <summary>
        /// Reads one complete WebSocket message into buffer, growing it as needed. It returns a
        /// result whose Count is the total length across all fragments, together with the buffer
        /// that now holds the message. The caller must keep the returned array, because
        /// Array.Resize creates a new one and the array passed in is not updated.
        /// </summary>
        private static async Task<Tuple<WebSocketReceiveResult, byte[]>> ReceiveWholeMessageAsync(WebSocket ws, byte[] buffer)
        {
            WebSocketReceiveResult r = await ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
            // Example with a 4096-byte buffer and a 10000-byte message: a first read of 4096 fills
            // it, so it doubles to 8192. The next read brings the total to 8192, so it doubles to
            // 16384. A final read of 1808 with EndOfMessage gives a total of 10000.
            int total = r.Count;
            // The loop stops at the end of the message or when a close frame arrives. A close in
            // mid-message returns what was read so far with CloseStatus set, and the caller checks
            // CloseStatus first.
            while (!r.EndOfMessage && !r.CloseStatus.HasValue)
            {
                // The buffer grows only when it is completely full. A short read leaves room, and
                // the next read continues at offset total, so the fragments are packed one after
                // another.
                if (total == buffer.Length)
                {
                    Array.Resize(ref buffer, buffer.Length * 2);
                }
                r = await ws.ReceiveAsync(new ArraySegment<byte>(buffer, total, buffer.Length - total), CancellationToken.None);
                total += r.Count;
            }
            // A new WebSocketReceiveResult is built so that Count reports the joined length rather
            // than the last fragment's. The message type, end flag and close details come from the
            // last read.
            return Tuple.Create(new WebSocketReceiveResult(total, r.MessageType, r.EndOfMessage, r.CloseStatus, r.CloseStatusDescription), buffer);
        }
    }
}
