/*
 * Detects and announces payment success for the current pay task. Several sources call
 * PulishPaySuccess, which lets through one notification per task uid and publishes a message
 * chosen by the current style's pay type. StartQueryTickket cancels any running poll and starts a
 * thread-pool loop that queries the payment state about once a second for up to 30 minutes. The
 * loop stops on cancellation, on a change of task uid, or on success. InitEvent must run first so
 * that the cancel and home messages can stop the loop through the shared lock and token source.
 */
using System;
using System.Linq;

namespace PhotoApp.功能
{
	// on server side to send notification to device, let device to autoquery payresult
	internal class PayHelper
    {
		/// <summary>
		/// Guards both _queryCts and the check-and-set of each task's dedup flag.
		/// </summary>
		private static readonly object _queryLock = new object();
		/// <summary>
		/// Token source of the current poll loop; it is null when no loop has been started or after
		/// a cancel.
		/// </summary>
		private static System.Threading.CancellationTokenSource _queryCts;

		internal static void InitEvent()
		{
			MsgManager.AddActionToSubscriber("pay-sltstyles-success-afterai", AfterPayDoneAfterAi);
			MsgManager.AddActionToSubscriber("cancel-pay-query", OnCancelPayQuery);
			MsgManager.AddActionToSubscriber("home", OnHome);
		}

		private static void AfterPayDoneAfterAi()
		{
			PrintFlowDiagnostics.LogUiSnapshot("after-ai-payment-subscriber-before-pay2-done", GlobalInfo.Instance, 0);
			// Set when the after-AI success message arrives, which PulishPaySuccess publishes for
			// any non-zero pay type.
			GlobalInfo.key_val_dict["pay2-done"] = "true";
			PrintFlowDiagnostics.Log("after-ai-payment-subscriber-pay2-done-set", GlobalInfo.Instance, "pay2-done=true");
			PrintFlowDiagnostics.LogUiSnapshot("after-ai-payment-subscriber-after-pay2-done", GlobalInfo.Instance, 100);
		}

		private static void OnHome()
		{
			OnCancelPayQuery();
		}

		private static void OnCancelPayQuery()
		{
			CancelPayQuery();
		}

		/// <summary>
		/// Cancels, disposes and clears under the lock, so a repeated call finds null and returns
		/// at once. A failure to cancel is logged, and a failure to dispose is ignored.
		/// </summary>
		private static void CancelPayQuery()
		{
			lock (_queryLock)
			{
				if (_queryCts == null)
					return;

				try
				{
					_queryCts.Cancel();
				}
				catch (Exception ex)
				{
					Loger.info("取消主动查询付款线程时异常：" + ex.Message);
				}

				try
				{
					_queryCts.Dispose();
				}
				catch
				{
				}

				_queryCts = null;
			}
		}

		// here is 3 caller of this funtion
		// 边缘端： https://localhost:8801/api/printer/paydone/匹配编码/1/1
		// 互联网轮询： pay_poll.php
		// 这里轮询（没人回调）： 主动查询支付结果
		internal static void PulishPaySuccess(GlobalInfoInst ginfo, string taskUid)
		{
			// One flag per task, so taskUid "abc" gives key "paypublish-abc", and repeated notices
			// for that task share it.
			var dedup_key = "paypublish-" + taskUid;
			PrintFlowDiagnostics.Log("payment-success-publish-enter", ginfo, "taskUid=" + taskUid + ",payType=" + DataCache.get_style_paytype(ginfo.key_val_dict["curr-ai-style-param-name"]) + ",dedup=" + StaticTool.Get(ginfo.key_val_dict, dedup_key));

			lock (_queryLock)
			{
				// The check and the set run under one lock, so of concurrent callers for one task
				// only the first gets past.
				if (StaticTool.Get(ginfo.key_val_dict, dedup_key) == "1")
				{
					PrintFlowDiagnostics.Log("payment-success-duplicate-skipped", ginfo, "taskUid=" + taskUid);
					Loger.info("收到了重复的支付成功通知，跳过不处理：" + taskUid);
					return;
				}
				ginfo.key_val_dict[dedup_key] = "1";
			}
			//传统线下支付1和4:pay-sltstyles-success-afterai
			if (DataCache.get_style_paytype(ginfo.key_val_dict["curr-ai-style-param-name"]) == 0)
			{
				//传统支付，触发收款完成回调
				MsgManager.PublishMsgToSubscriber_NoWait("pay-sltstyles-success", taskUid);
			}
			else
			{
				//notify after-ai prepay qrcode is scanned by customer
				PrintFlowDiagnostics.LogUiSnapshot("before-publish-after-ai-payment-success", ginfo, 0);
				// Taken for every pay type except 0; AfterPayDoneAfterAi reacts by setting
				// pay2-done.
				MsgManager.PublishMsgToSubscriber_NoWait("pay-sltstyles-success-afterai", taskUid);
			}

			// The flag is already set under the lock together with the check above, so only one
			// caller arriving at the same time can pass it.
			ginfo.key_val_dict[dedup_key] = "1";
			PrintFlowDiagnostics.Log("payment-success-publish-exit", ginfo, "taskUid=" + taskUid + ",payType=" + DataCache.get_style_paytype(ginfo.key_val_dict["curr-ai-style-param-name"]));
		}

