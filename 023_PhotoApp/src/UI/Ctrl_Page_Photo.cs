/*
 * Builds a declarative tree of conditioned UI events each time a small preview photo arrives from
 * the camera, and hands it to UI_INST.do_events to run. The tree opens with a shared preview
 * refresh and then offers four photo-complete groups, each gated on a condition value "0" to "3"
 * and on "page-pho-going" being "true". The matching group counts and flags the photo, shows it in
 * its thumbnail with fade animations and re-enables the delete buttons. Then, depending on
 * key-value flags, it either clears "pho-by-del-one" or moves on to the next shot. State passes
 * only through key-value entries such as "pho-done-N", "pho-done-count", "pho_continue" and
 * "pho-by-del-one", which the event engine reads and writes. Photos 2 to 4 come from one shared
 * builder, while photo 1 is spelled out inline with the same steps.
 */
namespace PhotoApp.UI
{
    using System;


    using System.Windows;
    using System.Windows.Controls;

    using System.Drawing;
    using System.Drawing.Imaging;

    using System.Runtime.InteropServices;
    using System.Collections.Generic;
    using System.Windows.Threading;

    using Size = System.Windows.Size;
    using PhotoApp.Tool;
    using PhotoApp.Enums;


    /// <summary>
    /// Creating an instance is what connects the page to camera previews. The class has no fields,
    /// so nothing is kept between previews.
    /// </summary>
    public class Ctrl_Page_Photo
    {
        public Ctrl_Page_Photo()
        {
            // The handler takes no arguments, so the photo itself is not passed in. It is picked
            // up later by the capture_pho_last image source in the preview refresh.
            MsgManager.AddActionToSubscriber("camera-capture-pho-small", When_Receive_One_PhotoSmall);
        }

        //当接收到某张照片的小图预览文件名，则根据配置的条件和动作，进行条件判断
        private void When_Receive_One_PhotoSmall()
        {
            // Top-level gate: the group fires only for a camera-capture-pho-small trigger while
            // the "first-time-pho" key-value entry matches "false". When either condition fails,
            // none of the nested refresh or photo-complete groups run.
            condition_event_info info_topmost = new condition_event_info
            {
                id = "977eda35-cc10-49a9-a77a-62ffbaade4e4",
                name = "first-time-pho没有点击过拍照，则不接收图片",
                conditions = [
                    new do_event_conditon { id = "f14f9977-7bad-42a7-8838-cdc2b2f409f4", target_cat = condition_target_cat.Subscriber, subscriber_type = "camera-capture-pho-small" },
                    new do_event_conditon { id = "5e1b35c3-f0c0-4392-b4a5-2ad9ef74e892", target_sysvar = condition_target_sysvar.KeyValueDict, target_val = "false", target_sysvar_param = "first-time-pho" },
                    ],
                events = [
                    new do_event_info
                    {
                        // Its events_after_done list holds the preview refresh first and then one
                        // group per photo slot. Each slot group carries its own conditions, so
                        // which slot reacts depends on those conditions and not on list order.
                        id = "23ce2231-e267-446b-a476-75a5efa0f91a",
                        events_after_done = [
                            Create_Event_UpdatePreviewControl(),
                            //第一张 完成
                            Create_Event_Photo1_Complete(),
                            Create_Event_Photo2_Complete(),
                            Create_Event_Photo3_Complete(),
                            Create_Event_Photo4_Complete()
                        ]
                    }
                ]
            };

            // Wrapped in a one-element list because do_events takes a list of condition groups.
            // The whole tree, including the fresh Guid ids made in the shared builder, is rebuilt
            // on every preview.
            List<condition_event_info> events = [info_topmost];
            UI_INST.do_events(events);
        }

