/*
 * Builds, as plain object data, the portrait 1080 by 1920 page where the user reviews a recorded
 * video clip and a captured photo, then goes home, goes back, retakes or continues. GetPage
 * returns a new uiitem_base tree whose nodes are linked only by uicode strings. Buttons run other
 * nodes' event lists through do_event_ref, keyboard shortcuts reuse the button click lists, and
 * the page timeout runs close handlers. No behaviour runs inside this method; it only declares
 * event lists for the consumer of the tree. Renaming a uicode means updating every string that
 * names it, including comma-separated target lists and ext_1 references.
 */
using PhotoApp;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Media;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using HorizontalAlignment = System.HorizontalAlignment;
using VerticalAlignment = System.VerticalAlignment;
using Stretch = System.Stretch;
namespace PhotoApp.View
{
    /// <summary>
    /// Holds no fields, so nothing is shared between calls; every call to GetPage builds its tree
    /// with new objects. A caller may change the returned page without affecting the next page this
    /// class returns.
    /// </summary>
    public class V_Page_VideoConfirm
    {
        /// <summary>
        /// Builds the page in two steps on one local object. The first step sets root properties
        /// and the whole child tree. The following block then assigns events_after_subscribe and
        /// events_after_loaded to the same root. No step reads an earlier value, so the two steps
        /// could swap without changing the result; the split only groups the root's event lists
        /// apart from the child layout.
        /// </summary>
        public uiitem_base GetPage()
        {
            // The bare braces that follow this declaration only group the root's property
            // assignments; they add no condition or scope that matters, since con_s is declared
            // outside them.
            var con_s = new uiitem_base();
            {
                // Every node carries an id in GUID form alongside a uicode. Most cross-references
                // in the tree name uicode values rather than ids; the enable_doevent step in the
                // retake preparation list is an exception and names event ids.
                con_s.id = "659e3091-81a2-4491-8f55-5cc9feaa92aa";
                // Other nodes name this uicode: the close animations and hides run by the home and
                // retake buttons, the load-time animation_local, and the page checks in all four
                // shortcut handlers (both the curr_page_code comparison and the CustomEle
                // condition). Changing it here without changing all of those breaks closing,
                // showing and shortcuts for this page.
                con_s.uicode = "page-pho-main-video-confirm";
                // Display label meaning "photo page – video confirmation". No reference in this
                // tree looks up a node by uiname, so editing labels does not affect any event
                // wiring.
                con_s.uiname = "拍照页面-视频确认";
                // The page is built hidden. Within this tree, the only steps that change its
                // visibility are the close-path hides and animations, which leave it hidden, and
                // the load-time animation_local, whose parameter sets visible_after_event to true.
                con_s.visible = false;
                // Children under the centred inner containers use this same 1080 by 1920 space for
                // left and top. For example, the back button sits at left 894 with width 111,
                // ending at 1005 and leaving 75 on the right, which mirrors the home button at
                // left 75.
                con_s.width = 1080;
                // With a height of 1920, the lowest content, the retake and next buttons at top
                // 1687 with height 87, ends at 1774, leaving 146 below.
                con_s.height = 1920;
                // The pure-colour mask and the outer backdrop image set the same flag. The centred
                // container that holds every interactive element sets enable_align_correct and
                // enable_viewbox_corner instead.
                con_s.fit_to_screen_scl = true;
            }

            // Three top-level children in order: a solid-colour mask, a backdrop image, and a
            // centred 1080 by 1920 container. All buttons, media, images and the countdown live
            // under the third child; the first two carry no events and no other node names their
            // uicodes.
            con_s.ele_childs = new List<uiitem_base>(){

                    new uiitem_base()
                    {
                        // Solid colour layer filling the page, set with stretch Fill and the same
                        // fit flag as the root. Its bg_color is a four-part comma-separated
                        // string, the same format used by every colour in this tree.
                        id = "9a5a7320-72db-402d-931a-ba44a4c117ef",
                        uicode = "pure-mask-pho-copy",
                        layer_type = layertype.PureColor,
                        stretch =Stretch.Fill,
                        fit_to_screen_scl = true,
                        bg_color = "255,227,227,227",
                    },
                    new uiitem_base()
                    {
                        id = "7985bfdb-aaab-42cf-94b9-cb5fdb68e470",
                        uicode = "pho_mul_bg-video-confirm",
                        layer_type = layertype.Img,
                        stretch = Stretch.UniformToFill,
                        fit_to_screen_scl = true,
                        file_path = "solu_assets\\screen-ver\\none.png"
                    },
                    new uiitem_base()
                    {
                        id = "f767d7e6-4137-4aa4-9e0d-4b6bfac42707",
                        uicode = "b98a2bae-1664-42f5-ae66-a40e45a83b33",
                        enable_viewbox_corner = true,
                        horizontalAlignment = HorizontalAlignment.Center,
                        verticalAlignment = VerticalAlignment.Center,
                        width = 1080,
                        height = 1920,
                        enable_align_correct = true,
                        ele_childs = new  List<uiitem_base>(){
                            new uiitem_base()
                            {
                                // Second wrapper with the same 1080 by 1920 size as its centred
                                // parent, so the left and top values of every child below are in
                                // full-page coordinates. Moving a control means editing only its
                                // own left and top against this space.
                                id = "0a3dc191-8506-4c36-837e-c043806a2b80",
                                uicode = "099a989d-4544-470e-9669-0a915170f651",
                                width = 1080,
                                height = 1920,
                                ele_childs = new List<uiitem_base>(){
                                    new uiitem_base()
                                    {
                                        // Inner backdrop that uses the same image asset as the
                                        // outer backdrop, with explicit 1080 by 1920 size. It is
                                        // followed by a hidden "feature background" layer that
                                        // uses that asset too; no event in this tree makes that
                                        // layer visible.
                                        id = "f5b32181-2939-444c-99e2-967dcbbf3cf5",
                                        uicode = "pho_mul_bg_inner-copy",
                                        layer_type = layertype.Img,
                                        width=1080,height=1920,
                                        stretch = Stretch.UniformToFill,
                                        file_path = "solu_assets\\screen-ver\\none.png"
                                    },
                                    new uiitem_base()
                                    {
                                        id = "ca48b9ba-5527-4b97-87f2-4b867efe15b4",
                                        uicode = "4089bfdf-4e4d-42c7-b5f8-41aad2bb4707",
                                        uiname = "功能背景",
                                        visible = false,
                                        layer_type = layertype.Img,
                                        width=1080,height=1920,
                                        file_path = "solu_assets\\screen-ver\\none.png"
                                    },
                                    new uiitem_base()
                                    {
                                        id="60ba2927-5da8-402e-9e70-edbe4028bbc0",
                                        uicode = "img-title-pho-video-confirm",
                                        uiname="顶部title图片",
                                        layer_type = layertype.Img,
                                        width = 464,
                                        height = 200,
                                        left = 310,
                                        top = 66,
                                        bitmap_caling_mode = bitmap_caling_mode.HighQuality,//兼容原生动图，启用这两个模式，可以根据图片宽高自动缩放，不会改变图片的宽高比
                                    },
                                    //logo
                                    new uiitem_base()
                                    {
                                        id = "57721aeb-a3e0-45c5-be40-16636404a105",
                                        uicode = "img-lg-pho-video-confirm",
                                        uiname="logo",
                                        visible=false,
                                        layer_type = layertype.Img,
                                        width = 306,
                                        height = 63,
                                        left = 30,
                                        top =30,
                                        file_path = "solu_assets\\screen-hor\\pepe-hor.png",
                                        bitmap_caling_mode = bitmap_caling_mode.HighQuality,//兼容原生动图，启用这两个模式，可以根据图片宽高自动缩放，不会改变图片的宽高比
                                    },
                                   //返回按钮
                                    new uiitem_base()
                                    {
                                        id = "d0b3a0be-c888-4175-b9a6-2aa6ed6fbf70",
                                        uicode = "pho-close-video-confirm",
                                        uiname="返回主页",
                                        layer_type = layertype.Img,
                                        width = 111,
                                        height = 111,
                                        left = 75,
                                        top = 105,
                                        enable_btnstyle = true,
                                        file_path = "solu_assets\\screen-ver\\home.png",
                                        bg_color = "1,0,0,0",
                                        events_after_click = new List<condition_event_info>(){
                                            new condition_event_info(){
                                                // Home button click sequence: publish
                                                // cancel-curr-phogroup, set page-pho-going to
                                                // "false", publish home, play audio, stop real_1
                                                // after a delay of 800, show page-default, hide
                                                // page-pho-main, stop confirm-video, run the close
                                                // animation on this page, then mirror to the
                                                // secondary screen. The page timeout and the home
                                                // shortcut both reach this list through
                                                // do_event_ref, so editing it changes all three
                                                // entry points.
                                                id = "592da324-0509-47d8-979e-a0ed592cdeac",
                                                events = new List<do_event_info>(){
                                                    new do_event_info(){
                                                        // First step is a publish_subscriber message with
                                                        // val cancel-curr-phogroup; the third step publishes
                                                        // home the same way. Only val differs between the
                                                        // two, so any subscriber telling them apart must key
                                                        // on that string.
                                                        do_event = eventtype.publish_subscriber,
                                                        do_event_param = new param_info(){
                                                            val = "cancel-curr-phogroup"
                                                        }
                                                    },
                                                    new do_event_info(){
                                                        id = "c279960e-a429-4ad8-baf8-bd8426958f0a",
                                                        do_event = eventtype.keyvalue_changed,
                                                        do_event_param=new param_info(){
                                                            id = "a382fec7-bd42-4e12-97d1-f55c41d5eda5",
                                                            val="false",
                                                            key = "page-pho-going",
                                                        },
                                                        event_name ="标记离开拍照页面"
                                                    },
                                                    new do_event_info(){
                                                        id = "caeccfcd-46cb-4145-9f46-ae00b2ffaf03",
                                                        do_event = eventtype.publish_subscriber,
                                                        do_event_param = new param_info(){
                                                           id = "758b05e6-6b0b-4d4b-8cf4-de6d6f48d6df",
                                                           val="home"
                                                        }
                                                    },
                                                    new do_event_info(){
                                                      id = "09c17e4b-dff4-4f42-80bd-31c62e495216",
                                                      do_event = eventtype.audio_play,
                                                      is_asyn = false,
                                                    },
                                                    new do_event_info(){
                                                      id = "2df6a38f-d582-47f5-8678-5359c6f5b408",
                                                      do_event = eventtype.media_stop,
                                                      do_event_param = new param_info(){
                                                         id = "e99674f9-1839-456e-bd7d-b182856fc36b",
                                                         target_uicode="real_1"
                                                      },
                                                      do_event_delay=800,
                                                    },
                                                    new do_event_info(){
                                                      id = "62ae3f36-de18-4261-9c67-d10fb452f859",
                                                      do_event = eventtype.visible,
                                                      do_event_param = new param_info(){
                                                         id = "ac6f0b25-983b-4fa5-97fc-dc8549aaf617",
                                                         target_uicode="page-default"
                                                      },
                                                      is_asyn = false
                                                    },
                                                    new do_event_info(){
                                                      id = "a946a667-e4ec-4ce0-84be-740541137d9d",
                                                      do_event = eventtype.hide,
                                                      do_event_param = new param_info(){
                                                         id = "b2b635ca-5f5c-42c3-a128-90b8db11b43b",
                                                         target_uicode="page-pho-main"
                                                      },
                                                      is_asyn = false
                                                    },
                                                    new do_event_info(){
                                                        id = "485bbba6-8eca-4415-bbe0-42f3e219899c",
                                                        do_event = eventtype.media_stop,
                                                        do_event_param = new param_info(){
                                                           id = "07c3cb35-31f6-4da1-bcbb-151804de14f6",
                                                           target_uicode="confirm-video"
                                                        }
                                                    },
                                                    new do_event_info(){
                                                        id = "d969a32a-a51e-4673-b5f0-084a3380354d",
                                                        do_event = eventtype.do_animation,
                                                        do_event_delay=200,
                                                        do_event_param = new param_info(){
                                                           id = "35b8bf6e-1671-4576-8863-233adf941f4f",
                                                           animation_type = ShaderEffectType.ui_close_scaleversion_keepposition,
                                                           animation_dur_millsec = 801,
                                                           visible_after_event = false,
                                                           target_uicode="page-pho-main-video-confirm",
                                                        },
                                                        events_after_done=new List<condition_event_info>()
                                                        {
                                                            new condition_event_info()
                                                            {
                                                                // Runs once the close animation on this page reports
                                                                // done. It hides the same page again, after the 801
                                                                // animation duration, while the animation itself
                                                                // already sets visible_after_event to false.
                                                                id="98e9e300-7f97-4ce4-9c66-f8284934682d",
                                                                events=new List<do_event_info>()
                                                                {
                                                                    new do_event_info()
                                                                    {
                                                                        // Hide on this page's own uicode. Because it sits in
                                                                        // events_after_done, the hide follows the scale-down
                                                                        // effect instead of cutting it short.
                                                                        id="cf54a44b-fa64-41c6-b7b5-46956048d90d",
                                                                        do_event=eventtype.hide,
                                                                        do_event_param=new param_info()
                                                                        {
                                                                            id="a0397707-a0c1-4068-97d9-4a9c49fdcc5e",
                                                                            target_uicode = "page-pho-main-video-confirm",
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    },
                                                    new do_event_info(){
                                                      id = "1f8fd596-7327-4bba-b6dd-8c2cd05fbe5a",
                                                      do_event_delay = 100,
                                                      events_after_done = new List<condition_event_info>(){
                                                        new condition_event_info()
                                                        {
                                                          // Mirror step for a second screen. After a delay of
                                                          // 100, it runs only when the KeyValueDict entry
                                                          // enable-screen2 compares equal to the string
                                                          // "true". The name field reads "conditional
                                                          // execution: secondary screen enabled". The back,
                                                          // next and retake handlers each repeat this same
                                                          // block with their own target.
                                                          id = "d969e78f-35f2-4bfe-88d6-f0a67b093496",
                                                          name="条件性执行：启用副屏 ",
                                                          conditions=new List<do_event_conditon>()
                                                          {
                                                            new do_event_conditon(){
                                                                // The condition compares the KeyValueDict entry
                                                                // named in target_sysvar_param against target_val.
                                                                // Both are strings here, so the stored value must be
                                                                // the text "true" for the mirror to fire.
                                                                id="111cff6f-596e-4947-8b51-779ddcde17e0",
                                                                target_sysvar=condition_target_sysvar.KeyValueDict,
                                                                target_val="true",
                                                                target_sysvar_param = "enable-screen2",
                                                            },
                                                          },
                                                          events = new List<do_event_info>(){
                                                            new do_event_info(){
                                                                // Runs the events_after_click list of
                                                                // s2-pho-close-video-confirm. Each button's mirror
                                                                // target is its own uicode prefixed with "s2-", so
                                                                // renaming a button here also means renaming its s2-
                                                                // counterpart to keep the second screen in step.
                                                                id = "321515a5-0ef6-41ba-aedf-ae3fd7a87624",
                                                                do_event = eventtype.do_event_ref,
                                                                do_event_param=new param_info(){
                                                                    id = "80667c60-e4ab-4f0f-a4ed-87f7618a2742",
                                                                    target_uicode="s2-pho-close-video-confirm",
                                                                    ref_event_name="events_after_click"
                                                                }
                                                            }
                                                          }
                                                        },
                                                      }
                                                    },
                                                }
                                            }
                                        }
                                    },
                                    new uiitem_base()
                                    {
                                        id = "1d506552-dccc-497a-9c8a-9a1e558987b4",
                                        uicode = "code-back-pho-video-confirm",
                                        uiname="返回上一个页面-风格选择页面",
                                        layer_type = layertype.Img,
                                        width = 111,
                                        height = 111,
                                        left = 894,
                                        top = 105,
                                        enable_btnstyle = true,
                                        file_path = "solu_assets\\screen-ver\\back.png",
                                        events_after_click = new List<condition_event_info>(){
                                            new condition_event_info()
                                            {
                                                // Back button click sequence: fire
                                                // curr-page-code-change, show page-pho-main, run the
                                                // retake button's click list, then mirror to the
                                                // secondary screen. Back therefore does everything
                                                // retake does, including stopping confirm-video and
                                                // playing the close animation, plus showing
                                                // page-pho-main first. When enable-screen2 is
                                                // "true", both s2-real_1_pho-re-video-confirm
                                                // (through the retake list) and
                                                // s2-code-back-pho-video-confirm are run.
                                                id = "25782125-4f9f-4d9d-b861-237c05f07798",
                                                events = new List<do_event_info>(){
                                                    new do_event_info()
                                                    {
                                                      // Fires the curr-page-code-change extension. The
                                                      // retake click list, run two steps later, starts
                                                      // with the same extension, so going back fires it
                                                      // twice.
                                                      id = "27d2086c-52ff-4ca6-a994-0964d12a13e3",
                                                      do_event = eventtype.event_ext,
                                                      event_ext_name = "curr-page-code-change"
                                                    },
                                                    new do_event_info()
                                                    {
                                                      id = "e88732bc-1056-4022-a766-74fcb9dc800c",
                                                      do_event = eventtype.visible,
                                                      do_event_param = new param_info(){
                                                         id = "6a297bb2-e182-4ad4-9a79-60451b704a81",
                                                         target_uicode="page-pho-main",
                                                      },
                                                      is_asyn = false,
                                                      event_name="显示上一个页面",
                                                    },
                                                    new do_event_info()
                                                    {
                                                      id = "d03ee861-ddf7-45f4-a327-b5bff20da080",
                                                      do_event = eventtype.do_event_ref,
                                                      do_event_param = new param_info(){
                                                         id = "59346cfa-8d4c-46ce-aed9-58d3e7e1cced",
                                                         target_uicode="real_1_pho-re-video-confirm",
                                                         ref_event_name="events_after_click"
                                                      },
                                                      is_asyn = false,
                                                      event_name="显示上一个页面",
                                                    },
                                                    new do_event_info()
                                                    {
                                                        id = "afd2e4f7-853a-4f92-9e29-72f1e64a7ace",
                                                        do_event_delay=100,
                                                        events_after_done= new List<condition_event_info>(){
                                                            new condition_event_info()
                                                            {
                                                              // Second-screen mirror for the back button, gated by
                                                              // the same enable-screen2 string check as the home
                                                              // button's mirror.
                                                              id = "3ec7293f-80fb-4ada-9230-2076933af6bf",
                                                              name="条件性执行：启用副屏 ",
                                                              conditions=new List<do_event_conditon>()
                                                              {
                                                                new do_event_conditon(){
                                                                    // Same KeyValueDict check as the other mirror
                                                                    // blocks: entry enable-screen2 must equal the string
                                                                    // "true".
                                                                    id="3bdd87f5-1814-4cc6-9313-c3ab37c1fc3e",
                                                                    target_sysvar=condition_target_sysvar.KeyValueDict,
                                                                    target_val="true",
                                                                    target_sysvar_param = "enable-screen2",
                                                                },
                                                              },
                                                              events = new List<do_event_info>(){
                                                                new do_event_info(){
                                                                    // Runs the click list of
                                                                    // s2-code-back-pho-video-confirm, following the
                                                                    // "s2-" prefix rule for mirrored buttons.
                                                                    id = "31aa7429-9641-467c-9c13-342d3b111c19",
                                                                    do_event = eventtype.do_event_ref,
                                                                    do_event_param=new param_info(){
                                                                        id = "05c5d915-5321-4404-a7e4-237d0d0ae8f9",
                                                                        target_uicode="s2-code-back-pho-video-confirm",
                                                                        ref_event_name="events_after_click"
                                                                    }
                                                                }
                                                              }
                                                            },
                                                        }
                                                    },
                                                }
                                            }
                                        }
                                    },

                                    new uiitem_base(){
                                            id = "15b91488-9a0c-45c5-a095-02efdef2c869",
                                            uicode = "d3-record-confirm-vd",
                                            uiname ="3D阴影背景-通用",
                                            layer_type=layertype.BG_Container,
                                            width = 618,
                                            height = 618,
                                            left = 232,
                                            top = 318,
                                            corner = 15,
                                            corner_topLeft = 15,
                                            corner_topRight = 15,
                                            corner_bottomRight = 15,
                                            corner_bottomLeft =15,
                                            ext_1 = "DropShadowEffectUwp;visible-ref:confirm-record-video;hide-ref:confirm-record-video;"
                                    },
                                    new uiitem_base(){
                                            id = "2b765d90-0628-4f8d-9397-97fdab6b29c2",
                                            uicode = "confirm-record-video",
                                            uiname ="视频播放按钮-容器",
                                            enable_viewbox_corner=true,
                                            width = 618,
                                            height = 618,
                                            left = 232,
                                            top = 318,
                                            corner = 15,
                                            corner_topLeft = 15,
                                            corner_topRight = 15,
                                            corner_bottomRight = 15,
                                            corner_bottomLeft =15,
                                            effect_name = "DropShadowEffect;255,0,0,0;10;315;8;0.3",
                                            ele_childs = new List<uiitem_base>(){
                                                    new uiitem_base()
                                                    {
                                                      // Media layer for the recorded clip, 618 square, not
                                                      // auto-played, with a start position of 300 and a
                                                      // file path built from the {cache-dir-name} and
                                                      // {mergename} tokens. The same path string is
                                                      // written three more times in img_path_changed steps
                                                      // of the subscribe handlers; they must stay
                                                      // identical or those handlers will load a different
                                                      // file from the one declared here. Several handlers
                                                      // stop this media by uicode, so its name is widely
                                                      // referenced.
                                                      id = "f0f16c64-df11-46a3-aabf-06f943ebbdb8",
                                                      uicode = "confirm-video",
                                                      media_start_pos_ms = 300,
                                                      layer_type = layertype.Media,
                                                      width = 618,
                                                      height = 618,
                                                      is_auto_play=false,
                                                      is_dynamic=true,
                                                      bg_img_file_type = bg_img_file_type.file_path_normal,
                                                      file_path = "{cache-dir-name}\\video\\cut\\{mergename}-cut-1.mp4",
                                                      events_after_click = new List<condition_event_info>(){
                                                        new condition_event_info()
                                                        {
                                                          // Clicking the playing video stops it and brings
                                                          // back the play overlay. Together with the overlay's
                                                          // own click, which plays the video and hides the
                                                          // overlay, this forms a play–stop toggle across the
                                                          // two sibling nodes.
                                                          id = "a98f49c4-9f1e-4c29-bad3-e2bd18e03564",
                                                          events = new List<do_event_info>(){
                                                            new do_event_info()
                                                            {
                                                               // Stop comes before the zoom-in, so the overlay
                                                               // reappears over a stopped video; its ZoomIn step
                                                               // sets visible_after_event to true, so the overlay
                                                               // stays shown afterwards.
                                                               id = "7e7c6966-4759-4de5-90e5-6ab6cae47cb4",
                                                               do_event = eventtype.media_stop,
                                                               do_event_param = new param_info(){
                                                                  id = "4ef2e769-fc67-4a58-9e92-3066c09b66b7",
                                                                  target_uicode = "confirm-video"
                                                               }
                                                            },
                                                            new do_event_info()
                                                            {
                                                               id = "bbeafc2b-68bc-4e83-9ee8-3f25e2effafa",
                                                               do_event = eventtype.do_animation,
                                                               do_event_param = new param_info(){
                                                                  id = "209cd370-586d-4a21-8404-f1fd9d11c7d2",
                                                                  animation_type = ShaderEffectType.ZoomIn,
                                                                  visible_after_event = true,
                                                                  target_uicode = "btn-video-play-confirm"
                                                               }
                                                            }
                                                          }
                                                        }
                                                      }
                                                    },
                                                    new uiitem_base()
                                                    {
                                                      id= "573dfd58-8ab1-4eda-9789-d513b8d14ed3",
                                                      uicode="btn-video-play-confirm",
                                                      width=618,
                                                      height=618,
                                                      bg_color="0,255,255,255",
                                                      events_after_click = new List<condition_event_info>(){
                                                        new condition_event_info()
                                                        {
                                                          // Overlay click: start confirm-video, then hide the
                                                          // overlay after a delay of 150. The load handler
                                                          // also runs this list after a delay of 300, so the
                                                          // clip starts on its own when the page loads.
                                                          id = "9baec448-4b67-4ab4-b039-6603b18c5686",
                                                          events = new List<do_event_info>(){
                                                            new do_event_info()
                                                            {
                                                               // Play is issued before the hide. The hide's own
                                                               // event name says it must be delayed, at 100 or
                                                               // more, or the video's rendering may clash and show
                                                               // black; the delay of 150 here meets that floor.
                                                               id = "578c56e9-d629-4e70-ba65-32112559f57b",
                                                               do_event = eventtype.media_play,
                                                               do_event_param = new param_info(){
                                                                  id = "a97e77cb-414f-40a3-a5e6-6b05ceb29852",
                                                                  target_uicode = "confirm-video"
                                                               }
                                                            },
                                                            new do_event_info()
                                                            {
                                                                id="ev-ani-hide-btn-play",
                                                                do_event=eventtype.hide,
                                                                do_event_delay=150,
                                                                do_event_param=new param_info(){
                                                                    id="f1ed6b75-ef61-4238-b4eb-de6fc2000e57",
                                                                    target_uicode="btn-video-play-confirm"
                                                                },
                                                                event_name="必须延迟隐藏，否则可能与播放的视频渲染冲突导致黑屏现象，如果延迟时长不够，需要延长。>=100"
                                                            }
                                                          }
                                                        }
                                                      },
                                                      ele_childs=new List<uiitem_base>(){
                                                        new uiitem_base()
                                                        {
                                                          // First-frame cover image, 618 square, filling the
                                                          // overlay. It is under a pure-colour layer and the
                                                          // play arrow. The arrow is 158 square at left 230
                                                          // and top 230, so 230 + 158 + 230 = 618 centres it.
                                                          // The subscribe handler for video-frame-first-done
                                                          // refreshes this image by uicode.
                                                          id ="80ad0feb-f8c9-4bf1-9dc5-7b1bcc85c944",
                                                          uicode = "img-video-frame-first",
                                                          layer_type = layertype.Img,
                                                          width=618,height=618,
                                                          file_path = "{cache-dir-name}\\video\\frame\\{mergename}-frame-first.jpg"
                                                        },
                                                        new uiitem_base()
                                                        {
                                                          id="fdf91949-2779-449c-856d-40d541ce1184",
                                                          uicode = "1a51ac08-1ea6-4414-b036-96c3abbd46b3",
                                                          layer_type = layertype.PureColor,
                                                          width=618,height=618,
                                                          bg_color = "50,0,0,0"
                                                        },
                                                        //播放按钮
                                                        new uiitem_base()
                                                        {
                                                          id="464c1dc9-44da-4e04-b082-73086fea1c96",
                                                          uicode="img-video-play-arraw",
                                                          uiname="视频播放按钮",
                                                          layer_type = layertype.Img,
                                                          width=158,height=158,
                                                          left=230,
                                                          top=230,
                                                          file_path = "solu_assets\\screen-ver-trans\\video-play.png",
                                                          relative_info_centerH = new relative_loca_info(){
                                                            rela_type = relative_type.centerV,
                                                            ref_uicode = "img-video-frame-first",
                                                          },
                                                          relative_info_centerV = new relative_loca_info(){
                                                            rela_type = relative_type.centerH,
                                                            ref_uicode = "img-video-frame-first",
                                                          }
                                                        }
                                                      }
                                                    }


                                            }
                                    },
                                    new uiitem_base(){
                                            id = "7b5bf373-7deb-47c0-b304-bdd815c8b9ab",
                                            uicode = "d3-record-confirm-img",
                                            uiname ="3D阴影背景-通用",
                                            layer_type=layertype.BG_Container,
                                            width = 618,
                                            height = 618,
                                            left = 232,
                                            top = 984,
                                            corner = 15,
                                            corner_topLeft = 15,
                                            corner_topRight = 15,
                                            corner_bottomRight = 15,
                                            corner_bottomLeft =15,
                                            ext_1 = "DropShadowEffectUwp;visible-ref:confirm-pho-0;hide-ref:confirm-pho-0;"
                                    },
                                    new uiitem_base(){
                                            id = "f02e2323-fd8a-459e-bc86-96153b1eac8a",
                                            uicode = "confirm-pho-0",
                                            uiname ="照片1",
                                            enable_viewbox_corner=true,
                                            layer_type = layertype.Img,
                                            width = 618,
                                            height = 618,
                                            left = 232,
                                            top = 984,
                                            corner = 15,
                                            corner_topLeft = 15,
                                            corner_topRight = 15,
                                            corner_bottomRight = 15,
                                            corner_bottomLeft =15,
                                            is_dynamic=true,
                                            bg_img_file_type = bg_img_file_type.file_path_normal,
                                            effect_name = "DropShadowEffect;255,0,0,0;10;315;8;0.3",
                                    },
                                    //下一步按钮
                                    new uiitem_base()
                                    {
                                        id = "3a698131-8d2e-4bd6-b6af-999f5b5c6fa6",
                                        uicode = "real_1_next-video-confirm",
                                        uiname="下一步",
                                        clip_to_bounds=false,//因为是壁纸，可能存在上下文件盒超出父盒子也要显示的情况，所以要去掉裁切
                                        width = 312,
                                        height = 87,
                                        left = 598,
                                        top = 1687,
                                        ele_childs = new List<uiitem_base>()
                                        {
                                            new uiitem_base()
                                            {
                                                // The next button's clickable image. Its parent
                                                // container real_1_next-video-confirm only sizes and
                                                // places it at left 598, top 1687, while this child
                                                // holds both the click list and do_events_1. That is
                                                // the reverse of the retake button, whose parent
                                                // holds the click list.
                                                id = "1f1b97f7-ed0d-4568-978a-c772d904398e",
                                                uicode = "img_real_1_pho_next-video-confirm",
                                                layer_type = layertype.Img,
                                                width = 312,
                                                height = 87,
                                                bitmap_caling_mode = bitmap_caling_mode.HighQuality,//兼容原生动图，启用这两个模式，可以根据图片宽高自动缩放，不会改变图片的宽高比
                                                enable_btnstyle=true,
                                                file_path="solu_assets\\screen-ver\\next.png",
                                                bg_color = "1,0,0,0",
                                                effect_name = "DropShadowEffect;255,255,255,255;20;60;5;0.8",
                                                events_after_click = new List<condition_event_info>(){
                                                    new condition_event_info(){
                                                        // Next click sequence: add_page on the parent
                                                        // container, hide that container after a delay of
                                                        // 1000, play audio, stop confirm-video, run this
                                                        // image's own do_events_1, then mirror to the
                                                        // secondary screen. The next shortcut runs this same
                                                        // list, so both paths stay identical.
                                                        id = "23c074c6-eb36-4a69-8fbd-17de53cee1ba",
                                                        events = new List<do_event_info>(){
                                                            new do_event_info(){
                                                                // Targets the button's own parent container, which
                                                                // the next step hides after the delay. The inline
                                                                // note ties the later hide's reliability to this
                                                                // step staying non-asynchronous, so is_asyn should
                                                                // stay false.
                                                                id = "5153b9d4-476c-4580-b910-7c1fa310f3d5",
                                                                do_event = eventtype.add_page,
                                                                is_asyn = false,//异步回导致隐藏一直不灵验
                                                                do_event_param = new param_info(){
                                                                    id = "1f0c058e-a550-4f6d-9b20-8ed9a3899a75",
                                                                    target_uicode = "real_1_next-video-confirm"
                                                                }
                                                            },
                                                            new do_event_info(){
                                                                id = "618a5b15-773a-43f1-add0-ff7a49bd3243",
                                                                do_event_delay = 1000,
                                                                do_event = eventtype.hide,
                                                                do_event_param = new param_info(){
                                                                    id = "e501b3f0-fad6-4225-9ebb-ed8e43413a45",
                                                                    target_uicode = "real_1_next-video-confirm"
                                                                },
                                                            },
                                                            new do_event_info(){
                                                                id = "ce3c849a-86f6-40ba-a43f-71c7e9f50f0c",
                                                                do_event = eventtype.audio_play,
                                                            },
                                                            new do_event_info(){
                                                                id = "5767b634-f797-4cb8-883e-9241f5a0e3ae",
                                                                do_event = eventtype.media_stop,
                                                                do_event_param = new param_info(){
                                                                    id = "973b050a-4cf8-488a-b96b-453723a149f8",
                                                                    target_uicode = "confirm-video"
                                                                },
                                                            },
                                                            new do_event_info(){
                                                                id="test",
                                                                event_name="最终确认图片和视频后，继续下一个页面",
                                                                do_event = eventtype.do_event_ref,
                                                                do_event_param=new param_info(){
                                                                    id="21806016-46ac-4918-8bb1-7b4a58bdfa55",
                                                                    target_uicode = "img_real_1_pho_next-video-confirm",
                                                                    ref_event_name ="do_events_1"
                                                                }
                                                            },
                                                            new do_event_info()
                                                            {
                                                              id = "e837993f-dc92-4a8e-8118-c3f2860940bb",
                                                              do_event_delay = 100,
                                                              events_after_done = new List<condition_event_info>(){
                                                                new condition_event_info()
                                                                {
                                                                  // Second-screen mirror for the next button, with the
                                                                  // same delay of 100 and enable-screen2 check as the
                                                                  // other buttons.
                                                                  id = "5d3d6dca-6601-4b5d-9ffa-85f3627a6277",
                                                                  name="条件性执行：启用副屏 ",
                                                                  conditions=new List<do_event_conditon>()
                                                                  {
                                                                    new do_event_conditon(){
                                                                        // As elsewhere, passes only when KeyValueDict
                                                                        // enable-screen2 holds the string "true".
                                                                        id="3f45617d-8343-400d-ba1c-79800bb74fa8",
                                                                        target_sysvar=condition_target_sysvar.KeyValueDict,
                                                                        target_val="true",
                                                                        target_sysvar_param = "enable-screen2",
                                                                    },
                                                                  },
                                                                  events = new List<do_event_info>(){
                                                                    new do_event_info(){
                                                                        // Runs the click list of
                                                                        // s2-img_real_1_pho_next-video-confirm, the "s2-"
                                                                        // counterpart of this image.
                                                                        id = "a4af3ecf-0ac7-4473-a31b-5b41f81e459f",
                                                                        do_event = eventtype.do_event_ref,
                                                                        do_event_param=new param_info(){
                                                                            id = "6db79b38-5e7b-4f1e-85ad-034e1a9fe167",
                                                                            target_uicode="s2-img_real_1_pho_next-video-confirm",
                                                                            ref_event_name="events_after_click"
                                                                        }
                                                                    }
                                                                  }
                                                                },
                                                              }
                                                            },
                                                        },
                                                    }
                                                },
                                                do_events_1 = new List<condition_event_info>(){
                                                    new condition_event_info(){
                                                        // Continuation run after the user confirms photo and
                                                        // video. Its name says the next page may be template
                                                        // editing or AI composition. Steps: the
                                                        // ver-goto-page-after-clicknext extension, setting
                                                        // page-pho-going to "false", and a conditional block
                                                        // for card mode. The next click reaches it through
                                                        // its own do_event_ref.
                                                        id = "f6df55b9-ec10-4f06-8234-62b8af422035",
                                                        name = "最终确认图片和视频后，继续下一个页面(可能直接是模板编辑，可能是ai合成页面）",
                                                        events = new List<do_event_info>(){
                                                            new do_event_info(){
                                                                // Page selection is left to the
                                                                // ver-goto-page-after-clicknext extension; this tree
                                                                // passes it no parameter.
                                                                id = "f3bac220-98a1-4242-b2b3-2264badd3757",
                                                                do_event = eventtype.event_ext,
                                                                event_ext_name = "ver-goto-page-after-clicknext"
                                                            },
                                                            new do_event_info(){
                                                                id = "4b49dcc7-374a-4143-a85c-bb021ad58ea9",
                                                                do_event = eventtype.keyvalue_changed,
                                                                do_event_param = new param_info(){
                                                                    id = "1a7d5c88-6b06-4313-8dfe-8e9ea3628955",
                                                                    val = "false",
                                                                    key = "page-pho-going",
                                                                },
                                                                event_name = "标记离开拍照页面"
                                                            },
                                                            new do_event_info(){
                                                                id = "id-ev-init-card-info",
                                                                events_after_done = new List<condition_event_info>(){
                                                                    new condition_event_info(){
                                                                        // Card-mode block gated on KeyValueDict curr_photype
                                                                        // equal to the string "6". The enclosing event's
                                                                        // name asks that this step not be moved into the
                                                                        // AIGC page, since that page may be skipped.
                                                                        id = "fa2a7b92-ec8a-4460-aef0-eed5a12248bc",
                                                                        conditions = new List<do_event_conditon>(){
                                                                            new do_event_conditon(){
                                                                                // String comparison on curr_photype; no compare_type
                                                                                // is set, unlike the shortcut checks that set
                                                                                // SameNot.
                                                                                id = "0c0ea94e-2ef6-4560-8d9c-3c62877a4db4",
                                                                                target_sysvar = condition_target_sysvar.KeyValueDict,
                                                                                target_val = "6",
                                                                                target_sysvar_param = "curr_photype",
                                                                            },
                                                                        },
                                                                    }
                                                                },
                                                                event_name = "条件性执行：卡片模式执行，卡片相关的数据处理 仅仅在卡片模式下有效； 该事件不要放在aigc页面执行，因为可能会跳过合成页面"
                                                            },
                                                        }
                                                    }
                                                }
                                            },
                                        }
                                    },
                                    //重新拍照按钮
                                    new uiitem_base()
                                    {
                                        id = "fd5688b2-9334-4884-bb1e-4817cde2d228",
                                        uicode = "real_1_pho-re-video-confirm",
                                        uiname="重新拍照按钮",
                                        clip_to_bounds=false,//因为是壁纸，可能存在上下文件盒超出父盒子也要显示的情况，所以要去掉裁切
                                        width = 312,
                                        height = 87,
                                        left = 171,
                                        top = 1687,
                                        enable_btnstyle=true,
                                        bg_color = "1,0,0,0",
                                        events_after_click = new List<condition_event_info>(){
                                            new condition_event_info()
                                            {
                                                // Retake click sequence: fire curr-page-code-change,
                                                // run a grouped set of steps, play the close
                                                // animation on this page with a delay of 200 and a
                                                // duration of 801, then mirror to the secondary
                                                // screen. Unlike the home button, it adds no
                                                // events_after_done hide; it relies on
                                                // visible_after_event false in the animation
                                                // parameter. The back button and the retake shortcut
                                                // both run this list.
                                                id = "2a70d20e-ca20-4e00-a65c-f074fac8e5f2",
                                                events = new List<do_event_info>()
                                                {
                                                    new do_event_info()
                                                    {
                                                        // The extension is fired before anything is stopped
                                                        // or animated. When this list runs through the back
                                                        // button, the back list has already fired it once.
                                                        id = "0a4e84a9-a258-4bd5-a032-711f22323f5f",
                                                        do_event = eventtype.event_ext,
                                                        event_ext_name = "curr-page-code-change"
                                                    },
                                                    new do_event_info()
                                                    {
                                                        id = "e1914705-cc33-4a68-aa57-629ec1cce592",
                                                        events_after_done = new List<condition_event_info>(){
                                                            new condition_event_info()
                                                            {
                                                                // The wrapper step sets no do_event; its content is
                                                                // this nested list. The event name reads "put photo
                                                                // capture into preview mode, waiting for the user to
                                                                // retake".
                                                                id = "aca9aad3-5e2c-4e95-ae8d-5d7f64bc2e34",
                                                                events = new List<do_event_info>(){
                                                                    new do_event_info(){
                                                                        // Sound first, then stop the four loading animations
                                                                        // named in one comma-separated target, stop
                                                                        // confirm-video, and run page-pho-main's do_events_2
                                                                        // to return that page to preview.
                                                                        id = "79aab743-f116-4f3e-97f7-38c97065be2c",
                                                                        do_event = eventtype.audio_play,
                                                                    },
                                                                    new do_event_info(){
                                                                        id = "5db1f409-5a3a-409f-a1c6-4c2a3a5fd4a1",
                                                                        do_event = eventtype.stop_animation,
                                                                        do_event_param = new param_info(){
                                                                            id = "51545f26-ccf4-46f4-bde4-9d7987374ff9",
                                                                            target_uicode = "bg2-loading-1-1,bg2-loading-1-2,bg2-loading-1-3,bg2-loading-1-4"
                                                                        }
                                                                    },
                                                                    new do_event_info(){
                                                                        id = "24b619df-8875-4a8c-b238-d1f21f319f29",
                                                                        do_event = eventtype.media_stop,
                                                                        do_event_param = new param_info(){
                                                                            id = "68278462-efef-481c-b02b-43774e58a950",
                                                                            target_uicode = "confirm-video"
                                                                        }
                                                                    },
                                                                    new do_event_info(){
                                                                        id = "a1ec5ebb-4f74-41dd-b7fc-cbe5e501bba0",
                                                                        do_event = eventtype.do_event_ref,
                                                                        do_event_param = new param_info(){
                                                                            id = "0285e80b-433e-441d-a9d4-278232bdb5d3",
                                                                            target_uicode = "page-pho-main",
                                                                            ref_event_name = "do_events_2"
                                                                        }
                                                                    },
                                                                }
                                                            }
                                                        },
                                                        event_name = "使拍照处于预览模式 ，等待用户重新拍照"
                                                    },
                                                    new do_event_info()
                                                    {
                                                        id = "13e40d54-fb3b-43e9-8f59-d787e2439e21",
                                                        do_event = eventtype.do_animation,
                                                        do_event_delay = 200,
                                                        do_event_param = new param_info(){
                                                            id = "40e78a21-9702-4f0b-8e63-af705b6bd6b3",
                                                            animation_type = ShaderEffectType.ui_close_scaleversion_keepposition,
                                                            animation_dur_millsec = 801,
                                                            visible_after_event = false,
                                                            target_uicode = "page-pho-main-video-confirm",
                                                        }
                                                    },
                                                    new do_event_info()
                                                    {
                                                      id = "45290e87-3834-4387-a875-c02596eab511",
                                                      do_event_delay = 100,
                                                      events_after_done = new List<condition_event_info>(){
                                                        new condition_event_info()
                                                        {
                                                          // Second-screen mirror for the retake button, gated
                                                          // by the same enable-screen2 string check.
                                                          id = "8daa3b5b-c73f-4e9c-8f17-e36e6a9d7de4",
                                                          name="条件性执行：启用副屏 ",
                                                          conditions=new List<do_event_conditon>()
                                                          {
                                                            new do_event_conditon(){
                                                                // KeyValueDict enable-screen2 must hold the string
                                                                // "true" for the mirror to run.
                                                                id="6f22c971-348e-4572-88c8-4a30fb8601fe",
                                                                target_sysvar=condition_target_sysvar.KeyValueDict,
                                                                target_val="true",
                                                                target_sysvar_param = "enable-screen2",
                                                            },
                                                          },
                                                          events = new List<do_event_info>(){
                                                            new do_event_info(){
                                                                // Runs the click list of
                                                                // s2-real_1_pho-re-video-confirm, the "s2-"
                                                                // counterpart of the retake container.
                                                                id = "7062384d-2245-4ae2-ae37-01a40de98a7a",
                                                                do_event = eventtype.do_event_ref,
                                                                do_event_param=new param_info(){
                                                                    id = "e234041b-66a2-4b1d-b19a-f3d590c8cc52",
                                                                    target_uicode="s2-real_1_pho-re-video-confirm",
                                                                    ref_event_name="events_after_click"
                                                                }
                                                            }
                                                          }
                                                        },
                                                      }
                                                    },
                                                }
                                            }
                                        },
                                        ele_childs = new List<uiitem_base>()
                                        {
                                            new uiitem_base()
                                            {
                                                // Visual face of the retake button, sized 312 by 87
                                                // to match its parent at left 171. 171 + 312 = 483,
                                                // leaving a 115 gap before the next button at 598.
                                                // It has no events; clicks are handled by the parent
                                                // container.
                                                id = "a1b420dd-1eb5-4f23-b12c-76b154decdec",
                                                uicode = "img_real_1_pho_re-video-confirm",
                                                uiname="重新拍照按钮",
                                                layer_type = layertype.Img,
                                                width = 312,
                                                height = 87,
                                                bitmap_caling_mode = bitmap_caling_mode.HighQuality,//兼容原生动图，启用这两个模式，可以根据图片宽高自动缩放，不会改变图片的宽高比
                                                enable_btnstyle=true,
                                                file_path="solu_assets\\screen-ver\\repho.png",
                                                bg_color = "1,0,0,0",
                                                effect_name = "DropShadowEffect;255,255,255,255;20;60;5;0.8",
                                            },
                                        },
                                        do_events_1 = new List<condition_event_info>(){
                                            new condition_event_info()
                                            {
                                                // Retake preparation list, named "preparation before
                                                // retaking". No event in this tree names it. Every
                                                // step sets is_asyn to false. In order it resets the
                                                // image source to "0", clears cached frames for
                                                // {phonum}, hides the finished thumbnails and their
                                                // delete buttons, resumes real_1, re-enables the
                                                // auto-capture events, hides the overlay controls,
                                                // and shows real_1.
                                                id = "f713402e-3086-4b8c-9c21-38acdd6600b0",
                                                name="重新拍照前的准备工作",
                                                events = new List<do_event_info>()
                                                {
                                                    new do_event_info()
                                                    {
                                                          // target_uicode here is the string "0", not an
                                                          // element uicode; the desc says shooting restarts
                                                          // from the first photo. Later steps assume this
                                                          // reset has already happened, which is one reason
                                                          // the list keeps is_asyn false.
                                                          id="5268e75d-b354-4974-9068-2186c4286bcd",
                                                          do_event= eventtype.update_img_source,
                                                          is_asyn = false,
                                                          desc = "重新从第一张开始拍摄",
                                                          do_event_param=new param_info(){
                                                              id="cba4b3ea-18fc-41d8-84ec-80bac2ebd1bf",
                                                              target_uicode="0",
                                                          }
                                                    },
                                                    new do_event_info()
                                                    {
                                                        id="c6307064-ca47-4878-8c6f-7f04c5be0167",
                                                        do_event = eventtype.event_ext,
                                                        event_ext_name = "reset-video-frames",
                                                        is_asyn = false,
                                                        desc="清空当前照片缓存的视频帧",
                                                        do_event_param = new param_info()
                                                        {
                                                          id="7284a9ec-62f9-425d-9033-73ee9df4c17e",
                                                          val_text = "{phonum}"
                                                        }
                                                    },
                                                    new do_event_info()
                                                    {
                                                          id = "16494e09-1829-4d70-b131-1935c712f088",
                                                          do_event = eventtype.hide,
                                                          is_asyn = false,
                                                          desc = "隐藏3张已有拍照",
                                                          do_event_param = new param_info(){
                                                              id="e2b6088c-c514-44c0-9a80-13bffaa78f51",
                                                              target_uicode= "real_1_pho_done_1,real_1_pho_done_2,real_1_pho_done_3,real_1_pho_done_4,real_1_pho_done_1_del,real_1_pho_done_2_del,real_1_pho_done_3_del,real_1_pho_done_4_del"
                                                          }
                                                    },
                                                    new do_event_info()
                                                    {
                                                          id = "cd226f6a-cb5b-444c-a29c-341a1f7239ca",
                                                          do_event = eventtype.media_play,
                                                          is_asyn = false,
                                                          desc = "恢复预览",
                                                          do_event_param = new param_info(){
                                                              id="3b533897-561b-4f79-9f82-bb4f558add78",
                                                              target_uicode= "real_1"
                                                          }
                                                    },
                                                    new do_event_info()
                                                    {
                                                        id = "fa1289b3-3d89-4c4f-baea-b85f03e549f6",
                                                        is_asyn = false,
                                                        event_name = "启用自动拍摄下一张",
                                                        do_event = eventtype.enable_doevent,
                                                        do_event_param = new param_info(){
                                                            id = "92af3bbf-89f0-49bd-8526-0c9b37dd1bb7",
                                                            val_text = "true",
                                                            val_uicode = "id-ev-auto-pho-4,id-ev-auto-pho-3,id-ev-auto-pho-2,",
                                                            val = "enable"
                                                        }
                                                    },
                                                    new do_event_info()
                                                    {
                                                          id = "babf2ed7-dff5-4333-8ca2-6fb561be4efc",
                                                          do_event = eventtype.hide,
                                                          is_asyn = false,
                                                          desc = "隐藏覆盖层",
                                                          do_event_param = new param_info(){
                                                              id="27a8841f-286a-4518-adc1-c41262717700",
                                                              target_uicode= "real_1_pho_1,real_1_pho_2,real_1_pho_3,real_1_pho_4,real_1_pho-re,real_1_next"
                                                          }
                                                    },
                                                    new do_event_info()
                                                    {
                                                          id = "bbe0edb7-ae39-4205-b9ac-5009fcf2b1a4",
                                                          do_event = eventtype.visible,
                                                          is_asyn = false,
                                                          do_event_param = new param_info(){
                                                              id="9b8a7317-e4c9-4228-b71d-d40fbd5a75e9",
                                                              target_uicode="real_1"
                                                          }
                                                    },
                                                }
                                            }
                                        }
                                    },
                                    new uiitem_base()
                                    {
                                      id = "847770c2-ffab-4944-9632-b4d15f0813cd",
                                      uicode = "page-counter-pho-video-confirm",
                                      layer_type = layertype.PageCountDownPath,
                                      stretch = Stretch.UniformToFill,
                                      width = 76,
                                      height = 16,
                                      left = 1758,
                                      top = 96,
                                      count_down_during_millsec=60000,
                                      text_color = "255,255,255,255",
                                      text = "0:M1.72972,1.68115 Q1.82857,0.964467 2.38462,0.482558 Q2.94067,0.000650406 3.65735,0.000650406 L16.0387,0.000650406 L14.3088,12.382 Q14.1852,13.0987 13.6415,13.5806 Q13.0978,14.0625 12.3811,14.0625 L0,14.0625 L1.72972,1.68115 Z M6.35109,2.3237 L5.01658,11.7147 L9.68738,11.7147 L11.0219,2.3237 L6.35109,2.3237 Z;1:M5.06652 14.3086L0.371009 14.3086L1.92794 3.23705L0.000310659 3.50889L0.371009 0.938716L7.0683 -0.000389099L5.06652 14.3086Z;2:M10.8183 2.34713L6.0981 2.34713L5.87568 4.22534L1.18017 4.22534L1.77329 -0.00062561L15.8351 -0.00062561L14.6489 8.45131L4.7883 8.45131L4.34346 11.7382L13.2649 11.7382L14.3276 10.7991L13.8581 14.0859L1.47673 14.0859Q0.760042 14.0859 0.339917 13.604Q-0.0802079 13.1221 0.018645 12.4054L0.908322 6.10355L10.2746 6.10355L10.8183 2.34713Z;3:M10.2561 7.95832L1.80413 7.95832L2.1254 5.61056L10.5773 5.61056L11.0469 2.3237L1.65585 2.3237L1.97712 0.000650406L16.0637 0.000650406L14.309 12.382Q14.2102 13.0987 13.6541 13.5806Q13.0981 14.0625 12.4061 14.0625L6.20931e-05 14.0625L0.346047 11.7147L9.71237 11.7147L10.2561 7.95832Z;4:M2.27335 0.000650406L7.66083 0.000650406L5.09066 8.89742L8.74822 8.89742L9.88503 0.91504L9.06949 0.000650406L14.7041 0.000650406L13.4437 8.89742L15.3219 8.89742L15.0007 11.2452L13.1225 11.2452L12.727 14.0625L8.03153 14.0625L8.42694 11.2452L-0.000270963 11.2452L0.321001 8.89742L2.81704 0.593768L2.27335 0.000650406Z;5:M9.68738 11.664L10.3052 7.43799L0.914181 7.43799L1.85328 0.839545L1.03775 -0.000704765L16.0387 -0.000704765L15.7174 2.27291L6.35109 2.27291L5.93097 5.09023L15.322 5.09023L14.4076 11.664L14.3088 12.3312Q14.1852 13.0479 13.6415 13.5298Q13.0978 14.0117 12.3811 14.0117L-0.000208735 14.0117L0.44463 10.7248L1.26017 11.664L9.68738 11.664Z;6:M15.5138 2.3237L6.14753 2.3237L5.77683 4.91859L15.1431 4.91859L13.8828 14.0625L1.47673 14.0625Q0.760042 14.0625 0.339917 13.5806Q-0.0802079 13.0987 0.018645 12.382L1.77329 0.000650406L15.8351 0.000650406L15.5138 2.3237ZM5.45556 7.26635L4.81301 11.7147L9.50853 11.7147L10.1264 7.26635L5.45556 7.26635Z;7:M14.0863 2.34713L7.26542 14.0859L2.59462 14.0859L9.31662 2.34713L-0.000270963 2.34713L0.345714 -0.00062561L14.4075 -0.00062561L14.0863 2.34713Z;8:M1.72972 1.70459Q1.85328 0.987905 2.40933 0.493639Q2.96538 -0.00062561 3.65735 -0.00062561L16.0634 -0.00062561L14.3088 12.4054Q14.2099 13.1221 13.6539 13.604Q13.0978 14.0859 12.3811 14.0859L-0.000208735 14.0859L1.72972 1.70459ZM6.35109 2.34713L5.88154 5.634L10.5771 5.634L11.0466 2.34713L6.35109 2.34713ZM5.56027 7.98176L5.01658 11.7382L9.7121 11.7382L10.2558 7.98176L5.56027 7.98176Z;9:M10.108 8.89742L0.741646 8.89742L1.97731 0.000650406L16.0639 0.000650406L14.3092 12.382Q14.2104 13.0987 13.6543 13.5806Q13.0983 14.0625 12.4063 14.0625L0.000248373 14.0625L0.370947 11.7147L9.71255 11.7147L10.108 8.89742ZM6.35155 2.3237L5.73372 6.54966L10.454 6.54966L11.0471 2.3237L6.35155 2.3237Z;s:M7.36479 8.05721L7.58721 6.40142L0.4698 6.40142L1.43362 0.000686646L12.8017 0.000686646L12.3322 3.06513L8.22976 3.06513L8.3039 2.37316L5.46187 2.37316L5.21474 4.02895L12.1097 4.02895L11.6155 8.77389Q11.4425 9.49058 10.8246 9.96013Q10.2068 10.4297 9.49013 10.4297L0.000248373 10.4297L0.4698 7.1181L1.18648 8.05721L7.36479 8.05721Z;",
                                      ext_1 = "16",
                                      ext_2 = "2",
                                      ext_3 = "80",
                                      events_after_pagetimeout=new List<condition_event_info>(){
                                          new condition_event_info()
                                          {
                                            // Page timeout handler. The counter is started by the
                                            // load handler, so with count_down_during_millsec at
                                            // 60000 this fires 60000 ms, one minute, after the
                                            // page loads, unless the page closes first.
                                            id = "e56ab867-3d60-4089-9fc5-319f5e1c9484",
                                            events = new List<do_event_info>(){
                                                new do_event_info(){
                                                  // One do_event_ref with a comma-separated target,
                                                  // pho-close and s2-pho-close, running each one's
                                                  // events_after_click. The counter's text field above
                                                  // holds semicolon-separated entries keyed 0 to 9 and
                                                  // s, each followed by path geometry.
                                                  id = "63fd2816-a375-43a8-a6e0-8e4ef518f30e",
                                                  do_event = eventtype.do_event_ref,
                                                  do_event_param = new param_info(){
                                                    id = "4f91bd6e-b716-4668-885f-de583fa5b58d",
                                                    target_uicode="pho-close,s2-pho-close",
                                                    ref_event_name="events_after_click"
                                                  }
                                                }
                                            },
                                          }
                                      },
                                    },
                            }
                        },
                    }
                }
            };
            {

                // Seven subscribe handlers, each gated first by a Subscriber condition on one
                // message type: first-frame ready, native cut done, preview-capture cut done, and
                // four shortcut keys (home, page up, retake, next). Several also add KeyValueDict
                // or element checks after the subscriber type.
                con_s.events_after_subscribe = new List<condition_event_info> {
                    new condition_event_info(){
                      // Named "after video frame processing completes, update the first frame". It
                      // has one condition and one step, refreshing the cover image.
                      id = "67759ce5-cc25-4d0c-ae92-27eca89257db",
                      name = "视频帧处理完成后，更新首帧",
                      conditions = new List<do_event_conditon>(){
                        new do_event_conditon(){
                          // Matches only the video-frame-first-done message type.
                          id = "78d5a50f-c339-4eee-9dce-dc314b39e484",
                          target_cat = condition_target_cat.Subscriber,
                          subscriber_type = "video-frame-first-done",
                        },
                      },
                      events = new List<do_event_info>(){
                        new do_event_info(){
                          // Gives only a target, img-video-frame-first, and no path; that
                          // element's declared file_path uses the same brace tokens as the clip it
                          // covers.
                          id = "0881934e-2946-4f33-8771-1e859e5837e4",
                          do_event = eventtype.update_img_source,
                          do_event_param = new param_info(){
                            id = "9a12f76a-edef-41f8-a248-0a7b179d92d6",
                            target_uicode = "img-video-frame-first"
                          }
                        }
                      }
                    },
                    new condition_event_info(){
                      id = "bc412e82-cf43-407f-a981-8b0632e571e7",
                      name = "事件：原生录制视频完成保存和裁切后",
                      conditions = new List<do_event_conditon>(){
                        new do_event_conditon(){
                          // Native-recording handler, named "after native recording is saved and
                          // cut". It needs the video-cut-done message plus KeyValueDict
                          // can-receive-video equal to "true". The second condition's name says
                          // videos are accepted only after stop recording is clicked, which keeps
                          // an early cut-done from being taken up.
                          id = "fb80afc5-5715-404d-963e-86f41d8c055c",
                          target_cat = condition_target_cat.Subscriber,
                          subscriber_type = "video-cut-done",
                        },
                        new do_event_conditon(){
                          id = "8be66763-2614-44c4-9d7c-1bf6ab3c03a8",
                          name = "视频是否允许接收，开点击停止录制后才开始接收",
                          target_sysvar = condition_target_sysvar.KeyValueDict,
                          target_val = "true",
                          target_sysvar_param = "can-receive-video",
                        },
                      },
                      events = new List<do_event_info>(){
                        new do_event_info(){
                          // Marks video-done "true", then updates and shows the -pho cover and
                          // play button, points both confirm-video-pho and confirm-video at the
                          // cut clip, and finally runs btn-stop-record's do_events_1 to show the
                          // retake and next buttons. The path-change notes say page actions wait
                          // for the video to finish loading, to avoid a black screen, so the
                          // button reveal is kept last.
                          id = "17eec3ba-0e60-4468-a100-0f41dded5b47",
                          do_event = eventtype.keyvalue_changed,
                          is_asyn = false,
                          do_event_param = new param_info(){
                            id = "4d27536a-b638-404d-b9d0-cfca8f62bdee",
                            val = "true",
                            key = "video-done",
                          }
                        },
                        new do_event_info(){
                          id = "dfa7b352-ae42-4266-b235-63bc170b5e5d",
                          do_event = eventtype.update_img_source,
                          is_asyn = false,
                          do_event_param = new param_info(){
                            id = "26db3b22-b962-4d59-b436-b4956f901c80",
                            target_uicode = "img-video-frame-first-pho"
                          },
                          event_name = "更新当前页面的视频 封面"
                        },
                        new do_event_info(){
                          id = "9f761ebb-9bc2-4834-a397-fa5c993cd28f",
                          do_event = eventtype.visible,
                          is_asyn = false,
                          do_event_param = new param_info(){
                            id = "43b84752-71e9-4ec8-89fd-6940213026cf",
                            target_uicode = "img-video-frame-first-pho,btn-video-play-confirm-pho"
                          },
                          event_name = "更新当前页面的视频 封面"
                        },
                        new do_event_info(){
                          id = "58b8d147-efab-4c9c-9213-96213a48c167",
                          do_event = eventtype.img_path_changed,
                          is_asyn = false,
                          do_event_param = new param_info(){
                            id = "03964e94-004a-4502-850d-db3bedf99371",
                            target_uicode = "confirm-video-pho",
                            val_img_path = "{cache-dir-name}\\video\\cut\\{mergename}-cut-1.mp4"
                          },
                          event_name = "更新当前页面的视频文件",
                          event_ext_name = "等待视频完成初始化加载，再允许页面的继续操作，防止预加载未完成导致的黑屏"
                        },
                        new do_event_info(){
                          id = "62bf4d32-7b3a-4710-9653-d364f34c0a28",
                          do_event = eventtype.img_path_changed,
                          is_asyn = false,
                          do_event_param = new param_info(){
                            id = "96a9b0b1-e0de-4ef7-9085-3ddfd5d53c99",
                            target_uicode = "confirm-video",
                            val_img_path = "{cache-dir-name}\\video\\cut\\{mergename}-cut-1.mp4"
                          },
                          event_name = "更新下一个页面的视频文件",
                          event_ext_name = "等待视频完成初始化加载，再允许页面的继续操作，防止预加载未完成导致的黑屏"
                        },
                        new do_event_info(){
                          id = "fa8f602e-fa2c-4819-bc7f-893e98d2266f",
                          do_event = eventtype.do_event_ref,
                          do_event_param = new param_info(){
                            id = "b13b56a5-0227-4c75-a58f-c9c509a819f7",
                            target_uicode = "btn-stop-record",
                            ref_event_name = "do_events_1"
                          },
                          event_name = "显示重新录制/下一步按钮等"
                        },
                      }
                    },
                    new condition_event_info(){
                      id = "ec18219e-f1cc-4e0f-881a-73044e48bd39",
                      name = "事件：预览录制视频完成保存和裁切后",
                      conditions = new List<do_event_conditon>(){
                        new do_event_conditon(){
                          // Preview-capture handler, named "after the preview recording is saved
                          // and cut". It has only the subscriber condition, with no
                          // can-receive-video check, unlike the native handler.
                          id = "d933d76b-0dec-454b-966c-356199381055",
                          target_cat = condition_target_cat.Subscriber,
                          subscriber_type = "video-cut-done-capture",
                        },
                      },
                      events = new List<do_event_info>(){
                        new do_event_info(){
                          // Points confirm-video at the cut clip after a delay of 200, then runs
                          // img_real_1_pho_next's do_events_1, named "confirm entering the next
                          // page". That uicode has no -video-confirm suffix, so it names a
                          // different element from this page's next image.
                          id = "cf3b4550-bc73-46ad-8347-9db970788306",
                          do_event = eventtype.img_path_changed,
                          do_event_delay = 200,
                          do_event_param = new param_info(){
                            id = "2c543717-ac71-48fd-b153-4710726bf6cb",
                            target_uicode = "confirm-video",
                            val_img_path = "{cache-dir-name}\\video\\cut\\{mergename}-cut-1.mp4"
                          },
                          event_name = "更新下一个页面的视频文件"
                        },
                        new do_event_info(){
                          id = "5cb7f12b-c03d-464f-ab47-3b92fdc676c3",
                          do_event = eventtype.do_event_ref,
                          do_event_param = new param_info(){
                            id = "60a84ee9-6000-435c-8260-78579abb4a2c",
                            target_uicode = "img_real_1_pho_next",
                            ref_event_name = "do_events_1"
                          },
                          event_name = "确认进入下一个页面"
                        },
                      }
                    },
                    new condition_event_info(){
                      id = "4792ae2c-4cbe-4f82-a2b2-8c882147bcc3",
                      name = "快捷键：返回首页",
                      conditions = new List<do_event_conditon>(){
                        new do_event_conditon(){
                          // Home shortcut. All four shortcut handlers share the last three checks:
                          // fast-key-inpage-disable must not equal "1" (compare_type SameNot),
                          // curr_page_code must equal this page's uicode, and the page element
                          // itself must match "true".
                          id = "22ae1320-3b14-4166-8716-fe533042b763",
                          target_cat = condition_target_cat.Subscriber,
                          subscriber_type = "fastkey:page_vdconfirm_home",
                        },
                        new do_event_conditon(){
                          id = "c9dcf78b-2e50-462a-816a-c0ae6822a3e6",
                          name = "快捷键模式临时是否可用",
                          target_sysvar = condition_target_sysvar.KeyValueDict,
                          compare_type = comppare_type.SameNot,
                          target_val = "1",
                          target_sysvar_param = "fast-key-inpage-disable",
                        },
                        new do_event_conditon(){
                          id = "1973e2b4-8c71-4803-b1b3-e562d9aef3a5",
                          name = "指定页面可见",
                          target_sysvar = condition_target_sysvar.KeyValueDict,
                          target_val = "page-pho-main-video-confirm",
                          target_sysvar_param = "curr_page_code",
                        },
                        new do_event_conditon(){
                          id = "30c99671-2494-4dd5-a3a3-f17f31139f70",
                          target_cat = condition_target_cat.CustomEle,
                          target_uicode = "page-pho-main-video-confirm",
                          target_val = "true",
                        },
                      },
                      events = new List<do_event_info>(){
                        new do_event_info(){
                          // Fires fastkey-doing before reusing the home button's click list. Its
                          // event name says this mark guards against a shortcut being repeated
                          // while its action is still running.
                          id = "21cc1bce-f5f3-4a97-80e6-24bc41bc5362",
                          do_event = eventtype.event_ext,
                          event_name = "标记在执行快捷键事件，可用于防止重复性操作快捷键",
                          event_ext_name = "fastkey-doing"
                        },
                        new do_event_info(){
                          id = "c6836eb7-c692-4867-9ea2-3b10eb27bb44",
                          do_event = eventtype.do_event_ref,
                          do_event_param = new param_info(){
                            id = "46b55f47-9e40-4bd7-bbd6-1ccae1f3f5b7",
                            target_uicode = "pho-close-video-confirm",
                            ref_event_name = "events_after_click"
                          }
                        },
                      }
                    },
                    new condition_event_info(){
                      id = "38bc9d98-9e07-40a1-9477-89d32f51c09c",
                      name = "快捷键：返回上一页",
                      conditions = new List<do_event_conditon>(){
                        new do_event_conditon(){
                          // Page-up shortcut, gated the same way as the home shortcut and
                          // differing only in subscriber type.
                          id = "7de56043-1143-4566-9799-9f5c0fcd977b",
                          target_cat = condition_target_cat.Subscriber,
                          subscriber_type = "fastkey:page_vdconfirm_pageup",
                        },
                        new do_event_conditon(){
                          id = "c80f4222-e6f9-44e5-b70e-10892f9de217",
                          name = "快捷键模式临时是否可用",
                          target_sysvar = condition_target_sysvar.KeyValueDict,
                          compare_type = comppare_type.SameNot,
                          target_val = "1",
                          target_sysvar_param = "fast-key-inpage-disable",
                        },
                        new do_event_conditon(){
                          id = "f06fc033-f0b3-4438-b6c8-6484d2db78b1",
                          name = "指定页面可见",
                          target_sysvar = condition_target_sysvar.KeyValueDict,
                          target_val = "page-pho-main-video-confirm",
                          target_sysvar_param = "curr_page_code",
                        },
                        new do_event_conditon(){
                          id = "73fcc8aa-18a3-4e71-81cf-e598c20fad2e",
                          target_cat = condition_target_cat.CustomEle,
                          target_uicode = "page-pho-main-video-confirm",
                          target_val = "true",
                        },
                      },
                      events = new List<do_event_info>(){
                        new do_event_info(){
                          // Marks fastkey-doing, then runs the back button's click list, so the
                          // shortcut takes the same path as back, including the retake steps.
                          id = "2b2cfc27-1112-43eb-98a3-d9219a706bca",
                          do_event = eventtype.event_ext,
                          event_name = "标记在执行快捷键事件，可用于防止重复性操作快捷键",
                          event_ext_name = "fastkey-doing"
                        },
                        new do_event_info(){
                          id = "f36aa9f1-4eb7-4574-b530-191e63038e72",
                          do_event = eventtype.do_event_ref,
                          do_event_param = new param_info(){
                            id = "5e9e933a-dfe6-494e-a3e2-6e18db03347d",
                            target_uicode = "code-back-pho-video-confirm",
                            ref_event_name = "events_after_click"
                          }
                        },
                      }
                    },
                    new condition_event_info(){
                      id = "1c7aa775-ea22-41df-bd15-c42a61d56e71",
                      name = "快捷键：重新生成",
                      conditions = new List<do_event_conditon>(){
                        new do_event_conditon(){
                          // Retake shortcut, named "regenerate", with the same four-part gate.
                          id = "e86c3ecf-ec38-4582-8a6c-15ad05d119f8",
                          target_cat = condition_target_cat.Subscriber,
                          subscriber_type = "fastkey:page_vdconfirm_repho",
                        },
                        new do_event_conditon(){
                          id = "0c59308a-87fe-42a7-abdb-6b24ed35c7ce",
                          name = "快捷键模式临时是否可用",
                          target_sysvar = condition_target_sysvar.KeyValueDict,
                          compare_type = comppare_type.SameNot,
                          target_val = "1",
                          target_sysvar_param = "fast-key-inpage-disable",
                        },
                        new do_event_conditon(){
                          id = "8b41db1c-0a86-4583-8045-18aa843a9fd8",
                          name = "指定页面可见",
                          target_sysvar = condition_target_sysvar.KeyValueDict,
                          target_val = "page-pho-main-video-confirm",
                          target_sysvar_param = "curr_page_code",
                        },
                        new do_event_conditon(){
                          id = "8e860468-31c3-448c-999d-8ac7b60f7991",
                          target_cat = condition_target_cat.CustomEle,
                          target_uicode = "page-pho-main-video-confirm",
                          target_val = "true",
                        },
                      },
                      events = new List<do_event_info>(){
                        new do_event_info(){
                          // Unlike the other three shortcuts, this one posts a test_msg with the
                          // text "video confirm page – regenerate" in place of the fastkey-doing
                          // extension, then runs the retake click list.
                          id = "f2e522d8-10f7-4a81-b8a9-b0e03f44b6b2",
                          do_event = eventtype.test_msg,
                          do_event_param = new param_info(){
                            id = "9e7dd786-929b-4b75-bcb4-87d60bdc9960",
                            val = "视频确认页-重新生成"
                          }
                        },
                        new do_event_info(){
                          id = "656cf85c-df91-4bfb-8a97-a38d8985da16",
                          do_event = eventtype.do_event_ref,
                          do_event_param = new param_info(){
                            id = "ec79f485-3c6c-4a51-95fc-59d4437a35eb",
                            target_uicode = "real_1_pho-re-video-confirm",
                            ref_event_name = "events_after_click"
                          }
                        },
                      }
                    },
                    new condition_event_info(){
                      id = "1ef38fb2-4655-482e-8e06-60d92136b8a0",
                      name = "快捷键：下一步",
                      conditions = new List<do_event_conditon>(){
                        new do_event_conditon(){
                          // Next shortcut with the same four-part gate.
                          id = "0dffd48f-f829-4b3b-9dcc-c0b963c28023",
                          target_cat = condition_target_cat.Subscriber,
                          subscriber_type = "fastkey:page_vdconfirm_next",
                        },
                        new do_event_conditon(){
                          id = "c7475476-f5fd-45a6-8510-2153b87d3e7a",
                          name = "快捷键模式临时是否可用",
                          target_sysvar = condition_target_sysvar.KeyValueDict,
                          compare_type = comppare_type.SameNot,
                          target_val = "1",
                          target_sysvar_param = "fast-key-inpage-disable",
                        },
                        new do_event_conditon(){
                          id = "c63a02b2-9e3d-43f3-b663-3e3633418940",
                          name = "指定页面可见",
                          target_sysvar = condition_target_sysvar.KeyValueDict,
                          target_val = "page-pho-main-video-confirm",
                          target_sysvar_param = "curr_page_code",
                        },
                        new do_event_conditon(){
                          id = "38255b3d-c48e-48ab-bf81-0eb9ad829318",
                          target_cat = condition_target_cat.CustomEle,
                          target_uicode = "page-pho-main-video-confirm",
                          target_val = "true",
                        },
                      },
                      events = new List<do_event_info>(){
                        new do_event_info(){
                          // Marks fastkey-doing, then runs the next image's click list. That
                          // includes add_page and the delayed hide, so keyboard and touch behave
                          // the same.
                          id = "ffa77d3e-7be1-4946-90b5-701c84415aaa",
                          do_event = eventtype.event_ext,
                          event_name = "标记在执行快捷键事件，可用于防止重复性操作快捷键",
                          event_ext_name = "fastkey-doing"
                        },
                        new do_event_info(){
                          id = "cd039af5-7c22-41fa-8757-6889dbfd8d4d",
                          do_event = eventtype.do_event_ref,
                          do_event_param = new param_info(){
                            id = "c82c3780-e66c-4a06-80d7-21089dc319b6",
                            target_uicode = "img_real_1_pho_next-video-confirm",
                            ref_event_name = "events_after_click"
                          }
                        },
                      }
                    },
                };

                // A single load handler with no conditions, so it runs every time the page loads.
                con_s.events_after_loaded = new List<condition_event_info> {
                    new condition_event_info(){
                      // In order: set the socket interval, start the 60000 countdown, pause
                      // loading, show the cover and play overlay, auto-click the overlay after a
                      // delay of 300, and slide the page in from the bottom over 801. The desc on
                      // the show step says showing btn-video-play-confirm first prevents black
                      // video, so that step should stay ahead of the auto-click.
                      id = "ee7a290f-840c-45be-b33f-8e1f1fc17f08",
                      events = new List<do_event_info>(){
                         new do_event_info(){
                            // Passes the string "1000" to the update-socket-interval extension.
                            // The event name reads "update socket data fetch frequency"; this is
                            // the only step here whose value is not tied to an element.
                            id = "2192b865-5639-4e6d-803a-10f578ab7dbd",
                            do_event = eventtype.event_ext,
                            do_event_param=new param_info(){
                               id = "98b6da42-9fcf-495a-9f75-2c2bdda07c8d",
                               val = "1000"
                            },
                            event_name="更新socket数据获取频率",
                            event_ext_name = "update-socket-interval"
                        },
                        new do_event_info()
                        {
                          id = "4b7e8b0d-c292-43a8-8f8b-883032488a8d",
                          do_event = eventtype.pagecountdown_start,
                          do_event_param = new param_info(){
                           id = "3d8734a1-a927-4ff7-b5fd-571133ea8f8b",
                           target_uicode= "page-counter-pho-video-confirm"
                          },
                          is_asyn = false,
                        },
                        new do_event_info(){
                                id = "dc57ba8d-7f94-4439-a6b3-cc8b0271ac49",
                                do_event = eventtype.event_ext,
                                is_asyn=false,
                                event_ext_name = "pause-loading",
                        },
                        new do_event_info()
                        {
                          id = "94c97f52-3b4d-417e-a04b-519dfacdc8fb",
                          do_event = eventtype.visible,
                          desc="显示btn-video-play-confirm很重要，为了防止黑视频的问题",
                          do_event_param = new param_info(){
                           id = "2e855107-1265-4d48-8a1a-4084b9dacf2e",
                           target_uicode="img-video-frame-first,btn-video-play-confirm"
                          }
                        },
                        new do_event_info()
                        {
                          id = "6e0019b6-d581-4853-94ba-7c641900b65c",
                          do_event = eventtype.do_event_ref,
                          do_event_param = new param_info()
                          {
                            id = "d805797c-0dc1-45ab-aaf1-3f9bbee640a4",
                            target_uicode = "btn-video-play-confirm",
                            ref_event_name="events_after_click"
                          },
                          do_event_delay =300
                        },
                        new do_event_info(){
                                id = "b1fabe13-b980-47b8-9a41-6ae60177db41",
                                do_event = eventtype.event_ext,
                                event_ext_name = "animation_local",
                                do_event_param=new param_info(){
                                  id = "354676e0-9bed-4b53-a89f-8d234c4f0441",
                                  animation_dur_millsec = 801,
                                  visible_after_event = true,
                                  target_uicode="page-pho-main-video-confirm",
                                  val="animation_slide_fade_show_from_bottom"
                                },
                        }
                      }
                    }
                };
            }
            // Returns the same root object built and extended above, with its children and both
            // event lists attached; nothing is cloned.
            return con_s

            ;
        }
    }

}
