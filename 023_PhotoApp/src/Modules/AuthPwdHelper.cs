using System;
using System.Linq;
using System.Threading;
using PhotoApp.Enums;
using PhotoApp.Tool;

namespace PhotoApp.Modules
{
    /// <summary>
    /// 客户端密码/NFC卡号鉴权：等待用户在鉴权输入框（ele-auth-pwd, UC_AuthPwdInput）输入正确的密码
    /// （NFC 读卡器以键盘方式输入卡号）。输入框把结果写在 GlobalInfo.key_val_dict["finish-auth-startbtn"]：
    /// "true" 为通过，"cancel" 为取消。等待时长为平台设置 serverTimeout（秒）。
    /// </summary>
    internal class AuthPwdHelper
    {
        internal static bool wait(do_event_info ev_info, out string tip)
        {
            tip = "";
            string res_key = "event-excute-result-" + ev_info.id;
            // 清掉上一次的结果，避免上一次的通过带到本次
            GlobalInfo.key_val_dict["finish-auth-startbtn"] = "";
            //跳转到密码/NFC卡号鉴权页
            UIHelper.GoToPage("page-auth-pwd", 0);

            AuthHelper.set_auth_pwd_input();

            int iSpan = 180;
            try
            {
                iSpan = StaticTool.ValInt(StaticTool.GetPropertySafe(StaticTool.GetPropertySafe(DataCache.DataPlat, "type"), "serverTimeout").ToString());
            }
            catch (Exception err)
            {
                Loger.error("获取鉴权超时时常遇到了异常：" + err);
            }

            MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Warning, "鉴权验证进入等待中（" + iSpan + "秒）...");
            DateTime ti_beg = DateTime.Now;
            while (DateTime.Now - ti_beg < TimeSpan.FromSeconds(iSpan))
            {
                string res = StaticTool.ValStr(StaticTool.Get(GlobalInfo.key_val_dict, "finish-auth-startbtn"));
                if (res == "true")
                {
                    DataCache.EventResult[res_key] = true;
                    UIHelper.ClosePage("page-auth-pwd", 0);
                    return true;
                }
                if (res == "cancel")
                {
                    tip = "用户取消了鉴权！".trans();
                    DataCache.EventResult[res_key] = false;
                    UIHelper.ClosePage("page-auth-pwd", 0);
                    return false;
                }
                Thread.Sleep(200);
            }
            tip = "授权失败或超时，该页面即将退出！".trans();
            DataCache.EventResult[res_key] = false;
            UIHelper.ClosePage("page-auth-pwd", 0);
            return false;
        }
    }
}
