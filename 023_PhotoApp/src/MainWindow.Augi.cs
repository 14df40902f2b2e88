/*
 * Event handlers on the main window, each run from a do_event_info. Every handler first passes the
 * call through LogMethodCall, then resolves a GlobalInfoInst and does one job: it records the
 * current adjust element, publishes a save-sign or capture message through MsgManager, or plays or
 * stops media, GIF and audio elements. Those elements are looked up by formatted uicode in the WPF
 * maps on UI_INST or the UWP maps on UI_INST_Uwp. Element work is queued through
 * StaticTool.begin_do_ui or do_ui, so a true result means the work was found and queued, not that
 * it has already run. Exceptions thrown on the calling path are caught, logged under the current
 * photo group number and group uid, and turned into false.
 */
using PhotoApp.Enums;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace PhotoApp
{
    public partial class MainWindow
    {
        #region 元素事件处理方法（这些方法命名开头为：EVENT_，参数为：(do_event_info ev_info)
        #region 调整元素更新事件EVENT_ele_adjust_changed
        /// <summary>
        /// 调整元素更新事件
        /// 这是调整窗口的标签文字发生改变被调用的那个事件，即是放回到调用端。
        /// 目的是：配置开发时同步更新界面
        /// </summary>
        /// <param name="ev_info"></param>
        /// <returns></returns>
        internal bool EVENT_ele_adjust_changed(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            // LogMethodCall works as a gate: when it returns false, the handler stops at once and
            // reports failure without touching any state.
            try
            {
                //调用日志
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;

                //good，运行至少一个条件符合的do事件
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                // The GlobalInfoInst argument is only used when ev_info.ginfo is null. A non-null
                // ginfo that is not a GlobalInfoInst becomes null through the cast and falls
                // through to the GlobalInfo.Instance singleton here.
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                var dp = ev_info.do_event_param;
                // Without an event parameter there is no target, so curr_adjust_uicode keeps its
                // previous value and the call reports failure.
                if (dp == null) return false;
                // target_uicode is formatted against glbinfo with an empty second argument. The
                // result is stored on the resolved glbinfo rather than locally, so it becomes that
                // instance's current adjust element code.
                glbinfo.curr_adjust_uicode = FileNameHelper.GetFmtName(dp.target_uicode, "", glbinfo);
                Loger.ev(ev_info.id + "事件中，成功应用了调整元素更新事件。");
                return true;
            }
            catch (Exception ex)
            {
                // Every handler logs failures the same way: the log key is "API-" followed by the
                // photo group number and the group uid, and the message holds the exception text
                // and its stack trace.
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }

        #endregion
        #region 保存签名事件EVENT_save_name
        /// <summary>
        /// 保存签名事件
        /// </summary>
        /// <param name="ev_info"></param>
        /// <returns></returns>
        internal bool EVENT_save_name(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                //调用日志
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;

                //good，运行至少一个条件符合的do事件
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                // Same resolution rule as the other handlers: ginfo first, then the argument, then
                // the singleton.
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                // The handler only announces save_sign and carries no payload. is_asyn picks
                // PublishMsgAsyn, and otherwise PublishMsg is used.
                if (ev_info.is_asyn) MsgManager.PublishMsgAsyn(PubMsgType.save_sign);
                else MsgManager.PublishMsg(PubMsgType.save_sign);

                // Success is logged and returned once the message has been published. Nothing here
                // checks whether a signature was actually stored.
                Loger.ev(ev_info.id + "事件中，成功存储了签名。");
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }
        #endregion
        #region 拍照拍一张EVENT_pho_one_pic
        /// <summary>
        /// 拍照拍一张
        /// 这个方法是出发给相机线程的：：抓拍，必须是异步出发，不可以同步出发。
        /// </summary>
        /// <param name="ev_info"></param>
        /// <returns></returns>
        internal bool EVENT_pho_one_pic(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                //调用日志
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;

                //good，运行至少一个条件符合的do事件
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                // Same resolution rule as the other handlers: ginfo first, then the argument, then
                // the singleton.
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                // The follow-up events are stored in the window field events_after_pho before the
                // capture message goes out, so they are already in place when any subscriber runs.
                // A later capture event overwrites them.
                events_after_pho = ev_info.events_after_done;

                // The payload is the raw target_uicode, which is not passed through GetFmtName, or
                // an empty string when there is no parameter. is_asyn chooses between the
                // asynchronous and the synchronous publish.
                if (ev_info.is_asyn)
                {
                    MsgManager.PublishMsgAsyn(PubMsgType.StartCapturePho, ev_info.do_event_param == null ? "" : ev_info.do_event_param.target_uicode);
                }
                else
                {
                    MsgManager.PublishMsg(PubMsgType.StartCapturePho, ev_info.do_event_param == null ? "" : ev_info.do_event_param.target_uicode);
                }

                // The log and the true result only confirm that the capture notice was sent, not
                // that a photo was taken.
                Loger.ev(ev_info.id + "事件中，成功发送了拍照通知。");
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }
        #endregion
        #region 媒体元素播放事件 EVENT_media_play
        /// <summary>
        /// 媒体元素播放事件 EVENT_media_play
        /// </summary>
        /// <param name="ev_info"></param>
        /// <returns></returns>
        internal bool EVENT_media_play(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                //调用日志
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;

                //good，运行至少一个条件符合的do事件
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                // Same resolution rule as the other handlers: ginfo first, then the argument, then
                // the singleton.
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                //开始播放
                var info = ev_info.do_event_param;
                bool is_resume = info.val_text == null ? false : info.val_text.ValStr() == "playtype:resume";

                // A null target_uicode becomes an empty code instead of being passed to
                // GetFmtName. The lookup below then decides whether anything is registered under
                // it.
                string tcode = info.target_uicode == null ? "" : FileNameHelper.GetFmtName(info.target_uicode, "", glbinfo);
                // The code must be known in uielement_uiitem_uicode_item; otherwise the miss is
                // logged and the handler returns false.
                if (!UI_INST.uielement_uiitem_uicode_item.ContainsKey(tcode))
                {
                    Loger.ev("※※※" + ev_info.id + "事件中，播放媒体文件失败，因为目标对象不存在" + (FileNameHelper.GetFmtName(info.target_uicode, "", glbinfo)) + "，跳过。");
                    return false;
                }
                // The code must also have framework elements in uielement_uiitem_uicode_fe. This
                // miss returns false without a log line.
                if (!UI_INST.uielement_uiitem_uicode_fe.ContainsKey(tcode))
                {
                    return false;
                }
                // Only the first framework element registered for the code is used, even when
                // several are listed.
                var uc_start = UI_INST.uielement_uiitem_uicode_fe[tcode].FirstOrDefault();

                // The lambda is queued on uc_start's UI thread, so this method returns true before
                // Play runs. Errors inside the lambda are logged by the inner catch and do not
                // change the result.
                StaticTool.begin_do_ui(uc_start, () =>
                {
                    try
                    {
                        MediaElement gifimage = null;
                        // The target is either a WPF MediaElement itself or an IViewContainer
                        // whose ContentEle holds one. Any other shape, or a container without a
                        // MediaElement, returns quietly without playing or logging.
                        if (uc_start is MediaElement)
                        {
                            gifimage = (MediaElement)uc_start;
                        }
                        else
                        {
                            IViewContainer uc = uc_start as IViewContainer;
                            if (uc == null) return;
                            gifimage = uc.ContentEle as MediaElement;
                        }
                        if (gifimage == null) return;
                        gifimage.Play();

                        // This success line is only written after Play has been called on a
                        // resolved element.
                        Loger.ev(ev_info.id + "事件中，成功启动了媒体文件播放。");
                    }
                    catch (Exception ex2)
                    {
                        Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex2?.ToString() + "," + ex2.StackTrace);
                    }
                });
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }
        #endregion
        #region 媒体元素播放事件 EVENT_media_play_uwp
        /// <summary>
        /// 媒体元素播放事件 EVENT_media_play_uwp
        /// </summary>
        /// <param name="ev_info"></param>
        /// <returns></returns>
        internal bool EVENT_media_play_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                //调用日志
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;

                //good，运行至少一个条件符合的do事件
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                // Same resolution rule as the other handlers: ginfo first, then the argument, then
                // the singleton.
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                //开始播放
                var info = ev_info.do_event_param;
                bool is_resume = info.val_text == null ? false : info.val_text.ValStr() == "playtype:resume";

                // Same lookup as the WPF version, but against the UWP maps on UI_INST_Uwp.
                string tcode = info.target_uicode == null ? "" : FileNameHelper.GetFmtName(info.target_uicode, "", glbinfo);
                if (!UI_INST_Uwp.uielement_uiitem_uicode_item.ContainsKey(tcode))
                {
                    Loger.ev("※※※" + ev_info.id + "事件中，播放媒体文件失败，因为目标对象不存在" + (FileNameHelper.GetFmtName(info.target_uicode, "", glbinfo)) + "，跳过。");
                    return false;
                }
                if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(tcode))
                {
                    return false;
                }
                // As in the WPF version, only the first registered element for the code is used.
                var uc_start = UI_INST_Uwp.uielement_uiitem_uicode_fe[tcode].FirstOrDefault();

                // The queued lambda resolves a UWP MediaElement, either directly or from an
                // IViewContainer's ContentEle, and any other shape returns quietly.
                StaticTool.begin_do_ui(uc_start, async () =>
                {
                    try
                    {
                        Windows.UI.Xaml.Controls.MediaElement me = null;
                        if (uc_start is Windows.UI.Xaml.Controls.MediaElement)
                        {
                            me = (Windows.UI.Xaml.Controls.MediaElement)uc_start;
                        }
                        else
                        {
                            IViewContainer ct = uc_start as IViewContainer;
                            if (ct == null) return;
                            me = ct.ContentEle as Windows.UI.Xaml.Controls.MediaElement;
                        }
                        if (me == null) return;
                        // Play is called at once only when the element is Stopped or Paused. In
                        // any other state, for example while the source is still opening, the call
                        // is put off to the retry loop below.
                        Windows.UI.Xaml.Media.MediaElementState state = me.CurrentState;
                        if (state == Windows.UI.Xaml.Media.MediaElementState.Stopped || state == Windows.UI.Xaml.Media.MediaElementState.Paused)
                        {
                            me.Play();
                        }
                        else
                        {
                            //可能还未加载完成，放后面，200ms*10=2000ms
                            bool playDone = false;
                            // Ten callbacks are scheduled, at 200, 400 and so on up to 2000 ms.
                            // Each one checks the shared playDone flag first, so at most one Play
                            // happens: the first tick that finds the element Stopped or Paused
                            // plays it, and later ticks return. If the element never reaches
                            // either state within 2000 ms, none of them calls Play.
                            for (int i = 1; i <= 10; i++)
                            {
                                StaticTool.begin_do_ui(me, () =>
                                {
                                    if (playDone) return;
                                    if (me.CurrentState != Windows.UI.Xaml.Media.MediaElementState.Stopped && me.CurrentState != Windows.UI.Xaml.Media.MediaElementState.Paused) return;
                                    playDone = true;
                                    me.Play();
                                }, i * 200);
                            }

                        }

                        // The success line is written once playback is started or the retries are
                        // scheduled. It can appear before a delayed Play has run, or when none of
                        // the retries plays.
                        Loger.ev(ev_info.id + "事件中，成功启动了媒体文件播放。");
                    }
                    catch (Exception ex2)
                    {
                        Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex2?.ToString() + "," + ex2.StackTrace);
                    }
                });
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }
        #endregion
        #region 媒体元素停止事件EVENT_media_stop
        /// <summary>
        /// 媒体元素停止事件EVENT_media_stop
        /// </summary>
        /// <param name="ev_info"></param>
        /// <returns></returns>
        internal bool EVENT_media_stop(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                //调用日志
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;

                //good，运行至少一个条件符合的do事件
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                // Same resolution rule as the other handlers: ginfo first, then the argument, then
                // the singleton.
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                //关闭对应的媒体元素
                var info = ev_info.do_event_param;

                // The formatted target may list several codes separated by commas, and blank
                // entries are dropped. For example "a,,b" stops "a" and then "b". Codes without
                // framework elements are skipped silently.
                foreach (string uicode in FileNameHelper.GetFmtName(info.target_uicode, "", glbinfo).Split(',').Where(a => !string.IsNullOrWhiteSpace(a)))
                {
                    if (!UI_INST.uielement_uiitem_uicode_fe.ContainsKey(uicode))
                    {
                        continue;
                    }
                    // Only the first element per code is paused, and each code gets its own queued
                    // UI callback.
                    var uc_start = UI_INST.uielement_uiitem_uicode_fe[uicode].FirstOrDefault();

                    StaticTool.begin_do_ui(uc_start, () =>
                    {
                        if (uc_start is MediaElement)
                        {
                            var ct = uc_start as MediaElement;
                            // A WPF MediaElement only accepts interactive Play and Pause calls
                            // when LoadedBehavior is Manual, so the behavior is switched before
                            // pausing. The element is paused rather than stopped.
                            ct.LoadedBehavior = MediaState.Manual;
                            ct.Pause();
                            Loger.ev(ev_info.id + "事件中，成功停止了媒体文件播放。");
                        }
                        else
                        {
                            // For a container, the same Manual-then-Pause step is applied to the
                            // MediaElement in its ContentEle. A container without one is skipped
                            // without logging.
                            IViewContainer ct = uc_start as IViewContainer;
                            if (ct == null) return;
                            MediaElement gifimage = ct.ContentEle as MediaElement;
                            if (gifimage == null) return;
                            gifimage.LoadedBehavior = MediaState.Manual;
                            gifimage.Pause();
                            Loger.ev(ev_info.id + "事件中，成功停止了媒体文件播放。");
                        }
                    });
                }
                // The handler returns true even when no listed code matched any element.
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }
        #endregion
        #region 媒体元素停止事件EVENT_media_stop_uwp
        /// <summary>
        /// 媒体元素停止事件EVENT_media_stop_uwp
        /// </summary>
        /// <param name="ev_info"></param>
        /// <returns></returns>
        internal bool EVENT_media_stop_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                //调用日志
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;

                //good，运行至少一个条件符合的do事件
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                // Same resolution rule as the other handlers: ginfo first, then the argument, then
                // the singleton.
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                //关闭对应的媒体元素
                var info = ev_info.do_event_param;

                // Comma-separated codes are handled one by one, as in the WPF stop, but are looked
                // up in the UWP maps.
                foreach (string uicode in FileNameHelper.GetFmtName(info.target_uicode, "", glbinfo).Split(',').Where(a => !string.IsNullOrWhiteSpace(a)))
                {
                    if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(uicode))
                    {
                        continue;
                    }
                    var uc_start = UI_INST_Uwp.uielement_uiitem_uicode_fe[uicode].FirstOrDefault();

                    // The pause is run through StaticTool.do_ui with the extra arguments 0, 20 and
                    // 2000, unlike the begin_do_ui calls used elsewhere in these handlers.
                    StaticTool.do_ui(uc_start, () =>
                    {
                        // Three target shapes are handled: a UWP MediaElement, a
                        // MediaPlayerElement, or an IViewContainer whose ContentEle is a
                        // MediaElement.
                        if (uc_start is Windows.UI.Xaml.Controls.MediaElement)
                        {
                            var me = uc_start as Windows.UI.Xaml.Controls.MediaElement;
                            me.Pause();
                            Loger.ev(ev_info.id + "事件中，成功停止了媒体文件播放。");
                        }
                        else if (uc_start is Windows.UI.Xaml.Controls.MediaPlayerElement)
                        {
                            var me = uc_start as Windows.UI.Xaml.Controls.MediaPlayerElement;
                            // The MediaPlayerElement is only paused when it has a MediaPlayer with
                            // a playback session. The success line below is written in either
                            // case.
                            if (me.MediaPlayer != null && me.MediaPlayer.PlaybackSession != null)
                                me.MediaPlayer.Pause();
                            Loger.ev(ev_info.id + "事件中，成功停止了媒体文件播放。");


                        }
                        else
                        {
                            IViewContainer ct = uc_start as IViewContainer;
                            if (ct == null) return;
                            Windows.UI.Xaml.Controls.MediaElement gifimage = ct.ContentEle as Windows.UI.Xaml.Controls.MediaElement;
                            if (gifimage == null) return;
                            gifimage.Pause();
                            Loger.ev(ev_info.id + "事件中，成功停止了媒体文件播放。");
                        }
                    }, 0, 20, 2000);

                }
                // As with the WPF stop, the result is true whether or not any code matched.
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }
        #endregion
        #region GIF元素停止事件EVENT_gif_stop
        /// <summary>
        /// GIF元素停止事件 EVENT_gif_stop
        /// </summary>
        /// <param name="ev_info"></param>
        /// <returns></returns>
        internal bool EVENT_gif_stop(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                //调用日志
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;

                //good，运行至少一个条件符合的do事件
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                // Same resolution rule as the other handlers: ginfo first, then the argument, then
                // the singleton.
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                //关闭对应的媒体元素
                var info = ev_info.do_event_param;

                foreach (string uicode in FileNameHelper.GetFmtName(info.target_uicode, "", glbinfo).Split(',').Where(a => !string.IsNullOrWhiteSpace(a)))
                {
                    // GetFeContent returns every element for the code. Only a non-empty result is
                    // handled, in one UI callback queued on the first element's thread.
                    var fes = UI_INST.GetFeContent(uicode);
                    if (fes.Any())
                    {
                        StaticTool.begin_do_ui(fes[0], () =>
                        {
                            foreach (var fe in fes)
                            {
                                var item = fe.DataContext as uiitem_base;
                                // Only items whose layer is Gif are affected. Each is stopped
                                // through the animator stored in itemid_gifmagic_dict under the
                                // item's id, and Gif items without an entry are left as they are.
                                if (item.layer_type == layertype.Gif)
                                {
                                    if (UI_INST.itemid_gifmagic_dict.ContainsKey(item.id))
                                    {
                                        UI_INST.itemid_gifmagic_dict[item.id].stop();
                                    }
                                }
                            }
                        });
                    }
                }
                // This line is logged after all callbacks are queued, not after the GIFs have
                // actually stopped.
                Loger.ev(ev_info.id + "事件中，成功停止了媒体文件播放。");
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }
        #endregion
        #region GIF元素停止事件EVENT_gif_stop_uwp
        /// <summary>
        /// GIF元素停止事件 EVENT_gif_stop_uwp
        /// </summary>
        /// <param name="ev_info"></param>
        /// <returns></returns>
        internal bool EVENT_gif_stop_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                //调用日志
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;

                //good，运行至少一个条件符合的do事件
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                // Same resolution rule as the other handlers: ginfo first, then the argument, then
                // the singleton.
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                //关闭对应的媒体元素
                var info = ev_info.do_event_param;

                foreach (string uicode in FileNameHelper.GetFmtName(info.target_uicode, "", glbinfo).Split(',').Where(a => !string.IsNullOrWhiteSpace(a)))
                {
                    // The UWP element list for each comma-separated code comes from
                    // GetFeContent_Uwp, and empty lists are skipped.
                    var fes = UI_INST_Uwp.GetFeContent_Uwp(uicode);
                    if (fes.Any())
                    {
                        StaticTool.begin_do_ui(fes[0], () =>
                        {
                            foreach (var fe in fes)
                            {
                                var item = fe.DataContext as uiitem_base;
                                // Elements whose DataContext is not a uiitem_base are skipped.
                                if (item == null) continue;
                                if (item.layer_type == layertype.Gif)
                                {
                                    // Rather than stopping fe itself, the item's own uicode is
                                    // looked up again. Stop is only called when the first element
                                    // registered under that code is a UC_GifImage; otherwise
                                    // nothing happens for that item.
                                    if (UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(item.uicode) && UI_INST_Uwp.uielement_uiitem_uicode_fe[item.uicode].Any() && UI_INST_Uwp.uielement_uiitem_uicode_fe[item.uicode].First() is PhotoApp.UC_Uwp.UC_GifImage)
                                        (UI_INST_Uwp.uielement_uiitem_uicode_fe[item.uicode].First() as PhotoApp.UC_Uwp.UC_GifImage).Stop();
                                }
                            }
                        }, 0);
                    }
                }
                // This line is logged after queueing, regardless of how many GIFs matched.
                Loger.ev(ev_info.id + "事件中，成功停止了媒体文件播放。");
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }
        #endregion
        #region GIF元素播放事件EVENT_gif_play
        /// <summary>
        /// GIF元素播放事件 EVENT_gif_play
        /// </summary>
        /// <param name="ev_info"></param>
        /// <returns></returns>
        internal bool EVENT_gif_play(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                //调用日志
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;

                //good，运行至少一个条件符合的do事件
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                // Same resolution rule as the other handlers: ginfo first, then the argument, then
                // the singleton.
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                //播放对应的媒体元素
                var info = ev_info.do_event_param;

                foreach (string uicode in FileNameHelper.GetFmtName(info.target_uicode, "", glbinfo).Split(',').Where(a => !string.IsNullOrWhiteSpace(a)))
                {
                    // This mirrors the WPF GIF stop: all elements for each code are handled in one
                    // callback on the first element's thread.
                    var fes = UI_INST.GetFeContent(uicode);
                    if (fes.Any())
                    {
                        StaticTool.begin_do_ui(fes[0], () =>
                        {
                            foreach (var fe in fes)
                            {
                                var item = fe.DataContext as uiitem_base;
                                // Gif layers with an animator in itemid_gifmagic_dict, keyed by
                                // item id, are started with play(); other items are untouched.
                                if (item.layer_type == layertype.Gif)
                                {
                                    if (UI_INST.itemid_gifmagic_dict.ContainsKey(item.id))
                                    {
                                        UI_INST.itemid_gifmagic_dict[item.id].play();
                                    }
                                }
                            }
                        });
                    }
                }
                // This line is logged once the callbacks are queued, whether or not any animator
                // was found.
                Loger.ev(ev_info.id + "事件中，成功停止了媒体文件播放。");
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }
        #endregion
        #region GIF元素播放事件EVENT_gif_play_uwp
        /// <summary>
        /// GIF元素播放事件 EVENT_gif_play_uwp
        /// </summary>
        /// <param name="ev_info"></param>
        /// <returns></returns>
        internal bool EVENT_gif_play_uwp(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                //调用日志
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;

                //good，运行至少一个条件符合的do事件
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                // Same resolution rule as the other handlers: ginfo first, then the argument, then
                // the singleton.
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                //播放对应的媒体元素
                var info = ev_info.do_event_param;

                foreach (string uicode in FileNameHelper.GetFmtName(info.target_uicode, "", glbinfo).Split(',').Where(a => !string.IsNullOrWhiteSpace(a)))
                {
                    // This mirrors the UWP GIF stop, using the UWP element list for each
                    // comma-separated code.
                    var fes = UI_INST_Uwp.GetFeContent_Uwp(uicode);
                    if (fes.Any())
                    {
                        StaticTool.begin_do_ui(fes[0], () =>
                        {
                            foreach (var fe in fes)
                            {
                                var item = fe.DataContext as uiitem_base;
                                // Elements whose DataContext is not a uiitem_base are skipped.
                                if (item == null) continue;
                                if (item.layer_type == layertype.Gif)
                                {
                                    // The item's uicode is looked up again, and Play is only
                                    // called when its first registered element is a UC_GifImage.
                                    if (UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(item.uicode) && UI_INST_Uwp.uielement_uiitem_uicode_fe[item.uicode].Any() && UI_INST_Uwp.uielement_uiitem_uicode_fe[item.uicode].First() is PhotoApp.UC_Uwp.UC_GifImage)
                                        (UI_INST_Uwp.uielement_uiitem_uicode_fe[item.uicode].First() as PhotoApp.UC_Uwp.UC_GifImage).Play();
                                }
                            }
                        });
                    }
                }
                // This line is logged after queueing, regardless of how many GIFs matched.
                Loger.ev(ev_info.id + "事件中，成功停止了媒体文件播放。");
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }
        #endregion

        #region 音频播放EVENT_audio_play
        /// <summary>
        /// EVENT_audio_play
        /// </summary>
        /// <param name="ev_info"></param>
        /// <returns></returns>
        internal bool EVENT_audio_play(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            try
            {
                //调用日志
                if (!LogMethodCall("事件ID：" + ev_info.id, MethodBase.GetCurrentMethod(), ev_info)) return false;

                //good，运行至少一个条件符合的do事件
                if (ev_info.ginfo != null) glbinfo = ev_info.ginfo as GlobalInfoInst;
                // Same resolution rule as the other handlers: ginfo first, then the argument, then
                // the singleton.
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;

                var ani_info = ev_info.do_event_param;
                // The formatted code chooses between two paths: players registered in
                // audios_uiitem come first, and media elements in the UI maps are the fallback.
                var tcode = FileNameHelper.GetFmtName(ani_info.target_uicode, "", glbinfo);
                // When any entry in audios_uiitem carries this uicode, only the player branch
                // runs, even if a media element is also registered under the code.
                if (UI_INST.audios_uiitem.Values.Any(a => a.uicode == tcode))
                {
                    // The matches are copied with ToList before playing. Each matching key player
                    // is then played with PlaySync, one after another on the calling thread and
                    // not through begin_do_ui, with one log line per player.
                    foreach (var pitem in UI_INST.audios_uiitem.Where(a => a.Value.uicode == FileNameHelper.GetFmtName(ani_info.target_uicode, "", glbinfo)).ToList())
                    {
                        var player = pitem.Key;
                        player.PlaySync();


                        Loger.ev(ev_info.id + "事件中，成功启动了音频文件播放。");
                    }
                }
                else if (UI_INST.uielement_uiitem_uicode_item.ContainsKey(tcode))
                {
                    // In the fallback, the first framework element for the code is used, resolved
                    // as in EVENT_media_play: either a MediaElement directly or one held by an
                    // IViewContainer.
                    var uc_start = UI_INST.uielement_uiitem_uicode_fe[tcode].FirstOrDefault();
                    StaticTool.begin_do_ui(uc_start, () =>
                     {
                         MediaElement gifimage = null;
                         if (uc_start is MediaElement)
                         {
                             gifimage = (MediaElement)uc_start;
                         }
                         else
                         {
                             IViewContainer uc = uc_start as IViewContainer;
                             if (uc == null) return;
                             gifimage = uc.ContentEle as MediaElement;
                         }
                         if (gifimage == null) return;
                         // LoadedBehavior is set to Manual so that Play is accepted. Volume is set
                         // to 1, the top of the WPF MediaElement range of 0 to 1, before playing.
                         gifimage.LoadedBehavior = MediaState.Manual;
                         gifimage.Volume = 1;

                         gifimage.Play();
                         Loger.ev(ev_info.id + "事件中，成功启动了音频文件播放。");
                     });
                }
                
                // The handler returns true even when neither audios_uiitem nor the UI maps know
                // the code.
                return true;
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api("API-" + glbinfo.pho_group_set_filename.curr_pho_group_no + "-" + glbinfo.curr_group_uid, "发生了异常：" + ex?.ToString() + "," + ex.StackTrace);
                return false;
            }
        }
        #endregion
        #endregion
    }
}
