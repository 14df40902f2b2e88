/*
 * Builds the declarative tree for the photo-type selection screen and returns it without showing
 * it. Layout is nested uiitem_base nodes. Behaviour is lists of condition_event_info holding
 * do_event_info steps, and these reach other nodes by literal uicode strings and by list names
 * such as do_events_1 or events_after_click. On load the page starts a 60-second countdown, slides
 * itself in and clears any earlier selection. Clicking an item selects it and then confirms it by
 * opening the comic-style page. The home button, the home fast key and the countdown timeout all
 * run one shared go-home sequence.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;
using VerticalAlignment = System.VerticalAlignment;
using Stretch = System.Stretch;

namespace PhotoApp.View {
    /// <summary>
    /// GetPage is the class's one member and there are no fields, so every call builds a new tree
    /// from scratch. The caller receives only the root node and decides when to attach and show it.
    /// </summary>
    public class H_Page_PhoType {

        //拍照类型拍摄类型页

        public System.uiitem_base GetPage() {

            // vc_ani_time is a duration in milliseconds, passed as animation_dur_millsec in
            // exactly two places: the slide-in started from events_after_loaded and the fade-out
            // run by the home button. Changing it retimes both entry and exit. The home sequence
            // starts its fade after a 200 ms delay, so the hide that follows comes no earlier than
            // 200 + 801 = 1001 ms after the tap.
            var vc_ani_time = 801;
            // Root node. Its uicode ai1-page_slt_pho_type is repeated as a literal in several
            // places: the fast-key conditions, the do_event_ref in events_after_loaded, and the
            // home button's fade and hide steps. Renaming it means changing every one of those
            // strings. visible starts false, and the node becomes visible through the
            // animation_local step in events_after_loaded, which sets visible_after_event to true.
            System.uiitem_base ui_page = new System.uiitem_base() {
                id = "cac0b9e2-f747-41fa-b003-dc46303cb87f",
                uicode = "ai1-page_slt_pho_type",
                uiname = "选择拍照模式",
                visible = false,
                fit_to_screen_scl = true,

                ele_childs = new List<uiitem_base>() {

                       new System.uiitem_base(){
                           // The first two children come first in the list, so they lie beneath
                           // the rest. One is a solid-colour BG_Container mask stretched with
                           // Fill. The other is photype_bg, an Img using UniformToFill with no
                           // file_path set in this method. Both use fit_to_screen_scl like the
                           // root, so they scale to the screen rather than to the fixed 1920×1080
                           // canvas that holds the other content.
                           id ="84621faf-6089-4cc8-bab5-af814c7e19af",
                           uicode="pure-mask-photype",//遮罩底
                           layer_type = System.layertype.BG_Container,
                           stretch = Stretch.Fill,
                           fit_to_screen_scl=true,
                            bg_color = "255,226,226,226",
                       },


                       new System.uiitem_base(){
                           id ="88209743-fd0d-4c93-ad85-cf269eda808d",
                           uicode="photype_bg",
                           layer_type = System.layertype.Img,
                           stretch = Stretch.UniformToFill,
                           fit_to_screen_scl=true,
                       },



                        new System.uiitem_base(){
                            id ="44b3eac0-4b6b-4f99-bcb2-1ebd17c55e7e",
                            uicode="3f48a537-78e0-4055-927c-ff3c2726491e",
                            enable_viewbox_corner=true,
                            horizontalAlignment = System.HorizontalAlignment.Center, verticalAlignment = VerticalAlignment.Center,
                            width = 1920, height = 1080,
                            enable_align_correct=true,

                            ele_childs=new List<uiitem_base>(){

                                //功能区//
                                new System.uiitem_base(){
                                    // These nodes sit inside the 1920×1080 container centred on
                                    // screen, so their left and top values are canvas coordinates.
                                    // This first Img covers the whole canvas with none.png. The
                                    // title Img after the logo is centred by its numbers: left 780
                                    // plus half of its 356 width gives 958, about half of 1920.
                                    // The close button, the page counter and the home button
                                    // further down also use this coordinate space.
                                    id ="dac78060-8be0-4250-9a91-094bd942a69a",
                                    uicode="92373432-ace4-455f-8def-296966aa9110",
                                    uiname="功能背景", layer_type = System.layertype.Img, width=1920, height=1080,
                                    stretch = Stretch.UniformToFill,
                                    file_path ="solu_assets\\screen-hor\\none.png",
                                },



                                new System.uiitem_base(){
                                    id ="082f1223-7100-4e59-9472-b2e78dd821c6",
                                    uicode="img-lg-photype",
                                    uiname="logo", layer_type = System.layertype.Img,
                                    width=306, height=63,
                                    left = 30, top = 30,
                                    bitmap_caling_mode = bitmap_caling_mode.Fant,
                                    file_path ="solu_assets\\screen-hor\\dalmero-hor.png",
                                },
                                  new System.uiitem_base(){
                                    id ="238e6e45-2742-469a-89ee-61faaec9fab6",
                                    uicode="img-title-photype",
                                    uiname="顶部title图片", layer_type = System.layertype.Img,
                                    width=356, height=128,
                                    left = 780, top = 40,
                                    bitmap_caling_mode = bitmap_caling_mode.Fant,
                                    file_path ="solu_assets\\screen-hor\\title-pho-type.png",
                                },

                                  new System.uiitem_base(){
                                    id ="c3ca7ff0-438b-4359-96ce-a96baf7bb91a",
                                    uicode="photype_group_1",
                                    uiname="组-女生", layer_type = System.layertype.Ext,
                                    clip_to_bounds = false,
                                    ext_1="UC_BG_List",
                                    ext_2="single-row-offset-v:-0;item-count-per-row:3;row-height-pct:0.48;item-ver-align:top;item-margin:100,0;disable-scroll;",

                                    width=1720, height=950 ,
                                    left = 100, top = 180,

                                    ele_childs= new List<uiitem_base>() {
                                        new System.uiitem_base(){
                                            // Item template inside photype_group_1, a list element
                                            // chosen by ext_1 UC_BG_List and configured by the
                                            // semicolon-separated key:value pairs in ext_2, such
                                            // as three items per row. This method leaves bracketed
                                            // tokens like [photype], [groupno] and [itemno] as
                                            // literal text. The same token pattern appears in the
                                            // children's uicodes and in this item's own event
                                            // targets, so once the tokens are replaced
                                            // consistently, every event refers back to the same
                                            // item. The 430×450 box matches its children: the
                                            // title Img starts at top 220 and is 230 high, ending
                                            // at 450.
                                            id ="7ad27f47-4b5b-41bf-9ab8-f6eb4a3f5ae9",
                                            uicode="container-photype-slt-[photype]-[groupno]-[itemno]",
                                            uiname="组-[photype]-[groupno]-[itemno]",
                                            enable_viewbox_corner=true,
                                            clip_to_bounds = false,

                                            width=430, height=450,
                                            enable_btnstyle=true,
                                            count_down_reverse = true,
                                            count_down_inner_margin="30,26,25,15",
                                            events_after_click=new List<condition_event_info>(){
                                                new condition_event_info(){
                                                    // A click runs four steps in order. First it
                                                    // disables clicking on this item. A second step
                                                    // re-enables it after do_event_delay 500. It then
                                                    // runs do_events_2 (select) and do_events_1
                                                    // (confirm) through do_event_ref. The select list is
                                                    // referenced first because it writes curr_photype,
                                                    // and the confirm list's slt-one-photype step
                                                    // declares in its event_name that it must follow
                                                    // that keyvalue_changed. Swapping these two refs
                                                    // would break that order.
                                                    id="2fd548e7-d1d0-4dab-930f-52e5dbf7bed5",
                                                    events=new List<do_event_info>(){

                                                         new do_event_info(){
                                                            // Disabling comes first and is marked is_asyn=false,
                                                            // so a repeated tap during the next 500 ms hits an
                                                            // item whose click is off instead of starting select
                                                            // and confirm a second time. Both the disable and
                                                            // the delayed enable target the item's own
                                                            // token-built uicode, so every copy guards only
                                                            // itself.
                                                            id="14aec54c-7015-4022-ad39-270bce9f242f",
                                                            do_event=eventtype.enable_click_false,is_asyn=false,
                                                            do_event_param= new param_info(){
                                                                id= "a4104e52-3aca-4bf1-8819-a829f3256a7c",
                                                                target_uicode="container-photype-slt-[photype]-[groupno]-[itemno]"
                                                            },
                                                            event_name="禁止点击多次"
                                                        },
                                                         new do_event_info(){
                                                            id="a02b0b16-87e4-4c5d-bfc3-19f2ab516bda",
                                                            do_event=eventtype.enable_click_true,do_event_delay=500,
                                                            do_event_param= new param_info(){
                                                                id= "f4241ddc-600f-4418-ae5e-db7e22b7db5d",
                                                                target_uicode="container-photype-slt-[photype]-[groupno]-[itemno]"
                                                            }
                                                        },
                                                        new do_event_info(){
                                                            id="95ca0e4e-57f3-48bb-a3de-6f17575f7fc4",
                                                            do_event=eventtype.do_event_ref,is_asyn=false,
                                                            do_event_param= new param_info(){
                                                                id= "1b285a94-ed69-42b8-8902-fd51ab1dd5aa",
                                                                target_uicode="container-photype-slt-[photype]-[groupno]-[itemno]",
                                                                ref_event_name="do_events_2",
                                                            }
                                                        },
                                                        new do_event_info(){
                                                            id="4607b931-8974-49ec-b0b2-7e8f7f85a4da",
                                                            do_event=eventtype.do_event_ref,is_asyn=false,
                                                            do_event_param= new param_info(){
                                                                id= "3d4664bf-f4a7-422b-882f-c7b19fc39e93",
                                                                target_uicode="container-photype-slt-[photype]-[groupno]-[itemno]",
                                                                ref_event_name="do_events_1",
                                                            }
                                                        }
                                                    },
                                                }
                                            },

                                             ele_childs=new List<uiitem_base>(){
                                                  new uiitem_base(){
                                                      // Children draw in list order. bg-container-… starts
                                                      // hidden and acts as the selection highlight:
                                                      // do_events_2 stops the highlight animations and
                                                      // fade-shows this one with visible_after_event true.
                                                      // fit_to_parent_scl_top=-30 extends it 30 above the
                                                      // item. Next comes the animated Gif, whose file_path
                                                      // is a bracketed token and which is inset from the
                                                      // parent by 80 left, 110 right and 155 bottom. After
                                                      // it come the title Img and a BG_Container sized
                                                      // 430×230 and scaled to the parent.
                                                      id ="7da352f7-7b90-47b2-9ec6-1100c8b7058b",
                                                      uicode="bg-container-photype-slt-[photype]-[groupno]-[itemno]",
                                                      visible=false, layer_type=System.layertype.Img,stretch=Stretch.Fill,
                                                      fit_to_parent_scl=true, fit_to_parent_scl_top=-30,
                                                      file_path="solu_assets\\common\\bg-hv.png",
                                                  },
                                                 new uiitem_base(){
                                                      id ="8467033f-0068-4f14-9f8b-24faaa73f953",
                                                      uicode="img-demo-[photype]-[groupno]-[itemno]-photype",
                                                      uiname="动态图", layer_type=System.layertype.Gif,
                                                      width=430, height=250,
                                                      fit_to_parent_scl=true,fit_to_parent_scl_left=80,fit_to_parent_scl_right=110,fit_to_parent_scl_bottom=155,
                                                      bitmap_caling_mode = bitmap_caling_mode.Fant,
                                                      file_path="[demo-img-file-path]",
                                                      count_down_reverse = true,
                                                      count_down_inner_margin="30,26,25,15",
                                                  },
                                                new uiitem_base(){
                                                    id ="0e52be51-7e7f-46dc-ac58-15aa536504fb",
                                                    uicode="img-demo-[photype]-[groupno]-[itemno]-photype-title",
                                                    uiname="底座标题", layer_type=System.layertype.Img, width=430, height=230,top=220,
                                                    fit_to_parent_scl=true,fit_to_parent_scl_left=10,fit_to_parent_scl_top=220,fit_to_parent_scl_right=10,
                                                    bitmap_caling_mode = bitmap_caling_mode.Fant,
                                                    file_path="[demo-img-file-path-title]",
                                                      count_down_reverse = true,
                                                      count_down_inner_margin="30,26,25,15",
                                                },
                                                new uiitem_base(){
                                                      id ="b8ba8a53-b281-4882-bb29-e1af5d379b82",
                                                      uicode="8863f6d0-ecef-46cf-9204-626d4a89cbb7",
                                                      uiname="触摸事件层", layer_type=System.layertype.BG_Container,
                                                      width=430, height=230,
                                                      fit_to_parent_scl=true,
                                                      bg_color = "0,0,0,0",
                                                }


                                             },

                                             do_events_1 = new List<condition_event_info>(){
                                                new condition_event_info(){
                                                    // Confirm list for one item, run in this order. It
                                                    // stops the demo Gifs, fires the slt-one-photype
                                                    // extension, adds the comic-style page, and then
                                                    // fires curr-page-code-change. The add_page step's
                                                    // events_after_done checks the second-screen switch
                                                    // and may add the matching s2- page. The confirm
                                                    // fast key runs this same list through a container
                                                    // uicode built from {key:curr_photype_global}.
                                                    id="cbd5a124-caa4-45ff-b7d4-45ec61616fa8",
                                                    name="确认拍照类型",
                                                    events=new List<do_event_info>(){
                                                         new do_event_info(){
                                                            // The target is one comma-separated string naming
                                                            // seven demo Gif uicodes. Photype and group are
                                                            // fixed at 1, and item numbers run from 1 to 7. It
                                                            // is written out rather than built from the tokens,
                                                            // so a demo Gif whose uicode is not in this string
                                                            // is not stopped here.
                                                            id="3b00a593-9d8c-4244-898c-e739b07ced8e",
                                                            do_event=eventtype.gif_stop,is_asyn=false,
                                                            do_event_param= new param_info(){
                                                                id= "11a549ae-c584-4320-9c27-98182bf40b47",
                                                                target_uicode="img-demo-1-1-1-photype,img-demo-1-1-2-photype,img-demo-1-1-3-photype,img-demo-1-1-4-photype,img-demo-1-1-5-photype,img-demo-1-1-6-photype,img-demo-1-1-7-photype"
                                                            },event_name="停止gif播放"
                                                        },
                                                        new do_event_info(){
                                                            id="57ac70b3-722c-455d-b4e6-b2fa797c8682",
                                                            do_event=eventtype.event_ext,is_asyn=false,
                                                            event_name="一定要在上面keyvalue_changed事件的后面",
                                                            event_ext_name="slt-one-photype"
                                                        },
                                                         new do_event_info(){
                                                            id="id-after-slt-one-photype-goto-page-[itemno]-1",
                                                            do_event=eventtype.add_page,is_asyn=false,
                                                            do_event_param= new param_info(){
                                                                id= "b977e6d6-cb2c-498c-b6ea-8f792813e460",
                                                                target_uicode="ai1-page_slt_comic_style",
                                                            },
                                                            events_after_done=new List<condition_event_info>(){
                                                                new condition_event_info(){
                                                                           // This block runs only after add_page reports done,
                                                                           // and only when its condition holds. Otherwise the
                                                                           // confirm leaves just the main-screen comic-style
                                                                           // page added.
                                                                           id="85aa2bf9-46d3-4231-b967-e3ddc03002bd",
                                                                           name="条件性执行：启用副屏 ",
                                                                            conditions=new List<do_event_conditon>(){
                                                                                 new do_event_conditon(){
                                                                                      // Compares the key-value dictionary entry
                                                                                      // enable-screen2 with the string "true". It uses the
                                                                                      // default compare_type, unlike the fast-key checks
                                                                                      // further down, which set SameNot explicitly.
                                                                                      id="831c86b5-5cdb-4a40-809f-e2ff2034b536",
                                                                                      target_sysvar=condition_target_sysvar.KeyValueDict,
                                                                                      target_sysvar_param="enable-screen2",
                                                                                      target_val="true",
                                                                                 },
                                                                            },
                                                                            events=new List<do_event_info>(){
                                                                                  new do_event_info(){
                                                                                       // Adds s2-ai1-page_slt_comic_style 100 ms after the
                                                                                       // condition passes. The home button applies the same
                                                                                       // enable-screen2 check to run
                                                                                       // s2-code-gohome-photype, so the second screen is
                                                                                       // opened on confirm and sent home on home under the
                                                                                       // same switch.
                                                                                       id="59a52cca-5d6a-44c4-8b1a-86dc4b6900fe",
                                                                                       do_event_delay=100,
                                                                                        do_event=eventtype.add_page,
                                                                                        do_event_param= new param_info(){
                                                                                              id= "f746a224-85c5-4b5a-9970-0837594d54fa",
                                                                                              target_uicode="s2-ai1-page_slt_comic_style",
                                                                                          },
                                                                                  },
                                                                            }
                                                                }
                                                            },
                                                            event_name="一定要在上面event_ext事件的后面"
                                                        },
                                                        new do_event_info(){
                                                            id="5df538f1-fd01-4bbe-a66e-e442bb0a1fa0",
                                                            do_event=eventtype.event_ext,
                                                            event_ext_name= "curr-page-code-change"
                                                        }
                                                    }
                                                },
                                            },

                                             do_events_2 = new List<condition_event_info>(){
                                                new condition_event_info(){
                                                    // Select list. It records the chosen type under
                                                    // curr_photype from the [curr_photype] token, stops
                                                    // the highlight animations on the seven listed
                                                    // bg-container uicodes, and then fade-shows this
                                                    // item's own highlight. The stop comes before the
                                                    // show, so a highlight already running on another of
                                                    // those seven items is halted before the new one
                                                    // appears.
                                                    id="182b9b23-b62c-46d4-af63-594622b78bbe",
                                                    name="选中一个分类",
                                                    events=new List<do_event_info>(){
                                                        new do_event_info(){
                                                            // Writes curr_photype into the shared key-value
                                                            // dictionary. A SameNot condition on the confirm
                                                            // fast key checks it, and the page-level do_events_1
                                                            // reset clears it by sending keyvalue_changed with
                                                            // no val.
                                                            id="2e7a6b2b-1525-4d5d-a7a0-e9ea57fa08cc",
                                                            do_event=eventtype.keyvalue_changed,is_asyn=false,
                                                            do_event_param= new param_info(){
                                                                id= "674a8ba0-7201-45de-a84a-36b4c0ddd87f",
                                                                name="选中当前拍照类型",
                                                                key="curr_photype",
                                                                val="[curr_photype]",
                                                            }
                                                        },
                                                        new do_event_info(){
                                                            id="4d9b0382-0ddb-4579-91d7-ee0577564b41",
                                                            do_event=eventtype.stop_animation,is_asyn=false,
                                                            do_event_param= new param_info(){
                                                                id= "1f5c708e-251e-48fb-98ef-153c56908b8f",
                                                                target_uicode="bg-container-photype-slt-1-1-1,bg-container-photype-slt-1-1-2,bg-container-photype-slt-1-1-3,bg-container-photype-slt-1-1-4,bg-container-photype-slt-1-1-5,bg-container-photype-slt-1-1-6,bg-container-photype-slt-1-1-7,"
                                                            }
                                                        },
                                                        new do_event_info(){
                                                            id="a9aa5bfe-7b6b-4e3e-b81e-e1c6c9e466a4",
                                                            do_event=eventtype.do_animation,
                                                            do_event_param= new param_info(){
                                                                id= "af70e357-b5c2-4158-8565-19ac9fdbb2f9",
                                                                animation_type=ShaderEffectType.Mengpai_Transition_Fade_Show, visible_after_event=true,
                                                                target_uicode="bg-container-photype-slt-[photype]-[groupno]-[itemno]"
                                                            }
                                                        },
                                                    }
                                                },
                                            },


                                        }
                                    },


                               },



                               new System.uiitem_base(){
                                    id ="04e1615f-668a-47c0-9d53-0b2246ae0545",
                                    uicode="ai1-page_to_print-aistyle-close-photype",
                                    uiname="关闭", layer_type = System.layertype.BG_Container, width=55, height=55,
                                    left = 649, top = 9,
                                    bg_color = "1,255,0,0",
                                    events_after_click=new List<condition_event_info>(){
                                        new condition_event_info(){
                                            // Close button: a 55×55 BG_Container at canvas
                                            // position 649,9. Its click restarts the page
                                            // countdown and fires curr-page-code-change. It then
                                            // fades ai1-page_slt_comic_style with
                                            // visible_after_event false and animation_viewold_code
                                            // page-default, and hides that page once the animation
                                            // is done.
                                            id="27a83fdc-5794-4c5c-9253-fb62c1a0a9bc",
                                            events=new List<do_event_info>(){
                                                new do_event_info(){
                                                    // pagecountdown_start is given no do_event_param
                                                    // here, unlike the call in events_after_loaded,
                                                    // which names page-counter-photype as its target.
                                                    id="b1ea0b42-fcc2-4f89-abe0-83dc05ee8ec7",
                                                    do_event=eventtype.pagecountdown_start,
                                                },

                                               new do_event_info(){
                                                  id="b3db3a38-6871-4f94-b358-e940a417c1f4",
                                                  do_event=eventtype.event_ext,
                                                 event_ext_name= "curr-page-code-change"
                                                },

                                                new do_event_info(){
                                                    id="f97af958-5e71-48fc-a37b-e06018eae82e",
                                                    do_event=eventtype.do_animation,
                                                    do_event_param=new param_info(){
                                                        id="7b0074c1-7a68-4abd-a73a-6f5fb9b6c32e",
                                                        animation_type=ShaderEffectType.Mengpai_Transition_Fade_Show, visible_after_event=false,target_uicode="ai1-page_slt_comic_style",
                                                        animation_viewold_code="page-default",
                                                    },

                                                     events_after_done=new List<condition_event_info>(){
                                                        new condition_event_info(){
                                                            // Runs from the fade step's events_after_done, so
                                                            // the hide below waits until the fade has finished
                                                            // rather than cutting the animation short.
                                                            id="d53d3fee-83ab-41cc-855e-31026a0ac70a",
                                                            events=new List<do_event_info>(){
                                                                 new do_event_info(){
                                                                    // Hides ai1-page_slt_comic_style, the same uicode
                                                                    // the preceding fade targeted, so the fade and the
                                                                    // hide act on one page.
                                                                    id="f22dad89-b84a-4ed8-aeee-c1963b408bab",
                                                                    do_event=eventtype.hide,
                                                                     do_event_param= new param_info(){
                                                                         id = "77de1e77-e222-4a3a-9de4-063ba5fcdb57",
                                                                        target_uicode = "ai1-page_slt_comic_style",
                                                                     },
                                                                },
                                                            }
                                                        },
                                                    },
                                                },
                                            }
                                        },
                                    },

                                },

                               new uiitem_base{
                                   id = "677553db-0fa5-420a-84c4-be279af94d62",
                                   uicode = "page-counter-photype",
                                   uiname="倒计时", layer_type = System.layertype.PageCountDownPath,
                                   stretch=Stretch.UniformToFill,width=76, height=16,
                                   left = 1758,
                                   top = 96,
                                   count_down_during_millsec=60000,
                                   text_color = "255,255,255,255",
                                   ext_1 = "16",
                                   ext_2 = "2",
                                   ext_3 = "80",
                                   text= "0:M1.72972,1.68115 Q1.82857,0.964467 2.38462,0.482558 Q2.94067,0.000650406 3.65735,0.000650406 L16.0387,0.000650406 L14.3088,12.382 Q14.1852,13.0987 13.6415,13.5806 Q13.0978,14.0625 12.3811,14.0625 L0,14.0625 L1.72972,1.68115 Z M6.35109,2.3237 L5.01658,11.7147 L9.68738,11.7147 L11.0219,2.3237 L6.35109,2.3237 Z;1:M5.06652 14.3086L0.371009 14.3086L1.92794 3.23705L0.000310659 3.50889L0.371009 0.938716L7.0683 -0.000389099L5.06652 14.3086Z;2:M10.8183 2.34713L6.0981 2.34713L5.87568 4.22534L1.18017 4.22534L1.77329 -0.00062561L15.8351 -0.00062561L14.6489 8.45131L4.7883 8.45131L4.34346 11.7382L13.2649 11.7382L14.3276 10.7991L13.8581 14.0859L1.47673 14.0859Q0.760042 14.0859 0.339917 13.604Q-0.0802079 13.1221 0.018645 12.4054L0.908322 6.10355L10.2746 6.10355L10.8183 2.34713Z;3:M10.2561 7.95832L1.80413 7.95832L2.1254 5.61056L10.5773 5.61056L11.0469 2.3237L1.65585 2.3237L1.97712 0.000650406L16.0637 0.000650406L14.309 12.382Q14.2102 13.0987 13.6541 13.5806Q13.0981 14.0625 12.4061 14.0625L6.20931e-05 14.0625L0.346047 11.7147L9.71237 11.7147L10.2561 7.95832Z;4:M2.27335 0.000650406L7.66083 0.000650406L5.09066 8.89742L8.74822 8.89742L9.88503 0.91504L9.06949 0.000650406L14.7041 0.000650406L13.4437 8.89742L15.3219 8.89742L15.0007 11.2452L13.1225 11.2452L12.727 14.0625L8.03153 14.0625L8.42694 11.2452L-0.000270963 11.2452L0.321001 8.89742L2.81704 0.593768L2.27335 0.000650406Z;5:M9.68738 11.664L10.3052 7.43799L0.914181 7.43799L1.85328 0.839545L1.03775 -0.000704765L16.0387 -0.000704765L15.7174 2.27291L6.35109 2.27291L5.93097 5.09023L15.322 5.09023L14.4076 11.664L14.3088 12.3312Q14.1852 13.0479 13.6415 13.5298Q13.0978 14.0117 12.3811 14.0117L-0.000208735 14.0117L0.44463 10.7248L1.26017 11.664L9.68738 11.664Z;6:M15.5138 2.3237L6.14753 2.3237L5.77683 4.91859L15.1431 4.91859L13.8828 14.0625L1.47673 14.0625Q0.760042 14.0625 0.339917 13.5806Q-0.0802079 13.0987 0.018645 12.382L1.77329 0.000650406L15.8351 0.000650406L15.5138 2.3237ZM5.45556 7.26635L4.81301 11.7147L9.50853 11.7147L10.1264 7.26635L5.45556 7.26635Z;7:M14.0863 2.34713L7.26542 14.0859L2.59462 14.0859L9.31662 2.34713L-0.000270963 2.34713L0.345714 -0.00062561L14.4075 -0.00062561L14.0863 2.34713Z;8:M1.72972 1.70459Q1.85328 0.987905 2.40933 0.493639Q2.96538 -0.00062561 3.65735 -0.00062561L16.0634 -0.00062561L14.3088 12.4054Q14.2099 13.1221 13.6539 13.604Q13.0978 14.0859 12.3811 14.0859L-0.000208735 14.0859L1.72972 1.70459ZM6.35109 2.34713L5.88154 5.634L10.5771 5.634L11.0466 2.34713L6.35109 2.34713ZM5.56027 7.98176L5.01658 11.7382L9.7121 11.7382L10.2558 7.98176L5.56027 7.98176Z;9:M10.108 8.89742L0.741646 8.89742L1.97731 0.000650406L16.0639 0.000650406L14.3092 12.382Q14.2104 13.0987 13.6543 13.5806Q13.0983 14.0625 12.4063 14.0625L0.000248373 14.0625L0.370947 11.7147L9.71255 11.7147L10.108 8.89742ZM6.35155 2.3237L5.73372 6.54966L10.454 6.54966L11.0471 2.3237L6.35155 2.3237Z;s:M7.36479 8.05721L7.58721 6.40142L0.4698 6.40142L1.43362 0.000686646L12.8017 0.000686646L12.3322 3.06513L8.22976 3.06513L8.3039 2.37316L5.46187 2.37316L5.21474 4.02895L12.1097 4.02895L11.6155 8.77389Q11.4425 9.49058 10.8246 9.96013Q10.2068 10.4297 9.49013 10.4297L0.000248373 10.4297L0.4698 7.1181L1.18648 8.05721L7.36479 8.05721Z;",

                                   events_after_pagetimeout=new List<condition_event_info>(){
                                        new condition_event_info(){
                                            // Page countdown node. count_down_during_millsec 60000
                                            // gives a 60-second limit, started from
                                            // events_after_loaded. When it expires this list runs.
                                            // Its one step reuses the home button's click list, so
                                            // a timeout behaves like tapping home, including the
                                            // conditional second-screen step.
                                            id="7c300a09-f759-476e-8532-5e10b2aa685a",
                                            events=new List<do_event_info>(){
                                                new do_event_info(){
                                                    // do_event_ref looks up the list named by
                                                    // ref_event_name, here events_after_click, on the
                                                    // node whose uicode is code-gohome-photype. The
                                                    // timeout, the home fast key and a real tap
                                                    // therefore share one sequence, and editing that
                                                    // list changes all three.
                                                    id="9ca7fa24-dafb-4c03-88fb-3d0f625a3600",
                                                    do_event=eventtype.do_event_ref,
                                                     do_event_param= new param_info(){
                                                        id="35a67654-9781-47a5-a7b5-6fee4d27a7c1",
                                                        target_uicode="code-gohome-photype",
                                                        ref_event_name="events_after_click"
                                                     }
                                                },
                                            }
                                        }
                                    },
                               },

                               new System.uiitem_base(){
                                    id ="bd587c0f-3eff-4693-a532-81caf4a53f0e",
                                    uicode="code-gohome-photype",
                                    uiname="返回主页", layer_type = System.layertype.Img, width=76, height=76,
                                    left = 604,
                                    enable_btnstyle=true,
                                    top=70,
                                    file_path =  "solu_assets\\screen-hor\\home.png",
                                    events_after_click=new List<condition_event_info>(){
                                        new condition_event_info(){
                                            // Go-home sequence, in order. It publishes "home",
                                            // fires curr-page-code-change, restarts the page
                                            // countdown and removes page-default. After 200 ms it
                                            // fades this page out over vc_ani_time and hides it
                                            // when done. After 100 ms it runs the conditional
                                            // second-screen step. The button itself is a 76×76 Img
                                            // at 604,70 with button styling enabled.
                                            id="bc145831-bb59-4c9f-8e1e-ae7c080ce8fa",
                                            events=new List<do_event_info>(){
                                                new do_event_info(){
                                                    // publish_subscriber carries only val "home" and no
                                                    // target_uicode. It is the first step, so listeners
                                                    // receive it before page-default is removed and this
                                                    // page fades.
                                                    id="02546621-867b-46ab-9674-09b0df5b622b",
                                                    do_event=eventtype.publish_subscriber, do_event_param=new param_info(){
                                                        id="ac6afe98-16a6-481a-a5dc-d26777be534c",
                                                        val="home" 
                                                    }
                                                },new do_event_info(){
                                                    id="752b851c-fa6c-42e1-bfbb-9a85968241a7",
                                                    do_event=eventtype.event_ext,
                                                    event_ext_name= "curr-page-code-change"
                                                }, 
                                                new do_event_info(){
                                                    id="e5947a4b-15c9-4f54-8a29-acc1c5e0de97",
                                                    do_event=eventtype.pagecountdown_start
                                                },
                                                 new do_event_info(){
                                                    id="525f8728-e514-43d2-a379-aa52085d5fd2",
                                                    do_event=eventtype.remove_page,is_asyn=false,do_event_param=new param_info(){
                                                        id="b8149150-9e07-4383-a5fd-ca85a79f2c30",target_uicode="page-default",
                                                    },
                                                },
                                                  new do_event_info(){
                                                    id="12e011ec-6944-4582-a2bd-6b9be895f8b1",
                                                    do_event=eventtype.do_animation,do_event_delay=200, 
                                                     do_event_param=new param_info(){
                                                        id="b6117220-747c-4cf0-945e-1c6fcf74ec76", animation_type=ShaderEffectType.Mengpai_Transition_Fade_Show, animation_dur_millsec=vc_ani_time,visible_after_event=false, target_uicode="ai1-page_slt_pho_type",
                                                    },
                                                      events_after_done=new List<condition_event_info>(){
                                                        new condition_event_info(){
                                                            // Runs after the fade of ai1-page_slt_pho_type
                                                            // completes. The fade ends with visible_after_event
                                                            // false, and this hide then targets the same root
                                                            // uicode.
                                                            id="66de134d-6d5e-429c-a46f-542a949bc69f",
                                                            events=new List<do_event_info>(){
                                                                 new do_event_info(){
                                                                    // Hides the page by its root uicode, which has to
                                                                    // match the uicode set on the root node at the top
                                                                    // of GetPage.
                                                                    id="42de9142-2519-410a-8707-f8c5adffe8ae",
                                                                    do_event=eventtype.hide,
                                                                     do_event_param= new param_info(){
                                                                         id = "718647aa-2948-4a5d-a750-fab62904fc8a",
                                                                        target_uicode = "ai1-page_slt_pho_type",
                                                                     },
                                                                },
                                                            }
                                                        },
                                                    }
                                                },

                                                new do_event_info(){
                                                    id="734c7605-5c63-44c2-b1ad-33e3a2ed7476",
                                                    do_event_delay=100,
                                                        events_after_done=new List<condition_event_info>(){
                                                            new condition_event_info(){
                                                                // This step sets only do_event_delay 100 and
                                                                // events_after_done, so its whole effect is the
                                                                // conditional block inside it. After the delay, if
                                                                // enable-screen2 holds "true", the s2- home button's
                                                                // click list runs.
                                                                id="ecb0ec33-9b15-47cf-84b4-e1cd1e8e4603",
                                                                name="条件性执行：启用副屏 ",
                                                                conditions=new List<do_event_conditon>(){
                                                                    new do_event_conditon(){
                                                                            // The same enable-screen2 test as in the confirm
                                                                            // path: a comparison with "true" under the default
                                                                            // compare_type.
                                                                            id="43560804-7209-47dc-8d5b-05da681bc363",
                                                                            target_sysvar=condition_target_sysvar.KeyValueDict,
                                                                            target_sysvar_param="enable-screen2",
                                                                            target_val="true",
                                                                    },
                                                                },
                                                                events=new List<do_event_info>(){
                                                                    new do_event_info(){
                                                                        // Runs events_after_click of s2-code-gohome-photype,
                                                                        // so the second screen runs its own home sequence
                                                                        // after the main one has started.
                                                                        id="a1211e82-639b-47ef-b889-c6682d4e05c3",
                                                                        do_event=eventtype.do_event_ref,
                                                                        do_event_param= new param_info(){
                                                                                id= "dcd41e9f-f89b-49f2-8624-edaab18926e9",
                                                                                target_uicode="s2-code-gohome-photype",
                                                                                ref_event_name="events_after_click"
                                                                            },
                                                                    },
                                                                }
                                                            }
                                                        }
                                                },
                                            },

                                        },
                                    },
                                },

                            }
                        },

                   }
            };


            // Fast-key handlers, attached after the initializer. Each of the three entries lists
            // the same four kinds of condition. These are a Subscriber match on its own fastkey:
            // type, fast-key-inpage-disable compared SameNot with "1", curr_page_code equal to
            // this page's uicode, and a CustomEle check on the page node with target_val "true".
            // Each handler fires fastkey-doing and then its action: go home, step to the next
            // type, or confirm. The confirm entry adds a fifth condition on curr_photype.
            ui_page.events_after_subscribe = new List<condition_event_info>() {
                new condition_event_info(){
                    // Home fast key. After fastkey-doing, it reuses code-gohome-photype's
                    // events_after_click, the same list that a tap on the home button and the
                    // countdown timeout run.
                    id="63b4a48c-b3c2-4ba7-8c11-27dfa23810fe",
                    name="快捷键：返回首页",
                    conditions=new List<do_event_conditon>(){

                        new do_event_conditon(){  id="d28783f8-0eee-49b3-886e-4f6d1274bfb1",
                            target_cat= condition_target_cat.Subscriber, subscriber_type="fastkey:page_photype_home",
                        },

                        new do_event_conditon(){  id="58589e50-a113-4e67-9ab9-9bfc6bd9d038",name="快捷键模式临时是否可用",
                           target_sysvar=condition_target_sysvar.KeyValueDict, target_sysvar_param="fast-key-inpage-disable", compare_type=comppare_type.SameNot,target_val="1",
                        },
                         new do_event_conditon(){  id="326e7807-87fc-482f-92f6-0871c2e44f0c",name="指定页面可见",
                           target_sysvar=condition_target_sysvar.KeyValueDict, target_sysvar_param="curr_page_code",  target_val="ai1-page_slt_pho_type",
                        },

                         new do_event_conditon(){ id="0e443957-3b17-4c6f-981e-dc6e6ac759cb",
                           target_cat= condition_target_cat.CustomEle, target_uicode="ai1-page_slt_pho_type",  target_val="true",
                        },
                    },
                    events=new List<do_event_info>(){
                        new do_event_info(){
                            // fastkey-doing is the first step in each of the three handlers, so
                            // its marker is raised before the handler's action starts.
                            id="363942b6-2a88-4d9b-8bdd-77b5a59f95d5",
                            do_event=eventtype.event_ext,
                            event_name="标记在执行快捷键事件，可用于防止重复性操作快捷键",
                            event_ext_name= "fastkey-doing"
                        },

                        new do_event_info(){
                            id="4cf82996-aab9-4606-8501-a2348ecd1f78",
                            do_event=eventtype.do_event_ref,
                            do_event_param=new param_info(){
                                 id= "5b022246-3b54-4b28-8287-f41afecdaea1",
                                  target_uicode="code-gohome-photype",
                                  ref_event_name="events_after_click",
                            }
                        },

                    }
                },

              new condition_event_info(){id="93ca8b8d-22c6-4d89-9ce9-d292b947a27f",name="快捷键：循环切换风格",
                    conditions=new List<do_event_conditon>(){

                        new do_event_conditon(){  id="4e713701-9d25-4711-a2ef-8a2e537cddbc",
                            target_cat= condition_target_cat.Subscriber, subscriber_type="fastkey:page_photype_catchange",
                        },

                        new do_event_conditon(){  id="3a018a56-a99b-4265-895b-aa196d4263eb",name="快捷键模式临时是否可用",
                           target_sysvar=condition_target_sysvar.KeyValueDict, target_sysvar_param="fast-key-inpage-disable", compare_type=comppare_type.SameNot,target_val="1",
                        },
                         new do_event_conditon(){  id="f3c76572-a7d9-4512-ada6-a832ec0028d4",name="指定页面可见",
                           target_sysvar=condition_target_sysvar.KeyValueDict, target_sysvar_param="curr_page_code",  target_val="ai1-page_slt_pho_type",
                        },

                         new do_event_conditon(){ id="d2caa31c-8278-4661-8d65-a99e253bbd6f",
                           target_cat= condition_target_cat.CustomEle, target_uicode="ai1-page_slt_pho_type",  target_val="true", 
                        },
                    },

                    events=new List<do_event_info>(){
                        new do_event_info(){ id="6afec4be-0427-4ca7-af7b-3c96a1eb7ead",
                           do_event=eventtype.event_ext, event_name="标记在执行快捷键事件，可用于防止重复性操作快捷键",event_ext_name="fastkey-doing"  
                        },

                        new do_event_info(){
                            id="c279af19-f721-4984-9b0b-a0817965fdee",
                            do_event=eventtype.event_ext,
                            event_ext_name= "photype-fastkey-slt-next"
                        },
                    }
                },

                new condition_event_info(){id="76318c3d-4a61-40c4-b0c3-a44633ce931f",name="快捷键：确认类型",
                    conditions=new List<do_event_conditon>(){

                        new do_event_conditon(){  id="bbbf9d62-fa16-416d-b20c-504ced768e71",
                            target_cat= condition_target_cat.Subscriber, subscriber_type="fastkey:page_photype_confirm",
                        },

                        new do_event_conditon(){  id="dcb46c4f-a501-4a12-8fa8-0693a947a894",name="快捷键模式临时是否可用",
                           target_sysvar=condition_target_sysvar.KeyValueDict, target_sysvar_param="fast-key-inpage-disable", compare_type=comppare_type.SameNot,target_val="1",
                        },
                         new do_event_conditon(){  id="03325edf-d6d9-4918-841b-8d6e4f3ba5b2",name="指定页面可见",
                           target_sysvar=condition_target_sysvar.KeyValueDict, target_sysvar_param="curr_page_code",  target_val="ai1-page_slt_pho_type",
                        },

                         new do_event_conditon(){ id="79d5c80b-1cf8-44d9-8c2d-35dbcd9382bb",
                           target_cat= condition_target_cat.CustomEle, target_uicode="ai1-page_slt_pho_type",  target_val="true",
                        },

                        new do_event_conditon(){ id="6373a81d-510d-4664-bd97-3e09c263f956",
                           target_sysvar=condition_target_sysvar.KeyValueDict, target_sysvar_param="curr_photype",  compare_type= comppare_type.SameNot
                        },
                    },

                    events=new List<do_event_info>(){
                        new do_event_info(){ id="23f87c5a-7b47-47f7-b5d2-5d1434e09181",
                           do_event=eventtype.event_ext, event_name="标记在执行快捷键事件，可用于防止重复性操作快捷键",event_ext_name="fastkey-doing"

                        },

                        new do_event_info(){  id="f0d53253-4f3f-4b54-aefc-c75d2c0976bd",
                            do_event=eventtype.do_event_ref,do_event_delay=100,
                            event_name="直接选中点击的类型",
                            do_event_param=new param_info(){
                                id= "fd154a56-f5ae-4bcd-9fb3-a42516c0d1df",
                                target_uicode="container-photype-slt-1-1-{key:curr_photype_global}",
                                ref_event_name="do_events_1",
                            }
                         },
                    }
                },
            };


            // Load sequence, in order. It sends val "1000" through update-socket-interval and
            // starts page-counter-photype. It stops animations on two hover uicodes, then slides
            // the page in from the bottom over vc_ani_time with visible_after_event true. 200 ms
            // later it runs the page's own do_events_1 reset.
            ui_page.events_after_loaded = new List<condition_event_info>() {
                new condition_event_info() {
                     id="8e29228b-5fef-4614-9263-a928d0365081",
                     events=new List<do_event_info>(){
                        new do_event_info(){
                             // The countdown is started before the slide-in step, so the 60
                             // seconds are counted from load rather than from the end of the 801
                             // ms animation.
                             id="c95cf4ef-c512-4d83-b1ce-a4148b60737c",
                             do_event=eventtype.event_ext,
                             do_event_param=new param_info(){
                                id="38e9bbb0-5cc4-45de-a8b4-a0f2bba3801a",
                                val="1000"
                            },
                             event_name="更新socket数据获取频率",
                             event_ext_name="update-socket-interval"
                        },
                        new do_event_info(){
                             id="3da3c45d-8aea-4364-b433-b0e959b9c69f",
                             do_event=eventtype.pagecountdown_start,
                             do_event_param=new param_info(){
                                id="8659b948-fe57-453e-9695-5df655e37914",
                                target_uicode="page-counter-photype"
                            }
                        },
                        new do_event_info(){ id="197c8a2b-9669-4926-aa8f-cf4f6ebe1bef", do_event=eventtype.stop_animation, do_event_param=new param_info(){
                               id="e7c35529-9411-4d2b-bd87-2b84159247e8",
                               target_uicode="ai1-ai-item-1-hover,ai1-ai-item-3-hover"
                           }
                        },
                       new do_event_info(){
                            id="9dbebfe3-57aa-40e0-a2e4-ca826da9ab02",
                            do_event=eventtype.event_ext,do_event_param=new param_info(){
                               id="a729505c-b8d2-49f7-be92-252dfb6de9de",
                               target_uicode="ai1-page_slt_pho_type", visible_after_event=true,
                               animation_dur_millsec=vc_ani_time,
                               val="animation_slide_fade_show_from_bottom"
                           },event_ext_name="animation_local"
                       },


                       new do_event_info(){
                            id="1afd6e34-00b1-4de1-984c-dc1c70a00df6",
                            do_event=eventtype.do_event_ref,do_event_delay=200,
                             do_event_param= new param_info(){
                                 id = "981c45d2-b4d7-448d-ade5-21f44ecfe5aa",
                                target_uicode = "ai1-page_slt_pho_type",
                                ref_event_name =  "do_events_1",
                             },
                       },
                    }
                }
            };


            // Page-level do_events_1, separate from the item template's list of the same name.
            // do_event_ref picks the list by target_uicode. The load sequence targets
            // ai1-page_slt_pho_type and so runs this reset. The confirm fast key targets a
            // container-photype-slt-… uicode and so runs the item's confirm list.
            ui_page.do_events_1 = new List<condition_event_info>() {
                new condition_event_info() {
                     id="62421f4e-1f51-4deb-872f-3abefacfd319",
                     name="使分类显示为初始状态",
                     events=new List<do_event_info>(){
                          new do_event_info(){
                             // Stops animations on one comma-separated list. It covers the seven
                             // photype highlight containers plus many content_group_,
                             // container_cat_ and container-slt- uicodes. Any highlight animation
                             // left over from an earlier visit is halted before the two keys below
                             // are cleared.
                             id="6c9a27b6-7038-4331-8a2c-fdde033a5ec8",
                             do_event=eventtype.stop_animation,is_asyn=false,
                             do_event_param=new param_info(){
                                 id="e8a1c8d7-c302-467c-ac77-5eb162ec4950",
                                 target_uicode="bg-container-photype-slt-1-1-1,bg-container-photype-slt-1-1-2,bg-container-photype-slt-1-1-3,bg-container-photype-slt-1-1-4,bg-container-photype-slt-1-1-5,bg-container-photype-slt-1-1-6,bg-container-photype-slt-1-1-7,content_group_2,content_group_3,content_group_4,content_group_5,content_group_6,container_cat_2_slt,container_cat_3_slt,container_cat_4_slt,container_cat_5_slt,container_cat_6_slt,container-slt-1-1,container-slt-1-2,container-slt-1-3,container-slt-1-4,container-slt-1-5,container-slt-1-6,container-slt-1-7,container-slt-1-8,container-slt-1-9,container-slt-1-10,container-slt-2-1,container-slt-2-2,container-slt-2-3,container-slt-2-4,container-slt-2-5,container-slt-2-6,container-slt-2-7,container-slt-2-8,container-slt-2-9,container-slt-2-10,container-slt-3-1,container-slt-3-2,container-slt-3-3,container-slt-3-4,container-slt-3-5,container-slt-3-6,container-slt-3-7,container-slt-3-8,container-slt-3-9,container-slt-3-10,container-slt-4-1,container-slt-4-2,container-slt-4-3,container-slt-4-4,container-slt-4-5,container-slt-4-6,container-slt-4-7,container-slt-4-8,container-slt-4-9,container-slt-4-10,container-slt-5-1,container-slt-5-2,container-slt-5-3,container-slt-5-4,container-slt-5-5,container-slt-5-6,container-slt-5-7,container-slt-5-8,container-slt-5-9,container-slt-5-10"
                             },event_name="取消所有选中的风格项",
                         },
                         new do_event_info(){
                             id="70ea303d-1eef-466e-b40b-bf3c0fb77065",
                             do_event=eventtype.keyvalue_changed,
                             do_event_param=new param_info(){
                                     id="b05813fd-bf87-46dd-89bc-04ead1e615a1",
                                      key="curr-ai-style-param-name",
                              },
                               event_name = "默认当前没有任何选中风格"
                         },

                         new do_event_info(){
                             id="e4e245c8-f441-416b-b928-c2db9bdcb867",
                             do_event=eventtype.keyvalue_changed,
                             do_event_param=new param_info(){
                                     id="16b0031d-3e44-4404-9bb6-4faa8d9646c4",
                                      key="curr_photype",
                              },
                               event_name = "默认当前没有任何选中拍照类型"
                         },
                     },
                },
            };


            // When the page is removed, scroll_lst_to_top is sent to photype_group_1, so the list
            // starts from its top position the next time the page is shown.
            ui_page.events_after_removed = new List<condition_event_info>() {

                  new condition_event_info() {
                      id="890b2b0b-b88a-452f-9ea3-18a7dd5a6bc1",
                        events=new List<do_event_info>(){
                              new do_event_info(){
                             id="a80a341b-a25c-44e6-8653-8b2f28d66736",
                             do_event=eventtype.event_ext,
                               do_event_param=new param_info(){
                                     id="395df309-3fc1-4c24-99f2-48a82c35a0d5",
                                      target_uicode="photype_group_1",
                               },
                               event_ext_name="scroll_lst_to_top",
                               event_name="所有风格列表滚动到顶部",
                         },
                        },

                  },
            };

            // Returns the root. events_after_subscribe, events_after_loaded, do_events_1 and
            // events_after_removed were attached by assignment after the initializer. Nothing in
            // this method subscribes, loads or shows the page; those lists run only when the
            // caller's runtime triggers them.
            return ui_page;
        }


    }
}
