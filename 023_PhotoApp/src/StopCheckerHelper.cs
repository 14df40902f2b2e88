/*
 * Provides gate checks that run before named UI steps: starting to draw, template-edit next,
 * choosing clothes, paying, and going back or home from the photo pages. Each check returns true
 * to let the event chain go on and false to stop it. Several checks read the shared
 * "curr_pay_by_ui" flag and ask the user through message boxes. The template-edit gate can block
 * while it polls for a second payment. Start-draw and route gates share web-view auth, which
 * clears "webvar_" keys before asking for auth and can skip asking when a pending start-route
 * grant or an authed group exists.
 */
using Camera_NET;
using Microsoft.Win32;
using NAudio.Wave;
using Newtonsoft.Json;
using PhotoApp.ModelsServer;
using PhotoApp.Tool;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Markup;

namespace PhotoApp
{
    class StopCheckerHelper
    {
        //各个事件回调函数的id检查，可返回true，返回false则中断事件继续
        internal static void InitEvent()
        {
            // Registers each checker under its event name with MsgManager; a false return stops
            // the rest of that event.
            MsgManager.SetActionToStopChecker("before-startdraw", Action_BeforeStartDraw);
            MsgManager.SetActionToStopChecker("before-tmplteditnext", Action_BeforeTmplteditnext);
            MsgManager.SetActionToStopChecker("before-choose-cloth-v2", Action_ChooseClothV2);
            MsgManager.SetActionToStopChecker("before-pay", Action_BeforePay);
            MsgManager.SetActionToStopChecker("before-pho-back", Action_BeforePhoBackUp);
            MsgManager.SetActionToStopChecker("before-pho-home", Action_BeforePhoBackHome);
            MsgManager.SetActionToStopChecker("before-pho-next", Action_BeforePhoNext);
            MsgManager.SetActionToStopChecker("before-phoedit-home", Action_BeforePhoEditHome);
        }
		
		/// <summary>
		/// True only when the global dictionary holds "curr_pay_by_ui" and its text is "true" in
		/// any letter case; a missing key counts as not paid.
		/// </summary>
		static bool curr_pay_by_ui()
		{
			if (GlobalInfo.key_val_dict.ContainsKey("curr_pay_by_ui") && StaticTool.ValStr(GlobalInfo.key_val_dict["curr_pay_by_ui"]).ToLower() == "true")
                    return true;
			return false;
		}
		
        static bool Action_BeforePhoNext(do_event_info ev, GlobalInfoInst glinfo)
        {
			return true;
        }
		
        static bool Action_BeforePhoBackUp(do_event_info ev, GlobalInfoInst glinfo)
        {
			// Once the style is paid, going back is always refused after an OK-only notice.
			if (!curr_pay_by_ui())
				return true;
				
			
			MessageBoxExt.Show("该风格已付款，无法返回选择风格！","", System.Windows.MessageBoxButton.OK);
			return false;
        }

        static bool Action_BeforePhoEditHome(do_event_info ev, GlobalInfoInst glinfo)
        {
            // The edit page and the photo page share one home check, so both ask the same
            // question.
            return Action_BeforeBackHome(ev,glinfo);
        }
        static bool Action_BeforePhoBackHome(do_event_info ev, GlobalInfoInst glinfo)
        {
            return Action_BeforeBackHome(ev,glinfo);
        }
        static bool Action_BeforeBackHome(do_event_info ev, GlobalInfoInst glinfo)
        {
			if (!curr_pay_by_ui())
				return true;
				
			
			// Any answer but Yes cancels going home; with no payment recorded, home is allowed
			// without a prompt.
			if(MessageBoxExt.Show("该风格已付款，返回首页将【放弃】本次购买的拍照，是否继续？","", System.Windows.MessageBoxButton.YesNo)!=MessageBoxResult.Yes)
				return false;
			
			
            return true;
        }

