/*
 * Builds the photo-type selection page as data: a tree of uiitem_base layers whose behaviour is
 * expressed as lists of condition_event_info and do_event_info rather than as C# logic. GetPage
 * first assembles the whole element tree in one object initializer, then attaches page-level
 * handler lists for fast keys, loading, a selection reset in do_events_1, and removal. Elements
 * reach one another only through uicode strings: do_event_ref runs another element's named event
 * list, and hide, visible, add_page and do_animation address their targets by uicode. Shared state
 * flows through key-value entries such as curr_photype, curr_page_code, enable-screen2 and
 * fast-key-inpage-disable, which events write and conditions read.
 */
using System.Collections.Generic;
using HorizontalAlignment = System.HorizontalAlignment;
using VerticalAlignment = System.VerticalAlignment;
using Stretch = System.Stretch;

namespace PhotoApp.View
{
    /// <summary>
    /// Holds no fields; all of its content comes from GetPage, so the class can be instantiated
    /// freely and called any number of times.
    /// </summary>
    public class V_Page_PhoType
    {

        /// <summary>
        /// Returns a freshly built tree on every call, so each caller owns its own object graph;
        /// the ids and uicodes inside are fixed literals, so two trees built by separate calls
        /// carry identical identifiers. The root is created first and its handler lists are
        /// assigned afterwards, because those lists reference uicodes defined inside the tree.
        /// </summary>
        public uiitem_base GetPage()
        {
            // Root page element whose uicode, ai1-page_slt_pho_type, is the name that other pages
            // and the handlers below use to show, animate and test this page. It starts with
            // visible = false; events_after_loaded later animates it in with visible_after_event =
            // true, so removing that animation would leave the page hidden.
            uiitem_base vlist = new uiitem_base
            {
                id = "9b1f73ac-7085-416e-b3c1-0e5a71724a60",
                uicode = "ai1-page_slt_pho_type",
                uiname = "选择拍照模式",
                visible = false,
                fit_to_screen_scl = true,
                render_type = 1,
                ele_childs = new List<uiitem_base>
                {
                     new uiitem_base
                     {
                        // Full-screen pure-colour layer, listed first among the root children,
                        // that fills the screen behind everything else with a flat light-grey
                        // colour given as four comma-separated components.
                        id = "94fb801f-2f28-4925-b1e0-1ed5a6e5921d",
                        uicode = "pure-mask-photype",
                        layer_type = layertype.PureColor,
                        stretch = Stretch.Fill,
                        fit_to_screen_scl = true,
                        bg_color = "255,226,226,226",
                    },
                     new uiitem_base
                     {
                        id = "23f48077-4601-43a8-a191-2fc9fc77318b",
                        uicode = "photype_bg",
                        layer_type = layertype.Img,
                        stretch = Stretch.Uniform,
                        fit_to_screen_scl = true,
                    },
                     new uiitem_base
                     {
                        id = "19220144-0ab6-4a22-9a2d-632dee6a7590",
                        uicode = "4cddd525-3bdc-4656-8a8a-6575f5af3b32",
                        enable_viewbox_corner = true,
                        horizontalAlignment = HorizontalAlignment.Right,
                        verticalAlignment = VerticalAlignment.Bottom,
                        width = 1080,
                        height = 1920,
                        enable_align_correct=true,
                        ele_childs = new List<uiitem_base>
                        {
                            new uiitem_base
                            {
                                // First child of the 1080×1920 frame: a Uniform-stretched
                                // background image covering the frame's full size. The title,
                                // logo, list and buttons after it are positioned by left and top
                                // inside that same 1080×1920 space. For example, the list group at
                                // left 65, width 950 ends at 1015, which leaves 65 units on each
                                // side of the 1080-wide frame, and top 330 plus height 1580
                                // reaches 1910, just inside the 1920 height.
                                id="e8d00ab2-116d-42c3-babc-4870a7ad06e6",
                                uicode = "45052263-1eb4-4360-88d0-8a133e23567e",
                                uiname = "功能背景",
                                layer_type = layertype.Img,
                                stretch = Stretch.Uniform,
                                width = 1080,
                                height = 1920,
                                file_path ="solu_assets\\screen-ver\\none.png",
                            },
                            //头部
                            new uiitem_base
                            {
                                id="42fec7ff-f8cb-4ecc-91fb-9f6a9eab3776",
                                uicode="img-title-photype",
                                uiname = "顶部title图片",
                                layer_type= layertype.Img,
                                width = 563,height = 194,left =253,top=88,
                                bitmap_caling_mode = bitmap_caling_mode.HighQuality,
                                file_path ="solu_assets\\screen-ver\\title-pho-type.png",
                            },
                            new uiitem_base
                            {
                                id="082f1223-7100-4e59-9472-b2e78dd821c6",
                                uicode="img-lg-photype",
                                uiname = "logo",
                                layer_type= layertype.Img,
                                width = 306,height = 63,left = 30,top = 30,
                                bitmap_caling_mode = bitmap_caling_mode.HighQuality,
                                file_path ="solu_assets\\screen-hor\\dalmero-hor.png",
                            },
                            //功能列表组
                            new uiitem_base
                            {
                                id = "bf582ce0-8cf2-40fe-bd73-c4edee165b0f",
                                uicode=  "photype_group_1",
                                uiname = "组-女生",
                                layer_type = layertype.Ext,
                                clip_to_bounds = false,
                                width = 950,height=1580,left = 65,top = 330,
                                ext_1= "UC_BG_List",
                                ext_2="single-row-offset-v:-0;item-count-per-row:2;row-height-pct:0.33;item-ver-align:top;item-margin:50,165;disable-scroll;",
                                ele_childs=new List<uiitem_base>
                                {
                                    new uiitem_base
                                    {
                                        // Single template item inside the list-type Ext group,
                                        // which is configured by ext_1 = "UC_BG_List" and by the
                                        // layout string in ext_2 (two items per row, scrolling
                                        // disabled). Two items of width 430 use 860 of the group's
                                        // 950 width. The bracketed tokens [photype], [groupno] and
                                        // [itemno] are not replaced anywhere in this method. Every
                                        // event target that refers to this item is written with
                                        // the same token pattern, so the pattern must stay
                                        // identical in the uicode and in all those targets.
                                        id = "7ad27f47-4b5b-41bf-9ab8-f6eb4a3f5ae9",
                                        uicode=  "container-photype-slt-[photype]-[groupno]-[itemno]",
                                        uiname = "组-[photype]-[groupno]-[itemno]",
                                        enable_viewbox_corner = true,
                                        clip_to_bounds = false,
                                        width = 430,height=450,
                                        enable_btnstyle = true,
                                        count_down_reverse = true,
                                        events_after_click = new List<condition_event_info>
                                        {
                                            new condition_event_info {
                                                // Tap handler that runs four steps in order: it
                                                // blocks further clicks on this item, schedules
                                                // their re-enabling, then runs do_events_2 (select)
                                                // before do_events_1 (confirm). So one tap both
                                                // highlights and confirms a type. The
                                                // select-then-confirm order matters because
                                                // do_events_2 writes curr_photype, and the
                                                // slt-one-photype step in do_events_1 is marked as
                                                // having to come after that keyvalue_changed.
                                                id = "2fd548e7-d1d0-4dab-930f-52e5dbf7bed5",
                                                events = new List<do_event_info>
                                                {
                                                    new do_event_info
                                                    {
                                                        // Debounce pair: this step disables clicks on the
                                                        // tapped item synchronously, and the next step
                                                        // re-enables them after do_event_delay = 500 ms. For
                                                        // example, a second tap at 300 ms is ignored, while
                                                        // one at 600 ms is accepted again. Both steps target
                                                        // the same templated uicode as the item itself, so
                                                        // they only affect the tapped item.
                                                        id = "135ea57d-e42a-4fa2-b18a-bfc0c94fa554",
                                                        do_event= eventtype.enable_click_false,
                                                        event_name = "禁止点击多次",
                                                        is_asyn= false,
                                                        do_event_param=new param_info{
                                                            id = "ec9512bd-1fea-454f-a738-227f8b943add",
                                                            target_uicode = "container-photype-slt-[photype]-[groupno]-[itemno]"
                                                        },
                                                    },
                                                    new do_event_info
                                                    {
                                                        id = "b00e433d-4de4-4ef4-ba62-9720e61af03f",
                                                        do_event= eventtype.enable_click_true,
                                                        do_event_delay = 500,
                                                        do_event_param=new param_info{
                                                            id = "31d64ffc-7086-4f6c-b386-59363743bc60",
                                                            target_uicode = "container-photype-slt-[photype]-[groupno]-[itemno]"
                                                        },
                                                    },
                                                    new do_event_info
                                                    {
                                                        id = "95ca0e4e-57f3-48bb-a3de-6f17575f7fc4",
                                                        do_event= eventtype.do_event_ref,
                                                        is_asyn= false,
                                                        do_event_param=new param_info{
                                                            id = "1b285a94-ed69-42b8-8902-fd51ab1dd5aa",
                                                            target_uicode = "container-photype-slt-[photype]-[groupno]-[itemno]",
                                                            ref_event_name = "do_events_2"
                                                        },
                                                    },
                                                    new do_event_info
                                                    {
                                                        id = "4607b931-8974-49ec-b0b2-7e8f7f85a4da",
                                                        do_event= eventtype.do_event_ref,
                                                        is_asyn= false,
                                                        do_event_param=new param_info{
                                                            id = "3d4664bf-f4a7-422b-882f-c7b19fc39e93",
                                                            target_uicode = "container-photype-slt-[photype]-[groupno]-[itemno]",
                                                            ref_event_name = "do_events_1"
                                                        },
                                                    },
                                                }
                                            }
                                        },
                                        //底座
                                        ele_childs = new List<uiitem_base>
                                        {
                                             new uiitem_base
                                            {
                                                // Selection highlight behind the item. It starts
                                                // hidden and is later shown only through
                                                // do_events_2's slide-in animation, which ends with
                                                // visible_after_event = true. It stretches to the
                                                // parent with a top value of -30, whereas its
                                                // siblings use positive values. The hard-coded hide
                                                // lists elsewhere name these highlights as
                                                // bg-container-photype-slt-1-1-1 through -1-1-7,
                                                // which matches this uicode only when [photype] and
                                                // [groupno] both resolve to 1.
                                                id = "7da352f7-7b90-47b2-9ec6-1100c8b7058b",
                                                uicode= "bg-container-photype-slt-[photype]-[groupno]-[itemno]",
                                                visible=false,
                                                layer_type = layertype.Img,
                                                stretch = Stretch.Fill,
                                                fit_to_parent_scl = true,
                                                fit_to_parent_scl_top = -30,
                                                file_path="solu_assets\\common\\bg-hv.png",
                                            },
                                             new uiitem_base
                                            {
                                                id="a86edad3-5a22-414b-bf30-f73d4736008f",
                                                uicode = "img-demo-[photype]-[groupno]-[itemno]-photype",
                                                uiname = "动态图",
                                                layer_type= layertype.Gif,
                                                width = 430,height=250,
                                                fit_to_parent_scl = true,
                                                fit_to_parent_scl_left = 60,
                                                fit_to_parent_scl_right = 110,
                                                fit_to_parent_scl_bottom = 155,
                                                bitmap_caling_mode = bitmap_caling_mode.HighQuality,
                                                count_down_reverse = true,
                                                file_path = "[demo-img-file-path]",
                                                count_down_inner_margin = "30,26,25,15",
                                            },
                                            new uiitem_base
                                            {
                                                id="f2f6a56a-4dd9-443c-bcb1-4bde1b488b61",
                                                uicode = "img-demo-[photype]-[groupno]-[itemno]-photype-title",
                                                uiname = "底座标题",
                                                layer_type= layertype.Img,
                                                width = 430,height=230,top =220,
                                                fit_to_parent_scl = true,
                                                fit_to_parent_scl_left = 10,
                                                fit_to_parent_scl_top = 220,
                                                fit_to_parent_scl_right = 10,
                                                bitmap_caling_mode = bitmap_caling_mode.HighQuality,
                                                count_down_reverse = true,
                                                file_path = "[demo-img-file-path-title]",
                                                count_down_inner_margin = "30,26,25,15"
                                            },
                                            new uiitem_base
                                            {
                                                id="8a8875f5-24b2-4342-afb1-45679ba409ae",
                                                uicode = "4d8a5781-a11e-4f6a-8d41-99964161fcc3",
                                                uiname = "触摸事件层",
                                                layer_type= layertype.PureColor,
                                                width = 430,height=230,
                                                fit_to_parent_scl = true,
                                                bg_color="0,0,0,0"
                                            },

                                        },

                                        do_events_1 = new List<condition_event_info>
                                        {
                                            new condition_event_info
                                            {
                                                // Confirm routine for one item, reached from the
                                                // item's own tap handler and from the confirm fast
                                                // key. In order, it stops every demo GIF, raises the
                                                // ext event slt-one-photype, and adds the
                                                // comic-style page. Only once that page add is done
                                                // does it conditionally mirror the add onto the
                                                // second screen. Finally it raises
                                                // curr-page-code-change.
                                                id = "cbd5a124-caa4-45ff-b7d4-45ec61616fa8",
                                                name = "确认拍照类型",
                                                events = new List<do_event_info>
                                                {
                                                    new do_event_info
                                                    {
                                                        // Stops the animated demo on all seven items at
                                                        // once, using a comma-separated target list. The
                                                        // list is written out literally as
                                                        // img-demo-1-1-1-photype through
                                                        // img-demo-1-1-7-photype, so an eighth item's GIF
                                                        // would not be stopped unless its uicode is appended
                                                        // here.
                                                        id = "3b00a593-9d8c-4244-898c-e739b07ced8e",
                                                        do_event = eventtype.gif_stop,
                                                        event_name = "停止gif播放",
                                                        is_asyn = false,
                                                        do_event_param = new param_info
                                                        {
                                                            id = "cf08ca35-3aa7-49f6-92c3-c49a931ff2a6",
                                                            target_uicode = "img-demo-1-1-1-photype,img-demo-1-1-2-photype,img-demo-1-1-3-photype,img-demo-1-1-4-photype,img-demo-1-1-5-photype,img-demo-1-1-6-photype,img-demo-1-1-7-photype"
                                                        }
                                                    },
                                                    new do_event_info
                                                    {
                                                        id = "57ac70b3-722c-455d-b4e6-b2fa797c8682",
                                                        do_event = eventtype.event_ext,
                                                        is_asyn = false,
                                                        event_name = "一定要在上面keyvalue_changed事件的后面",
                                                        event_ext_name = "slt-one-photype",
                                                    },
                                                    new do_event_info
                                                    {
                                                        id = "id-after-slt-one-photype-goto-page-[itemno]-1",
                                                        do_event = eventtype.add_page,
                                                        event_name = "一定要在上面event_ext事件的后面",
                                                        is_asyn = false,
                                                        do_event_param = new param_info
                                                        {
                                                            id = "b977e6d6-cb2c-498c-b6ea-8f792813e460",
                                                            target_uicode = "ai1-page_slt_comic_style"
                                                        },
                                                        events_after_done = new List<condition_event_info>
                                                        {
                                                            new condition_event_info
                                                            {
                                                                // Runs only when the key-value entry enable-screen2
                                                                // equals the string "true"; any other value, or no
                                                                // entry, skips the second-screen page. The check
                                                                // sits in events_after_done of the primary add_page,
                                                                // so the secondary page is never requested before
                                                                // the primary one has been added.
                                                                id = "85aa2bf9-46d3-4231-b967-e3ddc03002bd",
                                                                name = "条件性执行：启用副屏 ",
                                                                conditions = new List<do_event_conditon>
                                                                {
                                                                    new do_event_conditon
                                                                    { id = "831c86b5-5cdb-4a40-809f-e2ff2034b536", target_sysvar = condition_target_sysvar.KeyValueDict, target_sysvar_param = "enable-screen2", target_val = "true", },
                                                                },
                                                                events = new List<do_event_info>
                                                                {
                                                                    new do_event_info
                                                                    {
                                                                        // Adds the second-screen counterpart,
                                                                        // s2-ai1-page_slt_comic_style, after a 100 ms delay
                                                                        // counted from the completion of the primary page
                                                                        // add.
                                                                        id = "59a52cca-5d6a-44c4-8b1a-86dc4b6900fe",
                                                                        do_event = eventtype.add_page,
                                                                        do_event_delay = 100,
                                                                        do_event_param = new param_info
                                                                        {
                                                                            id = "f746a224-85c5-4b5a-9970-0837594d54fa",
                                                                            target_uicode = "s2-ai1-page_slt_comic_style"
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    },
                                                    new do_event_info
                                                    {
                                                        id = "5df538f1-fd01-4bbe-a66e-e442bb0a1fa0",
                                                        do_event = eventtype.event_ext,
                                                        event_ext_name = "curr-page-code-change",
                                                    },
                                                }
                                            }
                                        },

                                        count_down_inner_margin = "30,26,25,15",

                                        do_events_2= new List<condition_event_info>
                                        {
                                            new condition_event_info
                                            {
                                                // Select routine. It first records the chosen type
                                                // in curr_photype, then hides all seven highlights,
                                                // then slides in the highlight of the tapped item
                                                // from the bottom. Hiding before showing matters: if
                                                // the order were reversed, the hide list would also
                                                // catch the new highlight, because that list names
                                                // every item, including the tapped one.
                                                id="182b9b23-b62c-46d4-af63-594622b78bbe",
                                                name = "选中一个分类",
                                                events = new List<do_event_info>
                                                {
                                                    new do_event_info{
                                                        // Writes the key curr_photype with the literal value
                                                        // "[curr_photype]". The value holds a bracket token
                                                        // that this method never substitutes. The confirm
                                                        // fast key and slt-one-photype depend on this entry
                                                        // being set.
                                                        id = "2e7a6b2b-1525-4d5d-a7a0-e9ea57fa08cc",
                                                        do_event = eventtype.keyvalue_changed,
                                                        is_asyn= false,
                                                        do_event_param = new param_info{
                                                            id="674a8ba0-7201-45de-a84a-36b4c0ddd87f",
                                                            name = "选中当前拍照类型",
                                                            val = "[curr_photype]",
                                                            key = "curr_photype",
                                                        }
                                                    },
                                                    new do_event_info{
                                                        id = "4d9b0382-0ddb-4579-91d7-ee0577564b41",
                                                        do_event = eventtype.hide,
                                                        is_asyn= false,
                                                        do_event_param = new param_info
                                                        {
                                                            id="1f5c708e-251e-48fb-98ef-153c56908b8f",
                                                            target_uicode="bg-container-photype-slt-1-1-1,bg-container-photype-slt-1-1-2,bg-container-photype-slt-1-1-3,bg-container-photype-slt-1-1-4,bg-container-photype-slt-1-1-5,bg-container-photype-slt-1-1-6,bg-container-photype-slt-1-1-7,"
                                                        }
                                                    },

                                                    new do_event_info
                                                    {
                                                        id = "a9aa5bfe-7b6b-4e3e-b81e-e1c6c9e466a4",
                                                        do_event = eventtype.do_animation,
                                                        do_event_param = new param_info
                                                        {
                                                            id="af70e357-b5c2-4158-8565-19ac9fdbb2f9",
                                                            target_uicode = "bg-container-photype-slt-[photype]-[groupno]-[itemno]",
                                                            animation_type = ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromBottom,
                                                            visible_after_event = true
                                                        }
                                                    },
                                                }
                                            }
                                        }
                                    }
                                }
                            },

                            //功能按钮
                            new uiitem_base
                            {
                                id = "252b3170-18d1-4c6f-95fb-14666a9400f0",
                                uicode = "ai1-page_to_print-aistyle-close-photype",
                                uiname = "关闭",
                                layer_type = layertype.PureColor,
                                width = 55,height = 55,
                                left = 649,top = 9,
                                bg_color="1,255,0,0",
                                events_after_click =
                                      new List<condition_event_info>
                                      {
                                           new condition_event_info{
                                            // Close-button handler. It resets the counter and
                                            // raises curr-page-code-change before starting any
                                            // animation. It then animates ai1-page_slt_comic_style
                                            // with a slide-in from the left, passing page-default
                                            // as animation_viewold_code and visible_after_event =
                                            // false.
                                            id="a9707fce-c212-4f96-9046-377bccba27cf",
                                            events=new List<do_event_info>{
                                                 new do_event_info{
                                                    // Resets the counter first in the sequence, so the
                                                    // steps that follow in this handler are not cut
                                                    // short by a timeout that lands during the
                                                    // transition.
                                                    id = "f3d04565-66a5-4819-a5c8-56eee369a1fb",
                                                    do_event = eventtype.counter_reset,
                                                },
                                                  new do_event_info{
                                                     id = "b3db3a38-6871-4f94-b358-e940a417c1f4",
                                                     do_event = eventtype.event_ext,
                                                     event_ext_name = "curr-page-code-change",
                                                 },
                                                 new do_event_info{
                                                    id = "f97af958-5e71-48fc-a37b-e06018eae82e",
                                                    do_event = eventtype.do_animation,
                                                    do_event_param = new param_info
                                                    {
                                                        id="25365191-411b-4537-a0ae-06b881a63fd3",
                                                        target_uicode = "ai1-page_slt_comic_style",
                                                        animation_type = ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromLeft,
                                                        visible_after_event = false,
                                                        animation_viewold_code="page-default"
                                                    },
                                                       events_after_done=new List<condition_event_info>{
                                                            new condition_event_info{
                                                                 // Follow-up that runs after the close animation
                                                                 // finishes: it applies a visible event to
                                                                 // ai1-page_slt_comic_style, the same element the
                                                                 // animation just targeted.
                                                                 id="030b8b01-6376-4bc6-94e5-cc01fde7c75e",
                                                                 events= new List<do_event_info>{
                                                                     new do_event_info{
                                                                        // Targets ai1-page_slt_comic_style by uicode, so
                                                                        // renaming that page would silently break this step.
                                                                        id = "3bff2a82-e8af-4a51-a27e-4375be77196c",
                                                                        do_event=eventtype.visible,
                                                                        do_event_param = new param_info
                                                                        {
                                                                            id="03ab1a6c-7ea4-404b-bfc0-ba3921c6ed53",
                                                                            target_uicode="ai1-page_slt_comic_style"
                                                                        }
                                                                    }
                                                                 }
                                                            }
                                                       }
                                                },


                                            }
                                           }
                                      }

                            },
                            new uiitem_base
                            {
                                id="dddb8996-471c-4757-b193-bcb40810b017",
                                uicode = "page-counter-photype",
                                layer_type = layertype.PageCountDownPath,
                                uiname = "倒计时",
                                stretch = Stretch.Uniform,
                                width = 76,height = 16,left = 916,top = 166,
                                count_down_during_millsec = 60*1000,
                                events_after_pagetimeout=new List<condition_event_info>{ new condition_event_info{
                                    // Timeout handler for this page's countdown. It performs no
                                    // steps of its own. Instead it runs the events_after_click
                                    // list of code-gohome-photype through do_event_ref, so timing
                                    // out behaves exactly like pressing the home button, and any
                                    // change to the home sequence also changes what the timeout
                                    // does.
                                    id="55c56380-62b1-4d77-b2ef-10a7f41b7261",
                                    events=new List<do_event_info>{
                                        new do_event_info{
                                            // Forwards to code-gohome-photype's
                                            // events_after_click. Renaming that button's uicode or
                                            // its handler list breaks both this forwarding and the
                                            // home fast key.
                                            id="31e5423c-4c98-42e6-acac-96a0e0c785d1",
                                            do_event_param=new param_info{id="49b44413-c89c-488f-b7e3-4441369e637d",
                                            target_uicode = "code-gohome-photype",
                                            ref_event_name="events_after_click",
                                            },
                                            do_event= eventtype.do_event_ref,
                                        }
                                    }
                                } },
                                ext_1 = "16",
                                ext_2 = "2",
                                ext_3 = "80",
                                text_color="255,255,255,255",
                                text = "0:M1.72972,1.68115 Q1.82857,0.964467 2.38462,0.482558 Q2.94067,0.000650406 3.65735,0.000650406 L16.0387,0.000650406 L14.3088,12.382 Q14.1852,13.0987 13.6415,13.5806 Q13.0978,14.0625 12.3811,14.0625 L0,14.0625 L1.72972,1.68115 Z M6.35109,2.3237 L5.01658,11.7147 L9.68738,11.7147 L11.0219,2.3237 L6.35109,2.3237 Z;1:M5.06652 14.3086L0.371009 14.3086L1.92794 3.23705L0.000310659 3.50889L0.371009 0.938716L7.0683 -0.000389099L5.06652 14.3086Z;2:M10.8183 2.34713L6.0981 2.34713L5.87568 4.22534L1.18017 4.22534L1.77329 -0.00062561L15.8351 -0.00062561L14.6489 8.45131L4.7883 8.45131L4.34346 11.7382L13.2649 11.7382L14.3276 10.7991L13.8581 14.0859L1.47673 14.0859Q0.760042 14.0859 0.339917 13.604Q-0.0802079 13.1221 0.018645 12.4054L0.908322 6.10355L10.2746 6.10355L10.8183 2.34713Z;3:M10.2561 7.95832L1.80413 7.95832L2.1254 5.61056L10.5773 5.61056L11.0469 2.3237L1.65585 2.3237L1.97712 0.000650406L16.0637 0.000650406L14.309 12.382Q14.2102 13.0987 13.6541 13.5806Q13.0981 14.0625 12.4061 14.0625L6.20931e-05 14.0625L0.346047 11.7147L9.71237 11.7147L10.2561 7.95832Z;4:M2.27335 0.000650406L7.66083 0.000650406L5.09066 8.89742L8.74822 8.89742L9.88503 0.91504L9.06949 0.000650406L14.7041 0.000650406L13.4437 8.89742L15.3219 8.89742L15.0007 11.2452L13.1225 11.2452L12.727 14.0625L8.03153 14.0625L8.42694 11.2452L-0.000270963 11.2452L0.321001 8.89742L2.81704 0.593768L2.27335 0.000650406Z;5:M9.68738 11.664L10.3052 7.43799L0.914181 7.43799L1.85328 0.839545L1.03775 -0.000704765L16.0387 -0.000704765L15.7174 2.27291L6.35109 2.27291L5.93097 5.09023L15.322 5.09023L14.4076 11.664L14.3088 12.3312Q14.1852 13.0479 13.6415 13.5298Q13.0978 14.0117 12.3811 14.0117L-0.000208735 14.0117L0.44463 10.7248L1.26017 11.664L9.68738 11.664Z;6:M15.5138 2.3237L6.14753 2.3237L5.77683 4.91859L15.1431 4.91859L13.8828 14.0625L1.47673 14.0625Q0.760042 14.0625 0.339917 13.5806Q-0.0802079 13.0987 0.018645 12.382L1.77329 0.000650406L15.8351 0.000650406L15.5138 2.3237ZM5.45556 7.26635L4.81301 11.7147L9.50853 11.7147L10.1264 7.26635L5.45556 7.26635Z;7:M14.0863 2.34713L7.26542 14.0859L2.59462 14.0859L9.31662 2.34713L-0.000270963 2.34713L0.345714 -0.00062561L14.4075 -0.00062561L14.0863 2.34713Z;8:M1.72972 1.70459Q1.85328 0.987905 2.40933 0.493639Q2.96538 -0.00062561 3.65735 -0.00062561L16.0634 -0.00062561L14.3088 12.4054Q14.2099 13.1221 13.6539 13.604Q13.0978 14.0859 12.3811 14.0859L-0.000208735 14.0859L1.72972 1.70459ZM6.35109 2.34713L5.88154 5.634L10.5771 5.634L11.0466 2.34713L6.35109 2.34713ZM5.56027 7.98176L5.01658 11.7382L9.7121 11.7382L10.2558 7.98176L5.56027 7.98176Z;9:M10.108 8.89742L0.741646 8.89742L1.97731 0.000650406L16.0639 0.000650406L14.3092 12.382Q14.2104 13.0987 13.6543 13.5806Q13.0983 14.0625 12.4063 14.0625L0.000248373 14.0625L0.370947 11.7147L9.71255 11.7147L10.108 8.89742ZM6.35155 2.3237L5.73372 6.54966L10.454 6.54966L11.0471 2.3237L6.35155 2.3237Z;s:M7.36479 8.05721L7.58721 6.40142L0.4698 6.40142L1.43362 0.000686646L12.8017 0.000686646L12.3322 3.06513L8.22976 3.06513L8.3039 2.37316L5.46187 2.37316L5.21474 4.02895L12.1097 4.02895L11.6155 8.77389Q11.4425 9.49058 10.8246 9.96013Q10.2068 10.4297 9.49013 10.4297L0.000248373 10.4297L0.4698 7.1181L1.18648 8.05721L7.36479 8.05721Z;"
                            },
                     //返回按钮
                            new uiitem_base
                            {
                                id = "1a6d39fa-b32e-4916-bc56-8e4abbfeb4c4",
                                uicode = "code-gohome-photype",
                                uiname = "返回主页",
                                layer_type = layertype.Img,
                                width = 111,height = 111,
                                left = 75,top = 105,
                                enable_btnstyle = true,
                                file_path="solu_assets\\screen-ver\\home.png",
                                events_after_click = new List<condition_event_info>
                                    {
                                     new condition_event_info
                                     {
                                        // Home sequence, shared by taps on this button, the
                                        // countdown timeout and the home fast key. In order, it
                                        // publishes "home", raises curr-page-code-change, and
                                        // resets the counter. It then adds page-default. After 200
                                        // ms it slides this page out over 801 ms, and finally it
                                        // forwards the same click to the second-screen button when
                                        // enable-screen2 is "true".
                                        id="0b8e23d3-d766-43af-9362-c778dfcfe3aa",
                                        events = new List<do_event_info>
                                        {
                                            new do_event_info
                                            {
                                                // Publishes a subscriber message whose val is
                                                // "home"; no target uicode is set, so the message is
                                                // not addressed to a specific element.
                                                id = "19beb7b7-3fa4-4080-81d8-e8582d0d101d",
                                                do_event = eventtype.publish_subscriber,
                                                do_event_param = new param_info{
                                                    id = "f4b5cfe5-be6c-434b-a37f-601ceefaeed9",

                                                    val = "home"
                                                }
                                            },
                                            new do_event_info{
                                                id = "752b851c-fa6c-42e1-bfbb-9a85968241a7",
                                                do_event = eventtype.event_ext,
                                                event_ext_name = "curr-page-code-change",
                                            },
                                              new do_event_info{
                                                  id = "e5947a4b-15c9-4f54-8a29-acc1c5e0de97",
                                                do_event=eventtype.counter_reset},

                                            new do_event_info
                                            {
                                                id = "a8db44d0-52be-4433-8adb-dab9831c87e3",
                                                do_event= eventtype.add_page,
                                                is_asyn= false,
                                                do_event_param = new param_info
                                                {
                                                    id="882244a6-5fd5-4d1a-81d6-194a27965413",
                                                    target_uicode = "page-default"
                                                }
                                            },
                                            new do_event_info
                                            {
                                                id = "179a60ae-77c0-4b5c-825a-5ee68bd25973",
                                                do_event = eventtype.do_animation,
                                                do_event_delay = 200,
                                                do_event_param = new param_info
                                                {
                                                    id="051a25e7-de14-4b08-8299-4542f2ec32bc",
                                                    target_uicode = "ai1-page_slt_pho_type",
                                                    animation_type = ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromLeft,
                                                    animation_dur_millsec = 801,
                                                    visible_after_event = false
                                                },
                                                events_after_done=new List<condition_event_info>
                                                       {
                                                           new condition_event_info
                                                           {
                                                                // Runs after the 801 ms slide-out of this page
                                                                // completes: it issues a visible event on
                                                                // ai1-page_slt_pho_type. Because it is chained
                                                                // through events_after_done, it cannot fire before
                                                                // the animation ends.
                                                                id = "66de134d-6d5e-429c-a46f-542a949bc69f",
                                                                events = new List<do_event_info>
                                                                {
                                                                    new do_event_info
                                                                    {
                                                                         // Targets the page itself by its own uicode. This is
                                                                         // the same string that the fast-key conditions and
                                                                         // the loaded animation use to find the page.
                                                                         id = "42de9142-2519-410a-8707-f8c5adffe8ae",
                                                                        do_event_param = new param_info
                                                                        {
                                                                            id="718647aa-2948-4a5d-a750-fab62904fc8a",
                                                                            target_uicode = "ai1-page_slt_pho_type"
                                                                        },
                                                                         do_event = eventtype.visible,
                                                                    },
                                                                }
                                                           }
                                                       }
                                            },

                                            new do_event_info
                                            {
                                                id = "734c7605-5c63-44c2-b1ad-33e3a2ed7476",
                                                do_event_delay=100,
                                                events_after_done=new List<condition_event_info>
                                                {
                                                    new condition_event_info { 
                                                        // Second-screen mirror of the home action. The
                                                        // enclosing step sets no do_event, only a 100 ms
                                                        // delay and this follow-up. The follow-up runs only
                                                        // when enable-screen2 equals "true", and then runs
                                                        // the click handler of s2-code-gohome-photype.
                                                        id= "ecb0ec33-9b15-47cf-84b4-e1cd1e8e4603",
                                                        name= "条件性执行：启用副屏 ",
                                                        conditions = new List<do_event_conditon>
                                                        {
                                                            new do_event_conditon
                                                            { id= "43560804-7209-47dc-8d5b-05da681bc363", target_sysvar=condition_target_sysvar.KeyValueDict,target_sysvar_param= "enable-screen2", target_val ="true",},
                                                        }
                                                        , events = new List<do_event_info>{
                                                            new do_event_info{

                                                             // Invokes events_after_click on
                                                             // s2-code-gohome-photype, so the second-screen page
                                                             // goes home through its own handler rather than by
                                                             // copying the steps above.
                                                             id = "a1211e82-639b-47ef-b889-c6682d4e05c3",
                                                                do_event_param = new param_info
                                                                {
                                                                   id="dcd41e9f-f89b-49f2-8624-edaab18926e9",
                                                               target_uicode = "s2-code-gohome-photype",
                                                               ref_event_name="events_after_click"

                                               },
                                                do_event= eventtype.do_event_ref,}
                                                        } }
                                                }
                                            }

                                        }
                                     }
                                    }
                            },
                        }
                    }
                }
            };

            // Fast-key handlers, one per subscriber message type: home, cycle to the next type,
            // and confirm. Every handler requires four conditions together: its fastkey subscriber
            // type; fast-key-inpage-disable not equal to "1"; curr_page_code equal to this page's
            // uicode; and this page element itself matched against "true". As a result, a key
            // pressed while another page is current does nothing here.
            vlist.events_after_subscribe = new List<condition_event_info>
                 {
                    new condition_event_info { 
                         // Home fast key: after passing the shared gates, it marks a fast key as
                         // in progress and then reuses the home button's click list. As a result,
                         // keyboard and touch navigation stay identical.
                         id="63b4a48c-b3c2-4ba7-8c11-27dfa23810fe",
                         name= "快捷键：返回首页", 
                         conditions = new List<do_event_conditon>
                         {
                             new do_event_conditon
                            { id="2ac2a88a-afc1-4caf-84fa-c2b015d4fb3b",target_cat=condition_target_cat.Subscriber, subscriber_type="fastkey:page_photype_home"},
                             new do_event_conditon
                            { id="58589e50-a113-4e67-9ab9-9bfc6bd9d038", target_sysvar= condition_target_sysvar.KeyValueDict,target_sysvar_param="fast-key-inpage-disable",compare_type=comppare_type.SameNot, target_val="1",name="快捷键模式临时是否可用" },
                            new do_event_conditon
                            { id="9f17d930-eabe-47de-82ca-fbe797db14d8",target_sysvar= condition_target_sysvar.KeyValueDict,target_sysvar_param="curr_page_code", target_val= "ai1-page_slt_pho_type",name="指定页面可见" },
                            new do_event_conditon
                            { id="0e443957-3b17-4c6f-981e-dc6e6ac759cb", target_cat=condition_target_cat.CustomEle, target_uicode = "ai1-page_slt_pho_type", target_val="true" },


                         },
                         events = new List<do_event_info>{
                             new do_event_info{
                                     // Raises fastkey-doing before the real action in each of the
                                     // three handlers, so the in-progress flag is raised before
                                     // any navigation starts.
                                     id = "363942b6-2a88-4d9b-8bdd-77b5a59f95d5",
                                     do_event = eventtype.event_ext,
                                     event_ext_name = "fastkey-doing",
                                     event_name = "标记在执行快捷键事件，可用于防止重复性操作快捷键",
                              },
                              new do_event_info
                                        {
                                            id = "4cf82996-aab9-4606-8501-a2348ecd1f78",
                                            do_event=eventtype.do_event_ref,
                                            do_event_param = new param_info
                                            { id="5b022246-3b54-4b28-8287-f41afecdaea1",target_uicode = "code-gohome-photype",ref_event_name="events_after_click"},
                                      },
                         } },

                    new condition_event_info { 
                         id="93ca8b8d-22c6-4d89-9ce9-d292b947a27f",
                         name= "快捷键：循环切换风格", 
                         conditions = new List<do_event_conditon>
                         {
                             new do_event_conditon
                            { id="4e713701-9d25-4711-a2ef-8a2e537cddbc",target_cat=condition_target_cat.Subscriber, subscriber_type="fastkey:page_photype_catchange"},
                             new do_event_conditon
                            { id="3a018a56-a99b-4265-895b-aa196d4263eb", target_sysvar= condition_target_sysvar.KeyValueDict,target_sysvar_param="fast-key-inpage-disable",compare_type=comppare_type.SameNot, target_val="1",name="快捷键模式临时是否可用" },
                            new do_event_conditon
                            { id="f3c76572-a7d9-4512-ada6-a832ec0028d4",target_sysvar= condition_target_sysvar.KeyValueDict,target_sysvar_param="curr_page_code", target_val= "ai1-page_slt_pho_type",name="指定页面可见" },
                            new do_event_conditon
                            { id="d2caa31c-8278-4661-8d65-a99e253bbd6f", target_cat=condition_target_cat.CustomEle, target_uicode = "ai1-page_slt_pho_type", target_val="true" },


                         },
                         events = new List<do_event_info>{
                             new do_event_info{
                                     // Cycle fast key: after the fastkey-doing marker, it only
                                     // raises the ext event photype-fastkey-slt-next. No element
                                     // on this page is targeted directly, so the move to the next
                                     // type happens entirely through that ext event.
                                     id = "6afec4be-0427-4ca7-af7b-3c96a1eb7ead",
                                     do_event = eventtype.event_ext,
                                     event_ext_name = "fastkey-doing",
                                     event_name = "标记在执行快捷键事件，可用于防止重复性操作快捷键",
                              },
                              new do_event_info{
                                     id = "c279af19-f721-4984-9b0b-a0817965fdee",
                                     do_event = eventtype.event_ext,
                                     event_ext_name = "photype-fastkey-slt-next"
                              },



                         } },
                    new condition_event_info { 
                         id="76318c3d-4a61-40c4-b0c3-a44633ce931f",
                         name= "快捷键：确认类型", 
                         conditions = new List<do_event_conditon>
                         {
                             new do_event_conditon
                            { id="bbbf9d62-fa16-416d-b20c-504ced768e71",target_cat=condition_target_cat.Subscriber, subscriber_type="fastkey:page_photype_confirm"},
                             new do_event_conditon
                            { id="dcb46c4f-a501-4a12-8fa8-0693a947a894", target_sysvar= condition_target_sysvar.KeyValueDict,compare_type=comppare_type.SameNot,target_sysvar_param="fast-key-inpage-disable",  target_val="1",name="快捷键模式临时是否可用" },
                            new do_event_conditon
                            { id="03325edf-d6d9-4918-841b-8d6e4f3ba5b2",target_sysvar= condition_target_sysvar.KeyValueDict,target_sysvar_param="curr_page_code", target_val= "ai1-page_slt_pho_type",name="指定页面可见" },


                            new do_event_conditon
                            { id="79d5c80b-1cf8-44d9-8c2d-35dbcd9382bb", target_cat=condition_target_cat.CustomEle, target_uicode = "ai1-page_slt_pho_type", target_val="true" },
                            new do_event_conditon
                            { id="6373a81d-510d-4664-bd97-3e09c263f956", target_sysvar= condition_target_sysvar.KeyValueDict, target_sysvar_param="curr_photype", compare_type=comppare_type.SameNot},


                         },
                         events = new List<do_event_info>{
                             new do_event_info{
                                     // Confirm fast key: it adds a fifth condition on curr_photype
                                     // using SameNot with no target_val. After the marker, and
                                     // following a 100 ms delay, it runs do_events_1 on
                                     // container-photype-slt-1-1-{key:curr_photype_global}. This
                                     // target uses curly-brace key syntax instead of the
                                     // square-bracket tokens, and it reads curr_photype_global
                                     // rather than curr_photype.
                                     id = "23f87c5a-7b47-47f7-b5d2-5d1434e09181",
                                     do_event = eventtype.event_ext,
                                     event_ext_name = "fastkey-doing",
                                     event_name = "标记在执行快捷键事件，可用于防止重复性操作快捷键",
                              },
                              new do_event_info{
                                     id = "f0d53253-4f3f-4b54-aefc-c75d2c0976bd",
                                     event_name ="直接选中点击的类型",
                                     do_event=eventtype.do_event_ref,
                                     do_event_delay=100,
                                     do_event_param=new param_info{ id="fd154a56-f5ae-4bcd-9fb3-a42516c0d1df",target_uicode= "container-photype-slt-1-1-{key:curr_photype_global}",ref_event_name="do_events_1"}
                              },
                         } },
                 };

            // Load sequence. It sets the socket polling interval, starts this page's countdown,
            // and hides two hover elements named ai1-ai-item-1-hover and ai1-ai-item-3-hover. It
            // then slides and fades the page in from the bottom over 801 ms, and 200 ms later it
            // runs the page's own do_events_1 to clear any previous selection.
            vlist.events_after_loaded = new List<condition_event_info>
            {
                 new condition_event_info
                 {
                     // The steps run in list order. Starting the countdown here is what makes the
                     // 60 000 ms (60 × 1000) timeout, and therefore the automatic return home,
                     // begin counting from the moment the page loads.
                     id = "e03088c9-d74d-4188-9416-2a88a0dc524d",
                     events = new List<do_event_info>
                                                    {
                                                       new do_event_info{
                                                            // Passes val "1000" to the update-socket-interval
                                                            // ext event. Because the value is a string, the
                                                            // receiving handler must parse it.
                                                            id = "4ca8a919-06e6-4640-955c-efcb27c21069",
                                                            do_event_param=new param_info{id="dffa01b9-a92f-4b8f-ab36-1165b76533bc",val="1000"},
                                                            event_ext_name = "update-socket-interval",
                                           event_name = "更新socket数据获取频率",
                                                            do_event = eventtype.event_ext,
                                                        },
                                                        new do_event_info{
                                                            id = "df2d35a3-9e13-4c44-8914-f68c130ad585",
                                                            do_event_param=new param_info{id="6be79f15-a033-4cec-8afe-d0bfeb02faba",target_uicode = "page-counter-photype"},
                                                            do_event = eventtype.pagecountdown_start
                                                        },
                                                        new do_event_info{
                                                            id = "a2d609b8-fc9b-455d-9058-141c24dcdfd2",
                                                            do_event_param=new param_info{id="929a33f3-5040-4857-8a86-a389f2ece727",target_uicode = "ai1-ai-item-1-hover,ai1-ai-item-3-hover"},
                                                            do_event = eventtype.hide,
                                                        },
                                                        new do_event_info
                                                        {
                                                            id = "00a14ed4-d888-4aa1-a8ce-4250c25053f7",
                                                      do_event = eventtype.event_ext,
                                                            event_ext_name = "animation_local",
                                                            do_event_param = new param_info
                                                            {
                                                                id="d91ae0b9-ec77-44f3-a3e0-4c7b488b3c5e",
                                                                target_uicode = "ai1-page_slt_pho_type",
                                                                animation_dur_millsec = 801,
                                                                val="animation_slide_fade_show_from_bottom",
                                                                visible_after_event = true
                                                            }
                                                        },new do_event_info
                                                        {
                                                              id = "18ac365e-3dd6-4aee-be89-6492b3da4570",
                                                            do_event= eventtype.do_event_ref,
                                                            do_event_delay = 200,
                                                            do_event_param=new param_info
                                                            {
                                                                id="81a9e672-974a-40ca-b0ef-4fd9707d0f6b",
                                                                target_uicode = "ai1-page_slt_pho_type",
                                                                ref_event_name = "do_events_1"

                                                            },
                                                        },
                                                    }
                 }
            };
            // Page-level do_events_1 is a different list from the item-level do_events_1 with the
            // same name: do_event_ref resolves a list by target uicode plus list name. The load
            // handler targets ai1-page_slt_pho_type and therefore gets this reset, while item taps
            // target the container uicode and get confirm.
            vlist.do_events_1 = new List<condition_event_info>{
                                new condition_event_info
                                {
                                    // Reset routine. It hides every selection marker it knows of,
                                    // then writes curr-ai-style-param-name and curr_photype with
                                    // no val supplied, so the page starts without a chosen type or
                                    // style.
                                    id = "36ca3208-b6da-46de-abf5-1bbf472559e6",
                                    name = "使分类显示为初始状态",
                                    events = new List<do_event_info>
                                    {
                                        new do_event_info
                                        {
                                            // One hide call covers three sets of uicodes. The
                                            // first set is this page's seven highlights,
                                            // bg-container-photype-slt-1-1-1 through -1-1-7. The
                                            // second is content_group_2 to _6 and
                                            // container_cat_2_slt to _6_slt. The third is
                                            // container-slt-1-1 through 5-10, that is, five groups
                                            // of ten. Because the list is a fixed literal, any new
                                            // highlight must be appended here to be cleared on
                                            // load.
                                            id="57e438f5-61f5-428c-b6f1-4d30aeb48fca",
                                            event_name = "取消所有选中的风格项",
                                            do_event= eventtype.hide,
                                            is_asyn= false,
                                            do_event_param= new param_info
                                            {
                                                id="b00caa5b-17f6-43a3-bc36-d09f4dbfdf2d",
                                                target_uicode="bg-container-photype-slt-1-1-1,bg-container-photype-slt-1-1-2,bg-container-photype-slt-1-1-3,bg-container-photype-slt-1-1-4,bg-container-photype-slt-1-1-5,bg-container-photype-slt-1-1-6,bg-container-photype-slt-1-1-7,content_group_2,content_group_3,content_group_4,content_group_5,content_group_6,container_cat_2_slt,container_cat_3_slt,container_cat_4_slt,container_cat_5_slt,container_cat_6_slt,container-slt-1-1,container-slt-1-2,container-slt-1-3,container-slt-1-4,container-slt-1-5,container-slt-1-6,container-slt-1-7,container-slt-1-8,container-slt-1-9,container-slt-1-10,container-slt-2-1,container-slt-2-2,container-slt-2-3,container-slt-2-4,container-slt-2-5,container-slt-2-6,container-slt-2-7,container-slt-2-8,container-slt-2-9,container-slt-2-10,container-slt-3-1,container-slt-3-2,container-slt-3-3,container-slt-3-4,container-slt-3-5,container-slt-3-6,container-slt-3-7,container-slt-3-8,container-slt-3-9,container-slt-3-10,container-slt-4-1,container-slt-4-2,container-slt-4-3,container-slt-4-4,container-slt-4-5,container-slt-4-6,container-slt-4-7,container-slt-4-8,container-slt-4-9,container-slt-4-10,container-slt-5-1,container-slt-5-2,container-slt-5-3,container-slt-5-4,container-slt-5-5,container-slt-5-6,container-slt-5-7,container-slt-5-8,container-slt-5-9,container-slt-5-10"

                                            }
                                        },
                                        new do_event_info
                                        {
                                            id="9c5fc095-2d69-40e3-81fb-8f50d9aca78d",
                                            event_name = "默认当前没有任何选中风格",
                                            do_event = eventtype.keyvalue_changed,
                                            do_event_param=new param_info
                                            {
                                                id="ce7a513a-33eb-4b94-bdea-24ca23cc33c0",
                                                key="curr-ai-style-param-name"
                                            }
                                        },
                                        new do_event_info
                                        {
                                            id="e4e245c8-f441-416b-b928-c2db9bdcb867",
                                            event_name = "默认当前没有任何选中拍照类型",
                                            do_event = eventtype.keyvalue_changed,
                                            do_event_param=new param_info
                                            {
                                                id="16b0031d-3e44-4404-9bb6-4faa8d9646c4",
                                                key="curr_photype"
                                            }
                                        },
                                 }
                                },
                                };

            // Removal handler: when the page is removed, it raises scroll_lst_to_top for
            // photype_group_1. This runs even though that group's ext_2 layout string includes
            // disable-scroll.
            vlist.events_after_removed = new List<condition_event_info>
            {
                 new condition_event_info
                 {
                     // Holds a single step, so any additional cleanup on removal must be appended
                     // to this events list.
                     id = "3ca30bab-9eb8-43db-87fe-e7c834880774",
                     events =new List<do_event_info>
                     {
                          new do_event_info
                          {
                              // Passes the list group's uicode, photype_group_1, as target_uicode,
                              // so renaming that group requires changing this string as well.
                              id="7c736ad2-5ed2-4020-bd7f-0343aa13e0b9",
                              do_event= eventtype.event_ext,
                              do_event_param = new param_info
                              {
                                  id="12b3485c-461e-47e0-83a1-d3db9e65926f",
                                  target_uicode="photype_group_1"
                              },
                              event_name="所有风格列表滚动到顶部",
                              event_ext_name = "scroll_lst_to_top",
                          }
                     }
                 }
            };


            // Returns the root with all four handler lists attached; they are assigned after
            // construction, so they exist only on this returned instance.
            return vlist;
        }
    }
}