        //拍照完成后对预览图片控件的通用处理
        private condition_event_info Create_Event_UpdatePreviewControl()
        {
            // Holds two events, both with delay 500. The first reloads the last captured photo
            // into each control named in the comma-separated target_uicode. The second runs a
            // nested keyvalue_changed on "pho-tag" with no val set. Neither has conditions, so
            // both run for every preview that passes the top-level gate.
            return new condition_event_info
            {
                id = "cf7bcd54-af87-428d-ad71-2b8dbed9f6bc",
                name = "拍照完成后对预览控件的通用处理",
                events = [
                    new do_event_info { id = "0b31aa5e-1fc0-466b-b443-31ab174876b5", do_event = eventtype.update_img_source, do_event_delay=500, do_event_param = new param_info { id = "5e375e48-08ab-47c7-8c89-e74d142b6de9",
                        val_img_source_type = bg_img_file_type.capture_pho_last, target_uicode = "img-tmplt-init,confirm-video-frame,confirm-pho-0" }, event_name = "延迟更新模板页面原始图像" },
                    new do_event_info { id = "a330faef-6b70-43ca-ab71-2d3c114518a6", do_event_delay=500, events_after_done = [
                        new condition_event_info { id = "24b19df4-12bd-4bb3-9509-1a89d3d1fb23", events = [
                            new do_event_info { id = "77db10e4-de47-4bf6-adba-82d079f242a0", do_event = eventtype.keyvalue_changed, do_event_param = new param_info { id = "ed1dc9ea-9d1b-442b-b12f-15b8c1a414ec", key = "pho-tag" } }
                            ]}
                    ] },
                ],

            };
        }