        static bool Action_BeforePay(do_event_info ev,GlobalInfoInst glinfo)
        {
			if (!curr_pay_by_ui())
				return true;
				
			
			// Asks for confirmation only when a payment is already recorded; any answer but Yes
			// stops the payment.
			if(MessageBoxExt.Show("该风格付款后将不可更换，是否继续付款？","", System.Windows.MessageBoxButton.YesNo)!=MessageBoxResult.Yes)
				return false;
            return true;
        }
        
		
        static bool Action_ChooseClothV2(do_event_info ev, GlobalInfoInst glinfo)
        {
            // With cloth choice v2 off, the check passes; otherwise it passes only if waiting for
            // the user's input returns true.
            bool enable_clothv2 = ChooseClothHelperV2.enable_clothv2();
            if (!enable_clothv2)
                return true;

            string resuslt_text;
            if (ChooseClothHelperV2.wait_userinput(ev, out resuslt_text) == false)
                return false;
            return true;
        }
        
		//防止后续事件继续执行,先判断能否跳转到下一页
        static bool Action_BeforeTmplteditnext(do_event_info ev,GlobalInfoInst glinfo)
        {
            // Blocks until any required payment is done; the background operation is queued only
            // after this gate passes.
            bool bb = wait_pay_afterai1(glinfo);
			if (bb == false)
			{
				return false;
			}

            BackgroundTaskManager_TemplateEditNext.AddOperateCache_TemplateEditNext(glinfo);
            return true;
        }


        //ai风格加工完成后，是否需要支付：返回false表示不可以继续到下一页，true表示可以继续到下一页
        static bool wait_pay_afterai1(GlobalInfoInst glinfo)
        {
            // Reads the style id from the instance's own dictionary, not from the global
            // dictionary that curr_pay_by_ui uses.
            var current_style_id = glinfo.key_val_dict["curr-ai-style-param-name"];

            // Payment is needed only for pay type 1 with a price above 0; the price is looked up
            // by the current photo type, not by the style id.
            if (DataCache.get_style_paytype(current_style_id) == 1 && DataCache.get_style_price(glinfo.curr_photype) > 0)
            {
                PrintFlowDiagnostics.Log("wait-after-ai-payment-enter", glinfo, "style="+current_style_id+",price="+ DataCache.get_style_price(glinfo.curr_photype));
                //需要支付才能继续：

                // 打开二次支付页
                // 等待支付完成或取消
                PrintFlowDiagnostics.LogUiSnapshot("wait-after-ai-payment-before-open-page", glinfo);
                // The flag is reset before the pay page opens, so a "true" left by an earlier
                // payment is not taken as this payment's result.
                glinfo.key_val_dict["pay2-done"] = "false";
                UI_INST.do_events(new do_event_info
                {
                    do_event = eventtype.add_page,
                    do_event_param = new param_info
                    {
                        target_uicode = "page-pay",
                    }
                });
                PrintFlowDiagnostics.LogUiSnapshot("wait-after-ai-payment-page-opened", glinfo, 100);

                TimeSpan timeout = TimeSpan.FromMinutes(15); // 设置支付等待的超时时间（可调整）
                DateTime start_pay_time = DateTime.Now;
                bool? start_pay_result = null;

                // Polls the flag every 500 ms on the calling thread for up to 15 minutes, about
                // 1800 checks; any value other than "true" or "cancel" keeps it waiting.
                while (DateTime.Now - start_pay_time < timeout)
                {
                    Thread.Sleep(500);

                    string _skv_str_lower = glinfo.key_val_dict["pay2-done"].ToLower();
                    if (_skv_str_lower == "true")
                    {
                        start_pay_result = true;
                        PrintFlowDiagnostics.Log("wait-after-ai-payment-observed-success", glinfo, "elapsedMs="+Math.Round((DateTime.Now - start_pay_time).TotalMilliseconds));
                        break;
                    }
                    else if (_skv_str_lower == "cancel")
                    {
                        start_pay_result = false;
                        PrintFlowDiagnostics.Log("wait-after-ai-payment-observed-cancel", glinfo, "elapsedMs="+Math.Round((DateTime.Now - start_pay_time).TotalMilliseconds));
                        break;
                    }
                }
                //result:
                if (start_pay_result == null)
                {
					// No result within the timeout is treated like a cancel, so the next page is
					// not opened.
					PrintFlowDiagnostics.Log("wait-after-ai-payment-timeout", glinfo);
					PrintFlowDiagnostics.LogUiSnapshot("wait-after-ai-payment-timeout", glinfo);
                    return false;
                }
                else if (start_pay_result == false) //支付失败应该返回 false
                {
					PrintFlowDiagnostics.LogUiSnapshot("wait-after-ai-payment-return-cancel", glinfo);
                    return false;
                }
                else
                {
					PrintFlowDiagnostics.LogUiSnapshot("wait-after-ai-payment-return-success", glinfo);
                    return true;
                }
            }
            else
                return true;
        }