		internal static void StartQueryTickket(string payTicketCode)
		{
			PrintFlowDiagnostics.Log("payment-query-start", GlobalInfo.Instance, "ticket=" + payTicketCode);
			CancelPayQuery();
			System.Threading.CancellationToken token;
			lock (_queryLock)
			{
				_queryCts = new System.Threading.CancellationTokenSource();
				// The worker gets its own token copy, which it keeps using after CancelPayQuery
				// clears the field.
				token = _queryCts.Token;
			}
			System.Threading.ThreadPool.QueueUserWorkItem(_ => QueryTicketLoop(payTicketCode, token));
		}

		private static void QueryTicketLoop(string payTicketCode, System.Threading.CancellationToken token)
		{
			try
			{
				var api_query_alipaystate_fmt = PlatHelper.url_querypay;
				var api_query_alipaystate = String.Format(api_query_alipaystate_fmt, payTicketCode);

				var ginfo = GlobalInfo.Instance;

				// Captured once; the loop gives up when the global task uid no longer matches,
				// checked before and after each query.
				var taskuid = GlobalInfo.curr_pay_taskuid;
				// The first query comes about 3 s after start: 2 s here, then 1 s at the top of
				// the loop.
				if (WaitOrCancelled(2000, token))
				{
					Loger.info("主动查询付款已取消（初始等待）：" + payTicketCode);
					return;
				}
				var begin = DateTime.Now;
				while ((DateTime.Now - begin) < TimeSpan.FromMinutes(30))
				{
					if (token.IsCancellationRequested)
					{
						Loger.info("主动查询付款已取消：" + payTicketCode);
						return;
					}
					if (WaitOrCancelled(1000, token))
					{
						Loger.info("主动查询付款已取消（轮询等待）：" + payTicketCode);
						return;
					}
					if (taskuid != GlobalInfo.curr_pay_taskuid)
					{
						Loger.info("检测到任务id已改变为" + GlobalInfo.curr_pay_taskuid + "，放弃 主动查询 付款情况,跳过：" + taskuid);
						break;
					}
					if (!PlatHelper.GetCommonWithRetry(api_query_alipaystate, "",
						out string json, "主动查询付款结果", "", false) || string.IsNullOrWhiteSpace(json))
					{
						Loger.info("主动查询付款尚未成功：" + payTicketCode + ",收到json:" + json);
						// A failed or blank response is retried on the next pass, until the
						// 30-minute limit.
						continue;
					}
					if (taskuid != GlobalInfo.curr_pay_taskuid)
					{
						Loger.info("检测到任务id已改变为" + GlobalInfo.curr_pay_taskuid + "，放弃 主动查询 付款情况,跳过：" + taskuid);
						break;
					}

					// Lowercasing makes "Success":true match, but a space after the colon would
					// not.
					if (StaticTool.ValStr(json).ToLower().Contains("\"success\":true"))
					{
						// Cancellation may have come during the HTTP call, so it is checked again
						// before publishing.
						if (token.IsCancellationRequested)
						{
							Loger.info("主动查询到付款成功，但查询已取消，跳过发布：" + payTicketCode);
							return;
						}
						Loger.info("主动查询到付款成功了：" + payTicketCode + ",收到json:" + json);
						PrintFlowDiagnostics.Log("payment-success-source-query", ginfo, "ticket=" + payTicketCode + ",taskUid=" + taskuid);
						ginfo.curr_paydone_ticketcode = payTicketCode;
						PulishPaySuccess(ginfo, taskuid);
						break;
					}
				}
			}
			catch (OperationCanceledException)
			{
				Loger.info("主动查询付款线程已取消：" + payTicketCode);
			}
			catch (Exception ex)
			{
				Loger.info("主动查询付款线程异常：" + payTicketCode + "，" + ex.Message);
			}
		}

		private static bool WaitOrCancelled(int milliseconds, System.Threading.CancellationToken token)
		{
			if (token.IsCancellationRequested)
				return true;

			try
			{
				// WaitOne returns true when cancellation signals the handle and false when the
				// wait times out.
				return token.WaitHandle.WaitOne(milliseconds);
			}
			catch (ObjectDisposedException)
			{
				// A source already disposed by CancelPayQuery counts as cancelled.
				return true;
			}
		}


	}
}