        //完成第一张图片的拍照
        private condition_event_info Create_Event_Photo1_Complete()
        {
            // Inline form of the builder's steps for condition value "0" and photo 1, using
            // thumbnail real_1_pho_done_1 and image real_1_pho_1. Its ids are fixed throughout,
            // and it sets a 100 delay on the second fade, which the builder does not set.
            return new condition_event_info
            {
                id = "21f2181c-e0f0-45e7-819b-cfdbb74ceadb",
                name = "完成第1张图片的拍照",
                conditions = [new do_event_conditon { id = "635911bd-e363-402e-81aa-21749c1f6962", target_val = "0" },
                                new do_event_conditon { id = "7a1396e8-3d25-433e-baa1-a97088c6aae4", target_sysvar = condition_target_sysvar.KeyValueDict, target_val = "true", target_sysvar_param = "page-pho-going" }
                                ],
                events = [new do_event_info
                {
                    // Synchronous first step. When "pho-done-0" compares Same with "true", a
                    // nested group adds one to "pho-done-count" and writes "true" to "pho-done-0".
                    // After it come the image update, a 301 ms fade on real_1_pho_1 and an 800 ms
                    // fade on the thumbnail and its delete button, both with visible_after_event
                    // set.
                    id = "bb3caed8-6255-4f6a-b1fb-a791ccf2905d",
                    is_asyn = false,
                    events_after_done = [
                    new condition_event_info { id = "bb81d788-a8db-49c8-b784-1cbbd7687b3a",
                        conditions = [ new do_event_conditon { id = "a428d4dc-1f3c-4c04-aa0d-e406c6704cb4", target_sysvar = condition_target_sysvar.KeyValueDict, compare_type = comppare_type.Same, target_val = "true", target_sysvar_param = "pho-done-0" }
                        ], events = [
                            new do_event_info {id="a41b1e7d-1482-4126-90a5-4681735ecaf6", do_event = eventtype.counter_add, is_asyn = false, do_event_param = new param_info { id = "35338587-b7df-4420-b845-5c395cfbe5a9", key = "pho-done-count" }, event_name = "累计拍照数量" },
                            new do_event_info { id = "13fce13d-b28b-437a-a560-a62d21194dcc", do_event = eventtype.keyvalue_changed, is_asyn = false, do_event_param = new param_info { id = "d6508b22-82b0-4cb9-b8bb-4653dbcc4eb2", val = "true", key = "pho-done-0" }, event_name = "标记图1已拍" },
                    ]},

                    ]
                },
                //新拍摄的一张刷新到界面上【界面绑定一组任务】(本轮不考虑补拍的问题)
                //不能直接闪烁 后 处理界面显示与否，不然会导致先闪烁0.2秒再消失
                new do_event_info { id="37078874-c97f-4335-a943-27d3138d16d3", do_event = eventtype.update_img_source, is_asyn=false,do_event_param = new param_info { id = "99990228-5e4d-4b7e-bc7a-0a0324ce5659", target_uicode = "real_1_pho_done_1,real_1_pho_1" } },

                new do_event_info { id="12e6234b-f901-4784-8df8-8e1724e81328", do_event = eventtype.do_animation, do_event_param = new param_info { id = "a88f7456-8c2e-4534-95fd-19209204c9b4", animation_type= ShaderEffectType.Mengpai_Transition_Fade_Hide, animation_dur_millsec=301, visible_after_event = true, target_uicode = "real_1_pho_1" } },
                new do_event_info { id="4b6e482b-6a53-453d-954c-ebf5f9469050", do_event = eventtype.do_animation, do_event_delay = 100,  do_event_param = new param_info { id = "e778534f-7f17-461f-8aba-6ffe68538d70", animation_type= ShaderEffectType.Mengpai_Transition_Fade_Hide, animation_dur_millsec = 800, visible_after_event = true, target_uicode = "real_1_pho_done_1,real_1_pho_done_1_del" } },

                //注意，对于不同的时间偏移，需要设置不同的事件组id
                new do_event_info
                {
                    id = "8255eba7-61b1-4558-8925-23589c99328a",
                    do_event = eventtype.enable_click_true,
                    do_event_delay = 1500,
                    do_event_param = new param_info { id = "06fcb4ad-9d30-498a-bb27-0c8fe0e87816", target_uicode = "real_1_pho_done_1_del,real_1_pho_done_2_del,real_1_pho_done_3_del,real_1_pho_done_4_del" },
                    event_name = "重新启用按钮"
                },

                new do_event_info
                {
                    id = "01ce8071-26be-49bb-a8af-2b4989c4e835",
                    do_event = eventtype.do_event_ref,
                    do_event_delay = 1050,
                    do_event_param = new param_info { id = "2b8dd85c-4a4e-4917-afcf-bcfe49cc677d", target_uicode = "page-pho-main", ref_event_name =  "do_events_1" },
                    event_name = "按钮显隐判断"
                },

                //特殊：当前是由手动删除后拍摄的一张，补充式拍摄，本张后认为已拍摄完成，并且不属于最后一张
                new do_event_info
                {
                    id = "b56ebd21-0e99-420c-a2a9-4e1d09158ad2",
                    do_event_delay = 1050,
                    events_after_done = [
                        new condition_event_info
                        {
                            // Runs at delay 1050, alongside the "do_events_1" reference on
                            // page-pho-main. Only when "pho_continue" and "pho-by-del-one" are
                            // both "true" and "aitask-target-pho-count-sum" compares Same with "1"
                            // does it write "false" back to "pho-by-del-one".
                            id = "99eaae74-c36d-4f72-91c4-c358f975fcc9",
                            conditions = [new do_event_conditon { id = "1f2d88c4-ef85-4b6d-a16f-6d964f31a5b1", name = "自动模式下，手动删除了某张后，重新补拍单张后，显示 重新拍照 按钮",target_sysvar = condition_target_sysvar.KeyValueDict, target_val = "true", target_sysvar_param = "pho_continue" },
                                new do_event_conditon { id = "9141a8ce-39fd-410f-b571-509686974afb", target_sysvar = condition_target_sysvar.KeyValueDict, target_val = "true",  target_sysvar_param = "pho-by-del-one" },
                                new do_event_conditon { id = "699b11e7-2e12-4606-bbb4-214f874f091e", target_sysvar = condition_target_sysvar.KeyValueDict, compare_type = comppare_type.Same, target_val = "1",  target_sysvar_param = "aitask-target-pho-count-sum" }],
                            events = [new do_event_info
                            {
                                // The flag reset is the only effect of this branch; it neither
                                // counts nor triggers another shot.
                                id = "895343d6-410b-4abf-851f-de87cf6f9c81",
                                do_event = eventtype.keyvalue_changed,
                                do_event_param = new param_info { id= "6be2fe82-a228-4ffa-a21c-706ac00f52bd", val = "false", key = "pho-by-del-one" }
                            },
                            ]
                        }
                    ],
                    event_name = "如果符合当前的最后一张，则执行：特殊：当前是由手动删除后拍摄的一张，补充式拍摄，本张后认为已拍摄完成，并且不属于最后一张"
                },

                //如果不符合当前的最后一张，则继续拍照
                new do_event_info
                {
                    id = "id-ev-auto-pho-2",
                    do_event_delay = 1550,
                    events_after_done = [
                        new condition_event_info
                        {
                            // Runs at delay 1550, after the delete buttons are re-enabled at 1500.
                            // When "aitask-target-pho-count-sum" compares Smaller against "1" and
                            // "pho_continue" is "true", it first runs the "set-next-pho-idx"
                            // extension synchronously, which has its own 1550 delay. It then
                            // references "do_events_1" on real_1_pho to take the next shot.
                            id = "b572c0f4-40be-48f0-bfd6-87f8e11fd5ca",
                            conditions = [new do_event_conditon { id = "9e9c7f9f-762c-44a3-8b23-3c1f7be1c460", target_sysvar = condition_target_sysvar.KeyValueDict, compare_type = comppare_type.Smaller, target_val = "1",  target_sysvar_param = "aitask-target-pho-count-sum" },
                                new do_event_conditon { id = "d42cb7d0-62a0-4971-ae43-2ec415b34bee", target_sysvar = condition_target_sysvar.KeyValueDict, target_val = "true", target_sysvar_param = "pho_continue" }],
                            events = [
                                new do_event_info { id = "536032b1-01e6-4d97-a1c4-8a1a05f77948", do_event = eventtype.event_ext, do_event_delay = 1550, is_asyn=false, event_ext_name = "set-next-pho-idx" },
                                new do_event_info
                                {
                                    id = "1c237740-ea54-4041-b5b7-3205d45055da",
                                    do_event = eventtype.do_event_ref,
                                    do_event_param = new param_info { id = "dcf35ec8-dc56-4479-b073-4172ad3eb2be", target_uicode = "real_1_pho", ref_event_name =  "do_events_1" },
                                    event_name = "继续拍摄下一张"
                                },
                            ]
                        }
                    ],
                    event_name = "如果不符合当前的最后一张，则继续拍照"
                },
            ]
            };
        }

