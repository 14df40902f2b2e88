/*
 * Reacts to an NFC authentication success by starting the photo flow through the "img-start-draw"
 * element's "events_after_click" event. init and SubscribeRemove attach and detach the same
 * handler, so they should be called as a pair. The start is refused unless exactly one valid style
 * exists. If the top visible page is not "page-default", a forced go-home message is sent first
 * and the start is delayed by one second.
 */
using System;
using System.Linq;

namespace PhotoApp.Branch.NFCTigger
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Media.Animation;
    using Enums;
    using UC;
    public class UIGetter : IMsgManager
    {
        public void init()
        {
            MsgManager.SubscribeAdd(PubMsgType.DoEventCommon, this.OnDoEventCommon);
        }

        public void SubscribeRemove()
        {
            MsgManager.SubscribeRemove(PubMsgType.DoEventCommon, this.OnDoEventCommon);
        }

        private void OnDoEventCommon(object[] ps)
        {
            // The null and length checks come first, so reading ps[0] cannot fail on an empty or
            // missing parameter list.
            if (ps != null && ps.Length != 0 && StaticTool.ValStr(ps[0]) == "nfc-auth-success")
            {
                do_nfc_confirm_pageidx_startpho();
            }
        }

        public void do_nfc_confirm_pageidx_startpho()
        {
            try
            {
                MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, "NFC 确认成功！".trans());
                var acount = PhotoApp.Tool.ServerVersionHelper.get_all_validstyle_count();
                // Both zero and several styles stop here with an error message.
                if (acount != 1)
                {
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, "定制模式，请只保留一个拍照风格！".trans());
                    return;
                }
                StaticTool.begin_do_ui_notinqueue(UI_INST_Uwp.curr_win_uwp.gridContainer, () =>
                {
                    // The last visible child is taken as the current page.
                    var tf = UI_INST_Uwp.curr_win_uwp.gridContainer.Children.Cast<UC_BG_Uwp>().LastOrDefault(a => a.Visibility == Windows.UI.Xaml.Visibility.Visible);
                    // If no page is visible, any previously stored page code is kept and still
                    // decides is_page_idx below.
                    if (tf != null)
                    {
                        var ph = tf.DataContext as uiitem_base;
                        if (ph != null)
                            GlobalInfo.Instance.key_val_dict["curr_page_code"] = ph.uicode;
                    }
                    var is_page_idx = GlobalInfo.Instance.key_val_dict.ContainsKey("curr_page_code") && GlobalInfo.Instance.key_val_dict["curr_page_code"] == "page-default";
                    // The wait below runs on a background task, so it does not block the UI
                    // thread.
                    Task.Run(new Action(() =>
                    {
                        Action doa = () =>
                        {
                            UI_INST.do_events(new do_event_info { do_event = eventtype.do_event_ref, do_event_param = new param_info { target_uicode = "img-start-draw", ref_event_name = "events_after_click" } });
                        };
                        if (is_page_idx)
                        {
                            doa?.Invoke();
                        }
                        else
                        {
                            // This publish does not wait for the home navigation, so the
                            // one-second sleep gives it time before the start event fires.
                            MsgManager.PublishMsgToSubscriber_NoWait("nfc-gohome-force");
                            Task.Run(new Action(() =>
                            {
                                Thread.Sleep(1000);
                                doa?.Invoke();
                            }));
                        }
                    }));
                });
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }

        }
    }
}
