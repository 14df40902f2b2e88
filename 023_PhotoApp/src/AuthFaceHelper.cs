/*
 * Runs face commands against an external face service and blocks the calling thread until a reply
 * appears in a shared dictionary. Each method starts PhoHistClient.Face_Msg_Server, sends a
 * request, and then polls GlobalInfo.key_val_dict every 100 ms under a fixed key. The value it
 * looks for is "true", "cancel" or something beginning with "failed", which other code is expected
 * to write there. Outcomes are logged and published through MsgManager, and on the matched
 * branches they are recorded in DataCache.EventResult under an "event-excute-result-" id. A marker
 * entry is put in DataCache.ClothData before waiting, and in wait that marker also decides how
 * long the loop runs.
 */
using System;
using System.Linq;
using System.Windows;

namespace PhotoApp
{
    internal class AuthFaceHelper
    {
        /// <summary>
        /// Registers the face in the latest capture and waits up to 3 seconds for the reply. It
        /// returns true only when the key reads "true". On an exception msg gets an error text, on
        /// success a success text, and on every other path it is left empty.
        /// </summary>
        internal static bool regist_last_pho(out string msg)
        {
            msg = "";
            try
            {
                // The id comes from a fresh GUID rather than from the caller, so the EventResult
                // entry written here cannot be looked up by a caller-supplied id.
                string eventid = "event-excute-result-" + Guid.NewGuid().ToString();

                // Start and send run on a thread-pool task, so polling begins without waiting for
                // the request to go out; the photo path is GlobalInfo.capture_pho_last resolved to
                // an absolute path.
                Task.Run(new Action(() =>
                {
                    PhoHistClient.Face_Msg_Server.Start(false);
                    PhoHistClient.Face_Msg_Server.TellClient_RegistFace(FileNameHelper.absolutePath(FileNameHelper.GetFmtName(GlobalInfo.capture_pho_last, "")));
                }));

                //make key
                var key = "regist-auth-face";
                // Resetting the key to "false" means an earlier reply stored under the same key
                // does not match any branch below.
                GlobalInfo.key_val_dict[key] = "false";
                //wait
                var guid = "auth-regist-face-wait-" + Guid.NewGuid().ToString();
                DataCache.ClothData[guid] = "1"; //用于模态显示
                // The window is measured from here: 3 seconds with a 100 ms sleep per pass gives
                // about 30 checks.
                var reqtime = DateTime.Now;
                //set timeout
                while (DateTime.Now - reqtime < TimeSpan.FromSeconds(3))
                {
                    // The sleep comes before the checks, so the first reply can be seen 100 ms
                    // after the request at the earliest.
                    System.Threading.Thread.Sleep(100);

                    //user finished
                    if (StaticTool.ValStr(StaticTool.Get(GlobalInfo.key_val_dict, key)).ToLower() == "true")
                    {
                        Loger.info($"用户完成了人脸注册注册");
                        MsgManager.PublishMsg(Enums.PubMsgType.Message, Enums.LogMessageType.UI_OK, PepeLang.trans($"人脸注册成功"));
                        DataCache.EventResult[eventid] = true;
                        msg = "人脸注册成功！";
                        return true;
                    }
                    // The value is lowercased before comparing, so "Cancel" and "CANCEL" also end
                    // the wait.
                    if (StaticTool.ValStr(StaticTool.Get(GlobalInfo.key_val_dict, key)).ToLower() == "cancel")
                    {
                        Loger.info($"用户放弃了人脸注册验证");
                        MsgManager.PublishMsg(Enums.PubMsgType.Message, Enums.LogMessageType.UI_Warning, PepeLang.trans($"用户放弃了人脸注册"));
                        DataCache.EventResult[eventid] = false;
                        msg = "";
                        return false;
                    }

                    // This is a prefix test, so a reply like "failed:some reason" is caught here
                    // as well as a bare "failed".
                    if (StaticTool.ValStr(StaticTool.Get(GlobalInfo.key_val_dict, key)).ToLower().StartsWith("failed"))
                    {
                        Loger.info($"人脸注册验证失败");
                        MsgManager.PublishMsg(Enums.PubMsgType.Message, Enums.LogMessageType.UI_Error, PepeLang.trans($"人脸注册失败"));

                        var rsp_msg = StaticTool.ValStr(StaticTool.Get(GlobalInfo.key_val_dict, key)).ToLower().Split(':').LastOrDefault();

                        DataCache.EventResult[eventid] = false;
                        msg = "";
                        return false;
                    }
                }
                //time out
                Loger.info($"用户放弃人脸授权");
                // The timeout path returns false with an empty msg and writes no EventResult
                // entry.
                msg = "";
                return false;
            }
            catch (Exception ex)
            {
                // Any exception, including one from the dictionary reads in the loop, is logged
                // and turned into a false result.
                Loger.error(ex);
                msg = $"注册发生了异常！";
                return false;
            }
        }

