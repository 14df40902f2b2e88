/*
 * Connects named message-bus events to handlers that drive the video screens: three loading
 * overlays (aigc, merge, print), each with ready, show and hide steps, plus the live camera frame
 * and a scrollable video style list. Every handler finds its controls by ui code in
 * UI_INST_Uwp.uielement_uiitem_uicode_fe, takes the first element registered under that code, and
 * does its UI work inside StaticTool.begin_do_ui_directly_into_uwpqueue. An overlay is meant to
 * get its ready message first, which parks the player small, faint and rewound, and then its show
 * message, which grows it to full size and starts playback. Its hide message pauses the player and
 * shrinks it back out of view. The static mp4file_itemui_dict is shared with StopAllMp4, which
 * pauses every known player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PhotoApp.Enums;
using PhotoApp.UC;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace PhotoApp.Branch
{
    internal partial class VideoIdx
    {
        /// <summary>
        /// Must run before the matching messages are published, since handlers are attached only
        /// here; each string key is the exact message name a publisher must use.
        /// </summary>
        public void init()
        {
            // DoEventCommon is the one typed subscription; it is also the only one SubscribeRemove
            // detaches, so the string-keyed actions stay registered after removal.
            MsgManager.SubscribeAdd(PubMsgType.DoEventCommon, OnDoEventCommon);
            MsgManager.AddActionToSubscriber("click-phomain-pageback", OnClickPhomainPageback);
            MsgManager.AddActionToSubscriber("continue-paly-video-curr", ContinuePlayVideoCurr);
            MsgManager.AddActionToSubscriber("show-video-aigc-loading-ready", ShoVideoAigcLoading_Ready);
            MsgManager.AddActionToSubscriber("show-video-aigc-loading", ShoVideoAigcLoading);
            MsgManager.AddActionToSubscriber("hide-video-aigc-loading", HideVideoAigcLoading);
            MsgManager.AddActionToSubscriber("show-video-merge-loading-ready", ShoVideoMergeLoading_Ready);
            MsgManager.AddActionToSubscriber("show-video-merge-loading", ShoVideoMergeLoading);
            MsgManager.AddActionToSubscriber("hide-video-merge-loading", HideVideoMergeLoading);
            MsgManager.AddActionToSubscriber("show-video-prt-loading-ready", ShoVideoPrtLoading_Ready);
            MsgManager.AddActionToSubscriber("show-video-prt-loading", ShoVideoPrtLoading);
            MsgManager.AddActionToSubscriber("hide-video-prt-loading", HideVideoPrtLoading);
            MsgManager.AddActionToSubscriber("video-style-item-slt", VideoStylItemSlt);
            MsgManager.AddActionToSubscriber("pho-frame-scale-to-content-animation", DoPhoFrameLastScaleAnimation);
            MsgManager.AddActionToSubscriber("page-aistyle-loaded", DoPageAistyleLloaded);
        }

        /// <summary>
        /// Runs when the AI style page has loaded: it re-enables live frame updates on the real_1
        /// camera control and then asks the event system to start its live view.
        /// </summary>
        private void DoPageAistyleLloaded()
        {
            StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
            {
                var rcr1 = UI_INST_Uwp.uielement_uiitem_uicode_fe["real_1"].FirstOrDefault() as PhotoApp.UC.UC_TakePho_Uwp;
                // The update flag is set before the start_real_liveview event is queued, so the
                // first frames that arrive can reach the control.
                rcr1.live_ui_update_go = true; 
                UI_INST.do_events(new do_event_info
                {
                    do_event = eventtype.start_real_liveview,
                    do_event_param = new param_info
                    {
                        target_uicode = "real_1",
                    }
                });
            });
        }

        /// <summary>
        /// Detaches OnDoEventCommon only; the actions added by name in init are left as they are.
        /// </summary>
        public void SubscribeRemove()
        {
            MsgManager.SubscribeRemove(PubMsgType.DoEventCommon, OnDoEventCommon);
        }

        /// <summary>
        /// The ready, show and hide handlers for each overlay pass a fixed pair of ui codes: a
        /// container and the MediaPlayerElement inside it.
        /// </summary>
        private void ShoVideoAigcLoading_Ready()
        {
            ShoVideoCommonLoading_Ready("video-aigc-loading-container", "video-aigc-loading");
        }

        private void ShoVideoAigcLoading()
        {
            ShoVideoCommonLoading("video-aigc-loading-container", "video-aigc-loading");
        }

        private void ShoVideoMergeLoading_Ready()
        {
            ShoVideoCommonLoading_Ready("video-merge-loading-container", "video-merge-loading");
        }

        private void ShoVideoMergeLoading()
        {
            ShoVideoCommonLoading("video-merge-loading-container", "video-merge-loading");
        }

        private void ShoVideoPrtLoading_Ready()
        {
            ShoVideoCommonLoading_Ready("video-prt-loading-container", "video-prt-loading");
        }
         
        /// <summary>
        /// Static map from a key to a MediaPlayerElement, shared across instances; StopAllMp4
        /// pauses every player stored in it as well as those in the UI registry.
        /// </summary>
        internal static Dictionary<string, MediaPlayerElement> mp4file_itemui_dict = new Dictionary<string, MediaPlayerElement>();

        /// <summary>
        /// Pauses all video playback in two passes, so a player that sits in both collections is
        /// paused twice, which does no harm; any exception is logged and not rethrown.
        /// </summary>
        internal static void StopAllMp4()
        {
            try
            {
                // Flattens every element list in the ui-code registry and keeps only
                // MediaPlayerElement instances; ToList takes a snapshot before the loop runs.
                var aa = (from a in UI_INST_Uwp.uielement_uiitem_uicode_fe
                          from b in a.Value 
                          where b is MediaPlayerElement
                          select b as MediaPlayerElement).ToList();
                foreach (var ci in aa)
                {
                    // Pause is called only when both the player and its playback session exist, so
                    // an element that never loaded a source is skipped.
                    if (ci != null && ci.MediaPlayer != null && ci.MediaPlayer.PlaybackSession != null)
                    {
                        ci.MediaPlayer.Pause();
                    }
                }


                // The second pass covers players held in mp4file_itemui_dict.
                foreach (var li in VideoIdx.mp4file_itemui_dict.Values)
                {
                    if (li != null && li.MediaPlayer != null && li.MediaPlayer.PlaybackSession != null)
                    {
                        li.MediaPlayer.Pause();
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure in either pass is logged, and the pass it happens in does not go on.
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Gets an overlay ready without showing it: the container is hidden, and the player is
        /// sized to the container, rewound and paused, so that a later ShoVideoCommonLoading starts
        /// from frame zero.
        /// </summary>
        void ShoVideoCommonLoading_Ready(string uicode_container, string uicode_video)
        {
            StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
            {
                // Nothing is done unless both the video element and its container are found; the
                // indexer assumes both ui codes are keys in the registry.
                var me_from_pool = UI_INST_Uwp.uielement_uiitem_uicode_fe[uicode_video].FirstOrDefault() as MediaPlayerElement;
                if (me_from_pool != null)
                {
                    var ele_container = UI_INST_Uwp.uielement_uiitem_uicode_fe[uicode_container].FirstOrDefault();
                    if (ele_container != null)
                    {
                        // Opacity is set to 0.1 as well as Collapsed, so when the show step makes
                        // the container visible it fades in from near transparent.
                        ele_container.Opacity = 0.1;
                        ele_container.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                        // Copying the container size gives the rect_change animation a full-size
                        // box; the w and h values in the animation string are fractions of it.
                        me_from_pool.Width = ele_container.Width;
                        me_from_pool.Height = ele_container.Height;

                        // Setting the position to zero and then pausing leaves the clip on its
                        // first frame for the show step.
                        if (me_from_pool.MediaPlayer != null && me_from_pool.MediaPlayer.PlaybackSession != null)
                        {
                            me_from_pool.MediaPlayer.PlaybackSession.Position = TimeSpan.Zero;
                            me_from_pool.MediaPlayer.Pause();
                        }

                        // From and to rectangles are the same (x 150, y 295, w 0.71, h 0.596,
                        // opacity 0.1) over 10 ms, so this only puts the player in its small
                        // starting position without any visible motion.
                        AnimationHelper_Uwp.apply_animation_for_ui(new do_event_info
                        {
                            do_event = eventtype.event_ext,
                            do_event_param = new param_info
                            {
                                animation_dur_millsec = 10,
                                visible_after_event = true,
                                val = $"rect_change;from-x:150;from-y:295;from-w:0.71;from-h:0.596;to-x:150;to-y:295;to-w:0.71;to-h:0.596;from-opa:0.1;to-opa:0.1;",
                            },
                            event_ext_name = "animation_local"
                        }, me_from_pool);
                    }
                }
            });
        }

        /// <summary>
        /// Shows the print overlay and schedules two follow-up events: the click actions of
        /// page_to_print-real_1_close at delay 10000, and making video-prt-loading visible at delay
        /// 11000, so the close runs 1000 units before the player is made visible again.
        /// </summary>
        private void ShoVideoPrtLoading()
        {
            UI_INST.do_events(new List<do_event_info>()
            {
                new do_event_info
                {
                    do_event = eventtype.do_event_ref,
                    do_event_delay = 10000,
                    do_event_param = new param_info
                    {
                        target_uicode = "page_to_print-real_1_close",
                        ref_event_name = "events_after_click",
                    }
                },
                new do_event_info
                {
                    do_event = eventtype.visible,
                    do_event_delay = 11000,
                    do_event_param = new param_info
                    {
                        target_uicode = "video-prt-loading",
                    }
                },
            });
            // Runs on the UI queue apart from the scheduled events, so the overlay appears right
            // away while the two events wait for their delays.
            StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
            {
                var ele_container = UI_INST_Uwp.uielement_uiitem_uicode_fe["video-prt-loading-container"].FirstOrDefault();
                if (ele_container != null)
                {
                    var me_from_pool = UI_INST_Uwp.uielement_uiitem_uicode_fe["video-prt-loading"].FirstOrDefault() as MediaPlayerElement;
                    ele_container.Opacity = 1;
                    ele_container.Visibility = Windows.UI.Xaml.Visibility.Visible;
                    // Grows the player from a box at x 200, y 200 with w 0.64 and h 0.54 to the
                    // full container (0, 0, 1, 1) and fades it from 0 to 1 over 1201 ms;
                    // HideVideoMergeLoading shrinks back to this same box.
                    AnimationHelper_Uwp.apply_animation_for_ui(new do_event_info
                    {
                        do_event = eventtype.event_ext,
                        do_event_param = new param_info
                        {
                            animation_dur_millsec = 1201,
                            visible_after_event = true,
                            val = $"rect_change;from-x:200;from-y:200;from-w:0.64;from-h:0.54;to-x:0;to-y:0;to-w:1;to-h:1;from-opa:0;to-opa:1;",
                        },
                        event_ext_name = "animation_local"
                    }, me_from_pool);
                    // Play is queued as a separate UI step with a 300 argument, apart from the
                    // step that starts the animation.
                    StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
                    {
                        if (me_from_pool.MediaPlayer != null && me_from_pool.MediaPlayer.PlaybackSession != null)
                            me_from_pool.MediaPlayer.Play();
                    }, 300);
                }
            });
        }

        /// <summary>
        /// Takes the last camera frame: it freezes the real_1 live view, saves its image into
        /// GlobalInfo.pic_last_in_video, plays a scale-in on the frame container, resumes live
        /// updates after about 300 ms, and then triggers the comic style selection with delay 1000.
        /// </summary>
        void DoPhoFrameLastScaleAnimation()
        {
            StaticTool.begin_do_ui_directly_into_uwpqueue(async () =>
            {
                var ele_real_container = UI_INST_Uwp.uielement_uiitem_uicode_fe["real_1_container"].FirstOrDefault();
                var ele_real = UI_INST_Uwp.uielement_uiitem_uicode_fe["real_1"].FirstOrDefault() as PhotoApp.UC.UC_TakePho_Uwp;
                // Live updates are turned off first, so the captured image is not replaced by a
                // new frame while it is being copied.
                ele_real.live_ui_update_go = false;

                // The image shown by cameraCaptureElement_img is written to the global byte buffer
                // that later steps read as the last picture.
                UI_INST_Uwp.ToBitmapImg_Static_Bytes_uwp(ele_real.cameraCaptureElement_img, GlobalInfo.pic_last_in_video);


                // The container scales from 1.25 down to 1 around its centre over 801 ms while
                // opacity goes from 0.5 to 1.
                AnimationHelper_Uwp.apply_animation_for_ui(new do_event_info
                {
                    do_event = eventtype.event_ext,
                    do_event_param = new param_info
                    {
                        animation_dur_millsec = 801,
                        visible_after_event = true,
                        val = $"scale_change_center;from-scale:1.25;to-scale:1;from-opa:0.5;to-opa:1;",
                    },
                    event_ext_name = "animation_local"
                }, ele_real_container);

                // A thread-pool task sleeps 300 ms and then sets the flag back, so live updates
                // resume while the 801 ms animation is still running.
                Task.Run(new Action(() =>
                {
                    Thread.Sleep(300);
                    ele_real.live_ui_update_go = true;
                }));
                // Runs the events_after_click actions of ai1-page_slt_comic_style, with a delay of
                // 1000.
                UI_INST.do_events(new do_event_info
                {
                    do_event = eventtype.do_event_ref,
                    do_event_delay = 1000,
                    do_event_param = new param_info
                    {
                        target_uicode = "ai1-page_slt_comic_style",
                        ref_event_name = "events_after_click",
                    }
                });
            });
        }

        /// <summary>
        /// Called after the aigc overlay starts to hide: it scales print_lst_selector_container in
        /// from 1.25 to 1.0 and fades it from 0 to 1 over 801 ms, so the list appears as the video
        /// shrinks away.
        /// </summary>
        void DoPhoFrameLastScaleAnimation_Aigc()
        {
            StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
            {
                var ele_real_container = UI_INST_Uwp.uielement_uiitem_uicode_fe["print_lst_selector_container"].FirstOrDefault();

                AnimationHelper_Uwp.apply_animation_for_ui(new do_event_info
                {
                    do_event = eventtype.event_ext,
                    do_event_param = new param_info
                    {
                        animation_dur_millsec = 801,
                        visible_after_event = true,
                        val = $"scale_change_center;from-scale:1.25;to-scale:1.0;from-opa:0;to-opa:1;",
                    },
                    event_ext_name = "animation_local"
                }, ele_real_container);
            });
        }

        /// <summary>
        /// Shows an overlay that was readied by ShoVideoCommonLoading_Ready: the container becomes
        /// fully opaque and visible, the player grows from the ready-step rectangle to full size,
        /// and playback is queued to start.
        /// </summary>
        void ShoVideoCommonLoading(string uicode_container, string uicode_video)
        {
            StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
            {
                var ele_container = UI_INST_Uwp.uielement_uiitem_uicode_fe[uicode_container].FirstOrDefault();
                if (ele_container != null)
                {
                    var me_from_pool = UI_INST_Uwp.uielement_uiitem_uicode_fe[uicode_video].FirstOrDefault() as MediaPlayerElement;
                    ele_container.Opacity = 1;
                    ele_container.Visibility = Windows.UI.Xaml.Visibility.Visible;
                    // The from values (150, 295, 0.71, 0.596) are the same rectangle the ready
                    // step set, so the growth starts exactly where the player was parked, and it
                    // fades in from 0 to 1 over 1201 ms.
                    AnimationHelper_Uwp.apply_animation_for_ui(new do_event_info
                    {
                        do_event = eventtype.event_ext,
                        do_event_param = new param_info
                        {
                            animation_dur_millsec = 1201,
                            visible_after_event = true,
                            val = $"rect_change;from-x:150;from-y:295;from-w:0.71;from-h:0.596;to-x:0;to-y:0;to-w:1;to-h:1;from-opa:0;to-opa:1;",
                        },
                        event_ext_name = "animation_local"
                    }, me_from_pool);
                    // Play is queued in a separate UI step with a 300 argument; it runs only if a
                    // playback session exists.
                    StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
                    {
                        if (me_from_pool.MediaPlayer != null && me_from_pool.MediaPlayer.PlaybackSession != null)
                            me_from_pool.MediaPlayer.Play();
                    }, 300);
                }
            });
        }

        /// <summary>
        /// Reverses the aigc show step: it pauses the player, shrinks it over 1001 ms from full
        /// size to the 150, 295, 0.71, 0.596 box while fading to 0, and leaves it hidden because
        /// visible_after_event is false.
        /// </summary>
        void HideVideoAigcLoading()
        {
            StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
            {
                var container_ele = UI_INST_Uwp.uielement_uiitem_uicode_fe["video-aigc-loading-container"].FirstOrDefault();
                if (container_ele != null)
                {
                    var me_resultimg = UI_INST_Uwp.uielement_uiitem_uicode_fe["video-aigc-loading-resultimg"].FirstOrDefault() as MediaPlayerElement;
                    var me = UI_INST_Uwp.uielement_uiitem_uicode_fe["video-aigc-loading"].FirstOrDefault() as MediaPlayerElement;
                    // The player must be registered under video-aigc-loading whenever the
                    // container exists, since it is used here without a null check.
                    if (me.MediaPlayer != null && me.MediaPlayer.PlaybackSession != null)
                        me.MediaPlayer.Pause();

                    AnimationHelper_Uwp.apply_animation_for_ui(new do_event_info
                    {
                        do_event = eventtype.event_ext,
                        do_event_param = new param_info
                        {
                            animation_dur_millsec = 1001,
                            visible_after_event = false,
                            val = $"rect_change;from-x:0;from-y:0;from-w:1;from-h:1;to-x:150;to-y:295;to-w:0.71;to-h:0.596;from-opa:1;to-opa:0;",
                        },
                        event_ext_name = "animation_local"
                    }, me);

                    // The selector's scale-in is started together with the shrink and queued as
                    // its own UI step.
                    DoPhoFrameLastScaleAnimation_Aigc();
                }
            });
        }

        /// <summary>
        /// Hides the print overlay: it pauses the player and shrinks it to the small box over 1201
        /// ms; this string gives no opacity values, unlike the other hide animations.
        /// </summary>
        void HideVideoPrtLoading()
        {
            StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
            {
                var container_ele = UI_INST_Uwp.uielement_uiitem_uicode_fe["video-prt-loading-container"].FirstOrDefault();
                if (container_ele != null)
                {
                    var me_resultimg = UI_INST_Uwp.uielement_uiitem_uicode_fe["video-prt-loading-resultimg"].FirstOrDefault() as MediaPlayerElement;
                    var me = UI_INST_Uwp.uielement_uiitem_uicode_fe["video-prt-loading"].FirstOrDefault() as MediaPlayerElement;
                    if (me.MediaPlayer != null && me.MediaPlayer.PlaybackSession != null)
                        me.MediaPlayer.Pause();

                    AnimationHelper_Uwp.apply_animation_for_ui(new do_event_info
                    {
                        do_event = eventtype.event_ext,
                        do_event_param = new param_info
                        {
                            animation_dur_millsec = 1201,
                            visible_after_event = false,
                            val = $"rect_change;from-x:0;from-y:0;from-w:1;from-h:1;to-x:150;to-y:295;to-w:0.71;to-h:0.596;",
                        },
                        event_ext_name = "animation_local"
                    }, me);
                }
            });
        }

        /// <summary>
        /// Hides the merge overlay by shrinking the player to the 200, 200, 0.64, 0.54 box and
        /// fading it to 0 over 1201 ms after pausing it.
        /// </summary>
        void HideVideoMergeLoading()
        {
            StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
            {
                var container_ele = UI_INST_Uwp.uielement_uiitem_uicode_fe["video-merge-loading-container"].FirstOrDefault();
                if (container_ele != null)
                {
                    var me = UI_INST_Uwp.uielement_uiitem_uicode_fe["video-merge-loading"].FirstOrDefault() as MediaPlayerElement;
                    if (me.MediaPlayer != null && me.MediaPlayer.PlaybackSession != null)
                        me.MediaPlayer.Pause();

                    AnimationHelper_Uwp.apply_animation_for_ui(new do_event_info
                    {
                        do_event = eventtype.event_ext,
                        do_event_param = new param_info
                        {
                            animation_dur_millsec = 1201,
                            visible_after_event = false,
                            val = $"rect_change;from-x:0;from-y:0;from-w:1;from-h:1;to-x:200;to-y:200;to-w:0.64;to-h:0.54;from-opa:1;to-opa:0;",
                        },
                        event_ext_name = "animation_local"
                    }, me);
                }
            });
        }

        /// <summary>
        /// Finds the first UC_BG_List_Video_Uwp anywhere in the registry and asks it to continue
        /// its current item; it returns quietly if none is registered.
        /// </summary>
        void ContinuePlayVideoCurr()
        {
            // Runs on the calling thread, not through the UI queue, so it relies on being invoked
            // from the UI thread.
            var uc = UI_INST_Uwp.uielement_uiitem_uicode_fe.SelectMany(a => a.Value).FirstOrDefault(a => a is UC_BG_List_Video_Uwp) as UC_BG_List_Video_Uwp;
            if (uc == null)
                return;
            uc.ContinueCurr();
        }

        private void OnClickPhomainPageback()
        {
        }

        /// <summary>
        /// Reacts only when the first argument is a do_event_info whose param val is one of three
        /// style-list commands; any other message is ignored.
        /// </summary>
        void OnDoEventCommon(object[] ps)
        {
            if (ps != null && ps.Length != 0 && ps[0] is do_event_info)
            {
                var doevent = ps[0] as do_event_info;
                // The three flags are exclusive because each compares the same val with a
                // different string; a missing do_event_param makes all three false.
                bool isUp = (doevent.do_event_param != null && doevent.do_event_param.val == "video-style-item-up");
                bool isDown = (doevent.do_event_param != null && doevent.do_event_param.val == "video-style-item-dn");
                bool isToFirst = (doevent.do_event_param != null && doevent.do_event_param.val == "video-style-item-first");

                // Maps up to 0, down to 1 and first to 3 for style_change_common; code 2, scroll
                // to a given item, is never sent from here.
                if (isUp)
                {
                    style_change_common(0);
                }
                else if (isDown)
                {
                    style_change_common(1);
                }
                else if (isToFirst)
                {
                    style_change_common(3);
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Selects the current item of the video style list; it finds the list with the same lookup
        /// style_change_common uses, and logs any exception.
        /// </summary>
        void VideoStylItemSlt()
        {
            try
            {
                // The list is found by its item record: ext_1 must name the UC_BG_List_Video_Uwp
                // type and the uicode must start with content_group-; ValStr is applied to uicode
                // before the prefix test.
                var tar_uname_uicode = UI_INST_Uwp.uielement_uiitem_uicode_item.SelectMany(a => a.Value).FirstOrDefault(a => a.ext_1 == "TypeByName:UC_BG_List_Video_Uwp" && StaticTool.ValStr(a.uicode).StartsWith("content_group-"));
                // The ContainsKey and Any checks ensure that First on the next line has an element
                // to return.
                if (tar_uname_uicode != null && UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(tar_uname_uicode.uicode) && UI_INST_Uwp.uielement_uiitem_uicode_fe[tar_uname_uicode.uicode].Any())
                {
                    var uc = UI_INST_Uwp.uielement_uiitem_uicode_fe[tar_uname_uicode.uicode].First() as UC_BG_List_Video_Uwp;
                    if (uc != null)
                    {
                        uc.SltIntoCurr();
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Scrolls the video style list according to changetype: 0 up, 1 down, 2 to targetcode, 3
        /// to the first item; any other value does nothing.
        /// </summary>
        void style_change_common(int changetype, string targetcode = "")
        {
            try
            {
                var tar_uname_uicode = UI_INST_Uwp.uielement_uiitem_uicode_item.SelectMany(a => a.Value).FirstOrDefault(a => a.ext_1 == "TypeByName:UC_BG_List_Video_Uwp" && StaticTool.ValStr(a.uicode).StartsWith("content_group-"));
                if (tar_uname_uicode != null && UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(tar_uname_uicode.uicode) && UI_INST_Uwp.uielement_uiitem_uicode_fe[tar_uname_uicode.uicode].Any())
                {
                    var uc = UI_INST_Uwp.uielement_uiitem_uicode_fe[tar_uname_uicode.uicode].First() as UC_BG_List_Video_Uwp;
                    if (uc != null)
                    {
                        // targetcode is used only when changetype is 2; its default of an empty
                        // string is passed on unchanged.
                        if (changetype == 0)
                            uc.ScrollToUp();
                        else if (changetype == 1)
                            uc.ScrollToDn();
                        else if (changetype == 2)
                            uc.ScrollToItem(targetcode);
                        else if (changetype == 3)
                            uc.ScrollToFirst();
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
    }
}
