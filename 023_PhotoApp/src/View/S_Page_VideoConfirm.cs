/*
 * Builds the declarative UI tree for the video confirmation screen and returns its root. The root
 * is a hidden 800×480 page whose children are a background image and a centered view box. The view
 * box holds a content layer with the title, home and back buttons, the video preview, the photo
 * slot, the next and re-shoot buttons and a countdown. Behavior is stored as data:
 * condition_event_info lists hold do_event_info steps that find their targets by uicode strings in
 * the "s2" space. A do_event_ref step replays another element's named list, so buttons, hotkeys
 * and timers share one click sequence. Page-level subscriptions refresh image and media paths when
 * video frame or cut notifications arrive, and the loaded list starts playback and the entry
 * animation.
 */
using System.Collections.Generic;
using HorizontalAlignment = System.HorizontalAlignment;
using VerticalAlignment = System.VerticalAlignment;
using Stretch = System.Stretch;
namespace PhotoApp.View
{
    /// <summary>
    /// Has no fields or state; the whole screen comes from GetPage, so building it twice gives two
    /// independent trees with the same ids and uicodes.
    /// </summary>
    public class S_Page_VideoConfirm
    {
        /// <summary>
        /// Builds each element as a separate local first and links parents and children afterwards.
        /// Some properties, such as space_name and effect_name, are also set after construction.
        /// The tree is complete only at the final return, so a new element must be both created and
        /// added to a parent's ele_childs to appear.
        /// </summary>
        public uiitem_base GetPage()
        {
            // The root starts with visible false, so it stays hidden until some step makes it
            // visible. Its uicode "s2-page-pho-main-video-confirm" is the target of the exit
            // animations, the remove_page step and the CustomEle hotkey conditions. Renaming it
            // would break all of those string lookups. fit_to_screen_scl lets the fixed 800×480
            // design size scale to the display.
            uiitem_base item_Page = new uiitem_base
            {
                id = "s2-659e3091-81a2-4491-8f55-5cc9feaa92aa",
                uicode = "s2-page-pho-main-video-confirm",
                uiname = "拍照页面-视频确认",
                visible = false,
                width = 800,
                height = 480,
                fit_to_screen_scl = true,
            };
            // The initializer leaves ele_childs unset, so the list must be created here before the
            // first Add, which would otherwise throw on a null list.
            item_Page.ele_childs = new List<uiitem_base>();
            // Full-size background image layer, stretched with UniformToFill across the 800×480
            // page. fit_to_parent_scl makes it follow the parent's scaling, and it loads a fixed
            // asset path.
            uiitem_base item_bg = new uiitem_base
            {
                id = "s2-7985bfdb-aaab-42cf-94b9-cb5fdb68e470",
                uicode = "s2-pho_mul_bg-video-confirm",
                layer_type = layertype.Img,
                stretch = Stretch.UniformToFill,
                width = 800,
                height = 480,
                fit_to_parent_scl = true,
                file_path = "solu_assets\\screen-ver\\none.png",
                space_name = "s2",
            };
            // The background goes into the root's child list before the view box container, which
            // is added near the end of the method.
            item_Page.ele_childs.Add(item_bg);
            // Centered 800×480 view box that wraps all interactive content. Its ele_childs is
            // created in the initializer, so the content layer can be added to it later without
            // further setup. Its space_name and an ext_1 marker are assigned after the tree is
            // linked.
            uiitem_base item_BG_Container_ViewBox = new uiitem_base
            {
                id = "s2-f767d7e6-4137-4aa4-9e0d-4b6bfac42707",
                uicode = "s2-b98a2bae-1664-42f5-ae66-a40e45a83b33",
                horizontalAlignment = HorizontalAlignment.Center,
                verticalAlignment = VerticalAlignment.Center,
                width = 800,
                height = 480,
                fit_to_parent_scl = true,
                ele_childs = new List<uiitem_base>(),
            };
            // Content layer at the same 800×480 size. Every visible control is appended to its
            // ele_childs at the end of the method, in a fixed order.
            uiitem_base item_content = new uiitem_base
            {
                id = "s2-0a3dc191-8506-4c36-837e-c043806a2b80",
                uicode = "s2-099a989d-4544-470e-9669-0a915170f651",
                width = 800,
                height = 480,
                ele_childs = new List<uiitem_base>(),
            };
            // Title image layer of 244×88 with high-quality bitmap scaling. Unlike the other image
            // layers, it sets no file_path in this method.
            uiitem_base item_title_2_co = new uiitem_base
            {
                id = "s2-60ba2927-5da8-402e-9e70-edbe4028bbc0",
                uicode = "s2-img-title-pho-video-confirm",
                uiname = "顶部title图片",
                layer_type = layertype.Img,
                width = 244,
                height = 88,
                left = 100492,
                top = 31,
                bitmap_caling_mode = bitmap_caling_mode.HighQuality,
                space_name = "s2",
            };
            // Home button. Its click list first shows "s2-page-default" and hides
            // "s2-page-pho-main". It then runs add_page on "s2-confirm-video" and plays an
            // old-movie distortion on this page, and finally removes the page. The confirm-page
            // hotkey and the back-to-home hotkey both replay this list through do_event_ref, so
            // changing it changes them too.
            uiitem_base item_btn_home = new uiitem_base
            {
                id = "s2-d0b3a0be-c888-4175-b9a6-2aa6ed6fbf70",
                uicode = "s2-pho-close-video-confirm",
                uiname = "返回主页",
                layer_type = layertype.Img,
                width = 75,
                height = 75,
                left = 100531,
                top = 126,
                enable_btnstyle = true,
                file_path = "solu_assets\\screen-ver\\home.png",
                bg_color = "1,0,0,0",
                events_after_click = new List<condition_event_info>
                {
                    new condition_event_info
                    {
                        // This group has no conditions list; it only carries the four ordered
                        // steps run on click.
                        id = "s2-592da324-0509-47d8-979e-a0ed592cdeac",
                        events = new List<do_event_info>
                        {
                            //返回首页，一般是默认页面
                            new do_event_info
                            {
                                // The visible and hide steps are marked is_asyn false. The default
                                // page is shown before the main photo page is hidden, in that
                                // order.
                                id= "s2-62ae3f36-de18-4261-9c67-d10fb452f859",
                                do_event=eventtype.visible,
                                is_asyn=false,
                                space_name="s2",
                                do_event_param=new param_info
                                {
                                    id="s2-ac6f0b25-983b-4fa5-97fc-dc8549aaf617",
                                    space_name="s2",
                                    target_uicode="s2-page-default",
                                },
                            },
                            new do_event_info
                            {
                                id= "s2-a946a667-e4ec-4ce0-84be-740541137d9d",
                                do_event=eventtype.hide,
                                is_asyn=false,
                                space_name="s2",
                                do_event_param=new param_info
                                {
                                    id="s2-b2b635ca-5f5c-42c3-a128-90b8db11b43b",
                                    space_name="s2",
                                    target_uicode="s2-page-pho-main",
                                },
                            },

                            new do_event_info
                            {
                                id= "s2-485bbba6-8eca-4415-bbe0-42f3e219899c",
                                do_event=eventtype.add_page,
                                space_name="s2",
                                do_event_param=new param_info
                                {
                                    id="s2-07c3cb35-31f6-4da1-bcbb-151804de14f6",
                                    space_name="s2",
                                    target_uicode="s2-confirm-video",
                                },
                            },
                            new do_event_info
                            {
                                id= "s2-d969a32a-a51e-4673-b5f0-084a3380354d",
                                do_event=eventtype.do_animation,
                                do_event_delay=200,
                                space_name="s2",
                                do_event_param=new param_info
                                {
                                    id="s2-35b8bf6e-1671-4576-8863-233adf941f4f",
                                    animation_type=ShaderEffectType.Distortion_OldMovie_Show,
                                    animation_dur_millsec=801,
                                    visible_after_event=false,
                                    space_name="s2",
                                    target_uicode="s2-page-pho-main-video-confirm",
                                },
                                events_after_done=new List<condition_event_info>
                                {
                                    new condition_event_info
                                    {
                                        // Nested in the animation's events_after_done, so the
                                        // removal waits for the effect to finish instead of
                                        // cutting it short. For example, a 200 ms delay plus 801
                                        // ms of animation puts the remove_page step about 1001 ms
                                        // after the animation step is scheduled.
                                        // visible_after_event false leaves the page hidden while
                                        // it is removed.
                                        id="s2-98e9e300-7f97-4ce4-9c66-f8284934682d",
                                        events=new List<do_event_info>
                                        {
                                            new do_event_info
                                            {
                                                // Removes this page itself, named by its own root
                                                // uicode, and detaches it once it has faded out.
                                                id="s2-cf54a44b-fa64-41c6-b7b5-46956048d90d",
                                                do_event=eventtype.remove_page,
                                                space_name="s2",
                                                do_event_param=new param_info
                                                {
                                                    id="s2-a0397707-a0c1-4068-97d9-4a9c49fdcc5e",
                                                    space_name="s2",
                                                    target_uicode="s2-page-pho-main-video-confirm",
                                                },
                                            },
                                        },
                                    },
                                },
                            },

                        },
                    },
                },
                space_name = "s2",
            };

            // Back button. On click it shows "s2-page-pho-main" and then replays the
            // events_after_click list of the re-shoot container "s2-real_1_pho-re-video-confirm".
            // Going back therefore runs the same stop-loading, re-add and exit-animation sequence
            // as re-shooting. The page-up hotkey replays this list in turn.
            uiitem_base item_btn_back = new uiitem_base
            {
                id = "s2-1d506552-dccc-497a-9c8a-9a1e558987b4",
                uicode = "s2-code-back-pho-video-confirm",
                uiname = "返回上一个页面-风格选择页面",
                layer_type = layertype.Img,
                width = 75,
                height = 75,
                left = 100620,
                top = 126,
                enable_btnstyle = true,
                file_path = "solu_assets\\screen-ver\\back.png",
                events_after_click = new List<condition_event_info>
                {
                    new condition_event_info
                    {
                        // Both steps run in list order: the previous page is made visible first,
                        // and only then is the re-shoot sequence started by reference.
                        id = "s2-25782125-4f9f-4d9d-b861-237c05f07798",
                        events = new List<do_event_info>
                        {
                            new do_event_info
                            {
                                // Shows the main photo page before the referenced re-shoot logic
                                // runs its 200 ms delayed exit animation on this page.
                                id = "s2-e88732bc-1056-4022-a766-74fcb9dc800c",
                                do_event = eventtype.visible,
                                is_asyn=false,
                                space_name = "s2",
                                event_name="显示上一个页面",
                                do_event_param = new param_info
                                {
                                    id = "s2-6a297bb2-e182-4ad4-9a79-60451b704a81",
                                    space_name = "s2",
                                    target_uicode = "s2-page-pho-main",
                                },
                            },
                            new do_event_info
                            {
                                id = "s2-d03ee861-ddf7-45f4-a327-b5bff20da080",
                                //确认图片回退
                                do_event = eventtype.do_event_ref,
                                is_asyn=false,
                                space_name = "s2",
                                event_name="显示上一个页面",
                                do_event_param = new param_info
                                {
                                    id = "s2-59346cfa-8d4c-46ce-aed9-58d3e7e1cced",
                                    space_name = "s2",
                                    target_uicode = "s2-real_1_pho-re-video-confirm",
                                    ref_event_name="events_after_click"
                                },
                            },
                        },
                    },
                },
                space_name = "s2",
            };
            // Rounded video card of 330×330 at (67,36), with a radius of 15 on each corner through
            // enable_viewbox_corner. Its children are the media layer and the clickable play
            // overlay, both also 330×330, so they fill it exactly. Its space_name and drop shadow
            // are assigned after the children are linked.
            uiitem_base item_row_1 = new uiitem_base
            {
                id = "s2-2b765d90-0628-4f8d-9397-97fdab6b29c2",
                uicode = "s2-confirm-record-video",
                uiname = "视频播放按钮-容器",
                enable_viewbox_corner = true,
                width = 330,
                height = 330,
                left = 67,
                top = 36,
                corner = 15,
                corner_topLeft = 15,
                corner_topRight = 15,
                corner_bottomRight = 15,
                corner_bottomLeft = 15,
            };
            // Media layer for the recorded clip. Audio is off and playback starts at 300 ms, and
            // it does not start on its own: the play overlay starts it with media_play. is_dynamic
            // and the {cache-dir-name} and {mergename} placeholders mark the path as resolved at
            // run time. The subscription handlers reassign it through img_path_changed when a new
            // cut is ready.
            uiitem_base item_Video = new uiitem_base
            {
                id = "s2-f0f16c64-df11-46a3-aabf-06f943ebbdb8",
                uicode = "s2-confirm-video",
                media_start_pos_ms = 300,
                layer_type = layertype.Media,
                width = 330,
                height = 330,
                is_audio_enable = false,
                is_auto_play = false,
                is_dynamic = true,
                bg_img_file_type = bg_img_file_type.file_path_normal,
                file_path = "{cache-dir-name}\\video\\cut\\{mergename}-cut-1.mp4",
                events_after_click = new List<condition_event_info>
                {
                    new condition_event_info
                    {
                        // Clicking the video itself runs add_page on its own uicode and slides the
                        // play overlay back in from above. Tapping during or after playback
                        // therefore brings back the cover and play button.
                        id = "s2-a98f49c4-9f1e-4c29-bad3-e2bd18e03564",
                        events = new List<do_event_info>
                        {
                            new do_event_info
                            {
                                // add_page names this media element's own uicode, the same target
                                // that the home, next and re-shoot sequences use before leaving.
                                id = "s2-7e7c6966-4759-4de5-90e5-6ab6cae47cb4",
                                do_event = eventtype.add_page,
                                space_name = "s2",
                                do_event_param = new param_info{
                                    id = "s2-4ef2e769-fc67-4a58-9e92-3066c09b66b7",

                                    space_name = "s2",
                                    target_uicode = "s2-confirm-video"
                                },
                            },
                            new do_event_info
                            {
                                id = "s2-bbeafc2b-68bc-4e83-9ee8-3f25e2effafa",
                                do_event = eventtype.do_animation,
                                space_name = "s2",
                                do_event_param = new param_info
                                {
                                    id = "s2-209cd370-586d-4a21-8404-f1fd9d11c7d2",
                                    animation_type=ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromUp,
                                    visible_after_event=true,
                                    space_name = "s2",
                                    target_uicode = "s2-btn-video-play-confirm"
                                }
                            },
                        }
                    }
                },
                space_name = "s2",
            };
            // Transparent full-card overlay with the cover frame, a dark mask and a play icon
            // inside it. Clicking it starts the video and then hides the overlay itself. Page load
            // and the video's own click both target it by uicode, so the uicode must stay
            // "s2-btn-video-play-confirm".
            uiitem_base item_Btn_play = new uiitem_base
            {
                id = "s2-573dfd58-8ab1-4eda-9789-d513b8d14ed3",
                uicode = "s2-btn-video-play-confirm",
                width = 330,
                height = 330,
                bg_color = "0,255,255,255",
                events_after_click = new List<condition_event_info>
                {
                    new condition_event_info
                    {
                        // The two steps are media_play on "s2-confirm-video", then hiding this
                        // overlay 150 ms later.
                        id = "s2-9baec448-4b67-4ab4-b039-6603b18c5686",
                        events = new List<do_event_info>
                        {
                            new do_event_info
                            {
                                // Playback is requested first, so the overlay still covers the
                                // media layer while the first frames render.
                                id = "s2-578c56e9-d629-4e70-ba65-32112559f57b",
                                do_event = eventtype.media_play,
                                space_name = "s2",
                                do_event_param= new param_info
                                {
                                    id = "s2-a97e77cb-414f-40a3-a5e6-6b05ceb29852",
                                    space_name = "s2",
                                    target_uicode = "s2-confirm-video"
                                },
                            },
                            new do_event_info
                            {
                                id = "s2-ev-ani-hide-btn-play",
                                do_event_delay=150,
                                do_event = eventtype.hide,

                                space_name = "s2",
                                do_event_param= new param_info
                                {
                                    id = "s2-f1ed6b75-ef61-4238-b4eb-de6fc2000e57",
                                    space_name = "s2",
                                    target_uicode = "s2-btn-video-play-confirm"
                                },
                                event_name="必须延迟隐藏，否则可能与播放的视频渲染冲突导致黑屏现象，如果延迟时长不够，需要延长。>=100"
                            },

                        }
                    },
                },
                space_name = "s2",
            };
            // Cover image showing the clip's first frame from the placeholder path in the cache
            // folder. When the "video-frame-first-done" subscription fires, update_img_source is
            // run on this uicode so the cover is reloaded.
            uiitem_base item_img_ani = new uiitem_base
            {
                id = "s2-80ad0feb-f8c9-4bf1-9dc5-7b1bcc85c944",
                uicode = "s2-img-video-frame-first",
                layer_type = layertype.Img,
                width = 330,
                height = 330,
                file_path = "{cache-dir-name}\\video\\frame\\{mergename}-frame-first.jpg",
                space_name = "s2",
            };
            // Translucent solid layer, 330×330, placed between the cover frame and the play icon
            // in the overlay's child list, to darken the frame.
            uiitem_base item_mask_img = new uiitem_base
            {
                id = "s2-fdf91949-2779-449c-856d-40d541ce1184",
                uicode = "s2-1a51ac08-1ea6-4414-b036-96c3abbd46b3",
                layer_type = layertype.Img,
                width = 330,
                height = 330,
                bg_color = "50,0,0,0",
                space_name = "s2",
            };
            // Play icon centered on the cover frame through the centerH and centerV relative
            // rules. The fixed left and top match that centering: (330 − 130) / 2 = 100 on each
            // axis. Both placements therefore agree if the relative rules are not applied.
            // Changing the icon size means updating both.
            uiitem_base item_play_ico = new uiitem_base
            {
                id = "s2-464c1dc9-44da-4e04-b082-73086fea1c96",
                uicode = "s2-img-video-play-arraw",
                uiname = "视频播放按钮",
                layer_type = layertype.Img,
                width = 130,
                height = 130,
                left = 100,
                top = 100,
                file_path = "solu_assets\\screen-ver-trans\\video-play.png",
                relative_info_centerH = new relative_loca_info
                {
                    rela_type = relative_type.centerH,
                    ref_uicode = "s2-img-video-frame-first"
                },
                relative_info_centerV = new relative_loca_info
                {
                    rela_type = relative_type.centerV,
                    ref_uicode = "s2-img-video-frame-first"
                },
                space_name = "s2",
            };
            // Child order is frame, mask, icon, so the mask comes after the frame and the icon
            // comes last.
            item_Btn_play.ele_childs = new List<uiitem_base>
            {
                item_img_ani,
                item_mask_img,
                item_play_ico,
            };
            // The overlay is listed after the media layer inside the card. Hiding the overlay
            // after a delay is what exposes the playing video.
            item_row_1.ele_childs = new List<uiitem_base>
            {
                item_Video,
                item_Btn_play,
            };
            // The shadow parameters are a semicolon-separated string, and the photo card reuses
            // exactly the same string, so both cards match.
            item_row_1.space_name = "s2";
            item_row_1.effect_name = "DropShadowEffect;255,0,0,0;10;315;8;0.3";
            // Photo slot beside the video card at (430,36), 330×326, with the same 15-unit rounded
            // corners and shadow. It is dynamic with a file-path image source, but no file_path is
            // set here.
            uiitem_base item_row_2 = new uiitem_base
            {
                id = "s2-f02e2323-fd8a-459e-bc86-96153b1eac8a",
                uicode = "s2-confirm-pho-0",
                uiname = "照片1",
                enable_viewbox_corner = true,
                layer_type = layertype.Img,
                width = 330,
                height = 326,
                left = 430,
                top = 36,
                corner = 15,
                corner_topLeft = 15,
                corner_topRight = 15,
                corner_bottomRight = 15,
                corner_bottomLeft = 15,
                is_dynamic = true,
                bg_img_file_type = bg_img_file_type.file_path_normal,
                space_name = "s2",
                effect_name = "DropShadowEffect;255,0,0,0;10;315;8;0.3",
            };
            // Bottom tip image across the full 800 width at top 617, loaded from a shared asset
            // with high-quality scaling.
            uiitem_base item_img_next_copy = new uiitem_base
            {
                id = "s2-a5e749a4-c7e4-4dcc-a85a-48dddd554481",
                uicode = "s2-img-look-up-text-video-copy-copy",
                uiname = "录制视频-底部文字",
                layer_type = layertype.Img,
                width = 800,
                height = 58,
                top = 617,
                bitmap_caling_mode = bitmap_caling_mode.HighQuality,
                file_path = "solu_assets\\common\\tip-pho-vd.png",
                space_name = "s2",
            };
            // Next container at (430,382), 250×71, with clip_to_bounds false. Its children are the
            // next image button and a transparent click mask of the same size.
            uiitem_base item_mask_next_copy = new uiitem_base
            {
                id = "s2-3a698131-8d2e-4bd6-b6af-999f5b5c6fa6",
                uicode = "s2-real_1_next-video-confirm",
                uiname = "下一步",
                clip_to_bounds = false,
                width = 250,
                height = 71,
                left = 430,
                top = 382,
            };
            // Next image button. On click it refreshes the container's image source and makes the
            // container visible after 1000 ms. The inline note says this delay must exceed the
            // preview's start delay. It then re-adds "s2-confirm-video" and replays its own
            // do_events_1 list. The next hotkey replays this click list.
            uiitem_base item_mask2_next_copy = new uiitem_base
            {
                id = "s2-1f1b97f7-ed0d-4568-978a-c772d904398e",
                uicode = "s2-img_real_1_pho_next-video-confirm",
                layer_type = layertype.Img,
                width = 250,
                height = 71,
                bitmap_caling_mode = bitmap_caling_mode.HighQuality,
                enable_btnstyle = true,
                file_path = "solu_assets\\screen-ver\\next.png",
                bg_color = "1,0,0,0",
                events_after_click = new List<condition_event_info>
                {
                    new condition_event_info
                    {
                        // The four click steps run in order: refresh, delayed show, re-add the
                        // media element, then a reference to do_events_1.
                        id = "s2-23c074c6-eb36-4a69-8fbd-17de53cee1ba",
                        events = new List<do_event_info>
                        {
                            new do_event_info
                            {
                                // update_img_source targets the parent container
                                // "s2-real_1_next-video-confirm", not this image.
                                id= "s2-5153b9d4-476c-4580-b910-7c1fa310f3d5",
                                do_event =eventtype.update_img_source,
                                is_asyn=false,
                                space_name ="s2",
                                do_event_param = new param_info
                                {
                                    id="s2-1f0c058e-a550-4f6d-9b20-8ed9a3899a75",
                                    space_name ="s2",
                                    target_uicode="s2-real_1_next-video-confirm",
                                }
                            },
                            //确认图片的动效
                            new do_event_info
                            {
                                 id="s2-618a5b15-773a-43f1-add0-ff7a49bd3243",
                                 do_event=eventtype.visible,
                                  do_event_delay=1000,//需要大于started preview 的延时。
                                 space_name ="s2",
                                 do_event_param = new param_info
                                {
                                    id="s2-e501b3f0-fad6-4225-9ebb-ed8e43413a45",
                                    space_name ="s2",
                                    target_uicode="s2-real_1_next-video-confirm"
                                } ,

                            },
                            new do_event_info
                            {
                                id = "s2-5767b634-f797-4cb8-883e-9241f5a0e3ae",
                                do_event = eventtype.add_page,
                                space_name = "s2",
                                do_event_param = new param_info{
                                    id = "s2-973b050a-4cf8-488a-b96b-453723a149f8",

                                    space_name = "s2",
                                    target_uicode = "s2-confirm-video"
                                },
                            },
                            new do_event_info
                            {
                                id = "8ea2a250-6716-42d7-a8b8-49fb0add61c7",
                                do_event = eventtype.do_event_ref,
                                space_name = "s2",
                                do_event_param = new param_info
                                {
                                    id = "s2-21806016-46ac-4918-8bb1-7b4a58bdfa55",
                                    space_name = "s2",
                                    target_uicode = "s2-img_real_1_pho_next-video-confirm",
                                    ref_event_name="do_events_1"
                                },
                                event_name="最终确认图片和视频后，继续下一个页面"
                            },
                        },
                    },
                },
                do_events_1 = new  List<condition_event_info>
                {
                    new condition_event_info
                    {
                        // Reached by name through the do_event_ref step that passes ref_event_name
                        // "do_events_1" for this element. Its single step sets no do_event. Its
                        // follow-up group carries one condition on the KeyValueDict entry
                        // "curr_photype" and lists no events.
                        id = "s2-f6df55b9-ec10-4f06-8234-62b8af422035",
                        name="最终确认图片和视频后，继续下一个页面(可能直接是模板编辑，可能是ai合成页面）",
                        events=new List<do_event_info>()
                        {
                             new do_event_info
                                {
                                    id = "s2-id-ev-init-card-info",
                                    space_name = "s2",
                                    event_name="条件性执行：卡片模式执行，卡片相关的数据处理 仅仅在卡片模式下有效； 该事件不要放在aigc页面执行，因为可能会跳过合成页面",
                                    events_after_done=new List<condition_event_info>
                                    {
                                        new condition_event_info
                                        {
                                            id = "s2-fa2a7b92-ec8a-4460-aef0-eed5a12248bc",
                                            conditions=new List<do_event_conditon>
                                            {
                                                new do_event_conditon
                                                {
                                                    // Compares the KeyValueDict value stored under
                                                    // "curr_photype" with the string "6".
                                                    id = "s2-0c0ea94e-2ef6-4560-8d9c-3c62877a4db4",
                                                    target_sysvar=condition_target_sysvar.KeyValueDict,
                                                    target_val="6",
                                                    target_sysvar_param="curr_photype"
                                                },
                                            },
                                        },
                                    }
                                },

                        }
                    },
                },
            };
            // Transparent mask over the next image, 250×71. It forwards its click to another
            // element's events_after_click by uicode. ext_1 holds semicolon-separated key:value
            // settings: a 500 ms click-enable delay, plus visible-ref and hide-ref entries naming
            // the next image.
            uiitem_base item_mask_img_next_copy = new uiitem_base
            {
                id = "s2-1f1b97f7-ed0d-4568-978a-c772d904398e-mask",
                uicode = "2f769bcf-395a-406e-9acb-6d568e0d3239",
                layer_type = layertype.Img,
                width = 250,
                height = 71,
                bg_color = "0,0,0,0",
                events_after_click = new List<condition_event_info>
                {
                    new condition_event_info
                    {
                        // A single forwarding step with no conditions and no space_name.
                        id = "bb35ba54-0e76-4607-b85e-42f9769944fe",
                        events=new List<do_event_info>
                        {
                            new do_event_info
                            {
                                // The target_uicode here is "img_real_1_pho_next-video-confirm",
                                // while ext_1 names "s2-img_real_1_pho_next-video-confirm".
                                id = "73a4a4f1-698e-4ddf-b5fc-584dbd4e3295",
                                do_event = eventtype.do_event_ref,
                                do_event_param = new param_info
                                {
                                    id = "7c64d2fa-898e-4559-89d3-f5cdffecec7e",
                                    target_uicode = "img_real_1_pho_next-video-confirm",
                                    ref_event_name="events_after_click"
                                }
                            },
                        }
                    },
                },
                ext_1 = "click_enable_after_click_delay:500;visible-ref:s2-img_real_1_pho_next-video-confirm;hide-ref:s2-img_real_1_pho_next-video-confirm;",
            };
            // The image is listed before the mask, so the mask comes later in the child list of
            // the same container.
            item_mask_next_copy.ele_childs = new List<uiitem_base>
            {
                item_mask2_next_copy,
                item_mask_img_next_copy,
            };
            // Space names for the container and image are assigned after they are linked rather
            // than in their initializers.
            item_mask_next_copy.space_name = "s2";
            item_mask2_next_copy.space_name = "s2";
            // This shadow string differs from the cards' shadow and is also used on the re-shoot
            // image, so the two action buttons look alike.
            item_mask2_next_copy.effect_name = "DropShadowEffect;255,255,255,255;20;60;5;0.8";
            // Re-shoot container at (121,382), mirroring the next container's 250×71 size. Its
            // click list has two steps. The first has no do_event and runs a follow-up group: it
            // stops the loading animations, re-adds "s2-confirm-video" and replays the main photo
            // page's do_events_2. The second fades this page out after 200 ms over 801 ms and
            // leaves it hidden. The back button and the re-shoot hotkey both replay this list.
            uiitem_base item_mask_next_copy_copy = new uiitem_base
            {
                id = "s2-fd5688b2-9334-4884-bb1e-4817cde2d228",
                uicode = "s2-real_1_pho-re-video-confirm",
                uiname = "重新拍照按钮",
                clip_to_bounds = false,
                width = 250,
                height = 71,
                left = 121,
                top = 382,
                enable_btnstyle = true,
                bg_color = "1,0,0,0",
                events_after_click = new List<condition_event_info>
                {
                    new condition_event_info
                    {
                        // Two top-level steps: the preparation step with nested follow-ups, then
                        // the exit animation of this page.
                        id = "s2-2a70d20e-ca20-4e00-a65c-f074fac8e5f2",
                        events=new List<do_event_info>
                        {
                            new do_event_info
                            {
                                // Sets no do_event and acts only as a holder for its
                                // events_after_done group. Its event_name says it returns the
                                // camera to preview mode to wait for a new shot.
                                id = "s2-e1914705-cc33-4a68-aa57-629ec1cce592",
                                space_name="s2",
                                events_after_done=new List<condition_event_info>
                                {
                                    new condition_event_info
                                    {
                                        // Three follow-up steps run in order: stop animations,
                                        // re-add the media element, then a reference to the main
                                        // photo page's do_events_2.
                                        id = "s2-aca9aad3-5e2c-4e95-ae8d-5d7f64bc2e34",
                                        events=new List<do_event_info>
                                        {
                                            new do_event_info
                                            {
                                                // A single target_uicode lists four loading element
                                                // uicodes separated by commas. The same comma-list
                                                // form appears in the hide and visible steps of this
                                                // file.
                                                id = "s2-5db1f409-5a3a-409f-a1c6-4c2a3a5fd4a1",
                                                do_event=eventtype.stop_animation,
                                                space_name="s2",
                                                do_event_param=new param_info
                                                {
                                                    id="s2-51545f26-ccf4-46f4-bde4-9d7987374ff9",
                                                    space_name="s2",
                                                    target_uicode="s2-bg2-loading-1-1,s2-bg2-loading-1-2,s2-bg2-loading-1-3,s2-bg2-loading-1-4"
                                                },
                                            },
                                            //1、先显示视频所在的容器
                                            new do_event_info
                                            {
                                                id = "s2-24b619df-8875-4a8c-b238-d1f21f319f29",
                                                do_event = eventtype.add_page,
                                                space_name = "s2",
                                                do_event_param = new param_info{
                                                    id = "s2-68278462-efef-481c-b02b-43774e58a950",

                                                    space_name = "s2",
                                                    target_uicode = "s2-confirm-video"
                                                },
                                            },
                                            new do_event_info
                                            {
                                                id = "s2-a1ec5ebb-4f74-41dd-b7fc-cbe5e501bba0",
                                                do_event = eventtype.do_event_ref,
                                                space_name = "s2",
                                                do_event_param = new param_info
                                                {
                                                    id = "s2-0285e80b-433e-441d-a9d4-278232bdb5d3",
                                                    space_name = "s2",
                                                    target_uicode = "s2-page-pho-main",
                                                    ref_event_name="do_events_2"
                                                },
                                            },

                                        },
                                    },
                                },
                                event_name="使拍照处于预览模式 ，等待用户重新拍照"
                            },
                            //视频显示页面删除 再显示自身
                            new do_event_info
                            {
                                id= "s2-13e40d54-fb3b-43e9-8f59-d787e2439e21",
                                do_event=eventtype.do_animation,
                                do_event_delay=200,
                                space_name="s2",
                                do_event_param=new param_info
                                {
                                    id="s2-40e78a21-9702-4f0b-8e63-af705b6bd6b3",
                                    animation_type=ShaderEffectType.Distortion_OldMovie_Show,
                                    animation_dur_millsec=801,
                                    visible_after_event=false,
                                    space_name="s2",
                                    target_uicode="s2-page-pho-main-video-confirm",
                                }
                            },
                        },
                    },
                },
                do_events_1 = new List<condition_event_info>
                {
                    new condition_event_info
                    {
                        // Named list of preparation steps before a new shot. It hides the finished
                        // photo slots and their delete buttons, enables the automatic-capture
                        // events and hides the overlay layers. It then shows "s2-real_1". Only
                        // callers that pass ref_event_name "do_events_1" for this element run it.
                        id = "s2-f713402e-3086-4b8c-9c21-38acdd6600b0",
                        name="重新拍照前的准备工作",
                        events=new List<do_event_info>{
                            new do_event_info
                                {
                                    // Hides eight uicodes in one step: four done-photo slots and
                                    // their four matching delete buttons.
                                    id = "s2-16494e09-1829-4d70-b131-1935c712f088",
                                    do_event = eventtype.hide,
                                    is_asyn=false,
                                    space_name = "s2",
                                    do_event_param = new param_info
                                    {
                                        id="s2-e2b6088c-c514-44c0-9a80-13bffaa78f51",
                                        space_name = "s2",
                                        target_uicode = "s2-real_1_pho_done_1,s2-real_1_pho_done_2,s2-real_1_pho_done_3,s2-real_1_pho_done_4,s2-real_1_pho_done_1_del,s2-real_1_pho_done_2_del,s2-real_1_pho_done_3_del,s2-real_1_pho_done_4_del",
                                    },
                                    desc="隐藏3张已有拍照",
                                },
                                new do_event_info
                                {
                                    id = "s2-fa1289b3-3d89-4c4f-baea-b85f03e549f6",
                                    do_event = eventtype.enable_doevent,
                                    is_asyn=false,
                                    space_name = "s2",
                                    do_event_param = new param_info
                                    {
                                        id = "s2-92af3bbf-89f0-49bd-8526-0c9b37dd1bb7",
                                        space_name = "s2",
                                        val_text="true",
                                        val_uicode="s2-id-ev-auto-pho-4,s2-id-ev-auto-pho-3,s2-id-ev-auto-pho-2,",
                                        val = "enable",
                                    },
                                    event_name="启用自动拍摄下一张",
                                },
                                new do_event_info
                                {
                                    id= "s2-babf2ed7-dff5-4333-8ca2-6fb561be4efc",
                                    do_event=eventtype.hide,
                                    is_asyn=false,
                                    space_name="s2",
                                    do_event_param=new param_info
                                    {
                                         id="s2-27a8841f-286a-4518-adc1-c41262717700",
                                        space_name="s2",
                                        target_uicode="s2-real_1_pho_1,s2-real_1_pho_2,s2-real_1_pho_3,s2-real_1_pho_4,s2-real_1_pho-re,s2-real_1_next",
                                         },
                                    desc="隐藏覆盖层",
                                },
                                new do_event_info
                                {
                                    id= "s2-bbe0edb7-ae39-4205-b9ac-5009fcf2b1a4",
                                    do_event=eventtype.visible,
                                    is_asyn=false,
                                    space_name="s2",
                                    do_event_param=new param_info
                                    {
                                        id="s2-9b8a7317-e4c9-4228-b71d-d40fbd5a75e9",
                                        space_name="s2",
                                        target_uicode="s2-real_1"
                                    },//那些共用的标注，也需要显示出来
                                },

                        }
                    }
                }
            };
            // A countdown of 60000 ms, which is one minute. When it runs out, it
            // replays the home button's click handler, so an idle visitor is returned to the
            // start. The text holds one vector glyph per key, 0 to 9 and s, used to draw the
            // remaining time.
            uiitem_base item_mask2_next_copy_copy = new uiitem_base
            {
                id = "s2-847770c2-ffab-4944-9632-b4d15f0813cd",
                uicode = "s2-page-counter-pho-video-confirm",
                layer_type = layertype.PageCountDownPath,
                stretch = Stretch.UniformToFill,
                width = 76,
                height = 16,
                left = 1758,
                top = 96,
                count_down_during_millsec = 60000,
                text_color = "255,255,255,255",
                text = "0:M1.72972,1.68115 Q1.82857,0.964467 2.38462,0.482558 Q2.94067,0.000650406 3.65735,0.000650406 L16.0387,0.000650406 L14.3088,12.382 Q14.1852,13.0987 13.6415,13.5806 Q13.0978,14.0625 12.3811,14.0625 L0,14.0625 L1.72972,1.68115 Z M6.35109,2.3237 L5.01658,11.7147 L9.68738,11.7147 L11.0219,2.3237 L6.35109,2.3237 Z;1:M5.06652 14.3086L0.371009 14.3086L1.92794 3.23705L0.000310659 3.50889L0.371009 0.938716L7.0683 -0.000389099L5.06652 14.3086Z;2:M10.8183 2.34713L6.0981 2.34713L5.87568 4.22534L1.18017 4.22534L1.77329 -0.00062561L15.8351 -0.00062561L14.6489 8.45131L4.7883 8.45131L4.34346 11.7382L13.2649 11.7382L14.3276 10.7991L13.8581 14.0859L1.47673 14.0859Q0.760042 14.0859 0.339917 13.604Q-0.0802079 13.1221 0.018645 12.4054L0.908322 6.10355L10.2746 6.10355L10.8183 2.34713Z;3:M10.2561 7.95832L1.80413 7.95832L2.1254 5.61056L10.5773 5.61056L11.0469 2.3237L1.65585 2.3237L1.97712 0.000650406L16.0637 0.000650406L14.309 12.382Q14.2102 13.0987 13.6541 13.5806Q13.0981 14.0625 12.4061 14.0625L6.20931e-05 14.0625L0.346047 11.7147L9.71237 11.7147L10.2561 7.95832Z;4:M2.27335 0.000650406L7.66083 0.000650406L5.09066 8.89742L8.74822 8.89742L9.88503 0.91504L9.06949 0.000650406L14.7041 0.000650406L13.4437 8.89742L15.3219 8.89742L15.0007 11.2452L13.1225 11.2452L12.727 14.0625L8.03153 14.0625L8.42694 11.2452L-0.000270963 11.2452L0.321001 8.89742L2.81704 0.593768L2.27335 0.000650406Z;5:M9.68738 11.664L10.3052 7.43799L0.914181 7.43799L1.85328 0.839545L1.03775 -0.000704765L16.0387 -0.000704765L15.7174 2.27291L6.35109 2.27291L5.93097 5.09023L15.322 5.09023L14.4076 11.664L14.3088 12.3312Q14.1852 13.0479 13.6415 13.5298Q13.0978 14.0117 12.3811 14.0117L-0.000208735 14.0117L0.44463 10.7248L1.26017 11.664L9.68738 11.664Z;6:M15.5138 2.3237L6.14753 2.3237L5.77683 4.91859L15.1431 4.91859L13.8828 14.0625L1.47673 14.0625Q0.760042 14.0625 0.339917 13.5806Q-0.0802079 13.0987 0.018645 12.382L1.77329 0.000650406L15.8351 0.000650406L15.5138 2.3237ZM5.45556 7.26635L4.81301 11.7147L9.50853 11.7147L10.1264 7.26635L5.45556 7.26635Z;7:M14.0863 2.34713L7.26542 14.0859L2.59462 14.0859L9.31662 2.34713L-0.000270963 2.34713L0.345714 -0.00062561L14.4075 -0.00062561L14.0863 2.34713Z;8:M1.72972 1.70459Q1.85328 0.987905 2.40933 0.493639Q2.96538 -0.00062561 3.65735 -0.00062561L16.0634 -0.00062561L14.3088 12.4054Q14.2099 13.1221 13.6539 13.604Q13.0978 14.0859 12.3811 14.0859L-0.000208735 14.0859L1.72972 1.70459ZM6.35109 2.34713L5.88154 5.634L10.5771 5.634L11.0466 2.34713L6.35109 2.34713ZM5.56027 7.98176L5.01658 11.7382L9.7121 11.7382L10.2558 7.98176L5.56027 7.98176Z;9:M10.108 8.89742L0.741646 8.89742L1.97731 0.000650406L16.0639 0.000650406L14.3092 12.382Q14.2104 13.0987 13.6543 13.5806Q13.0983 14.0625 12.4063 14.0625L0.000248373 14.0625L0.370947 11.7147L9.71255 11.7147L10.108 8.89742ZM6.35155 2.3237L5.73372 6.54966L10.454 6.54966L11.0471 2.3237L6.35155 2.3237Z;s:M7.36479 8.05721L7.58721 6.40142L0.4698 6.40142L1.43362 0.000686646L12.8017 0.000686646L12.3322 3.06513L8.22976 3.06513L8.3039 2.37316L5.46187 2.37316L5.21474 4.02895L12.1097 4.02895L11.6155 8.77389Q11.4425 9.49058 10.8246 9.96013Q10.2068 10.4297 9.49013 10.4297L0.000248373 10.4297L0.4698 7.1181L1.18648 8.05721L7.36479 8.05721Z;",
                space_name = "s2",
                events_after_pagetimeout = new List<condition_event_info>
                {
                    new condition_event_info
                    {
                        // When the countdown expires, this group replays the events_after_click
                        // list of the element whose uicode is "s2-pho-close", resolved by name in
                        // the "s2" space.
                        id = "s2-e56ab867-3d60-4089-9fc5-319f5e1c9484",
                        events = new List<do_event_info>
                        {
                            new do_event_info
                            {
                                // A single do_event_ref with no conditions on the timeout group.
                                id = "s2-63fd2816-a375-43a8-a6e0-8e4ef518f30e",
                                do_event = eventtype.do_event_ref,
                                space_name = "s2",
                                do_event_param = new param_info
                                {
                                    id = "s2-4f91bd6e-b716-4668-885f-de583fa5b58d",
                                    space_name = "s2",
                                    target_uicode = "s2-pho-close",
                                    ref_event_name="events_after_click",
                                }
                            },
                        }
                    },

                },
                ext_1="16",
                ext_2="2",
                ext_3="80"
            };
            // Transparent mask at the same position and size as the re-shoot container, (121,382)
            // and 250×71, so it lies exactly over it. Its click forwards to a named
            // events_after_click list. ext_1 uses the same key:value format as the next mask, with
            // a 500 ms click-enable delay and visible-ref and hide-ref entries for the re-shoot
            // container.
            uiitem_base item_mask_next_copy_copy_copy = new uiitem_base
            {
                id = "s2-fd5688b2-9334-4884-bb1e-4817cde2d228-mask",
                uicode = "eabd4df5-e027-432b-93dc-f73fa5580faa",
                layer_type = layertype.Img,
                width = 250,
                height = 71,
                left = 121,
                top = 382,
                bg_color = "0,0,0,0",
                events_after_click = new List<condition_event_info>
                {
                    new condition_event_info
                    {
                        // A single forwarding step with no space_name.
                        id = "0d96811f-dd32-46ec-b12c-6688b6f28383",
                        events=new List<do_event_info>
                        {
                            new do_event_info
                            {
                                // The target_uicode is "real_1_pho-re-video-confirm", while ext_1
                                // names "s2-real_1_pho-re-video-confirm".
                                id = "cdd1d47b-3390-424e-b688-631350a2e304",
                                do_event = eventtype.do_event_ref,
                                do_event_param = new param_info
                                {
                                    id = "b6691fdb-29ea-4cc2-944e-70ddaef4012d",
                                    target_uicode = "real_1_pho-re-video-confirm",
                                    ref_event_name="events_after_click"
                                }
                            },
                        }
                    },

                },
                ext_1 = "click_enable_after_click_delay:500;visible-ref:s2-real_1_pho-re-video-confirm;hide-ref:s2-real_1_pho-re-video-confirm;",
            };
            // Image face of the re-shoot button inside its container, 250×71, with the same bright
            // shadow string as the next image.
            uiitem_base item_mask_img_repho = new uiitem_base
            {
                id = "s2-a1b420dd-1eb5-4f23-b12c-76b154decdec",
                uicode = "s2-img_real_1_pho_re-video-confirm",
                uiname = "重新拍照按钮",
                layer_type = layertype.Img,
                width = 250,
                height = 71,
                bitmap_caling_mode = bitmap_caling_mode.HighQuality,
                enable_btnstyle = true,
                file_path = "solu_assets\\screen-ver\\repho.png",
                bg_color = "1,0,0,0",
                space_name = "s2",
                effect_name = "DropShadowEffect;255,255,255,255;20;60;5;0.8",
            };
            // The re-shoot container gets only its image as a child; its click mask is added to
            // the content layer as a sibling instead.
            item_mask_next_copy_copy.ele_childs = new List<uiitem_base>
            {
                item_mask_img_repho,
            };
            // Assigned after the child list, like the other post-construction space_name settings.
            item_mask_next_copy_copy.space_name = "s2";

            // Linking starts here. The view box goes under the root after the background image,
            // and the content layer goes under the view box.
            item_Page.ele_childs.Add(item_BG_Container_ViewBox);
            item_BG_Container_ViewBox.ele_childs.Add(item_content);
            // Content children are appended in this order: title, home, back, video card, photo
            // card, tip, next, re-shoot, the re-shoot mask and the countdown. The re-shoot mask
            // follows its container, and the countdown comes last.
            item_content.ele_childs.Add(item_title_2_co);
            item_content.ele_childs.Add(item_btn_home);
            item_content.ele_childs.Add(item_btn_back);
            item_content.ele_childs.Add(item_row_1);
            item_content.ele_childs.Add(item_row_2);
            item_content.ele_childs.Add(item_img_next_copy);
            item_content.ele_childs.Add(item_mask_next_copy);
            item_content.ele_childs.Add(item_mask_next_copy_copy);
            item_content.ele_childs.Add(item_mask_next_copy_copy_copy);
            item_content.ele_childs.Add(item_mask2_next_copy_copy);
            item_content.space_name = "s2";
            item_BG_Container_ViewBox.space_name = "s2";
            // ext_1 tags the view box with the literal marker "BG_Container_ViewBox".
            item_BG_Container_ViewBox.ext_1 = "BG_Container_ViewBox";

            //视频帧更新
            item_Page.events_after_subscribe = new List<condition_event_info>
            {
                new condition_event_info
                {
                    // Page-level subscription handlers. Each group lists its conditions and then
                    // its steps. This first group reacts to "video-frame-first-done" by reloading
                    // the cover image "s2-img-video-frame-first".
                    id = "s2-67759ce5-cc25-4d0c-ae92-27eca89257db",
                    name="视频帧处理完成后，更新首帧",
                    conditions = new List<do_event_conditon>
                    {
                        new do_event_conditon
                        {
                            // Subscriber-type conditions match on the notification name string, so
                            // the name must equal what the sender posts.
                            id = "s2-78d5a50f-c339-4eee-9dce-dc314b39e484",
                            target_cat=condition_target_cat.Subscriber,
                            subscriber_type="video-frame-first-done"
                        },
                    },
                    events = new List<do_event_info>
                    {
                        new do_event_info
                        {
                            id = "s2-0881934e-2946-4f33-8771-1e859e5837e4",
                            do_event = eventtype.update_img_source,
                            space_name = "s2",
                            do_event_param = new param_info
                            {
                                id = "s2-9a12f76a-edef-41f8-a248-0a7b179d92d6",
                                space_name = "s2",
                                target_uicode = "s2-img-video-frame-first",

                            },
                        },
                    }
                },
                new condition_event_info
                {
                    id = "s2-bc412e82-cf43-407f-a981-8b0632e571e7",
                    name="事件：原生录制视频完成保存和裁切后",
                    conditions = new List<do_event_conditon>
                    {
                        new do_event_conditon
                        {
                            // Runs on "video-cut-done" together with a KeyValueDict check that
                            // "can-receive-video" equals "true". Its condition name says clips are
                            // accepted only after recording is stopped. The steps refresh and show
                            // the cover and play button of the "-pho" suffixed elements, point two
                            // media elements at the cut clip and replay the stop-record button's
                            // do_events_1.
                            id = "s2-fb80afc5-5715-404d-963e-86f41d8c055c",
                            target_cat=condition_target_cat.Subscriber,
                            subscriber_type="video-cut-done"
                        },
                        new do_event_conditon
                        {
                            id = "s2-1bb568e7-7313-4b5d-93e8-89756ebd929f",
                            name="视频是否允许接收，开点击停止录制后才开始接收",
                            target_sysvar=condition_target_sysvar.KeyValueDict,
                            target_val="true",
                            target_sysvar_param="can-receive-video"
                        },
                    },
                    events = new List<do_event_info>
                    {
                        new do_event_info
                        {
                            // update_img_source on the "-pho" cover is is_asyn false and comes
                            // before the visible step. The cover is therefore refreshed before it
                            // is shown.
                            id = "s2-dfa7b352-ae42-4266-b235-63bc170b5e5d",
                            do_event = eventtype.update_img_source,
                            is_asyn=false,
                            space_name = "s2",
                            do_event_param = new param_info
                            {
                                id = "s2-26db3b22-b962-4d59-b436-b4956f901c80",
                                space_name = "s2",
                                target_uicode = "s2-img-video-frame-first-pho",

                            },
                            event_name="更新当前页面的视频 封面"
                        },
                        new do_event_info
                        {
                            id = "s2-9f761ebb-9bc2-4834-a397-fa5c993cd28f",
                            do_event = eventtype.visible,
                            is_asyn=false,
                            space_name = "s2",
                            do_event_param = new param_info
                            {
                                id = "s2-43b84752-71e9-4ec8-89fd-6940213026cf",
                                space_name = "s2",
                                target_uicode = "s2-img-video-frame-first-pho,s2-btn-video-play-confirm-pho",
                            },
                            event_name="更新当前页面的视频 封面"
                        },
                        new do_event_info
                        {
                            id = "s2-58b8d147-efab-4c9c-9213-96213a48c167",
                            do_event = eventtype.img_path_changed,
                            is_asyn=false,
                            space_name = "s2",
                            do_event_param = new param_info
                            {
                                id = "s2-03964e94-004a-4502-850d-db3bedf99371",
                                space_name = "s2",
                                target_uicode = "s2-confirm-video-pho",
                                val_img_path= "{cache-dir-name}\\video\\cut\\{mergename}-cut-1.mp4"
                            },
                            events_after_done=new List<condition_event_info>
                            {
                                new condition_event_info
                                {
                                    // Runs after the "-pho" media path change completes. After a
                                    // 1000 ms delay it replays the "-pho" play button's click,
                                    // giving automatic playback where no touch input is expected.
                                    id = "c5c0e639-5cf4-421e-b69c-e4fb9e57c393",
                                    name="小屏自动播放，因为无触摸操作",
                                    events=new List<do_event_info>
                                    {
                                        new do_event_info
                                        {
                                            // The 1000 ms delay gives the newly assigned clip time
                                            // to load before the replayed click starts playback.
                                            id="7af3994a-768d-4f5c-90b2-50c642a03197",
                                            do_event_delay=1000,
                                            do_event=eventtype.do_event_ref,
                                            space_name = "s2",
                                            do_event_param = new param_info
                                            {
                                                id = "04d145ab-401d-4523-a064-48ea8d3161d1",
                                                space_name = "s2",
                                                target_uicode = "s2-btn-video-play-confirm-pho",
                                                ref_event_name="events_after_click"
                                            },
                                        },
                                    }
                                },
                            },
                            event_name="更新当前页面的视频文件",
                            event_ext_name="等待视频完成初始化加载，再允许页面的继续操作，防止预加载未完成导致的黑屏"
                        },
                        new do_event_info
                        {
                            id = "s2-62bf4d32-7b3a-4710-9653-d364f34c0a28",
                            do_event = eventtype.img_path_changed,
                            is_asyn=false,
                            space_name = "s2",
                            do_event_param = new param_info
                            {
                                id = "s2-96a9b0b1-e0de-4ef7-9085-3ddfd5d53c99",
                                space_name = "s2",
                                target_uicode = "s2-confirm-video",
                                val_img_path= "{cache-dir-name}\\video\\cut\\{mergename}-cut-1.mp4"
                            },
                            event_name="更新下一个页面的视频文件",
                            event_ext_name="等待视频完成初始化加载，再允许页面的继续操作，防止预加载未完成导致的黑屏"
                        },
                        new do_event_info
                        {
                            id = "s2-fa8f602e-fa2c-4819-bc7f-893e98d2266f",
                            do_event = eventtype.do_event_ref,
                            space_name = "s2",
                            do_event_param = new param_info
                            {
                                id = "s2-b13b56a5-0227-4c75-a58f-c9c509a819f7",

                                space_name = "s2",
                                target_uicode = "s2-btn-stop-record",
                                ref_event_name="do_events_1"
                            },
                            event_name="显示重新录制/下一步按钮等"
                        },

                    }
                },
                new condition_event_info
                {
                    id = "s2-ec18219e-f1cc-4e0f-881a-73044e48bd39",
                    name="事件：预览录制视频完成保存和裁切后",
                    conditions = new List<do_event_conditon>
                    {
                        new do_event_conditon
                        {
                            // Runs on "video-cut-done-capture", with no can-receive-video check.
                            // After 200 ms it points "s2-confirm-video" at the cut clip and then
                            // replays do_events_1 of "s2-img_real_1_pho_next", advancing without a
                            // button press.
                            id = "s2-d933d76b-0dec-454b-966c-356199381055",
                            target_cat=condition_target_cat.Subscriber,
                            subscriber_type="video-cut-done-capture"
                        },

                    },
                    events = new List<do_event_info>
                    {

                         new do_event_info
                        {
                            // The 200 ms delay precedes the path change, and the do_event_ref that
                            // follows in the list has no delay of its own.
                            id = "s2-cf3b4550-bc73-46ad-8347-9db970788306",
                            do_event_delay=200,
                            do_event = eventtype.img_path_changed,
                            space_name = "s2",
                            do_event_param = new param_info
                            {
                                id = "s2-2c543717-ac71-48fd-b153-4710726bf6cb",
                                space_name = "s2",
                                target_uicode = "s2-confirm-video",
                                val_img_path= "{cache-dir-name}\\video\\cut\\{mergename}-cut-1.mp4",

                            },
                            event_name="更新下一个页面的视频文件",
                        },
                        new do_event_info
                        {
                            id = "s2-5cb7f12b-c03d-464f-ab47-3b92fdc676c3",
                            do_event = eventtype.do_event_ref,
                            space_name = "s2",
                            do_event_param = new param_info
                            {
                                id = "s2-60a84ee9-6000-435c-8260-78579abb4a2c",
                                space_name = "s2",
                                target_uicode = "s2-img_real_1_pho_next",
                                ref_event_name="do_events_1"
                            },
                            event_name="确认进入下一个页面"
                        },
                    },

                },
                new condition_event_info
                {
                    id = "s2-4792ae2c-4cbe-4f82-a2b2-8c882147bcc3",
                    name="快捷键：返回首页",
                    conditions=new List<do_event_conditon>
                    {
                        new do_event_conditon
                        {
                            // Home hotkey. Four conditions are listed: the
                            // "fastkey:page_vdconfirm_home" notification,
                            // "fast-key-inpage-disable" compared Same to "1", "curr_page_code"
                            // equal to this page's code, and the page element itself checked as
                            // "true". The steps mark the hotkey as running and then replay the
                            // home button's click.
                            id="s2-22ae1320-3b14-4166-8716-fe533042b763",
                            target_cat=condition_target_cat.Subscriber,
                            subscriber_type="fastkey:page_vdconfirm_home",
                        },
                        //有模拟点击的操作，可能已经在执行中，导致重复性操作，导致崩溃。
                        new do_event_conditon
                        {
                             id="s2-c9dcf78b-2e50-462a-816a-c0ae6822a3e6",
                             name="快捷键模式临时是否可用",
                             target_sysvar=condition_target_sysvar.KeyValueDict,
                             compare_type=comppare_type.Same,
                             target_val="1",
                             target_sysvar_param="fast-key-inpage-disable",

                        },
                        new do_event_conditon
                        {
                            id="s2-1973e2b4-8c71-4803-b1b3-e562d9aef3a5",
                            name="指定页面可见",
                            target_sysvar=condition_target_sysvar.KeyValueDict,
                            target_val="page-pho-main-video-confirm",
                            target_sysvar_param="curr_page_code",
                        },
                        new do_event_conditon
                        {
                            id="s2-30c99671-2494-4dd5-a3a3-f17f31139f70",
                            target_cat=condition_target_cat.CustomEle,
                            target_uicode="s2-page-pho-main-video-confirm",
                            target_val="true",
                        },

                    },
                    events=new List<do_event_info>
                    {
                        new do_event_info
                        {
                            // The "fastkey-doing" marker step runs before the replayed click.
                            id = "s2-21cc1bce-f5f3-4a97-80e6-24bc41bc5362",
                            do_event = eventtype.event_ext,
                            space_name = "s2",
                            event_name="标记在执行快捷键事件，可用于防止重复性操作快捷键",
                            event_ext_name="fastkey-doing"
                        },
                        new do_event_info
                        {
                            id = "s2-c6836eb7-c692-4867-9ea2-3b10eb27bb44",
                            do_event = eventtype.do_event_ref,
                            space_name = "s2",
                            do_event_param = new param_info
                            {
                                id = "s2-46b55f47-9e40-4bd7-bbd6-1ccae1f3f5b7",
                                space_name = "s2",
                                target_uicode = "s2-pho-close-video-confirm",
                                ref_event_name="events_after_click",
                            }
                        },
                    },

                },

                new condition_event_info
                {
                    id = "s2-38bc9d98-9e07-40a1-9477-89d32f51c09c",
                    name="快捷键：返回上一页",
                    conditions=new List<do_event_conditon>
                    {
                        new do_event_conditon
                        {
                            // Page-up hotkey with the same condition set as the home hotkey, but
                            // listening for "fastkey:page_vdconfirm_pageup". It marks the hotkey
                            // as running and replays the back button's click.
                            id="s2-7de56043-1143-4566-9799-9f5c0fcd977b",
                            target_cat=condition_target_cat.Subscriber,
                            subscriber_type="fastkey:page_vdconfirm_pageup",
                        },
                        //有模拟点击的操作，可能已经在执行中，导致重复性操作，导致崩溃。
                        new do_event_conditon
                        {
                             id="s2-c80f4222-e6f9-44e5-b70e-10892f9de217",
                             name="快捷键模式临时是否可用",
                             target_sysvar=condition_target_sysvar.KeyValueDict,
                             compare_type=comppare_type.Same,
                             target_val="1",
                             target_sysvar_param="fast-key-inpage-disable",

                        },
                        new do_event_conditon
                        {
                            id="s2-f06fc033-f0b3-4438-b6c8-6484d2db78b1",
                            name="指定页面可见",
                            target_sysvar=condition_target_sysvar.KeyValueDict,
                            target_val="page-pho-main-video-confirm",
                            target_sysvar_param="curr_page_code",
                        },
                        new do_event_conditon
                        {
                            id="s2-73fcc8aa-18a3-4e71-81cf-e598c20fad2e",
                            target_cat=condition_target_cat.CustomEle,
                            target_uicode="s2-page-pho-main-video-confirm",
                            target_val="true",
                        },

                    },
                    events=new List<do_event_info>
                    {
                        new do_event_info
                        {
                            // Marker first, then a reference to "s2-code-back-pho-video-confirm",
                            // in the same order as the home hotkey.
                            id = "s2-2b2cfc27-1112-43eb-98a3-d9219a706bca",
                            do_event = eventtype.event_ext,
                            space_name = "s2",
                            event_name="标记在执行快捷键事件，可用于防止重复性操作快捷键",
                            event_ext_name="fastkey-doing"
                        },
                        new do_event_info
                        {
                            id = "s2-f36aa9f1-4eb7-4574-b530-191e63038e72",
                            do_event = eventtype.do_event_ref,
                            space_name = "s2",
                            do_event_param = new param_info
                            {
                                id = "s2-5e9e933a-dfe6-494e-a3e2-6e18db03347d",
                                space_name = "s2",
                                target_uicode = "s2-code-back-pho-video-confirm",
                                ref_event_name="events_after_click",
                            }
                        },
                    },

                },
                new condition_event_info
                {
                    id = "s2-1c7aa775-ea22-41df-bd15-c42a61d56e71",
                    name="快捷键：重新生成",
                    conditions=new List<do_event_conditon>
                    {
                        new do_event_conditon
                        {
                            // Re-shoot hotkey on "fastkey:page_vdconfirm_repho" with the same
                            // three guard conditions. Its steps contain only the replay of the
                            // re-shoot container's click, with no "fastkey-doing" marker step.
                            id="s2-e86c3ecf-ec38-4582-8a6c-15ad05d119f8",
                            target_cat=condition_target_cat.Subscriber,
                            subscriber_type="fastkey:page_vdconfirm_repho",
                        },
                        //有模拟点击的操作，可能已经在执行中，导致重复性操作，导致崩溃。
                        new do_event_conditon
                        {
                             id="s2-0c59308a-87fe-42a7-abdb-6b24ed35c7ce",
                             name="快捷键模式临时是否可用",
                             target_sysvar=condition_target_sysvar.KeyValueDict,
                             compare_type=comppare_type.Same,
                             target_val="1",
                             target_sysvar_param="fast-key-inpage-disable",

                        },
                        new do_event_conditon
                        {
                            id="s2-8b41db1c-0a86-4583-8045-18aa843a9fd8",
                            name="指定页面可见",
                            target_sysvar=condition_target_sysvar.KeyValueDict,
                            target_val="page-pho-main-video-confirm",
                            target_sysvar_param="curr_page_code",
                        },
                        new do_event_conditon
                        {
                            id="s2-8e860468-31c3-448c-999d-8ac7b60f7991",
                            target_cat=condition_target_cat.CustomEle,
                            target_uicode="s2-page-pho-main-video-confirm",
                            target_val="true",
                        },

                    },
                    events=new List<do_event_info>
                    {
                        new do_event_info
                        {
                            // Replays "s2-real_1_pho-re-video-confirm", so the hotkey and a tap
                            // run an identical sequence.
                            id = "s2-656cf85c-df91-4bfb-8a97-a38d8985da16",
                            do_event = eventtype.do_event_ref,
                            space_name = "s2",
                            do_event_param = new param_info
                            {
                                id = "s2-ec79f485-3c6c-4a51-95fc-59d4437a35eb",
                                space_name = "s2",
                                target_uicode = "s2-real_1_pho-re-video-confirm",
                                ref_event_name="events_after_click",
                            }
                        },
                    },

                },
                  new condition_event_info
                {
                    id = "s2-1ef38fb2-4655-482e-8e06-60d92136b8a0",
                    name="快捷键：下一步",
                    conditions=new List<do_event_conditon>
                    {
                        new do_event_conditon
                        {
                            // Next hotkey on "fastkey:page_vdconfirm_next" with the same guards.
                            // It marks the hotkey as running and replays the next image button's
                            // click list.
                            id="s2-0dffd48f-f829-4b3b-9dcc-c0b963c28023",
                            target_cat=condition_target_cat.Subscriber,
                            subscriber_type="fastkey:page_vdconfirm_next",
                        },
                        //有模拟点击的操作，可能已经在执行中，导致重复性操作，导致崩溃。
                        new do_event_conditon
                        {
                             id="s2-c7475476-f5fd-45a6-8510-2153b87d3e7a",
                             name="快捷键模式临时是否可用",
                             target_sysvar=condition_target_sysvar.KeyValueDict,
                             compare_type=comppare_type.Same,
                             target_val="1",
                             target_sysvar_param="fast-key-inpage-disable",

                        },
                        new do_event_conditon
                        {
                            id="s2-c63a02b2-9e3d-43f3-b663-3e3633418940",
                            name="指定页面可见",
                            target_sysvar=condition_target_sysvar.KeyValueDict,
                            target_val="page-pho-main-video-confirm",
                            target_sysvar_param="curr_page_code",
                        },
                        new do_event_conditon
                        {
                            id="s2-38255b3d-c48e-48ab-bf81-0eb9ad829318",
                            target_cat=condition_target_cat.CustomEle,
                            target_uicode="s2-page-pho-main-video-confirm",
                            target_val="true",
                        },

                    },
                    events=new List<do_event_info>
                    {
                        new do_event_info
                        {
                            // Marker first, then a reference to
                            // "s2-img_real_1_pho_next-video-confirm" with events_after_click.
                            id = "s2-ffa77d3e-7be1-4946-90b5-701c84415aaa",
                            do_event = eventtype.event_ext,
                            space_name = "s2",
                            event_name="标记在执行快捷键事件，可用于防止重复性操作快捷键",
                            event_ext_name="fastkey-doing"
                        },
                        new do_event_info
                        {
                            id = "s2-cd039af5-7c22-41fa-8757-6889dbfd8d4d",
                            do_event = eventtype.do_event_ref,
                            space_name = "s2",
                            do_event_param = new param_info
                            {
                                id = "s2-c82c3780-e66c-4a06-80d7-21089dc319b6",
                                space_name = "s2",
                                target_uicode = "s2-img_real_1_pho_next-video-confirm",
                                ref_event_name="events_after_click",
                            }
                        },
                    },

                },
            };
            //到下个页面后，自动执行
            item_Page.events_after_loaded = new List<condition_event_info>
            {
                new condition_event_info
                {
                    // Load sequence. A "pause-loading" extension step runs first, then the cover
                    // and play overlay are shown. About 300 ms later the overlay's click is
                    // replayed to start the video and hide the overlay. A local slide-and-fade
                    // animation then shows this page over 801 ms.
                    id = "s2-ee7a290f-840c-45be-b33f-8e1f1fc17f08",
                    events = new List<do_event_info>
                    {
                        new do_event_info
                        {
                            // is_asyn false, so the pause-loading step is marked to run
                            // synchronously ahead of the visibility change.
                            id = "s2-dc57ba8d-7f94-4439-a6b3-cc8b0271ac49",
                            do_event = eventtype.event_ext,
                            is_asyn=false,
                            space_name = "s2",
                            event_ext_name="pause-loading"
                        },
                        new do_event_info
                        {
                            id = "s2-94c97f52-3b4d-417e-a04b-519dfacdc8fb",
                            do_event = eventtype.visible,
                            space_name = "s2",
                            do_event_param = new param_info
                            {
                                id = "s2-2e855107-1265-4d48-8a1a-4084b9dacf2e",
                                space_name = "s2",
                                target_uicode = "s2-img-video-frame-first,btn-video-play-confirm",
                            },
                            desc="显示btn-video-play-confirm很重要，为了防止黑视频的问题"
                        },
                        new do_event_info
                        {
                            id="s2-6e0019b6-d581-4853-94ba-7c641900b65c",
                            do_event=eventtype.do_event_ref,
                            do_event_delay=300,
                            space_name = "s2",
                            do_event_param = new param_info
                            {
                                id = "s2-d805797c-0dc1-45ab-aaf1-3f9bbee640a4",
                                space_name = "s2",
                                target_uicode = "s2-btn-video-play-confirm",
                                ref_event_name="events_after_click"
                            },
                        },

                        new do_event_info
                        {
                            id="s2-b1fabe13-b980-47b8-9a41-6ae60177db41",
                            do_event=eventtype.event_ext,
                            space_name="s2",
                            do_event_param=new param_info
                            {
                                id="s2-354676e0-9bed-4b53-a89f-8d234c4f0441",
                                animation_dur_millsec=801,
                                visible_after_event=true,
                                space_name="s2",
                                target_uicode="s2-page-pho-main-video-confirm",
                                val="animation_slide_fade_show_from_bottom",
                            },
                            event_ext_name="animation_local"
                        },

                    },

                },
            };
            // The root's space_name is assigned last. The finished tree, with the root hidden, is
            // returned to the caller.
            item_Page.space_name = "s2";
            return item_Page;
        }
    }
}