        /// <summary>
        /// Sends "clear-auth-face" with no input and passes do_command_common's success flag and
        /// msg straight through; the returned value string is ignored.
        /// </summary>
        internal static bool clear_face_db(out string msg) 
        {
            msg = "";
            string valstr;
            return AuthFaceHelper.do_command_common($"clear-auth-face", "清空注册", "", out valstr,out msg);
        }

        /// <summary>
        /// Only the value string is used; the success flag is ignored. valstr holds text only when
        /// the reply starts with "true" and has a colon, e.g. "true:0.6" gives "0.6", which ValDb
        /// then converts.
        /// </summary>
        internal static double get_face_thereshold(out string msg)
        {
            msg = "";
            string valstr;
            AuthFaceHelper.do_command_common($"get-cfg-auth-face", "获取阈值", "", out valstr,out msg);
            return StaticTool.ValDb(valstr);
        }

        /// <summary>
        /// The threshold text is sent unchanged as the command input; any checking of the value is
        /// left to the receiving side.
        /// </summary>
        internal static bool set_face_thereshold(string threshhold, out string msg)
        {
            msg = "";
            string valstr;
            return AuthFaceHelper.do_command_common($"set-cfg-auth-face", "设置阈值", threshhold, out valstr,out msg);
        }

        /// <summary>
        /// Generic request and wait. msgkey is both the command name sent and the dictionary key
        /// polled, and msguser is the label used in every log and message. The key is not reset
        /// here, so whatever is already stored under msgkey is read on the first check. The wait
        /// lasts 5 seconds.
        /// </summary>
        internal static bool do_command_common(string msgkey,string msguser,string inputVal,out string valstr, out string msg)
        {
            valstr = "";
            msg = "";
            try
            {
                string eventid = "event-excute-result-" + Guid.NewGuid().ToString();

                // Start and send run on the calling thread, so their exceptions are caught below
                // and time spent sending comes before the 5-second window.
                PhoHistClient.Face_Msg_Server.Start(false);
                PhoHistClient.Face_Msg_Server.TellClient_MsgCommon(msgkey, msguser,inputVal);

                //make key
                var key = msgkey;
                //wait
                var guid_wait = "auth-regist-face-wait-" + Guid.NewGuid().ToString();
                DataCache.ClothData[guid_wait] = "1"; //用于模态显示
                var reqtime = DateTime.Now;
                //set timeout
                while (DateTime.Now - reqtime < TimeSpan.FromSeconds(5))
                {
                    System.Threading.Thread.Sleep(100);

                    // The value is read and lowercased once per pass, so every test sees the same
                    // snapshot, and valstr and msg carry lowercased text.
                    string rstval = StaticTool.ValStr(StaticTool.Get(GlobalInfo.key_val_dict, key)).ToLower();
                    //user finished
                    if (rstval.StartsWith("true"))
                    {
                        // Takes the part after the last colon: "true:0.75" gives "0.75",
                        // "true:a:b" gives "b", and a bare "true" gives "".
                        if (rstval.Contains(":")) valstr= rstval.Split(':').LastOrDefault();
                        else valstr = "";
                        Loger.info($"用户完成了:{msguser}:{valstr}");
                        MsgManager.PublishMsg(Enums.PubMsgType.Message, Enums.LogMessageType.UI_OK, $"{msguser}成功："+valstr);
                        DataCache.EventResult[eventid] = true;
                        msg = msguser+"成功！";
                        return true;
                    }
                    // This must match exactly; "cancel:x" matches no branch and the loop goes on
                    // until the timeout.
                    if (rstval == "cancel")
                    {
                        Loger.info($"用户放弃了{msguser}");
                        MsgManager.PublishMsg(Enums.PubMsgType.Message, Enums.LogMessageType.UI_Warning, PepeLang.trans($"用户放弃了{msguser}"));
                        DataCache.EventResult[eventid] = false;
                        msg = "";
                        return false;
                    }

                    if (rstval.StartsWith("failed"))
                    {
                        // "failed:no face" gives "no face", while a bare "failed" keeps the whole
                        // word. Unlike the other false paths, msg returns this text to the caller.
                        string rstmsg= rstval.Contains(":") ? rstval.Split(':').LastOrDefault() : rstval;
                        Loger.info($"{msguser}失败：{rstmsg}");
                        MsgManager.PublishMsg(Enums.PubMsgType.Message, Enums.LogMessageType.UI_Error, $"{msguser}失败："+ rstmsg);

                        DataCache.EventResult[eventid] = false;
                        msg = rstmsg;
                        return false;
                    }
                }
                //time out
                Loger.warn($"{msguser}超时，未在规定时间内收到响应");
                // On timeout msg is msguser with a timeout suffix, and no EventResult entry is
                // written.
                msg = msguser+"超时";
                return false;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                msg = msguser+$"发生了异常！";
                return false;
            }
        }

