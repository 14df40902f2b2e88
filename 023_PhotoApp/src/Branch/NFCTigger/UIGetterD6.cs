/*
 * Listens on the shared message bus for a common event whose first parameter reads
 * "nfc-auth-success", then starts a photo session through the UI. It reports success and checks
 * that exactly one valid style exists. On the UI thread it stores the visible page's code and
 * fires the "events_after_click" reference event of "img-start-draw". Off the start page, it first
 * asks for a forced return home and waits one second. Call init to subscribe, and SubscribeRemove
 * with the same handler to stop.
 */
using System;
using System.Linq;

namespace PhotoApp.Branch.NFCTigger
{
    public class UIGetterD6 : System.IMsgManager
    {
        /// <summary>
        /// 初始化（在主窗体构造函数执行时执行）
        /// </summary>
        public void init()
        {
            // Registers the handler so that NFC results published as DoEventCommon reach this
            // class.
            System.MsgManager.SubscribeAdd(PhotoApp.Enums.PubMsgType.DoEventCommon,OnDoEventCommon);
        }

        public void SubscribeRemove()
        {
            System.MsgManager.SubscribeRemove(PhotoApp.Enums.PubMsgType.DoEventCommon, OnDoEventCommon);
        }

        private void OnDoEventCommon(object[] ps)
        {
            // A null or empty parameter array, or any other first value, is ignored without a
            // message.
            bool is_success = ps != null && ps.Length > 0 && StaticTool.ValStr(ps[0]) == "nfc-auth-success";
            if (is_success)
            {
                do_nfc_confirm_pageidx_startpho();
                
            }
        }

        /// <summary>
        /// 这个定制只针对一个拍摄风格的场景定制
        /// </summary>
        public void do_nfc_confirm_pageidx_startpho()
        {
            try
            {
                System.MsgManager.PublishMsg(PhotoApp.Enums.PubMsgType.Message, new object[] { PhotoApp.Enums.LogMessageType.UI_OK,System.PepeLang.trans("NFC 确认成功！" )});

                int cutstyle_count = PhotoApp.Tool.ServerVersionHelper.get_all_validstyle_count();
                // Zero styles and several styles both stop here with an error, after the success
                // message has already been shown.
                if (cutstyle_count != 1)
                {
                    System.MsgManager.PublishMsg(PhotoApp.Enums.PubMsgType.Message, new object[] { PhotoApp.Enums.LogMessageType.UI_Error, System.PepeLang.trans("定制模式，请只保留一个拍照风格！") });
                    return;
                }


                System.StaticTool.begin_do_ui_notinqueue(UI_INST_Uwp.curr_win_uwp.gridContainer, () =>
                {
                    // Cast requires every child of gridContainer to be a UC_BG_Uwp; the last
                    // visible one is taken as the current page.
                    var curr_quti_UserControl = UI_INST_Uwp.curr_win_uwp.gridContainer.Children.Cast<PhotoApp.UC.UC_BG_Uwp>()
                                     .LastOrDefault(a => a.Visibility == Windows.UI.Xaml.Visibility.Visible);
                    if (curr_quti_UserControl != null)
                    {
                        uiitem_base curr_uiitem_quit = curr_quti_UserControl.DataContext as uiitem_base;
                        // If no page is visible or its DataContext is not a uiitem_base, the code
                        // stored earlier stays and decides the branch below.
                        if (curr_uiitem_quit != null)
                            System.GlobalInfo.Instance.key_val_dict["curr_page_code"] = curr_uiitem_quit.uicode;
                    }
                    bool is_page_idx = System.GlobalInfo.Instance.key_val_dict.ContainsKey("curr_page_code") && (System.GlobalInfo.Instance.key_val_dict["curr_page_code"] == "page-default");

                    System.Action action = () =>
                    {
                        System.Action nested_action=()=> {
                            System.UI_INST.do_events(new System.do_event_info
                            {
                                do_event = System.eventtype.do_event_ref,
                                do_event_param = new System.param_info
                                {
                                    target_uicode = "img-start-draw",
                                    ref_event_name = "events_after_click"
                                }
                            });
                        };
                        if (is_page_idx)
                        {
                            nested_action?.Invoke();
                        }
                        else
                        {
                            // Away from "page-default", the home request is published without
                            // waiting, and the click event fires about one second later.
                            System.MsgManager.PublishMsgToSubscriber_NoWait("nfc-gohome-force");
                            Task.Run(new System.Action(()=> {
                                System.Threading.Thread.Sleep(1000);
                                nested_action?.Invoke();   
                            }));
                        }
                    };
                    // Runs off the UI thread, so the one-second sleep never blocks the interface.
                    Task.Run(action);
                }, 0);
            }
            catch (Exception ex)
            {
                System.Loger.error(ex);
            }
        }
    }
}