        //完成第2张图片的拍照
        private condition_event_info Create_Event_Photo2_Complete()
        {
            // Worked example: doneKey "1" and photoNum "2" make the builder check and set
            // "pho-done-1" and update real_1_pho_done_2 and real_1_pho_2. It then fades
            // real_1_pho_2, then real_1_pho_done_2 together with real_1_pho_done_2_del, and names
            // the flag event "标记图2已拍".
            return new condition_event_info
            {
                id = "46641286-59d0-483f-a6c9-d6e3fe6555ee",
                name = "完成第2张图片的拍照",
                conditions = [new do_event_conditon { id = "d854fc0d-de8c-4192-9151-f041d97c45db", target_val = "1" },
                                new do_event_conditon { id = "df85f9bf-2196-47bb-950c-18c1179814a6", target_sysvar = condition_target_sysvar.KeyValueDict, target_val = "true", target_sysvar_param = "page-pho-going" }
                                ],
                events = Create_PhotoComplete_Events("1", "2", 
                    "8bb4c6ca-c4c3-4c7b-81cf-37fd97fda383", "39f08924-0494-4650-9262-41debd6ea43d", "a9010169-3182-4b77-a628-3c73ecc45c02", 
                    "8e5cdd69-623c-4c4f-a516-280fa2d6c2ae", "5652e4e8-ebbd-4856-8137-f2844583fd8c", "67d1b84c-77ad-4ae0-8179-839a2c4adf2a", 
                    "54a4ecb5-2529-40f3-9b20-b4a90fd6a261", "7b67b5a2-c040-49c8-a783-800e333cf278", "4e7e549d-d831-4f02-9ed7-715db9b49640")
            };
        }

        //完成第3张图片的拍照
        private condition_event_info Create_Event_Photo3_Complete()
        {
            // Same shape one slot on: condition value "2", builder key "pho-done-2" and controls
            // suffixed 3. The nine ids passed here are fixed readable strings, not GUIDs.
            return new condition_event_info
            {
                id = "9fac2dd8-c1e0-4bd5-bb24-92afc3e7fa43",
                name = "完成第3张图片的拍照",
                conditions = [new do_event_conditon { id = "c40e62b2-b1b5-43b6-bf2c-aa4ed02a1f5a", target_val = "2" },
                                new do_event_conditon { id = "d5d1f9eb-5890-4a3a-92bf-2e9f6f50ace2", target_sysvar = condition_target_sysvar.KeyValueDict, target_val = "true", target_sysvar_param = "page-pho-going" }
                                ],
                events = Create_PhotoComplete_Events("2", "3", 
                    "guid-p3-1", "guid-p3-2", "guid-p3-3", 
                    "guid-p3-4", "guid-p3-5", "guid-p3-6", 
                    "guid-p3-7", "guid-p3-8", "guid-p3-9")
            };
        }

