/*
 * Gates a user privacy consent step on the "enable_user_privacy" setting and runs it as a blocking
 * wait. wait_userprivacy opens "page-user-privacy", resets the shared flag under keytmp, then
 * polls every 100 ms. When the flag becomes "true" or "cancel" it records the outcome in
 * DataCache.EventResult, closes the page and returns.
 */
using System.Threading;
using PhotoApp.Tool;
using System;
using System.Net.Http;
using System.Windows.Interop;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Web.WebView2.Core;

namespace PhotoApp
{
	internal class UserPrivacyHelper
	{
		internal static List<uiitem_base> CheckUserPrivacyPage(List<uiitem_base> itemsinsolu)
		{
			
			// Only the exact setting "1" enables the step; otherwise the items pass through
			// untouched.
			if (!enable_userpri())
			{
				return itemsinsolu;
			}

			InitEvent();
			return itemsinsolu;
		}

		internal static void InitEvent()
		{
		}

		internal static bool enable_userpri()
		{
			return CfgHelper.GetCommonSetVal("enable_user_privacy", "") == "1";
		}

		internal static bool wait_userprivacy(do_event_info ev_info, out string msg)
		{
			msg = "";
			try
			{
				// The result key carries the event id, e.g. id 7 gives "event-excute-result-7".
				var evexcuteresult = "event-excute-result-" + ev_info.id;
				//跳转到用户授权同意中心
				UIHelper.GoToPage("page-user-privacy", 0);

				// Reset before polling so an answer left from an earlier run is not read as this
				// one.
				GlobalInfo.key_val_dict[keytmp] = "false";
				var keywait = "auth-check-btnstart-privacy-wait-" + Guid.NewGuid().ToString();
				DataCache.ClothData[keywait] = "1";
				// The loop runs while the unique wait key still reads "1"; if that entry changes,
				// it ends and returns false.
				while (StaticTool.ValStr(StaticTool.Get(DataCache.ClothData, keywait)) == "1")
				{
					// Blocks the calling thread, so this must not run on the UI thread.
					Thread.Sleep(100);
					if (StaticTool.ValStr(StaticTool.Get(GlobalInfo.key_val_dict, keytmp)).ToLower() == "true")
					{
						Loger.info("用户完成了隐私授权确认");
						DataCache.EventResult[evexcuteresult] = true;
						UIHelper.ClosePage("page-user-privacy", 0);
						msg = "隐私授权成功！";
						return true;
					}
					else if (StaticTool.ValStr(StaticTool.Get(GlobalInfo.key_val_dict, keytmp)).ToLower() == "cancel")
					{// 隐私授权被用户放弃
						Loger.info("用户放弃了隐私授权验证");
						DataCache.EventResult[evexcuteresult] = false;
						UIHelper.ClosePage("page-user-privacy", 0);
						msg = "";
						return false;
					}

				}

				Loger.info("用户放弃隐私授权");
				msg = "";
				return false;
			}
			catch (Exception ex)
			{
				Loger.error(ex);
				msg = "隐私授权发生了异常！";
				return false;
			}
		}

		/// <summary>
		/// Shared flag key: whatever handles the privacy page writes "true" or "cancel" here for
		/// the polling loop to see.
		/// </summary>
		internal static string keytmp = "finish-auth-startbtn-privacy";
	}
}