        //调起网页鉴权模块
        static bool Check_WebViewAuthBeforeStartBtn()
        {
            // Auth is required only when the start button is locked and auth type is 5; in every
            // other case this returns true at once.
            bool need_lock = AuthHelper.enable_lock_startbtn();
            if (!need_lock)
                return true;
            int auth_type = AuthHelper.get_printAuthType();
            if (auth_type != 5)  //不是网页地址鉴权，此处直接可以开始创作
                return true;

            // A fresh event with a new GUID carries the parameters that are passed to wait_auth.
            do_event_info tip = new do_event_info()
            {
                id = Guid.NewGuid().ToString(),
                do_event_param = new param_info()
                {
                    val = "do-not-continue-if-not-success",
                    val_text = "startdraw-ready"
                }
            };
            bool bb = AuthHelper.wait_auth(tip);

            return bb;
        }

        internal static bool NeedWebViewAuthBeforeStartButtonEvents()
        {
            // The same condition that makes Check_WebViewAuthBeforeStartBtn do any work.
            return AuthHelper.enable_lock_startbtn() && AuthHelper.get_printAuthType() == 5;
        }

        internal static bool EnsureWebViewAuthBeforeStartButtonEvents()
        {
            if (!NeedWebViewAuthBeforeStartButtonEvents())
                return true;

            //清除webview中用以存储数据的变量（key以“webvar_”开头的变量）
            clear_webview_var();
            // Runs at the click entry, before the start-draw event chain; the result decides
            // whether that chain runs at all.
            Loger.info("[AuthWebView] 开始创作点击入口先执行鉴权，业务页面和相机事件尚未启动。");
            bool ok = Check_WebViewAuthBeforeStartBtn();
            Loger.info(ok ? "[AuthWebView] 点击入口鉴权通过，开始执行原有开始创作事件链。" : "[AuthWebView] 点击入口鉴权未通过，已取消原有开始创作事件链。");
            return ok;
        }

        //路由跳转前的补充闸门：开始按钮阶段已鉴权则消费一次性路由凭证放行
        internal static bool EnsureWebViewAuthBeforeRoute()
        {
            if (!AuthHelper.enable_lock_startbtn() || AuthHelper.get_printAuthType() != 5)
            {
                return true;
            }
            // A pending start-route grant, once consumed, lets this one route pass without asking
            // for auth again.
            if (AuthWebViewHelper.TryConsumePendingStartRouteGrant())
            {
                Loger.info("[AuthWebView] 已消费启动鉴权路由凭证，直接进入下一页。");
                return true;
            }
            string group_uid = GlobalInfo.Instance?.curr_group_uid;
            // A group already authed with a non-blank current auth uuid also passes.
            if (AuthWebViewHelper.IsGroupAuthed(group_uid) && !string.IsNullOrWhiteSpace(AuthWebViewHelper.GetCurrentAuthUuid()))
            {
                Loger.info("[AuthWebView] 开始按钮阶段已完成鉴权，路由闸门直接放行。groupUid=" + group_uid);
                return true;
            }
            Loger.info("[AuthWebView] 路由前补充鉴权，鉴权通过前不允许进入风格或拍照页。groupUid=" + group_uid);
            clear_webview_var();
            // Otherwise auth is asked for here; on success any pending start-route grant is
            // consumed, as in the first branch.
            bool ok = Check_WebViewAuthBeforeStartBtn();
            if (ok)
            {
                AuthWebViewHelper.TryConsumePendingStartRouteGrant();
            }
            return ok;
        }




        //清除由网页交互指令创建的设置变量
        static void clear_webview_var()
        {
            try
            {
                if (GlobalInfo.key_val_dict == null)
                    return;
                // The dictionary is locked while keys are removed, and the matching keys are
                // copied to a list first so the dictionary is not changed while it is being
                // enumerated.
                lock (GlobalInfo.key_val_dict)
                {
                    if (GlobalInfo.key_val_dict.Count == 0)
                        return;
                    var keys = GlobalInfo.key_val_dict.Keys.Where(a => a.StartsWith("webvar_")).ToList();
                    foreach (var k in keys)
                    {
                        GlobalInfo.key_val_dict.Remove(k);
                    }
                }
            }
            catch (Exception ax)
            {
                // Any failure is logged and swallowed, so clearing never stops the caller.
                Loger.error(ax);
            }
        }

