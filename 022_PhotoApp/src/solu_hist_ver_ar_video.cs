/*
 * Builds, as one nested object initializer, the full element tree of a portrait 1080 by 1920 photo
 * album page and the event chains wired into it. The page has a history list, a hidden detail and
 * print overlay, and a hidden standby slideshow layer. Elements never hold references to each
 * other; they name each other by uicode strings. So selecting a list item fills and reveals the
 * overlay, the print button starts a chain gated on a key, and the back and home buttons hide the
 * overlay or close the page. Shared state lives in key-value entries such as slt-hist-can-print
 * and stand-by-mode-go, and in {key:...} placeholders for the selected item's image paths. The
 * solu getter builds the tree once through do_get_solu and caches it, and the load-time steps are
 * attached to the root only after the tree exists.
 */
using System.Collections.Generic;
namespace PhotoApp
{
    //电子相册方案
    public class solu_hist_ver_ar_video : System.PSolu
    {
        /// <summary>
        /// Cache behind the solu property. It stays null until solu is first read. Because the
        /// field is internal, other code in the assembly can assign or clear it. Clearing it to
        /// null makes the next read of solu build a brand-new tree through do_get_solu, and any
        /// runtime changes made to the old instance are dropped.
        /// </summary>
        internal System.uiitem_base _solu;
        /// <summary>
        /// Lazy getter. On the first read _solu is null, so do_get_solu builds the tree and the
        /// result is stored. Later reads return that same stored instance, so changes made at
        /// runtime to its elements, visibility or event lists are seen by every later reader.
        /// do_get_solu returns the object it just built, never null, so the build branch runs once
        /// per cache reset.
        /// </summary>
        override public System.uiitem_base solu { get { if (this._solu == null) { System.uiitem_base o_solu = do_get_solu(); this._solu = o_solu; } return this._solu; } }
        /// <summary>
        /// Static factory with no shared state: each call allocates a fresh root with all nested
        /// children, conditions and events, so two calls give independent trees. It works in two
        /// steps. The object initializer first creates the whole element hierarchy. Then
        /// events_after_loaded is assigned on the finished root, and the root is returned.
        /// </summary>
        internal static System.uiitem_base do_get_solu()
        {
            // Root page, 1080 wide and 1920 tall, with fit_to_screen_scl set. Every left, top,
            // width and height value below is given in this portrait coordinate space. Its four
            // direct children, in order, are a flat colored full-screen layer, a full-screen
            // background image, the container for the history content and detail overlay, and the
            // hidden standby layer page_epho_show. Events and conditions find their targets by
            // uicode text. Renaming any uicode therefore means updating every target_uicode,
            // condition or event string that names it, or those steps will point at nothing.
            System.uiitem_base o_solu = new System.uiitem_base()
            {
                id = "1a6bb769-19b4-4c3e-a605-dd39ef056f0f",
                uicode = "page_epho",
                uiname = "电子相册",
                width = 1080,
                height = 1920,
                fit_to_screen_scl=true,
                render_type=1,
                ele_childs = new List<System.uiitem_base>()
                {
                    new System.uiitem_base()
                    {
                        // First full-screen child: a flat Img layer filled with color string
                        // 255,227,227,227, stretched with Fill at page size. It shares the ext_1
                        // marker is_screen_bg with the next sibling. That sibling shows none.png
                        // with UniformToFill instead of Fill. Both set fit_to_screen_scl, so they
                        // follow the same page scaling as the root.
                        id = "5e581220-86fc-45ad-ade6-12f9176fbfe1",
                        uicode = "pure-mask-loading-copy",
                        layer_type=System.layertype.Img,
                        stretch=System.Stretch.Fill,
                        width=1080,
                        height=1920,fit_to_screen_scl=true,
                        bg_color = "255,227,227,227",
                        ext_1 = "is_screen_bg",

                    }, new System.uiitem_base()
                    {
                        id = "fea5e116-b529-42c3-9e67-a75c5d5cd233",
                        uicode = "pho_bg_hist",
                        layer_type=System.layertype.Img, stretch=System.Stretch.UniformToFill,
                        width=1080,height=1920,fit_to_screen_scl=true,
                        file_path = "solu_assets\\screen-ver\\none.png",

                         ext_1 = "is_screen_bg",
                    },
                    new System.uiitem_base()
                    {
                        id = "83da7718-a55f-414d-8139-5154ee3781d2",
                        uicode = "6cb392cf-295c-46ea-b1f4-f1da09fa7778",
                        width=1080,height=1920,fit_to_screen_scl=true,
                        ext_1 = "BG_Container_ViewBox",
                        ele_childs = new List<System.uiitem_base>()
                        {
                            new System.uiitem_base()
                            {
                                // Centered panel inside the container marked BG_Container_ViewBox.
                                // Both are 1080 by 1920, and the panel is aligned center both
                                // horizontally and vertically. Its children, in order, are the
                                // title image, the history list, the home button and the detail
                                // overlay container-pho-done-all-outter. All their left and top
                                // values are measured from this panel's top-left corner.
                                id = "3710d7f5-d2dc-4a74-a302-58d0b3f852c8",
                                uicode = "4948a40a-3bc5-40d5-a430-3fc29e65587a",
                                horizontalAlignment = System.HorizontalAlignment.Center,
                                verticalAlignment = System.VerticalAlignment.Center,
                                width=1080,
                                height=1920,

                                ele_childs = new List<System.uiitem_base>()
                                {
                                    new System.uiitem_base()
                                    {
                                        // Title image, 525 by 40 at left 270, top 55. It spans x
                                        // 270 to 795, so its center at 532.5 sits slightly left of
                                        // the page center at 540. Its bottom edge at 95 leaves a
                                        // 70-unit gap above the history list, which starts at top
                                        // 165. No file_path is set on it in this tree, and it uses
                                        // LowQuality scaling.
                                        id = "fa3baea0-c20c-42f5-a309-88cc2c5c05c7",
                                        uicode = "img-title-hist",
                                        uiname = "顶部title图片",
                                        layer_type=System.layertype.Img,
                                        width=525,
                                        height=40,
                                        left=270,top=55,
                                        bitmap_caling_mode=System.bitmap_caling_mode.LowQuality,
                                    },

                                    new System.uiitem_base()
                                    {
                                        id = "189c7236-a7b1-4b93-ac9d-6607cbdb3f59",
                                        uicode = "hist-lst",

                                        layer_type=System.layertype.List,
                                        width=990,height=1670,left=50,top=165,

                                        events_after_sltone= new List<System.condition_event_info>()
                                        {
                                            new System.condition_event_info()
                                            {
                                                // History list hist-lst is a List layer, 990 by 1670
                                                // at 50,165, so it reaches x 1040 and y 1835. The
                                                // block in events_after_sltone has no conditions, so
                                                // its five steps run each time that event fires. In
                                                // order, they point the QR image at the selected
                                                // item's QR path, refresh the merge preview, reset
                                                // and then replay its print animation, and fade in
                                                // the hidden detail overlay with FastShow over 1000
                                                // ms. The image refresh comes before the reset and
                                                // replay, so the animation works on the newly
                                                // selected picture rather than the one shown before.
                                                id = "bd9e4d59-48e8-41bf-81a8-fb7d9d9c06ea",
                                                events = new List<System.do_event_info>()
                                                {
                                                    //更新socket界面选中的图片地址
                                                    new System.do_event_info()
                                                    {
                                                        // Synchronous (is_asyn false) path update for
                                                        // curr_qr_hst. val_img_path is the placeholder
                                                        // {key:slt-hst-item-path-qr}. The same
                                                        // {key:slt-hst-item-path-...} form appears in
                                                        // curr_merge_hst's file_path and ext_2, so the qr,
                                                        // merge, init and border keys together describe the
                                                        // selected item. curr_qr_hst declares
                                                        // bg_img_file_type file_key_from_server, which
                                                        // governs how this value is read. The play step
                                                        // later carries a delay of 500 and no is_asyn
                                                        // setting, unlike the three steps before it. The
                                                        // final FastShow targets
                                                        // container-pho-done-all-outter, which starts with
                                                        // visible false.
                                                        id = "5bcfc5d9-89c7-4970-8dde-2fed10389098",
                                                         do_event = System.eventtype.img_path_changed,
                                                         is_asyn=false,
                                                        do_event_param=   new System.param_info()
                                                        {
                                                            id = "71da14cd-a43d-4c9a-8b31-b67e37c75318",
                                                            target_uicode = "curr_qr_hst",
                                                             val_img_path="{key:slt-hst-item-path-qr}",
                                                        } ,
                                                    },
                                                    //切换为最新合成图
                                                    new System.do_event_info()
                                                    {
                                                        id = "400624b0-51cf-4956-aed9-655c05d13df8",
                                                       do_event= System.eventtype.event_ext,

                                                       is_asyn=false,
                                                         do_event_param = new System.param_info()
                                                         {
                                                            id = "b156a81f-e76e-4504-aa15-7c9fb799c334",
                                                            target_uicode = "curr_merge_hst",
                                                         },
                                                         event_ext_name= "update_img_source-print",
                                                    },
                                                    //重置动画
                                                    new System.do_event_info()
                                                    {
                                                         id = "4fcf9c25-6e67-481d-886f-b07ed8727f6c",
                                                         do_event = System.eventtype.event_ext,
                                                         is_asyn=false,
                                                         do_event_param = new System.param_info()
                                                         {
                                                            id = "c696b34d-16e0-4d67-ad50-8b46e18ed1bb",
                                                            target_uicode = "curr_merge_hst",
                                                         },
                                                         event_name= "重置打印页效果",
                                                            event_ext_name= "reset-animation-print",
                                                    },
                                                    //播放动画
                                                    new System.do_event_info()
                                                    {
                                                         id = "32c27dad-ea11-440e-a3d7-8cf0b8bf88b0",
                                                         do_event = System.eventtype.event_ext,
                                                         do_event_delay=500,
                                                         do_event_param = new System.param_info()
                                                         {
                                                            id = "4478a01f-684f-4348-a888-3cdab35001e5",
                                                            target_uicode = "curr_merge_hst",
                                                         },
                                                         event_name= "播放打印页效果",
                                                         event_ext_name= "play-animation-print",
                                                    },
                                                    //播放结束动画
                                                    new System.do_event_info()
                                                    {
                                                        id = "b8fcaca0-7d76-414c-abe1-d8bf263972ce",
                                                         do_event = System.eventtype.do_animation,
                                                         is_asyn=false,
                                                         do_event_param = new System.param_info()
                                                         {
                                                            id = "9cf8ee05-3719-48cc-bce1-c9699a1efbca",
                                                            animation_type = System.ShaderEffectType.FastShow,

                                                            animation_dur_millsec=1000,
                                                            target_uicode = "container-pho-done-all-outter",
                                                         },
                                                    },

                                                }

                                            }

                                        },

                                        do_events_1=new List<System.condition_event_info>()
                                        {
                                            new System.condition_event_info()
                                            {
                                                // do_events_1 block, named for restoring the
                                                // visibility of the operation area. It undoes the
                                                // state left by the print chain of
                                                // curr_doprint-hist. That chain fades the print
                                                // button out with visible_after_event false and
                                                // leaves img-tip-after-print-hist visible. Here the
                                                // tip and the loader are hidden,
                                                // stop_all_animation_and_backstate is sent to the
                                                // button, and the button is made visible again. The
                                                // stop step sits before the visible step in this
                                                // list, while the print chain's own fade-out ends by
                                                // setting the button hidden.
                                                id = "40bd6221-0d67-4af9-a836-9ff427b0dea4",
                                                name="恢复操作区域的显隐",
                                                events = new List<System.do_event_info>()
                                                {
                                                    new System.do_event_info()
                                                    {
                                                        // target_uicode holds a comma-separated list of
                                                        // uicodes; here it names two elements and ends with
                                                        // a trailing comma. The next two steps use the same
                                                        // form with a single name. This hide step and the
                                                        // final visible step set no is_asyn, while the
                                                        // middle event_ext step sets is_asyn false.
                                                        id = "88b46fd6-f908-46fe-b1b1-f3e583db054a",
                                                         do_event = System.eventtype.hide,
                                                         do_event_param = new System.param_info()
                                                         {
                                                            id = "1018ca68-93d7-47a3-8dba-ee14a198d2de",
                                                            target_uicode = "loading-when-prt-hist,img-tip-after-print-hist,"
                                                         }
                                                    },
                                                    //重置触发打印的值
                                                    new System.do_event_info()
                                                    {
                                                        id = "e5d20a51-c28c-4fee-af7a-3b7b60900add",
                                                        do_event= System.eventtype.event_ext,
                                                        is_asyn=false,
                                                         do_event_param = new System.param_info()
                                                         {
                                                            id = "cb921819-622d-403e-ac19-9501f962b5d7",
                                                             target_uicode="curr_doprint-hist,"
                                                         }, event_ext_name="stop_all_animation_and_backstate"
                                                    },
                                                    new System.do_event_info()
                                                    {
                                                        id = "3f90576d-5518-4ffd-83e6-1d1108ae04cb",
                                                         do_event = System.eventtype.visible,
                                                         do_event_param = new System.param_info()
                                                         {
                                                            id = "015d7b9f-933a-4ecc-b33d-a14c6173a69d",
                                                            target_uicode = "curr_doprint-hist,"
                                                         }
                                                    }
                                                }
                                            },
                                        },
                                        ext_1="ListHist",
                                    },
                                    new System.uiitem_base()
                                    {
                                        id = "0210dea1-8e13-41a2-9bfa-5a4a94372f49",
                                        uicode = "img_btn_home_hist",
                                        uiname = "返回主页",
                                        layer_type=System.layertype.Img,
                                        width=50,height=50,
                                        left=990,top=935,
                                        enable_btnstyle=true,
                                        file_path = "solu_assets\\screen-ver\\home.png",bg_color="1,0,0,0",
                                       //返回主页
                                       events_after_click = new List<System.condition_event_info>()
                                       {
                                           new System.condition_event_info()
                                           {
                                               // Home button img_btn_home_hist, 50 by 50 at left
                                               // 990, top 935. Its right edge at 1040 lines up with
                                               // the right edge of the history list, and its
                                               // vertical center at 935 + 25 = 960 is exactly half
                                               // of 1920. enable_btnstyle is set, and the image
                                               // comes from home.png over bg_color 1,0,0,0. Its
                                               // single unconditional click block does no visible
                                               // work by itself. It only wraps the nested chain
                                               // that ends in page_epho_close.
                                               id = "61d21ff1-585e-428a-b360-d8f30710f429",
                                               events = new List<System.do_event_info>()
                                               {
                                                   new System.do_event_info()
                                                   {
                                                        // Outer wrapper step. It sets no do_event, so it
                                                        // uses whatever default the do_event property has,
                                                        // and its only payload is events_after_done. The
                                                        // step inside has the same shape, and both the step
                                                        // and its condition block repeat the same id values.
                                                        // As a result, page_epho_close is reached only after
                                                        // passing through two nested events_after_done
                                                        // levels.
                                                        id = "b79f5440-d8f2-44a9-8394-d8ca21442bfd",
                                                         events_after_done = new List<System.condition_event_info>()
                                                         {
                                                             new System.condition_event_info()
                                                             {
                                                                  // Condition block with no conditions list, so
                                                                  // nothing gates the step it holds. Its id is the
                                                                  // same value as the inner block one level down.
                                                                  id = "16e37ed7-252d-4fff-8300-d88845fa9728",
                                                                  events = new List<System.do_event_info>()
                                                                  {
                                                                      new System.do_event_info()
                                                                      {
                                                                          // Second wrapper, matching the outer step in form
                                                                          // and id. It has no do_event, only events_after_done
                                                                          // leading to the innermost block.
                                                                          id = "b79f5440-d8f2-44a9-8394-d8ca21442bfd",
                                                                          events_after_done = new List<System.condition_event_info>()
                                                                          {
                                                                              new System.condition_event_info()
                                                                              {
                                                                                  // Innermost unconditional block. The only named
                                                                                  // action in the whole home-button chain sits inside
                                                                                  // it.
                                                                                  id = "16e37ed7-252d-4fff-8300-d88845fa9728",
                                                                                  events = new List<System.do_event_info>()
                                                                                  {
                                                                                      new System.do_event_info()
                                                                                      {
                                                                                              // page_epho_close is sent as an event_ext with no
                                                                                              // param, no delay and no is_asyn setting. It is the
                                                                                              // only step in the home chain that names an action,
                                                                                              // and no other element in this tree sends that name.
                                                                                              // Changing the close behavior therefore only means
                                                                                              // editing this one entry.
                                                                                              id = "ceba4b71-7505-4337-ba9f-3ad27d6c6c01",
                                                                                              do_event = System.eventtype.event_ext,
                                                                                             event_ext_name="page_epho_close",
                                                                                      }
                                                                                  }
                                                                              }
                                                                          }
                                                                      }
                                                                  }

                                                             }
                                                         }
                                                   }
                                               }
                                           }
                                       },


                                    },
                                    new System.uiitem_base()
                                    {
                                        id = "581698f2-3bad-4d82-9dcb-401b031754cf",
                                        uicode = "container-pho-done-all-outter",
                                        visible=false,clip_to_bounds=false,
                                        width=1080,height=1920,
                                        ele_childs = new List<System.uiitem_base>()
                                        {
                                             new System.uiitem_base()
                                            {
                                                // Detail overlay container-pho-done-all-outter: full
                                                // 1080 by 1920, visible false, clip_to_bounds false.
                                                // The last step of the list selection chain reveals
                                                // it, and the back button img_btn_back_detail_hist
                                                // hides it, so both must keep naming this exact
                                                // uicode. Its first child is a Fill layer in color
                                                // 255,255,255,255 with a nested layer of the same
                                                // size and color. This backdrop is listed before the
                                                // preview, QR card and print controls that follow
                                                // it.
                                                id = "fc1ef3b4-fccc-4012-893a-cce87385b386",
                                                uicode = "31a20062-996f-421c-b8b7-86af79845199",

                                                layer_type=System.layertype.Img,
                                                stretch=System.Stretch.Fill,
                                                width=1080,
                                                height=1920,
                                                bg_color = "255,255,255,255",


                                                ele_childs = new List<System.uiitem_base>()
                                                {
                                                    new System.uiitem_base()
                                                    {
                                                        // Nested layer with the same size, stretch and color
                                                        // as its parent. The sibling after this backdrop,
                                                        // curr_merge_hst, is a List layer. Its file_path is
                                                        // {key:slt-hst-item-path-merge}, its ext_1 is
                                                        // UC_PrintAni, and its ext_2 lists the init, merge
                                                        // and border keys separated by commas. The selection
                                                        // chain drives it by uicode through
                                                        // update_img_source-print, reset-animation-print and
                                                        // play-animation-print.
                                                        id = "74492fc5-f4b5-42fd-b65b-16d75666da8e",
                                                        uicode = "9a91f489-0336-4eab-9eb2-7ca830e650eb",

                                                        layer_type=System.layertype.Img,
                                                        stretch=System.Stretch.Fill,
                                                        width=1080,
                                                        height=1920,
                                                        bg_color = "255,255,255,255",
                                                    }
                                                }
                                            },
                                            new System.uiitem_base()
                                            {
                                                id = "643a5b86-41ef-4b72-84c2-f154e0e4a2c6",
                                                uicode = "curr_merge_hst",
                                                uiname = "结果图预览-选中图片-2",
                                                layer_type=System.layertype.List,
                                                width=1080,
                                                height=1920,
                                                 bitmap_caling_mode = System.bitmap_caling_mode.LowQuality,
                                                 file_path="{key:slt-hst-item-path-merge}",
                                                 effect_name="DropShadowEffect;255,0,0,0;10;315;8;0.3",
                                                ext_1 = "UC_PrintAni",
                                                ext_2="{key:slt-hst-item-path-init},{key:slt-hst-item-path-merge},{key:slt-hst-item-path-border}",
                                            },
                                            new System.uiitem_base()
                                            {
                                                id = "75a6d337-f3b5-46c9-a981-5151e60456f8",
                                                uicode = "curr_qr_printtmplt_bg-copy-copy",
                                                uiname = "二维码背景",
                                                width=315,
                                                height=610,
                                                left=715,
                                                top=1145,
                                                stretch = System.Stretch.Fill,clip_to_bounds=false,
                                                bitmap_caling_mode = System.bitmap_caling_mode.LowQuality,
                                                ele_childs = new List<System.uiitem_base>()
                                                {
                                                    new System.uiitem_base()
                                                    {
                                                        // QR card: an outer container 315 by 610 at left
                                                        // 715, top 1145 inside the overlay, covering x 715
                                                        // to 1030 and y 1145 to 1755. Its first child fills
                                                        // the card with hist-qr-bg.png at opacity 0.6 and
                                                        // rounds only the two top corners, by 26. The QR
                                                        // image curr_qr_hst is 160 by 160 at 75,95 inside
                                                        // the card, so it lands at x 790 to 950 and y 1240
                                                        // to 1400. Its left offset of 75 is close to the
                                                        // centering value (315 - 160) / 2 = 77.5. The QR
                                                        // uses HighQuality scaling, while the other images
                                                        // here use LowQuality.
                                                        id = "71896ff7-8721-4dfc-9a76-6cb8a2f6fb10",
                                                        uicode = "img_curr_qr_printtmplt_bg_hist",
                                                        layer_type=System.layertype.Img,
                                                        stretch = System.Stretch.Fill,clip_to_bounds=false,
                                                        width=315,
                                                        height=610,

                                                        corner_topLeft=26,corner_topRight=26,
                                                        bitmap_caling_mode = System.bitmap_caling_mode.LowQuality,
                                                        file_path = "solu_assets\\screen-ver-video\\hist-qr-bg.png",
                                                        opacity=0.6,
                                                    },
                                                    new System.uiitem_base()
                                                    {
                                                        id = "c32b5892-26bc-4f57-acce-60fe016a6502",
                                                        uicode = "curr_qr_hst",
                                                        uiname = "二维码",

                                                        layer_type=System.layertype.Img,
                                                        width=160,
                                                        height=160,
                                                        left=75,top=95,
                                                         bitmap_caling_mode = System.bitmap_caling_mode.HighQuality,

                                                     bg_img_file_type=System.bg_img_file_type.file_key_from_server,
                                                    },

                                                }
                                            },
                                            //拼接视图的容器
                                            //容器视图
                                            new System.uiitem_base()
                                            {
                                                id = "975c1bad-d108-49fc-9462-3da827b11202",
                                                uicode = "container-print-all-hist",
                                                uiname="打印操作总容器",
                                                width=262,
                                                height=228,

                                                left=742,
                                                top=1504,
                                                bitmap_caling_mode=  System.bitmap_caling_mode.LowQuality,
                                                file_path="solu_assets\\screen-ver-trans\\char-dyfs.png",

                                                ele_childs = new List<System.uiitem_base>()
                                                {
                                                    new System.uiitem_base()
                                                    {
                                                        // Count controls container opt-container-hist, 342
                                                        // by 228, with clip_to_bounds false. It sits inside
                                                        // container-print-all-hist, which is 262 by 228 at
                                                        // left 742, top 1504, so that parent spans x 742 to
                                                        // 1004 and y 1504 to 1732, inside the QR card. The
                                                        // row at top 64 runs left to right: the minus button
                                                        // at x 18 to 55, the count box and count text both
                                                        // at 70 to 198, and the plus button at 217 to 254,
                                                        // all 37 tall. The label sits above them at top 9.
                                                        id = "7f809a66-b715-457e-b5a8-749f85337b45",
                                                        uicode = "opt-container-hist",
                                                        uiname="加减容器",
                                                        stretch = System.Stretch.Fill,clip_to_bounds=false,
                                                        width=342,
                                                        height=228,

                                                        ele_childs = new List<System.uiitem_base>()
                                                        {
                                                            //文字容器
                                                            new System.uiitem_base()
                                                            {
                                                                // Label drawn as a Text layer, 104 by 37 at 79,9,
                                                                // spanning x 79 to 183 with its center at 131. That
                                                                // is near the count box center below it, at 70 + 128
                                                                // / 2 = 134. Its ext_2 text-split:2 and ext_3
                                                                // UC_Text_Split are the same pair set on
                                                                // container-print-all-hist. That container also
                                                                // repeats this element's text, text color, font and
                                                                // file_path.
                                                                id = "af32037b-0cfa-4e9f-99ef-1a4894f9bdd0",
                                                                uicode = "bbe31ceb-d4c8-4d1c-9d5a-80c98b77e071",
                                                                uiname="文字：打印分数",
                                                                layer_type=System.layertype.Text,
                                                                width=104,
                                                                height=37,
                                                                left=79,
                                                                top=9,
                                                                bitmap_caling_mode=  System.bitmap_caling_mode.LowQuality,
                                                                file_path="solu_assets\\screen-ver-trans\\char-dyfs.png",
                                                                text_color="255,255,255,255",
                                                                text="打印份数",
                                                                text_font="HarmonyOS Sans SC",
                                                                ext_2="text-split:2",
                                                                 ext_3 = "UC_Text_Split",
                                                            },
                                                            //文字容器
                                                            new System.uiitem_base()
                                                            {
                                                                id = "53e84e5d-69c2-4497-8147-a8a806e15682",
                                                                uicode = "7761717f-7885-4731-a227-7b627f4adfe7",
                                                                layer_type=System.layertype.Img,
                                                                width=128,
                                                                height=37,
                                                                left=70,
                                                                top=64,
                                                                corner = 10,corner_topLeft=10,
                                                                corner_topRight=10,corner_bottomRight=10,
                                                                corner_bottomLeft=10,
                                                                bg_color="200,255,255,255",
                                                            },
                                                            //计数文字
                                                            new System.uiitem_base()
                                                            {
                                                                id = "cf777c4b-ec8f-4385-8888-7e39fe853178",
                                                                uicode = "curr_count_value-hist",
                                                                layer_type = System.layertype.Text,
                                                                stretch = System.Stretch.Fill,
                                                                width = 128,
                                                                height = 37,
                                                                left = 70,
                                                                top = 64,
                                                                text_size=26,
                                                                //最大的开关
                                                                max_print_count=1,

                                                                bg_color="0,141,141,141",
                                                                text_color="255,0,0,0",
                                                            },
                                                            //减按钮
                                                            new System.uiitem_base()
                                                            {
                                                                id = "8e716305-d0b9-46e6-bb1f-38954089832d",
                                                                uicode = "1478f777-a76c-449c-9b04-85d69f9fb6e2",
                                                                uiname = "-",
                                                                clip_to_bounds = false,
                                                                width = 37,
                                                                height = 37,
                                                                    left = 18,
                                                                    top = 64,
                                                                text_size=26,
                                                                enable_btnstyle=true,
                                                                //最大的开关
                                                                max_print_count=1,
                                                                text = "1",
                                                                ele_childs = new List<System.uiitem_base>()
                                                                {
                                                                    new System.uiitem_base()
                                                                    {
                                                                        // Icon layer code-img-jian-hist, 37 by 37 to match
                                                                        // its button. corner is 16, and each per-corner
                                                                        // radius is also set to 16. No file_path is declared
                                                                        // for it in this tree. Its text_size 26 and
                                                                        // max_print_count 1 match the values on the button
                                                                        // and the count text.
                                                                        id = "eeb4a2ef-d58b-44d3-86bf-01711dbc8cf7",
                                                                        uicode = "code-img-jian-hist",
                                                                        layer_type=System.layertype.Img,
                                                                        width = 37,
                                                                        height = 37,
                                                                        corner = 16,
                                                                        corner_topLeft = 16,
                                                                        corner_topRight = 16,corner_bottomRight = 16,
                                                                        corner_bottomLeft = 16,
                                                                        bitmap_caling_mode=System.bitmap_caling_mode.LowQuality,
                                                                        text_size=26,
                                                                        //最大的开关
                                                                        max_print_count=1,
                                                                    }

                                                                },
                                                                events_after_click= new List<System.condition_event_info>()
                                                                {
                                                                    new System.condition_event_info()
                                                                    {
                                                                        // Unconditional click block of the minus button; its
                                                                        // one step is printcount_lower.
                                                                        id = "2b03922e-734d-4df8-a178-117226d56fa1",
                                                                        events = new List<System.do_event_info>()
                                                                        {
                                                                            new System.do_event_info()
                                                                            {
                                                                                // printcount_lower has no do_event_param and no
                                                                                // target_uicode, so the handler for that event type
                                                                                // decides which count it changes, not this element.
                                                                                // The count is given the value 1 by printcount_value
                                                                                // in events_after_loaded. max_print_count is 1 on
                                                                                // the count text, both buttons and their icons.
                                                                                id = "0f7420e4-e694-44f6-b6c7-241edcb32603",
                                                                                do_event = System.eventtype.printcount_lower
                                                                            }
                                                                        }

                                                                    }
                                                                },

                                                            },
                                                            //加按钮
                                                            new System.uiitem_base()
                                                            {
                                                                id = "0ceee02b-15e3-4d14-99ce-5e3ddc543c56",
                                                                uicode = "ccab1d83-a93d-4401-971c-1811c7098501",
                                                                uiname = "+",
                                                                clip_to_bounds = false,
                                                                width = 37,
                                                                height = 37,
                                                                left = 217,
                                                                top = 64,
                                                                text_size=26,
                                                                enable_btnstyle=true,
                                                                //最大的开关
                                                                max_print_count=1,
                                                                text = "1",
                                                                ele_childs = new List<System.uiitem_base>()
                                                                {
                                                                    new System.uiitem_base()
                                                                    {
                                                                        // Icon layer code-img-jia-hist, the mirror of the
                                                                        // minus icon. It has the same 37 by 37 size, a 16
                                                                        // radius on every corner, LowQuality scaling and no
                                                                        // file_path.
                                                                        id = "028168ba-3a4c-4b1b-bff4-cc36967bde36",
                                                                        uicode = "code-img-jia-hist",
                                                                        layer_type=System.layertype.Img,
                                                                        width = 37,
                                                                        height = 37,
                                                                        corner = 16,
                                                                        corner_topLeft = 16,
                                                                        corner_topRight = 16,corner_bottomRight = 16,
                                                                        corner_bottomLeft = 16,
                                                                        bitmap_caling_mode=System.bitmap_caling_mode.LowQuality,
                                                                        text_size=26,
                                                                        //最大的开关
                                                                        max_print_count=1,
                                                                    }

                                                                },
                                                                events_after_click= new List<System.condition_event_info>()
                                                                {
                                                                    new System.condition_event_info()
                                                                    {
                                                                        // Unconditional click block of the plus button. Like
                                                                        // the minus button, it holds a single step.
                                                                        id = "039b96cb-517d-41fe-a2fe-48c9f90f6331",
                                                                        events = new List<System.do_event_info>()
                                                                        {
                                                                            new System.do_event_info()
                                                                            {
                                                                                // printcount_upper, like printcount_lower, carries
                                                                                // no param or target. The button sets text 1 and
                                                                                // max_print_count 1, the same values as the count
                                                                                // text. With printcount_value starting at 1 on load,
                                                                                // the declared maximum and the starting count are
                                                                                // equal.
                                                                                id = "dbe265be-fe17-4958-b381-512a58862011",
                                                                                do_event = System.eventtype.printcount_upper
                                                                            }
                                                                        }

                                                                    }
                                                                },
                                                            }

                                                        }
                                                    },

                                                   //图片状态切换打印中
                                                    new System.uiitem_base()
                                                    {
                                                        id = "80ec938c-d334-4351-a04b-45d96a4e7c15",
                                                        uicode = "loading-when-prt-hist",
                                                        uiname="打印中",
                                                        visible=false,
                                                        layer_type=System.layertype.Gif,

                                                        stretch=System.Stretch.Fill,
                                                        width=74,
                                                        height=74,
                                                        left=93,
                                                        top=122,
                                                        file_path = "solu_assets\\screen-ver\\qr-bg.png",

                                                    },
                                                   //打印按钮
                                                   new System.uiitem_base()
                                                    {
                                                        id = "25ad5d7e-c681-4c81-8a5b-f7cea5b24b05",
                                                        uicode = "curr_doprint-hist",
                                                        uiname="按钮：打印",
                                                        clip_to_bounds = false,
                                                        width=140,
                                                         height=41,
                                                         left=64,
                                                         top=143,
                                                           bitmap_caling_mode = System.bitmap_caling_mode.LowQuality,
                                                           enable_btnstyle=true,
                                                           //点击事件 1. 禁止再次点击
                                                           events_after_click = new List<System.condition_event_info>()
                                                           {
                                                               //点击事件
                                                               new System.condition_event_info()
                                                               {
                                                                   // Click block of the print button curr_doprint-hist,
                                                                   // 140 by 41 at 64,143. It overlaps the hidden 74 by
                                                                   // 74 GIF loader at 93,122 in the same container. It
                                                                   // runs two steps: a synchronous write of "false" to
                                                                   // key slt-hist-can-print, then event_ext prt_hist
                                                                   // with delay 50. The chain after prt_hist is gated
                                                                   // on the same key being "true". So it runs only if
                                                                   // the key has been set back to "true" by the time
                                                                   // prt_hist is done. If the key still reads "false",
                                                                   // the button keeps its state and no loader or tip
                                                                   // appears.
                                                                   id = "3623401d-bede-480e-b969-604c6a4c5211",
                                                                   events = new List<System.do_event_info>()
                                                                   {
                                                                        new System.do_event_info()
                                                                        {
                                                                            // is_asyn false keeps this key write in order ahead
                                                                            // of prt_hist, which is scheduled with a delay of
                                                                            // 50. The value written is the string "false". The
                                                                            // condition checked after prt_hist compares the same
                                                                            // key against target_val "true".
                                                                            id = "9c8f032d-2b54-48fb-b43d-9b9c52d93749",
                                                                            do_event = System.eventtype.keyvalue_changed,
                                                                            is_asyn=false,
                                                                            do_event_param = new System.param_info()
                                                                            {
                                                                                id = "cb9c1896-ca0d-409e-9543-276399873232",
                                                                                 val="false",
                                                                                 key="slt-hist-can-print"
                                                                            },
                                                                        },
                                                                        new System.do_event_info()
                                                                        {
                                                                            id = "1668d132-aac8-49ca-b99a-d30196f086ad",
                                                                            do_event = System.eventtype.event_ext,
                                                                            do_event_delay=50,
                                                                            event_ext_name="prt_hist",
                                                                            events_after_done = new List<System.condition_event_info>()
                                                                            {
                                                                                new System.condition_event_info()
                                                                                {
                                                                                    // Post-print block in events_after_done of prt_hist.
                                                                                    // Its single condition reads slt-hist-can-print from
                                                                                    // the key-value dictionary (KeyValueDict) and
                                                                                    // expects "true". If the key holds any other string,
                                                                                    // none of the six animation and loading steps below
                                                                                    // run.
                                                                                    id="b4c58d5b-055b-4348-bbc3-14043037344b",
                                                                                    conditions = new List<System.do_event_conditon>()
                                                                                    {
                                                                                        new System.do_event_conditon()
                                                                                        {
                                                                                            // No compare_type is set here. By contrast, the
                                                                                            // conditions in page_epho_show that want a mismatch
                                                                                            // set SameNot explicitly. The value compared is
                                                                                            // target_val "true" for the key given in
                                                                                            // target_sysvar_param.
                                                                                            id = "ce0aba03-0398-47ce-8d13-2358f42d5db4",
                                                                                            target_val="true",
                                                                                              target_sysvar=System.condition_target_sysvar.KeyValueDict,
                                                                                              target_sysvar_param="slt-hist-can-print",
                                                                                        }
                                                                                    },
                                                                                    events = new List<System.do_event_info>()
                                                                                    {
                                                                                        new System.do_event_info()
                                                                                        {
                                                                                            // Six steps, in list order, with their delay values.
                                                                                            // First, fade out the print button with
                                                                                            // Anima_FadeOut and leave it hidden (100). Then
                                                                                            // FastShow the loader for 1000 ms (200). Then send
                                                                                            // resume-loading to loading-when-qr and
                                                                                            // loading-when-prt-hist (no delay). Then show
                                                                                            // img-tip-after-print-hist with
                                                                                            // FastShow_ScaleTo005_Easing_Out for 1000 ms and
                                                                                            // leave it visible (400). Then FastHide the loader
                                                                                            // for 1000 ms and leave it hidden (1500). Last, send
                                                                                            // pause-loading to the same two loaders (2000). The
                                                                                            // button and tip keep these end states until the
                                                                                            // list's do_events_1 block restores them.
                                                                                            id = "554f9f07-6571-4fe0-b4db-5dbb4637a500",
                                                                                            do_event = System.eventtype.do_animation,
                                                                                            do_event_delay=100,
                                                                                            do_event_param = new System.param_info()
                                                                                            {
                                                                                                id = "d6568b71-e7bb-4f7b-b793-43a787914339",
                                                                                                  animation_type=System.ShaderEffectType.Anima_FadeOut,
                                                                                                  visible_after_event=false,
                                                                                                 target_uicode="curr_doprint-hist"

                                                                                            }
                                                                                        },
                                                                                        new System.do_event_info()
                                                                                        {
                                                                                            id = "2fd71cb4-7b71-4848-ac88-df336a0e547a",
                                                                                            do_event = System.eventtype.do_animation,
                                                                                            do_event_delay=200,
                                                                                            do_event_param = new System.param_info()
                                                                                            {
                                                                                                id = "b319c915-293c-488b-af5d-c48289d60e25",
                                                                                                  animation_type=System.ShaderEffectType.FastShow,
                                                                                                       animation_dur_millsec=1000,
                                                                                                 target_uicode="loading-when-prt-hist"

                                                                                            }
                                                                                        },
                                                                                        //继续loading
                                                                                        new System.do_event_info()
                                                                                        {
                                                                                            id = "7f664c31-2683-4256-a243-2706688d42fe",
                                                                                            do_event = System.eventtype.event_ext,
                                                                                              do_event_param = new System.param_info()
                                                                                            {
                                                                                                id = "9826e296-66ee-4bb9-ac79-60f99d1ba840",
                                                                                                 target_uicode="loading-when-qr,loading-when-prt-hist",
                                                                                            },event_ext_name="resume-loading",
                                                                                        },

                                                                                        new System.do_event_info()
                                                                                        {
                                                                                            id = "9d8c9166-77a3-4409-bc5b-7961551df828",
                                                                                            do_event = System.eventtype.do_animation,
                                                                                            do_event_delay=400,
                                                                                            do_event_param = new System.param_info()
                                                                                            {
                                                                                                id = "3d55ce8d-6ee4-4408-a0ea-f588e1d92e43",
                                                                                                  animation_type=System.ShaderEffectType.FastShow_ScaleTo005_Easing_Out,
                                                                                                       animation_dur_millsec=1000,
                                                                                                 target_uicode="img-tip-after-print-hist",
                                                                                                 visible_after_event=true
                                                                                            }
                                                                                        },
                                                                                        new System.do_event_info()
                                                                                        {
                                                                                            id = "0fd8aea5-7a0f-444a-881f-b4d03128955b",
                                                                                            do_event = System.eventtype.do_animation,
                                                                                            do_event_delay=1500,
                                                                                            do_event_param = new System.param_info()
                                                                                            {
                                                                                                id = "925236d5-4d02-402f-a0c7-e197bc2ddd1b",
                                                                                                  animation_type=System.ShaderEffectType.FastHide,
                                                                                                       animation_dur_millsec=1000,
                                                                                                 target_uicode="loading-when-prt-hist",
                                                                                                 visible_after_event=false
                                                                                            }
                                                                                        },
                                                                                        //暂停loading
                                                                                        new System.do_event_info()
                                                                                        {
                                                                                            id = "a364b8e5-6d94-4254-b000-971efa1b8007",
                                                                                            do_event = System.eventtype.event_ext,
                                                                                             do_event_delay=2000,
                                                                                              do_event_param = new System.param_info()
                                                                                            {
                                                                                                id = "91e6d700-7e88-4f68-98d6-7730de60174f",
                                                                                                 target_uicode="loading-when-qr,loading-when-prt-hist",
                                                                                            },event_ext_name="pause-loading",
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                   }
                                                               }
                                                           },
                                                           ele_childs = new List<System.uiitem_base>()
                                                        {
                                                            new System.uiitem_base()
                                                            {
                                                                // Image of the print button: img-prt.png at the
                                                                // button's full 140 by 41. Its effect_name starts
                                                                // with DropShadowEffect, followed by a color and
                                                                // numbers separated by semicolons, the same string
                                                                // format as on curr_merge_hst. Its text_size and
                                                                // max_print_count repeat the values on the count
                                                                // controls.
                                                                id = "7fc5eb65-6532-4415-8ab3-a62394b3371c",
                                                                uicode = "img_curr_doprint-hist",
                                                                layer_type=System.layertype.Img,
                                                                width=140,
                                                                height=41,
                                                                bitmap_caling_mode=  System.bitmap_caling_mode.LowQuality,
                                                               text_size=26,
                                                               //最大的开关
                                                               max_print_count=1,
                                                                file_path=@"solu_assets\screen-ver\img-prt.png",
                                                                effect_name ="DropShadowEffect;255,255,255,255;20;60;5;0.8"
                                                            },
                                                        }
                                                    },

                                                },
                                                text_color="255,255,255,255",
                                                text="打印份数",
                                                text_font="HarmonyOS Sans SC",
                                                ext_2="text-split:2",
                                                ext_3 = "UC_Text_Split",
                                            },

                                           new System.uiitem_base()
                                            {
                                                id = "f15544b0-473d-4973-82c6-26a00a9365a4",
                                                uicode = "img_btn_back_detail_hist",
                                                uiname="返回按钮",
                                                layer_type=System.layertype.Img,
                                                stretch = System.Stretch.Fill,
                                                width=50,
                                                height=50,
                                                left=846,
                                                top=1773,
                                                bitmap_caling_mode=  System.bitmap_caling_mode.Unspecified,
                                                enable_btnstyle=true,
                                                file_path = "solu_assets\\screen-ver\\hst-item-back.png",bg_color="255,209,209,209",
                                               events_after_click = new List<System.condition_event_info>()
                                               {
                                                   new System.condition_event_info()
                                                   {
                                                       // Back button img_btn_back_detail_hist, 50 by 50 at
                                                       // left 846, top 1773, covering y 1773 to 1823, just
                                                       // below the QR card that ends at 1755.
                                                       // enable_btnstyle is set, and ext_1 is
                                                       // enable-click-pointer-pressed. Its unconditional
                                                       // click block has one hide step on
                                                       // container-pho-done-all-outter. That step is the
                                                       // counterpart of the FastShow at the end of the list
                                                       // selection chain.
                                                       id = "195d8968-3ca8-42b7-ac7e-61e9c3f09ce5",
                                                       events = new List<System.do_event_info>()
                                                       {
                                                           new System.do_event_info()
                                                           {
                                                                // Plain hide, and its param has no animation_type,
                                                                // so closing the overlay does not use the 1000 ms
                                                                // FastShow that opened it. This step changes neither
                                                                // the print count nor slt-hist-can-print. The print
                                                                // button and tip states are restored by the list's
                                                                // do_events_1 block.
                                                                id = "bc2b9aa7-7bd3-41a0-94e8-8f03b1f8116b",
                                                                 do_event = System.eventtype.hide,
                                                                 do_event_param = new System.param_info()
                                                                 {
                                                                     id = "1c0c3003-a9e0-410d-94de-1210f947b385",
                                                                      target_uicode="container-pho-done-all-outter"
                                                                 }
                                                           }
                                                       }
                                                   }
                                               },
                                               ext_1 = "enable-click-pointer-pressed",
                                            }
                                        },


                                    }
                                }
                            },

                        }
                    }
                    ,
                    new System.uiitem_base()
                    {
                        id = "e97c601b-d17f-4591-942f-45b4f8dd54fc",
                        uicode="page_epho_show",
                        uiname="相册展示",
                        visible=false,
                        width=1080,
                        height=1920,
                        fit_to_screen_scl=true,
                        ele_childs = new List<System.uiitem_base>()
                        {
                            //背景
                            new System.uiitem_base()
                            {
                                // page_epho_show starts hidden, and the two events_after_subscribe
                                // blocks below show and hide it. Its first child is a full-screen
                                // Img filled with 255,0,0,0 that itself has visible false, so
                                // showing the page does not by itself reveal this layer. The next
                                // child, standby-bg-img, uses UniformToFill, sets is_audio_enable
                                // false and declares no file_path.
                                id = "4c0b9bc4-bcb0-4194-b5ba-ed75f5e68842",
                                uicode = "standby-bg-color",
                                     visible=false,
                                layer_type=System.layertype.Img,
                                width=1080,
                                height=1920,fit_to_screen_scl=true,
                                bg_color = "255,0,0,0",
                            },
                            new System.uiitem_base()
                            {
                                id = "e23e03d7-c517-419e-8bde-5bd4d6ff3cbf",
                                uicode = "standby-bg-img",
                                layer_type=System.layertype.Img, stretch=System.Stretch.UniformToFill,
                                width=1080,height=1920,fit_to_screen_scl=true,
                                is_audio_enable=false,
                            },
                            new System.uiitem_base()
                            {
                                id = "56788e9f-5c3c-4562-a1ae-eaa474f9014f",
                                uicode = "pho_bg_epho_show_next_container",
                                horizontalAlignment = System.HorizontalAlignment.Center,
                                verticalAlignment = System.VerticalAlignment.Center,
                                width=880,
                                height=1320,
                                left=100,
                                top=300,
                                enable_align_correct=true,

                                ele_childs = new List<System.uiitem_base>()
                                {
                                    new System.uiitem_base()
                                    {
                                        // Next-photo slot: a centered container 880 by 1320 at
                                        // 100,300 with enable_align_correct set, holding an Img of
                                        // the same size. On the 1080 by 1920 page, 100 + 880 = 980
                                        // leaves 100 on each side, and 300 + 1320 = 1620 leaves
                                        // 300 above and below. So the left and top values agree
                                        // with the center alignment.
                                        id = "18ce8c6d-f7c0-4a2f-b503-c27ef29ccb99",
                                        uicode = "pho_bg_epho_show_next",
                                        layer_type=System.layertype.Img,
                                        width=880,
                                        height=1320,
                                    }
                                }
                            },
                            new System.uiitem_base()
                            {
                                id = "1e1f1753-2e79-4b3e-99d4-a1bf1882c596",
                                uicode = "pho_bg_epho_show_curr_container",
                                horizontalAlignment = System.HorizontalAlignment.Center,
                                verticalAlignment = System.VerticalAlignment.Center,
                                width=880,
                                height=1320,
                                left=100,
                                top=300,
                                enable_align_correct=true,

                                ele_childs = new List<System.uiitem_base>()
                                {
                                    new System.uiitem_base()
                                    {
                                        // Current-photo slot with the same geometry and alignment
                                        // as the next-photo slot, listed after it among the
                                        // children of page_epho_show. Neither slot image declares
                                        // a file_path in this tree.
                                        id = "9adae3f6-6688-4ed2-9fe1-3b7197c6985d",
                                        uicode = "pho_bg_epho_show_curr",
                                        layer_type=System.layertype.Img,
                                        width=880,
                                        height=1320,
                                    }
                                }
                            },

                        },
                        events_after_subscribe = new List<System.condition_event_info>()
                        {
                            new System.condition_event_info()
                            {
                                // Start block of events_after_subscribe, with four conditions. It
                                // requires the subscriber message standby-screen-mode-start,
                                // page_epho_show not "true" (SameNot), standby_pho_from_type not
                                // "0" (SameNot), and exists_playdata equal to "1". For example, if
                                // a start message arrives while the page is already shown, the
                                // second check fails, so the 3000 ms fade-in is not set off again
                                // over a visible page.
                                id = "6999b243-b29f-4266-86d0-c3110d269d22",
                                conditions=new List<System.do_event_conditon>()
                                {
                                    new System.do_event_conditon()
                                    {
                                        // Subscriber condition: target_cat Subscriber with
                                        // subscriber_type standby-screen-mode-start. The stop
                                        // block below uses the same form with
                                        // standby-screen-mode-stop, and these two blocks write "1"
                                        // and "0" to stand-by-mode-go.
                                        id = "12e3f3a8-abf4-4b04-a914-339ed953aaaa",
                                         target_cat=System.condition_target_cat.Subscriber,
                                         subscriber_type="standby-screen-mode-start",
                                    },
                                    new System.do_event_conditon()
                                    {
                                        id = "86c46948-aea4-45f9-99d8-2301c9807766",
                                        name="页面不可见",
                                         target_cat=System.condition_target_cat.CustomEle,
                                         compare_type=System.comppare_type.SameNot,
                                         target_uicode="page_epho_show",
                                         target_val="true",
                                    },
                                    new System.do_event_conditon()
                                    {
                                        id = "f5d2f5eb-8b09-4dd4-8e22-c7a328d081ab",
                                        name="必须有轮播内容",
                                         target_sysvar=System.condition_target_sysvar.KeyValueDict,
                                         compare_type=System.comppare_type.SameNot,
                                         target_val="0",
                                         target_sysvar_param="standby_pho_from_type",
                                    },
                                    new System.do_event_conditon()
                                    {
                                        id = "c6df9aac-e75b-401a-9866-a4b86a9342de",
                                        name="必须有轮播内容",
                                         target_sysvar=System.condition_target_sysvar.KeyValueDict,
                                         target_val="1",
                                         target_sysvar_param="exists_playdata",
                                    },
                                },
                                events = new List<System.do_event_info>()
                                {
                                    new System.do_event_info()
                                    {
                                        // stand-by-mode-go is set to "1" with a delay of 3000.
                                        // That is the same number as the 3000 ms duration of the
                                        // FastShow that follows it. The FastShow itself has no
                                        // delay and leaves page_epho_show visible. The stop block
                                        // writes "0" to the same key with no delay.
                                        id = "6e0d141c-66ae-4810-a9dc-1abb271b2a0b",
                                         do_event= System.eventtype.keyvalue_changed,
                                          do_event_param = new System.param_info()
                                        {
                                            id = "859e2c98-de2b-4266-9d4f-dd466917930c",
                                              val="1",
                                             key="stand-by-mode-go",
                                        },
                                        do_event_delay=3000,
                                    },
                                    new System.do_event_info()
                                    {
                                        id = "c352939e-3b38-445a-b16d-066c87b80578",
                                          do_event= System.eventtype.do_animation,
                                          do_event_param = new System.param_info()
                                        {
                                            id = "793bf725-f718-46bc-8260-2e06629871b5",
                                            animation_type=System.ShaderEffectType.FastShow,
                                            animation_dur_millsec=3000,
                                            visible_after_event=true,
                                            target_uicode="page_epho_show",
                                        },
                                    }
                                }
                          },
                          new System.condition_event_info()
                            {
                                id = "69bc750a-794a-4e99-b3c9-02a0f70ca8dd",
                                conditions=new List<System.do_event_conditon>()
                                {
                                    new System.do_event_conditon()
                                    {
                                        // Stop block. It requires standby-screen-mode-stop,
                                        // page_epho_show "true" (no compare_type), and
                                        // standby_pho_from_type not "0". Unlike the start block,
                                        // it does not check exists_playdata, so this block does
                                        // not depend on that key's value.
                                        id = "c90c6f2b-524b-454a-8673-0d8883d06172",
                                         target_cat=System.condition_target_cat.Subscriber,
                                         subscriber_type="standby-screen-mode-stop",
                                    },
                                    new System.do_event_conditon()
                                    {
                                        id = "47e6fa1c-755d-4c93-93c0-cc60ae6a41bb",
                                        name="页面可见",
                                         target_cat=System.condition_target_cat.CustomEle,
                                         target_uicode="page_epho_show",
                                         target_val="true",
                                    },
                                    new System.do_event_conditon()
                                    {
                                        id = "5544d0f9-ce08-4627-b88b-f6b5a9b63f38",
                                        name="必须有轮播内容",
                                         target_sysvar=System.condition_target_sysvar.KeyValueDict,
                                         compare_type=System.comppare_type.SameNot,
                                         target_val="0",
                                         target_sysvar_param="standby_pho_from_type",
                                    },
                                },
                                events = new List<System.do_event_info>()
                                {
                                    new System.do_event_info()
                                    {
                                        // Writes "0" to stand-by-mode-go at once, listed before
                                        // the hide step. The hide step uses do_event hide, but its
                                        // param also carries FastHide and visible_after_event
                                        // false. Its event_name gives the reason for hiding
                                        // directly: to avoid an animation showing when the page is
                                        // already hidden.
                                        id = "f22905eb-f2df-4613-923d-b074f8340c5b",
                                         do_event= System.eventtype.keyvalue_changed,
                                          do_event_param = new System.param_info()
                                        {
                                            id = "9abd1efb-5c93-4b0b-9bc2-4a1866b0fa5f",
                                              val="0",
                                             key="stand-by-mode-go",
                                        },
                                    },
                                    new System.do_event_info()
                                    {
                                        id = "647496e2-21e7-44fe-b588-5f3edaccbd9d",
                                          do_event= System.eventtype.hide,
                                          event_name="直接隐藏，避免当前已隐藏的情况下看到动画",
                                          do_event_param = new System.param_info()
                                        {
                                            id = "084bbd9f-29bf-4c9b-a032-16ef12c9866e",
                                            animation_type=System.ShaderEffectType.FastHide,
                                            visible_after_event=false,
                                            target_uicode="page_epho_show",
                                        },
                                    }
                                }
                          },
                        }
                    },
                },
            };

            // Assigned to the root after the initializer has built the tree, replacing whatever
            // list events_after_loaded held. Its single unconditional block runs these steps in
            // order. It sets update-socket-interval to "1000" and sends pause-loading
            // synchronously. It sets printcount_value to "1", matching max_print_count 1 on the
            // count controls. It slides page_epho in from the bottom over 801 ms and leaves it
            // visible. It scrolls hist-lst to the top after a delay of 200. Last comes a
            // hist_data_slt_first step at delay 350, declared with enable false.
            o_solu.events_after_loaded = new List<System.condition_event_info>()
            {
                 //1. 【updatesocket间隔设置为1000】
                 new System.condition_event_info()
                 {
                    // No conditions are set on this block, so every load of the page queues all of
                    // its steps, including the disabled one, which keeps its settings but has
                    // enable false.
                    id = "ed6bd590-dd27-4a78-b30c-2210e1a0a6e1",
                    events = new List<System.do_event_info>()
                    {
                        new System.do_event_info()
                        {
                            // The interval is passed as the string "1000" in val, with no
                            // target_uicode. The pause-loading step after it also names no target.
                            // In contrast, the print chain's pause and resume steps name the two
                            // loaders explicitly.
                            id = "11379e84-cac4-47cf-a935-0032fd4e01e5",
                            do_event = System.eventtype.event_ext,
                            do_event_param=new System.param_info()
                            {
                                 id = "437d47d1-ac94-4f3c-beb3-ecedf2b4a8ea",
                                  val="1000",
                            },
                            event_name="更新socket数据获取频率",
                            event_ext_name="update-socket-interval",
                        },
                        //打印中 loading动画 关不掉了，可注释
                        new System.do_event_info()
                        {
                            id = "2ea78ada-0d0e-4b2c-b690-5ff3f0c7172b",
                            do_event = System.eventtype.event_ext,
                            is_asyn=false,event_ext_name="pause-loading",
                        },
                        new System.do_event_info()
                        {
                            id = "d3fa5fd9-4244-495e-a2c9-26a658ef5ad7",
                            do_event = System.eventtype.printcount_value,
                            do_event_param=new System.param_info()
                            {
                                 id = "4d75ec9e-5799-4fd5-834a-d43e648e866c",
                                  val="1",
                            }
                        },

                        //播放slide动画
                        new System.do_event_info()
                        {
                            id = "5cf27d19-98f4-43c2-884a-ab6e602f48c2",
                            do_event = System.eventtype.event_ext,
                          do_event_param=new System.param_info()
                          {
                             id = "f5ca9d06-7b2a-4319-9e57-721cc7a6e192",
                             target_uicode="page_epho",
                             animation_dur_millsec=801,
                              val="animation_slide_fade_show_from_bottom",
                               visible_after_event=true,
                          },
                          event_ext_name="animation_local",
                        },
                        new System.do_event_info()
                        {
                            id = "ac4f361b-9708-4085-a6f3-c2b14185b3dc",
                            do_event = System.eventtype.event_ext,
                          do_event_param=new System.param_info()
                          {
                             id = "055c69e2-03b3-4437-b464-e03dfcfda6b9",
                             target_uicode="hist-lst",
                             animation_dur_millsec=801,
                          },do_event_delay=200,
                          event_ext_name="hist_data_scrolltop",
                        },
                        new System.do_event_info()
                        {
                            id = "a5a316ce-5fd3-4074-820a-55b1265d8bb2",
                            do_event = System.eventtype.event_ext,
                          do_event_param=new System.param_info()
                          {
                             id = "713b916f-9c97-40a0-80d4-e283e8396e28",
                             target_uicode="hist-lst",
                             animation_dur_millsec=801,
                          },do_event_delay=350,
                          event_name="禁用，默认不选中任何项",
                          event_ext_name="hist_data_slt_first",
                          enable=false,
                        },



                    }
                  }
            };
            // Returns the newly built root. Caching happens in the solu getter, not here. So
            // calling do_get_solu directly always yields a separate tree whose elements are not
            // the instances that solu hands out.
            return o_solu;
        }
    }
}