        //完成第4张图片的拍照
        private condition_event_info Create_Event_Photo4_Complete()
        {
            // Last slot: condition value "3", key "pho-done-3" and controls suffixed 4.
            // real_1_pho_done_4_del is also the last of the four delete buttons that every slot
            // re-enables.
            return new condition_event_info
            {
                id = "e8f2b14a-4c29-4d8e-98b7-5f1e9d3c8a7b",
                name = "完成第4张图片的拍照",
                conditions = [new do_event_conditon { id = "a7c3e9f1-2d4b-4e8c-9a5f-1b3d7e6c8a9b", target_val = "3" },
                                new do_event_conditon { id = "f1e2d3c4-b5a6-4d8e-9c7f-1a2b3c4d5e6f", target_sysvar = condition_target_sysvar.KeyValueDict, target_val = "true", target_sysvar_param = "page-pho-going" }
                                ],
                events = Create_PhotoComplete_Events("3", "4", 
                    "guid-p4-1", "guid-p4-2", "guid-p4-3", 
                    "guid-p4-4", "guid-p4-5", "guid-p4-6", 
                    "guid-p4-7", "guid-p4-8", "guid-p4-9")
            };
        }

        //通用的拍照完成事件创建方法
        private List<do_event_info> Create_PhotoComplete_Events(string doneKey, string photoNum, 
            string guid1, string guid2, string guid3, string guid4, string guid5,
            string guid6, string guid7, string guid8, string guid9)
        {
            // doneKey is the zero-based flag suffix and photoNum the one-based control suffix; in
            // every shown caller they are one apart. The list holds eight events in this order:
            // the count-and-flag group, the image update, the 301 ms and 800 ms fades, the
            // delete-button re-enable at 1500, the visibility reference at 1050, the retake reset
            // at 1050 and the continue step at 1550. The caller's nine ids are fixed per slot.
            // Every other id is a new Guid on each call, so those ids change each time a preview
            // rebuilds the tree.
            List<do_event_info> events = [
                new do_event_info
                {
                    // guid1 is the id of the outer synchronous event, whose only work is the
                    // nested condition group.
                    id = guid1,
                    is_asyn = false,
                    events_after_done = [
                        new condition_event_info
                        {
                            // guid2 and guid3 identify the nested group and its single condition.
                            id = guid2,
                            conditions = [
                                new do_event_conditon 
                                { 
                                    // Compares "pho-done-" + doneKey Same with "true", for example
                                    // "pho-done-1" for photo 2. The two events below run only when
                                    // this holds.
                                    id = guid3, 
                                    target_sysvar = condition_target_sysvar.KeyValueDict, 
                                    compare_type = comppare_type.Same, 
                                    target_val = "true", 
                                    target_sysvar_param = "pho-done-" + doneKey 
                                }
                            ],
                            events = [
                                new do_event_info 
                                { 
                                    // guid4 and guid5 fix the ids of the count step and the flag
                                    // write. The ids of their param objects are new on each call.
                                    id = guid4,
                                    do_event = eventtype.counter_add, 
                                    is_asyn = false, 
                                    do_event_param = new param_info { id = Guid.NewGuid().ToString(), key = "pho-done-count" }, 
                                    event_name = "累计拍照数量" 
                                },
                                new do_event_info 
                                { 
                                    id = guid5,
                                    do_event = eventtype.keyvalue_changed, 
                                    is_asyn = false, 
                                    do_event_param = new param_info { id = Guid.NewGuid().ToString(), val = "true", key = "pho-done-" + doneKey }, 
                                    event_name = "标记图" + photoNum + "已拍" 
                                }
                            ]
                        }
                    ]
                },

                new do_event_info 
                { 
                    id = guid6,
                    do_event = eventtype.update_img_source, 
                    is_asyn = false,
                    do_event_param = new param_info { id = Guid.NewGuid().ToString(), target_uicode = "real_1_pho_done_" + photoNum + ",real_1_pho_" + photoNum }
                },

                new do_event_info 
                { 
                    id = guid7,
                    do_event = eventtype.do_animation, 
                    do_event_param = new param_info 
                    { 
                        id = Guid.NewGuid().ToString(),
                        animation_type = ShaderEffectType.Mengpai_Transition_Fade_Hide, 
                        animation_dur_millsec = 301, 
                        visible_after_event = true, 
                        target_uicode = "real_1_pho_" + photoNum 
                    } 
                },

                new do_event_info 
                { 
                    id = guid8,
                    do_event = eventtype.do_animation, 
                    do_event_param = new param_info 
                    { 
                        id = Guid.NewGuid().ToString(),
                        animation_type = ShaderEffectType.Mengpai_Transition_Fade_Hide, 
                        animation_dur_millsec = 800, 
                        visible_after_event = true, 
                        target_uicode = "real_1_pho_done_" + photoNum + ",real_1_pho_done_" + photoNum + "_del" 
                    } 
                },

                new do_event_info
                {
                    id = Guid.NewGuid().ToString(),
                    do_event = eventtype.enable_click_true,
                    do_event_delay = 1500,
                    do_event_param = new param_info 
                    { 
                        id = Guid.NewGuid().ToString(),
                        target_uicode = "real_1_pho_done_1_del,real_1_pho_done_2_del,real_1_pho_done_3_del,real_1_pho_done_4_del" 
                    },
                    event_name = "重新启用按钮"
                },

                new do_event_info
                {
                    id = guid9,
                    do_event = eventtype.do_event_ref,
                    do_event_delay = 1050,
                    do_event_param = new param_info 
                    { 
                        id = Guid.NewGuid().ToString(),
                        target_uicode = "page-pho-main", 
                        ref_event_name = "do_events_1" 
                    },
                    event_name = "按钮显隐判断"
                },

                new do_event_info
                {
                    id = Guid.NewGuid().ToString(),
                    do_event_delay = 1050,
                    events_after_done = [
                        new condition_event_info
                        {
                            // Same three conditions as the inline photo-1 version: "pho_continue"
                            // and "pho-by-del-one" both "true" and "aitask-target-pho-count-sum"
                            // Same as "1". When all three hold, the event below writes "false" to
                            // "pho-by-del-one".
                            id = Guid.NewGuid().ToString(),
                            conditions = [
                                new do_event_conditon { id = Guid.NewGuid().ToString(), name = "自动模式下，手动删除了某张后，重新补拍单张后，显示 重新拍照 按钮", target_sysvar = condition_target_sysvar.KeyValueDict, target_val = "true", target_sysvar_param = "pho_continue" },
                                new do_event_conditon { id = Guid.NewGuid().ToString(), target_sysvar = condition_target_sysvar.KeyValueDict, target_val = "true", target_sysvar_param = "pho-by-del-one" },
                                new do_event_conditon { id = Guid.NewGuid().ToString(), target_sysvar = condition_target_sysvar.KeyValueDict, compare_type = comppare_type.Same, target_val = "1", target_sysvar_param = "aitask-target-pho-count-sum" }
                            ],
                            events = [
                                new do_event_info
                                {
                                    id = Guid.NewGuid().ToString(),
                                    do_event = eventtype.keyvalue_changed,
                                    do_event_param = new param_info { id = Guid.NewGuid().ToString(), val = "false", key = "pho-by-del-one" }
                                }
                            ]
                        }
                    ],
                    event_name = "如果符合当前的最后一张，则执行：特殊：当前是由手动删除后拍摄的一张，补充式拍摄，本张后认为已拍摄完成，并且不属于最后一张"
                },

                new do_event_info
                {
                    id = Guid.NewGuid().ToString(),
                    do_event_delay = 1550,
                    events_after_done = [
                        new condition_event_info
                        {
                            // Continue branch: "aitask-target-pho-count-sum" compares Smaller
                            // against "1" and "pho_continue" is "true". At 1550 it has the largest
                            // delay in the list.
                            id = Guid.NewGuid().ToString(),
                            conditions = [
                                new do_event_conditon { id = Guid.NewGuid().ToString(), target_sysvar = condition_target_sysvar.KeyValueDict, compare_type = comppare_type.Smaller, target_val = "1", target_sysvar_param = "aitask-target-pho-count-sum" },
                                new do_event_conditon { id = Guid.NewGuid().ToString(), target_sysvar = condition_target_sysvar.KeyValueDict, target_val = "true", target_sysvar_param = "pho_continue" }
                            ],
                            events = [
                                new do_event_info 
                                { 
                                    // Marked is_asyn = false and listed ahead of the "do_events_1"
                                    // reference on real_1_pho, so the next photo index is set
                                    // before the next shot is referenced.
                                    id = Guid.NewGuid().ToString(),
                                    do_event = eventtype.event_ext, 
                                    do_event_delay = 1550, 
                                    is_asyn = false, 
                                    event_ext_name = "set-next-pho-idx" 
                                },
                                new do_event_info
                                {
                                    id = Guid.NewGuid().ToString(),
                                    do_event = eventtype.do_event_ref,
                                    do_event_param = new param_info
                                    {
                                        id = Guid.NewGuid().ToString(),
                                        target_uicode = "real_1_pho",
                                        ref_event_name = "do_events_1"
                                    },
                                    event_name = "继续拍摄下一张"
                                }
                            ]
                        }
                    ],
                    event_name = "如果不符合当前的最后一张，则继续拍照"
                }
            ];

            // A new list is built on each call, so the slots never share event objects.
            return events;
        }
    }
}