        /// <summary>
        /// Checks the latest capture against the face service. The result is stored under an id
        /// built from ev_info.id so the caller can find it. There is no time limit: the loop runs
        /// until a reply matches or the ClothData marker stops reading "1".
        /// </summary>
        internal static bool wait(do_event_info ev_info, out string msg)
        {
            msg = "";
            try
            {
                string eventid = "event-excute-result-" + ev_info.id;

                Task.Run(new Action(() =>
                {
                    PhoHistClient.Face_Msg_Server.Start(false);
                    PhoHistClient.Face_Msg_Server.TellClient_CheckExists(FileNameHelper.absolutePath(FileNameHelper.GetFmtName(GlobalInfo.capture_pho_last, "")));
                }));

                //make key
                var key = "finish-auth-face";
                // Resetting the key to "false" keeps an earlier reply from ending this wait at
                // once.
                GlobalInfo.key_val_dict[key] = "false";
                //wait
                var guid = "auth-check-face-wait-" + Guid.NewGuid().ToString();
                DataCache.ClothData[guid] = "1"; //用于模态显示

                // Only code that changes the marker entry for this guid can end the wait without a
                // reply; that path returns false with an empty msg.
                while (StaticTool.ValStr(StaticTool.Get(DataCache.ClothData, guid)) == "1")
                {
                    System.Threading.Thread.Sleep(100);

                    //user finished
                    if (StaticTool.ValStr(StaticTool.Get(GlobalInfo.key_val_dict, key)).ToLower() == "true")
                    {
                        Loger.info($"用户完成了人脸鉴权验证");
                        MsgManager.PublishMsg(Enums.PubMsgType.Message, Enums.LogMessageType.UI_OK, PepeLang.trans($"人脸鉴权成功"));
                        DataCache.EventResult[eventid] = true;
                        msg = "人脸鉴权成功！";
                        return true;
                    }
                    if (StaticTool.ValStr(StaticTool.Get(GlobalInfo.key_val_dict, key)).ToLower() == "cancel")
                    {
                        Loger.info($"用户放弃了人脸鉴权验证");
                        MsgManager.PublishMsg(Enums.PubMsgType.Message, Enums.LogMessageType.UI_Warning, PepeLang.trans($"用户放弃了人脸鉴权"));
                        DataCache.EventResult[eventid] = false;
                        msg = "";
                        return false;
                    }

                    if (StaticTool.ValStr(StaticTool.Get(GlobalInfo.key_val_dict, key)).ToLower().StartsWith("failed"))
                    {
                        Loger.info($"人脸鉴权验证失败");
                        MsgManager.PublishMsg(Enums.PubMsgType.Message, Enums.LogMessageType.UI_Error, PepeLang.trans($"人脸鉴权失败"));

                        // Takes the text after the last colon. A bare "failed" has no colon, so
                        // the whole word comes back and is shown in the box.
                        string rsp_msg = StaticTool.ValStr(StaticTool.Get(GlobalInfo.key_val_dict, key)).ToLower().Split(':').LastOrDefault();
                        if (!string.IsNullOrWhiteSpace(rsp_msg))
                        {
                            MessageBoxExt.Show(rsp_msg);
                        }

                        DataCache.EventResult[eventid] = false;
                        // After a failed check this fires the UI action named "pho-close" through
                        // UIHelper, in addition to returning false.
                        UIHelper.RefClick($"pho-close");
                        msg = "";
                        return false;
                    }
                }
                Loger.info($"用户放弃人脸授权");
                msg = "";
                return false;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                msg = $"鉴权发生了异常！";
                return false;
            }
        }
    }
}
