/*
 * Runs a blocking authorization round for the current photo group. wait asks the platform for an
 * auth request id, then polls a query URL built from that id until it reports success, a
 * configured timeout passes, or the round is cancelled. Cancelling goes through the shared static
 * query_auth_enable flag: wait sets it to true on entry, and the "home" and "cancel-curr-phogroup"
 * messages clear it once InitEvent has subscribed to them. A successful round marks the group as
 * printable in groupid_canprint_dict and runs the caller's success action, and each outcome is
 * published to the UI through MsgManager.
 */
namespace PhotoApp.Modules
{
    using System.Net.Http;
    using System.Net.Sockets;
    using System.Threading;
    using System.Text.Json.Nodes;
    using System.Collections.Generic;
    using System.Reflection.Emit;

    using System.Runtime.InteropServices.ComTypes;
    using System;
    using System.Runtime.Serialization.Json;
    using System.Data;

    using System.Security.Policy;
    using System.Security.Cryptography;
    using System.Runtime.CompilerServices;
    using PhotoApp.UI;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;

    using Size = System.Windows.Size;
    using PhotoApp.Tool;
    using PhotoApp.Enums;

    internal class AuthApiHelper
    {       
        //默认值为false,查询中会是快速打开和快速关闭的，防止关闭或打开报错，目前是不管的，让它报错算了，确保不能开启才是关键，所以目前设定了先注销事件
        //为了提高响应速度，防止每次都固定等待1秒（硬编码的等待1秒），则提供一个开启，外部如果有操作，则取消这里的查询等待
        private static bool query_auth_enable = false;

        //查询结果，针对一个批次
        internal static Dictionary<string, bool> groupid_canprint_dict = new Dictionary<string, bool>();
        /// <summary>
        /// Without this subscription nothing clears query_auth_enable, so a pending wait could only
        /// end by success or timeout. Both messages route to the same handler, so returning home
        /// and abandoning the group stop a wait the same way.
        /// </summary>
        internal static void InitEvent()
        {
            //主界面跳中，为了安全考虑，直接关闭鉴权查询，按实际业务来说，返回主页，本身就意味着放弃了当前批次的照片
            MsgManager.AddActionToSubscriber("home", OnCancelCurrPhoGroup);
            MsgManager.AddActionToSubscriber("cancel-curr-phogroup", OnCancelCurrPhoGroup);
        }

        private static void OnCancelCurrPhoGroup()
        {
            query_auth_enable = false;
        }

