/*
 * Builds, in one method, the data tree for an 800×480 home page: a root item, a background layer
 * and image, and a centered holder with five stacked full-size images and a start button. The
 * page's behaviour is data rather than code: click, subscribe and load lists hold steps for
 * whatever reads the tree, and these tie items together only by matching uicode, id and topic
 * strings. Five subscriber blocks form a slideshow ring in which each block animates its image and
 * publishes the next topic after 5000 ms, and the load list starts that ring. The button's click
 * steps disable the ring and move on, while a block listening for home enables it again. GetPage
 * builds a new tree on each call and keeps no state between calls.
 */
using System.Collections.Generic;
using System.Windows;
using HorizontalAlignment = System.HorizontalAlignment;
using VerticalAlignment = System.VerticalAlignment;
using Stretch = System.Stretch;

namespace PhotoApp.View
{
    /// <summary>
    /// Has no fields; the page exists only as the return value of GetPage, so two calls yield two
    /// separate trees that can be changed without affecting each other.
    /// </summary>
    public class S_Page_Default
    {
        /// <summary>
        /// Builds the tree in stages. First the root with its two base children, then the centered
        /// holder appended through ele_childs.Add, then the subscribe and load lists assigned to
        /// the root, and last the root's space_name. Nothing is read from outside the method; every
        /// size, offset, path, color and key in the tree is a literal written here.
        /// </summary>
        public uiitem_base GetPage()
        {
            // Root item of the page. Its uicode s2-page-default is also the target of the disabled
            // fade step in the load list, so renaming it would cut that link. Width and height
            // give an 800×480 design size that fit_to_screen_scl asks to be scaled to the screen,
            // and all child sizes and offsets below are laid out in that same 800×480 space.
            var S_page_default = new uiitem_base()
            {
                id = "s2-39f75b7d-49f4-4f6b-8063-f6e67df431c0",
                uicode = "s2-page-default",
                uiname = "首页",//home
                width = 800,
                height = 480,
                fit_to_screen_scl = true,
                ele_childs = new System.Collections.Generic.List<uiitem_base>
                {
                    new uiitem_base()
                    {
                    // First child, so first in list order: a background container the full 800×480
                    // size with a flat fill. bg_color is written as four comma-separated numbers,
                    // the same format used by every color string in this tree.
                    id = "s2-22f87c8e-3185-4ff8-b04b-6fee2b7b7344",
                    uicode = "s2-id-page-idx-bg",
                    layer_type=layertype.BG_Container,
                    stretch=Stretch.UniformToFill,
                    width = 800,
                    height = 480,
                    fit_to_parent_scl = true,
                    bg_color="255,226,226,226",
                    space_name= "s2",
                    },
                    new uiitem_base()
                    {
                    id = "s2-246b0d2e-18a6-4464-a646-b7411cbf95cc",
                    uicode= "s2-img_path_idx_bg",
                    layer_type=layertype.Img,
                    stretch=Stretch.UniformToFill,
                    width = 800,
                    height = 480,
                    fit_to_parent_scl = true,
                    space_name = "s2",
                    },
                }
            };
            // Appended after the root's initializer, so it lands third in ele_childs, after the
            // background container and the image with no file_path. It is centered, sized 800×480
            // and scaled to its parent like the two layers before it. ext_1 holds a free-form tag
            // string for any code that reads ext_1, not a typed setting.
            S_page_default.ele_childs.Add(new uiitem_base()
            {
                id = "43889c0d-d3f5-4da9-a3d6-41b4122c9eee",
                uicode = "90f02cba-bdaf-45b7-a765-a9a560dabdf5",
                space_name = "s2",               
                horizontalAlignment = HorizontalAlignment.Center,
                verticalAlignment = VerticalAlignment.Center,
                width = 800,
                height = 480,
                fit_to_parent_scl = true,
                ext_1 = "BG_Container_ViewBox",
                ele_childs = new List<uiitem_base>()
                {
                    new uiitem_base()
                    {
                        // Inner holder, again 800×480 and centered. Its children set left and top
                        // offsets in the 800×480 space; the button's offsets below work out to
                        // center it across that width.
                        id = "s2-21c3729e-2597-41ea-ad8e-e02787e73ba7",
                        uicode = "s2-94787cbf-b086-4dcd-8295-86904d14f00f",
                        space_name = "s2",               
                        horizontalAlignment = HorizontalAlignment.Center,
                        verticalAlignment = VerticalAlignment.Center,
                        width = 800,
                        height = 480,
                        ele_childs=new System.Collections.Generic.List<uiitem_base>
                        {
                        new uiitem_base()
                        {
                            // First of five stacked slideshow images that share one slot. Each is
                            // 802×482 at left −1, top −1, so it spans −1 to 801 across and −1 to
                            // 481 down, one pixel past every edge of the 800×480 holder. Only this
                            // image leaves visible unset; images 2 to 5 start with visible =
                            // false. The ring, click and home steps switch these five by their
                            // uicodes s2-idx-img-1 to s2-idx-img-5.
                            space_name = "s2",
                            id = "s2-c6b2e864-edf5-486b-bf28-06a7242d0479",
                            uicode = "s2-idx-img-1",
                            uiname = "idx-img-1",
                            layer_type = layertype.Img,
                            stretch = Stretch.UniformToFill,
                            width = 802,
                            height = 482,
                            left=-1,
                            top=-1,
                            bitmap_caling_mode=bitmap_caling_mode.LowQuality,
                            bg_color = "255,255,255,255",
                            solution_type_selfcat="-",
                        },
                         new uiitem_base()
                        {
                        space_name = "s2",
                        id = "s2-3cd2bbe8-4873-485f-bd36-a162df3b634c",
                        uicode = "s2-idx-img-2",
                        uiname = "idx-img-2",
                        visible = false,
                        layer_type = layertype.Img,
                        stretch = Stretch.UniformToFill,
                        width = 802,
                        height = 482,
                        left=-1,
                        top=-1,
                        bitmap_caling_mode=bitmap_caling_mode.LowQuality,
                        bg_color = "255,255,255,255",
                        },
                          new uiitem_base()
                        {
                        space_name = "s2",
                        id = "s2-0f551cb4-5570-4e07-b16c-aa9b2dc96ac8",
                        uicode = "s2-idx-img-3",
                        uiname = "idx-img-3",
                        visible=false,
                        layer_type = layertype.Img,
                        stretch = Stretch.UniformToFill,
                        width = 802,
                        height = 482,
                        left=-1,
                        top=-1,
                        bitmap_caling_mode=bitmap_caling_mode.LowQuality,
                        bg_color = "255,255,255,255",
                        },
                          new uiitem_base()
                        {
                        space_name = "s2",
                        id = "s2-331ac743-9b9c-41b9-aafe-748e7012fd46",
                        uicode = "s2-idx-img-4",
                        uiname = "idx-img-4",
                        visible=false,
                        layer_type = layertype.Img,
                        stretch = Stretch.UniformToFill,
                        width = 802,
                        height = 482,
                        left=-1,
                        top=-1,
                        bg_color = "255,255,255,255",
                        },
                          new uiitem_base()
                        {
                        space_name = "s2",
                        id = "s2-9c3d4a8e-dde2-4ba9-8583-af8dd1c891df",
                        uicode = "s2-idx-img-5",
                        uiname = "idx-img-5",
                        visible = false,
                        layer_type = layertype.Img,
                        stretch = Stretch.UniformToFill,
                        width = 802,
                        height = 482,
                        left=-1,
                        top=-1,
                        bitmap_caling_mode=bitmap_caling_mode.LowQuality,
                        bg_color = "255,255,255,255",
                        },
                        new uiitem_base()
                        {
                            id = "s2-84ee0940-0699-4295-b82f-2c29376f386c",
                            uicode = "s2-img-start-draw",
                            uiname = "开始创作",
                            layer_type=layertype.Img,
                            clip_to_bounds = false,                  
                            width = 242,
                            height = 66,
                            left=279,
                            top=307,
                            bitmap_caling_mode = bitmap_caling_mode.LowQuality,
                            enable_btnstyle=true,
                            file_path = "solu_assets\\screen-ver\\btn-start-draw.png",
                            bg_color = "1,0,0,0",
                            events_after_click=new System.Collections.Generic.List<condition_event_info>()
                            {
                                new condition_event_info()
                                {
                                    // Click handler of the start button, which is 242×66 at left
                                    // 279, top 307. Worked numbers: (800 − 242) / 2 = 279, so the
                                    // button is centered across, and it spans 307 to 373 down.
                                    // This single block has no conditions list. Its steps appear
                                    // in the order listed below, and two of them set is_asyn =
                                    // false.
                                    id = "s2-a6d42761-4f6f-4ab0-b002-8c66fcf17edc",
                                    events =  new System.Collections.Generic.List<do_event_info>
                                    {
                                        new do_event_info()
                                        {
                                            // Step 1 targets ids s2-id-ev-idx-ani-1 to 5, which
                                            // are the ids of the five ring steps in
                                            // events_after_subscribe, not item uicodes. The home
                                            // block enables the same five ids, so a rename must be
                                            // made in the ring, here and there together. The later
                                            // steps stop animations except those listed, show
                                            // s2-idx-img-1, start gif play on seven targets after
                                            // 200 ms, call the ext event idx-check-goto-page on
                                            // s2-ai1-page_slt_pho_type, and end with a visible
                                            // step switched off by enable = false.
                                            id = "s2-47ddd6e2-99d8-4e55-9dfa-5b93684ad3ad",
                                            do_event = eventtype.disable_do_event,
                                            is_asyn  = false,
                                            do_event_param = new param_info()
                                            {
                                                id= "s2-580fcca6-1d6d-4cd7-9d00-56e164bd70dc",
                                                target_uicode = "s2-id-ev-idx-ani-1,s2-id-ev-idx-ani-2,s2-id-ev-idx-ani-3,s2-id-ev-idx-ani-4,s2-id-ev-idx-ani-5",
                                                space_name = "s2",
                                            },
                                            event_name = "停止循环动画",
                                            space_name = "s2",
                                        },
                                        new do_event_info()
                                        {
                                            id = "s2-828150c3-6bcd-41d2-ad76-72b7791b4c6d",
                                            do_event = eventtype.stop_animation,
                                            do_event_param = new param_info()
                                            {
                                                val_text="except:idx-img-1,idx-img-2,idx-img-3,idx-img-4,idx-img-5,container_set_items",
                                                id = "s2-a6c0aba7-3d1e-443b-9a6b-2deb3f9ed49f",
                                                space_name = "s2",
                                            },
                                            is_asyn  = false,
                                            space_name = "s2",
                                        },
                                        new do_event_info()
                                        {
                                            id = "s2-3015ed9f-8c08-4fca-8612-acaa4061197c",
                                            do_event = eventtype.visible,
                                            do_event_param = new param_info()
                                            {
                                                target_uicode = "s2-idx-img-1",
                                                id = "s2-f7c74e5a-1a52-40ba-9bfc-58b9d61873ad",
                                                space_name = "s2",
                                            },
                                            space_name = "s2",
                                        },
                                        new do_event_info()
                                        {
                                            id = "s2-f410c1a1-bd1f-4c49-b33d-59afcc323acf",
                                            do_event = eventtype.gif_play,
                                            do_event_delay=200,
                                            do_event_param = new param_info()
                                            {
                                                target_uicode = "s2-img-demo-1-1-1-photype,s2-img-demo-1-1-2-photype,s2-img-demo-1-1-3-photype,s2-img-demo-1-1-4-photype,s2-img-demo-1-1-5-photype,s2-img-demo-1-1-6-photype,s2-img-demo-1-1-7-photype",
                                                id = "s2-1f209e73-37b6-4871-a94b-7eb215416aeb",
                                                space_name = "s2",
                                            },
                                            space_name = "s2",
                                            event_name="启动gif播放"
                                        },
                                        new do_event_info()
                                        {
                                            id = "s2-d77694f3-8be1-4891-a2bd-2f67ee09dbd0",
                                            do_event = eventtype.event_ext,
                                            is_asyn=false,
                                            do_event_param = new param_info()
                                            {
                                                target_uicode = "s2-ai1-page_slt_pho_type",
                                                id = "s2-66b6e652-a57d-4d9e-ba27-e063c4312c62",
                                                space_name = "s2",
                                            },
                                            space_name = "s2",
                                            event_name ="必须阻塞执行，因为要控制后面2个可用性 ",
                                            event_ext_name = "idx-check-goto-page"
                                        },
                                        new do_event_info()
                                        {
                                            id = "s2-id_ev_gotopage_sltstyle",
                                            do_event = eventtype.visible,
                                            enable=false,
                                            do_event_param = new param_info()
                                            {
                                                target_uicode = "s2-ai1-page_slt_comic_style",
                                                id = "s2-eaa3bfd5-bdbc-4f46-bd79-dcc09e36b239",
                                                space_name = "s2",
                                            },
                                            space_name = "s2",
                                        },
                                    }
                                },
                            },
                            effect_name = "DropShadowEffect;255,255,255,255;20;60;5;0.8",
                            space_name = "s2",
                        },
                        new uiitem_base()
                        {
                        id = "3cce87a1-0d0d-4ffb-ab55-eb0bdc129a73",
                        uicode = "2d9d49ac-b17d-472d-8beb-543a4ac2f104",
                        layer_type = layertype.BG_Container,
                        width = 242,
                        height = 66,
                        left = 279,
                        top = 307,
                        bg_color = "0,0,0,0",
                        events_after_click=new System.Collections.Generic.List<condition_event_info>()
                        {
                         new condition_event_info()
                         {
                         // Click list of a second item placed exactly over the button, at the same
                         // 242×66 size and left 279, top 307, with a bg_color of all zeros. It
                         // comes after the button in the holder's list. Its ext_1 string carries a
                         // click_enable_after_click_delay value of 500 for whatever parses ext_1.
                         id = "e72ae2ab-b14e-4d10-858c-3636dde47faa",
                         events=new List<do_event_info>(){
                         new do_event_info()
                         {
                          // The only step is do_event_ref. It holds no actions of its own; instead
                          // it names, by target_uicode img-start-draw and ref_event_name
                          // events_after_click, another item's click list. The reference is made
                          // of plain strings, so it points at whatever item that uicode matches.
                          id = "c7e43633-b8f4-4995-80bb-7e54e6e5c77b",
                          do_event = eventtype.do_event_ref,
                          do_event_param = new param_info()
                          {
                             id = "adc0d8bb-bad1-4152-b787-8e4e8033e21a",
                             target_uicode = "img-start-draw",
                             ref_event_name = "events_after_click",
                          }
                         }
                         }
                         }
                        },
                        ext_1 = "click_enable_after_click_delay:500;",
                        },
                        },
                    },
                },
            });
            // Subscribe list of the root. The first five blocks form a ring: block N fires when
            // topic show-idx-img-N is published, runs its follow-up on image N, and publishes the
            // next topic after 5000 ms, with block 5 publishing show-idx-img-1 to close the loop.
            // The sixth block listens for home and undoes the click handler's changes.
            S_page_default.events_after_subscribe = new List<condition_event_info>
            {
                new condition_event_info()
                {
                    // Ring block 1. Its condition and its publish step fix its place in the ring:
                    // it listens for show-idx-img-1 and publishes show-idx-img-2. The link between
                    // blocks lies only in these topic strings, not in their position in this list.
                    id = "s2-dbbcbb0e-0d84-4ef9-bc39-77e7a989202e",
                    name = "显示轮循1",
                    conditions = new List<do_event_conditon>
                    {
                        new do_event_conditon()
                        {
                            // Subscriber condition with subscriber_type show-idx-img-1. In this
                            // tree only block 5's publish step sends that val, so block 1 runs
                            // only at the start of a new lap, never right after load.
                            id = "s2-dbbd1fcb-9fd1-41ee-aab8-2f8d7c630e0e",
                            subscriber_type = "show-idx-img-1",
                            target_cat = condition_target_cat.Subscriber,
                        },
                    },
                    events = new List<do_event_info>()
                    {
                        new do_event_info()
                        {
                            // Ring step with id s2-id-ev-idx-ani-1. It sets no do_event of its own
                            // and does its work through events_after_done. This id is the handle
                            // that the click handler disables and the home block enables.
                            id = "s2-id-ev-idx-ani-1",
                            space_name = "s2",
                            events_after_done = new System.Collections.Generic.List<condition_event_info>()
                            {
                                new condition_event_info()
                                {
                                    // Unlike blocks 2 to 5, this follow-up first hides images 2 to
                                    // 5 and only then animates image 1. Since block 1 opens each
                                    // new lap, this clears any of the four images left shown in
                                    // the previous lap before image 1 is animated again.
                                    id = "s2-0eaa66ef-b6a3-44d7-bd01-03b1539eab1f",
                                    events = new List<do_event_info>()
                                    {
                                        new do_event_info()
                                        {
                                            // Hide step naming four uicodes in one comma-separated
                                            // target_uicode, the same list form used by every
                                            // multi-target step in this tree.
                                            id = "s2-92660a1d-3728-4659-bcde-b1d71805e1d8",
                                            do_event = eventtype.hide,
                                            do_event_param = new param_info()
                                            {
                                                target_uicode = "s2-idx-img-2,s2-idx-img-3,s2-idx-img-4,s2-idx-img-5",
                                                id = "s2-6bb6d00e-b5bd-4500-a9a4-a6f68c0cda85",
                                                space_name = "s2",
                                            },
                                            space_name = "s2",
                                        },
                                        new do_event_info()
                                        {
                                            id = "s2-59b2c2a9-b588-4219-a9cb-2ff40a0ef927",
                                            do_event = eventtype.do_animation,
                                            do_event_param = new param_info()
                                            {
                                                target_uicode = "s2-idx-img-1",
                                                id = "s2-48c413fa-8bec-42a6-b223-4f2134fde375",
                                                animation_dur_millsec=602,
                                                animation_type = ShaderEffectType.Transition_Blinds_Show,
                                                space_name = "s2",
                                            },
                                            space_name = "s2",
                                        },
                                    },
                                },
                            },
                        },
                        new do_event_info()
                        {
                            id = "s2-id-idx-loop-intv-subs-1",
                            space_name = "s2",
                            do_event = eventtype.publish_subscriber,
                            do_event_delay=5000,
                            do_event_param = new param_info()
                            {
                                val="show-idx-img-2",
                                id = "s2-db133d66-2fb8-4a9b-8494-38ca3727d98f",
                                space_name = "s2",
                            },

                        },
                    },
                },
                new condition_event_info()
                {
                    id = "s2-ef660e53-1013-4aff-9d0e-92b7085b822c",
                    name = "显示轮循2",
                    conditions = new List<do_event_conditon>
                    {
                        new do_event_conditon()
                        {
                            // Ring block 2's condition, subscriber_type show-idx-img-2. Two steps
                            // here publish this topic: block 1's delayed publish and the step in
                            // the load list. The second of these makes block 2, not block 1, the
                            // first ring block to run after the page loads.
                            id = "s2-d5b369e9-0e52-4289-97ec-07c6dea76ff4",
                            subscriber_type = "show-idx-img-2",
                            target_cat = condition_target_cat.Subscriber,
                        },
                    },
                    events = new List<do_event_info>()
                    {
                        new do_event_info()
                        {
                            // Ring step s2-id-ev-idx-ani-2; like the other ring steps it has no
                            // do_event and carries only an events_after_done list.
                            id = "s2-id-ev-idx-ani-2",
                            space_name = "s2",
                            events_after_done= new System.Collections.Generic.List<condition_event_info>()
                            {
                                new condition_event_info()
                                {
                                    // This follow-up holds a single animation step for image 2 and
                                    // hides nothing. No ring block hides image 1; only block 1
                                    // hides images 2 to 5.
                                    id = "s2-b7315dfb-970b-4291-9a15-8355ea6b1569",
                                    events = new List<do_event_info>()
                                    {
                                        new do_event_info()
                                        {
                                            // Animates s2-idx-img-2 for 602 ms with a slide-in
                                            // show type. Four of the five ring animations run 602
                                            // ms; the exception is block 3 at 2000 ms.
                                            id = "s2-86fe2528-b6ad-45f7-8c8c-13d50f5a3ffb",
                                            do_event = eventtype.do_animation,
                                            do_event_param = new param_info()
                                            {
                                                target_uicode = "s2-idx-img-2",
                                                id = "s2-e8a4358b-4496-4554-9e6d-073efd4d521d",
                                                animation_dur_millsec=602,
                                                animation_type = ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromRight,
                                                space_name = "s2",
                                            },
                                            space_name = "s2",
                                        },
                                    },
                                },
                            },
                        },
                        new do_event_info()
                        {
                            id = "s2-id-idx-loop-intv-subs-2",
                            space_name = "s2",
                            do_event = eventtype.publish_subscriber,
                            do_event_delay=5000,
                            do_event_param = new param_info()
                            {
                                val="show-idx-img-3",
                                id = "s2-c9ec5396-db07-4fae-aeec-6cdc24bc864a",
                                space_name = "s2",
                            },

                        },
                    },
                },
                new condition_event_info()
                {
                    id = "s2-c3a140b8-ccab-43b1-be29-1b753b949a90",
                    name = "显示轮循3",
                    conditions = new List<do_event_conditon>
                    {
                        new do_event_conditon()
                        {
                            // Ring block 3's condition, matched by block 2's publish of
                            // show-idx-img-3.
                            id = "s2-e33149ae-9b0d-4db0-9665-db6f3cffaaac",
                            subscriber_type = "show-idx-img-3",
                            target_cat = condition_target_cat.Subscriber,
                        },
                    },
                    events = new List<do_event_info>()
                    {
                        new do_event_info()
                        {
                            // Ring step s2-id-ev-idx-ani-3, one of the five ids named by both the
                            // click and home steps.
                            id = "s2-id-ev-idx-ani-3",
                            space_name = "s2",
                            events_after_done= new System.Collections.Generic.List<condition_event_info>()
                            {
                                new condition_event_info()
                                {
                                    // Follow-up holding one animation step for image 3.
                                    id = "s2-492c9ed6-daac-410a-9eef-ab7025fd9288",
                                    events = new List<do_event_info>()
                                    {
                                        new do_event_info()
                                        {
                                            // Runs for 2000 ms, longer than the other ring
                                            // animations. Worked through: if the next publish's
                                            // 5000 ms delay counts from when this block fires,
                                            // about 5000 − 2000 = 3000 ms of still image remain
                                            // before block 4 starts, against 4398 ms for a 602 ms
                                            // animation.
                                            id = "s2-a52cd90e-74c8-4ee7-9f8a-6cc85861b3be",
                                            do_event = eventtype.do_animation,
                                            do_event_param = new param_info()
                                            {
                                                target_uicode = "s2-idx-img-3",
                                                id = "s2-4f20550d-5113-4379-a65a-8fedbf26544c",
                                                animation_dur_millsec=2000,
                                                animation_type = ShaderEffectType.Transition_SwirlEffect_Show, 
                                                space_name = "s2",
                                            },
                                            space_name = "s2",
                                        },
                                    },
                                },
                            },
                        },
                        new do_event_info()
                        {
                            id = "s2-id-idx-loop-intv-subs-3",
                            space_name = "s2",
                            do_event = eventtype.publish_subscriber,
                            do_event_delay=5000,
                            do_event_param = new param_info()
                            {
                                val="show-idx-img-4",
                                id = "s2-6e0fa386-be89-40a2-bbb3-83dfad8d495d",
                                space_name = "s2",
                            },

                        },
                    },
                },
                new condition_event_info()
                {
                    id = "s2-7914387f-6157-43d9-9a0c-592e9c9665e7",
                    name = "显示轮循4",
                    conditions = new List<do_event_conditon>
                    {
                        new do_event_conditon()
                        {
                            // Ring block 4's condition, matched by block 3's publish of
                            // show-idx-img-4.
                            id = "s2-5d0c15a6-1b5d-4d2f-a98e-60997b0d4e52",
                            subscriber_type = "show-idx-img-4",
                            target_cat = condition_target_cat.Subscriber,
                        },
                    },
                    events = new List<do_event_info>()
                    {
                        new do_event_info()
                        {
                            // Ring step s2-id-ev-idx-ani-4, which has only an events_after_done
                            // list.
                            id = "s2-id-ev-idx-ani-4",
                            space_name = "s2",
                            events_after_done= new System.Collections.Generic.List<condition_event_info>()
                            {
                                new condition_event_info()
                                {
                                    // Follow-up with one animation step for image 4.
                                    id = "s2-ae544ba3-61aa-4aac-850a-3b3201b5ede5",
                                    events = new List<do_event_info>()
                                    {
                                        new do_event_info()
                                        {
                                            // Animates s2-idx-img-4 for 602 ms with a paper-fold
                                            // show type.
                                            id = "s2-3b0cedeb-1b35-4aae-a71c-19a538e41339",
                                            do_event = eventtype.do_animation,
                                            do_event_param = new param_info()
                                            {
                                                target_uicode = "s2-idx-img-4",
                                                id = "s2-e209147b-b87e-4e38-bdd5-e4d6acbc63d7",
                                                animation_dur_millsec=602,
                                                animation_type = ShaderEffectType.Distortion_PaperFold_Show,
                                                space_name = "s2",
                                            },
                                            space_name = "s2",
                                        },
                                    },
                                },
                            },
                        },
                        new do_event_info()
                        {
                            id = "s2-id-idx-loop-intv-subs-4",
                            space_name = "s2",
                            do_event = eventtype.publish_subscriber,
                            do_event_delay=5000,
                            do_event_param = new param_info()
                            {
                                val="show-idx-img-5",
                                id = "s2-362c09be-2dab-452b-8809-ca38a6249357",
                                space_name = "s2",
                            },

                        },
                    },
                },
                new condition_event_info()
                {
                    id = "s2-71ccbf14-4231-4565-a71e-e9bf95430c4b",
                    name = "显示轮循5",
                    conditions = new List<do_event_conditon>
                    {
                        new do_event_conditon()
                        {
                            // Ring block 5's condition, matched by block 4's publish of
                            // show-idx-img-5.
                            id = "s2-780d51d0-9e2b-40ad-b116-86756d83907f",
                            subscriber_type = "show-idx-img-5",
                            target_cat = condition_target_cat.Subscriber,
                        },
                    },
                    events = new List<do_event_info>()
                    {
                        new do_event_info()
                        {
                            // Ring step s2-id-ev-idx-ani-5, last of the five ids disabled on click
                            // and enabled on home.
                            id = "s2-id-ev-idx-ani-5",
                            space_name = "s2",
                            events_after_done= new System.Collections.Generic.List<condition_event_info>()
                            {
                                new condition_event_info()
                                {
                                    // Follow-up with one animation step for image 5.
                                    id = "s2-65005de5-f84c-4b34-8c09-8d6de14edc4d",
                                    events = new List<do_event_info>()
                                    {
                                        new do_event_info()
                                        {
                                            // Animates s2-idx-img-5 for 602 ms with the slide-in
                                            // hide-to-right type, while the other ring blocks use
                                            // show types. The sibling publish step then sends
                                            // show-idx-img-1 after 5000 ms, which hands control
                                            // back to block 1 and closes the ring. Five publish
                                            // delays of 5000 ms add up to 25000 ms per lap.
                                            id = "s2-a39e20f9-4b7e-4626-adf1-e425a0a037c8",
                                            do_event = eventtype.do_animation,
                                            do_event_param = new param_info()
                                            {
                                                target_uicode = "s2-idx-img-5",
                                                id = "s2-fd2fc2d5-15d6-434e-be78-5566756e7e8c",
                                                animation_dur_millsec=602,
                                                animation_type = ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToRight,
                                                space_name = "s2",
                                            },
                                            space_name = "s2",
                                        },
                                    },
                                },
                            },
                        },
                        new do_event_info()
                        {
                            id = "s2-id-idx-loop-intv-subs-5",
                            space_name = "s2",
                            do_event = eventtype.publish_subscriber,
                            do_event_delay=5000,
                            do_event_param = new param_info()
                            {
                                val="show-idx-img-1",
                                id = "s2-ad114194-869d-403e-8304-c0f864346690",
                                space_name = "s2",
                            },

                        },
                    },
                },

                 new condition_event_info()
                 {
                     id="s2-441fd236-dc28-484c-a2d9-966d67b35011",
                     name="当回到首页",
                     conditions = new List<do_event_conditon>()
                     {
                         new do_event_conditon()
                         {
                             // Home block condition, subscriber_type home. No step in this tree
                             // publishes home.
                             id = "s2-bf8d7a54-c0ca-46c9-a848-348b6fee1c3d",
                             subscriber_type = "home",
                             target_cat = condition_target_cat.Subscriber,
                         },
                     },
                     events = new List<do_event_info>()
                     {
                         new do_event_info()
                         {
                             // Enables the five ring step ids after 500 ms, undoing the click
                             // handler's disable step. The other home steps make all five images
                             // and s2-idx-img-border visible (2100 ms), set text on
                             // s2-txt_cat_slt_title (1000 ms), show image 1 (1000 ms), stop the
                             // seven gifs started on click (500 ms), run the ext event
                             // stop-animation-print (700 ms) and hide s2-page_loading with is_asyn
                             // = false (600 ms). If each delay counts from when the block fires,
                             // the order is 500, 500, 600, 700, 1000, 1000, 2100 rather than list
                             // order.
                             id = "s2-id-enable-loop-event",
                             do_event = eventtype.enable_doevent,
                             do_event_delay = 500,
                             do_event_param = new param_info()
                             {
                                 id = "s2-ad8bbd35-9f16-473d-a892-0e1fffdd2b75",
                                 target_uicode = "s2-id-ev-idx-ani-1,s2-id-ev-idx-ani-2,s2-id-ev-idx-ani-3,s2-id-ev-idx-ani-4,s2-id-ev-idx-ani-5",
                                 space_name = "s2",
                             },
                             space_name = "s2",
                             event_name = "恢复循环动画，稍微延迟，避免影响其他页面的过渡动画",
                         },
                         new do_event_info()
                         {
                             id = "s2-bb2a7a4a-5483-4f52-b993-380393224713",
                             do_event = eventtype.visible,
                             do_event_delay = 2100,
                             do_event_param = new param_info()
                             {
                                 id = "s2-bdb8db47-1aa0-4007-ae92-4a4d92c0470d",
                                 target_uicode = "s2-idx-img-1,s2-idx-img-2,s2-idx-img-3,s2-idx-img-4,s2-idx-img-5,s2-idx-img-border",
                                 space_name = "s2",
                             },
                             space_name = "s2",
                             event_name = "恢复循环动画，稍微延迟，避免影响其他页面的过渡动画",
                         },
                         new do_event_info()
                         {
                             id = "s2-a20df682-b3e2-4436-afec-8a687639b0ca",
                             do_event = eventtype.text_changed,
                             do_event_delay = 1000,
                             do_event_param = new param_info()
                             {
                                 id = "s2-id-p-set-default-catname-title",
                                 target_uicode = "s2-txt_cat_slt_title",
                                 space_name = "s2",
                             },
                             space_name = "s2",
                         },
                         new do_event_info()
                         {
                             id = "s2-603d6ddd-fd1c-423c-9fd8-73aea5524067",
                             do_event = eventtype.visible,
                             do_event_delay = 1000,
                             do_event_param = new param_info()
                             {
                                 id = "s2-f4574604-079e-4920-8994-7be3ce43ec6c",
                                 target_uicode = "s2-idx-img-1",
                                 space_name = "s2",
                             },
                             space_name = "s2",
                         },
                         new do_event_info()
                         {
                             id = "s2-3c9d9ec2-c6c2-4b7f-a6e8-43f36856c998",
                             do_event = eventtype.gif_stop,
                             do_event_delay = 500,
                             do_event_param = new param_info()
                             {
                                 id = "s2-38142c71-1428-4d9b-a6a9-881ff2fbb14a",
                                 target_uicode = "s2-img-demo-1-1-1-photype,s2-img-demo-1-1-2-photype,s2-img-demo-1-1-3-photype,s2-img-demo-1-1-4-photype,s2-img-demo-1-1-5-photype,s2-img-demo-1-1-6-photype,s2-img-demo-1-1-7-photype",
                                 space_name = "s2",
                             },
                             space_name = "s2",
                             event_name = "停止gif播放",
                         },
                         new do_event_info()
                         {
                             id = "s2-5e46c67c-4212-4048-85a0-5906be5b1d15",
                             do_event = eventtype.event_ext,
                             do_event_delay = 700,
                             do_event_param = new param_info()
                             {
                                 id = "s2-551c8423-2a6d-49f8-ac9d-5c4b1f9eb537",
                                 target_uicode = "s2-print-curr_slt_printtmplt",
                                 space_name = "s2",
                             },
                             space_name = "s2",
                             event_name = "播放重置打印动画",
                             event_ext_name = "stop-animation-print",
                         },
                         new do_event_info()
                         {
                             id = "s2-1e96f0c0-20c1-423f-87d0-586b3169f0d0",
                             do_event = eventtype.hide,
                             do_event_delay = 600,
                             is_asyn = false,
                             do_event_param = new param_info()
                             {
                                 id = "s2-54f0fe47-e0e9-45fd-bb26-d43d204352c6",
                                 target_uicode = "s2-page_loading",
                                 space_name = "s2",
                             },
                             space_name = "s2",
                             event_name = "隐藏所有非首页页面",
                         },
                     },
                 },

            };
            // Load list of the root: one block with two steps and no conditions.
            S_page_default.events_after_loaded = new List<condition_event_info>()
            {
                new condition_event_info()
                {
                    // Trace of the slideshow from load: image 1 is the only one visible at first.
                    // 5000 ms later show-idx-img-2 fires block 2, and each block then publishes
                    // the next topic. If delays count from each firing, block 3 runs at 10000 ms,
                    // block 4 at 15000, block 5 at 20000, and block 1 brings image 1 back at 25000
                    // ms.
                    id = "s2-30a805a8-7f3e-4d21-bef2-3397fe16ae6c",
                    events = new List<do_event_info>()
                    {
                        new do_event_info()
                        {
                            // Fade step for the page itself, 602 ms after a 100 ms delay,
                            // targeting s2-page-default. It stays in the list but is switched off
                            // by enable = false, so the publish step below is the only step that
                            // runs here.
                            id = "s2-5af4dd02-1d86-4131-9ab6-3a1ef999e3bb",
                            do_event = eventtype.do_animation,
                            do_event_delay = 100,
                            enable = false,
                            do_event_param = new param_info()
                            {
                                target_uicode = "s2-page-default",
                                id = "s2-a7568735-98ad-40ae-a633-67cb137600fb",
                                animation_dur_millsec = 602,
                                animation_type = ShaderEffectType.Mengpai_Transition_Fade_Show,
                                space_name = "s2",
                            },
                            space_name = "s2",
                        },
                        new do_event_info()
                        {
                            id = "s2-id-idx-loop-intv-subs-6",
                            space_name = "s2",
                            do_event = eventtype.publish_subscriber,
                            do_event_delay = 5000,
                            do_event_param = new param_info()
                            {
                                val = "show-idx-img-2",
                                id = "s2-889bf8a9-8efa-4190-8505-2efb71fe9801",
                                space_name = "s2",
                            },
                        },
                    },
                },
            };
            // Set last, on the root only. Many children and steps set their own s2 value above,
            // and this line does not pass it down to them.
            S_page_default.space_name = "s2";
            // Returns the freshly built root. Each call builds a new tree, so changes made to one
            // returned page do not carry over to the next call.
            return S_page_default;
        }
    }
}