        //防止后续事件继续执行
        static bool Action_BeforeStartDraw(do_event_info ev, GlobalInfoInst glinfo)
        {
            // Checks for a pending grant without consuming it; when one is present, the
            // click-entry auth result is reused instead of asking again.
            bool pre_auth_passed = AuthWebViewHelper.HasPendingStartRouteGrant();
            if (!pre_auth_passed)
            {
                clear_webview_var();
                if (!Check_WebViewAuthBeforeStartBtn())
                {
                    return false;
                }
            }
            else
            {
                Loger.info("[AuthWebView] before-startdraw 使用点击入口鉴权结果，不重复弹出鉴权页。");
            }

            // Camera, then privacy, run only after auth passes; the first failing check stops
            // start-draw.
            if (!Check_Camera())
            {
                return false;
            }

            if (!Check_UserPrivacy())
            {
                return false;
            }


            return true;
        }

        //如果启用了用户隐私内容，那么先弹出界面等待用户确认
        static bool Check_UserPrivacy()
        {
            // With user privacy off this passes; otherwise it passes only if wait_userprivacy
            // returns true.
            bool can = UserPrivacyHelper.enable_userpri();
            if (!can)
                return true;

            do_event_info ev = new do_event_info();
            string msg;
            bool b = UserPrivacyHelper.wait_userprivacy(ev, out msg);
            if (b == false)
                return false;
            return true;
        }

        //相机就绪才能开始创作，对于准直播模式（可以没连上相机），如果相机离线也需要弹出对话框
        static bool Check_Camera()
        {
            // Only the DSLR photo source is checked; other sources always pass.
            if (CfgHelper.PhoSourceType != (int)PhotoSourceCfgType.DSLR)
                return true;
            if (GlobalInfo.DeviceStatus_Camera_Live == false || GlobalInfo.DeviceStatus_Camera_Pho == false)
            {
                // A remote camera that is offline still passes as long as a remote device IP is
                // set.
                if (GlobalInfo.curr_localcfg.Camera_Type == Camera_Type.Remote) //远程播放相机，允许离线操作视频
                {
                    if (string.IsNullOrWhiteSpace(GlobalInfo.curr_localcfg.remote_device_ip) || string.IsNullOrWhiteSpace(GlobalInfo.curr_localcfg.remote_device_ip))
                    {
                        // The notice is queued for the UI with a delay of 50, so this method
                        // returns false without waiting for the dialog.
                        StaticTool.begin_do_ui_directly_into_uwpqueue(new Action(() =>
                        {
                            MessageBoxExt.Show(PepeLang.trans("相机未就绪，请先设置可用的相机") + "！");
                        }), 50);
                        return false;
                    }
                    return true;
                }
                else


                {
                    StaticTool.begin_do_ui_directly_into_uwpqueue(new Action(() =>
                    {
                        MessageBoxExt.Show(PepeLang.trans("相机未就绪，请先设置可用的相机") + "！");
                    }), 50);
                    return false;
                }
            }
            return true;
        }




        internal static void OnCurrentStyleConfirm(uiitem_base aistyle)
        {
            var left = 0;
            // Pay type 1 moves the animation target to left 100000, far past any screen width;
            // other styles are set back to 0.
            if (DataCache.get_style_paytype(aistyle.aistyle_id) == 1) //付费风格
                left = 100000;

            // After an 800 delay, the same value is written to left and left_init of both
            // background images: "100000,100000,100000,100000" for pay type 1 and "0,0,0,0"
            // otherwise; the uicode and property lists pair up by position.
            UI_INST.do_events(new List<do_event_info>
            {
                new do_event_info
                {
                    do_event = eventtype.set_item_property,
                    do_event_delay = 800,
                    do_event_param = new param_info
                    {
                        val_text = string.Format("{0},{0},{0},{0}", left),  //动画最终呈现位置
                        val_uicode = "img_real_1_background,img_real_1_background,img_real_1_background-copy,img_real_1_background-copy",  //动画目标元素
                        val = "left,left_init,left,left_init",  //动画目标元素属性
                        val_api_param =  "col-col-set" //动画
                    }
                }
            });
        }


    }
}