        /// <summary>
        /// Blocks the calling thread for up to the timeout. Returns true only when a poll succeeds
        /// or the simulate flag is set. usermsg carries the text to show the user and is left empty
        /// when the wait was cancelled.
        /// </summary>
        internal static bool wait(do_event_info ev_info, Action actionSuccess, out string usermsg)
        {
            usermsg = "";
            string msg = "";

            //查询鉴权启用
            query_auth_enable = true;

            //获取当前批次
            string groupid = GlobalInfo.Instance.curr_group_uid;
            string apiUrl = "";
            string str_tmp_res = "";

            //请求得到验证请求的ID
            SecHelper.GetCommon(PlatHelper.url_thirdapi_ding_startd, groupid,out apiUrl);
            // Checked right after the start request because a cancel can arrive while that request
            // is in flight. The flag was set true just above, so only a cancel after that point
            // stops here.
            if (!query_auth_enable)
            {
                msg = "查询鉴权停止，用户放弃了等待！";
                MsgManager.PublishMsg(PubMsgType.Message, [LogMessageType.UI_Warning, msg]);
                //没有成功，直接返回
                return false;
            }
            Loger.info("请求鉴权收到回复：" + apiUrl);
            // apiUrl receives the reply body here; a blank reply means the start request returned
            // nothing to parse.
            if (string.IsNullOrWhiteSpace(apiUrl))
            {
                msg = "请求鉴权失败！";
                MsgManager.PublishMsg(PubMsgType.Message, [LogMessageType.UI_Error, msg]);
                usermsg = msg;
                //没有成功，直接返回
                return false;
            }

            //尝试解析返回的结果
            string str_id_auth = "";
            try
            {
                JsonNode node = JsonNode.Parse(apiUrl);
                JsonObject json = node.AsObject();

                // The reply must carry success as a bool, msg as a string and data as a string id.
                // A missing key or a wrong type throws, and the catch below then shows the raw
                // reply.
                bool bSuccess = json["success"].GetValue<bool>();
                string str_msg = json["msg"].GetValue<string>();
                str_id_auth = json["data"].GetValue<string>();

                if (!bSuccess)
                {
                    msg = "请求鉴权失败！！";
                    MsgManager.PublishMsg(PubMsgType.Message, [LogMessageType.UI_Error, msg]);
                    usermsg = msg;
                    //没有成功，直接返回
                    return false;
                }

                if (string.IsNullOrWhiteSpace(str_id_auth))
                {
                    msg = "请求鉴权ID无效！！";
                    MsgManager.PublishMsg(PubMsgType.Message, [LogMessageType.UI_Error, msg]);
                    usermsg = msg;
                    //没有成功，直接返回
                    return false;
                }
            }
            catch (Exception err)
            {
                Loger.error(err);
                msg = "请求鉴权异常！！" + apiUrl;
                MsgManager.PublishMsg(PubMsgType.Message, [LogMessageType.UI_Error, msg]);
                usermsg = msg;
                //没有成功，直接返回
                return false;
            }


            //服务系统开始监控这个鉴权事件（本客户端等待最多180秒）
            //在 此次 do_event 的超时时常之内循环查询
            DateTime ti_beg = DateTime.Now;
            // The auth id from the start reply is substituted into the configured query format
            // string.
            String apiUrlAuth = string.Format(PlatHelper.url_thirdapi_ding_startd_query, str_id_auth);
            bool bFlag = false;

            int iSpan = 180;
            try
            {
                // Reads type.serverTimeout from the platform data as a number of seconds. If any
                // step throws, iSpan stays at 180.
                iSpan = StaticTool.ValInt(StaticTool.GetPropertySafe(StaticTool.GetPropertySafe(DataCache.DataPlat, "type"), "serverTimeout").ToString());
            }
            catch (Exception err)
            {
                Loger.error("获取api授权超时时常遇到了异常：" + err);
            }

            // Reset before polling so a leftover "1" from an earlier round cannot make this round
            // succeed without a real query. Setting it to "1" during the loop forces success at
            // the next round.
            GlobalInfo.key_val_dict["simulate-auth-check-success"] = "0";

            msg = "鉴权验证进入等待中（" + iSpan.ToString() +"秒）...";
            MsgManager.PublishMsg(PubMsgType.Message, [LogMessageType.UI_Warning, msg]);
            // Each round sleeps up to 10 × 200 ms = 2 s before querying, so a 180 s timeout allows
            // at most about 90 queries. The deadline is tested only here, so the last round can
            // overrun it by the sleep plus the request time.
            while (DateTime.Now - ti_beg < TimeSpan.FromSeconds(iSpan))
            {
                //分10次sleep，减少外部需要退出的时候的等待时间
                for(int i = 0; i < 10; i++)
                {
                    if (!query_auth_enable)
                    {
                        break;
                    }
                    Thread.Sleep(200);
                }
                if (!query_auth_enable)
                {
                    break;
                }
   
                //有外部进行强制定义
                try
                {
                    if (StaticTool.Get(GlobalInfo.key_val_dict, "simulate-auth-check-success") == "1")
                    {
                        bFlag = true;
                        Loger.info("（模拟）查询鉴权成功了！！");
                        break;
                    }
                    str_tmp_res = "";
                    bool b = SecHelper.GetCommon(apiUrlAuth, groupid, out str_tmp_res);
                    Loger.info("查询鉴权：" + apiUrlAuth + " 的结果：" + str_tmp_res);
                    // An empty reply, success false, or any parse error moves on to the next
                    // round. Only a reply with success true reaches the break at the bottom.
                    if (string.IsNullOrEmpty(str_tmp_res))
                    {
                        continue;
                    }
                    JsonNode node = JsonNode.Parse(str_tmp_res);
                    JsonObject json = node.AsObject();

                    bool bSuccess = json["success"].GetValue<bool>();

                    if (bSuccess == false)
                    {
                        continue;
                    }
                    bFlag = true;
                    Loger.info("查询鉴权成功了！");                    

                }
                catch (Exception err)
                {
                    Loger.error(err);
                    //遇到了异常，就继续查询
                    continue;
                }
                break;
            }

            // Cancel is tested before bFlag. A cancel that arrives just after a successful poll
            // therefore still reports the wait as abandoned and returns false, without marking the
            // group printable.
            if (!query_auth_enable)
            {
                msg = "查询鉴权停止，用户放弃了等待！";
                MsgManager.PublishMsg(PubMsgType.Message, [LogMessageType.UI_Warning, msg]);
                usermsg = "";                    
                return false;
            }
            else if (!bFlag)
            {
                msg = "查询鉴权超时（超过了 " + iSpan.ToString() +" 秒）！！";
                MsgManager.PublishMsg(PubMsgType.Message, [LogMessageType.UI_Error, msg]);
                usermsg = msg;
                return false;
            }
            else
            {
                //设置当前批次可以打印
                groupid_canprint_dict[groupid] = true;

                msg = "鉴权成功啦！";
                usermsg = msg;
                MsgManager.PublishMsg(PubMsgType.Message, [LogMessageType.UI_OK, msg]);
                if (actionSuccess == null)
                {
                }
                else
                {
                    // Runs synchronously on the waiting thread, after the group is marked
                    // printable and before true is returned.
                    actionSuccess();
                }

                return true;
            }
        }

    }
}
