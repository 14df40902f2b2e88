/*
 * Builds, in one nested object initializer, the declarative tree for a style-selection page. The
 * tree holds a background, a left column of category rows, a right-hand area of style groups with
 * demo-image cards, and start, close, back and home controls. Items refer to one another only by
 * text: event parameters name targets through target_uicode or val_uicode. Bracketed tokens such
 * as [photype], [left-menu-num], [groupno] and [itemno] recur across uicodes and targets, so a
 * rename must be made everywhere the same text appears. Behaviour is held in condition_event_info
 * lists (events_after_loaded, events_after_click, events_after_done, do_events_1), which other
 * steps re-enter through do_event_ref.
 */
using System.Collections.Generic;
using HorizontalAlignment = System.HorizontalAlignment;
using VerticalAlignment = System.VerticalAlignment;
using Stretch = System.Stretch;

namespace PhotoApp.View
{
    /// <summary>
    /// Has no fields, so it keeps no state between calls. Every call to GetPage allocates a new set
    /// of uiitem_base, condition_event_info, do_event_info and param_info objects. Two returned
    /// trees therefore share no mutable item or event objects; only the immutable string literals
    /// are common to them.
    /// </summary>
    public class S_Page_PhoStyle
    {
        /// <summary>
        /// Returns the page root, which starts with visible set to false. Inside this tree, the one
        /// step aimed at the root with visible_after_event true is the animation_local extension at
        /// the end of events_after_loaded. The three exit paths (close, back and home) all animate
        /// the same root uicode with visible_after_event false and then remove_page it. That makes
        /// the root's uicode string the handle the page's whole lifecycle depends on.
        /// </summary>
        public uiitem_base GetPage()
        {
            // The design frame is 800 by 480 here and again in the two full-size wrappers below,
            // and most positioned controls stay inside it. For example, the start button reaches
            // 425 + 250 = 675 across and 374 + 71 = 445 down, and the back control ends at 672 +
            // 75 = 747. The root's first two children are a PureColor layer with Stretch.Fill and
            // an Img layer that sets no file_path, both with fit_to_parent_scl. The third child is
            // the wrapper whose ext_1 is BG_Container_ViewBox.
            uiitem_base pageroot = new uiitem_base()
            {
                id = "s2-6a998c5b-49e9-469d-af44-0acb8ab9aff7",
                uicode = "s2-ai1-page_slt_comic_style",
                uiname = "选择AI风格",
                visible = false,
                width = 800,
                height = 480,
                fit_to_screen_scl = true,

                ele_childs = new List<uiitem_base>()
                    {
                        new uiitem_base()
                        {   id = "s2-c8ab8cc0-b3aa-4cea-8649-531607818922",
                            uicode = "s2-pure-mask-aistyle",
                            layer_type = layertype.PureColor,
                            stretch = Stretch.Fill,
                            width = 800 ,
                            height = 480,
                            fit_to_parent_scl = true,
                            bg_color = "255,226,226,226" ,
                            space_name = "s2",
                        },
                        new uiitem_base()
                        {   id = "s2-bd478b85-2d4a-4701-abfd-26c45d79f0d6",
                            uicode = "s2-ai1-ai_bg",
                            layer_type = layertype.Img,
                            stretch = Stretch.UniformToFill  ,
                            width = 800 ,
                            height = 480,
                            fit_to_parent_scl = true,
                            bg_color = "255,255,255,255" ,
                            space_name = "s2",
                        },

                        new uiitem_base()
                        {
                                id= "ec2bf941-1f2c-4906-864e-70fac03b1cea",
                                uicode="2255d560-5285-4ad3-9064-a2882f72aee9",
                                horizontalAlignment= HorizontalAlignment.Center,
                                verticalAlignment= VerticalAlignment.Center,
                                width= 800,
                                height= 480,
                                fit_to_parent_scl=true,
                                ele_childs = new List<uiitem_base>(){

                                    new uiitem_base()
                                    {
                                        // Inner 800 by 480 frame that holds every control of the
                                        // page. Unlike its parent, it sets no fit_to_parent_scl,
                                        // so the scaling flags are set only at the root and the
                                        // BG_Container_ViewBox wrapper. The two transparent mask
                                        // items in this frame are each declared straight after the
                                        // control they match, with the same width, height and
                                        // offsets. Keep that pairing intact when reordering
                                        // children.
                                        id="s2-5b537446-beae-4751-831e-1b013f5cb9d0",
                                        uicode="s2-7f33a9ac-6ab3-47c9-a720-3b9f5fb94d2f",
                                        horizontalAlignment=HorizontalAlignment.Center,
                                        verticalAlignment=VerticalAlignment.Center,
                                        width=800,
                                        height=480,
                                        ele_childs = new List<uiitem_base>(){
                                            new uiitem_base()
                                            {
                                                // Full-size UniformToFill image background. The next
                                                // sibling is a 244 by 88 title image at left 41, top
                                                // 52, drawn with bitmap_caling_mode HighQuality.
                                                // Asset paths throughout the file are relative
                                                // strings written with doubled backslashes, which
                                                // the regular C# string literals turn into single
                                                // backslash separators. If a path is edited in a
                                                // verbatim or forward-slash form, the escaping has
                                                // to change with it.
                                                id="s2-a8fbadfe-6382-417f-9186-22f4b907226a",
                                                uicode="s2-247714ce-2e19-4e22-8d11-dbd2ae046778",
                                                uiname="功能背景",
                                                layer_type= layertype.Img,
                                                stretch= Stretch.UniformToFill,
                                                width= 800,
                                                height= 480,
                                                file_path= "solu_assets\\screen-ver\\none.png" ,
                                                space_name="s2"
                                            },

                                            new uiitem_base()
                                            {
                                                id="s2-07e96792-2446-4f4b-838f-a98ef44c8dd1",
                                                uicode="s2-img-title-slt-style",
                                                uiname="顶部title图片",
                                                layer_type= layertype.Img,
                                                width= 244,
                                                height= 88,
                                                left=41,
                                                top=52,
                                                bitmap_caling_mode= bitmap_caling_mode.HighQuality,
                                                file_path= "solu_assets\\screen-ver\\title-style.png" ,
                                                space_name="s2"
                                            },

                                            new uiitem_base()
                                            {
                                                width= 220,
                                                height= 280,
                                                left= 52,
                                                top= 162,
                                                id="s2-b4888e09-8067-4248-bbba-bc7a11be6601",
                                                uicode="s2-code-left-menu-lst-container",
                                                uiname="s2-切换按钮列表容器",
                                                ele_childs= new List<uiitem_base>(){
                                                    new uiitem_base()
                                                    {
                                                        // Category list, 220 wide and 550 high, inside a
                                                        // container only 280 high, so it overflows that
                                                        // container by 550 - 280 = 270 units. It sets
                                                        // clip_to_bounds false, and the container's ext_1
                                                        // string carries item-height:65 and UC_BG_Scroll.
                                                        // The uicode carries [photype], and the single child
                                                        // is a template row keyed by [left-menu-num]. Names,
                                                        // text colours and the number of rows come from
                                                        // tokens ([left-menu-name], [text-color-unslt],
                                                        // [text-color-slt]), so this code fixes only layout
                                                        // and events, not how many categories exist.
                                                        width= 220,
                                                        height= 550,
                                                        clip_to_bounds=false,
                                                        id="s2-f9ecb30f-5a59-4445-8fc9-85b56a207109",
                                                        uicode="s2-code-left-menu-lst-[photype]",
                                                        uiname="切换按钮列表",
                                                        ele_childs= new List<uiitem_base>(){
                                                            new uiitem_base() {
                                                                // Template row for one category, 220 by 55, with
                                                                // three children in a fixed order. The first is the
                                                                // normal-state container that owns the row's events.
                                                                // The second is a transparent mask of the same size.
                                                                // The third is the selected-state container, which
                                                                // starts with visible false. Selecting a row never
                                                                // hides the normal-state container; it only makes
                                                                // the _slt container visible. In this tree, the only
                                                                // hide step aimed at category rows is the
                                                                // s2-[left-menu-hide-code-lst-when-click] target of
                                                                // a category click.
                                                                clip_to_bounds=false,
                                                                id="s2-dd8b5200-c5db-46a6-bf0a-571e2aec88fe",
                                                                uicode="s2-left-menu-stylecat-[photype]-[left-menu-num]",
                                                                uiname="组-[left-menu-num]，项纵间距+105",
                                                                width= 220,
                                                                height= 55,
                                                                ele_childs= new List<uiitem_base>(){


                                                            new uiitem_base()
                                                            {
                                                                // Normal-state container, which holds both of the
                                                                // row's event lists. events_after_click is the
                                                                // animated path a click runs: it clears other rows,
                                                                // slides this row's selected state in, notifies the
                                                                // content area and changes a key. do_events_1 is a
                                                                // plain path that any do_event_ref naming this
                                                                // uicode with do_events_1 can run. That path only
                                                                // shows the selected state and its content group,
                                                                // and sets the title text.
                                                                clip_to_bounds=false,
                                                                id="s2-189cfab2-ab8a-453c-9ad4-189c57074519",
                                                                uicode="s2-container_cat-[photype]_[left-menu-num]",
                                                                uiname="正常状态",
                                                                width= 220,
                                                                height= 55,
                                                                events_after_click= new List<condition_event_info>(){
                                                                    new condition_event_info()
                                                                    {
                                                                        // Has no conditions list, unlike the branches on the
                                                                        // style cards and buttons, which test KeyValueDict
                                                                        // entries. Its five steps come in list order: hide
                                                                        // the earlier selection, animate this row's _slt
                                                                        // container in, call the s2_on_slt_stylecat
                                                                        // extension, set do_not_trigger_into_ont_style to
                                                                        // false, and set the s2-txt_cat_slt_title text to
                                                                        // [left-menu-name]. The extension step passes
                                                                        // val_text "[photype],[left-menu-num]" to
                                                                        // s2-content_group_container. For photype x and menu
                                                                        // number 2, that comma-joined pair reads "x,2".
                                                                        id="s2-e5577ee8-2023-4e18-814b-4fdb7a57ff46",
                                                                        events=new List<do_event_info>(){
                                                                            new do_event_info()
                                                                            {
                                                                                // Clears the old selection before the next step
                                                                                // animates this row's own selected state in with
                                                                                // visible_after_event true. For photype x and menu
                                                                                // number 2, that animation targets
                                                                                // s2-container_cat-x_2_slt, the uicode of the
                                                                                // selected-state container declared two siblings
                                                                                // later. If the token's list included this row and
                                                                                // the two steps were swapped, the freshly shown
                                                                                // state would be hidden again. is_asyn is false here
                                                                                // and on the extension and key-value steps, while
                                                                                // the animation and text steps leave it unset.
                                                                                id="s2-3d769293-0c70-4b3f-9ed6-482164b58c9a",
                                                                                do_event= eventtype.hide,
                                                                                is_asyn=false ,
                                                                                space_name="s2",
                                                                                do_event_param= new param_info()
                                                                                { id="s2-b54bcd21-2c85-4c93-b812-c99bada207fa",
                                                                                  target_uicode="s2-[left-menu-hide-code-lst-when-click]",
                                                                                  space_name="s2"
                                                                                }
                                                                            },
                                                                            new do_event_info()
                                                                            {
                                                                                id="s2-d8c92d4b-6d59-4a23-b98a-398d123ba8aa",
                                                                                do_event= eventtype.do_animation,
                                                                                space_name="s2",
                                                                                do_event_param= new param_info()
                                                                                { id="s2-483353f3-7f92-4c22-b323-081f1ceb0c29",
                                                                                  target_uicode="s2-container_cat-[photype]_[left-menu-num]_slt",
                                                                                  animation_type= ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromBottom,
                                                                                  space_name="s2",
                                                                                  visible_after_event=true
                                                                                }
                                                                            },
                                                                            new do_event_info()
                                                                            {
                                                                                id="s2-9e97bcd0-2b0f-4adf-8990-86819f12d433",
                                                                                do_event= eventtype.event_ext,
                                                                                is_asyn=false,
                                                                                space_name="s2",
                                                                                do_event_param= new param_info()
                                                                                { id="s2-cf2a3677-89a1-4795-be63-94ec0344ef52",
                                                                                  target_uicode="s2-content_group_container",
                                                                                  val_text="[photype],[left-menu-num]",
                                                                                  space_name="s2"
                                                                                },
                                                                                event_ext_name="s2_on_slt_stylecat"
                                                                            },
                                                                            new do_event_info()
                                                                            {
                                                                                id="890760bc-dc7f-4c55-aa8f-1bb8b6aaef19",
                                                                                do_event= eventtype.keyvalue_changed,
                                                                                is_asyn=false,
                                                                                do_event_param= new param_info()
                                                                                {
                                                                                    id="25f5b130-202c-46e3-8719-2b903a17f996",
                                                                                    val="false",
                                                                                    key="do_not_trigger_into_ont_style"
                                                                                }
                                                                            },
                                                                            new do_event_info()
                                                                            {
                                                                                id="s2-81080a78-0792-45a4-b955-d7f18841320d",
                                                                                do_event= eventtype.text_changed,
                                                                                space_name="s2",
                                                                                do_event_param= new param_info()
                                                                                {
                                                                                     id="s2-45e75759-74d7-4a61-94d3-b90b7de681af",
                                                                                      val_text="[left-menu-name]",
                                                                                      space_name="s2",
                                                                                      target_uicode="s2-txt_cat_slt_title",
                                                                                  }
                                                                            },
                                                                        }
                                                                    }
                                                                },
                                                                do_events_1= new List<condition_event_info>(){
                                                                    new condition_event_info()
                                                                    {
                                                                        // Non-animated selection path for this row. Compared
                                                                        // with the click list, it leaves out hiding other
                                                                        // rows, the s2_on_slt_stylecat extension and the
                                                                        // do_not_trigger_into_ont_style change. Any step
                                                                        // that reaches it must clear an earlier selection by
                                                                        // its own means, or two rows and two content groups
                                                                        // can be visible together. It keeps the same
                                                                        // text_changed step as the click list, so the shared
                                                                        // title reads [left-menu-name] on both paths.
                                                                        id="s2-a62eb055-aa3c-4dd1-9134-fa9fa5f3cefd",
                                                                        events=new List<do_event_info>(){
                                                                            new do_event_info()
                                                                            {
                                                                                // Shows two items through one comma-separated
                                                                                // target_uicode. The second name links categories to
                                                                                // content: the group template is named
                                                                                // s2-content_group-[photype]_[groupno], so this step
                                                                                // reaches a group only when the row's
                                                                                // [left-menu-num] equals that group's [groupno]. For
                                                                                // photype x and menu number 3, the targets become
                                                                                // s2-container_cat-x_3_slt and s2-content_group-x_3.
                                                                                // The animation on the click path, by contrast,
                                                                                // names only the _slt container.
                                                                                id="s2-c3155f85-5210-4c27-bb11-d3ccd05dd0ee",
                                                                                do_event= eventtype.visible,
                                                                                space_name="s2",
                                                                                do_event_param= new param_info()
                                                                                { id="s2-9650f6c4-cbf8-42a6-b0a2-ded9d3b5e5c7",
                                                                                  target_uicode="s2-container_cat-[photype]_[left-menu-num]_slt,s2-content_group-[photype]_[left-menu-num]",
                                                                                  space_name="s2",
                                                                                  visible_after_event=true
                                                                                }
                                                                            },
                                                                            new do_event_info()
                                                                            {
                                                                                id="s2-680fd33c-68ff-4f48-b916-f0000334c80a",
                                                                                do_event= eventtype.text_changed,
                                                                                space_name="s2",
                                                                                do_event_param= new param_info()
                                                                                {
                                                                                     id="s2-68feef70-b784-47ba-ba72-126959df7e1f",
                                                                                      val_text="[left-menu-name]",
                                                                                      space_name="s2",
                                                                                      target_uicode="s2-txt_cat_slt_title",
                                                                                  }
                                                                            },
                                                                        }
                                                                    }
                                                                },
                                                                ele_childs= new List<uiitem_base>(){
                                                                new uiitem_base()
                                                                {
                                                                    /****************正常状态背景**************/
                                                                    width= 220,
                                                                    height= 55,
                                                                    id="e560f1cb-87da-42e4-af29-e65861063b17",
                                                                    uicode="27f41944-96c1-4d93-8566-1fa6dac2b2bf",
                                                                    uiname="背景",
                                                                    layer_type= layertype.Img,
                                                                    stretch= Stretch.Fill,
                                                                    clip_to_bounds=false,
                                                                    corner_topRight=28,
                                                                    corner_bottomRight=28,
                                                                    file_path="solu_assets\\common\\menu-bg-dark.png" ,
                                                                    space_name="s2"

                                                                },
                                                                new uiitem_base()
                                                                {
                                                                    width= 240,
                                                                    height= 20,
                                                                    left=80,
                                                                    top=18,
                                                                    clip_to_bounds=false,
                                                                    id="s2-c1b32dca-cb2d-41a4-b762-1f8ce7d25ae6",
                                                                    uicode="s2-txt_cat-[photype]_[left-menu-num]",
                                                                    uiname="分类名称",
                                                                    horizontalAlignment= HorizontalAlignment.Left,
                                                                    text="[left-menu-name]",
                                                                    layer_type= layertype.Text,
                                                                    text_color="[text-color-unslt]",
                                                                    ext_2="text-split:1",
                                                                    ext_3="UC_Text_Split",
                                                                    space_name="s2",
                                                                    enable_click=false
                                                                },
                                                                new uiitem_base()
                                                                {
                                                                    /****************正常状态背景**************/
                                                                    width= 220,
                                                                    height= 81,
                                                                    id="s2-ab36eb56-f158-4d21-b7a7-6555ba4099b5",
                                                                    uicode="s2-118534d7-2b75-44a9-834f-be6455de92a7",
                                                                    uiname="背景",
                                                                    layer_type= layertype.PureColor,
                                                                    stretch= Stretch.Fill,
                                                                    clip_to_bounds=false,
                                                                    corner_topRight=28,
                                                                    corner_bottomRight=28,
                                                                    space_name="s2",
                                                                    bg_color="1,255,255,255"

                                                                }

                                                            },
                                                                space_name="s2"
                                                            },
                                                           new uiitem_base(){ //确保整个存在互动触发区,遮罩，mask
                                                                width= 220,
                                                                height= 55,
                                                                id="s2-189cfab2-ab8a-453c-9ad4-189c57074519-mask",
                                                                uicode="e64ec219-31ee-4d00-a74f-e590f1545913",
                                                                layer_type= layertype.PureColor,
                                                                bg_color="0,0,0,0",
                                                                events_after_click= new List<condition_event_info>(){
                                                                    new condition_event_info()
                                                                    {
                                                                        // Hit area over the row. It is a PureColor item with
                                                                        // bg_color 0,0,0,0, the same 220 by 55 size as the
                                                                        // normal container, and an id made from that
                                                                        // container's id with -mask appended. A click on it
                                                                        // runs no steps of its own; it only forwards by
                                                                        // do_event_ref, so the row's behaviour is defined in
                                                                        // one place. Its ext_1 sets
                                                                        // click_enable_after_click_delay to 500 and names
                                                                        // the normal container's s2-prefixed uicode for both
                                                                        // visible-ref and hide-ref.
                                                                        id="5e7e75eb-584f-4284-82d1-ec0299a143ba",
                                                                        events=new List<do_event_info>(){
                                                                            new do_event_info()
                                                                            {
                                                                                // Forwarding step that sets only do_event, the
                                                                                // target and ref_event_name. It has no space_name,
                                                                                // is_asyn or delay, and neither does its param.
                                                                                // ref_event_name selects the list by its property
                                                                                // name, events_after_click, so renaming that list
                                                                                // would need this string changed too. For photype x
                                                                                // and menu number 2, the target text expands to
                                                                                // container_cat-x_2.
                                                                                id="becde8c5-d1e8-4aff-ac36-58cae27280f3",
                                                                                do_event= eventtype.do_event_ref ,
                                                                                do_event_param= new param_info()
                                                                                {
                                                                                    id="5348f130-7c86-4a6b-9eee-2e690f6d8dc4",
                                                                                   target_uicode="container_cat-[photype]_[left-menu-num]",//外部定义自己后触发
                                                                                   ref_event_name="events_after_click",
                                                                                }
                                                                            }
                                                                        },
                                                                    }
                                                                },
                                                                ext_1= "click_enable_after_click_delay:500;visible-ref:s2-container_cat-[photype]_[left-menu-num];hide-ref:s2-container_cat-[photype]_[left-menu-num];",
                                                            },
                                                            new uiitem_base()
                                                            {
                                                                width= 220,
                                                                height= 55,
                                                                clip_to_bounds=false,
                                                                visible=false,
                                                                uiname="选中状态",
                                                                id="s2-576fd00f-45f1-4aaf-bfa5-62c3ab567f39",
                                                                uicode="s2-container_cat-[photype]_[left-menu-num]_slt",
                                                                ele_childs= new List<uiitem_base>(){
                                                                new uiitem_base()
                                                                {   width= 220,
                                                                    height= 55,
                                                                    id="s2-a6d23a3d-51ec-4de1-b625-7e2fcdccc675",
                                                                    uicode="689bb2da-afba-48d4-9189-d036996a118f",
                                                                    uiname="背景",
                                                                    layer_type= layertype.Img,
                                                                    stretch= Stretch.Fill,
                                                                    clip_to_bounds=false,
                                                                    corner_topRight=28,
                                                                    corner_bottomRight=28,
                                                                    file_path="solu_assets\\common\\menu-bg-light.png" ,
                                                                    space_name="s2"
                                                                },
                                                                new uiitem_base() { width= 240,
                                                                    height= 20,
                                                                    left=80,
                                                                    top=18,
                                                                    clip_to_bounds=false,
                                                                    id="s2-5aa242f1-d77c-4819-9a16-0384f127ac0c",
                                                                    uicode="s2-txt_cat-[photype]_[left-menu-num]_slt",
                                                                    uiname="分类名称",
                                                                    horizontalAlignment= HorizontalAlignment.Left,
                                                                    text="[left-menu-name]",
                                                                    layer_type= layertype.Text,
                                                                    text_color="[text-color-slt]",
                                                                    ext_2="text-split:1",
                                                                    ext_3="UC_Text_Split",
                                                                    space_name="s2",
                                                                    enable_click=false
                                                                },
                                                                new uiitem_base()
                                                                {
                                                                width= 220,
                                                                height= 55,
                                                                id="s2-a5ce9119-d3db-4c4f-9ecb-da0062be84ec",
                                                                bitmap_caling_mode= bitmap_caling_mode.HighQuality,
                                                                uicode="s2-8fdad4be-0adf-4421-8afb-b9a7d75ef6df",
                                                                uiname="背景",
                                                                visible=false,
                                                                layer_type= layertype.PureColor,
                                                                stretch= Stretch.Fill,
                                                                clip_to_bounds=false,
                                                                corner_topRight=40,
                                                                corner_bottomRight=40,
                                                                border_thickness="6",
                                                                border_color="255,255,255,255",
                                                                bg_color= "1,255,255,255",
                                                                space_name="s2"

                                                            }
                                                                },
                                                                space_name="s2"
                                                            }
                                                                },
                                                                space_name="s2"
                                                            }
                                                        },
                                                        space_name="s2"
                                                    }
                                                }
                                                ,
                                                ext_1="item-height:65;UC_BG_Scroll;",
                                                space_name="s2"
                                            },

                                            new uiitem_base()
                                            {
                                                id="s2-af062598-b20a-470f-99af-0df19a1bffeb",
                                                uicode="s2-content_group_container",
                                                width= 446,
                                                height= 285,
                                                left=321,
                                                top=60,
                                                clip_to_bounds=false,
                                                ele_childs= new List<uiitem_base>(){
                                                    new uiitem_base()
                                                    {
                                                        // Per-photo-type layer inside the 446 by 285
                                                        // s2-content_group_container. At 500 by 422 it is
                                                        // larger than its parent by 54 across and 137 down,
                                                        // and both it and its parent set clip_to_bounds
                                                        // false. The parent's ext_1 is UC_StyleList. Because
                                                        // this uicode adds [photype], each photo type has
                                                        // its own set of groups under the single container
                                                        // that the category click's extension step names.
                                                        width= 500,
                                                        height= 422,
                                                        id="s2-c4c7fba5-4567-4cec-ac66-1beaba38262a",
                                                        uicode="s2-content_group_container-[photype]",
                                                        clip_to_bounds=false,
                                                        ele_childs= new List<uiitem_base>(){
                                                            new uiitem_base()
                                                            {
                                                                // Template for one style group, named by [photype]
                                                                // and [groupno]. It starts hidden and is shown by a
                                                                // category's do_events_1 when the numbers match. It
                                                                // is an Ext layer: ext_1 is UC_BG_List, and ext_2 is
                                                                // a semicolon-separated mix of key:value settings
                                                                // (item-count-per-row:1, viewbox-height:420,
                                                                // single-row-offset-v:-50, item-ver-align:top) and
                                                                // bare flags (use-viewbox, single-one-center,
                                                                // disable-mask). item-margin appears three times in
                                                                // that string, and since the keys are plain text, a
                                                                // misspelt key is not caught when compiling.
                                                                width= 500,
                                                                height= 422,
                                                                id="s2-cd524a55-64dc-48b2-8c4d-787b7d3488b5",
                                                                uicode="s2-content_group-[photype]_[groupno]",
                                                                uiname="组-[photype]-[groupno]",
                                                                visible=false,
                                                                layer_type= layertype.Ext,
                                                                clip_to_bounds=false,
                                                                ext_1="UC_BG_List",
                                                                ext_2="item-margin:0;single-row-offset-v:-50;item-count-per-row:1;use-viewbox;viewbox-height:420;item-ver-align:top;item-margin:0,0;single-one-center;disable-mask;content-margin-bottom:0;item-margin:0;",
                                                                ele_childs= new List<uiitem_base>(){
                                                                    new uiitem_base()
                                                                    {
                                                                        // Template for one style card, keyed by [photype],
                                                                        // [groupno] and [itemno]. This card and the demo
                                                                        // image inside it both set count_down_reverse to
                                                                        // true and count_down_inner_margin to 30,26,25,15,
                                                                        // so changing one without the other gives the card
                                                                        // and its image different values. The card is 390 by
                                                                        // 620, and the highlight child below has exactly the
                                                                        // same size.
                                                                        width= 390,
                                                                        height= 620,
                                                                        id="s2-0bb11a63-dc9c-47dc-b7bb-24d7334e3267",
                                                                        uicode="s2-container-container-slt-[photype]-[groupno]-[itemno]",
                                                                        uiname="组-[photype]-[groupno]-[itemno]",
                                                                        count_down_reverse=true,//从上倒下，倒着消失，出现； 
                                                                        count_down_inner_margin="30,26,25,15",
                                                                        clip_to_bounds=false,
                                                                        ele_childs= new List<uiitem_base>(){
                                                                            new uiitem_base()
                                                                            {
                                                                                // Selection highlight for the card, hidden at the
                                                                                // start. The demo image's do_events_1 animates it in
                                                                                // by its uicode, which is the card pattern with -bg
                                                                                // appended: for photype x, group 2, item 4 that
                                                                                // reads s2-container-slt-x-2-4-bg. The demo image
                                                                                // that follows is 350 by 580 at left 20, top 20.
                                                                                // Since 20 + 350 + 20 = 390 and 20 + 580 + 20 = 620,
                                                                                // 20 units of the highlight's area lie outside the
                                                                                // image on every side.
                                                                                width= 390,
                                                                                height= 620,
                                                                                id="s2-315440f3-a156-43cb-afed-5dd57c14c645",
                                                                                uicode="s2-container-slt-[photype]-[groupno]-[itemno]-bg",
                                                                                uiname="旋转背景",
                                                                                visible=false,
                                                                                 layer_type= layertype.Img,
                                                                                file_path="solu_assets\\screen-ver\\img-bg-item-2.png" ,
                                                                                space_name="s2"

                                                                            },
                                                                            new uiitem_base()
                                                                            {
                                                                                width= 350,
                                                                                height= 580,
                                                                                left=20,
                                                                                top=20,

                                                                                id="s2-b785ca85-3797-4357-a255-3c0fc0e40b80",
                                                                                uicode="s2-img-demo-[photype]-[groupno]-[itemno]",
                                                                                uiname="示例图",
                                                                                layer_type= layertype.Img,
                                                                                bitmap_caling_mode= bitmap_caling_mode.HighQuality,
                                                                                file_path="[demo-img-file-path]",
                                                                                count_down_reverse=true,//从上倒下，倒着消失，出现；
                                                                                count_down_inner_margin="30,26,25,15",
                                                                                events_after_click= new List<condition_event_info>(){
                                                                                new condition_event_info()
                                                                                {
                                                                                    // The click list on the demo image is a single
                                                                                    // do_event_ref back to this same image's
                                                                                    // do_events_1. A direct click and any other step
                                                                                    // that runs do_events_1 on this uicode therefore
                                                                                    // take the same selection path. The image's
                                                                                    // file_path is the [demo-img-file-path] token, so no
                                                                                    // card's picture is fixed in this code.
                                                                                    id="s2-b592c9c3-bae6-429a-825b-6df079b93470",
                                                                                    events= new List<do_event_info>(){
                                                                                                new do_event_info()
                                                                                                {
                                                                                                    // The target is this image's own uicode,
                                                                                                    // s2-img-demo-[photype]-[groupno]-[itemno]. If the
                                                                                                    // uicode pattern above changes, this string must
                                                                                                    // change the same way, or the click will name a
                                                                                                    // different item. is_asyn is false on this step, and
                                                                                                    // event_name is descriptive text only.
                                                                                                    id="s2-1b368d8e-5d58-4969-bcb7-ff30875d2ebd",
                                                                                                    do_event= eventtype.do_event_ref ,
                                                                                                    is_asyn=false,
                                                                                                    space_name="s2",
                                                                                                    do_event_param= new param_info()
                                                                                                    {
                                                                                                        id="s2-0900f053-186c-4960-aaf1-f5e2beba7eb3",
                                                                                                        space_name="s2",
                                                                                                        target_uicode="s2-img-demo-[photype]-[groupno]-[itemno]",//外部定义自己后触发
                                                                                                        ref_event_name="do_events_1",
                                                                                                    },
                                                                                                    event_name="重置选中操作类型"
                                                                                                }
                                                                                            }
                                                                                }
                                                                                },
                                                                                do_events_1= new List<condition_event_info>(){
                                                                                    new condition_event_info()
                                                                                    {
                                                                                        // Selection list for one style card, in three steps.
                                                                                        // First it hides the joined set of highlights. Then
                                                                                        // it animates this card's -bg highlight in from the
                                                                                        // bottom with visible_after_event true. Last comes a
                                                                                        // step that sets no do_event and carries only id,
                                                                                        // space_name and events_after_done with two
                                                                                        // conditional branches. The hide comes first: if the
                                                                                        // joined set includes this card's own -bg, reversing
                                                                                        // the first two steps would hide the highlight that
                                                                                        // was just animated in.
                                                                                        id="s2-6d46bef6-ecfd-4eab-be17-1acde4324f44",
                                                                                        events= new List<do_event_info>(){
                                                                                            new do_event_info()
                                                                                            {
                                                                                                // Single-selection step, with is_asyn false. The
                                                                                                // root's reset list hides the same
                                                                                                // s2-[container-slt-hide-list-join] token, so
                                                                                                // clearing highlights on page reset and on picking a
                                                                                                // card depends on one shared definition of that
                                                                                                // token. The comma-joined form matches the
                                                                                                // two-target visible step in the category
                                                                                                // do_events_1.
                                                                                                id="s2-e0718ebe-b8e0-478e-8858-36a7fd5fb418",
                                                                                                do_event= eventtype.hide,
                                                                                                space_name="s2",
                                                                                                event_name="单选模式，取消其他所有已选中项",
                                                                                                is_asyn=false,
                                                                                                do_event_param= new param_info()
                                                                                                {
                                                                                                    id="s2-c83f709a-65d8-439b-8a36-981096822e19",
                                                                                                    space_name="s2",
                                                                                                    target_uicode="s2-[container-slt-hide-list-join]",//以选择的容器名，join起来的隐藏UI集合
                                                                                                }
                                                                                            },
                                                                                            new do_event_info()
                                                                                            {
                                                                                                id="s2-885f8e5f-2be4-43d7-be3a-4674fd402c9a",
                                                                                                do_event= eventtype.do_animation,
                                                                                                space_name="s2" ,
                                                                                                do_event_param= new param_info()
                                                                                                {
                                                                                                    id="s2-94e7c175-f3d0-4b9f-949c-e7518e3cc300",
                                                                                                    space_name="s2",
                                                                                                    target_uicode="s2-container-slt-[photype]-[groupno]-[itemno]-bg",
                                                                                                    animation_type= ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromBottom,
                                                                                                    visible_after_event=true,
                                                                                                }
                                                                                            },
                                                                                            new do_event_info()
                                                                                            {
                                                                                                id="s2-2b8d9285-bc24-448a-bf54-4d9aef83bc1e",
                                                                                                space_name="s2" ,
                                                                                                events_after_done= new List<condition_event_info>(){
                                                                                                    new condition_event_info()
                                                                                                    {
                                                                                                        // First of the two branches held by the carrier
                                                                                                        // step's events_after_done. When the KeyValueDict
                                                                                                        // entry aistyle-slt-type compares Same to fastkey,
                                                                                                        // it runs the start button's events_after_click
                                                                                                        // after 100 ms. In that case, picking a card also
                                                                                                        // triggers the pay-page check and delayed reset
                                                                                                        // without a press of s2-ai1-wait_pho_make. Both
                                                                                                        // branches test the same entry against the same
                                                                                                        // target value.
                                                                                                        id="s2-240ba27e-bc3e-41c0-8f02-9e7d50873a89",
                                                                                                        name="条件性执行：直接点击选中  直接跳转到下一个页面 ",
                                                                                                        conditions= new List<do_event_conditon>(){
                                                                                                            new do_event_conditon()
                                                                                                            {
                                                                                                                // target_sysvar KeyValueDict together with
                                                                                                                // target_sysvar_param aistyle-slt-type selects the
                                                                                                                // value read. target_val fastkey is what that value
                                                                                                                // is matched against, with compare_type Same. The
                                                                                                                // second branch repeats the key and the value but
                                                                                                                // sets no compare_type. Which branch runs for a
                                                                                                                // given value therefore depends on the default
                                                                                                                // comparison that do_event_conditon holds.
                                                                                                                id="s2-d6035304-b6cf-440f-99e4-2e4e25275a0f",
                                                                                                                target_val="fastkey",
                                                                                                                target_sysvar_param="aistyle-slt-type",
                                                                                                                compare_type= comppare_type.Same,
                                                                                                                target_sysvar= condition_target_sysvar.KeyValueDict
                                                                                                            }
                                                                                                        },
                                                                                                        events= new List<do_event_info>(){
                                                                                                            new do_event_info()
                                                                                                            {
                                                                                                                // Runs the events_after_click list of
                                                                                                                // s2-ai1-wait_pho_make, the start button declared
                                                                                                                // later in this frame. This is the same list that a
                                                                                                                // click on that button or on its mask reaches.
                                                                                                                // Changes to the start button's click list therefore
                                                                                                                // also change what this fastkey branch does.
                                                                                                                id="s2-ecf1b066-d765-4596-8400-a534f97f2e03",
                                                                                                                do_event= eventtype.do_event_ref,
                                                                                                                do_event_delay=100,//防止过快，连贯操作，需要有一些延时，提供水波纹动画效果的呈现
                                                                                                                space_name="s2" ,
                                                                                                                event_name="直接选中点击的风格01",
                                                                                                                do_event_param= new param_info()
                                                                                                                {
                                                                                                                    id="s2-f0c2f22b-1968-4a06-a5b1-64618aa73157",
                                                                                                                    space_name="s2",
                                                                                                                    target_uicode="s2-ai1-wait_pho_make",
                                                                                                                    ref_event_name="events_after_click"
                                                                                                                }
                                                                                                            }
                                                                                                        }
                                                                                                    },
                                                                                                    new condition_event_info()
                                                                                                    {
                                                                                                        id="s2-840b702f-eedb-4685-8ea8-b97682996106",
                                                                                                        name="条件性执行：快捷键选中 不跳转到下一个页面 ",
                                                                                                        conditions= new List<do_event_conditon>(){
                                                                                                            new do_event_conditon()
                                                                                                            {
                                                                                                                // Condition for the second branch: it reads the same
                                                                                                                // KeyValueDict key aistyle-slt-type against the same
                                                                                                                // target value fastkey, with compare_type left
                                                                                                                // unset.
                                                                                                                id="s2-13e6e06a-3dc3-47b4-b421-b60a29b62ee5",
                                                                                                                target_val="fastkey",
                                                                                                                target_sysvar_param="aistyle-slt-type",
                                                                                                                target_sysvar= condition_target_sysvar.KeyValueDict
                                                                                                            }
                                                                                                        },
                                                                                                        events= new List<do_event_info>(){
                                                                                                           new do_event_info()
                                                                                                            {
                                                                                                                // Extension step named scroll_target_to_view, with
                                                                                                                // no do_event_param, so nothing in this tree chooses
                                                                                                                // what it scrolls to. Unlike the first branch, it
                                                                                                                // references no start button and adds, removes or
                                                                                                                // hides no page.
                                                                                                                id="s2-81b1caae-8853-453e-8d8d-7bef959295f0",
                                                                                                                do_event= eventtype.event_ext,
                                                                                                                event_name="滚动到目标",
                                                                                                                space_name="s2",
                                                                                                                event_ext_name="scroll_target_to_view",
                                                                                                            },
                                                                                                        }//关联定义后再触发，这里可以不需要do_event_param
                                                                                                    },
                                                                                                },
                                                                                            },
                                                                                        },
                                                                                    }
                                                                                }
                                                                                ,
                                                                                space_name="s2"


                                                                            }
                                                                        },
                                                                        space_name="s2"
                                                                    }
                                                                },
                                                                space_name="s2"
                                                            }
                                                        },
                                                        space_name="s2"
                                                    }
                                                },
                                                space_name="s2"
                                                ,ext_1="UC_StyleList",
                                            },
                                             new uiitem_base()
                                            {

                                                width= 800,
                                                height= 58,
                                                id="428bd5e9-28f2-4260-9727-99a805f51d64",
                                                uicode="50a18c64-65e6-4c34-bdc2-6076f4962929",
                                                uiname="底部文字",
                                                visible=false,
                                                layer_type= layertype.Img,
                                                top=617,
                                                bitmap_caling_mode= bitmap_caling_mode.HighQuality,
                                                file_path="solu_assets\\common\\tip-curr-style.png" ,
                                                space_name="s2"

                                            },
                                            new uiitem_base()
                                            {
                                                width= 55,
                                                height= 55,
                                                left=649,
                                                top=9,
                                                id="s2-23f29675-e211-452a-92d4-2266473872b7",
                                                uicode="s2-ai1-page_to_print-aistyle-close",
                                                uiname="关闭",
                                                visible=false,
                                                layer_type= layertype.PureColor,
                                                bg_color="1,255,0,0" ,
                                                events_after_click= new List<condition_event_info>(){
                                                    new condition_event_info()
                                                    {
                                                        // Close control: a 55 by 55 PureColor hit area at
                                                        // left 649, top 9, with visible false and bg_color
                                                        // 1,255,0,0. Its click list has one animation step,
                                                        // and the page removal is nested in that step's
                                                        // events_after_done. The exit has two phases: the
                                                        // root slides down with visible_after_event false,
                                                        // then remove_page runs on the same uicode.
                                                        id="s2-c06ad9ad-eefa-4d21-99ed-c0fdec0ffda2",
                                                        events= new List<do_event_info>(){
                                                            new do_event_info()
                                                            {
                                                                // Animates the page root,
                                                                // s2-ai1-page_slt_comic_style, with the
                                                                // hide-to-bottom transition and visible_after_event
                                                                // false. Unlike the back and home paths, it sets no
                                                                // animation_dur_millsec and no do_event_delay, so it
                                                                // uses whatever defaults param_info and
                                                                // do_event_info hold for those values.
                                                                id="s2-b746ab78-1fc5-478f-bb61-c5f7e6c39054",
                                                                 do_event= eventtype.do_animation,
                                                                 space_name="s2",
                                                                do_event_param= new param_info(){
                                                                id="s2-c14244b9-6026-4a6a-bcb2-10dd8c775a65",
                                                                target_uicode="s2-ai1-page_slt_comic_style",
                                                                animation_type= ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToBottom,
                                                                visible_after_event=false,
                                                                space_name="s2"
                                                                },
                                                                events_after_done= new List<condition_event_info>(){
                                                                    new condition_event_info()
                                                                    {
                                                                        // Places remove_page under the animation step's
                                                                        // events_after_done instead of as a second step in
                                                                        // the click list. This is the same nesting the back
                                                                        // and home exits use, so all three tie removal of
                                                                        // the page to the step that hides it.
                                                                        id="s2-6a802197-1e90-4713-8e40-6ab81bb6b5b5",
                                                                        events= new List<do_event_info>(){
                                                                            new do_event_info()
                                                                            {
                                                                                // Removes the page by the root's own uicode. The
                                                                                // close, back and home exits each end with a
                                                                                // remove_page step on this same target.
                                                                                id="s2-eb940e1b-faee-4f21-a019-1db4673fb609",
                                                                                do_event= eventtype.remove_page,
                                                                                space_name="s2",
                                                                                do_event_param= new param_info()
                                                                                { id="s2-a3b90ee0-aa3e-4cd9-a14a-34413208d892",
                                                                                  target_uicode="s2-ai1-page_slt_comic_style",
                                                                                   space_name="s2"
                                                                                 }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                         }
                                                        }
                                                },
                                                space_name="s2"
                                            },
                                             new uiitem_base()
                                             {
                                                width= 250,
                                                height= 71,
                                                left=425,
                                                top=374,
                                                effect_name="DropShadowEffect;255,255,255,255;20;60;5;0.8",

                                                id="s2-859fca67-b241-4f88-8383-4dc5d760a8a5",
                                                uicode="s2-ai1-wait_pho_make",
                                                uiname="开始生成",
                                                layer_type= layertype.Img,
                                                bitmap_caling_mode= bitmap_caling_mode.HighQuality,
                                                file_path="solu_assets\\screen-ver\\stp-next.png" ,
                                                bg_color="1,0,0,0" ,
                                                enable_btnstyle=true,
                                                events_after_click= new List<condition_event_info>(){
                                                    new condition_event_info()
                                                    {
                                                        // Start control s2-ai1-wait_pho_make: 250 by 71 at
                                                        // left 425, top 374, with enable_btnstyle, bg_color
                                                        // 1,0,0,0 and a DropShadowEffect written as one
                                                        // semicolon-separated effect_name string. Its click
                                                        // list has two steps, and neither sets a do_event;
                                                        // each carries only events_after_done. The first
                                                        // checks whether to add the pay page, and the
                                                        // second, with do_event_delay 1000, leads to the
                                                        // resets of draw and operate state. A style card's
                                                        // fastkey branch runs this same list by reference.
                                                        id="s2-d78a531f-4185-47cf-88e2-f83992365d06",
                                                        events= new List<do_event_info>(){
                                                            new do_event_info()
                                                            {
                                                                // Besides its id, the only content of this step is
                                                                // the conditional events_after_done below. It sets
                                                                // no do_event, delay or space_name, and it has no
                                                                // do_event_param.
                                                                id="s2-d6fdbbb3-3b9e-4535-bc0e-96ecb19b81dd",
                                                                events_after_done= new List<condition_event_info>(){
                                                                    new condition_event_info()
                                                                    {
                                                                        // Branch with a single condition. When that
                                                                        // condition does not hold, no step on this path adds
                                                                        // a page, and the start button then only goes on to
                                                                        // the delayed resets of its second step.
                                                                        id="s2-569dacba-1c46-4988-9f47-8657a96cce26",
                                                                        conditions= new List<do_event_conditon>(){
                                                                            new do_event_conditon()
                                                                            {
                                                                                // Reads the KeyValueDict entry s2-curr_pay_by_ui and
                                                                                // matches it against the string true. compare_type
                                                                                // is unset, as in every KeyValueDict condition here
                                                                                // except the first fastkey branch.
                                                                                id="s2-0647fee3-c7d3-4bb0-8d25-e40d04885217",
                                                                                target_val="true",
                                                                                target_sysvar_param="s2-curr_pay_by_ui",
                                                                                target_sysvar= condition_target_sysvar.KeyValueDict
                                                                            }
                                                                        },
                                                                        events= new List<do_event_info>(){
                                                                            new do_event_info()
                                                                            {
                                                                                // add_page with target s2-page-pay. This step and
                                                                                // its param set no space_name, is_asyn or delay,
                                                                                // unlike most steps in the file.
                                                                                id="s2-6086c18d-8f9b-4988-985f-2a6000f26cec",
                                                                                do_event= eventtype.add_page,
                                                                                do_event_param= new param_info(){id="s2-c498aabd-22d3-4c11-95f7-164eec714a2c", target_uicode="s2-page-pay" }
                                                                            }
                                                                        }
                                                                    }
                                                                },
                                                            },//关联定义后再触发，这里不需要do_event_param
                                                            new do_event_info(){
                                                                id="s2-a83353cb-0e14-448f-a774-3ce22959902e",
                                                                do_event_delay=1000,
                                                                space_name="s2",
                                                                event_name="重置操作状态，为模板页面，提前做准备",
                                                                events_after_done= new List<condition_event_info>(){
                                                                    new condition_event_info()
                                                                    {
                                                                        // Runs from the second carrier step, which has
                                                                        // do_event_delay 1000, and resets two named states
                                                                        // in list order. reset_draw targets s2-curr_draw
                                                                        // with a delay of 100. reset_operate then targets
                                                                        // s2-curr_slt_printtmplt_dynamic_eles with a delay
                                                                        // of 200. Both steps share the same event_name text,
                                                                        // which serves only as a label.
                                                                        id="s2-0c2e35c5-ac3d-42d8-a275-949eea7d4989",
                                                                        events= new List<do_event_info>(){
                                                                            new do_event_info()
                                                                            {
                                                                                    // Resets the draw state named s2-curr_draw. The
                                                                                    // operate reset that follows has the larger delay,
                                                                                    // 200 against 100, so if both delays count from the
                                                                                    // same moment, the draw reset comes first.
                                                                                    id="s2-25478a71-686f-40ef-a3da-b1ced7e5b399",
                                                                                    do_event= eventtype.reset_draw,
                                                                                    do_event_param= new param_info(){id="s2-fbb92d6b-a623-402a-955f-9c9b66a5f0e8", target_uicode="s2-curr_draw" ,space_name="s2"},
                                                                                    do_event_delay=100,
                                                                                    space_name="s2" ,
                                                                                    event_name="重置操作状态，为模板页面，提前做准备"
                                                                            },new do_event_info()
                                                                            {
                                                                                    id="s2-a1043e2a-3d81-4905-8ef6-7654f966ff6c",
                                                                                    do_event= eventtype.reset_operate,
                                                                                    do_event_param= new param_info(){id="s2-dcb36c29-a59b-4b8c-ad64-46e4d66bc7de", target_uicode="s2-curr_slt_printtmplt_dynamic_eles" ,space_name="s2"},
                                                                                    do_event_delay=200,
                                                                                    space_name="s2" ,
                                                                                    event_name="重置操作状态，为模板页面，提前做准备"
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                             },//关联定义后再触发，这里可以不需要do_event_param
                                                        }
                                                    }
                                                },
                                                space_name="s2",
                                            },
                                             new uiitem_base()
                                            {
                                                id="s2-859fca67-b241-4f88-8383-4dc5d760a8a5-mask", //确保整个存在互动触发区,遮罩，mask
                                                width= 250,
                                                height= 71,
                                                left=425,
                                                top=374,
                                                uicode="e3379616-4b44-4310-a772-f511638d0416",
                                                layer_type= layertype.PureColor,
                                                bg_color="0,0,0,0",
                                                events_after_click= new List<condition_event_info>(){
                                                    new condition_event_info()
                                                    {
                                                        // Hit area over the start button, with the same 250
                                                        // by 71 rectangle at left 425, top 374 and an id
                                                        // formed from the button's id plus -mask. Its
                                                        // bg_color 0,0,0,0 and its single forwarding step
                                                        // follow the same pattern as the category row mask.
                                                        // Its ext_1 sets click_enable_after_click_delay to
                                                        // 500 and names s2-ai1-wait_pho_make for both
                                                        // visible-ref and hide-ref.
                                                        id="4d00253c-7288-4a18-bd87-55b18ce0725a",
                                                        events=new List<do_event_info>(){
                                                            new do_event_info()
                                                            {
                                                                // Forwarding step without space_name, delay or
                                                                // is_asyn. ref_event_name events_after_click selects
                                                                // the target's list by its property name.
                                                                id="d9c970c0-fdac-4a6f-a8a4-9b56ff95637c",
                                                                do_event= eventtype.do_event_ref ,
                                                                do_event_param= new param_info()
                                                                {
                                                                    id="96f9a5c5-176b-43d1-b0ce-c69d779ce2ef",
                                                                   target_uicode="ai1-wait_pho_make",//外部定义自己后触发
                                                                   ref_event_name="events_after_click",
                                                                }
                                                            }
                                                        },
                                                    }
                                                },
                                                ext_1= "click_enable_after_click_delay:500;visible-ref:s2-ai1-wait_pho_make;hide-ref:s2-ai1-wait_pho_make;",
                                            },

                                            new uiitem_base()
                                            {
                                                width= 75,
                                                height= 75,
                                                left= 672,
                                                top= 16,
                                                id="s2-e7d54822-7c9d-469e-adb3-2cb48b9ef90e",
                                                uicode="s2-code-back-sltstyle",
                                                uiname="返回上一个页面",
                                                visible=false,
                                                layer_type= layertype.Img,
                                                file_path="solu_assets\\screen-ver\\back.png" ,
                                                enable_btnstyle=true,
                                                events_after_click= new List<condition_event_info>(){
                                                    new condition_event_info()
                                                    {
                                                        // Back control, 75 by 75 at left 672, top 16, hidden
                                                        // at the start. Its click list has four steps in a
                                                        // fixed order. First it runs the previous page's
                                                        // do_events_1 after 200 ms. Next it turns off the
                                                        // delayed removal of that page. Then it shows either
                                                        // the default page or the previous page, depending
                                                        // on cat-page-disable. Finally, after 200 ms, it
                                                        // slides this page out over 801 ms and removes it.
                                                        id="s2-af55a61a-2090-483d-9a12-1477b838ae56",
                                                        events= new List<do_event_info>(){
                                                            new do_event_info()
                                                            {
                                                                // Runs do_events_1 on s2-ai1-page_slt_pho_type, the
                                                                // page that the loaded list schedules for removal.
                                                                // The disable_do_event step that follows uses
                                                                // val_uicode to name
                                                                // s2-id-ev-removepage-after-stylesltshown, which is
                                                                // the id of that delayed remove_page step, and sets
                                                                // val enable with val_text false. The loaded list
                                                                // sets it back with val_text true. That id string
                                                                // must stay identical in all three places.
                                                                id="s2-80f84b83-6e04-43c6-8b80-80b4b211f41c",
                                                                do_event= eventtype.do_event_ref,
                                                                do_event_delay=200,
                                                                space_name="s2" ,
                                                                event_name="初始化拍照类型",
                                                                do_event_param= new param_info()
                                                                {
                                                                    id="s2-08130539-5576-4600-9812-6bde50654052",
                                                                    space_name="s2",
                                                                    target_uicode="s2-ai1-page_slt_pho_type",//这一个为目标UIcode
                                                                    ref_event_name="do_events_1",
                                                                }
                                                            },
                                                            new do_event_info()
                                                            {
                                                                id="s2-e624ebb7-61b0-4820-b911-6bba2db3f67e",
                                                                do_event= eventtype.disable_do_event,
                                                                is_asyn=false,
                                                                space_name="s2" ,
                                                                event_name="禁用上一个页面的动画后事件， 防止被动画后事隐藏上一个页面",
                                                                do_event_param= new param_info()
                                                                {
                                                                    id="s2-f4e84134-bb25-4844-851c-6cea4ce2be63",
                                                                    space_name="s2",
                                                                    val_text="false",
                                                                    val_uicode="s2-id-ev-removepage-after-stylesltshown",
                                                                    val="enable"
                                                                }
                                                            },
                                                            new do_event_info()
                                                            {
                                                                id="s2-1cb5ec40-36ea-45a6-804a-089a0a333050",
                                                                space_name="s2" ,
                                                                events_after_done= new List<condition_event_info>(){
                                                                    new condition_event_info()
                                                                    {
                                                                        // Chooses which page to show on the way back by
                                                                        // reading the KeyValueDict entry cat-page-disable.
                                                                        // When it holds true, the branch shows
                                                                        // s2-page-default; when it holds false, the second
                                                                        // branch shows s2-ai1-page_slt_pho_type. If the
                                                                        // default comparison is plain equality, a value that
                                                                        // is neither string matches neither branch, and this
                                                                        // step shows no page.
                                                                        id="s2-5a0f75e0-abb5-407b-a02e-000d62054c64",
                                                                        name="条件性执行：当只有一个分类的时候",
                                                                        conditions= new List<do_event_conditon>(){
                                                                            new do_event_conditon()
                                                                            {
                                                                                // Reads cat-page-disable from KeyValueDict and
                                                                                // matches it against the string true, with
                                                                                // compare_type unset.
                                                                                id="s2-a0b57963-a4e3-4cdf-aeb9-2f5731e2e553",
                                                                                target_val="true",
                                                                                target_sysvar_param="cat-page-disable",
                                                                                target_sysvar= condition_target_sysvar.KeyValueDict
                                                                            }
                                                                        },
                                                                            events= new List<do_event_info>(){
                                                                            new do_event_info()
                                                                            {
                                                                                // Shows s2-page-default with is_asyn false. The home
                                                                                // control uses the same visible step on the same
                                                                                // target, with the same settings.
                                                                                id="s2-b6023b77-b56e-4f22-b343-8dcb999af1e0",
                                                                                do_event= eventtype.visible,
                                                                                is_asyn=false,
                                                                                space_name="s2",
                                                                                do_event_param= new param_info(){id="s2-d72d022e-e726-4f2c-a347-42015ee8d78a", target_uicode="s2-page-default" ,space_name="s2"}
                                                                            }
                                                                        }
                                                                    },
                                                                    new condition_event_info()
                                                                    {
                                                                        id="s2-f1a60468-168c-4d16-9b3c-e8a6a1e819e3",
                                                                        name="条件性执行：当有多个分类的时候",
                                                                        conditions= new List<do_event_conditon>(){
                                                                            new do_event_conditon()
                                                                            {
                                                                                // Mirror of the condition above, with target_val
                                                                                // false on the same key cat-page-disable.
                                                                                id="s2-7139a927-3864-4f82-8787-e2e17f54d82a",
                                                                                target_val="false",
                                                                                target_sysvar_param="cat-page-disable",
                                                                                target_sysvar= condition_target_sysvar.KeyValueDict
                                                                            }
                                                                        },
                                                                            events= new List<do_event_info>(){
                                                                            new do_event_info()
                                                                            {
                                                                                // Shows s2-ai1-page_slt_pho_type. This is the same
                                                                                // uicode whose do_events_1 the first step ran and
                                                                                // whose delayed remove_page the second step
                                                                                // disabled.
                                                                                id="s2-fa1bccb2-a3ba-4db1-8785-ddae8bd5b422",
                                                                                do_event= eventtype.visible,
                                                                                is_asyn=false,
                                                                                space_name="s2",
                                                                                event_name="显示上一个页面",
                                                                                do_event_param= new param_info(){id="s2-1df79e1c-3468-4e76-af35-55422f761cf5", target_uicode="s2-ai1-page_slt_pho_type" ,space_name="s2"}
                                                                            }
                                                                        }
                                                                    },
                                                                },
                                                            },
                                                            new do_event_info()
                                                            {
                                                                do_event= eventtype.do_animation,
                                                                id="s2-83f14238-6ef1-40e3-b8a9-d0bc143bddc7",
                                                                 space_name="s2",
                                                                do_event_param= new param_info(){
                                                                id="s2-92c71509-9260-4bb0-89a3-a5366ff6a62d",
                                                                target_uicode="s2-ai1-page_slt_comic_style",
                                                                animation_type= ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToBottom,
                                                                visible_after_event=false,
                                                                animation_dur_millsec=801,
                                                                space_name="s2"
                                                                },
                                                                do_event_delay=200,
                                                                events_after_done= new List<condition_event_info>(){
                                                                    new condition_event_info()
                                                                    {
                                                                        // The exit animation before this removal has
                                                                        // animation_dur_millsec 801 and do_event_delay 200.
                                                                        // The home control uses the same values, and 801
                                                                        // also matches the duration of the slide-in
                                                                        // animation in the loaded list.
                                                                        id="s2-82ad8262-fd4f-46dc-a236-b51326445709",
                                                                        events= new List<do_event_info>(){
                                                                            new do_event_info()
                                                                            {
                                                                                // Removes this page by the root uicode. On this path
                                                                                // the photo-type page is shown rather than removed,
                                                                                // since the second step aimed disable_do_event at
                                                                                // the loaded list's delayed remove_page.
                                                                                id="s2-30d2d156-1174-4908-ae54-4e5b03e37afd",
                                                                                do_event= eventtype.remove_page,
                                                                                space_name="s2",
                                                                                do_event_param= new param_info()
                                                                                { id="s2-da022644-1aa7-491d-be0e-7bfd03cd9494",
                                                                                  target_uicode="s2-ai1-page_slt_comic_style",
                                                                                   space_name="s2"
                                                                                 }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        },
                                                    }
                                                },
                                                space_name="s2"
                                              }
                                            ,
                                            new uiitem_base()
                                            {
                                                width= 75,
                                                height= 75,
                                                left= 558,
                                                top= 23,
                                                id="s2-bc213bbd-e7aa-471a-a16a-515e7796e376",
                                                uicode="s2-code-gohome-sltstyle",
                                                uiname="返回主页",
                                                visible=false,
                                                layer_type= layertype.Img,
                                                file_path="solu_assets\\screen-ver\\home.png" ,
                                                enable_btnstyle=true,
                                                events_after_click= new List<condition_event_info>(){
                                                    new condition_event_info()
                                                    {
                                                        // Home control, 75 by 75 at left 558, top 23, hidden
                                                        // at the start. It has two steps: show
                                                        // s2-page-default with no delay, then after 200 ms
                                                        // slide this page out over 801 ms and remove it.
                                                        // Unlike the back control, it does not disable the
                                                        // loaded list's delayed removal of
                                                        // s2-ai1-page_slt_pho_type.
                                                        id="s2-0d1a796e-6a4b-4ec2-b3f4-49d81f460caf",
                                                        events= new List<do_event_info>(){
                                                            new do_event_info()
                                                            {
                                                                // Shows s2-page-default. This step sets no delay,
                                                                // while the exit animation after it has
                                                                // do_event_delay 200.
                                                                id="s2-382a979d-bfd4-4151-aa8f-81ceabfc39d4",
                                                                do_event= eventtype.visible,
                                                                is_asyn=false,
                                                                space_name="s2",
                                                                do_event_param= new param_info(){id="s2-15b48288-2dcc-49aa-b351-6c58a1e2da36", target_uicode="s2-page-default" ,space_name="s2"}
                                                            },new do_event_info()
                                                            {
                                                                do_event= eventtype.do_animation,
                                                                id="s2-1ca40d7b-eaff-4b0a-94ac-841d0d3f0ada",
                                                                 space_name="s2",
                                                                do_event_param= new param_info(){
                                                                id="s2-ef7a4422-ca0b-4f97-97a6-1ac07f1152b5",
                                                                target_uicode="s2-ai1-page_slt_comic_style",
                                                                animation_type= ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToBottom,
                                                                visible_after_event=false,
                                                                animation_dur_millsec=801,
                                                                space_name="s2"
                                                                },
                                                                do_event_delay=200,
                                                                events_after_done= new List<condition_event_info>(){
                                                                    new condition_event_info()
                                                                    {
                                                                        // Removal follow-up nested under the animation step,
                                                                        // the same shape used by the close and back
                                                                        // controls.
                                                                        id="s2-c8f1fea2-849d-48c6-a670-6b9faffb9c2c",
                                                                        events= new List<do_event_info>(){
                                                                            new do_event_info()
                                                                            {
                                                                                // remove_page on the root uicode, the same target as
                                                                                // the other two exits.
                                                                                id="s2-9bda9555-340b-47d8-950b-9d2dacf06304",
                                                                                do_event= eventtype.remove_page,
                                                                                space_name="s2",
                                                                                do_event_param= new param_info()
                                                                                { id="s2-7d8605c8-d40f-401c-b31a-8b9a176838d1",
                                                                                  target_uicode="s2-ai1-page_slt_comic_style",
                                                                                   space_name="s2"
                                                                                 }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                            },
                                                    }
                                                },
                                                space_name="s2"
                                              }
                                            ,
                                     new uiitem_base() { width= 226,
                                                 height= 52,
                                                 id="e3f4e389-c78d-4b5a-96e2-5c7f8e2a8b06",
                                                 uicode="adbaabe1-f535-4d38-b224-c96023b76fb3",
                                                 uiname="文字说明",
                                                 visible=false,
                                                 layer_type= layertype.Img,
                                                 left=318,
                                                 top=30,
                                                 file_path="solu_assets\\common\\title-qxzfg.png" ,
                                                 enable_btnstyle=true,
                                                 space_name="s2"
                                                }
                                            },
                                            space_name="s2"
                                        }
                                    }
                                    ,space_name="s2"
                                    ,ext_1="BG_Container_ViewBox"
                                }
                        }
                        ,events_after_loaded= new List<condition_event_info>(){
                                    new condition_event_info()
                                    {
                                        // Loaded list, with five steps in order. It runs the
                                        // root's own do_events_1 to reset categories and
                                        // highlights, then hides two hover uicodes through an
                                        // in-order group, then re-enables the delayed removal
                                        // step. Next it removes s2-ai1-page_slt_pho_type after
                                        // 1000 ms, and last it runs the animation_local extension
                                        // that slides this page in over 801 ms with
                                        // visible_after_event true and animation_viewold_code
                                        // s2-page-pho-main. The re-enable comes before the remove
                                        // step it names, so a disable set earlier by the back
                                        // control is cleared before that step is reached.
                                        id="s2-f2e53090-a219-4083-9113-0597f71e6236",
                                        events=new List<do_event_info>(){
                                            new do_event_info()
                                            {
                                                // Self-reference with is_asyn false: the target is
                                                // this root's own uicode and ref_event_name is
                                                // do_events_1. The reset list defined at the end of
                                                // the initializer therefore runs as the first loaded
                                                // step.
                                                id="s2-14351a78-1568-4aaf-a7cc-e51cec9ddde0",
                                                do_event= eventtype.do_event_ref,
                                                is_asyn=false,
                                                space_name="s2" ,
                                                do_event_param=new param_info(){
                                                id="s2-e09f4b9a-d6dc-4672-be2f-67413274f7f3",
                                                space_name="s2",
                                                target_uicode="s2-ai1-page_slt_comic_style",
                                                ref_event_name="do_events_1"
                                                }
                                            },
                                            new do_event_info()
                                            {
                                                id="s2-d14ae70c-ff02-4de4-a9f5-1128f9b60a25",
                                                do_event= eventtype.do_events_without_condition_inorder,
                                                space_name="s2" ,
                                                do_event_param=new param_info(){
                                                id="s2-aa0ea999-d798-4edc-b464-d4760ffc43af",
                                                space_name="s2",
                                                 do_events= new do_event_info[]{
                                                        new do_event_info(){
                                                            // The do_events_without_condition_inorder step keeps
                                                            // its steps in a do_event_info array on
                                                            // do_event_param, not in a condition list. Here the
                                                            // array has one hide step, whose target_uicode lists
                                                            // two hover uicodes separated by a comma.
                                                            id="s2-9d74d17b-3ea9-4241-9799-d7021e8a94c4",
                                                            do_event= eventtype.hide,
                                                            space_name="s2",
                                                            do_event_param= new param_info(){
                                                                id="s2-a8c6c702-9a6e-4449-983e-6d0c47463c22",
                                                                space_name="s2",
                                                                target_uicode= "s2-ai1-ai-item-1-hover,s2-ai1-ai-item-3-hover",
                                                                 },
                                                        },
                                                    }
                                                }
                                            },
                                            new do_event_info()
                                            {
                                                id="s2-7c7e83b9-bd09-4790-b80f-59590fb1bba6",
                                                do_event= eventtype.enable_doevent,
                                                is_asyn=false,
                                                space_name="s2" ,
                                                event_name="恢复动画后事件，使其可用；防止已经被其他设置为不可用",
                                                do_event_param= new param_info()
                                                {
                                                    id="s2-2c5e6dff-dcb2-44f4-868d-cfb715496925",
                                                    space_name="s2",
                                                    val_text="true",
                                                    val_uicode="s2-id-ev-removepage-after-stylesltshown",
                                                    val="enable"
                                                }
                                            },
                                            new do_event_info()
                                            {
                                                id="s2-id-ev-removepage-after-stylesltshown",
                                                do_event= eventtype.remove_page,
                                                do_event_delay=1000,
                                                space_name="s2",
                                                event_name="异步 在显示完成风格选择后，移除拍照类型选择页面",
                                                do_event_param=new param_info(){
                                                id="s2-67b1a629-75c1-4ad5-bc17-d59de79c135c",
                                                space_name="s2",
                                                target_uicode="s2-ai1-page_slt_pho_type",
                                                }
                                            },
                                            new do_event_info()
                                            {
                                                id="s2-190b1d8a-2b59-4b4f-9fb2-1a5d011fc0ba",
                                                do_event= eventtype.event_ext,
                                                space_name="s2" ,
                                                do_event_param=new param_info(){
                                                id="s2-6558469b-fd78-40a9-a5cf-25a78f5770a0",
                                                space_name="s2",
                                                target_uicode="s2-ai1-page_slt_comic_style",
                                                 val="animation_slide_fade_show_from_bottom",
                                                 animation_type= ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromBottom,
                                                 animation_dur_millsec=801,
                                                 visible_after_event=true,
                                                 animation_viewold_code="s2-page-pho-main"

                                                },
                                                event_ext_name="animation_local"
                                            }
                                        }
                                    },
                                }
                        , do_events_1= new List<condition_event_info>(){
                                new condition_event_info()
                                {
                                        // First reset group. It sets do_not_trigger_into_ont_style
                                        // to true, then runs events_after_click on the item named
                                        // by its target_uicode, which is literal text rather than
                                        // a bracketed token. Its param id,
                                        // s2-id-param-sltstyle-slt-first, is a readable name
                                        // instead of a GUID-style value. The same is true of the
                                        // ids s2-id-ev-removepage-after-stylesltshown and
                                        // s2-id-p-hide-lst-after-stylepageremoved.
                                        id="s2-d62ada73-233d-4b51-99d6-32daf7805f79",
                                        name="使分类显示为初始状态",
                                        events= new List<do_event_info>(){
                                            new do_event_info()
                                            {
                                                // Sets the key to true before the reference step
                                                // runs. A category click list sets the same key to
                                                // false in its fourth step. If the referenced item
                                                // is a category row, the key therefore reads false
                                                // once that click list has run. Neither this step
                                                // nor the category's matching step sets space_name.
                                                id="06823aea-011b-48e0-b22b-f6642951961c",
                                                do_event= eventtype.keyvalue_changed,
                                                is_asyn=false,
                                                do_event_param= new param_info()
                                                {
                                                    id="1e2e96a9-c18b-413e-a50a-37bafaed2ac2",
                                                    val="true",
                                                    key="do_not_trigger_into_ont_style"
                                                }
                                            },
                                           new do_event_info()
                                            {
                                                id="s2-b5de7c59-8397-4938-8dc4-0e9d40434931",
                                                do_event= eventtype.do_event_ref,
                                                space_name="s2" ,
                                                do_event_param= new param_info()
                                                {
                                                    id="s2-id-param-sltstyle-slt-first",
                                                    space_name="s2",
                                                    target_uicode="s2-动态放置首个可用的分类，受到权限影响而不同",
                                                    ref_event_name="events_after_click",
                                                }
                                            }
                                        }
                                },
                                new condition_event_info()
                                {
                                        id="s2-74454125-3acd-46af-910f-30e4fb71ddcc",
                                        events= new List<do_event_info>(){
                                             new do_event_info()
                                             {
                                                // Second reset group. It runs the scroll_lst_to_top
                                                // extension on five comma-separated group uicodes,
                                                // then hides the s2-[container-slt-hide-list-join]
                                                // set so that no style card keeps its highlight. The
                                                // third step is a hide of s2-ai1-wait_pho_make that
                                                // carries enable false. The middle step's param has
                                                // the readable id
                                                // s2-id-p-hide-lst-after-stylepageremoved and hides
                                                // the same token as a style card's single-selection
                                                // step.
                                                id="s2-e349a19a-c7ce-4ed5-9a27-8a40a26bd38b",
                                                do_event= eventtype.event_ext,
                                                space_name="s2" ,
                                                event_name="所有风格列表滚动到顶部",
                                                do_event_param=new param_info(){
                                                id="s2-2ce3c16c-2f82-43c4-8816-40318a4ffa74",
                                                space_name="s2",
                                                target_uicode="s2-content_group_1,s2-content_group_2,s2-content_group_3,s2-content_group_4,s2-content_group_5",
                                                },
                                                event_ext_name="scroll_lst_to_top"
                                             },
                                             new do_event_info()
                                             {
                                                id="s2-56baf28b-8eae-4c95-ba6d-fb5bc281a203",
                                                do_event= eventtype.hide,
                                                space_name="s2",
                                                do_event_param=new param_info()
                                                {
                                                    id="s2-id-p-hide-lst-after-stylepageremoved",
                                                    space_name="s2",
                                                    target_uicode="s2-[container-slt-hide-list-join]",
                                                },
                                                event_name="所有风格项都取消选中"
                                             },
                                             new do_event_info()
                                             {
                                                id="s2-4b5e75ee-0697-47c1-a4e1-5ebb69ce5320",
                                                do_event= eventtype.hide,
                                                space_name="s2",
                                                enable =false,
                                                do_event_param=new param_info()
                                                {
                                                    id="s2-9dc20bdb-9062-474f-8d64-db836271668b",
                                                    space_name="s2",
                                                    target_uicode="s2-ai1-wait_pho_make",
                                                },
                                                event_name="所有风格项都取消选中"
                                             },
                                        },
                                }
                            }
                , space_name = "s2"
            };

            // Returns the newly built root. The class keeps no reference to it, so the caller
            // holds the only handle to this tree.
            return pageroot;
        }
    }
}
