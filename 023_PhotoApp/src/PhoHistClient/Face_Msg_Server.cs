/*
 * Connects the main process to a separate face recognition process over shared memory and turns
 * its asynchronous replies into blocking request and response calls. Start creates one server
 * helper in GlobalInfo and routes each incoming message to action_when_receivemsg, which files the
 * reply text under its request id in request_msg_rst_dict. Each TellClient method checks that the
 * helper exists and that a "photo.face" process is running. It then puts an empty placeholder
 * under a new GUID, sends the task and polls the dictionary until a reply fills the placeholder or
 * a timeout passes. The outcome is never returned: it is written to GlobalInfo.key_val_dict under
 * an action key as "true..." or "failed:" plus a reason, so callers read it there after the call.
 * Start must succeed first; otherwise every TellClient call records a startup failure.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;

namespace PhotoApp.PhoHistClient
{
    /// <summary>
    /// 为<see cref="PhotoApp.Pages.Win_UserAuthFace"/>提供sharemem交互管道
    /// </summary>
    public class Face_Msg_Server
    {
        /// <summary>
        /// Builds the helper only when none exists, so repeated calls are harmless;
        /// force_start_procee is passed through to CheckProcessorValid.
        /// </summary>
        public static void Start(bool force_start_procee = false)
        {
            if (GlobalInfo.ShareMemHelperFace_Server == null)
            {
                try
                {
                    GlobalInfo.ShareMemHelperFace_Server = new Face_ShareMemHelper_Server();
                    GlobalInfo.ShareMemHelperFace_Server.OnReceiveClientMsg = action_when_receivemsg;
                    GlobalInfo.ShareMemHelperFace_Server.StartTimer_ReadFromClient();
                    GlobalInfo.ShareMemHelperFace_Server.CheckProcessorValid(force_start_procee);
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                    // Any setup exception leaves the field null, so a later Start retries and the
                    // TellClient methods report that the service did not start.
                    GlobalInfo.ShareMemHelperFace_Server = null;
                }
            }
        }

        /// <summary>
        /// Pending replies keyed by request GUID; an empty string means still waiting, and the
        /// waiting method removes its entry once it has read the reply or given up.
        /// </summary>
        static ConcurrentDictionary<string, string> request_msg_rst_dict = new();

        /// <summary>
        /// A reply is a UTF-8 JSON array: slot 1 holds the request id and slot 2 the result JSON as
        /// text; a short or malformed array throws and is only logged.
        /// </summary>
        private static void action_when_receivemsg(byte[] msgBs)
        {
            if (GlobalInfo.ShareMemHelperFace_Server == null)
                return;
            try
            {
                var tempSettings = new JsonSerializerSettings
                {
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                };

                var json = System.Text.Encoding.UTF8.GetString(msgBs);
                var arr = JsonConvert.DeserializeObject<object[]>(json, tempSettings);

                var val_subject = StaticTool.ValStr(arr[0]);
                var msgReqId = StaticTool.ValStr(arr[1]);
                var msgrst = StaticTool.ValStr(arr[2]);

                // Overwriting the empty placeholder with the reply text is what ends the polling
                // loop in the matching TellClient method.
                request_msg_rst_dict.AddOrUpdate(msgReqId, msgrst, (key, oldValue) => msgrst);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// General request that sends [msgkey, request id, inputVal] and stores the outcome under
        /// msgkey; msguser only appears in the timeout text.
        /// </summary>
        internal static void TellClient_MsgCommon(string msgkey, string msguser, string inputVal)
        {
            var actionkey = msgkey;
            var rstVal = "failed:";
            if (GlobalInfo.ShareMemHelperFace_Server == null)
            {
                rstVal += "人脸识别服务启动失败！";
                GlobalInfo.key_val_dict[actionkey] = rstVal;
                return;
            }
            // No face process running means a failure is recorded at once and nothing is sent.
            var processes = Process.GetProcessesByName("photo.face");
            if (processes.Length == 0)
            {

                rstVal += "人脸识别组件缺失，软件安装不完整！";
                GlobalInfo.key_val_dict[actionkey] = rstVal;
                return;
            }
            var mkey = Guid.NewGuid().ToString();
            // The placeholder goes in before sending, so even a very fast reply updates an
            // existing entry that the loop below can see.
            request_msg_rst_dict.TryAdd(mkey, string.Empty);
            GlobalInfo.ShareMemHelperFace_Server.SendTaskToClient(new object[] { msgkey, mkey, inputVal });
            // Blocks the calling thread for up to 3 seconds, checking every 100 ms (about 30
            // checks); a blank reply counts as not yet arrived.
            var timeout_sec = TimeSpan.FromSeconds(3);
            var time_from = DateTime.Now;
            while ((DateTime.Now - time_from) < timeout_sec)
            {
                Thread.Sleep(100);
                if (request_msg_rst_dict.TryGetValue(mkey, out var rst_tmp) && !string.IsNullOrWhiteSpace(rst_tmp))
                {
                    break;
                }
            }
            // Checked again after the loop because the loop also ends on timeout; the entry is
            // removed on every exit path so the table does not keep it.
            if (!request_msg_rst_dict.TryGetValue(mkey, out var msgrst) || string.IsNullOrWhiteSpace(msgrst))
            {
                request_msg_rst_dict.TryRemove(mkey, out var _);
                rstVal += $"等待{msguser}超时！";
                GlobalInfo.key_val_dict[actionkey] = rstVal;
                return;
            }
            try
            {
                // The reply must be an object with bool "result", string "msg" and string "value";
                // all three are read before branching, so a missing key throws even on failure.
                // Example: {"result":true,"msg":"","value":"7"} stores "true:7", and
                // {"result":false,"msg":"no face","value":""} stores "failed:no face".
                var msgrst_val = System.Text.Json.Nodes.JsonNode.Parse(msgrst);
                var val_obj = msgrst_val.AsObject();
                var success = val_obj["result"].GetValue<bool>();
                var msg = val_obj["msg"].GetValue<string>();
                var val = val_obj["value"].GetValue<string>();
                request_msg_rst_dict.TryRemove(mkey, out var _);

                if (success)
                {
                    GlobalInfo.key_val_dict[actionkey] = "true:" + val;
                    return;
                }
                rstVal += msg;
                GlobalInfo.key_val_dict[actionkey] = rstVal;
            }
            catch (Exception ex)
            {
                request_msg_rst_dict.TryRemove(mkey, out var _);
                Loger.error(ex);
                rstVal += "解析结果发生了异常！";
                GlobalInfo.key_val_dict[actionkey] = rstVal;
            }
        }

        /// <summary>
        /// Asks the face process to register a photo; the outcome goes under "regist-auth-face",
        /// and here the request id is sent in slot 2 after the photo.
        /// </summary>
        internal static void TellClient_RegistFace(string capture_pho_last)
        {
            var actionkey = "regist-auth-face";
            var rstVal = "failed:";
            if (GlobalInfo.ShareMemHelperFace_Server == null)
            {
                rstVal += "人脸识别服务启动失败！";
                GlobalInfo.key_val_dict[actionkey] = rstVal;
                return;
            }
            var processes = Process.GetProcessesByName("photo.face");
            if (processes.Length == 0)
            {

                rstVal += "人脸识别组件缺失，软件安装不完整！";
                GlobalInfo.key_val_dict[actionkey] = rstVal;
                return;
            }
            var mkey = Guid.NewGuid().ToString();
            request_msg_rst_dict.TryAdd(mkey, string.Empty);
            GlobalInfo.ShareMemHelperFace_Server.SendTaskToClient(new object[] { "request-rec-face-regist", capture_pho_last, mkey });
            var timeout_sec = TimeSpan.FromSeconds(3);
            var time_from = DateTime.Now;
            while ((DateTime.Now - time_from) < timeout_sec)
            {
                Thread.Sleep(100);
                if (request_msg_rst_dict.TryGetValue(mkey, out var rst_tmp) && !string.IsNullOrWhiteSpace(rst_tmp))
                {
                    break;
                }
            }
            if (!request_msg_rst_dict.TryGetValue(mkey, out var msgrst) || string.IsNullOrWhiteSpace(msgrst))
            {
                request_msg_rst_dict.TryRemove(mkey, out var _);
                rstVal += $"等待人脸注册超时！";
                GlobalInfo.key_val_dict[actionkey] = rstVal;
                return;
            }
            try
            {
                var msgrst_val = System.Text.Json.Nodes.JsonNode.Parse(msgrst);
                var val_obj = msgrst_val.AsObject();
                // Registration reply needs bool "exists" and string "msg"; exists true stores
                // plain "true", otherwise "failed:" plus msg.
                var exists = val_obj["exists"].GetValue<bool>();
                var msg = val_obj["msg"].GetValue<string>();
                request_msg_rst_dict.TryRemove(mkey, out var _);

                if (exists)
                {
                    GlobalInfo.key_val_dict[actionkey] = "true";
                    return;
                }
                rstVal += msg;
                GlobalInfo.key_val_dict[actionkey] = rstVal;
            }
            catch (Exception ex)
            {
                request_msg_rst_dict.TryRemove(mkey, out var _);
                Loger.error(ex);
                rstVal += "解析结果发生了异常！";
                GlobalInfo.key_val_dict[actionkey] = rstVal;
            }
        }

        /// <summary>
        /// Same protocol as registration, but it uses "finish-auth-face" and waits up to 5 seconds
        /// (about 50 checks).
        /// </summary>
        internal static void TellClient_CheckExists(string capture_pho_last)
        {
            var actionkey = "finish-auth-face";
            var rstVal = "failed:";
            if (GlobalInfo.ShareMemHelperFace_Server == null)
            {
                rstVal += "人脸识别服务启动失败！";
                GlobalInfo.key_val_dict[actionkey] = rstVal;
                return;
            }
            var processes = Process.GetProcessesByName("photo.face");
            if (processes.Length == 0)
            {

                rstVal += "人脸识别组件缺失，软件安装不完整！";
                GlobalInfo.key_val_dict[actionkey] = rstVal;
                return;
            }
            var mkey = Guid.NewGuid().ToString();
            request_msg_rst_dict.TryAdd(mkey, string.Empty);
            GlobalInfo.ShareMemHelperFace_Server.SendTaskToClient(new object[] { "request-rec-face-exists", capture_pho_last, mkey });
            var timeout_sec = TimeSpan.FromSeconds(5);
            var time_from = DateTime.Now;
            while ((DateTime.Now - time_from) < timeout_sec)
            {
                Thread.Sleep(100);
                if (request_msg_rst_dict.TryGetValue(mkey, out var rst_tmp) && !string.IsNullOrWhiteSpace(rst_tmp))
                {
                    break;
                }
            }
            if (!request_msg_rst_dict.TryGetValue(mkey, out var msgrst) || string.IsNullOrWhiteSpace(msgrst))
            {
                request_msg_rst_dict.TryRemove(mkey, out var _);
                rstVal += $"等待人脸检测超时！";
                GlobalInfo.key_val_dict[actionkey] = rstVal;
                return;
            }
            try
            {
                var msgrst_val = System.Text.Json.Nodes.JsonNode.Parse(msgrst);
                var val_obj = msgrst_val.AsObject();
                var exists = val_obj["exists"].GetValue<bool>();
                var msg = val_obj["msg"].GetValue<string>();
                request_msg_rst_dict.TryRemove(mkey, out var _);

                // The meaning is inverted from registration: exists false stores "true", while
                // exists true stores "failed:" plus msg.
                if (exists == false)
                {
                    GlobalInfo.key_val_dict[actionkey] = "true";
                    return;
                }
                rstVal += msg;
                GlobalInfo.key_val_dict[actionkey] = rstVal;
            }
            catch (Exception ex)
            {
                request_msg_rst_dict.TryRemove(mkey, out var _);
                Loger.error(ex);
                rstVal += "解析结果发生了异常！";
                GlobalInfo.key_val_dict[actionkey] = rstVal;
            }
        }
    }
}
