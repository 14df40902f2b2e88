/*
 * Builds the landscape home page as a tree of uiitem_base objects on a 1920x1080 design canvas.
 * The tree holds a background, a five-frame image carousel, a start button, a lockable settings
 * side panel, a guide image and a hidden triple-click hotspot. All behaviour is declared as data:
 * click, subscription and load handlers hold condition_event_info lists, and their do_event_info
 * steps name their targets by uicode or by event id. The carousel runs on published messages, each
 * of which republishes the next one 5000 ms later; the start button switches the carousel steps
 * off and the home message switches them back on. The panel buttons and an unlock-success handler
 * cooperate through two KeyValueDict keys, lock-state and action-after-unlock.
 */
using System.Collections.Generic;
using HorizontalAlignment = System.HorizontalAlignment;
using VerticalAlignment = System.VerticalAlignment;
using Stretch = System.Stretch;

namespace PhotoApp.View
{
    /// <summary>
    /// 横屏页面
    /// </summary>
    public class H_Page_Default
    {
        /// <summary>
        /// Builds a fresh page tree on every call from object initialisers and keeps no state in
        /// the class, so a caller can change the returned tree without affecting later calls. Steps
        /// find each other only by string, never by reference. target_uicode holds either uicodes
        /// or do_event ids, and subscriber_type must equal the val of some publish_subscriber step.
        /// Renaming any id, uicode or message string therefore means updating every other place on
        /// the page that spells it.
        /// </summary>
        public uiitem_base GetPage()
        {
            // Root page, sized to the 1920x1080 canvas with fit_to_screen_scl set. Its uicode
            // page-default is a name other steps compare against: the fast-key handler requires
            // curr_page_code to equal page-default and adds a CustomEle condition on page-default,
            // and the disabled load animation targets it. Its children are listed in this order:
            // background colour, background image, main content container, hidden hotspot.
            uiitem_base page = new uiitem_base()
            {
                id = "57045178-b384-46a8-9531-5d67a0ff3c9f"
                ,
                uicode = "page-default"
                ,
                uiname = "首页"
                ,width = 1920
                ,height = 1080
                ,fit_to_screen_scl = true
                ,
                ele_childs = new List<uiitem_base>
                {
                    new uiitem_base
                    {
                        // Full-canvas 1920x1080 colour layer. It is a Text layer that sets no
                        // text, so only its bg_color and size take effect. The next item,
                        // img_path_idx_bg, sets no file_path or size here; the hidden hotspot
                        // positions itself against that item through relative_info_right and
                        // relative_info_top, so renaming it breaks the hotspot's placement.
                        id = "b2f32849-c5f5-4dc0-971c-2feabd94fab9"
                        ,uicode = "id-page-idx-bg"
                        ,layer_type = layertype.Text
                        ,stretch = Stretch.UniformToFill
                        ,width = 1920
                        ,height = 1080
                        ,fit_to_screen_scl = true
                        ,bg_color = "255,226,226,226"
                    },
                    new uiitem_base
                    {
                        id = "01dab636-dda6-4c1f-9255-6b9a3ef43b4a"
                        ,uicode = "img_path_idx_bg"
                        ,layer_type = layertype.Img
                        ,stretch = Stretch.UniformToFill
                        ,fit_to_screen_scl = true
                    },
                    new uiitem_base()
                    {
                        id = "7555e32e-742d-44aa-b343-ad1180b81d48"
                        ,uicode = "06ca0015-ad2d-48b7-a53d-7f5e9db4b3b7"
                        ,enable_viewbox_corner = true
                        ,horizontalAlignment = HorizontalAlignment.Center
                        ,verticalAlignment = VerticalAlignment.Center
                        ,width = 1920
                        ,height = 1080
                        ,left = 4
                        ,top = -2
                        ,enable_align_correct = true
                        ,
                        ele_childs = new List<uiitem_base>
                        {
                            new uiitem_base(){
                                // First of the five carousel frames idx-img-1 to idx-img-5. All
                                // five share one 1483x989 rectangle at (109, 46) inside the
                                // 1920x1080 container, so the right edge is 109 + 1483 = 1592 and
                                // the bottom is 46 + 989 = 1035. Only idx-img-1 starts visible;
                                // the other four have visible = false. The carousel handlers and
                                // the home handler show and hide the frames. None of the five sets
                                // a file_path here.
                                id = "343303ca-8628-4d9c-8655-73c723e098b5"
                                ,uicode = "idx-img-1"
                                ,uiname = "idx-img-1"
                                ,layer_type = layertype.Img
                                ,width = 1483
                                ,height = 989
                                ,left = 109
                                ,top = 46
                                ,bitmap_caling_mode = bitmap_caling_mode.HighQuality
                                ,solution_type_selfcat = "-"
                            },
                            new uiitem_base(){
                                id = "5b61219c-b3ae-4e49-be46-c87ccf0d3b9e"
                                ,uicode = "idx-img-2"
                                ,uiname = "idx-img-2"
                                ,visible = false
                                ,layer_type = layertype.Img
                                ,width = 1483
                                ,height = 989
                                ,left = 109
                                ,top = 46
                                ,bitmap_caling_mode = bitmap_caling_mode.HighQuality
                            },
                            new uiitem_base(){
                                id = "733ca3f0-394b-474c-b3a6-44436157dcdd"
                                ,uicode = "idx-img-3"
                                ,uiname = "idx-img-3"
                                ,visible = false
                                ,layer_type = layertype.Img
                                ,width = 1483
                                ,height = 989
                                ,left = 109
                                ,top = 46
                                ,bitmap_caling_mode = bitmap_caling_mode.HighQuality
                            },
                            new uiitem_base(){
                                id = "e4b22a58-ee1c-423f-898b-0cf479895839"
                                ,uicode = "idx-img-4"
                                ,uiname = "idx-img-4"
                                ,visible = false
                                ,layer_type = layertype.Img
                                ,width = 1483
                                ,height = 989
                                ,left = 109
                                ,top = 46
                            },
                            new uiitem_base(){
                                id = "44969533-4c0a-4053-9c94-f50570e5213b"
                                ,uicode = "idx-img-5"
                                ,uiname = "idx-img-5"
                                ,visible = false
                                ,layer_type = layertype.Img
                                ,width = 1483
                                ,height = 989
                                ,left = 109
                                ,top = 46
                                ,bitmap_caling_mode = bitmap_caling_mode.HighQuality
                            },
                            new uiitem_base(){
                                id = "b45acb89-e523-431b-95fd-aa0d59fb3eb5"
                                ,uicode = "img_logo_idx"
                                ,uiname = "logo"
                                ,layer_type = layertype.Img
                                ,width = 306
                                ,height = 63
                                ,left = 30
                                ,top = 30
                                ,file_path = "solu_assets\\screen-hor\\dalmero-hor.png"
                                ,bitmap_caling_mode = bitmap_caling_mode.HighQuality
                            },
                            new uiitem_base(){
                                id = "2425078f-0f4a-4f7b-bad5-3348f9ab1737"
                                ,uicode = "img-start-draw"
                                ,uiname = "开始创作"
                                ,layer_type = layertype.Img
                                ,file_path = "solu_assets\\screen-hor\\btn-start-draw.png"
                                ,clip_to_bounds = false
                                ,bitmap_caling_mode = bitmap_caling_mode.HighQuality
                                ,width = 368
                                ,height = 100
                                ,left = 668
                                ,top = 890
                                ,enable_btnstyle = true
                                ,bg_color = "1,0,0,0"
                                , effect_name = "DropShadowEffect;255,255,255,255;20;60;5;0.8"
                                ,events_after_click = new List<condition_event_info>()
                                {
                                    new condition_event_info()
                                    {

                                        // Click chain of img-start-draw. It has no conditions, and
                                        // the fast-key handler replays it through do_event_ref. In
                                        // list order it runs: the blocking check; disabling the
                                        // carousel steps id-ev-idx-ani-1 to 5, named here by event
                                        // id rather than uicode; stopping animations except on the
                                        // five frames and container_set_items; showing idx-img-1;
                                        // starting the seven photype gifs after 200 ms; the
                                        // blocking idx-check-goto-page; two disabled add_page
                                        // steps; a page-code change; and a delayed recording
                                        // check. The button covers x 668 to 1036 and y 890 to 990.
                                        id = "005b18fe-82c1-43ef-962f-c2015de60bcf"
                                        ,events = new List<do_event_info>()
                                        {
                                            new do_event_info()
                                            {
                                                // Blocking check that goes through the
                                                // stop-to-check-common extension, with val
                                                // do-not-continue-if-not-success and val_text
                                                // before-startdraw, and is_asyn = false. According
                                                // to its event_name, it waits for a confirmation
                                                // signal and abandons every later step in this list
                                                // if the check has not succeeded. It has to stay
                                                // first. If it moved down, the carousel could be
                                                // disabled, animations stopped and pages added
                                                // before the check had a chance to cancel the chain.
                                                id = "ev-check-startdraw"
                                                ,do_event = eventtype.event_ext
                                                ,do_event_param = new param_info(){ val = "do-not-continue-if-not-success", val_text = "before-startdraw" }
                                                , is_asyn = false
                                                 ,event_name = "阻塞执行：当接收到指定的信号，才继续执行该事件的后续事件，do-not-continue-if-not-success 如果当前未完成确认，则放弃后续事件的执行"
                                                ,event_ext_name = "stop-to-check-common"
                                            }
                                            , new do_event_info()
                                            {
                                                id = "99259d5b-8f4e-4d05-80e8-4ccdfd0a1a1d"
                                                ,do_event = eventtype.disable_do_event
                                                ,do_event_param = new param_info(){ id = "eb9d51c7-7cc7-4e31-8074-4bafb91207cb",target_uicode = "id-ev-idx-ani-1,id-ev-idx-ani-2,id-ev-idx-ani-3,id-ev-idx-ani-4,id-ev-idx-ani-5" }
                                                , is_asyn = false
                                                ,event_name = "停止循环动画"
                                            },new do_event_info()
                                            {
                                                id = "e26b61d8-5fb7-401c-85ec-250308e82005"
                                                ,do_event = eventtype.stop_animation
                                                , is_asyn = false
                                                ,do_event_param = new param_info(){ id = "c3db0497-f9ef-4977-aeb3-90896309e2a9",val_text = "except:idx-img-1,idx-img-2,idx-img-3,idx-img-4,idx-img-5,container_set_items" }
                                            }
                                            ,new do_event_info()
                                            {
                                                id = "d3886867-c85b-4de3-9efd-95f9a0254c7c"
                                                ,do_event = eventtype.visible
                                                ,do_event_param = new param_info(){ id = "e2770446-9c0a-4f6b-886d-5cc80490543e",target_uicode = "idx-img-1" }
                                            }
                                            , new do_event_info()
                                            {
                                                id = "9bc8b31f-6660-4a15-bca2-570b1145aa89"
                                                ,do_event = eventtype.gif_play
                                                ,do_event_param = new param_info(){ id = "1f209e73-37b6-4871-a94b-7eb215416aeb",target_uicode = "img-demo-1-1-1-photype,img-demo-1-1-2-photype,img-demo-1-1-3-photype,img-demo-1-1-4-photype,img-demo-1-1-5-photype,img-demo-1-1-6-photype,img-demo-1-1-7-photype" }
                                                , do_event_delay = 200
                                                 ,event_name = "启动gif播放"
                                            },
                                            new do_event_info()
                                            { 
                                                id = "92eaa0fc-3a49-4994-8a9e-84df35f05ce8"
                                                ,do_event = eventtype.event_ext
                                                ,do_event_param = new param_info(){ id = "8e76b6a9-150c-4357-9cea-ab00af880e58" ,target_uicode = "ai1-page_slt_pho_type" }
                                                , is_asyn = false ,event_name = "必须阻塞执行，因为要控制后面2个可用性 ",event_ext_name = "idx-check-goto-page"
                                            },
                                            new do_event_info()
                                            { 
                                                id = "id_ev_gotopage_photype"
                                                ,do_event = eventtype.add_page
                                                ,do_event_param = new param_info(){ id = "a130cd63-1642-418c-8527-ebf16abded85" ,target_uicode = "ai1-page_slt_pho_type" }
                                                ,enable = false
                                                ,events_after_done=new List<condition_event_info>()
                                                {
                                                     new condition_event_info(){ id = "61f7a1b4-721c-4387-aec5-adc76bdb60f3",name = "条件性执行：启用副屏 "
                                                          , conditions = new List<do_event_conditon>()
                                                          {
                                                              new do_event_conditon(){ id = "12a877dd-fc8b-47d2-ad5d-1a93b45ac187" , target_sysvar = condition_target_sysvar.KeyValueDict , target_val = "true"  ,target_sysvar_param = "enable-screen2" },
                                                          }
                                                          , events = new List<do_event_info>()
                                                          {
                                                              new do_event_info()
                                                              { 
                                                                    // Secondary-screen page, added 100 ms after its
                                                                    // parent step and only when the key enable-screen2
                                                                    // reads the string true. Its uicode is the primary
                                                                    // page's uicode prefixed with s2-, so
                                                                    // ai1-page_slt_pho_type becomes
                                                                    // s2-ai1-page_slt_pho_type; keep both names in step
                                                                    // when renaming. The parent add_page is declared
                                                                    // with enable = false. According to the event_name
                                                                    // of the blocking step before it,
                                                                    // idx-check-goto-page decides whether the parent
                                                                    // step is available.
                                                                    id = "d66428b4-636e-4cd1-b117-a818785cadd7"
                                                                    ,do_event = eventtype.add_page
                                                                    , do_event_delay = 100
                                                                    ,do_event_param = new param_info(){ id = "66d386b2-b8ae-445d-8b17-27bd27aa5cf1",target_uicode = "s2-ai1-page_slt_pho_type" }
                                                              }
                                                          }
                                                    }
                                                }
                                            },
                                            new do_event_info()
                                            { 
                                                id = "id_ev_gotopage_sltstyle"
                                                ,do_event = eventtype.add_page
                                                ,do_event_param = new param_info(){ id = "8cc8ab39-c188-4646-908b-5bef98540e89" ,target_uicode = "ai1-page_slt_comic_style" }
                                                ,enable = false
                                                ,events_after_done=new List<condition_event_info>()
                                                {
                                                     new condition_event_info(){ id = "02ce196e-5bf5-454e-8f43-461bc34c8a3f",name = "条件性执行：启用副屏 "
                                                          , conditions = new List<do_event_conditon>()
                                                          {
                                                              new do_event_conditon(){ id = "e2a80da8-1a9c-4bc5-8dbd-189cde57e693" , target_sysvar = condition_target_sysvar.KeyValueDict , target_val = "true"  ,target_sysvar_param = "enable-screen2" },
                                                          }
                                                          , events = new List<do_event_info>()
                                                          {
                                                              new do_event_info()
                                                              { 
                                                                    // Same secondary-screen follow-up as in the
                                                                    // photo-type branch, here adding
                                                                    // s2-ai1-page_slt_comic_style after
                                                                    // ai1-page_slt_comic_style under the same
                                                                    // enable-screen2 = true condition. Both add_page
                                                                    // steps, id_ev_gotopage_photype and
                                                                    // id_ev_gotopage_sltstyle, start with enable =
                                                                    // false. The start button's destination (the
                                                                    // photo-type page, the comic-style page, or neither)
                                                                    // is therefore settled by idx-check-goto-page rather
                                                                    // than by anything fixed in this list.
                                                                    id = "43cb6ea6-33ab-46f9-867b-8c1a70701b9d"
                                                                    ,do_event = eventtype.add_page
                                                                    , do_event_delay = 100
                                                                    ,do_event_param = new param_info(){ id = "885f8168-677e-40a6-8e68-1ffcfab90357",target_uicode = "s2-ai1-page_slt_comic_style" }
                                                              }
                                                          }
                                                    }
                                                }
                                            },
                                            new do_event_info()
                                            {
                                                id = "271bb55e-296f-4d73-be96-71f255803f9e",do_event = eventtype.event_ext ,event_ext_name = "curr-page-code-change"
                                            },
                                            new do_event_info()
                                            {
                                                id = "84fdbc27-33d7-45da-a47a-a4facb995b77"
                                                ,do_event_delay = 500
                                                ,events_after_done = new List<condition_event_info>()
                                                {
                                                    new condition_event_info()
                                                    {
                                                        // Follow-up of a step that sets no do_event and
                                                        // carries only a 500 ms delay and this branch, so
                                                        // the recording check is held back by half a second.
                                                        // The branch fires only when curr_recording_type
                                                        // equals ARSignInit. It then calls
                                                        // stop-recording-mode, which according to its
                                                        // event_name leaves recording mode so that taking a
                                                        // photo can obtain its image. The
                                                        // curr-page-code-change step just before it has no
                                                        // condition and no delay.
                                                        id = "075c6252-98a1-41c1-8205-98cc3a329e8d",conditions = new List<do_event_conditon>()
                                                        {
                                                            new do_event_conditon(){ id = "13c9c710-a05e-4ebe-a99e-f71087973a91",target_sysvar = condition_target_sysvar.KeyValueDict,target_val = "ARSignInit",target_sysvar_param= "curr_recording_type" }
                                                        }
                                                        ,events = new List<do_event_info>()
                                                        {
                                                            new do_event_info()
                                                            { id = "8f126263-5a6f-4e02-8542-6438d0e83de2",do_event = eventtype.event_ext ,event_ext_name = "stop-recording-mode",event_name = "退出录制模式，否则拍照无法正常获取图片" }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            },          // 副屏： ai1-slt-type; ai1-slt-style;
                            new uiitem_base(){
                                id = "bca38bd8-adf3-4f95-b205-0a1a15c1a3cd"
                                ,uicode = "container_set_items"
                                ,visible = false
                                ,clip_to_bounds = false
                                ,width = 90
                                ,height = 290
                                ,left = 1726
                                ,top = 61
                                ,ele_childs = new List<uiitem_base>()
                                {
                                    new uiitem_base(){
                                        // Backdrop of the settings panel container_set_items. The
                                        // panel sits at (1726, 61) with size 90x290 and starts
                                        // hidden; the unlock-success handler fades it in and out.
                                        // The backdrop is 82x325, taller than the container's 290.
                                        // The panel's last button, at top 320 with height 88, lies
                                        // wholly below the container and reaches 408. The
                                        // container sets clip_to_bounds = false. From top to
                                        // bottom, the children sit at tops 15, 86, 146, 205, 263
                                        // and 320.
                                        id = "967ebdb3-8279-4654-9df2-f2a79e18f454"
                                        ,uicode = "c885ea06-f2fd-49aa-9db8-ea5a54d92f08"
                                        ,layer_type = layertype.Img
                                        ,stretch = Stretch.Fill
                                        ,opacity = 0.6
                                        ,width = 82
                                        ,height = 325
                                        ,file_path = "solu_assets\\common\\win-menu-bg.png"
                                    },new uiitem_base(){
                                        id = "c59d1493-c426-46c9-89f7-e4b6aa502af5"
                                        ,uicode = "cc462b50-db28-4b8b-a6c0-a156e3cb96e4"
                                        ,layer_type = layertype.Img
                                        ,stretch = Stretch.Fill
                                        ,width = 58
                                        ,height = 58
                                        ,left = 13
                                        ,top = 15
                                        ,enable_btnstyle = true
                                        ,file_path = "solu_assets\\screen-ver\\page-default-menu-bg-set.png"
                                        ,events_after_click = new List<condition_event_info>()
                                        {
                                            new condition_event_info()
                                            {
                                                // Multi-settings button, 58x58 at (13, 15). Its two
                                                // branches test lock-state. With open, it calls
                                                // show_cfg_multi directly. With opennot, it raises
                                                // the password prompt and stores show_cfg_multi in
                                                // action-after-unlock so that the unlock-success
                                                // handler can finish the action once the password is
                                                // accepted. A lock-state holding any other string
                                                // matches neither branch.
                                                id = "5a3312bc-0f83-4543-8121-cd0be392d722",conditions = new List<do_event_conditon>()
                                                {
                                                    new do_event_conditon(){ id = "b6fd6e06-b0be-42b4-8929-1e72eb8c5eaf",target_sysvar = condition_target_sysvar.KeyValueDict , target_val = "open" ,target_sysvar_param ="lock-state" }
                                                },
                                                events = new List<do_event_info>()
                                                {
                                                    new do_event_info()
                                                    { 
                                                        // Direct path when already unlocked. The matching
                                                        // unlock-success branch reaches the same
                                                        // show_cfg_multi call but first writes lock-state
                                                        // back to opennot. So this path leaves the lock
                                                        // open, while the prompted path leaves it closed.
                                                        id = "43aa3ce2-9413-4fc5-b8d1-4552a30cf1c5"
                                                        ,do_event = eventtype.show_cfg_multi
                                                    }
                                                }
                                            },new condition_event_info()
                                            {
                                                id = "27a78ce6-b480-4a90-8c9e-8c280e0e19ef",conditions = new List<do_event_conditon>()
                                                {
                                                    new do_event_conditon(){ id = "3790d445-43f4-4f3e-b60d-3ac47035d1ba",target_sysvar = condition_target_sysvar.KeyValueDict , target_val = "opennot" ,target_sysvar_param = "lock-state" }
                                                },
                                                events = new List<do_event_info>()
                                                {
                                                     new do_event_info()
                                                    {
                                                        // Password prompt through find_method, with
                                                        // val_api_param false,,do_unlock, and a 50 ms delay.
                                                        // The same step with the same parameter opens five
                                                        // click chains on this panel. The keyvalue_changed
                                                        // step after it writes action-after-unlock, the key
                                                        // the unlock-success branches compare. The value
                                                        // written must therefore equal the target_val of one
                                                        // of those branches; here show_cfg_multi selects the
                                                        // branch for viewing other settings.
                                                        id = "a14955e4-1a1e-4a9e-b337-c4698c7b1b20"
                                                        ,do_event = eventtype.find_method
                                                        ,do_event_delay = 50
                                                        ,do_event_param = new param_info(){ id = "39c7d482-14fd-4f07-b3eb-a5e101c26c94", val_api_param = "false,,do_unlock," }
                                                        ,event_name = "弹出输入密码的页面"
                                                    },
                                                     new do_event_info()
                                                    {
                                                        id = "f020d995-8f79-49b3-9437-e7168b55c95d"
                                                        ,do_event = eventtype.keyvalue_changed
                                                        ,do_event_param = new param_info(){id = "75e8667f-b422-4747-a47c-079086dd4d49",val= "show_cfg_multi",key = "action-after-unlock" }
                                                    }
                                                }
                                            }
                                        }
                                    },new uiitem_base(){
                                        id = "6e260bc7-fb4f-49a2-aee5-554cf659b984",
                                        uicode = "dc54c570-3110-4dc2-87ab-9643d4b7452f"
                                        ,layer_type = layertype.Img
                                        ,stretch = Stretch.Fill
                                        ,width = 40
                                        ,height = 40
                                        ,left = 22
                                        ,top = 86
                                        ,enable_btnstyle = true
                                        , file_path = "solu_assets\\screen-ver\\cam_set.png"
                                        ,events_after_click = new List<condition_event_info>()
                                        {
                                            new condition_event_info()
                                            {
                                                // Camera-settings button, 40x40 at (22, 86). It uses
                                                // the same two lock-state branches as the settings
                                                // button above, with show_cfg_camera as both the
                                                // direct call and the stored action.
                                                id = "be7c9251-5255-414e-a13a-0515209029e0",conditions = new List<do_event_conditon>()
                                                {
                                                    new do_event_conditon(){ id = "097da926-a0bd-43a4-a977-517513125859",target_sysvar = condition_target_sysvar.KeyValueDict , target_val = "open" ,target_sysvar_param = "lock-state" }
                                                },
                                                events = new List<do_event_info>()
                                                {
                                                    new do_event_info()
                                                    {
                                                        // When the booth is already open, the camera button
                                                        // opens the camera settings directly. When it is locked, it
                                                        // reaches the same call through the show_cfg_camera
                                                        // branch.
                                                        id = "328a06e0-1620-4c7c-a4e6-470e5ffbbae4",do_event = eventtype.show_cfg_camera
                                                    }
                                                }
                                            },new condition_event_info()
                                            {
                                                id = "f3b60011-37ac-47f4-922f-03c862afc919",conditions = new List<do_event_conditon>()
                                                {
                                                    new do_event_conditon(){ id = "f5f46eaa-cc56-4cd1-9db3-e64bbb323e61",target_sysvar = condition_target_sysvar.KeyValueDict , target_val = "opennot" ,target_sysvar_param = "lock-state" }
                                                },
                                                events = new List<do_event_info>()
                                                {
                                                     new do_event_info()
                                                    {
                                                        // Locked path of the camera button: the shared
                                                        // password prompt, then action-after-unlock =
                                                        // show_cfg_camera. The string must match the
                                                        // target_val of the unlock-success branch for camera
                                                        // settings exactly, or the unlock succeeds with
                                                        // nothing opened.
                                                        id = "57094788-beab-47b9-b0bf-57748e026d08"
                                                        ,do_event = eventtype.find_method
                                                        ,do_event_delay = 50
                                                        ,do_event_param = new param_info(){ id = "a9110966-bd00-45db-9bf4-85fb5b44d026", val_api_param = "false,,do_unlock," }
                                                        ,event_name = "弹出输入密码的页面"
                                                    },
                                                     new do_event_info()
                                                    {
                                                        id = "ceadb03a-4699-461f-91d2-eac59986ad1b"
                                                        ,do_event = eventtype.keyvalue_changed
                                                        ,do_event_param = new param_info(){id = "4b0667e3-ff15-4941-9fea-64b9bef77644",val= "show_cfg_camera",key = "action-after-unlock"}
                                                    }
                                                }
                                            }
                                        }
                                    
                                    },new uiitem_base(){
                                        id = "48149df1-ba58-44e8-af02-eda6f5d34a76"
                                        ,uicode = "container-lock"
                                        ,stretch = Stretch.Fill
                                        ,width = 39
                                        ,height = 40
                                        ,left = 23
                                        ,top = 146
                                        ,enable_btnstyle = true
                                        ,file_path = "solu_assets\\screen-ver\\unlock-inner.png"
                                        ,events_after_click = new List<condition_event_info>()
                                        {
                                            new condition_event_info()
                                            {
                                                // Lock button container-lock, 39x40 at (23, 146).
                                                // Its single branch has no conditions, so every
                                                // click raises the password prompt whatever
                                                // lock-state holds. It then writes
                                                // action-after-unlock with no val. The first
                                                // unlock-success branch likewise gives no target_val
                                                // for action-after-unlock. The hidden hotspot reruns
                                                // this very chain through do_event_ref, so a change
                                                // here changes both.
                                                id = "4f17ed82-2e15-4dae-9268-93793c890c65"
                                                ,events = new List<do_event_info>()
                                                {
                                                    new do_event_info()
                                                    {
                                                        // Same prompt as the gated buttons. The
                                                        // keyvalue_changed step after it writes
                                                        // action-after-unlock without a value. That
                                                        // overwrites any action an earlier locked click on
                                                        // another button left pending, so a later unlock
                                                        // started here does not carry out that stale action.
                                                        id = "ad631de3-0cbb-410a-a391-7d695dc9852e"
                                                        ,do_event = eventtype.find_method
                                                        ,do_event_delay = 50
                                                        ,do_event_param = new param_info(){ id = "1aaeeebc-99d6-4875-ae28-f228e05c1abf", val_api_param = "false,,do_unlock," }
                                                        ,event_name = "弹出输入密码的页面"
                                                    },
                                                    new do_event_info()
                                                    {
                                                        id = "ee0e00e9-5866-44d5-b903-f1490685e886"
                                                        ,do_event = eventtype.keyvalue_changed
                                                        ,do_event_param = new param_info(){id = "358ab79e-83da-4593-9440-301469ad5ef2",key = "action-after-unlock"}
                                                    }
                                                }
                                            }
                                        },ele_childs = new List<uiitem_base>(){ 
                                            new uiitem_base(){
                                                // Two state icons laid over the lock button at its
                                                // full 39x40 size. img-unlock starts hidden and
                                                // img-lock starts visible. The unlock-success
                                                // handler swaps them: its first branch shows
                                                // img-unlock and hides img-lock, and its opennot
                                                // branch does the reverse, both with is_asyn =
                                                // false. Those two branches keep the pair mutually
                                                // exclusive. The parent also sets the
                                                // unlock-inner.png file_path underneath them.
                                                id = "c2ab550f-f43f-4908-99e3-855545d93ff1"
                                                ,uicode = "img-unlock"
                                                ,uiname = "开锁状态" ,visible = false
                                                ,layer_type = layertype.Img
                                                ,stretch = Stretch.Fill
                                                ,width = 39
                                                ,height = 40
                                                ,enable_btnstyle = true
                                                ,file_path = "solu_assets\\screen-ver\\unlock-inner.png"
                                            },new uiitem_base(){
                                                id = "6c2c8204-5381-4811-a363-2d2bc9cc3ff0"
                                                ,uicode = "img-lock"
                                                ,uiname = "已锁状态"
                                                ,layer_type = layertype.Img
                                                ,stretch = Stretch.Fill
                                                ,width = 39
                                                ,height = 40
                                                ,enable_btnstyle = true
                                                ,file_path = "solu_assets\\screen-ver\\lock-inner.png"
                                            }
                                        }
                                    },new uiitem_base(){
                                        id = "607263e2-b681-47b7-9f40-2bd067b490d7"
                                        ,uicode = "5359e11e-a6c6-4816-9c21-5d34c086866b"
                                        ,layer_type = layertype.Img
                                        ,stretch = Stretch.Fill
                                        ,width = 38
                                        ,height = 38
                                        ,left = 23
                                        ,top = 205
                                        ,enable_btnstyle = true
                                        ,file_path = "solu_assets\\screen-ver\\reload.png"
                                        ,events_after_click = new List<condition_event_info>()
                                        {
                                            new condition_event_info()
                                            {
                                                // Resource-update button, 38x38 at (23, 205), using
                                                // the same lock-state open/opennot split as the
                                                // settings and camera buttons.
                                                id = "545c7c99-b8ef-4d7e-b484-7479976d6355",conditions = new List<do_event_conditon>()
                                                {
                                                    new do_event_conditon(){ id = "de8d1c93-085d-40ce-8558-767c65b84834",target_sysvar = condition_target_sysvar.KeyValueDict , target_val = "open" ,target_sysvar_param = "lock-state" }
                                                },
                                                events = new List<do_event_info>()
                                                {
                                                    new do_event_info()
                                                    {
                                                        // With the lock open, it calls
                                                        // update_resource_from_plat at once. The locked path
                                                        // below stores show_cfg_updatadata instead; the
                                                        // unlock-success branch for updating the resource
                                                        // pack turns that stored value into this same call
                                                        // after relocking.
                                                        id = "9d38ede7-a617-4454-8817-c7da0b2531ef"
                                                        ,do_event = eventtype.event_ext ,event_ext_name = "update_resource_from_plat"
                                                    }
                                                }
                                            },new condition_event_info()
                                            {
                                                id = "b3bdd7c4-30c3-4478-b8e0-36697c9e7e18",conditions = new List<do_event_conditon>()
                                                {
                                                    new do_event_conditon(){ id = "c1438e6a-6bcb-4516-bddf-a4a373d69e45",target_sysvar = condition_target_sysvar.KeyValueDict , target_val = "opennot" ,target_sysvar_param = "lock-state" }
                                                },
                                                events = new List<do_event_info>()
                                                {
                                                     new do_event_info()
                                                    {
                                                        // Locked path of the update button. The stored
                                                        // action string show_cfg_updatadata must match,
                                                        // character for character, the target_val of its
                                                        // unlock-success branch. A spelling change in only
                                                        // one place leaves the unlock with no action to run.
                                                        id = "d95612f2-f036-4355-9386-c31b6d6f1486"
                                                        ,do_event = eventtype.find_method
                                                        ,do_event_delay = 50
                                                        ,do_event_param = new param_info(){ id = "f3a1c8c6-65b9-4dec-8eff-9f714581eee3", val_api_param = "false,,do_unlock," }
                                                        ,event_name = "弹出输入密码的页面"
                                                    },
                                                     new do_event_info()
                                                    {
                                                        id = "7a68bfe8-d349-4ec9-a18c-80b1453b6cd2"
                                                        ,do_event = eventtype.keyvalue_changed
                                                        ,do_event_param = new param_info(){id = "56bbcb12-3515-43e7-9ebe-720922fee332",val= "show_cfg_updatadata",key = "action-after-unlock"}
                                                    }
                                                }
                                            }
                                        }
                                    },new uiitem_base(){
                                        id = "0bc29291-1993-4e52-b28f-005ae1d27618",uicode = "f673d59b-9d49-460f-a8a7-13d732e961b4"
                                        ,layer_type = layertype.Img
                                        ,stretch = Stretch.Fill
                                        ,width = 42
                                        ,height = 39
                                        ,left = 22
                                        ,top = 263
                                        ,enable_btnstyle = true,file_path = "solu_assets\\common\\win-size.png"
                                        ,events_after_click = new List<condition_event_info>()
                                        {
                                            new condition_event_info()
                                            {
                                                // Window-size button, 42x39 at (22, 263), the fourth
                                                // and last lock-gated button in the panel.
                                                id = "0c042608-b8aa-4540-9af6-a2b81a249b8b",conditions = new List<do_event_conditon>()
                                                {
                                                    new do_event_conditon(){ id = "8d3f8f2d-0e4c-4f3f-92cc-d1ee5df4107d",target_sysvar = condition_target_sysvar.KeyValueDict , target_val = "open" ,target_sysvar_param = "lock-state" }
                                                },
                                                events = new List<do_event_info>()
                                                {
                                                    new do_event_info()
                                                    {
                                                        // Direct toggle when lock-state is open. The locked
                                                        // path defers the same toggle to the unlock-success
                                                        // branch that compares action-after-unlock with
                                                        // win_size_toggle.
                                                        id = "bed07442-bd1c-41a2-be18-1b9526d365a4"
                                                        ,do_event = eventtype.win_size_toggle
                                                    }
                                                }
                                            },new condition_event_info()
                                            {
                                                id = "0d18ec5f-824f-4ff1-b687-7a3e848f3b52",conditions = new List<do_event_conditon>()
                                                {
                                                    new do_event_conditon(){ id = "2596efee-2a22-489e-995e-c17f75d580f6",target_sysvar = condition_target_sysvar.KeyValueDict , target_val = "opennot" ,target_sysvar_param = "lock-state" }
                                                },
                                                events = new List<do_event_info>()
                                                {
                                                     new do_event_info()
                                                    {
                                                        // Locked path storing win_size_toggle. The receiving
                                                        // unlock-success branch is the only one of the six
                                                        // without a disabled test_msg step; it just relocks
                                                        // and toggles.
                                                        id = "ee387188-d1c9-4022-9890-9106effa6563"
                                                        ,do_event = eventtype.find_method
                                                        ,do_event_delay = 50
                                                        ,do_event_param = new param_info(){ id = "25fa0195-88c2-4a90-9898-e50dd4941062", val_api_param = "false,,do_unlock," }
                                                        ,event_name = "弹出输入密码的页面"
                                                    },
                                                     new do_event_info()
                                                    {
                                                        id = "dd114e80-d282-4bfa-bc57-92fcb8aa26b3"
                                                        ,do_event = eventtype.keyvalue_changed
                                                        ,do_event_param = new param_info(){id = "9d452901-32fd-45dd-9db1-3578669b5162",val= "win_size_toggle",key = "action-after-unlock"}
                                                    }
                                                }
                                            }
                                        }
                                    },new uiitem_base()
                                    {
                                        id = "2c6e42d1-9765-44d1-80fe-4a475c2673aa"
                                        ,uicode = "container-lock-copy-copy"
                                        ,stretch = Stretch.Fill
                                        ,width = 88
                                        ,height = 88
                                        ,top = 320
                                        ,left = -3
                                        ,enable_btnstyle = true
                                        ,file_path = "solu_assets\\screen-ver\\unlock-inner.png"
                                        ,events_after_click = new List<condition_event_info>()
                                        {
                                            new condition_event_info()
                                            {
                                                // Album button container-lock-copy-copy, 88x88 at
                                                // (-3, 320), which places it below the panel's
                                                // 290-unit height. Unlike the four buttons above, it
                                                // has no lock-state conditions, so a click adds
                                                // page_epho with no password prompt.
                                                id = "334bb0a8-ed70-47d8-bb2f-eda42819039a"
                                                ,events = new List<do_event_info>()
                                                {
                                                    new do_event_info()
                                                    {
                                                        // The only add_page on this page that is neither
                                                        // declared with enable = false nor conditional on
                                                        // enable-screen2. It has no s2- counterpart for a
                                                        // secondary screen.
                                                        id = "4d21ab6d-d5ed-43e8-82aa-e50a2be9ce9a"
                                                        ,do_event = eventtype.add_page
                                                        ,do_event_param = new param_info(){id = "a71357b9-cb38-45e5-89e7-efe8abdeea8d",target_uicode = "page_epho"}
                                                    }
                                                }
                                            }
                                        },ele_childs = new List<uiitem_base>(){ 
                                            new uiitem_base(){
                                                // Album icon, per its uiname an electronic album. It
                                                // is 118x118 at (-20, -10) inside an 88x88 parent,
                                                // so it overhangs the parent on every side.
                                                // Horizontally it spans -20 to 98, which is 20 units
                                                // out on the left and 10 on the right. Vertically it
                                                // spans -10 to 108, which is 10 above and 20 below.
                                                id = "a69a5560-efa7-4a45-966a-8464b56edb1e"
                                                ,uicode = "img-unlock-copy"
                                                ,uiname = "电子相册"
                                                ,layer_type = layertype.Img
                                                ,stretch = Stretch.Fill
                                                ,width = 118
                                                ,height = 118
                                                ,left = -20
                                                ,top = -10
                                                ,enable_btnstyle = true
                                                ,file_path = "solu_assets\\common\\ico-hst.png"
                                            }
                                        }
                                    }
                                }
                            },
                            new uiitem_base()
                            {
                                id = "53c45da6-a336-4cd7-8fbd-d93d78a77370"
                                ,uicode = "idx-img-guide"
                                ,layer_type = layertype.Img
                                ,width = 195
                                ,height = 560
                                ,left = 1674
                                ,top = 472
                                ,file_path = "solu_assets\\screen-hor\\pho-order-des.png"
                                ,bitmap_caling_mode = bitmap_caling_mode.HighQuality
                            }
                        }
                    },
                    new uiitem_base()
                    {
                         id = "f3257833-1221-44eb-91f0-bdc36749165a"
                        ,uicode = "layer_hide_click3_showcfg"
                        ,uiname = "隐藏3次点击-打开设置面板"
                        ,layer_type = layertype.Text
                        ,width = 100
                        ,height = 100
                        ,left = 1855
                        ,bg_color = "0,255,0,0"
                        ,relative_info_right = new relative_loca_info(){rela_type = relative_type.right,rela_val = 1,ref_uicode = "img_path_idx_bg"}
                        ,relative_info_top = new relative_loca_info(){rela_type = relative_type.top,rela_val = 1,ref_uicode = "img_path_idx_bg"}
                        ,ext_1 ="enable-multi-click"
                        ,ext_2 = "3"
                        ,events_after_click = new List<condition_event_info>()
                        {
                            new condition_event_info()
                            { id = "f0e128f5-a008-4d98-9a11-0acf1a728302",events = new List<do_event_info>()
                                {
                                      new do_event_info()
                                    {
                                        // The hotspot layer_hide_click3_showcfg is a 100x100 Text
                                        // layer. Its ext_1 is enable-multi-click and its ext_2 is
                                        // 3, and its uiname names a hidden triple click that opens
                                        // the settings panel. Its left of 1855 would put its right
                                        // edge at 1955, past 1920. It also carries
                                        // relative_info_right and relative_info_top against
                                        // img_path_idx_bg with rela_val 1. When triggered, it runs
                                        // container-lock's events_after_click by reference instead
                                        // of holding a copy.
                                        id = "95f3c3f8-fbcd-4dcd-874f-25de23118451" ,do_event = eventtype.do_event_ref,do_event_param = new param_info()
                                        { id = "fc90f593-2a6b-4ca9-8329-e7816b51c315",target_uicode = "container-lock",ref_event_name = "events_after_click" }               
                                    }
                                }
                           }
                        }
                    },
                }
                ,
                events_after_subscribe = new List<condition_event_info>()
                {
                    new condition_event_info()
                    {
                        // Handler for the unlock-success message. A carrier step waits 1000 ms,
                        // then six branches test lock-state and action-after-unlock. Branches that
                        // act on a stored action first write lock-state back to opennot, which
                        // according to their event_name restores the lock because the unlock was
                        // only temporary. The branch with an empty stored action keeps lock-state
                        // open and reveals the panel. The last branch handles lock-state opennot
                        // and hides the panel.
                        id = "3390112b-e7f4-40e1-b8b3-ea096f769dda"
                        ,conditions = new List<do_event_conditon>()
                        {
                            new do_event_conditon(){ id = "aeee2861-d77e-4010-a755-e51460fa7232",target_cat =  condition_target_cat.Subscriber , subscriber_type = "unlock-success" }
                        }
                        ,
                        events = new List<do_event_info>()
                        {
                            new do_event_info()
                            {
                                // Carrier step that sets no do_event. Its 1000 ms delay holds back
                                // all six branches in events_after_done; according to its
                                // event_name, the delay keeps the unlock animation from being
                                // affected.
                                id = "f75cdaea-632a-4219-ab8d-cb46f02649fc", do_event_delay = 1000 ,event_name = "稍微延迟，防止unlock动画受影响"
                                ,events_after_done = new List<condition_event_info>()
                                {
                                    new condition_event_info()
                                    {
                                        // Branch for unlocking only: lock-state must be open, and
                                        // action-after-unlock is listed with no target_val, like
                                        // the empty write from container-lock. It shows
                                        // img-unlock, hides img-lock, and then, after a 500 ms
                                        // delay, fades container_set_items in with
                                        // visible_after_event = true. This branch and the opennot
                                        // branch are the only two of the six that change the icons
                                        // or the panel.
                                        id = "e29e7f6c-d1b4-41ff-aa45-9d932e857402",name = "仅仅解锁"
                                        , conditions = new List<do_event_conditon>()
                                        {
                                            new do_event_conditon(){ id = "c3977088-55cc-46bf-8fcc-9b88a1561f95", target_sysvar = condition_target_sysvar.KeyValueDict, target_val = "open" ,target_sysvar_param = "lock-state" },
                                            new do_event_conditon(){ id = "03028a9c-7cbc-4b73-9d5e-f23a2254f3e9", target_sysvar = condition_target_sysvar.KeyValueDict ,target_sysvar_param = "action-after-unlock" }
                                        }
                                        , events = new List<do_event_info>()
                                        {
                                            new do_event_info()
                                            {
                                                // Disabled test_msg step with enable = false and the
                                                // text 已解锁 (unlocked). The same kind of disabled
                                                // step opens five of the six branches: 已锁定 (locked)
                                                // in the opennot branch, 已解锁 in the other four, and
                                                // none in the window-size branch.
                                                id = "d37c9800-8e7e-4774-aaac-724a190dd11e"
                                                ,do_event = eventtype.test_msg
                                                , enable = false
                                                ,do_event_param = new param_info(){ id = "2a51ede6-b33d-4e4d-bdc8-574741496ff6",val= "已解锁" }
                                            }
                                            ,new do_event_info()
                                            { 
                                                id = "273d007d-efaf-4ce6-8cce-4a972b9668ff"
                                                ,do_event = eventtype.visible
                                                , is_asyn = false
                                                ,do_event_param = new param_info(){id = "8519c8fa-4631-423f-9132-d74ef2b63045",target_uicode="img-unlock"}
                                            },new do_event_info()
                                            { 
                                                id = "33463648-777c-4e18-9922-57526333b17e"
                                                ,do_event = eventtype.hide
                                                , is_asyn = false
                                                ,do_event_param = new param_info(){id = "6337e6d3-46f3-4a75-b1f6-96e42d57d485",target_uicode="img-lock"}
                                            }
                                            ,new do_event_info(){ 
                                                id = "dda27c80-c92c-4c92-8c81-27094ca1f58b"
                                                ,do_event = eventtype.do_animation
                                                ,do_event_delay = 500,event_name= "开锁状态下，整个面板显示"
                                                ,do_event_param = new param_info(){id = "930be5a8-54fd-48b4-8db3-08943aba5ea5",animation_type = ShaderEffectType.Mengpai_Transition_Fade_Show,visible_after_event = true,target_uicode="container_set_items" }
                                            }
                                        }
                                    }
                                    ,new condition_event_info()
                                    {
                                        id = "56c49c3e-5326-4932-b5fa-0318d911fd7c",name = "解锁后查看其他设置"
                                        , conditions = new List<do_event_conditon>()
                                        {
                                            new do_event_conditon(){ id = "1fbfceaa-b580-4f5b-bd5b-898b1223222e", target_sysvar = condition_target_sysvar.KeyValueDict, target_val = "open" ,target_sysvar_param = "lock-state" },
                                            new do_event_conditon(){ id = "075013fd-d615-4756-b312-08a84c5f1751", target_sysvar = condition_target_sysvar.KeyValueDict, target_val = "show_cfg_multi" ,target_sysvar_param = "action-after-unlock" }
                                        }
                                        , events = new List<do_event_info>()
                                        {
                                            new do_event_info()
                                            {
                                                // Branch for viewing other settings, taken on
                                                // lock-state open with the stored action
                                                // show_cfg_multi. It writes lock-state = opennot
                                                // before calling show_cfg_multi. It does not touch
                                                // the lock icons or container_set_items.
                                                id = "d9dbd4f9-596a-4f2d-a09a-cb09e524b7aa"
                                                ,do_event = eventtype.test_msg
                                                , enable = false
                                                ,do_event_param = new param_info(){ id = "3904d59d-0ea1-4dda-942f-9db97349435a",val= "已解锁" }
                                            }
                                            ,new do_event_info()
                                            {
                                                id = "e7713976-f973-4e66-be86-85b773798dd7"
                                                ,do_event = eventtype.keyvalue_changed
                                                ,do_event_param = new param_info(){id = "eb0d4d16-8fc8-4ce0-89f2-bdd31035cc96",val = "opennot",key = "lock-state"}
                                                ,event_name = "恢复锁状态，因为是临时解锁"
                                            }
                                            ,new do_event_info()
                                            { 
                                                id = "dd0d2f78-1390-4118-aa30-ec66aff6aa6c"
                                                ,do_event = eventtype.show_cfg_multi
                                            }
                                        }
                                    }
                                    ,new condition_event_info()
                                    {
                                        id = "f26f1a37-3514-4f9d-bda0-c8872b689363",name = "解锁后查看相机设置"
                                        , conditions = new List<do_event_conditon>()
                                        {
                                            new do_event_conditon(){ id = "7f78c5f7-de11-40f0-8614-bce8f0f4814c", target_sysvar = condition_target_sysvar.KeyValueDict, target_val = "open" ,target_sysvar_param = "lock-state" },
                                            new do_event_conditon(){ id = "a5fa03a8-4641-4e47-be66-b1272852e5e5", target_sysvar = condition_target_sysvar.KeyValueDict, target_val = "show_cfg_camera" ,target_sysvar_param = "action-after-unlock" }
                                        }
                                        , events = new List<do_event_info>()
                                        {
                                            new do_event_info()
                                            {
                                                // Camera counterpart: relock, then show_cfg_camera.
                                                // Because the relock comes first, the camera dialog
                                                // opens with lock-state already back at opennot. A
                                                // second press of the camera button then takes the
                                                // locked path and prompts again.
                                                id = "0460ea26-9f21-4340-b29c-7ab666f2b73c"
                                                ,do_event = eventtype.test_msg
                                                , enable = false
                                                ,do_event_param = new param_info(){ id = "7d63bcf5-2699-4329-b350-cd9bfb8db372",val= "已解锁" }
                                            }
                                            ,new do_event_info()
                                            {
                                                id = "58ec8314-c649-4e46-adec-0a91e2e028f1"
                                                ,do_event = eventtype.keyvalue_changed
                                                ,do_event_param = new param_info(){id = "c15dcbeb-6f25-4ff8-a4a9-860f370eb1cc",val = "opennot",key = "lock-state"}
                                                ,event_name = "恢复锁状态，因为是临时解锁"
                                            }
                                            ,new do_event_info()
                                            { 
                                                id = "53eec40a-cf7a-4f9e-8298-5f592404bc53"
                                                ,do_event = eventtype.show_cfg_camera
                                            }
                                        }
                                    }
                                    ,new condition_event_info()
                                    {
                                        id = "e93cb74f-0eea-40a2-84bd-88989b3076b9",name = "解锁后切换全屏"
                                        , conditions = new List<do_event_conditon>()
                                        {
                                            new do_event_conditon(){ id = "0e7a13c1-e406-4122-89f5-319a19b4668a", target_sysvar = condition_target_sysvar.KeyValueDict, target_val = "open" ,target_sysvar_param = "lock-state" },
                                            new do_event_conditon(){ id = "9a224663-026e-4219-8e29-bf36a62dfc1d", target_sysvar = condition_target_sysvar.KeyValueDict, target_val = "win_size_toggle" ,target_sysvar_param = "action-after-unlock" }
                                        }
                                        , events = new List<do_event_info>()
                                        {
                                            new do_event_info()
                                            {
                                                // Window-size branch, with no disabled test_msg
                                                // step. It writes lock-state = opennot, then toggles
                                                // the window size, following the same relock-first
                                                // order as the other stored-action branches.
                                                id = "17a9bea4-6f01-466e-9d4e-b09a95ba6392"
                                                ,do_event = eventtype.keyvalue_changed
                                                ,do_event_param = new param_info(){id = "36ccf8f6-82c8-4288-b9d2-477669261ab2",val = "opennot",key = "lock-state"}
                                                ,event_name = "恢复锁状态，因为是临时解锁"
                                            }
                                            ,new do_event_info()
                                            { 
                                                id = "ec2a4919-9bfd-415f-aa0a-b662bdd92a3d"
                                                ,do_event = eventtype.win_size_toggle
                                            }
                                        }
                                    }
                                    ,new condition_event_info()
                                    {
                                        id = "8e74cdea-1c93-4ba7-bf39-8e7088e67c84",name = "解锁后更新资源包"
                                        , conditions = new List<do_event_conditon>()
                                        {
                                            new do_event_conditon(){ id = "f8e74d57-050f-4932-9426-fc62689c27e0", target_sysvar = condition_target_sysvar.KeyValueDict, target_val = "open" ,target_sysvar_param = "lock-state"  },
                                            new do_event_conditon(){ id = "6a28e175-606a-412f-884b-602c98872fb9", target_sysvar = condition_target_sysvar.KeyValueDict, target_val = "show_cfg_updatadata" ,target_sysvar_param = "action-after-unlock" }
                                        }
                                        , events = new List<do_event_info>()
                                        {
                                            new do_event_info()
                                            {
                                                // Resource-update branch, matched on
                                                // show_cfg_updatadata. It relocks, then calls
                                                // update_resource_from_plat, the same extension the
                                                // update button calls directly when the lock is
                                                // open.
                                                id = "3d3a4391-cc13-4395-a438-31de5f96b315"
                                                ,do_event = eventtype.test_msg
                                                ,enable = false
                                                ,do_event_param = new param_info(){ id = "b6465104-c6c6-42fa-aa7a-b149cac53444",val= "已解锁" }
                                            },
                                             new do_event_info()
                                            {
                                                id = "bc8df071-9838-4cde-85a2-313f7f69da3a"
                                                ,do_event = eventtype.keyvalue_changed
                                                ,do_event_param = new param_info(){id = "20438c3f-ada7-45d0-9d54-f2d271990839",val = "opennot",key = "lock-state"}
                                                ,event_name = "恢复锁状态，因为是临时解锁"
                                            },
                                            new do_event_info()
                                            { 
                                                id = "8045024c-6e5b-4f90-8c24-0e455790bcc1"
                                                ,do_event = eventtype.event_ext,event_ext_name = "update_resource_from_plat"
                                            }
                                        }
                                    }
                                    ,new condition_event_info()
                                    {
                                        id = "07d98011-8a91-4a6f-b8c5-3a1989be6230",name = "当成功锁定后"
                                        , conditions = new List<do_event_conditon>()
                                        {
                                            new do_event_conditon(){ id = "dac99996-9c77-411b-8945-eb6651e680c4", target_sysvar = condition_target_sysvar.KeyValueDict, target_val = "opennot" ,target_sysvar_param = "lock-state" }
                                        }
                                        , events = new List<do_event_info>()
                                        {
                                            new do_event_info()
                                            {
                                                // Branch taken when lock-state reads opennot. It
                                                // tests lock-state alone, not action-after-unlock.
                                                // It hides img-unlock and shows img-lock, both with
                                                // is_asyn = false. After a 500 ms delay it fades
                                                // container_set_items out with visible_after_event =
                                                // false.
                                                id = "920f9d0f-c802-4e9f-9d53-a4d1d8709c8f"
                                                ,do_event = eventtype.test_msg
                                                , enable = false
                                                ,do_event_param = new param_info(){ id = "ce00f39c-e98b-4ec3-a860-f227e837cd4f",val= "已锁定" }
                                            }                                                                             // 从开变已锁，需要立即触发另外一个动画
                                            ,new do_event_info()
                                            { 
                                                id = "b67b7611-86a1-409e-a42d-e5aba679a037"
                                                ,do_event = eventtype.hide
                                                , is_asyn = false
                                                ,do_event_param = new param_info(){id = "2ab6d83a-1e3c-428a-baab-2c6ee806cf53",target_uicode="img-unlock"}
                                            }
                                            ,new do_event_info()
                                            { 
                                                id = "a1ac9184-2822-4b5c-8f09-b9b1ed8ed488"
                                                ,do_event = eventtype.visible
                                                , is_asyn = false
                                                ,do_event_param = new param_info(){id = "53f36aff-af83-4570-b823-e8e461ae35a9",target_uicode="img-lock"}
                                            }
                                            ,new do_event_info(){ 
                                                id = "a1c6a340-7b19-45cb-87b1-66efd1079a02"
                                                ,do_event = eventtype.do_animation
                                                ,do_event_delay = 500,event_name="锁定状态下，整个面板隐藏"
                                                ,do_event_param = new param_info(){id = "4b47a267-1fd4-4276-a9f3-a0f7c5b0736a",animation_type = ShaderEffectType.Mengpai_Transition_Fade_Hide,visible_after_event = false,target_uicode = "container_set_items" }
                                            }
                                        }
                                    }
                                    
                                }
                            }
                        }
                    }
                    ,
                    // 快捷键：开始创作
                    new condition_event_info()
                    {
                        id = "9afa86a4-ba14-49af-b7be-a0b6d3333b1b"
                        ,name = "快捷键：开始创作"
                        ,conditions = new List<do_event_conditon>()
                        {
                            new do_event_conditon(){ id = "267606fd-558e-48d4-8ef7-65bfbb6313cf",target_cat =  condition_target_cat.Subscriber , subscriber_type = "fastkey:page_idx_start" },
                            new do_event_conditon(){ id = "e2e625e4-cf48-44ae-b42d-f7b3d051417d", name = "快捷键模式临时是否可用",target_sysvar = condition_target_sysvar.KeyValueDict ,compare_type =  comppare_type.Same , target_val = "1" ,target_sysvar_param = "fast-key-inpage-disable" },
                            new do_event_conditon(){ id = "6441e031-3cd3-4352-a771-63367a48f35d", name = "指定页面可见",target_sysvar = condition_target_sysvar.KeyValueDict , target_val = "page-default" ,target_sysvar_param = "curr_page_code" },
                            new do_event_conditon(){ id = "49062a4e-1598-4c7e-a41b-d8bb22160804",target_cat = condition_target_cat.CustomEle ,target_uicode = "page-default" , target_val = "true"  },
                        }
                        ,events = new List<do_event_info>()
                        {
                             new do_event_info()
                            {
                                // 正在进行快捷键操作，后续
                                id = "3f1ed28a-97d8-44f4-8fe1-25f62b80cbad" ,do_event = eventtype.event_ext,event_name = "标记在执行快捷键事件，可用于防止重复性操作快捷键",event_ext_name = "fastkey-doing"
                            },
                            new do_event_info()
                            {
                                id = "7420a459-c0bf-46bb-ad71-37b9e38a7654" ,do_event = eventtype.do_event_ref , do_event_param = new param_info(){ id = "efc2a813-83ac-4dee-a3cc-11dd74e7acd3" ,target_uicode = "img-start-draw" ,ref_event_name="events_after_click" }
                            }
                             
                        }
                    },
                    new condition_event_info()
                    {
                        id = "dbbcbb0e-0d84-4ef9-bc39-77e7a989202e",name = "显示轮循1"
                        , conditions = new List<do_event_conditon>()
                        {
                            new do_event_conditon(){ id = "ecfadd6a-fe03-4391-849b-496f71133298",target_cat =  condition_target_cat.Subscriber , subscriber_type = "show-idx-img-1" }
                        }
                        , events = new List<do_event_info>()
                        {
                            // show-idx-img-1
                            //执行5秒
                            //订阅收 show-idx-img-2
                            new do_event_info()
                            { 
                                // Carousel step for the message show-idx-img-1. The step
                                // id-ev-idx-ani-1 sets no do_event and holds its animation as a
                                // follow-up, so the whole animation can be switched by one id: the
                                // start button disables id-ev-idx-ani-1 to 5, and the home handler
                                // re-enables them. Its sibling id-idx-loop-intv-subs-1 is not in
                                // that list, so the publish chain keeps cycling while the
                                // animations are off.
                                id = "id-ev-idx-ani-1"
                                ,events_after_done = new List<condition_event_info>()
                                {
                                          new condition_event_info()
                                         {
                                             // Follow-up with no conditions. It hides idx-img-2 to
                                             // 5 together, then plays SlideIn_Hide_ToLeft on
                                             // idx-img-1 for 567 ms. Of the five carousel steps,
                                             // only this one hides the other frames.
                                             id = "a3a72a6c-9cfc-4831-9454-955fe4d5e6a1"
                                            ,events= new List<do_event_info>(){
                                                   new do_event_info()
                                                   {
                                                        // target_uicode takes a comma-separated list, so one
                                                        // step hides all four frames. Adding a sixth frame
                                                        // means adding it to this list, to the home
                                                        // handler's visible list, and to the start button's
                                                        // stop_animation exception list.
                                                        id = "9018cfac-c2d9-4f49-8f35-374f106fb518"
                                                        ,do_event = eventtype.hide
                                                        ,do_event_param = new param_info(){ id = "72e290ac-d125-44c8-a100-b74b92fb16a5" ,target_uicode = "idx-img-2,idx-img-3,idx-img-4,idx-img-5" }
                                                    }
                                                    ,new do_event_info()
                                                   {
                                                        id = "3b93a6fb-d7b9-459b-bb92-7590e0facec1"
                                                        ,do_event = eventtype.do_animation
                                                        ,do_event_param = new param_info(){id = "471bc4ea-592d-4ae4-9bf9-c341e598e0f7" ,animation_type = ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToLeft,target_uicode = "idx-img-1" ,animation_dur_millsec = 567 }
                                                   }
                                            }
                                        }
                                }
                            },
                            new do_event_info()
                            { 
                                // 轮循间隔，5秒
                                id = "id-idx-loop-intv-subs-1" , do_event = eventtype.publish_subscriber , do_event_delay = 5000
                                , do_event_param = new param_info(){ id = "4daf3988-35fc-427d-a473-0488480364e1" ,val="show-idx-img-2" }
                            }
                        }
                    },
                    new condition_event_info()
                    {
                        id = "e20a04f6-7594-4e11-84d2-86b958731c5b",name = "显示轮循2"
                        , conditions = new List<do_event_conditon>()
                        {
                            new do_event_conditon(){ id = "b92a2ff2-1fc0-4774-89a7-a6beff2fce2b",target_cat =  condition_target_cat.Subscriber , subscriber_type = "show-idx-img-2" }
                        }
                        ,events = new List<do_event_info>()
                        {
                            new do_event_info()
                            { 
                                // Second carousel step, run on show-idx-img-2. Two steps publish
                                // that message with a 5000 ms delay: the load handler and carousel
                                // step 1. This step's only action is a 567 ms do_animation on
                                // idx-img-2; it hides no other frame.
                                id = "id-ev-idx-ani-2"
                                ,events_after_done = new List<condition_event_info>()
                                {
                                          new condition_event_info()
                                         {
                                             // No conditions, so the animation follows whenever
                                             // id-ev-idx-ani-2 is enabled. While the start button
                                             // has it disabled, the publish step beside it is not
                                             // on the disabled list.
                                             id = "2abd31eb-adfb-4a4f-82ad-fd936ba8e1eb"
                                            ,events= new List<do_event_info>(){
                                                   new do_event_info()
                                                   {
                                                        // animation_type None with a 567 ms duration, the
                                                        // same duration as steps 1, 4 and 5. Step 3 alone
                                                        // uses 2000 ms.
                                                        id = "a4da784c-091a-4384-bf8a-cc217ce810a3"
                                                        ,do_event = eventtype.do_animation
                                                        ,do_event_param = new param_info(){id = "c7ffbcb7-7c47-4f98-9ec0-9f8b390ea81d" ,animation_type = ShaderEffectType.None,target_uicode = "idx-img-2" ,animation_dur_millsec = 567 }
                                                   }
                                            }
                                        }
                                }
                            },
                            new do_event_info()
                            { 
                                // 轮循间隔，5秒
                                id = "id-idx-loop-intv-subs-2" , do_event = eventtype.publish_subscriber , do_event_delay = 5000
                                , do_event_param = new param_info(){ id = "ff5a23b0-910d-47d1-a7db-5936c2a902eb" ,val="show-idx-img-3" }
                            }
                        }
                    },
                    new condition_event_info()
                    {
                        id = "70809b5b-eb47-4c3e-91ae-2e49300a5a45",name = "显示轮循3"
                        , conditions = new List<do_event_conditon>()
                        {
                            new do_event_conditon(){ id = "b596ce3f-5f44-4b4f-8511-ec9aa99ec233",target_cat =  condition_target_cat.Subscriber , subscriber_type = "show-idx-img-3" }
                        }
                        ,events = new List<do_event_info>()
                        {
                            new do_event_info()
                            { 
                                // Third carousel step, run on show-idx-img-3. A full round of the
                                // five messages takes 5 × 5000 = 25000 ms: each handler
                                // republishes the next name with a 5000 ms delay, and step 5
                                // publishes show-idx-img-1 again.
                                id = "id-ev-idx-ani-3"
                                ,events_after_done = new List<condition_event_info>()
                                {
                                          new condition_event_info()
                                         {
                                             // Unconditional follow-up, switched as a unit through
                                             // id-ev-idx-ani-3 like the other four.
                                             id = "d2030573-4a4e-462f-ad75-1a7359522f21"
                                            ,events= new List<do_event_info>(){
                                                   new do_event_info()
                                                   {
                                                        // Transition_Blinds_Show runs 2000 ms, the longest
                                                        // of the five. With the next message published 5000
                                                        // ms later, that leaves 3000 ms of that interval
                                                        // after the transition.
                                                        id = "f128ecc9-1499-4ff6-9b2e-b909734c853d"
                                                        ,do_event = eventtype.do_animation
                                                        ,do_event_param = new param_info(){id = "d1844d75-e185-47bd-9182-e5fee6a127f8" ,animation_type = ShaderEffectType.Transition_Blinds_Show,target_uicode = "idx-img-3" ,animation_dur_millsec = 2000 }
                                                   }
                                            }
                                        }
                                }
                            },
                            new do_event_info()
                            { 
                                // 轮循间隔，5秒
                                id = "id-idx-loop-intv-subs-3" , do_event = eventtype.publish_subscriber , do_event_delay = 5000
                                , do_event_param = new param_info(){ id = "269f24e5-5dc4-42e3-93bc-90689b32fef9" ,val="show-idx-img-4" }
                            }
                        }
                    },
                    new condition_event_info()
                    {
                        id = "e4292eda-2d35-41b5-ad04-a0f2dfad0533",name = "显示轮循4"
                        , conditions = new List<do_event_conditon>()
                        {
                            new do_event_conditon(){ id = "60ef26cb-14a8-405e-9bbd-e4cb15fb2463",target_cat =  condition_target_cat.Subscriber , subscriber_type = "show-idx-img-4" }
                        }
                        ,events = new List<do_event_info>()
                        {
                            new do_event_info()
                            { 
                                // Fourth carousel step, run on show-idx-img-4. Starting from the
                                // load handler's publish, the messages go out at 5000 ms
                                // (show-idx-img-2), 10000 (show-idx-img-3), 15000
                                // (show-idx-img-4), 20000 (show-idx-img-5) and 25000
                                // (show-idx-img-1), then at 30000 show-idx-img-2 again.
                                id = "id-ev-idx-ani-4"
                                ,events_after_done = new List<condition_event_info>()
                                {
                                          new condition_event_info()
                                         {
                                             // Unconditional follow-up under id-ev-idx-ani-4.
                                             id = "817594e9-b6eb-4a16-99f6-d7c9fda85091"
                                            ,events= new List<do_event_info>(){
                                                   new do_event_info()
                                                   {
                                                        // SlideIn_Hide_ToRight for 567 ms on idx-img-4. This
                                                        // frame alone among the five sets no
                                                        // bitmap_caling_mode.
                                                        id = "b89fa5bf-cd0a-4dd6-9d55-35d131132f0f"
                                                        ,do_event = eventtype.do_animation
                                                        ,do_event_param = new param_info(){id = "52435801-94e5-4c0c-b433-a5b46f5ee626" ,animation_type = ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToRight,target_uicode = "idx-img-4" ,animation_dur_millsec = 567 }
                                                   }
                                            }
                                        }
                                }
                            },
                            new do_event_info()
                            { 
                                // 轮循间隔，5秒
                                id = "id-idx-loop-intv-subs-4" , do_event = eventtype.publish_subscriber , do_event_delay = 5000
                                , do_event_param = new param_info(){ id = "d38ed78f-8981-4284-8516-a26b915af433" ,val="show-idx-img-5" }
                            }
                        }
                    },
                    new condition_event_info()
                    {
                         id = "04332b1d-b2c5-465a-be3a-1ad214c765d2",name = "显示轮循5"
                        , conditions = new List<do_event_conditon>()
                        {
                            new do_event_conditon(){ id = "6f0a37e4-8580-4a57-a791-db45e3dcb467",target_cat =  condition_target_cat.Subscriber , subscriber_type = "show-idx-img-5" }
                        }
                        ,events = new List<do_event_info>()
                        {
                            new do_event_info()
                            { 
                                // Fifth carousel step, run on show-idx-img-5. Its publish step
                                // sends show-idx-img-1, which closes the loop. Renaming any of the
                                // five message names means changing both the subscriber_type of
                                // its handler and the val of the step that publishes it.
                                id = "id-ev-idx-ani-5"
                                ,events_after_done = new List<condition_event_info>()
                                {
                                          new condition_event_info()
                                         {
                                             // Unconditional follow-up under id-ev-idx-ani-5.
                                             id = "971caa90-21bd-45cd-b6c7-4ea859d6fbd6"
                                            ,events= new List<do_event_info>(){
                                                   new do_event_info()
                                                   {
                                                        // SlideIn_Hide_ToBottom for 567 ms on idx-img-5.
                                                        // After it, show-idx-img-1 hides frames 2 to 5
                                                        // again.
                                                        id = "7cadfc62-4378-4771-903e-104416e297b4"
                                                        ,do_event = eventtype.do_animation
                                                        ,do_event_param = new param_info(){id = "fe7f8c32-32f3-43c7-9175-a2330928709b" ,animation_type = ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToBottom,target_uicode = "idx-img-5" ,animation_dur_millsec = 567 }
                                                   }
                                            }
                                        }
                                }
                            },
                            new do_event_info()
                            { 
                                // 轮循间隔，5秒
                                id = "id-idx-loop-intv-subs-5" , do_event = eventtype.publish_subscriber , do_event_delay = 5000
                                , do_event_param = new param_info(){ id = "bbc5552f-9c13-43f5-b956-3c617f918bb0" ,val="show-idx-img-1" }
                            }
                        }
                    },
                    new condition_event_info()
                    {
                        id = "87eb29d6-5be9-4d9e-9314-974b8194fa03",name = "当回到首页"
                        , conditions = new List<do_event_conditon>()
                        {
                            new do_event_conditon(){ id = "5a5de078-f71c-4be9-890f-7cf6177d02cf",target_cat =  condition_target_cat.Subscriber , subscriber_type = "home" }
                        }
                        , events = new List<do_event_info>()
                        {
                            new do_event_info()
                            {
                                // Handler for the home message. By do_event_delay: at 0, page-code
                                // change, pay2-done set to cancel, group id reset, socket interval
                                // 1000 and curr_photype cleared. At 500, loading paused,
                                // id-ev-idx-ani-1 to 5 re-enabled and the seven photype gifs
                                // stopped. At 600, page_loading hidden. At 700, print animation
                                // reset. At 800, real_1 removed and lists scrolled to top. At
                                // 1000, slt-effect-no cleared, txt_cat_slt_title reset, idx-img-1
                                // shown, loading mask shown and video render scale reset. At 2100,
                                // the frames made visible.
                                id = "0ec132c6-d56b-4d4c-b1e0-0178f1994303",do_event = eventtype.event_ext ,event_ext_name = "curr-page-code-change"
                            },
                            new do_event_info()
                            {
                                do_event = eventtype.keyvalue_changed,
                                do_event_param = new param_info(){val = "cancel",key = "pay2-done" }
                            },
                            new do_event_info()
                            {
                                id = "8a1fa681-7b03-473d-ae0a-f930c7fda23a"
                                ,do_event = eventtype.event_ext
                                 ,event_name = "重置组id",event_ext_name="reset_curr_groupid"
                            }, new do_event_info()
                            {
                                id = "a8939463-a926-47a5-b307-c1a0e2919ad3"
                                ,do_event = eventtype.event_ext
                                ,do_event_param = new param_info(){ id = "7ffd6d5c-25bf-4917-b987-b071249f97e3",val = "1000"}
                                ,event_name = "更新socket数据获取频率",event_ext_name="update-socket-interval"
                            }, new do_event_info()
                            {
                                 id = "1e13853c-f91e-4854-bec7-be13e09c5d97", do_event = eventtype.event_ext 
                                ,do_event_delay = 500,event_name="暂停所有loading,避免浪费资源",event_ext_name="pause-loading"
                            },new do_event_info()
                            {
                                 id = "id-enable-loop-event",do_event_delay = 500,do_event = eventtype.enable_doevent
                                ,do_event_param = new param_info(){id="ef6c1449-6f6b-44f0-864d-91ca2dc4496b",target_uicode = "id-ev-idx-ani-1,id-ev-idx-ani-2,id-ev-idx-ani-3,id-ev-idx-ani-4,id-ev-idx-ani-5"}
                                ,event_name = "恢复循环动画，稍微延迟，避免影响其他页面的过渡动画"
                            },new do_event_info()
                            {
                                 id = "bb2a7a4a-5483-4f52-b993-380393224713"
                                ,do_event_delay = 2100,do_event = eventtype.visible
                                ,do_event_param = new param_info(){id="5eb24eb6-99e3-485c-a93a-26b07a13abf1",target_uicode = "idx-img-1,idx-img-2,idx-img-3,idx-img-4,idx-img-5,idx-img-border"}
                                ,event_name = "恢复循环动画，稍微延迟，避免影响其他页面的过渡动画"
                            }
                            
                            , new do_event_info()
                            { 
                                id = "227411ae-2702-478f-bfd6-01c9ba702473",do_event = eventtype.remove_page
                                ,do_event_delay = 800
                                ,do_event_param = new param_info(){id = "cd60a59f-4795-4ad6-a7c8-e44935cf28eb" ,target_uicode = "real_1"}
                                ,event_name= "关闭相机"
                            },
                            new do_event_info()
                            { 
                                id = "fe36b55a-7b84-4ae6-975e-5b02247ad271"
                                ,do_event = eventtype.keyvalue_changed
                                ,do_event_delay = 1000
                                ,do_event_param = new param_info(){id = "e1bc6768-07ce-4ca9-a674-569b5aeaa7e6" ,key = "slt-effect-no"}
                                ,event_name="设置选中效果为空，不能在点击合成之后，否则使选中模板丢失而图片黑色"
                            },
                            new do_event_info()
                            {
                                id = "6ccd20dc-4ce3-4460-887b-69cb0e730465"
                                ,do_event = eventtype.text_changed
                                ,do_event_delay = 1000
                                ,do_event_param = new param_info(){id = "id-p-set-default-catname-title" ,target_uicode = "txt_cat_slt_title"}
                            },new do_event_info()
                            {
                                id = "7a656ab2-ef58-4778-978e-4d676d9d77bc"
                                ,do_event = eventtype.visible
                                ,do_event_delay = 1000
                                ,do_event_param = new param_info(){id = "7fe41239-9398-4bd4-aa20-2eb76f8eb8da" ,target_uicode = "idx-img-1"}
                            },
                            new do_event_info()
                            {
                                id = "ebb73e1c-5e14-464d-8cf8-59c7b55213b4",do_event = eventtype.event_ext 
                                ,do_event_delay = 1000,event_ext_name="gc-loading-mask-show"
                            },
                            new do_event_info()
                            {
                                id = "96139fe4-8372-45b9-a38b-de85edb04aad",do_event = eventtype.event_ext 
                                ,do_event_delay = 800,event_name="所有列表滚动到顶部",event_ext_name="scroll_lst_to_top"
                            },
                            new do_event_info()
                            {
                                id = "3c9d9ec2-c6c2-4b7f-a6e8-43f36856c998"
                                ,do_event = eventtype.stop_animation,event_name="停止gif播放",do_event_delay = 500
                                ,do_event_param = new param_info(){id = "3ab96d3f-d3f7-4462-a5d0-11d56c48746a" ,target_uicode = "img-demo-1-1-1-photype,img-demo-1-1-2-photype,img-demo-1-1-3-photype,img-demo-1-1-4-photype,img-demo-1-1-5-photype,img-demo-1-1-6-photype,img-demo-1-1-7-photype"}
                            },new do_event_info()
                            {
                                id = "5e46c67c-4212-4048-85a0-5906be5b1d15",do_event = eventtype.event_ext
                                ,do_event_delay = 700,event_name = "播放重置打印动画",event_ext_name = "stop-animation-print"
                                ,do_event_param = new param_info(){id = "551c8423-2a6d-49f8-ac9d-5c4b1f9eb537",target_uicode = "print-curr_slt_printtmplt"}
                            },
                            new do_event_info()
                            {
                                id = "1b2ada32-4e70-4cf8-b8d0-638565b942de",do_event = eventtype.event_ext,do_event_delay = 1000
                                ,event_name="恢复预览与图片的 显示缩放比例，取消视频录制的特殊处理"
                                ,event_ext_name="video_render_scale_change_to_cancel"
                            },
                            new do_event_info()
                            {
                                id = "cfeb22bf-5b3d-43fd-bab1-633bded5f307"
                                ,do_event = eventtype.keyvalue_changed 
                                ,do_event_param = new param_info(){id = "e448e828-da4f-4258-94be-cdd42ed0cc08",key = "curr_photype"}
                            },
                            new do_event_info()
                            {
                                id = "1e96f0c0-20c1-423f-87d0-586b3169f0d0", do_event = eventtype.hide, is_asyn = false
                                ,do_event_param = new param_info(){id = "54f0fe47-e0e9-45fd-bb26-d43d204352c6",target_uicode = "page_loading"}
                                ,do_event_delay = 600,event_name="隐藏所有非首页页面"
                            }
                        }
                    }
                }
                ,events_after_loaded = new List<condition_event_info>()
                {
                    new condition_event_info()
                    {
                        // Runs from events_after_loaded with no conditions. It stores
                        // is-screen-hor, includes a slide-in animation of page-default that is
                        // switched off with enable = false, and publishes show-idx-img-2 after
                        // 5000 ms. That starts the carousel at frame 2 while idx-img-1, the frame
                        // visible by default, is on screen. Its publish step id
                        // id-idx-loop-intv-subs-6 continues the numbering of the five loop
                        // publishers.
                        id = "72b3f596-631b-4061-9c16-65def6c31d21",
                        events = new List<do_event_info>()
                        {
                            new do_event_info()
                            {
                                // Stores the string true under is-screen-hor. Like every val and
                                // target_val on this page, the value is text, so a KeyValueDict
                                // condition testing it must give target_val "true".
                                id = "fb969af6-14e6-4d4c-a099-092d1918313b"
                                ,do_event = eventtype.keyvalue_changed
                                ,do_event_param = new param_info(){id = "a5dd658f-bc89-45c3-b94a-3433ef69212f",key = "is-screen-hor" ,val = "true"}
                                ,event_name="标记为竖屏"
                            },new do_event_info()
                            {
                                 id = "96b799b6-5961-4f6b-80b4-e6df928638a5",do_event = eventtype.do_animation,do_event_delay = 100
                                ,do_event_param = new param_info(){id = "c5efa6c4-c52f-4e90-a5e1-4b6b02b4ef51",target_uicode = "page-default",animation_type = ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromUp ,animation_dur_millsec = 567}
                                ,enable = false
                            },new do_event_info()
                             {
                                 id = "id-idx-loop-intv-subs-6" , do_event = eventtype.publish_subscriber , do_event_delay = 5000
                                , do_event_param = new param_info(){ id = "579956f6-e93f-4a37-a82d-6ec696965048" ,val="show-idx-img-2" }
                            }

                        }
                    }
                }
            };

            // Returns the root. The method keeps no other reference to the tree, so every element
            // and handler list above is reachable only through this object.
            return page;
        }

    }
}
