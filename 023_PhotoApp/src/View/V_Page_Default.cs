/*
 * Builds the page definition for the default page, named "page-default", as a tree of uiitem_base
 * objects that other code renders. GetPage makes a fresh tree on each call and keeps nothing
 * between calls. Child items set the layout, and their click handlers are lists of
 * condition_event_info entries, each with optional conditions and an ordered event list. Items
 * share state only through string keys in a key/value dictionary: lock-state, action-after-unlock,
 * enable-screen2, curr_page_code and others. Two of these keys carry a lock handshake: locked
 * buttons record a pending action, and the unlock-success subscriber runs it. Five subscriber
 * handlers publish to each other in a ring to rotate the carousel images.
 */
using Lib.Model;
using Microsoft.Win32;
using Newtonsoft.Json;
using System.Resources;
using System.Windows;
using System.Windows.Media;
using HorizontalAlignment = System.HorizontalAlignment;
using VerticalAlignment = System.VerticalAlignment;
using Stretch = System.Stretch;


namespace PhotoApp.View
{
    /// <summary>
    /// Holds no fields. Its only member returns the complete page definition.
    /// </summary>
    public class V_Page_Default
    {
        /// <summary>
        /// Returns a newly allocated tree each time, so a caller may change the result without
        /// touching another caller's copy. The result's ele_childs, events_after_subscribe and
        /// events_after_loaded are assigned after the root is built, in that order, before the
        /// return.
        /// </summary>
        public uiitem_base GetPage()
        {
            // Root page at 1080 by 1920 with fit_to_screen_scl set. Its uicode "page-default" is
            // the value that the fast-key conditions compare against curr_page_code and CustomEle
            // below, so renaming it here breaks those checks.
            var ee = new uiitem_base
            {
                id = "39f75b7d-49f4-4f6b-8063-f6e67df431c0", 
uicode = "page-default", 
uiname = "首页", 
width = 1080, 
height = 1920, 
fit_to_screen_scl = true, 
render_type = 1
            };
// Children are listed back to front: a solid colour background, an image background, the main
// 1080x1920 content container, and the hidden multi-click layer.
var childs = new System.Collections.Generic.List<uiitem_base>()
{
new uiitem_base
{
// Solid fill under the background image. It is sized to the full page so the colour still shows
// wherever the image layer leaves a gap.
id = "22f87c8e-3185-4ff8-b04b-6fee2b7b7344", 
uicode = "id-page-idx-bg", 
layer_type = layertype.PureColor, 
stretch = Stretch.UniformToFill, 
width = 1080, 
height = 1920, 
fit_to_screen_scl = true, 
bg_color = "255,226,226,226"
},
new uiitem_base
{
id = "246b0d2e-18a6-4464-a646-b7411cbf95cc", 
uicode = "img_path_idx_bg", 
layer_type = layertype.Img, 
stretch = Stretch.UniformToFill, 
fit_to_screen_scl = true
},
new uiitem_base
{
id = "21c3729e-2597-41ea-ad8e-e02787e73ba7", 
uicode = "94787cbf-b086-4dcd-8295-86904d14f00f", 
enable_viewbox_corner = true, 
horizontalAlignment = HorizontalAlignment.Center, 
verticalAlignment = VerticalAlignment.Center, 
width = 1080, 
height = 1920, 
enable_align_correct = true, 
ele_childs = new System.Collections.Generic.List<uiitem_base>()
{
new uiitem_base { 
// First carousel slide. It is the only one of the five not created with visible = false, so it is
// what shows before the ring starts. All five share the rectangle at left 40, top 70, size
// 997x1534, which ends at x 1037 and y 1604, just above the guide image at top 1660.
id = "c6b2e864-edf5-486b-bf28-06a7242d0479", 
uicode = "idx-img-1", 
uiname = "idx-img-1", 
layer_type = layertype.Img, 
width = 997, 
height = 1534, 
left = 40, 
top = 70, 
bitmap_caling_mode = bitmap_caling_mode.HighQuality, 
solution_type_selfcat = "-" 
} ,
new uiitem_base { id = "3cd2bbe8-4873-485f-bd36-a162df3b634c", 
uicode = "idx-img-2", 
uiname = "idx-img-2", 
visible = false, 
layer_type = layertype.Img, 
width = 997, 
height = 1534, 
left = 40, 
top = 70, 
bitmap_caling_mode = bitmap_caling_mode.HighQuality 
},
new uiitem_base { id = "0f551cb4-5570-4e07-b16c-aa9b2dc96ac8",
uicode = "idx-img-3", 
uiname = "idx-img-3", 
visible = false, 
layer_type = layertype.Img, 
width = 997, 
height = 1534, 
left = 40, 
top = 70, 
bitmap_caling_mode = bitmap_caling_mode.HighQuality 
},
new uiitem_base { id = "331ac743-9b9c-41b9-aafe-748e7012fd46", 
uicode = "idx-img-4", 
uiname = "idx-img-4", 
visible = false, 
layer_type = layertype.Img, 
width = 997, 
height = 1534, 
left = 40, 
top = 70 
},
new uiitem_base { id = "9c3d4a8e-dde2-4ba9-8583-af8dd1c891df", 
uicode = "idx-img-5", 
uiname = "idx-img-5", 
visible = false, 
layer_type = layertype.Img, 
width = 997, 
height = 1534, 
left = 40, 
top = 70, 
bitmap_caling_mode = bitmap_caling_mode.HighQuality 
},
new uiitem_base { 
id = "b45acb89-e523-431b-95fd-aa0d59fb3eb5", 
uicode = "img_logo_idx", 
uiname = "logo",
layer_type = layertype.Img, 
width = 306, 
height = 63, 
left = 30, 
top = 30, 
bitmap_caling_mode = bitmap_caling_mode.HighQuality, 
file_path = @"solu_assets\screen-hor\dalmero-hor.png" 
},
new uiitem_base { 
id = "84ee0940-0699-4295-b82f-2c29376f386c", 
uicode = "img-start-draw", 
uiname = "开始创作",
layer_type = layertype.Img, 
clip_to_bounds = false, 
width = 494, 
height = 135, 
left = 498, 
top = 1332, 
bitmap_caling_mode = bitmap_caling_mode.HighQuality, 
enable_btnstyle = true, 
file_path = @"solu_assets\screen-ver\btn-start-draw.png", 
effect_name = "DropShadowEffect;255,255,255,255;20;60;5;0.8", 
bg_color = "1,0,0,0",
events_after_click = new System.Collections.Generic.List<condition_event_info>()
{
new condition_event_info
{
// Start-button chain, run in list order. A blocking ext check runs first, and its val tells the
// chain not to continue unless the check succeeds. The chain then disables the five loop events by
// id so the carousel stops publishing. Next it stops animations on everything except the five
// slides and container_set_items. Finally it starts the GIFs, runs the page-navigation check, and
// shows the two target pages. The same list is replayed by the fast-key handler through
// do_event_ref, so any edit here also changes the keyboard shortcut.
id = "a6d42761-4f6f-4ab0-b002-8c66fcf17edc", 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "ev-check-startdraw", do_event = eventtype.event_ext, is_asyn = false, do_event_param = new param_info{
val = "do-not-continue-if-not-success",
val_text = "before-startdraw"
}, event_name = "阻塞执行：当接收到指定的信号，才继续执行该事件的后续事件，do-not-continue-if-not-success 如果当前未完成确认，则放弃后续事件的执行", event_ext_name = "stop-to-check-common"  },
new do_event_info{ id = "47ddd6e2-99d8-4e55-9dfa-5b93684ad3ad", do_event = eventtype.disable_do_event, is_asyn = false, do_event_param = new param_info{
id = "580fcca6-1d6d-4cd7-9d00-56e164bd70dc", 
target_uicode = "id-ev-idx-ani-1,id-ev-idx-ani-2,id-ev-idx-ani-3,id-ev-idx-ani-4,id-ev-idx-ani-5" 
}, event_name="停止循环动画" },
new do_event_info{ id = "828150c3-6bcd-41d2-ad76-72b7791b4c6d", do_event = eventtype.stop_animation, is_asyn = false, do_event_param = new param_info{
id = "a6c0aba7-3d1e-443b-9a6b-2deb3f9ed49f", 
val_text = "except:idx-img-1,idx-img-2,idx-img-3,idx-img-4,idx-img-5,container_set_items" 
} },
new do_event_info { id="3015ed9f-8c08-4fca-8612-acaa4061197c", do_event=eventtype.gif_play, do_event_param = new param_info{
id = "f7c74e5a-1a52-40ba-9bfc-58b9d61873ad", 
target_uicode = "idx-img-1" 
}  },
new do_event_info { id = "f410c1a1-bd1f-4c49-b33d-59afcc323acf", do_event = eventtype.gif_play, do_event_delay = 200, do_event_param = new param_info{
id = "1f209e73-37b6-4871-a94b-7eb215416aeb", 
target_uicode = "img-demo-1-1-1-photype,img-demo-1-1-2-photype,img-demo-1-1-3-photype,img-demo-1-1-4-photype,img-demo-1-1-5-photype,img-demo-1-1-6-photype,img-demo-1-1-7-photype" 
}, event_name = "启动gif播放"  },
new do_event_info { id = "d77694f3-8be1-4891-a2bd-2f67ee09dbd0", do_event = eventtype.event_ext, is_asyn = false, do_event_param = new param_info{
id = "66b6e652-a57d-4d9e-ba27-e063c4312c62", 
target_uicode = "ai1-page_slt_pho_type" 
}, event_name= "必须阻塞执行，因为要控制后面2个可用性 ", event_ext_name = "idx-check-goto-page"  },
new do_event_info { id = "id_ev_gotopage_photype", do_event = eventtype.visible, enable = false, do_event_param = new param_info{
id = "ddcca9d2-5b86-405c-82ed-d50496e4ff72", 
target_uicode = "ai1-page_slt_pho_type" 
} ,
events_after_done = new System.Collections.Generic.List<condition_event_info>()
{
new condition_event_info
{
// Runs only after the photo-type page is shown. When enable-screen2 is "true", it also shows the
// matching "s2-" page after a 100 delay.
id = "61f7a1b4-721c-4387-aec5-adc76bdb60f3", name="条件性执行：启用副屏 ", 
conditions = new System.Collections.Generic.List<do_event_conditon>()
{
new do_event_conditon
{
// Compares the dictionary value under enable-screen2 to the string "true". Any other stored text,
// such as "True" or "1", skips the second-screen page.
id = "12a877dd-fc8b-47d2-ad5d-1a93b45ac187", 
target_sysvar = condition_target_sysvar.KeyValueDict,
target_val = "true", 
target_sysvar_param = "enable-screen2" 
}
}, 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info{ id = "d66428b4-636e-4cd1-b117-a818785cadd7", do_event = eventtype.visible, do_event_delay = 100, do_event_param = new param_info{
id = "66d386b2-b8ae-445d-8b17-27bd27aa5cf1",
target_uicode = "s2-ai1-page_slt_pho_type" 
} },
}
}
}  },
new do_event_info { id = "id_ev_gotopage_sltstyle", do_event = eventtype.visible, enable = false, do_event_param = new param_info{
id = "eaa3bfd5-bdbc-4f46-bd79-dcc09e36b239", 
target_uicode = "ai1-page_slt_comic_style" 
} ,
events_after_done = new System.Collections.Generic.List<condition_event_info>()
{
new condition_event_info
{
// Same second-screen mirror as the photo-type branch above, but here for the comic-style page.
// Both visible events start with enable = false, and the preceding idx-check-goto-page event is
// named as the step that controls their availability.
id = "da546343-c1de-41dc-b978-814379c0eedb", name="条件性执行：启用副屏 ", 
conditions = new System.Collections.Generic.List<do_event_conditon>()
{
new do_event_conditon
{
// Same "true" comparison on enable-screen2. The two mirrors must be kept in step if the key name
// changes.
id = "27ab6777-d727-4434-8d9c-d9320e977864", 
target_sysvar = condition_target_sysvar.KeyValueDict,
target_val = "true", 
target_sysvar_param = "enable-screen2" 
}
}, 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info{ id = "689fdfde-8a1b-4021-b9df-49db2f998030", do_event = eventtype.visible, do_event_delay = 100, do_event_param = new param_info{
id = "d987717f-6533-475d-9f34-9b1dccafd288",
target_uicode = "s2-ai1-page_slt_comic_style" 
} },
}
}
}  },
new do_event_info { id = "271bb55e-296f-4d73-be96-71f255803f9e", do_event = eventtype.event_ext, event_ext_name = "curr-page-code-change"  },
new do_event_info { id = "84fdbc27-33d7-45da-a47a-a4facb995b77", do_event_delay = 500 ,
events_after_done = new System.Collections.Generic.List<condition_event_info>()
{
new condition_event_info
{
// Hangs off an event that has no do_event of its own and only a 500 delay. It serves as a timed
// hook, and its after-done branch checks the recording mode last in the click chain.
id = "075c6252-98a1-41c1-8205-98cc3a329e8d", 
conditions = new System.Collections.Generic.List<do_event_conditon>()
{
new do_event_conditon
{
// Matches only when curr_recording_type equals "ARSignInit". In that case the chain leaves
// recording mode; the event's name says photo capture fails otherwise.
id = "13c9c710-a05e-4ebe-a99e-f71087973a91", 
target_sysvar = condition_target_sysvar.KeyValueDict,
target_val = "ARSignInit", 
target_sysvar_param = "curr_recording_type" 
}
}, 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "8f126263-5a6f-4e02-8542-6438d0e83de2", do_event = eventtype.event_ext, event_name = "退出录制模式，否则拍照无法正常获取图片", event_ext_name = "stop-recording-mode"  }
}
}
} }
}
}
}
},
new uiitem_base
{
id = "67537abe-49db-4630-97ba-b26da94e0f39", 
uicode = "container_set_items", 
visible = false, 
clip_to_bounds = false, 
width = 90, 
height = 430, 
left = 904, 
top = 139, 
ele_childs = new System.Collections.Generic.List<uiitem_base>()
{
new uiitem_base { 
// Translucent backdrop (opacity 0.6) for the settings column. At 82x325 it is shorter than the
// 430-high container, so the album button at top 343 sits below it.
id = "967ebdb3-8279-4654-9df2-f2a79e18f454", 
uicode = "c885ea06-f2fd-49aa-9db8-ea5a54d92f08", 
layer_type = layertype.Img, 
stretch = Stretch.Fill, 
opacity = 0.6, 
width = 82, 
height = 325, 
file_path = @"solu_assets\common\win-menu-bg.png" 
},
new uiitem_base { 
id = "c59d1493-c426-46c9-89f7-e4b6aa502af5", 
uicode = "cc462b50-db28-4b8b-a6c0-a156e3cb96e4", 
layer_type = layertype.Img, 
stretch = Stretch.Fill, 
width = 58, 
height = 58, 
left = 13, 
top = 15, 
enable_btnstyle = true, 
file_path = @"solu_assets\screen-ver\page-default-menu-bg-set.png" ,
events_after_click = new System.Collections.Generic.List<condition_event_info>()
{
new condition_event_info
{
// Each settings button uses the same pair of branches keyed on lock-state. "open" runs the action
// directly. "opennot" opens the password prompt through find_method with "false,,do_unlock," and
// records the action in action-after-unlock. Any other lock-state value matches neither branch,
// and the click does nothing.
id = "5a3312bc-0f83-4543-8121-cd0be392d722", 
conditions = new System.Collections.Generic.List<do_event_conditon>()
{
new do_event_conditon
{
// Direct path: lock-state must be exactly "open" for show_cfg_multi to run immediately.
id = "681d7076-1612-4090-bd23-a0e55f038288", 
target_sysvar = condition_target_sysvar.KeyValueDict,
target_val = "open", 
target_sysvar_param = "lock-state" 
}
}, 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "43aa3ce2-9413-4fc5-b8d1-4552a30cf1c5", do_event = eventtype.show_cfg_multi }
}
},
new condition_event_info
{
id = "27a78ce6-b480-4a90-8c9e-8c280e0e19ef", 
conditions = new System.Collections.Generic.List<do_event_conditon>()
{
new do_event_conditon
{
// Locked path. The action-after-unlock value written here, "show_cfg_multi", must equal the
// target_val of the "view other settings" branch in the unlock-success handler, or the unlock
// succeeds and nothing opens.
id = "3eae1e6e-f192-43d6-bb53-59402e2848e5", 
target_sysvar = condition_target_sysvar.KeyValueDict,
target_val = "opennot", 
target_sysvar_param = "lock-state" 
}
}, 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "a14955e4-1a1e-4a9e-b337-c4698c7b1b20", do_event = eventtype.find_method, do_event_delay = 50, do_event_param = new param_info{
id = "39c7d482-14fd-4f07-b3eb-a5e101c26c94", 
val_api_param = "false,,do_unlock," 
}, event_name = "弹出输入密码的页面" },
new do_event_info { id = "f020d995-8f79-49b3-9437-e7168b55c95d", do_event = eventtype.keyvalue_changed, do_event_param = new param_info{
id = "75e8667f-b422-4747-a47c-079086dd4d49", 
val = "show_cfg_multi",
key = "action-after-unlock"
}  }
}
}
}
},
new uiitem_base { 
id = "6e260bc7-fb4f-49a2-aee5-554cf659b984", 
uicode = "dc54c570-3110-4dc2-87ab-9643d4b7452f", 
layer_type = layertype.Img, 
stretch = Stretch.Fill, 
width = 40, 
height = 40, 
left = 22, 
top = 86, 
enable_btnstyle = true, 
file_path = @"solu_assets\screen-ver\cam_set.png" ,
events_after_click = new System.Collections.Generic.List<condition_event_info>()
{
new condition_event_info
{
// Camera settings button, with the same open/opennot pair as the button above. The direct action
// is show_cfg_camera.
id = "be7c9251-5255-414e-a13a-0515209029e0", 
conditions = new System.Collections.Generic.List<do_event_conditon>()
{
new do_event_conditon
{
// lock-state "open" leads straight to the camera settings.
id = "e963d524-7b8d-4522-b477-830dc190f8e2", 
target_sysvar = condition_target_sysvar.KeyValueDict,
target_val = "open", 
target_sysvar_param = "lock-state" 
}
}, 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "328a06e0-1620-4c7c-a4e6-470e5ffbbae4", do_event = eventtype.show_cfg_camera }
}
},
new condition_event_info
{
id = "f3b60011-37ac-47f4-922f-03c862afc919", 
conditions = new System.Collections.Generic.List<do_event_conditon>()
{
new do_event_conditon
{
// Records "show_cfg_camera" as the pending action. The unlock-success branch for camera settings
// matches this exact string.
id = "b52936f1-5ab1-438c-aca3-f3429c504eae", 
target_sysvar = condition_target_sysvar.KeyValueDict,
target_val = "opennot", 
target_sysvar_param = "lock-state" 
}
}, 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "57094788-beab-47b9-b0bf-57748e026d08", do_event = eventtype.find_method, do_event_delay = 50, do_event_param = new param_info{
id = "a9110966-bd00-45db-9bf4-85fb5b44d026", 
val_api_param = "false,,do_unlock," 
}, event_name = "弹出输入密码的页面" },
new do_event_info { id = "ceadb03a-4699-461f-91d2-eac59986ad1b", do_event = eventtype.keyvalue_changed, do_event_param = new param_info{
id = "4b0667e3-ff15-4941-9fea-64b9bef77644", 
val = "show_cfg_camera",
key = "action-after-unlock"
}  }
}
}
}
},
new uiitem_base
{
id = "48149df1-ba58-44e8-af02-eda6f5d34a76", 
uicode = "container-lock", 
stretch = Stretch.Fill, 
width = 39, 
height = 40, 
left = 23, 
top = 146, 
enable_btnstyle = true, 
file_path = @"solu_assets\screen-ver\unlock-inner.png" ,
events_after_click = new System.Collections.Generic.List<condition_event_info>()
{
new condition_event_info
{
// Lock button. It has no conditions, so it always opens the password prompt. It writes
// action-after-unlock with no val, which the "only unlock" branch of the unlock-success handler
// pairs with, since that branch also gives no target_val for the key. The hidden triple-click
// layer replays this same list.
id = "4f17ed82-2e15-4dae-9268-93793c890c65", 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "ad631de3-0cbb-410a-a391-7d695dc9852e", do_event = eventtype.find_method, do_event_delay = 50, do_event_param = new param_info{
id = "1aaeeebc-99d6-4875-ae28-f228e05c1abf", 
val_api_param = "false,,do_unlock," 
}, event_name = "弹出输入密码的页面" },
new do_event_info { id = "ee0e00e9-5866-44d5-b903-f1490685e886", do_event = eventtype.keyvalue_changed, do_event_param = new param_info{
id = "358ab79e-83da-4593-9440-301469ad5ef2", 
key = "action-after-unlock" 
}  }
}
}
} ,
ele_childs = new System.Collections.Generic.List<uiitem_base>()
{
new uiitem_base { 
// Unlocked icon, hidden at start, while img-lock below is visible. The unlock-success handler
// swaps the two: it shows this one and hides img-lock on unlock, and does the reverse on lock.
id = "c2ab550f-f43f-4908-99e3-855545d93ff1", 
uicode = "img-unlock", 
uiname = "开锁状态", 
visible = false, 
layer_type = layertype.Img, 
stretch = Stretch.Fill, 
width = 39, 
height = 40, 
enable_btnstyle = true, 
file_path = @"solu_assets\screen-ver\unlock-inner.png"
} ,
new uiitem_base { 
id = "6c2c8204-5381-4811-a363-2d2bc9cc3ff0", 
uicode = "img-lock", 
uiname = "已锁状态", 
layer_type = layertype.Img, 
stretch = Stretch.Fill, 
width = 39, 
height = 40, 
enable_btnstyle = true, 
file_path = @"solu_assets\screen-ver\lock-inner.png"
}
}
},
new uiitem_base
{
id = "607263e2-b681-47b7-9f40-2bd067b490d7", 
uicode = "5359e11e-a6c6-4816-9c21-5d34c086866b", 
layer_type = layertype.Img, 
stretch = Stretch.Fill, 
width = 38, 
height = 38, 
left = 23, 
top = 205, 
enable_btnstyle = true, 
file_path = @"solu_assets\screen-ver\reload.png" ,
events_after_click = new System.Collections.Generic.List<condition_event_info>()
{
new condition_event_info
{
// Reload button. The direct branch runs the update_resource_from_plat ext event.
id = "545c7c99-b8ef-4d7e-b484-7479976d6355", 
conditions = new System.Collections.Generic.List<do_event_conditon>()
{
new do_event_conditon
{
// Only lock-state "open" triggers the resource update without a password.
id = "801a1003-683a-4485-854b-40b1ba8e28e7", 
target_sysvar = condition_target_sysvar.KeyValueDict,
target_val = "open", 
target_sysvar_param = "lock-state" 
}
}, 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "9d38ede7-a617-4454-8817-c7da0b2531ef", do_event = eventtype.event_ext, event_ext_name = "update_resource_from_plat"  }
}
},
new condition_event_info
{
id = "b3bdd7c4-30c3-4478-b8e0-36697c9e7e18", 
conditions = new System.Collections.Generic.List<do_event_conditon>()
{
new do_event_conditon
{
// Records "show_cfg_updatadata", spelled that way. The "update resources after unlock" branch
// compares against the same spelling, so correcting one side alone breaks the link.
id = "0af0dab0-9f23-4072-8b63-2400f1b5c265", 
target_sysvar = condition_target_sysvar.KeyValueDict,
target_val = "opennot", 
target_sysvar_param = "lock-state" 
}
}, 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "d95612f2-f036-4355-9386-c31b6d6f1486", do_event = eventtype.find_method, do_event_delay = 50, do_event_param = new param_info{
id = "f3a1c8c6-65b9-4dec-8eff-9f714581eee3", 
val_api_param = "false,,do_unlock," 
}, event_name = "弹出输入密码的页面" },
new do_event_info { id = "7a68bfe8-d349-4ec9-a18c-80b1453b6cd2", do_event = eventtype.keyvalue_changed, do_event_param = new param_info{
id = "56bbcb12-3515-43e7-9ebe-720922fee332", 
val = "show_cfg_updatadata",
key = "action-after-unlock"
}  }
}
}
}
},
new uiitem_base
{
id = "0bc29291-1993-4e52-b28f-005ae1d27618", 
uicode = "f673d59b-9d49-460f-a8a7-13d732e961b4", 
layer_type = layertype.Img, 
stretch = Stretch.Fill, 
width = 42, 
height = 39, 
left = 22, 
top = 263, 
enable_btnstyle = true, 
file_path = @"solu_assets\common\win-size.png" ,
events_after_click = new System.Collections.Generic.List<condition_event_info>()
{
new condition_event_info
{
// Window-size button, with the same lock pattern. The direct branch runs win_size_toggle.
id = "015c6d28-d699-4b26-8bd3-e2935561d721", 
conditions = new System.Collections.Generic.List<do_event_conditon>()
{
new do_event_conditon
{
// With lock-state "open", the window size toggles at once.
id = "b75683b9-7566-438f-b965-3ee4bac7357f", 
target_sysvar = condition_target_sysvar.KeyValueDict,
target_val = "open", 
target_sysvar_param = "lock-state" 
}
}, 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "f07320f1-2261-422e-bb24-a6b36ff7fefc", do_event = eventtype.win_size_toggle }
}
},
new condition_event_info
{
id = "648d4162-d1d9-4a5e-bc60-3d48ad196699", 
conditions = new System.Collections.Generic.List<do_event_conditon>()
{
new do_event_conditon
{
// Records "win_size_toggle" for the full-screen branch of the unlock-success handler.
id = "ef57d2f0-5359-4277-81aa-8c55ccc42e2a", 
target_sysvar = condition_target_sysvar.KeyValueDict,
target_val = "opennot", 
target_sysvar_param = "lock-state" 
}
}, 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "8a83eb84-c485-42e4-9871-90525ff12bb8", do_event = eventtype.find_method, do_event_delay = 50, do_event_param = new param_info{
id = "6f1a74e8-c365-439b-bcec-7a6f4ef4b16e", 
val_api_param = "false,,do_unlock," 
}, event_name = "弹出输入密码的页面" },
new do_event_info { id = "a424c49b-6dce-43d6-825a-075490bd8081", do_event = eventtype.keyvalue_changed, do_event_param = new param_info{
id = "65d1d5b4-b35e-4de0-9fa3-5232b4b8bdcb", 
val = "win_size_toggle",
key = "action-after-unlock"
}  }
}
}
}
},
new uiitem_base
{
id = "2c6e42d1-9765-44d1-80fe-4a475c2673aa", 
uicode = "container-lock-copy-copy", 
stretch = Stretch.Fill, 
width = 88, 
height = 88, 
top = 343, 
enable_btnstyle = true, 
file_path = @"solu_assets\screen-ver\unlock-inner.png" ,
events_after_click = new System.Collections.Generic.List<condition_event_info>()
{
new condition_event_info
{
// Album button. It has no lock conditions, so it shows page_epho on every click. It sits at top
// 343 with height 88, reaching y 431, just past the container's 430 height. container_set_items
// sets clip_to_bounds = false.
id = "334bb0a8-ed70-47d8-bb2f-eda42819039a", 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "4d21ab6d-d5ed-43e8-82aa-e50a2be9ce9a", do_event = eventtype.visible, do_event_param = new param_info{
id = "a71357b9-cb38-45e5-89e7-efe8abdeea8d", 
target_uicode = "page_epho"
}  }
}
}
} ,
ele_childs = new System.Collections.Generic.List<uiitem_base>()
{
new uiitem_base { 
// The icon is larger than its 88x88 parent and offset. It spans x from -20 to 98 and y from -10 to
// 108, so it overhangs the parent by 20 on the left, 10 on the right, 10 at the top and 20 at the
// bottom.
id = "a69a5560-efa7-4a45-966a-8464b56edb1e", 
uicode = "img-unlock-copy", 
uiname = "电子相册", 
layer_type = layertype.Img, 
stretch = Stretch.Fill, 
width = 118, 
height = 118, 
left = -20, 
top = -10, 
enable_btnstyle = true, 
file_path = @"solu_assets\common\ico-hst.png"
}
}
}
}
},
new uiitem_base
{
id = "e93e6d50-1d5f-4755-a09b-0dabc0ebf2f6", 
uicode = "idx-img-guide", 
layer_type = layertype.Img, 
width = 995, 
height = 221, 
left = 40, 
top = 1660, 
bitmap_caling_mode = bitmap_caling_mode.HighQuality, 
file_path = @"solu_assets\screen-ver\pho-order-des.png"
}
}
} ,
new uiitem_base
{
id = "f3257833-1221-44eb-91f0-bdc36749165a", 
uicode = "layer_hide_click3_showcfg", 
uiname = "隐藏3次点击-打开设置面板", 
layer_type = layertype.PureColor, 
width = 100, 
height = 100, 
left = 1015, 
bg_color = "0,255,0,0",
relative_info_right = new relative_loca_info{ 
rela_type = relative_type.right, 
rela_val = 1, 
ref_uicode = "img_path_idx_bg" 
},
relative_info_top = new relative_loca_info{ 
rela_type = relative_type.top, 
rela_val = 1, 
ref_uicode = "img_path_idx_bg" 
},
ext_1 = "enable-multi-click",
ext_2 = "3",
events_after_click = new System.Collections.Generic.List<condition_event_info>()
{
new condition_event_info
{
// Hidden hotspot. ext_1 and ext_2 declare a multi-click setting with the value "3". Its bg_color
// starts with 0, where the visible background uses 255. It is placed by relative_info_right and
// relative_info_top against img_path_idx_bg. Its left of 1015 plus width 100 alone would run 35
// past the 1080 page width. On click it replays the lock button's events_after_click, so it opens
// the same password prompt.
id = "921cdc92-3d7e-4b39-981c-7b68128ff697", 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "1f88aee3-4e1b-447a-bd56-9e76eff37caf", do_event = eventtype.do_event_ref, do_event_param = new param_info{
id = "adbb5f06-a8a6-417e-bb5f-3f00ec314559", 
target_uicode = "container-lock",
ref_event_name = "events_after_click"
}  }
}
}
}
}
};
// Attaching the children after the initializer leaves the root's own properties in one block. The
// order of the list still decides stacking and traversal.
ee.ele_childs = childs;
// Subscriber-driven handlers: the unlock result, the start fast key, the five carousel steps, and
// the return-to-home reset. Each entry's Subscriber condition names the message it listens for.
ee.events_after_subscribe = new System.Collections.Generic.List<condition_event_info>()
{
new condition_event_info
{
// Runs when "unlock-success" is published. It then waits 1000, named as keeping the unlock
// animation undisturbed, before its branches check lock-state and action-after-unlock.
id = "31e81de5-721b-4c1e-bd4d-c298162cfde9", 
conditions = new System.Collections.Generic.List<do_event_conditon>()
{
new do_event_conditon
{
// The password flow started by find_method with do_unlock is expected to publish this message. Its
// name must match exactly.
id = "5636cf06-9854-4cf7-8cb4-fc75b315a9c4", 
target_cat = condition_target_cat.Subscriber,
subscriber_type = "unlock-success" 
}
}, 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "02959126-16ec-46fd-8d0b-b4ee88849845", do_event_delay = 1000, event_name = "稍微延迟，防止unlock动画受影响",
events_after_done = new System.Collections.Generic.List<condition_event_info>()
{
new condition_event_info
{
// Plain unlock. It requires lock-state "open" and leaves lock-state as it is. It swaps the lock
// icons, then fades in container_set_items after 500 with visible_after_event true, so the panel
// stays shown after the animation.
id = "43ce552c-a82a-4383-9b53-9ed52a446840", name = "仅仅解锁", 
conditions = new System.Collections.Generic.List<do_event_conditon>()
{
new do_event_conditon
{
// Each branch below needs lock-state "open" and a specific action-after-unlock value. Only this
// one omits target_val, matching the value the lock button writes.
id = "0adc328a-6765-44af-b0e0-040814eaef82", 
target_sysvar = condition_target_sysvar.KeyValueDict,
target_val = "open", 
target_sysvar_param = "lock-state" 
},
new do_event_conditon
{
id = "9c78e7e2-4ea2-47e8-ac25-e5e2d7debfbd", 
target_sysvar = condition_target_sysvar.KeyValueDict,
target_sysvar_param = "action-after-unlock" 
}
}, 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "c18daa89-a20c-4398-ab20-8eed58f5fe78", do_event = eventtype.test_msg, enable = false, do_event_param = new param_info{
id = "fb23601b-34ef-4293-bb43-da8c4f8ea3f9", 
val = "已解锁"
}  },
new do_event_info { id = "3aaa7a9d-ee46-4b6d-b56b-2b3e7435a5c3", do_event = eventtype.visible, is_asyn = false, do_event_param = new param_info{
id = "75208780-732c-4b74-ae2c-9e2446e4c903", 
target_uicode = "img-unlock"
}  },
new do_event_info { id = "e15be1df-283b-4428-ab3d-b7deb7c51682", do_event = eventtype.hide, is_asyn = false, do_event_param = new param_info{
id = "9748db3f-09fa-4f98-93d8-f7c0bc1b9f34", 
target_uicode = "img-lock"
}  },
new do_event_info { id = "dda27c80-c92c-4c92-8c81-27094ca1f58b", do_event = eventtype.do_animation, do_event_delay = 500, do_event_param = new param_info{
id = "930be5a8-54fd-48b4-8db3-08943aba5ea5", 
animation_type = ShaderEffectType.Mengpai_Transition_Fade_Show,
visible_after_event = true,
target_uicode = "container_set_items"
}, event_name = "开锁状态下，整个面板显示" }
}
},
new condition_event_info
{
id = "e19b72e4-6e1a-413d-9d3f-6066d9ca0c10", name = "解锁后查看其他设置", 
conditions = new System.Collections.Generic.List<do_event_conditon>()
{
new do_event_conditon
{
// Temporary unlock for other settings. It first sets lock-state back to "opennot" and then shows
// show_cfg_multi, so the panel stays locked and the next settings click asks for the password
// again.
id = "caa31627-8d94-4eab-ba1d-24ee65b98f36", 
target_sysvar = condition_target_sysvar.KeyValueDict,
target_val = "open", 
target_sysvar_param = "lock-state" 
},
new do_event_conditon
{
id = "0e6c7e62-2bd6-4a8b-9d92-384039aae2a2", 
target_sysvar = condition_target_sysvar.KeyValueDict,
target_val = "show_cfg_multi", 
target_sysvar_param = "action-after-unlock" 
}
}, 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "ed0cd405-747a-4ab5-b253-aee1a41123f0", do_event = eventtype.test_msg, enable = false, do_event_param = new param_info{
id = "2a314595-f3e1-4013-88fb-2f0be87d5035", 
val = "已解锁"
}  },
new do_event_info { id = "2c64fbbd-87b5-4f63-8147-8535a473a72c", do_event = eventtype.keyvalue_changed, do_event_param = new param_info{
id = "b52dc27e-a767-45f1-952d-127e05afa772", 
val = "opennot",
key = "lock-state"
}, event_name = "恢复锁状态，因为是临时解锁" },
new do_event_info { id = "853e2c67-a3e8-4c7a-a43f-284e8a5e17c4", do_event = eventtype.show_cfg_multi }
}
},
new condition_event_info
{
id = "79e00f09-b224-4780-bfe0-35ec529a0fd9", name = "解锁后查看相机设置", 
conditions = new System.Collections.Generic.List<do_event_conditon>()
{
new do_event_conditon
{
// Same temporary-unlock pattern for the camera. lock-state is reset to "opennot" before
// show_cfg_camera runs.
id = "326b6170-dbe4-446e-a80a-54c055131f30", 
target_sysvar = condition_target_sysvar.KeyValueDict,
target_val = "open", 
target_sysvar_param = "lock-state" 
},
new do_event_conditon
{
id = "736f77fa-75f6-4cdd-8751-1d20ff7d104c", 
target_sysvar = condition_target_sysvar.KeyValueDict,
target_val = "show_cfg_camera", 
target_sysvar_param = "action-after-unlock" 
}
}, 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "cfbaf950-008b-4ef6-8c5f-166a956e5008", do_event = eventtype.test_msg, enable = false, do_event_param = new param_info{
id = "8ef5e2b3-1e23-45bf-a59e-94b7ea1d5964", 
val = "已解锁"
}  },
new do_event_info { id = "8cb906c7-9005-4b07-8658-382a199bb03b", do_event = eventtype.keyvalue_changed, do_event_param = new param_info{
id = "b8735a25-2cfa-4707-9ca7-3e4deea90b96", 
val = "opennot",
key = "lock-state"
}, event_name = "恢复锁状态，因为是临时解锁" },
new do_event_info { id = "d5294948-04ae-445e-9437-1485a518f82e", do_event = eventtype.show_cfg_camera }
}
},
new condition_event_info
{
id = "c666c4c3-60b5-4221-8f3b-e297be6bffb8", name = "解锁后切换全屏", 
conditions = new System.Collections.Generic.List<do_event_conditon>()
{
new do_event_conditon
{
// Temporary unlock for the window toggle. This branch has no test_msg step, only the lock reset
// and win_size_toggle.
id = "a99043c0-8114-46d6-8cfd-880d41707a17", 
target_sysvar = condition_target_sysvar.KeyValueDict,
target_val = "open", 
target_sysvar_param = "lock-state" 
},
new do_event_conditon
{
id = "4075cb73-686f-4196-9545-ff0c2249a535", 
target_sysvar = condition_target_sysvar.KeyValueDict,
target_val = "win_size_toggle", 
target_sysvar_param = "action-after-unlock" 
}
}, 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "6d04041e-533f-413e-889d-e835a8e6b4bd", do_event = eventtype.keyvalue_changed, do_event_param = new param_info{
id = "663ae2a6-fbff-4a55-816f-4a0df9933b31", 
val = "opennot",
key = "lock-state"
}, event_name = "恢复锁状态，因为是临时解锁" },
new do_event_info { id = "74db6d88-3dc8-47c1-88f8-89d44f8dea71", do_event = eventtype.win_size_toggle }
}
},
new condition_event_info
{
id = "8e74cdea-1c93-4ba7-bf39-8e7088e67c84", name = "解锁后更新资源包", 
conditions = new System.Collections.Generic.List<do_event_conditon>()
{
new do_event_conditon
{
// Temporary unlock for the resource update. It resets lock-state and then runs the same
// update_resource_from_plat ext event as the reload button's direct branch.
id = "67c3223e-20cb-4984-8daa-0215d842808e", 
target_sysvar = condition_target_sysvar.KeyValueDict,
target_val = "open", 
target_sysvar_param = "lock-state" 
},
new do_event_conditon
{
id = "91ea8383-4767-4882-a870-7139da5b9e82", 
target_sysvar = condition_target_sysvar.KeyValueDict,
target_val = "show_cfg_updatadata", 
target_sysvar_param = "action-after-unlock" 
}
}, 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "71778582-f1c2-47e2-be41-1335531c91cb", do_event = eventtype.test_msg, enable = false, do_event_param = new param_info{
id = "18d7eb9f-d429-4647-9061-24717a92bc2b", 
val = "已解锁"
}  },
new do_event_info { id = "552760c7-6448-4ada-ad05-f54704387547", do_event = eventtype.keyvalue_changed, do_event_param = new param_info{
id = "d6f23b4d-e85c-456d-a396-e34a18959208", 
val = "opennot",
key = "lock-state"
}, event_name = "恢复锁状态，因为是临时解锁" },
new do_event_info { id = "3433e717-0977-48b4-a2e6-a0d2ae6ab5b1", do_event = eventtype.event_ext, event_ext_name = "update_resource_from_plat"  }
}
},
new condition_event_info
{
id = "8131bcb4-4831-4643-9228-b38637c6a26c", name = "当成功锁定后", 
conditions = new System.Collections.Generic.List<do_event_conditon>()
{
new do_event_conditon
{
// Lock state. With lock-state "opennot", it shows img-lock, hides img-unlock, and fades out
// container_set_items after 500 with visible_after_event false, leaving the panel hidden.
id = "e5e1b4c4-7102-4329-963f-f8c446580a7f", 
target_sysvar = condition_target_sysvar.KeyValueDict,
target_val = "opennot", 
target_sysvar_param = "lock-state" 
}
}, 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "4ea9cfc4-b74e-4385-9cab-5dd680e5f8da", do_event = eventtype.test_msg, enable = false, do_event_param = new param_info{
id = "a2fb0fa9-4399-4400-903c-338335383c90", 
val = "已锁定"
}  },
new do_event_info { id = "49614e9c-966d-4447-af45-5ee52a71133a", do_event = eventtype.hide, is_asyn = false, do_event_param = new param_info{
id = "199fbec3-dfce-4238-950d-cf2f95936b22", 
target_uicode = "img-unlock"
}  },
new do_event_info { id = "2079c096-0f59-4a36-bd06-402c1f0482ac", do_event = eventtype.visible, is_asyn = false, do_event_param = new param_info{
id = "227bedc8-79f6-40cb-ab07-22224cdf5da6", 
target_uicode = "img-lock"
}  },
new do_event_info { id = "fa72a755-8515-476a-bdb1-e2fcb1acc47a", do_event = eventtype.do_animation, do_event_delay = 500, do_event_param = new param_info{
id = "14031b33-2c49-46eb-89ad-db7233e4088f", 
animation_type = ShaderEffectType.Mengpai_Transition_Fade_Hide,
visible_after_event = false,
target_uicode = "container_set_items"
}, event_name = "锁定状态下，整个面板隐藏" }
}
}
} }
}
},
new condition_event_info
{
id = "9afa86a4-ba14-49af-b7be-a0b6d3333b1b", name = "快捷键：开始创作", 
conditions = new System.Collections.Generic.List<do_event_conditon>()
{
new do_event_conditon
{
// The fast-key start runs only when all four conditions hold. The "fastkey:page_idx_start" message
// must arrive, fast-key-inpage-disable must not be "1" (SameNot), curr_page_code must be
// "page-default", and the CustomEle check on page-default must be "true". It then flags
// fastkey-doing and replays the start button's click chain.
id = "267606fd-558e-48d4-8ef7-65bfbb6313cf", 
target_cat = condition_target_cat.Subscriber,
subscriber_type = "fastkey:page_idx_start" 
},
new do_event_conditon
{
id = "e2e625e4-cf48-44ae-b42d-f7b3d051417d", 
name = "快捷键模式临时是否可用",
target_sysvar = condition_target_sysvar.KeyValueDict,
compare_type = comppare_type.SameNot,
target_val = "1", 
target_sysvar_param = "fast-key-inpage-disable" 
},
new do_event_conditon
{
id = "6441e031-3cd3-4352-a771-63367a48f35d", 
name = "指定页面可见",
target_sysvar = condition_target_sysvar.KeyValueDict,
target_val = "page-default", 
target_sysvar_param = "curr_page_code" 
},
new do_event_conditon
{
id = "49062a4e-1598-4c7e-a41b-d8bb22160804", 
target_cat = condition_target_cat.CustomEle,
target_uicode = "page-default",
target_val = "true" 
}
}, 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "3f1ed28a-97d8-44f4-8fe1-25f62b80cbad", do_event = eventtype.event_ext, event_name = "标记在执行快捷键事件，可用于防止重复性操作快捷键", event_ext_name = "fastkey-doing"  },
new do_event_info { id = "7420a459-c0bf-46bb-ad71-37b9e38a7654", do_event = eventtype.do_event_ref, do_event_param = new param_info{
id = "efc2a813-83ac-4dee-a3cc-11dd74e7acd3", 
target_uicode = "img-start-draw",
ref_event_name = "events_after_click"
}  }
}
},
new condition_event_info
{
id = "dbbcbb0e-0d84-4ef9-bc39-77e7a989202e", name = "显示轮循1", 
conditions = new System.Collections.Generic.List<do_event_conditon>()
{
new do_event_conditon
{
// Carousel step 1. Images 2 to 5 are hidden only here, since steps 2 to 5 animate their own image
// and hide nothing. Image 1 then shows with a ripple lasting 602. After a 5000 delay the step
// publishes "show-idx-img-2", closing the ring 1→2→3→4→5→1.
id = "dbbd1fcb-9fd1-41ee-aab8-2f8d7c630e0e", 
target_cat = condition_target_cat.Subscriber,
subscriber_type = "show-idx-img-1" 
}
}, 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "id-ev-idx-ani-1",
events_after_done = new System.Collections.Generic.List<condition_event_info>()
{
new condition_event_info
{
// Hides the other four first, so image 1's ripple is not drawn under slides left visible from the
// previous cycle.
id = "0eaa66ef-b6a3-44d7-bd01-03b1539eab1f", 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "92660a1d-3728-4659-bcde-b1d71805e1d8", do_event = eventtype.hide, do_event_param = new param_info{
id = "6bb6d00e-b5bd-4500-a9a4-a6f68c0cda85", 
target_uicode = "idx-img-2,idx-img-3,idx-img-4,idx-img-5"
}  },
new do_event_info { id = "59b2c2a9-b588-4219-a9cb-2ff40a0ef927", do_event = eventtype.do_animation, do_event_param = new param_info{
id = "48c413fa-8bec-42a6-b223-4f2134fde375", 
animation_type = ShaderEffectType.Distortion_Ripple_Show,
animation_dur_millsec = 602,
target_uicode = "idx-img-1"
}  }
}
}
} },
new do_event_info { id = "id-idx-loop-intv-subs-1", do_event = eventtype.publish_subscriber, do_event_delay = 5000, do_event_param = new param_info{
id = "db133d66-2fb8-4a9b-8494-38ca3727d98f", 
val = "show-idx-img-2"
}  }
}
},
new condition_event_info
{
id = "ef660e53-1013-4aff-9d0e-92b7085b822c", name = "显示轮循2", 
conditions = new System.Collections.Generic.List<do_event_conditon>()
{
new do_event_conditon
{
// Carousel step 2. It shows idx-img-2 with the wave transition for 602, then publishes
// "show-idx-img-3" after 5000. The wrapper id "id-ev-idx-ani-2" is one of the ids the start chain
// disables and the home handler re-enables.
id = "d5b369e9-0e52-4289-97ec-07c6dea76ff4", 
target_cat = condition_target_cat.Subscriber,
subscriber_type = "show-idx-img-2" 
}
}, 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "id-ev-idx-ani-2",
events_after_done = new System.Collections.Generic.List<condition_event_info>()
{
new condition_event_info
{
// Animates only image 2; image 1 is not hidden here.
id = "b7315dfb-970b-4291-9a15-8355ea6b1569", 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "86fe2528-b6ad-45f7-8c8c-13d50f5a3ffb", do_event = eventtype.do_animation, do_event_param = new param_info{
id = "e8a4358b-4496-4554-9e6d-073efd4d521d", 
animation_type = ShaderEffectType.Transition_WaveEffect_Show,
animation_dur_millsec = 602,
target_uicode = "idx-img-2"
}  }
}
}
} },
new do_event_info { id = "id-idx-loop-intv-subs-2", do_event = eventtype.publish_subscriber, do_event_delay = 5000, do_event_param = new param_info{
id = "c9ec5396-db07-4fae-aeec-6cdc24bc864a", 
val = "show-idx-img-3"
}  }
}
},
new condition_event_info
{
id = "c3a140b8-ccab-43b1-be29-1b753b949a90", name = "显示轮循3", 
conditions = new System.Collections.Generic.List<do_event_conditon>()
{
new do_event_conditon
{
// Carousel step 3. It publishes "show-idx-img-4" after 5000.
id = "e33149ae-9b0d-4db0-9665-db6f3cffaaac", 
target_cat = condition_target_cat.Subscriber,
subscriber_type = "show-idx-img-3" 
}
}, 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "id-ev-idx-ani-3",
events_after_done = new System.Collections.Generic.List<condition_event_info>()
{
new condition_event_info
{
// The circle reveal runs for 2000 instead of the 602 used by the other steps. With the 5000
// publish delay, image 3 stays fully shown for less time than the others.
id = "492c9ed6-daac-410a-9eef-ab7025fd9288", 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "a52cd90e-74c8-4ee7-9f8a-6cc85861b3be", do_event = eventtype.do_animation, do_event_param = new param_info{
id = "4f20550d-5113-4379-a65a-8fedbf26544c", 
animation_type = ShaderEffectType.Transition__CircleReveal_Show,
animation_dur_millsec = 2000,
target_uicode = "idx-img-3"
}  }
}
}
} },
new do_event_info { id = "id-idx-loop-intv-subs-3", do_event = eventtype.publish_subscriber, do_event_delay = 5000, do_event_param = new param_info{
id = "6e0fa386-be89-40a2-bbb3-83dfad8d495d", 
val = "show-idx-img-4"
}  }
}
},
new condition_event_info
{
id = "7914387f-6157-43d9-9a0c-592e9c9665e7", name = "显示轮循4", 
conditions = new System.Collections.Generic.List<do_event_conditon>()
{
new do_event_conditon
{
// Carousel step 4. It publishes "show-idx-img-5" after the same 5000 delay.
id = "5d0c15a6-1b5d-4d2f-a98e-60997b0d4e52", 
target_cat = condition_target_cat.Subscriber,
subscriber_type = "show-idx-img-4" 
}
}, 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "id-ev-idx-ani-4",
events_after_done = new System.Collections.Generic.List<condition_event_info>()
{
new condition_event_info
{
// Blinds transition on idx-img-4, 602 long.
id = "ae544ba3-61aa-4aac-850a-3b3201b5ede5", 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "3b0cedeb-1b35-4aae-a71c-19a538e41339", do_event = eventtype.do_animation, do_event_param = new param_info{
id = "e209147b-b87e-4e38-bdd5-e4d6acbc63d7", 
animation_type = ShaderEffectType.Transition_Blinds_Show,
animation_dur_millsec = 602,
target_uicode = "idx-img-4"
}  }
}
}
} },
new do_event_info { id = "id-idx-loop-intv-subs-4", do_event = eventtype.publish_subscriber, do_event_delay = 5000, do_event_param = new param_info{
id = "362c09be-2dab-452b-8809-ca38a6249357", 
val = "show-idx-img-5"
}  }
}
},
new condition_event_info
{
id = "71ccbf14-4231-4565-a71e-e9bf95430c4b", name = "显示轮循5", 
conditions = new System.Collections.Generic.List<do_event_conditon>()
{
new do_event_conditon
{
// Carousel step 5. It publishes "show-idx-img-1", which wraps the ring back to step 1, where
// images 2 to 5 are hidden again.
id = "780d51d0-9e2b-40ad-b116-86756d83907f", 
target_cat = condition_target_cat.Subscriber,
subscriber_type = "show-idx-img-5" 
}
}, 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "id-ev-idx-ani-5",
events_after_done = new System.Collections.Generic.List<condition_event_info>()
{
new condition_event_info
{
// Slides idx-img-5 in from the bottom over 602.
id = "65005de5-f84c-4b34-8c09-8d6de14edc4d", 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "a39e20f9-4b7e-4626-adf1-e425a0a037c8", do_event = eventtype.do_animation, do_event_param = new param_info{
id = "fd2fc2d5-15d6-434e-be78-5566756e7e8c", 
animation_type = ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromBottom,
animation_dur_millsec = 602,
target_uicode = "idx-img-5"
}  }
}
}
} },
new do_event_info { id = "id-idx-loop-intv-subs-5", do_event = eventtype.publish_subscriber, do_event_delay = 5000, do_event_param = new param_info{
id = "ad114194-869d-403e-8304-c0f864346690", 
val = "show-idx-img-1"
}  }
}
},
new condition_event_info
{
id = "441fd236-dc28-484c-a2d9-966d67b35011", name = "当回到首页", 
conditions = new System.Collections.Generic.List<do_event_conditon>()
{
new do_event_conditon
{
// Reset on the "home" message. The list order is not the timing order, because each event has its
// own delay: none, 500, 600, 700, 800, 1000 and 2100 all appear. The loop events are re-enabled at
// 500 and the slides reset at 2100. The camera stops at 800, and page_loading is hidden at 600.
// The same GIF lists that the start chain played are stopped here, and curr_photype and
// slt-effect-no are written with no val.
id = "bf8d7a54-c0ca-46c9-a848-348b6fee1c3d", 
target_cat = condition_target_cat.Subscriber,
subscriber_type = "home" 
}
}, 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "e072fdef-d421-46bc-ad00-09c10cd8ccc1", do_event = eventtype.event_ext, event_ext_name = "curr-page-code-change"  },
new do_event_info { do_event = eventtype.keyvalue_changed, do_event_param = new param_info{
val = "cancel",
key = "pay2-done"
}  },
new do_event_info { id = "8a1fa681-7b03-473d-ae0a-f930c7fda23a", do_event = eventtype.event_ext, event_name = "重置组id", event_ext_name = "reset_curr_groupid"  },
new do_event_info { id = "a8939463-a926-47a5-b307-c1a0e2919ad3", do_event = eventtype.event_ext, do_event_param = new param_info{
id = "7ffd6d5c-25bf-4917-b987-b071249f97e3", 
val = "1000"
}, event_name = "更新socket数据获取频率", event_ext_name = "update-socket-interval"  },
new do_event_info { id = "1e13853c-f91e-4854-bec7-be13e09c5d97", do_event = eventtype.event_ext, do_event_delay = 500, event_name = "暂停所有loading,避免浪费资源", event_ext_name = "pause-loading"  },
new do_event_info { id = "id-enable-loop-event", do_event = eventtype.enable_doevent, do_event_delay = 500, do_event_param = new param_info{
id = "ad8bbd35-9f16-473d-a892-0e1fffdd2b75", 
target_uicode = "id-ev-idx-ani-1,id-ev-idx-ani-2,id-ev-idx-ani-3,id-ev-idx-ani-4,id-ev-idx-ani-5"
}, event_name = "恢复循环动画，稍微延迟，避免影响其他页面的过渡动画" },
new do_event_info { id = "bb2a7a4a-5483-4f52-b993-380393224713", do_event = eventtype.reset_operate, do_event_delay = 2100, do_event_param = new param_info{
id = "bdb8db47-1aa0-4007-ae92-4a4d92c0470d", 
target_uicode = "idx-img-1,idx-img-2,idx-img-3,idx-img-4,idx-img-5,idx-img-border"
}, event_name = "恢复循环动画，稍微延迟，避免影响其他页面的过渡动画" },
new do_event_info { id = "a8b5c10d-ccea-4030-982c-d83bd66455f2", do_event = eventtype.stop_real_liveview, do_event_delay = 800, do_event_param = new param_info{
id = "6fe63bf4-1e31-4d6e-9549-6e35670aa4bd", 
target_uicode = "real_1"
}, event_name = "关闭相机" },
new do_event_info { id = "57fdf4ca-fa00-4b51-a8d6-8652fa45d5c9", do_event = eventtype.keyvalue_changed, do_event_delay = 1000, do_event_param = new param_info{
id = "05d20470-c0d3-4795-bce5-deee3dfc8299", 
key = "slt-effect-no"
}, event_name = "设置选中效果为空，不能在点击合成之后，否则使选中模板丢失而图片黑色" },
new do_event_info { id = "a20df682-b3e2-4436-afec-8a687639b0ca", do_event = eventtype.text_changed, do_event_delay = 1000, do_event_param = new param_info{
id = "id-p-set-default-catname-title", 
target_uicode = "txt_cat_slt_title"
}, event_name = "更新标题1" },
new do_event_info { id = "603d6ddd-fd1c-423c-9fd8-73aea5524067", do_event = eventtype.gif_stop, do_event_delay = 1000, do_event_param = new param_info{
id = "f4574604-079e-4920-8994-7be3ce43ec6c", 
target_uicode = "idx-img-1"
}  },
new do_event_info { id = "b7b5e91c-9190-4456-ac35-c0a3a3bf1efe", do_event = eventtype.event_ext, do_event_delay = 1000, event_ext_name = "gc-loading-mask-show"  },
new do_event_info { id = "96139fe4-8372-45b9-a38b-de85edb04aad", do_event = eventtype.event_ext, do_event_delay = 800, event_name = "所有列表滚动到顶部", event_ext_name = "scroll_lst_to_top"  },
new do_event_info { id = "3c9d9ec2-c6c2-4b7f-a6e8-43f36856c998", do_event = eventtype.gif_stop, do_event_delay = 500, do_event_param = new param_info{
id = "38142c71-1428-4d9b-a6a9-881ff2fbb14a", 
target_uicode = "img-demo-1-1-1-photype,img-demo-1-1-2-photype,img-demo-1-1-3-photype,img-demo-1-1-4-photype,img-demo-1-1-5-photype,img-demo-1-1-6-photype,img-demo-1-1-7-photype"
}, event_name = "停止gif播放" },
new do_event_info { id = "5e46c67c-4212-4048-85a0-5906be5b1d15", do_event = eventtype.event_ext, do_event_delay = 700, do_event_param = new param_info{
id = "551c8423-2a6d-49f8-ac9d-5c4b1f9eb537", 
target_uicode = "print-curr_slt_printtmplt"
}, event_name = "播放重置打印动画", event_ext_name = "stop-animation-print"  },
new do_event_info { id = "1b2ada32-4e70-4cf8-b8d0-638565b942de", do_event = eventtype.event_ext, do_event_delay = 1000, event_name = "恢复预览与图片的 显示缩放比例，取消视频录制的特殊处理", event_ext_name = "video_render_scale_change_to_cancel"  },
new do_event_info { id = "cfeb22bf-5b3d-43fd-bab1-633bded5f307", do_event = eventtype.keyvalue_changed, do_event_param = new param_info{
id = "e448e828-da4f-4258-94be-cdd42ed0cc08", 
key = "curr_photype"
}  },
new do_event_info { id = "1e96f0c0-20c1-423f-87d0-586b3169f0d0", do_event = eventtype.hide, do_event_delay = 600, is_asyn = false, do_event_param = new param_info{
id = "54f0fe47-e0e9-45fd-bb26-d43d204352c6", 
target_uicode = "page_loading"
}, event_name = "隐藏所有非首页页面" }
}
}
};
// Runs once the page is loaded. Of its three events, one sets is-screen-hor to "true", one is a
// ZoomIn animation on the page that is switched off with enable = false, and one schedules the
// first carousel publish.
ee.events_after_loaded = new System.Collections.Generic.List<condition_event_info>()
{
new condition_event_info
{
// Sets the flag with no delay. It then publishes "show-idx-img-2" after 5000 rather than step 1,
// because idx-img-1 is already visible. So the first cycle runs 2, 3, 4, 5, then 1.
id = "30a805a8-7f3e-4d21-bef2-3397fe16ae6c", 
events = new System.Collections.Generic.List<do_event_info>()
{
new do_event_info { id = "9c2bd5e3-ace5-4bab-a102-4e1d109e7d84", do_event = eventtype.keyvalue_changed, do_event_param = new param_info{
id = "44f0f8ca-1566-4aa5-9570-4dfc61051fc5", 
val = "true",
key = "is-screen-hor"
}, event_name = "标记为竖屏" },
new do_event_info { id = "5af4dd02-1d86-4131-9ab6-3a1ef999e3bb", do_event = eventtype.do_animation, do_event_delay = 100, enable = false, do_event_param = new param_info{
id = "a7568735-98ad-40ae-a633-67cb137600fb", 
animation_type = ShaderEffectType.ZoomIn,
animation_dur_millsec = 602,
target_uicode = "page-default"
}  },
new do_event_info { id = "id-idx-loop-intv-subs-6", do_event = eventtype.publish_subscriber, do_event_delay = 5000, do_event_param = new param_info{
id = "889bf8a9-8efa-4190-8505-2efb71fe9801", 
val = "show-idx-img-2"
}  }
}
}
};
// Returns the root with its children and both handler lists attached. Nothing is cached, so each
// call pays to build the whole tree again.
return ee;
}
    }
}
