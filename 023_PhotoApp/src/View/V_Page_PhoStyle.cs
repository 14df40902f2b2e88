/*
 * Builds, as plain data, the hidden full-screen page whose uicode is ai1-page_slt_comic_style,
 * where a user picks one AI style from category tabs and a grid of demo images. GetPage creates a
 * tree of uiitem_base nodes: a root with a color mask, a background image and a centered 1080x1920
 * container that holds the title, logo, a category button template, a style cell template, the
 * close, generate, countdown, back and home elements. Behavior is only declared:
 * condition_event_info lists hold do_event_info steps that name their targets by uicode strings
 * and share state through keys such as curr-ai-style-param-name and aistyle-slt-type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using HorizontalAlignment = System.HorizontalAlignment;
using VerticalAlignment = System.VerticalAlignment;
using Stretch = System.Stretch;
namespace PhotoApp.View
{
    /*
     选择AI风格
     */
    public class V_Page_PhoStyle
    {
        /// <summary>
        /// Takes no input and keeps no state: every call allocates a new root and new children, so
        /// a caller may change the returned tree without affecting later calls. Bracketed tokens
        /// such as [photype], [left-menu-num], [groupno] and [itemno] are stored as literal text in
        /// uicodes, paths and event values, and nothing in this method replaces them. The category
        /// and style parts are therefore templates of one item each, and renaming a uicode means
        /// updating every event string that refers to it.
        /// </summary>
        public uiitem_base GetPage()
        {
            // Root node of the page. Its uicode is the string that the close, back and home
            // buttons fade out and remove, that each fast-key condition compares with
            // curr_page_code and checks as a CustomEle, and that events_after_loaded animates in
            // and runs do_events_1 on. A change to that uicode has to be repeated in each of those
            // strings.
            var parent = new uiitem_base();
            {
                // The root's id GUID is not referred to by any event in this file; events reach
                // the page through the uicode on the next line.
                parent.id = "6a998c5b-49e9-469d-af44-0acb8ab9aff7";
                parent.uicode = "ai1-page_slt_comic_style";
                parent.uiname = "选择AI风格";
                // The page is built hidden. The animation_local step at the end of
                // events_after_loaded targets this uicode with visible_after_event true, and that
                // is the step in this file that asks for the page to be shown.
                parent.visible = false;
                // fit_to_screen_scl is also set on the mask and the background image, but not on
                // the 1080x1920 container, which is instead centered and given
                // enable_viewbox_corner and enable_align_correct.
                parent.fit_to_screen_scl = true;
                parent.render_type = 1;
            }
            {
                // The children list has to exist before the Add calls that follow, since calling
                // Add through a null List reference throws NullReferenceException.
                parent.ele_childs = new List<uiitem_base>();
            }
            // First of three root children, added before the background image and the container,
            // so it sits at index 0 of the root's list. It has no width or height and relies on
            // Fill stretch and fit_to_screen_scl instead; its bg_color uses the same four
            // comma-separated numbers format as the other colors in this file.
            parent.ele_childs.Add(new uiitem_base()
            {
                id = "c8ab8cc0-b3aa-4cea-8649-531607818922",
                uicode = "pure-mask-aistyle",
                layer_type = layertype.PureColor,
                stretch = Stretch.Fill,
                fit_to_screen_scl = true,
                bg_color = "255,226,226,226",
            });
            // Second root child. No file_path is set on it, unlike the other Img layers in this
            // method, so the image this layer shows is not fixed by this template.
            parent.ele_childs.Add(new uiitem_base()
            {
                id = "bd478b85-2d4a-4701-abfd-26c45d79f0d6",
                uicode = "ai1-ai_bg",
                layer_type = layertype.Img,
                stretch = Stretch.UniformToFill,
                fit_to_screen_scl = true,
            });


            // Design canvas for the page content: the left and top values below are given in its
            // 1080x1920 space, e.g. the back button at left 894 with width 111 ends at x 1005, and
            // the home button starts at x 75. Its uicode is a GUID-style string that no event in
            // this file refers to, so it can only be reached through the tree.
            var windows = new uiitem_base()
            {
                id = "5b537446-beae-4751-831e-1b013f5cb9d0",
                uicode = "7f33a9ac-6ab3-47c9-a720-3b9f5fb94d2f",
                enable_viewbox_corner = true,
                horizontalAlignment = HorizontalAlignment.Center,
                verticalAlignment = VerticalAlignment.Center,
                width = 1080,
                height = 1920,
                enable_align_correct = true,
            };
            {
                // The list is created before windows is added to the root, and the later
                // windows.ele_childs.Add calls still reach the returned tree because List is a
                // reference type held by both windows and the root's child list.
                windows.ele_childs = new List<uiitem_base>();
            }
            // Third and last root child, added after the mask and the background image.
            parent.ele_childs.Add(windows);

            {
                //分类标题
                {
                    // Background of the category title, kept in c so it can be listed first in the
                    // container below. Offsets of -10 with a size of 193+20 by 81+20 make it
                    // overhang the 193x81 container by 10 on every side (x from -10 to 203, y from
                    // -10 to 91), and clip_to_bounds is false on both. Its uicode
                    // txt_cat_slt_title_bg is the target of the category click's img_path_changed
                    // step, which sends it [text-bg-img-slt].
                    var c = new uiitem_base()
                    {
                        id = "cca276b0-3331-422a-97b8-f993e40e3609",
                        uicode = "txt_cat_slt_title_bg",
                        uiname = "背景",
                        layer_type = layertype.Img,
                        stretch = Stretch.Fill,
                        clip_to_bounds = false,
                        left = -10,
                        top = -10,
                        width = 193 + 20,
                        height = 81 + 20,
                    };

                    // Title of the current category at (240,300), with clicks off. Its text child
                    // txt_cat_slt_title is 193-20 = 173 wide starting at left 20, so it ends at
                    // the container's right edge of 193. The category click and the category's
                    // do_events_1 both send text_changed with [left-menu-name] to that uicode, and
                    // its ext_1/ext_2/ext_3 trio matches the one on the category button texts.
                    windows.ele_childs.Add(new uiitem_base()
                    {
                        id = "95512556-980e-4fb1-975c-e9732e66821f",
                        uicode = "txt_cat_slt_title_container",
                        uiname = "分类名称",
                        clip_to_bounds = false,
                        width = 193,
                        height = 81,
                        left = 240,
                        top = 300,
                        bitmap_caling_mode = bitmap_caling_mode.HighQuality,
                        enable_click = false,
                        ele_childs = new List<uiitem_base>
                        {
                            c,
                            new uiitem_base()
                            {
                                id = "21be7656-6662-43c5-a322-b89df34599ff",
                                uicode = "txt_cat_slt_title",
                                uiname = "分类名称",
                                layer_type = layertype.Text,
                                horizontalAlignment = HorizontalAlignment.Left,
                                clip_to_bounds = false,
                                width = 193 - 20,
                                height = 30,
                                left = 20,
                                top = 25,
                                enable_click = false,
                                text_color = "255,255,255,255",
                                ext_1 = "[sign-load-or-not]",
                                ext_2 = "text-split:2",
                                ext_3 = "UC_Text_Split",
                            },
                        },
                    });
                }
                {
                    //顶部背景图片
                    windows.ele_childs.Add(new uiitem_base()
                    {
                        id = "a8fbadfe-6382-417f-9186-22f4b907226a",
                        uicode = "247714ce-2e19-4e22-8d11-dbd2ae046778",
                        uiname = "功能背景",
                        visible = false,
                        layer_type = layertype.Img,
                        stretch = Stretch.UniformToFill,
                        width = 1080,
                        height = 1920,
                        file_path = "solu_assets\\screen-ver\\none.png",
                    });
                }
                //顶部title图片
                {
                    // Fixed title image spanning x 310 to 774 and y 66 to 266 of the canvas,
                    // loaded from a constant path with HighQuality scaling; no event in this file
                    // targets its uicode.
                    windows.ele_childs.Add(new uiitem_base()
                    {
                        id = "07e96792-2446-4f4b-838f-a98ef44c8dd1",
                        uicode = "img-title-slt-style",
                        uiname = "顶部title图片",
                        layer_type = layertype.Img,
                        width = 464,
                        height = 200,
                        left = 310,
                        top = 66,
                        bitmap_caling_mode = bitmap_caling_mode.HighQuality,
                        file_path = "solu_assets\\screen-ver\\title-style.png",
                    });
                }

                //logo
                {
                    // Logo at (30,30); the size is written as sums, 17+289 by 17+46, which gives
                    // 306 by 63.
                    windows.ele_childs.Add(new uiitem_base()
                    {
                        id = "b32bd9f4-8806-438c-be8f-4c681cf7f558",
                        uicode = "img-lg-style",
                        uiname = "logo",
                        layer_type = layertype.Img,
                        width = 17 + 289,
                        height = 17 + 46,
                        left = 30,
                        top = 30,
                        bitmap_caling_mode = bitmap_caling_mode.HighQuality,
                        file_path = "solu_assets\\screen-hor\\pepe-hor.png",
                    });
                }


                //切换按钮列表容器
                {
                    //需要先生成容器，然后将所有分类列表项，动态插入
                    var 列表 = new List<uiitem_base>();
                    {
                        //正常状态
                        {
                            // Normal, unselected state of one category button, drawn at 0.6
                            // opacity. The selected state added after it has the same 193x80 size
                            // and no offset, so both take the same spot inside the group that
                            // receives 列表. Every uicode in this template ends in
                            // [photype]_[left-menu-num], and the click list reaches the selected
                            // state and the matching style group by those same suffixes.
                            列表.Add(
                               new uiitem_base()
                               {
                                   id = "189cfab2-ab8a-453c-9ad4-189c57074519",
                                   uicode = "container_cat-[photype]_[left-menu-num]",
                                   uiname = "正常状态",
                                   clip_to_bounds = false,
                                   width = 193,
                                   height = 80,
                                   opacity = 0.6,
                                   events_after_click = new List<condition_event_info>   //点击完成后触发的事件；只有可视和可点击为true，时，才会被执行，不受互斥组状态的影响
                {
                      new condition_event_info
                    {
                        // Click steps are listed in this order: reset the items in
                        // [visible-otherNormal-when-click]; send enable_click_false to
                        // [left-menu-hide-code-lst-when-click]; show this category's _slt
                        // container, its content group and the reset list; play the 600 ms
                        // dlt_selected animation; store left-menu-num; set
                        // curr-ai-style-param-name with no val; animate the _slt container and the
                        // group; update the shared title text and background; and, after 100 ms,
                        // mirror the click on the second screen.
                        id="e5577ee8-2023-4e18-814b-4fdb7a57ff46",
                        events = new List<do_event_info>()
                        {
                            new do_event_info()
                            {
                                // Synchronous extension step stop_all_animation_and_backstate
                                // aimed at [visible-otherNormal-when-click]; the same token
                                // appears again as the last name in the visible step two entries
                                // below, so that list is reset here and named again there.
                                id="8c891486-b357-4bbd-9f0f-f962b6581527",
                                do_event=eventtype.event_ext,
                                is_asyn = false,
                                do_event_param=new param_info()
                                {
                                    id="9fcb510c-af74-4990-bbcb-a7f65f977197",
                                    target_uicode="[visible-otherNormal-when-click]",
                                },
                                event_ext_name="stop_all_animation_and_backstate"
                            },
                              new do_event_info
                            {
                                id="5a78ad85-9e55-4d5c-a93c-707d3cd225d4",
                                do_event=eventtype.enable_click_false,
                                is_asyn = false,
                                do_event_param=new param_info()
                                {
                                    id="c3ec8eaa-81ee-481c-8e6a-8f7ae86d5eb9",
                                    target_uicode="[left-menu-hide-code-lst-when-click]",
                                },
                            },
                            new do_event_info()
                            {
                                id="f422a479-36ea-45c1-a9f8-752d14ff0a89",
                                do_event=eventtype.visible,
                                is_asyn = false,
                                do_event_param=new param_info()
                                {
                                    id="35dee59a-cfde-471d-9f75-9e20fd52e95a",
                                    target_uicode="container_cat-[photype]_[left-menu-num]_slt,content_group-[photype]_[left-menu-num],[visible-otherNormal-when-click]",
                                },
                            },
                            new do_event_info()
                            {
                                id="46e3e83f-409d-450f-b523-e0715c43ea67",
                                do_event=eventtype.do_animation,
                                do_event_param=new param_info()
                                {
                                    id="6424e193-2de6-4bde-9e6a-b2dc0e0692a3",
                                    animation_type=ShaderEffectType.dlt_selected,
                                    animation_dur_millsec=600,
                                    visible_after_event =true,   //如果是目标元素，必须填写，如果是本身只需要播放动画而不需要显示的，则填false；这样方便在连续动画过程中连续不间断的造型
                                    target_uicode="[animation-currSlt-when-click]",
                                },
                            },
                            new do_event_info()
                            {
                                id="eca7ec88-9458-4f2e-a587-b699aaad3db2",
                                do_event=eventtype.keyvalue_changed,
                                is_asyn = false,
                                event_name = "每次更换分类，则清空选中的风格项",
                                do_event_param=new param_info()
                                {
                                    id="d39fdaf0-c6f4-4ff2-920e-32cb74a68d04",
                                    val="[left-menu-num]",
                                    key="left-menu-num",
                                }
                            },
                            new do_event_info()
                            {

                                id="c2d7ee78-cd26-4629-adfd-3265a091a03f",
                                do_event=eventtype.keyvalue_changed,
                                is_asyn = false,
                                event_name = "每次更换分类，则清空选中的风格项",
                                do_event_param=new param_info()
                                {
                                    id="3e70bae0-f4ee-4eff-a2ff-a37b918309bf",
                                    key="curr-ai-style-param-name",
                                }
                            },

                             new do_event_info()
                             {
                                 id="d8c92d4b-6d59-4a23-b98a-398d123ba8aa",
                                 do_event=eventtype.do_animation,
                                 do_event_param=new param_info()
                                 {
                                     id="483353f3-7f92-4c22-b323-081f1ceb0c29",
                                     animation_type=ShaderEffectType.dlt_selected,
                                  visible_after_event =true,   //如果是目标元素，必须填写，如果是本身只需要播放动画而不需要显示的，则填false；这样方便在连续动画过程中连续不间断的造型
                                     target_uicode="container_cat-[photype]_[left-menu-num]_slt",
                                 },
                             },
                             new do_event_info()
                             {
                                 id="9e97bcd0-2b0f-4adf-8990-86819f12d433",
                                 do_event=eventtype.do_animation,
                                 is_asyn = false,
                                 do_event_param=new param_info()
                                 {
                                     id="cf2a3677-89a1-4795-be63-94ec0344ef52",
                                     animation_type=ShaderEffectType.dlt_selected,
                                  visible_after_event =true,   //如果是目标元素，必须填写，如果是本身只需要播放动画而不需要显示的，则填false；这样方便在连续动画过程中连续不间断的造型
                                     target_uicode="content_group-[photype]_[left-menu-num]",
                                 },
                             },
                               new do_event_info()
                                {
                                    id="81080a78-0792-45a4-b955-d7f18841320d",
                                    do_event=eventtype.text_changed,
                                    do_event_param=new param_info()
                                    {
                                        id="b279fd8c-1ac4-4ae6-b9c5-cbf34ec590a7",
                                        target_uicode="txt_cat_slt_title",
                                        val_text="[left-menu-name]",
                                    },
                                },
                                 new do_event_info()
                            {
                                id="10571c8a-711b-4c9d-8089-bbe38d043e30",
                                do_event=eventtype.img_path_changed,
                                do_event_param=new param_info()
                                {
                                    id="9d27bc73-a1e8-4cf1-b254-4b50d8ddc464",
                                    target_uicode="txt_cat_slt_title_bg",
                                    val_img_path="[text-bg-img-slt]",
                                },
                            },
                                   new do_event_info()
                                   {
                                       id="54d3e236-5f90-41c0-bd3a-e5f6eec620ff",
                                       do_event_delay=100,
                                        events_after_done = new List<condition_event_info>()   //执行完成后触发的事件列表，无论该条件事件是否被执行
                                        {
                                            new condition_event_info()
                                            {
                                                // Runs after the 100 ms delay of its parent step.
                                                // Its single condition reads enable-screen2 from the
                                                // KeyValueDict and compares it with the string true,
                                                // so the mirroring depends on that key holding
                                                // exactly that text.
                                                id="9745cd2f-c1fb-4e1d-b4f9-cc6449ff94fc",
                                                name="条件性执行：启用副屏 ",
                                                conditions=new List<do_event_conditon>()  //条件列表,只要满足条件中的一个即可条件成立， 如果条件列表为空，则仍然会成立
                                                {
                                                     new do_event_conditon(){
                                                        // The same enable-screen2 condition is repeated on
                                                        // the style cell tap, the back button and the home
                                                        // button; all four second-screen mirrors in this
                                                        // page are gated on this one key.
                                                        id="c08734fc-7a99-4d93-bfcd-a4365f977414",
                                                        target_sysvar=condition_target_sysvar.KeyValueDict,
                                                        target_val="true",
                                                         target_sysvar_param="enable-screen2",
                                                     },
                                                },
                                                events=new List<do_event_info>()
                                                {
                                                     new do_event_info()
                                                    {
                                                        // Mirrors the click by running events_after_click of
                                                        // the element whose uicode is this one with an s2-
                                                        // prefix; that element's own list decides what the
                                                        // second screen does.
                                                        id="9d4fd125-ba29-48a9-a532-ab9ff914617b",
                                                        do_event=eventtype.do_event_ref,
                                                        do_event_param=new param_info()
                                                        {
                                                            id="531f1baa-eebe-447d-a8b9-49c8d3202f73",
                                                            target_uicode="s2-container_cat-[photype]_[left-menu-num]",
                                                            ref_event_name="events_after_click",
                                                        },
                                                    },
                                                },
                                            },
                                        },
                                   },
                        },
                    },
                                }
                               }
                           );
                        }
                        {
                            // Index 0 is the normal-state item because it was the first and only
                            // Add so far. Moving the selected-state Add above it would put these
                            // children and the do_events_1 list on the wrong item.
                            列表[0].ele_childs = new List<uiitem_base>();
                            // Unselected background, 193x81 at the item's origin, with its image
                            // path left as the [text-bg-img-default] token; the selected state
                            // uses [text-bg-img-slt] instead.
                            列表[0].ele_childs.Add
                          (
                              new uiitem_base()
                              {
                                  id = "a5e3d716-8581-483b-b5f5-e34dbfc61cf1",
                                  uicode = "img-bg-default-catitem-[photype]-[left-menu-num]",
                                  uiname = "背景",
                                  layer_type = layertype.Img,
                                  stretch = Stretch.Fill,
                                  clip_to_bounds = false,

                                  width = 193,
                                  height = 81,
                                  file_path = "[text-bg-img-default]",
                              }
                          );
                            // Category name in the color token [text-color-unslt]. Its selected
                            // twin uses [text-color-slt] and otherwise has the same size, offset,
                            // text token and ext trio, so an edit to one usually belongs on the
                            // other too.
                            列表[0].ele_childs.Add
                            (
                                new uiitem_base()
                                {
                                    id = "c1b32dca-cb2d-41a4-b762-1f8ce7d25ae6",
                                    uicode = "txt_cat-[photype]_[left-menu-num]",
                                    uiname = "分类名称",
                                    layer_type = layertype.Text,
                                    horizontalAlignment = HorizontalAlignment.Left,
                                    clip_to_bounds = false,
                                    width = 240,
                                    height = 30,
                                    left = 20,
                                    top = 25,
                                    enable_click = false,
                                    text_color = "[text-color-unslt]",
                                    text = "[left-menu-name]",
                                    ext_1 = "[sign-load-or-not]",
                                    ext_2 = "text-split:2",
                                    ext_3 = "UC_Text_Split",
                                }
                            );
                            // Last child of the normal item, after the background and the text in
                            // list order. Only the right-hand corners are rounded, 28 each; its
                            // bg_color starts with 1, as do the close hotspot's and the generate
                            // button's.
                            列表[0].ele_childs.Add
                            (
                                //黑色遮罩
                                new uiitem_base()
                                {
                                    id = "ab36eb56-f158-4d21-b7a7-6555ba4099b5",
                                    uicode = "118534d7-2b75-44a9-834f-be6455de92a7",
                                    uiname = "背景",
                                    layer_type = layertype.PureColor,
                                    stretch = Stretch.Fill,
                                    clip_to_bounds = false,
                                    width = 193,
                                    height = 81,

                                    corner_topRight = 28,
                                    corner_bottomRight = 28,
                                    bg_color = "1,255,255,255",
                                }
                            );
                            // Second event list on the normal item, reached by do_event_ref with
                            // ref_event_name do_events_1 rather than by a tap. It repeats the
                            // first four click steps and then updates the shared title with a 200
                            // ms delay, which meets the over-50 ms rule stated in its event_name.
                            // It does not set left-menu-num, change the title background or mirror
                            // to the second screen, so those parts of the click path are not
                            // reproduced here.
                            列表[0].do_events_1 = new List<condition_event_info>()
                            {
                                   new condition_event_info()
                                   {
                                   // Declares no conditions list, so nothing on this entry itself
                                   // gates the steps; whatever invokes do_events_1 decides when
                                   // they run.
                                   id="a62eb055-aa3c-4dd1-9134-fa9fa5f3cefd",
                                    events=new List<do_event_info>()
                                    {
                                            new do_event_info()
                                            {
                                                // Identical to the first click step, so the invoked
                                                // path and a tap both begin with the same reset of
                                                // [visible-otherNormal-when-click].
                                                id="3516949a-8c10-4954-a552-2dee1582f3a0",
                                                do_event=eventtype.event_ext,
                                                is_asyn = false,
                                                do_event_param=new param_info()
                                                {
                                                    id="5602631c-74d0-4a7e-b395-dc9e0a9099b5",
                                                    target_uicode="[visible-otherNormal-when-click]",
                                                },
                                                event_ext_name="stop_all_animation_and_backstate"
                                            },
                                            new do_event_info
                                            {
                                                id="077099de-f70a-45fd-9c0f-d752abf246c7",
                                                do_event=eventtype.enable_click_false,
                                                is_asyn = false,
                                                do_event_param=new param_info()
                                                {
                                                    id="52635da2-bd8f-4d12-a519-7424bc7d2ffa",
                                                    target_uicode="[left-menu-hide-code-lst-when-click]",
                                                },
                                            },
                                            new do_event_info()
                                            {
                                                id="3bb84d3b-c8dc-4ece-868d-ec7e2da254d7",
                                                do_event=eventtype.visible,
                                                is_asyn = false,
                                                do_event_param=new param_info()
                                                {
                                                    id="b0d89fb7-5856-437b-ad31-e86a52d2c692",
                                                    target_uicode="container_cat-[photype]_[left-menu-num]_slt,content_group-[photype]_[left-menu-num],[visible-otherNormal-when-click]",
                                                },
                                            },
                                             new do_event_info()
                                            {
                                                id="1ecf2411-dc45-4f6a-a4f0-233c4f1cca37",
                                                do_event=eventtype.do_animation,
                                                do_event_param=new param_info()
                                                {
                                                    id="366c01b2-1098-4af5-b664-c818c35ad89c",
                                                    animation_type=ShaderEffectType.dlt_selected,
                                                    animation_dur_millsec=600,
                                                    visible_after_event =true,   //如果是目标元素，必须填写，如果是本身只需要播放动画而不需要显示的，则填false；这样方便在连续动画过程中连续不间断的造型
                                                    target_uicode="[animation-currSlt-when-click]",
                                                },
                                            },
                                            new do_event_info()
                                            {
                                                id="680fd33c-68ff-4f48-b916-f0000334c80a",
                                                event_name = "更新标题3-页面加载时会执行，一定要稍微延迟，否则可能会被元素本身的初始化覆盖，延迟必须>50ms",
                                                do_event=eventtype.text_changed,
                                                do_event_param=new param_info()
                                                {
                                                    id="68feef70-b784-47ba-ba72-126959df7e1f",
                                                    target_uicode="txt_cat_slt_title",
                                                    val_text="[left-menu-name]",
                                                },
                                                 do_event_delay=200,
                                            },
                                    },
                                  },
                              };
                        }
                        {
                            //选中状态
                            列表.Add
                         (
                             new uiitem_base()
                             {

                                 id = "576fd00f-45f1-4aaf-bfa5-62c3ab567f39",
                                 uicode = "container_cat-[photype]_[left-menu-num]_slt",
                                 uiname = "选中状态",
                                 visible = false,
                                 clip_to_bounds = false,
                                 width = 193,
                                 height = 80,
                             }
                         );
                            {
                                // Last() returns the selected-state item just added, which is
                                // index 1 of 列表; it depends on the Add directly above having run.
                                uiitem_base ele = 列表.Last();
                                // Three children: a background that overhangs the 193x80 item by
                                // 10 on each side, the name text in [text-color-slt], and a hidden
                                // bordered frame with border_thickness 6, a border color and
                                // right-hand corners of 40.
                                ele.ele_childs = new List<uiitem_base>
                            {
                                 new uiitem_base()
                                    {
                                        // Spans x -10 to 203 and y -10 to 90 around the item; its
                                        // path token [text-bg-img-slt] is the same token the
                                        // category click sends to txt_cat_slt_title_bg.
                                        id = "a6d23a3d-51ec-4de1-b625-7e2fcdccc675",
                                        uicode = "img-bg-catitem-[photype]-[left-menu-num]",
                                        uiname = "背景",
                                        layer_type = layertype.Img,
                                        stretch = Stretch.Fill,
                                        clip_to_bounds = false,
                                        left = -10,
                                        top = -10,
                                        width = 193 + 20,
                                        height = 80 + 20,
                                        file_path = "[text-bg-img-slt]",
                                    },

                                new uiitem_base
                                {
                                    id = "5aa242f1-d77c-4819-9a16-0384f127ac0c",
                                    uicode = "txt_cat-[photype]_[left-menu-num]_slt",
                                    uiname = "分类名称",
                                    layer_type = layertype.Text,
                                    horizontalAlignment = HorizontalAlignment.Left,
                                    clip_to_bounds = false,
                                    width = 240,
                                    height = 30,
                                    left = 20,
                                    top = 25,
                                    enable_click = false,
                                    text_color = "[text-color-slt]",
                                    text = "[left-menu-name]",
                                    ext_1 = "[sign-load-or-not]",
                                    ext_2 = "text-split:2",
                                    ext_3 = "UC_Text_Split",
                                },

                                new uiitem_base
                                {
                                    id = "a5ce9119-d3db-4c4f-9ecb-da0062be84ec",
                                    uicode = "8fdad4be-0adf-4421-8afb-b9a7d75ef6df",
                                uiname = "背景",
                                    visible = false,
                                    layer_type = layertype.PureColor,
                                    stretch = Stretch.Fill,
                                    clip_to_bounds = false,
                                    width = 193,
                                    height = 81,

                                    corner_topRight = 40,
                                    corner_bottomRight = 40,
                                    bitmap_caling_mode = bitmap_caling_mode.HighQuality,
                                    border_thickness = "6",
                                    border_color = "255,255,255,255",
                                    bg_color = "1,255,255,255",
                                },
                            };
                            }
                        }
                    }

                    // Left column at (10,526), 193x550, ending at x 203 before the style grid
                    // begins at 215. It nests three levels: this container, a [photype] list and a
                    // [left-menu-num] group whose children are 列表, i.e. the normal and selected
                    // items stacked at the same position.
                    windows.ele_childs.Add(new uiitem_base()
                    {
                        id = "b4888e09-8067-4248-bbba-bc7a11be6601",
                        uicode = "code-left-menu-lst-container",
                        uiname = "切换按钮列表容器",
                        clip_to_bounds = false,
                        width = 193,
                        height = 550,
                        left = 10,
                        top = 526,
                        ele_childs = new List<uiitem_base>
                        {
                            new uiitem_base()
                            {
                                // Per-[photype] list with the same 193x550 size as its container
                                // and no offset, so it covers the container exactly.
                                id = "f9ecb30f-5a59-4445-8fc9-85b56a207109",
                                uicode = "code-left-menu-lst-[photype]",
                                uiname = "切换按钮列表",
                                clip_to_bounds = false,
                                width = 193,
                                height = 550,
                                ele_childs = new List<uiitem_base>
                                {
                                    new uiitem_base()
                                    {
                                        // Group for one category, 193x80 like each state item.
                                        // ele_childs takes 列表 itself, not a copy, so anything
                                        // added to 列表 after this point would appear in the group
                                        // as well.
                                        id = "dd8b5200-c5db-46a6-bf0a-571e2aec88fe",
                                        uicode = "left-menu-stylecat-[photype]-[left-menu-num]",
                                        uiname = "组-[left-menu-num]，项纵间距+105",
                                        clip_to_bounds = false,
                                        width = 193,
                                        height = 80,
                                        ele_childs = 列表,
                                    },
                                },
                            },
                        },
                    });
                }

                //风格项列表
                {
                    // flist holds the two children of one style cell, in this order: a hidden
                    // highlight background, then the demo image that handles taps.
                    var flist = new List<uiitem_base>();
                    {
                        // Hidden highlight behind the demo image. At (-15,-25) with size 420x650
                        // it overhangs the 390x620 cell by 15 on the left and right, 25 at the top
                        // and 5 at the bottom (-25+650 = 625). Its uicode is the target of the
                        // dlt_selected animation in the demo image's do_events_1, which has
                        // visible_after_event true.
                        flist.Add(new uiitem_base
                        {
                            id = "315440f3-a156-43cb-afed-5dd57c14c645",
                            uicode = "container-slt-[photype]-[groupno]-[itemno]-bg",
                            uiname = "旋转背景",
                            visible = false,
                            layer_type = layertype.Img,
                            width = 420,
                            height = 650,
                            left = -10 - 5,
                            top = -20 - 5,
                            file_path = "solu_assets\\screen-ver\\img-bg-item-2.png",
                        });
                    }
                    {
                        // Demo image of one style, 350x580 at (20,20), leaving 20 on all four
                        // sides of the 390x620 cell (20+350 = 370, 20+580 = 600). It carries both
                        // the tap handling and the selection logic; count_down_reverse and
                        // count_down_inner_margin repeat the cell's values.
                        flist.Add(new uiitem_base()
                        {
                            id = "b785ca85-3797-4357-a255-3c0fc0e40b80",
                            uicode = "img-demo-[photype]-[groupno]-[itemno]",
                            uiname = "示例图",
                            layer_type = layertype.Img,
                            width = 350,
                            height = 580,
                            left = 20,
                            top = 20,
                            bitmap_caling_mode = bitmap_caling_mode.HighQuality,
                            count_down_reverse = true,
                            file_path = "[demo-img-file-path]",

                            count_down_inner_margin = "30,26,25,15",

                            events_after_click = new List<condition_event_info>   //点击完成后触发的事件；只有可视和可点击为true，时，才会被执行，不受互斥组状态的影响
                                {
                                    new condition_event_info
                                    {
                                        // Tap steps: enable_click_false on this image,
                                        // enable_click_true on it after 500 ms, aistyle-slt-type
                                        // set to click, curr-demo-img-file-path set to
                                        // [demo-img-file-path], this image's own do_events_1 run
                                        // for the selection itself, then after 100 ms the
                                        // second-screen preview update.
                                        id="b592c9c3-bae6-429a-825b-6df079b93470",

                                         events = new List<do_event_info>()
                                        {
                                            new do_event_info
                                            {
                                                // Switches clicks off on the same uicode that the
                                                // next step switches back on with do_event_delay
                                                // 500, which leaves a 500 ms window between the two
                                                // steps with clicks off on this image.
                                                id="eba71ee9-e76b-453c-b9de-b53e1cf2c921",
                                                do_event=eventtype.enable_click_false,
                                                event_name="禁止点击多次",
                                                is_asyn = false,
                                                do_event_param=new param_info()
                                                {
                                                    id="cd9f862f-26ee-41f5-9f6b-d2955dc3314a",
                                                    target_uicode="img-demo-[photype]-[groupno]-[itemno]",
                                                },
                                            },
                                        new do_event_info()
                                        {
                                            id="75d2ffe6-8e86-4f82-a8a9-0b3c24da4c89",
                                            do_event=eventtype.enable_click_true,
                                            do_event_delay = 500,
                                            do_event_param=new param_info()
                                            {
                                                id="2d4aa5a7-e640-4f94-9cf9-b1d82f5a88fe",
                                                target_uicode="img-demo-[photype]-[groupno]-[itemno]",
                                            },
                                        },
                                            new do_event_info
                                            {
                                                id="5a6365dd-f5c3-4a0e-8501-0a78013e7734",
                                                do_event=eventtype.keyvalue_changed,
                                                event_name="重置选中操作类型",
                                                is_asyn = false,
                                                do_event_param=new param_info()
                                                {
                                                    id="140ca698-73eb-4170-801d-3acca74ff79c",
                                                    key="aistyle-slt-type",
                                                    val="click",
                                                },
                                            },
                                            new do_event_info
                                            {
                                                do_event=eventtype.keyvalue_changed,
                                                event_name="重置选中操作类型",
                                                is_asyn = false,
                                                do_event_param=new param_info()
                                                {
                                                    key="curr-demo-img-file-path",
                                                    val="[demo-img-file-path]",
                                                },
                                            },

                                             new do_event_info()
                                            {
                                                id="1b368d8e-5d58-4969-bcb7-ff30875d2ebd",
                                                do_event=eventtype.do_event_ref,
                                                is_asyn = false,
                                                event_name="重置选中操作类型",
                                                do_event_param=new param_info()
                                                {
                                                    id="0900f053-186c-4960-aaf1-f5e2beba7eb3",
                                                    target_uicode="img-demo-[photype]-[groupno]-[itemno]",
                                                    ref_event_name="do_events_1",
                                                },
                                            },

                                             new do_event_info()
                                             {
                                                 id="5ee69090-287e-4c2e-88f1-df7341b05756",
                                                 do_event_delay =100,
                                                     events_after_done = new List<condition_event_info>()   //执行完成后触发的事件列表，无论该条件事件是否被执行
                                                    {
                                                        new condition_event_info()
                                                        {
                                                            // Second-screen branch of the style tap, gated on
                                                            // enable-screen2 like the other three copies.
                                                            // Instead of a do_event_ref to an s2- element, it
                                                            // changes the image of s2-slt-style-img directly.
                                                            id="78e31baf-fbce-4931-ac4b-8e33eb3e776f",
                                                            name="条件性执行：启用副屏 ",
                                                            conditions=new List<do_event_conditon>()  //条件列表,只要满足条件中的一个即可条件成立， 如果条件列表为空，则仍然会成立
                                                            {
                                                                new do_event_conditon(){
                                                                    id="2e2e78a4-3d94-4ee8-8059-1a4e626a470f",
                                                                    target_sysvar=condition_target_sysvar.KeyValueDict,
                                                                    target_val="true",
                                                                    target_sysvar_param="enable-screen2",
                                                                },
                                                            },
                                                            events=new List<do_event_info>()
                                                            {
                                                                 new do_event_info()
                                                                {
                                                                    // Sends the same [demo-img-file-path] token that an
                                                                    // earlier step in this tap list stored under
                                                                    // curr-demo-img-file-path.
                                                                    id="d14e8124-9ce7-4d61-afa2-36462ee450ad",
                                                                    do_event=eventtype.img_path_changed,
                                                                    do_event_param=new param_info()
                                                                    {
                                                                        id="e0f3c8a8-51c9-4568-8d15-5593f2b0388d",
                                                                        target_uicode="s2-slt-style-img",
                                                                           val_img_path="[demo-img-file-path]",
                                                                    },
                                                                },
                                                            },
                                                        },
                                                    },
                                             },
                                        },
                                    }
                                },
                            do_events_1 = new List<condition_event_info>()
                             {
                                    new condition_event_info()
                                    {
                                        // Selection logic, shared by the tap path above through
                                        // do_event_ref. Order matters: other cells are reset, this
                                        // cell's highlight is animated in,
                                        // curr-ai-style-param-name receives [stylecode], and only
                                        // then does the branch on aistyle-slt-type run. The tap
                                        // branch calls ai1-wait_pho_make, whose slt-one-aistyle
                                        // step reads {key:curr-ai-style-param-name}, so the key
                                        // has to be written before that branch.
                                        id="6d46bef6-ecfd-4eab-be17-1acde4324f44",
                                        events=new List<do_event_info>()
                                        {
                                              new do_event_info()
                                            {
                                                // Targets the bracketed list
                                                // [container-slt-hide-list-join], the same token the
                                                // page's do_events_1 sends enable_click_false to in
                                                // the step its event_name describes as cancelling
                                                // every selected style.
                                                id="e0718ebe-b8e0-478e-8858-36a7fd5fb418",
                                                do_event=eventtype.enable_click_false,
                                                is_asyn = false,
                                                event_name="单选模式，取消其他所有已选中项",
                                                do_event_param=new param_info()
                                                {
                                                    id="c83f709a-65d8-439b-8a36-981096822e19",
                                                    target_uicode="[container-slt-hide-list-join]",
                                                },
                                            },
                                            new do_event_info
                                        {
                                            id="885f8e5f-2be4-43d7-be3a-4674fd402c9a",
                                            do_event=eventtype.do_animation,
                                            do_event_param=new param_info()
                                            {
                                                id="94e7c175-f3d0-4b9f-949c-e7518e3cc300",
                                                target_uicode="container-slt-[photype]-[groupno]-[itemno]-bg",
                                                animation_type=ShaderEffectType.dlt_selected,
                                             visible_after_event =true,   //如果是目标元素，必须填写，如果是本身只需要播放动画而不需要显示的，则填false；这样方便在连续动画过程中连续不间断的造型
                                            },
                                        },
                                      new do_event_info()
                                            {
                                                id="2e996290-8520-4f11-bdb1-46885bde3cbd",
                                                do_event=eventtype.keyvalue_changed,
                                                do_event_param=new param_info()
                                                {
                                                    id="p-ai-style-slt-[photype]-[groupno]-[itemno]",
                                                    name="它的值在软件加载时从服务器读取后按照约定进行设置",
                                                    key="curr-ai-style-param-name",
                                                    val="[stylecode]",
                                                },
                                            },
                                      new do_event_info()
                                      {
                                          id="2b8d9285-bc24-448a-bf54-4d9aef83bc1e",
                                          events_after_done = new List<condition_event_info>()  //执行完成后触发的事件列表，无论该条件事件是否被执行
                                          {
                                                new condition_event_info()
                                            {
                                                // The two condition_event_info entries below test
                                                // the same key, aistyle-slt-type, against fastkey:
                                                // this one with compare_type SameNot, the next with
                                                // no compare_type set. A tap writes click to that
                                                // key just before invoking this list, and the
                                                // change-style shortcut writes fastkey before
                                                // calling style-fastkey-slt-next.
                                                id="240ba27e-bc3e-41c0-8f02-9e7d50873a89",
                                                name="条件性执行：直接点击选中  直接跳转到下一个页面 ",
                                                conditions=new List<do_event_conditon>()  //条件列表,只要满足条件中的一个即可条件成立， 如果条件列表为空，则仍然会成立
                                                {
                                                    new do_event_conditon
                                                    {
                                                        id="d6035304-b6cf-440f-99e4-2e4e25275a0f",
                                                        target_sysvar = condition_target_sysvar.KeyValueDict,
                                                        target_sysvar_param="aistyle-slt-type",
                                                        compare_type = comppare_type.SameNot,
                                                        target_val="fastkey",
                                                   },
                                                },
                                                 events=new List<do_event_info>()
                                                    {
                                                         new do_event_info()
                                                        {
                                                            // Tap branch: after 100 ms it runs the generate
                                                            // button's events_after_click directly, so a tap
                                                            // both selects a style and proceeds;
                                                            // scroll_lst_to_top follows at 1000 ms. The confirm
                                                            // shortcut uses the same two steps with the same
                                                            // delays.
                                                            id="ecf1b066-d765-4596-8400-a534f97f2e03",
                                                            event_name="直接选中点击的风格01",
                                                            do_event=eventtype.do_event_ref,
                                                            do_event_delay =100,
                                                            do_event_param=new param_info()
                                                            {
                                                                id="f0c2f22b-1968-4a06-a5b1-64618aa73157",
                                                                target_uicode="ai1-wait_pho_make",
                                                                ref_event_name="events_after_click",

                                                            },
                                                        },
                                                         new do_event_info()
                                                         {
                                                            id="00845b90-fa93-4acc-b85f-4a8c8fd87639",
                                                            event_name="所有列表滚动到顶部",
                                                            do_event=eventtype.event_ext,
                                                            do_event_delay=1000,
                                                            event_ext_name= "scroll_lst_to_top",
                                                        },
                                                    },
                                                },

                                            new condition_event_info()
                                            {
                                                id="840b702f-eedb-4685-8ea8-b97682996106",
                                                name="条件性执行：快捷键选中 不跳转到下一个页面 ",
                                                conditions=new List<do_event_conditon>()  //条件列表,只要满足条件中的一个即可条件成立， 如果条件列表为空，则仍然会成立
                                                {
                                                    new do_event_conditon
                                                    {
                                                        id="13e6e06a-3dc3-47b4-b421-b60a29b62ee5",
                                                        target_sysvar = condition_target_sysvar.KeyValueDict,
                                                        target_sysvar_param="aistyle-slt-type",
                                                        target_val="fastkey",
                                                   },
                                                },
                                                 events=new List<do_event_info>()
                                                    {
                                                        new do_event_info()
                                                         {
                                                            id="81b1caae-8853-453e-8d8d-7bef959295f0",
                                                            event_name="滚动到目标",
                                                            do_event=eventtype.event_ext,
                                                            event_ext_name= "scroll_target_to_view",
                                                        },
                                                    },
                                            }
                                          }
                                      },
                                  }
                                },
                             },
                        });
                    }

                    // Style grid area at (215,397), 790 wide, running from x 215 to 1005, to the
                    // right of the category column that ends at 203. It nests a [photype] wrapper,
                    // a group per [groupno] and the cell template.
                    windows.ele_childs.Add(new uiitem_base()
                    {
                        id = "af062598-b20a-470f-99af-0df19a1bffeb",
                        uicode = "content_group_container",
                        clip_to_bounds = false,
                        width = 790,
                        height = 1524,
                        left = 215,
                        top = 397,
                        ele_childs = new List<uiitem_base>
                        {
                            new uiitem_base
                            {
                                // Per-[photype] wrapper with the same 790x1524 size as its
                                // container and no offset.
                                id = "c4c7fba5-4567-4cec-ac66-1beaba38262a",
                                uicode = "content_group_container-[photype]",
                                clip_to_bounds = false,
                                width = 790,
                                height = 1524,
                                ele_childs = new List<uiitem_base>
                                {
                                    new uiitem_base
                                    {
                                        // One style group, hidden until a category click sends a
                                        // visible step to content_group-[photype]_[left-menu-num];
                                        // that uicode matches this one when [groupno] and
                                        // [left-menu-num] carry the same number. It is an Ext
                                        // layer with ext_1 UC_BG_List and a settings string in
                                        // ext_2; with item-count-per-row set to 2, two 390-wide
                                        // cells need 780 of the group's 790 width.
                                        id = "cd524a55-64dc-48b2-8c4d-787b7d3488b5",
                                        uicode = "content_group-[photype]_[groupno]",
                                        uiname = "组-[photype]-[groupno]",
                                        visible = false,
                                        ext_1 = "UC_BG_List",
                                        ext_2 = "single-row-offset-v:-0;item-count-per-row:2;row-height-pct:0.387;item-ver-align:top;item-margin:0,0;single-one-center;",
                                        layer_type = layertype.Ext,
                                        clip_to_bounds = false,
                                        width = 790,
                                        height = 1524,
                                        ele_childs = new List<uiitem_base>
                                        {
                                            new uiitem_base()
                                            {
                                                // Template for one cell, 390x620, holding flist by
                                                // reference; its uicode puts an extra container-
                                                // prefix in front of the highlight's
                                                // container-slt-[photype]-[groupno]-[itemno]
                                                // pattern.
                                                id = "0bb11a63-dc9c-47dc-b7bb-24d7334e3267",
                                                uicode = "container-container-slt-[photype]-[groupno]-[itemno]",
                                                uiname = "组-[photype]-[groupno]-[itemno]",
                                                clip_to_bounds = false,
                                                width = 390,
                                                height = 620,
                                                count_down_reverse = true,
                                                count_down_inner_margin = "30,26,25,15",
                                                ele_childs = flist,
                                            },
                                        },
                                    },
                                },
                            },
                        },
                    });
                }
            }

            //关闭
            windows.ele_childs.Add(new uiitem_base()
            {
                id = "23f29675-e211-452a-92d4-2266473872b7",
                uicode = "ai1-page_to_print-aistyle-close",
                uiname = "关闭",
                layer_type = layertype.PureColor,
                width =55,
                height = 55,
                left = 649,
                top = 9,
                bg_color = "1,255,0,0",
                events_after_click = new List<condition_event_info>
                {
                    new condition_event_info
                    {
                        // Close hotspot, a 55x55 pure-color area at (649,9). Its steps in order:
                        // reset_operate, the curr-page-code-change extension, then a fade-hide
                        // animation on this page with visible_after_event false and
                        // animation_viewold_code page-default. The page is removed only from that
                        // animation's events_after_done. The countdown timeout reuses this list
                        // through do_event_ref.
                        id="c06ad9ad-eefa-4d21-99ed-c0fdec0ffda2",
                        events=new List<do_event_info>
                        {
                            new do_event_info
                            {
                                // reset_operate is the first step here, as on the generate button;
                                // the back button runs it third and the home button second.
                                id="8f5401a9-8d0c-449b-8f9b-fc86176a9486",
                                do_event=eventtype.reset_operate,
                            },
                            new do_event_info
                            {
                                id="e1dbf715-9716-424c-80c7-e616daa2c103",
                                do_event=eventtype.event_ext,
                                event_ext_name = "curr-page-code-change",
                            },
                            new do_event_info
                            {
                                id="b746ab78-1fc5-478f-bb61-c5f7e6c39054",
                                do_event=eventtype.do_animation,
                                do_event_param=new param_info()
                                 {
                                     id="c14244b9-6026-4a6a-bcb2-10dd8c775a65",
                                     animation_type=ShaderEffectType.Mengpai_Transition_Fade_Hide,
                                 visible_after_event =false,   //如果是目标元素，必须填写，如果是本身只需要播放动画而不需要显示的，则填false；这样方便在连续动画过程中连续不间断的造型
                                     target_uicode="ai1-page_slt_comic_style",
                                     animation_viewold_code="page-default",
                                 },
                                 events_after_done=new List<condition_event_info>
                                 {
                                          new condition_event_info
                                            {
                                                // Runs from the fade-hide step's events_after_done,
                                                // so the removal below is sequenced after that step
                                                // rather than listed beside it.
                                                id="6a802197-1e90-4713-8e40-6ab81bb6b5b5",
                                                events=new List<do_event_info>
                                                {
                                                    new do_event_info
                                                    {
                                                        // Removes this page by its own uicode; the back and
                                                        // home buttons end the same way, each with its own
                                                        // copy of this step.
                                                        id="eb940e1b-faee-4f21-a019-1db4673fb609",
                                                        do_event=eventtype.remove_page,
                                                        do_event_param=new param_info()
                                                        {
                                                            id="a3b90ee0-aa3e-4cd9-a14a-34413208d892",
                                                            target_uicode="ai1-page_slt_comic_style",
                                                        },
                                                    },
                                                },
                                            },
                                 },
                            }

                        },
                    },
                },
            });

            //等待生成
            windows.ele_childs.Add(new uiitem_base()
            {
                id = "859fca67-b241-4f88-8383-4dc5d760a8a5",
                uicode = "ai1-wait_pho_make",
                uiname = "开始生成",
                visible = false,
                layer_type = layertype.Img,
                effect_name = "DropShadowEffect;255,255,255,255;20;60;5;0.8",
                width = 266,
                height = 60,
                left = 890,
                top = 980,
                bitmap_caling_mode = bitmap_caling_mode.HighQuality,
                enable_btnstyle = true, //如果设置此参数为true，时，则点击时元素将会暂时缩小

                file_path = "solu_assets\\screen-ver\\stp-next.png",
                bg_color = "1,0,0,0",
                events_after_click = new List<condition_event_info>
                {
                    new condition_event_info
                    {
                        // Generate steps: reset_operate, new_groupno with seven comma-separated
                        // path templates, the slt-one-aistyle extension with the chosen style key,
                        // a payment block gated on curr_pay_by_ui, and after 1000 ms a reset of
                        // operation, drawing and dynamic template elements. Besides a click on
                        // this button, the list is run through do_event_ref by a style tap (from
                        // the demo image's do_events_1) and by the confirm shortcut.
                        id="d78a531f-4185-47cf-88e2-f83992365d06",
                        events=new List<do_event_info>
                        {
                            new do_event_info
                            {
                                // The new_groupno step that follows lists seven templates: the
                                // merge path, its small version, the QR path and four AI image
                                // files numbered 1 to 4 under {cache-dir-name}\ai. Its curly-brace
                                // tokens, like {key:curr-ai-style-param-name} in the step after
                                // it, are a different syntax from the bracketed tokens used in the
                                // templates above.
                                id="56b3a490-0499-4ce4-a8d0-96d71c88db99",
                                do_event=eventtype.reset_operate,
                            },
                             new do_event_info()
                            {
                                id="3ab92f18-272e-4e24-b979-d41417f20b7f",
                                do_event=eventtype.new_groupno,
                                is_asyn = false,
                                event_name = "生成新的组号，注意文件格式与方案内其他地方定义一致",
                                do_event_param=new param_info()
                                {
                                    id="3775d7d2-1eba-402e-98dd-624ed5b16e26",
                                    val="{mergepath},{mergepath_small},{qrpath},{cache-dir-name}\\ai\\AI_{mergename}_1.jpg,{cache-dir-name}\\ai\\AI_{mergename}_2.jpg,{cache-dir-name}\\ai\\AI_{mergename}_3.jpg,{cache-dir-name}\\ai\\AI_{mergename}_4.jpg",
                                }
                            },

                            new do_event_info()
                            {
                                id="4438928d-d07d-40ab-9623-195762b551d2",
                                do_event=eventtype.event_ext,
                                event_ext_name="slt-one-aistyle",
                                is_asyn = false,
                                do_event_param=new param_info()
                                {
                                    id="6b0c5fe6-0588-4faf-8f31-349e3c3776f2",
                                    key="{key:curr-ai-style-param-name}",
                                }
                            },
                               new do_event_info()
                    {
                        id="d6fdbbb3-3b9e-4535-bc0e-96ecb19b81dd",
                        events_after_done = new List<condition_event_info>()   //执行完成后触发的事件列表，无论该条件事件是否被执行
                        {
                            new condition_event_info()
                            {
                                // Payment branch. Its first step is synchronous and carries val
                                // do-not-continue-if-not-success with val_text before-pay;
                                // add_page for page-pay and another curr-page-code-change follow
                                // it in the same list, so they sit behind that check.
                                id="569dacba-1c46-4988-9f47-8657a96cce26",
                                conditions=new List<do_event_conditon>()  //条件列表,只要满足条件中的一个即可条件成立， 如果条件列表为空，则仍然会成立
                                {
                                    new do_event_conditon()
                                    {
                                        // Reads curr_pay_by_ui from the KeyValueDict and compares
                                        // it with the string true; this method never writes that
                                        // key.
                                        id="0647fee3-c7d3-4bb0-8d25-e40d04885217",
                                        target_sysvar=condition_target_sysvar.KeyValueDict,
                                        target_val="true",
                                        target_sysvar_param="curr_pay_by_ui",
                                    },
                                },
                                events=new List<do_event_info>() //事件列表，条件成功的情况下一次执行下列事件
                                {
                                     new do_event_info
                                    {
                                        id="ev-confirm-before-pay",
                                        do_event=eventtype.event_ext,
                                        event_ext_name = "stop-to-check-common",
                                        is_asyn = false,
                                        do_event_param = new param_info()
                                        {
                                           val = "do-not-continue-if-not-success",
                                           val_text = "before-pay",
                                        },
                                        event_name="阻塞执行：当接收到指定的信号，才继续执行该事件的后续事件，do-not-continue-if-not-success 如果当前未完成确认，则放弃后续事件的执行",
                                    },
                                    new do_event_info
                                    {
                                        id="6086c18d-8f9b-4988-985f-2a6000f26cec",
                                        do_event=eventtype.add_page,
                                        do_event_param=new param_info()
                                        {
                                            id="c498aabd-22d3-4c11-95f7-164eec714a2c",
                                            target_uicode = "page-pay"
                                        },
                                    },
                                      new do_event_info()
                                    {
                                        id="be2e840f-b550-410e-b4c3-e6d74e5eb901",
                                        do_event=eventtype.event_ext,
                                        event_ext_name = "curr-page-code-change",
                                    },
                                },
                            },
                        },
                    },
                              new do_event_info()
                                {
                                    id="a83353cb-0e14-448f-a774-3ce22959902e",
                                    event_name="重置操作状态，为模板页面，提前做准备",
                                    do_event_delay=1000, //很关键的一个点，还原页面状态最好在续截图之后
                                    events_after_done = new List<condition_event_info>()   //执行完成后触发的事件列表，无论该条件事件是否被执行
                                    {
                                        new condition_event_info()
                                        {
                                            // Runs from a step with do_event_delay 1000; its three
                                            // steps then carry delays of 0, 100 and 200 ms, giving
                                            // the order reset_operate, reset_draw on curr_draw,
                                            // clear_children on curr_slt_printtmplt_dynamic_eles.
                                            id="0c2e35c5-ac3d-42d8-a275-949eea7d4989",
                                            events=new List<do_event_info>() //事件列表，条件成功的情况下一次执行下列事件
                                            {

                                                new do_event_info
                                                {
                                                   // reset_operate is sent a second time here, 1000 ms
                                                   // after the first step of this list sent it.
                                                   id="825e63a5-56e1-4fac-8388-a8e9c4fb9ce6",
                                                   event_name="重置操作状态，为模板页面，提前做准备",
                                                   do_event=eventtype.reset_operate,
                                                },
                                                 new do_event_info
                                                 {
                                                    id="25478a71-686f-40ef-a3da-b1ced7e5b399",
                                                    event_name="重置操作状态，为模板页面，提前做准备",
                                                    do_event=eventtype.reset_draw,
                                                    do_event_delay=100,
                                                    do_event_param=new param_info()
                                                    {
                                                        id="fbb92d6b-a623-402a-955f-9c9b66a5f0e8",
                                                        target_uicode="curr_draw",
                                                    },
                                                 },
                                                 new do_event_info
                                                 {
                                                    id="a1043e2a-3d81-4905-8ef6-7654f966ff6c",
                                                    event_name="重置操作状态，为模板页面，提前做准备",
                                                    do_event=eventtype.clear_children,
                                                    do_event_delay=200,
                                                    do_event_param=new param_info()
                                                    {
                                                        id="dcb36c29-a59b-4b8c-ad64-46e4d66bc7de",
                                                        target_uicode="curr_slt_printtmplt_dynamic_eles",
                                                    },
                                                 },

                                            },
                                        },
                                    },
                                },
                        },
                    },
                },
            });


            //倒计时
            windows.ele_childs.Add(new uiitem_base()
            {
                 id = "0e05916b-0157-441d-8954-3679bbe62501",
                uicode = "page-counter-sltstyle",
                uiname = "倒计时",
                count_down_during_millsec = 60000,//60,000，以毫秒为单位
                ext_1 = "16",
                ext_2 = "2",
                ext_3 = "80",
                layer_type = layertype.PageCountDownPath,
                stretch = Stretch.UniformToFill,
                width = 76,
                height = 16,
                left = 916,
                top = 46+10,
                text_color = "255,255,255,255",
                text = "0:M1.72972,1.68115 Q1.82857,0.964467 2.38462,0.482558 Q2.94067,0.000650406 3.65735,0.000650406 L16.0387,0.000650406 L14.3088,12.382 Q14.1852,13.0987 13.6415,13.5806 Q13.0978,14.0625 12.3811,14.0625 L0,14.0625 L1.72972,1.68115 Z M6.35109,2.3237 L5.01658,11.7147 L9.68738,11.7147 L11.0219,2.3237 L6.35109,2.3237 Z;1:M5.06652 14.3086L0.371009 14.3086L1.92794 3.23705L0.000310659 3.50889L0.371009 0.938716L7.0683 -0.000389099L5.06652 14.3086Z;2:M10.8183 2.34713L6.0981 2.34713L5.87568 4.22534L1.18017 4.22534L1.77329 -0.00062561L15.8351 -0.00062561L14.6489 8.45131L4.7883 8.45131L4.34346 11.7382L13.2649 11.7382L14.3276 10.7991L13.8581 14.0859L1.47673 14.0859Q0.760042 14.0859 0.339917 13.604Q-0.0802079 13.1221 0.018645 12.4054L0.908322 6.10355L10.2746 6.10355L10.8183 2.34713Z;3:M10.2561 7.95832L1.80413 7.95832L2.1254 5.61056L10.5773 5.61056L11.0469 2.3237L1.65585 2.3237L1.97712 0.000650406L16.0637 0.000650406L14.309 12.382Q14.2102 13.0987 13.6541 13.5806Q13.0981 14.0625 12.4061 14.0625L6.20931e-05 14.0625L0.346047 11.7147L9.71237 11.7147L10.2561 7.95832Z;4:M2.27335 0.000650406L7.66083 0.000650406L5.09066 8.89742L8.74822 8.89742L9.88503 0.91504L9.06949 0.000650406L14.7041 0.000650406L13.4437 8.89742L15.3219 8.89742L15.0007 11.2452L13.1225 11.2452L12.727 14.0625L8.03153 14.0625L8.42694 11.2452L-0.000270963 11.2452L0.321001 8.89742L2.81704 0.593768L2.27335 0.000650406Z;5:M9.68738 11.664L10.3052 7.43799L0.914181 7.43799L1.85328 0.839545L1.03775 -0.000704765L16.0387 -0.000704765L15.7174 2.27291L6.35109 2.27291L5.93097 5.09023L15.322 5.09023L14.4076 11.664L14.3088 12.3312Q14.1852 13.0479 13.6415 13.5298Q13.0978 14.0117 12.3811 14.0117L-0.000208735 14.0117L0.44463 10.7248L1.26017 11.664L9.68738 11.664Z;6:M15.5138 2.3237L6.14753 2.3237L5.77683 4.91859L15.1431 4.91859L13.8828 14.0625L1.47673 14.0625Q0.760042 14.0625 0.339917 13.5806Q-0.0802079 13.0987 0.018645 12.382L1.77329 0.000650406L15.8351 0.000650406L15.5138 2.3237ZM5.45556 7.26635L4.81301 11.7147L9.50853 11.7147L10.1264 7.26635L5.45556 7.26635Z;7:M14.0863 2.34713L7.26542 14.0859L2.59462 14.0859L9.31662 2.34713L-0.000270963 2.34713L0.345714 -0.00062561L14.4075 -0.00062561L14.0863 2.34713Z;8:M1.72972 1.70459Q1.85328 0.987905 2.40933 0.493639Q2.96538 -0.00062561 3.65735 -0.00062561L16.0634 -0.00062561L14.3088 12.4054Q14.2099 13.1221 13.6539 13.604Q13.0978 14.0859 12.3811 14.0859L-0.000208735 14.0859L1.72972 1.70459ZM6.35109 2.34713L5.88154 5.634L10.5771 5.634L11.0466 2.34713L6.35109 2.34713ZM5.56027 7.98176L5.01658 11.7382L9.7121 11.7382L10.2558 7.98176L5.56027 7.98176Z;9:M10.108 8.89742L0.741646 8.89742L1.97731 0.000650406L16.0639 0.000650406L14.3092 12.382Q14.2104 13.0987 13.6543 13.5806Q13.0983 14.0625 12.4063 14.0625L0.000248373 14.0625L0.370947 11.7147L9.71255 11.7147L10.108 8.89742ZM6.35155 2.3237L5.73372 6.54966L10.454 6.54966L11.0471 2.3237L6.35155 2.3237Z;s:M7.36479 8.05721L7.58721 6.40142L0.4698 6.40142L1.43362 0.000686646L12.8017 0.000686646L12.3322 3.06513L8.22976 3.06513L8.3039 2.37316L5.46187 2.37316L5.21474 4.02895L12.1097 4.02895L11.6155 8.77389Q11.4425 9.49058 10.8246 9.96013Q10.2068 10.4297 9.49013 10.4297L0.000248373 10.4297L0.4698 7.1181L1.18648 8.05721L7.36479 8.05721Z;",
                events_after_pagetimeout = new List<condition_event_info>
                {
                    new condition_event_info
                    {
                        // Timeout handling for the page countdown that events_after_loaded starts
                        // on page-counter-sltstyle. It does not close the page itself but runs
                        // events_after_click of two elements at once, this page's close hotspot
                        // and its s2- counterpart, given as one comma-separated target.
                        id="20145e2b-bae7-45d0-8e60-d3e9e6ac547e",
                        events=new List<do_event_info>
                        {
                            new do_event_info
                            {
                                // No enable-screen2 condition guards the s2- target here, unlike
                                // the button mirrors, which check that key before delegating.
                                id="78b28875-ffee-4739-8650-5db6287c188b",
                                do_event=eventtype.do_event_ref,
                                do_event_param=new param_info()
                                {
                                    id="c6327a86-3bf1-4ad8-ba46-502446cfe2d3",
                                    target_uicode="ai1-page_to_print-aistyle-close,s2-ai1-page_to_print-aistyle-close",
                                    ref_event_name="events_after_click",
                                },
                            },
                        },
                    },
                },
            });

            //返回上一个页面
            windows.ele_childs.Add(new uiitem_base()
            {
                id = "e7d54822-7c9d-469e-adb3-2cb48b9ef90e",
                uicode = "code-back-sltstyle",
                uiname = "返回上一个页面",
                layer_type = layertype.Img,
                width = 111,
                height = 111,
                left = 894,
                top = 105,
                enable_btnstyle = true,
                file_path = "solu_assets\\screen-ver\\back.png",
                events_after_click = new List<condition_event_info>
                {
                    new condition_event_info
                    {
                        // Back steps in order: page code change; the previous page's do_events_1
                        // after 200 ms; reset_operate; a start of page-counter-photype; disabling
                        // the delayed remove_page of ai1-page_slt_pho_type; a branch on
                        // cat-page-disable; this page's 801 ms fade-hide and removal after 200 ms;
                        // a list scroll after 1000 ms; and the second-screen mirror after 100 ms.
                        id="af55a61a-2090-483d-9a12-1477b838ae56",
                        events=new List<do_event_info>
                        {
                            new do_event_info
                            {
                                // The disable_do_event step below names
                                // id-ev-removepage-after-stylesltshown, the id of the remove_page
                                // step in events_after_loaded that removes ai1-page_slt_pho_type
                                // 1000 ms into the load sequence. That step here passes val_text
                                // false and the enable_doevent step in events_after_loaded passes
                                // val_text true, so each load turns the removal on and going back
                                // turns it off.
                                id="2e05f89e-ec1a-4f97-9119-fd13c9d970a3",
                                do_event=eventtype.event_ext,
                                event_ext_name = "curr-page-code-change",
                            },
                            new do_event_info
                            {
                                id="80f84b83-6e04-43c6-8b80-80b4b211f41c",
                                event_name="初始化拍照类型",
                                do_event=eventtype.do_event_ref,
                                do_event_delay=200,
                                do_event_param=new param_info()
                                {
                                    id="08130539-5576-4600-9812-6bde50654052",
                                    target_uicode="ai1-page_slt_pho_type",
                                    ref_event_name="do_events_1",
                                },
                            },
                            new do_event_info
                            {
                                id="deaf74a9-de2f-4fc5-b59c-a0d2d9c33153",
                                do_event=eventtype.reset_operate,
                            },
                            new do_event_info
                            {
                                id="a16aa9f6-c5ba-4edd-999a-136c73353044",
                                do_event=eventtype.pagecountdown_start,
                                do_event_param=new param_info()
                                {
                                    id="469200f7-58e6-48fa-83f9-ed4e4654d2ed",
                                    target_uicode="page-counter-photype",
                                },
                            },
                            new do_event_info
                            {
                                id="e624ebb7-61b0-4820-b911-6bba2db3f67e",
                                event_name="禁用上一个页面的动画后事件， 防止被动画后事隐藏上一个页面",
                                do_event=eventtype.disable_do_event,
                                is_asyn = false,
                                do_event_param=new param_info()
                                {
                                    id="f4e84134-bb25-4844-851c-6cea4ce2be63",
                                    val_text="false",
                                    val_uicode="id-ev-removepage-after-stylesltshown",
                                    val="enable",
                                },
                            },
                            new do_event_info
                            {
                                id="c0ec6e23-ffbb-483f-b684-c782c42f8b6a",
                                events_after_done = new List<condition_event_info>()   //执行完成后触发的事件列表，无论该条件事件是否被执行
                                {
                                    new condition_event_info()
                                    {
                                        // First branch on cat-page-disable, compared with the
                                        // string true: a publish_subscriber step with val home,
                                        // then a visible step on page-default, so this path does
                                        // not show ai1-page_slt_pho_type.
                                        id="81076fb6-268f-49cc-b20c-78829c5620b4",
                                        name="条件性执行：当只有一个分类的时候",
                                        conditions=new List<do_event_conditon>()
                                        {
                                            new do_event_conditon()
                                            {
                                                // cat-page-disable is read as a string from the
                                                // KeyValueDict; this method never writes it.
                                                id="e2c8564b-54bc-4254-b5ab-15ac77e076a9",
                                                target_sysvar=condition_target_sysvar.KeyValueDict,
                                                target_val="true",
                                                target_sysvar_param="cat-page-disable",
                                            },
                                        },
                                        events=new List<do_event_info>()
                                        {
                                            new do_event_info
                                            {
                                                // Same publish_subscriber step with val home as the
                                                // first step of the home button.
                                                id="d8b3286f-c87a-4f47-867e-57e778bd4535",
                                                do_event=eventtype.publish_subscriber,
                                                do_event_param=new param_info()
                                                {
                                                    id="607aa594-7c1c-4584-9c9e-75b5ecbf7114",
                                                    val="home",
                                                },
                                            },
                                            new do_event_info
                                            {
                                                id="0ed95ddd-0371-4b0d-b618-b97b03fc3032",
                                                do_event=eventtype.visible,
                                                is_asyn = false,
                                                do_event_param=new param_info()
                                                {
                                                    id="aa14fdbf-0b49-49f4-abe6-b471f19c6630",
                                                    target_uicode="page-default",
                                                },
                                            },
                                        },
                                    },
                                    new condition_event_info()
                                    {
                                        id="ee5e4987-2825-47db-b22e-9ac7e36fab16",
                                        name="条件性执行：当有多个分类的时候",
                                        conditions=new List<do_event_conditon>()
                                        {
                                            new do_event_conditon()
                                            {
                                                // Second branch, comparing the same cat-page-disable
                                                // key with the string false.
                                                id="43c534fc-e6fd-41d6-bfc9-122fb20faf5f",
                                                target_sysvar=condition_target_sysvar.KeyValueDict,
                                                target_val="false",
                                                target_sysvar_param="cat-page-disable",
                                            },
                                        },
                                        events=new List<do_event_info>()
                                        {
                                            new do_event_info
                                            {
                                                // Shows ai1-page_slt_pho_type again, then sends
                                                // gif_play to seven demo images,
                                                // img-demo-1-1-1-photype through
                                                // img-demo-1-1-7-photype, listed by name rather than
                                                // by token.
                                                id="98443dad-79aa-436d-a5fe-64f378a9584f",
                                                event_name="显示上一个页面",
                                                do_event=eventtype.visible,
                                                is_asyn = false,
                                                do_event_param=new param_info()
                                                {
                                                    id="c847e39b-8163-4f40-9a17-e684ea9ecb61",
                                                    target_uicode="ai1-page_slt_pho_type",
                                                },
                                            },
                                            new do_event_info
                                            {
                                                id="66c6fabd-afd7-479e-828f-3ab913dfe051",
                                                event_name="启动gif播放",
                                                do_event=eventtype.gif_play,
                                                do_event_param=new param_info()
                                                {
                                                    id="dfbaf871-a144-4350-af49-accf63dcd890",
                                                    target_uicode="img-demo-1-1-1-photype,img-demo-1-1-2-photype,img-demo-1-1-3-photype,img-demo-1-1-4-photype,img-demo-1-1-5-photype,img-demo-1-1-6-photype,img-demo-1-1-7-photype",
                                                },
                                            },
                                        },
                                    },
                                },
                            },
                            new do_event_info
                            {
                                id="83f14238-6ef1-40e3-b8a9-d0bc143bddc7",
                                do_event=eventtype.do_animation,
                                do_event_delay=200,
                                do_event_param=new param_info()
                                {
                                    id="92c71509-9260-4bb0-89a3-a5366ff6a62d",
                                    animation_type=ShaderEffectType.Mengpai_Transition_Fade_Hide,
                                    animation_dur_millsec=801,
                                    visible_after_event =false,
                                    target_uicode="ai1-page_slt_comic_style",
                                },
                                events_after_done=new List<condition_event_info>
                                {
                                    new condition_event_info
                                    {
                                        // Runs after the fade-hide step, which starts 200 ms after
                                        // the back steps begin and lasts 801 ms, so with those
                                        // values the removal comes about 1001 ms after the tap.
                                        id="82ad8262-fd4f-46dc-a236-b51326445709",
                                        events=new List<do_event_info>
                                        {
                                            new do_event_info
                                            {
                                                // Same removal as the close hotspot's, reached at
                                                // the end of the back path.
                                                id="30d2d156-1174-4908-ae54-4e5b03e37afd",
                                                do_event=eventtype.remove_page,
                                                do_event_param=new param_info()
                                                {
                                                    id="da022644-1aa7-491d-be0e-7bfd03cd9494",
                                                    target_uicode="ai1-page_slt_comic_style",
                                                },
                                            },
                                        },
                                    },
                                },
                            },
                            new do_event_info
                            {
                                id="80ecc449-a244-497f-9d89-ebfd5986b563",
                                event_name="所有列表滚动到顶部",
                                do_event=eventtype.event_ext,
                                do_event_delay=1000,
                                event_ext_name= "scroll_lst_to_top",
                            },
                            new do_event_info
                            {
                                id="61caf4ea-f301-41a8-afaa-4440e7f4c710",
                                do_event_delay=100,
                                events_after_done = new List<condition_event_info>()
                                {
                                    new condition_event_info()
                                    {
                                        // Second-screen mirror of the back button, gated on
                                        // enable-screen2 and delegating to s2-code-back-sltstyle
                                        // after its parent's 100 ms delay.
                                        id="e0b6b4fe-e4be-44c5-a9c0-aecc5adbb6bb",
                                        name="条件性执行：启用副屏 ",
                                        conditions=new List<do_event_conditon>()
                                        {
                                            new do_event_conditon()
                                            {
                                                id="01d88784-5744-417e-b76c-27821213a080",
                                                target_sysvar=condition_target_sysvar.KeyValueDict,
                                                target_val="true",
                                                target_sysvar_param="enable-screen2",
                                            },
                                        },
                                        events=new List<do_event_info>()
                                        {
                                            new do_event_info()
                                            {
                                                id="534dc53c-17f8-45e1-b474-cc8527b25395",
                                                do_event=eventtype.do_event_ref,
                                                do_event_param=new param_info()
                                                {
                                                    id="61ef6608-8a6e-49cd-bb78-f354484d98d3",
                                                    target_uicode="s2-code-back-sltstyle",
                                                    ref_event_name="events_after_click",
                                                },
                                            },
                                        },
                                    },
                                },
                            },
                        },
                    },
                },
            });

            //返回主页
            windows.ele_childs.Add(new uiitem_base()
            {
                id = "bc213bbd-e7aa-471a-a16a-515e7796e376",
                uicode = "code-gohome-sltstyle",
                uiname = "返回主页",
                layer_type = layertype.Img,
                width = 111,
                height = 111,
                left = 75,
                top = 105,
                enable_btnstyle = true,
                file_path = "solu_assets\\screen-ver\\home.png",
                events_after_click = new List<condition_event_info>
                {
                    new condition_event_info
                    {
                        // Home steps: publish_subscriber with val home, reset_operate, a visible
                        // step on page-default, then the same 200 ms-delayed 801 ms fade-hide and
                        // removal of this page as the back button, and a delayed second-screen
                        // mirror aimed at s2-code-gohome-sltstyle. Unlike back, this list does not
                        // touch ai1-page_slt_pho_type, its countdown or the delayed remove_page.
                        id="0d1a796e-6a4b-4ec2-b3f4-49d81f460caf",
                        events=new List<do_event_info>
                        {
                            new do_event_info
                            {
                                // The home message goes out first, before reset_operate and before
                                // page-default is shown.
                                id="edebd825-a991-4612-8e77-09bc78304792",
                                do_event=eventtype.publish_subscriber,
                                do_event_param=new param_info()
                                {
                                    id="97817d21-096f-46af-89da-794adcc98b7a",
                                    val="home",
                                },
                            },
                            new do_event_info
                            {
                                id="3c400884-d5af-4209-b404-de0e506d5fd4",
                                do_event=eventtype.reset_operate,
                            },
                            new do_event_info
                            {
                                id="382a979d-bfd4-4151-aa8f-81ceabfc39d4",
                                do_event=eventtype.visible,
                                is_asyn = false,
                                do_event_param=new param_info()
                                {
                                    id="15b48288-2dcc-49aa-b351-6c58a1e2da36",
                                    target_uicode="page-default",
                                },
                            },
                            new do_event_info
                            {
                                id="1ca40d7b-eaff-4b0a-94ac-841d0d3f0ada",
                                do_event=eventtype.do_animation,
                                do_event_delay=200,
                                do_event_param=new param_info()
                                {
                                    id="ef7a4422-ca0b-4f97-97a6-1ac07f1152b5",
                                    animation_type=ShaderEffectType.Mengpai_Transition_Fade_Hide,
                                    animation_dur_millsec=801,
                                    visible_after_event =false,
                                    target_uicode="ai1-page_slt_comic_style",
                                },
                                events_after_done=new List<condition_event_info>
                                {
                                    new condition_event_info
                                    {
                                        id="c8f1fea2-849d-48c6-a670-6b9faffb9c2c",
                                        events=new List<do_event_info>
                                        {
                                            new do_event_info
                                            {
                                                // Removal of this page by its own uicode, the last
                                                // step of the home path.
                                                id="9bda9555-340b-47d8-950b-9d2dacf06304",
                                                do_event=eventtype.remove_page,
                                                do_event_param=new param_info()
                                                {
                                                    id="7d8605c8-d40f-401c-b31a-8b9a176838d1",
                                                    target_uicode="ai1-page_slt_comic_style",
                                                },
                                            },
                                        },
                                    },
                                },
                            },
                            new do_event_info
                            {
                                id="6881c9f9-deac-43de-b304-bbabbb90bd5b",
                                do_event_delay=100,
                                events_after_done = new List<condition_event_info>()
                                {
                                    new condition_event_info()
                                    {
                                        // Second-screen mirror of the home button, with the same
                                        // enable-screen2 condition as the back button's copy.
                                        id="1ebb65cd-3094-48b2-bdf8-ae4ffa7d041e",
                                        name="条件性执行：启用副屏 ",
                                        conditions=new List<do_event_conditon>()
                                        {
                                            new do_event_conditon()
                                            {
                                                id="87789549-5506-4ac3-be0e-7fd69b4690a3",
                                                target_sysvar=condition_target_sysvar.KeyValueDict,
                                                target_val="true",
                                                target_sysvar_param="enable-screen2",
                                            },
                                        },
                                        events=new List<do_event_info>()
                                        {
                                            new do_event_info()
                                            {
                                                id="4b00f90c-b946-4460-98d2-ee63d091d2b4",
                                                do_event=eventtype.do_event_ref,
                                                do_event_param=new param_info()
                                                {
                                                    id="7d702eab-081e-4bc0-a6f8-e90d3d0c6bb0",
                                                    target_uicode="s2-code-gohome-sltstyle",
                                                    ref_event_name="events_after_click",
                                                },
                                            },
                                        },
                                    },
                                },
                            },
                        },
                    },
                },
            });

            //快捷键
            parent.events_after_subscribe = new List<condition_event_info>
            {
                new condition_event_info
                {
                    // The four shortcuts share one shape: a Subscriber condition naming a fastkey
                    // message, fast-key-inpage-disable compared SameNot with 1, curr_page_code
                    // compared with this page's uicode, and a CustomEle check on the page with
                    // target_val true. Each raises fastkey-doing and then acts; home and back run
                    // the matching button's events_after_click, so they follow any change to those
                    // buttons' lists.
                    id="aa878857-932a-43ce-8684-d0cf357aa35c",
                    name="快捷键：返回首页",
                    conditions=new List<do_event_conditon>()
                    {
                        new do_event_conditon()
                        {
                            // The subscriber_type string fastkey:page_styleslt_home is what this
                            // entry matches on; the next three conditions repeat in each of the
                            // other shortcut entries.
                            id="577e0edb-3cd9-4804-aa03-703ec964db23",
                            target_cat=condition_target_cat.Subscriber,
                            subscriber_type="fastkey:page_styleslt_home",
                        },
                        new do_event_conditon()
                        {
                            id="2bae139b-c17e-481f-95c0-2c85d26b520b",
                            name="快捷键模式临时是否可用",
                            target_sysvar=condition_target_sysvar.KeyValueDict,
                            compare_type = comppare_type.SameNot,
                            target_val="1",
                            target_sysvar_param="fast-key-inpage-disable",
                        },
                        new do_event_conditon()
                        {
                            id="1724e067-74e7-48de-bdcd-81df852a8040",
                            name="指定页面可见",
                            target_sysvar=condition_target_sysvar.KeyValueDict,
                            target_val="ai1-page_slt_comic_style",
                            target_sysvar_param="curr_page_code",
                        },
                        new do_event_conditon()
                        {
                            id="a3acb2e2-7e66-4a52-a752-22a5a4730ce4",
                            target_cat=condition_target_cat.CustomEle,
                            target_uicode="ai1-page_slt_comic_style",
                            target_val="true",
                        },
                    },
                    events=new List<do_event_info>()
                    {
                        new do_event_info()
                        {
                            // fastkey-doing is raised before the acting step in each of the four
                            // shortcut entries.
                            id="6a08cb59-d55f-4223-b913-2cbe2999ed43",
                            event_name="标记在执行快捷键事件，可用于防止重复性操作快捷键",
                            do_event=eventtype.event_ext,
                            event_ext_name="fastkey-doing",
                        },
                        new do_event_info()
                        {
                            id="db669774-2c45-4b30-8bd6-cd20b4295b00",
                            do_event=eventtype.do_event_ref,
                            do_event_param=new param_info()
                            {
                                id="5646e619-2a04-4421-bdd4-2d3901824601",
                                target_uicode="code-gohome-sltstyle",
                                ref_event_name="events_after_click",
                            },
                        },
                    },
                },
                new condition_event_info
                {
                    id="63e59673-c85c-40fc-a05b-6193fd56e129",
                    name="快捷键：返回上一页",
                    conditions=new List<do_event_conditon>()
                    {
                        new do_event_conditon()
                        {
                            // Back shortcut, with the same conditions as home apart from
                            // subscriber_type fastkey:page_styleslt_pageup.
                            id="c5c9bb1a-70f6-4194-a17c-f550ad3a5ae7",
                            target_cat=condition_target_cat.Subscriber,
                            subscriber_type="fastkey:page_styleslt_pageup",
                        },
                        new do_event_conditon()
                        {
                            id="9f1ca38a-b0da-4cfe-8e59-b5d4eafdfe2d",
                            name="快捷键模式临时是否可用",
                            target_sysvar=condition_target_sysvar.KeyValueDict,
                            compare_type = comppare_type.SameNot,
                            target_val="1",
                            target_sysvar_param="fast-key-inpage-disable",
                        },
                        new do_event_conditon()
                        {
                            id="869a3653-6397-4fe2-a35b-a4c08c5fcfcd",
                            name="指定页面可见",
                            target_sysvar=condition_target_sysvar.KeyValueDict,
                            target_val="ai1-page_slt_comic_style",
                            target_sysvar_param="curr_page_code",
                        },
                        new do_event_conditon()
                        {
                            id="9f8715a5-d4a3-4910-904d-a28f1556c56f",
                            target_cat=condition_target_cat.CustomEle,
                            target_uicode="ai1-page_slt_comic_style",
                            target_val="true",
                        },
                    },
                    events=new List<do_event_info>()
                    {
                        new do_event_info()
                        {
                            // Delegates to code-back-sltstyle, so disabling the delayed
                            // remove_page and the cat-page-disable branch also apply when back is
                            // reached by shortcut.
                            id="b965741d-9f98-410d-9cbe-a27f0283b7a6",
                            event_name="标记在执行快捷键事件，可用于防止重复性操作快捷键",
                            do_event=eventtype.event_ext,
                            event_ext_name="fastkey-doing",
                        },
                        new do_event_info()
                        {
                            id="7432bfc2-2973-4680-b944-88cf38a842e4",
                            do_event=eventtype.do_event_ref,
                            do_event_param=new param_info()
                            {
                                id="b1360db6-00fa-4ec7-982e-8d9bac118b81",
                                target_uicode="code-back-sltstyle",
                                ref_event_name="events_after_click",
                            },
                        },
                    },
                },
                new condition_event_info
                {
                    id="3669dff2-62d2-4d72-b962-df3243de2573",
                    name="快捷键：循环切换风格",
                    conditions=new List<do_event_conditon>()
                    {
                        new do_event_conditon()
                        {
                            // Change-style shortcut, matching subscriber_type
                            // fastkey:page_styleslt_changestyle with the same three page and mode
                            // conditions.
                            id="9e2d90d4-49d8-4a46-a0c7-1b75417de96c",
                            target_cat=condition_target_cat.Subscriber,
                            subscriber_type="fastkey:page_styleslt_changestyle",
                        },
                        new do_event_conditon()
                        {
                            id="854a808c-81e8-4045-807c-c4b59c8b2e5e",
                            name="快捷键模式临时是否可用",
                            target_sysvar=condition_target_sysvar.KeyValueDict,
                            compare_type = comppare_type.SameNot,
                            target_val="1",
                            target_sysvar_param="fast-key-inpage-disable",
                        },
                        new do_event_conditon()
                        {
                            id="bbf5f66f-4cf6-4acf-8a45-1d3838e58249",
                            name="指定页面可见",
                            target_sysvar=condition_target_sysvar.KeyValueDict,
                            target_val="ai1-page_slt_comic_style",
                            target_sysvar_param="curr_page_code",
                        },
                        new do_event_conditon()
                        {
                            id="8b737ea6-0bff-456f-9677-f30756224eb3",
                            target_cat=condition_target_cat.CustomEle,
                            target_uicode="ai1-page_slt_comic_style",
                            target_val="true",
                        },
                    },
                    events=new List<do_event_info>()
                    {
                        new do_event_info()
                        {
                            // Writes fastkey to aistyle-slt-type synchronously before
                            // style-fastkey-slt-next. If a style's do_events_1 runs while the key
                            // holds fastkey, the branch whose condition matches is the one that
                            // sends scroll_target_to_view instead of running the generate button;
                            // a later tap writes click again.
                            id="ba32c211-6c9d-4c9b-b901-85f34550874d",
                            event_name="标记在执行快捷键事件，可用于防止重复性操作快捷键",
                            do_event=eventtype.event_ext,
                            event_ext_name="fastkey-doing",
                        },
                        new do_event_info()
                        {
                            id="0b9b4fa4-7563-4f75-82ac-b7bf4bbf847d",
                            event_name="选中操作类型",
                            do_event=eventtype.keyvalue_changed,
                            is_asyn = false,
                            do_event_param=new param_info()
                            {
                                id="4ace1bc1-91dd-4d9f-a64d-52d5d3a1fa9a",
                                val="fastkey",
                                key="aistyle-slt-type",
                            },
                        },
                        new do_event_info()
                        {
                            id="ee5164fa-08d5-46ef-aef6-f1f3d2e17dfb",
                            do_event=eventtype.event_ext,
                            event_ext_name="style-fastkey-slt-next",
                        },
                    },
                },
                new condition_event_info
                {
                    id="02a9b240-c5bb-4783-8312-fdd93fda835f",
                    name="快捷键：确认风格",
                    conditions=new List<do_event_conditon>()
                    {
                        new do_event_conditon()
                        {
                            // Confirm shortcut for fastkey:page_styleslt_confirm, with a fifth
                            // condition: curr-ai-style-param-name compared SameNot with no
                            // target_val. That is the key the page's do_events_1 and
                            // events_after_loaded set with no val and that a style selection sets
                            // to [stylecode].
                            id="ff19e34e-44af-4a16-9a38-5fbf6f8281b5",
                            target_cat=condition_target_cat.Subscriber,
                            subscriber_type="fastkey:page_styleslt_confirm",
                        },
                        new do_event_conditon()
                        {
                            id="172beee2-3478-496d-911c-a89d29ed8a1d",
                            name="快捷键模式临时是否可用",
                            target_sysvar=condition_target_sysvar.KeyValueDict,
                            compare_type = comppare_type.SameNot,
                            target_val="1",
                            target_sysvar_param="fast-key-inpage-disable",
                        },
                        new do_event_conditon()
                        {
                            id="d39749be-0304-4b9c-bf0d-a1121829242a",
                            name="指定页面可见",
                            target_sysvar=condition_target_sysvar.KeyValueDict,
                            target_val="ai1-page_slt_comic_style",
                            target_sysvar_param="curr_page_code",
                        },
                        new do_event_conditon()
                        {
                            id="c8c5a69f-fe57-40b4-8494-143061409b2b",
                            target_cat=condition_target_cat.CustomEle,
                            target_uicode="ai1-page_slt_comic_style",
                            target_val="true",
                        },
                        new do_event_conditon()
                        {
                            id="29f3bfa8-135e-4b5a-b3b7-e4c6501178d9",
                            target_sysvar=condition_target_sysvar.KeyValueDict,
                            compare_type = comppare_type.SameNot,
                            target_sysvar_param="curr-ai-style-param-name",
                        },
                    },
                    events=new List<do_event_info>()
                    {
                        new do_event_info()
                        {
                            // Same pair of steps as the tap branch in the demo image's
                            // do_events_1: the generate button's events_after_click after 100 ms
                            // and scroll_lst_to_top after 1000 ms.
                            id="ae0e1dab-4115-43e3-89e8-b5f19167564e",
                            event_name="标记在执行快捷键事件，可用于防止重复性操作快捷键",
                            do_event=eventtype.event_ext,
                            event_ext_name="fastkey-doing",
                        },
                        new do_event_info()
                        {
                            id="e689b583-d138-4852-9193-09985cfe3abb",
                            event_name="直接选中点击的风格02",
                            do_event=eventtype.do_event_ref,
                            do_event_delay=100,
                            do_event_param=new param_info()
                            {
                                id="8b64424c-9136-4320-bf81-c7f1edcebfce",
                                target_uicode="ai1-wait_pho_make",
                                ref_event_name="events_after_click",
                            },
                        },
                        new do_event_info()
                        {
                            id="9f4daa9d-4924-42d9-be6a-5e7e482b3ec8",
                            event_name="所有列表滚动到顶部",
                            do_event=eventtype.event_ext,
                            do_event_delay=1000,
                            event_ext_name="scroll_lst_to_top",
                        },
                    },
                },
            };

            //页面加载完成
            parent.events_after_loaded = new List<condition_event_info>
            {
                new condition_event_info
                {
                    // Load steps in order: socket interval set to 1000, style key set with no val,
                    // page countdown started, this page's do_events_1 run synchronously, an
                    // in-order batch, the delayed remove_page switched back on by id, that
                    // remove_page of ai1-page_slt_pho_type after 1000 ms, and the 801 ms slide-in
                    // of this page with animation_viewold_code page-pho-main.
                    id="f2e53090-a219-4083-9113-0597f71e6236",
                    events=new List<do_event_info>
                    {
                        new do_event_info
                        {
                            // val carries the interval as the string 1000 for the
                            // update-socket-interval extension.
                            id="2e8e0ddf-08f0-41c0-9069-8a6d886e94c4",
                            event_name="更新socket数据获取频率",
                            do_event=eventtype.event_ext,
                            event_ext_name="update-socket-interval",
                            do_event_param=new param_info()
                            {
                                id="be4bb9a2-10e7-4e51-8161-be8775a884bc",
                                val="1000",
                            },
                        },
                        new do_event_info
                        {
                            id="04e3be33-924d-4f7e-ac20-7d926448a8c4",
                            event_name="所有风格项都取消选中,数据初始化；ui的重置page remove时已经预先处理了",
                            do_event=eventtype.keyvalue_changed,
                            is_asyn = false,
                            do_event_param=new param_info()
                            {
                                id="a0c68c2e-3496-4f3f-bd52-b0b76817cd58",
                                key="curr-ai-style-param-name",
                            },
                        },
                        new do_event_info
                        {
                            id="55e3337f-aadc-40e0-8363-513e28d32490",
                            do_event=eventtype.pagecountdown_start,
                            do_event_param=new param_info()
                            {
                                id="c2d932d0-5fbd-40e3-95ae-a6cbaf2ac1d2",
                                target_uicode="page-counter-sltstyle",
                            },
                        },
                        new do_event_info
                        {
                            id="14351a78-1568-4aaf-a7cc-e51cec9ddde0",
                            do_event=eventtype.do_event_ref,
                            is_asyn = false,
                            do_event_param=new param_info()
                            {
                                id="e09f4b9a-d6dc-4672-be2f-67413274f7f3",
                                target_uicode="ai1-page_slt_comic_style",
                                ref_event_name="do_events_1",
                            },
                        },
                        new do_event_info
                        {
                            id="d14ae70c-ff02-4de4-a9f5-1128f9b60a25",
                            do_event=eventtype.do_events_without_condition_inorder,
                            do_event_param=new param_info()
                            {
                                id="aa0ea999-d798-4edc-b464-d4760ffc43af",
                                do_events=new do_event_info[]
                                {
                                    new do_event_info
                                    {
                                        // do_events_without_condition_inorder takes a plain
                                        // do_event_info array rather than a condition list:
                                        // sltl_sum_count is set with no val, then
                                        // enable_click_false goes to two hover uicodes given as
                                        // one comma-separated target.
                                        id="3890e56c-9c86-4730-ae28-ec90745d21ca",
                                        event_name="重置计数变量",
                                        do_event=eventtype.keyvalue_changed,
                                        is_asyn = false,
                                        do_event_param=new param_info()
                                        {
                                            id="8ad34ef7-78ae-4eda-9d21-3fb2b1db24f0",
                                            key="sltl_sum_count",
                                        },
                                    },
                                    new do_event_info
                                    {
                                        id="9d74d17b-3ea9-4241-9799-d7021e8a94c4",
                                        do_event=eventtype.enable_click_false,
                                        do_event_param=new param_info()
                                        {
                                            id="a8c6c702-9a6e-4449-983e-6d0c47463c22",
                                            target_uicode="ai1-ai-item-1-hover,ai1-ai-item-3-hover",
                                        },
                                    },
                                },
                            },
                        },
                        new do_event_info
                        {
                            id="7c7e83b9-bd09-4790-b80f-59590fb1bba6",
                            event_name="恢复动画后事件，使其可用；防止已经被其他设置为不可用",
                            do_event=eventtype.enable_doevent,
                            is_asyn = false,
                            do_event_param=new param_info()
                            {
                                id="2c5e6dff-dcb2-44f4-868d-cfb715496925",
                                val_text="true",
                                val_uicode="id-ev-removepage-after-stylesltshown",
                                val="enable",
                            },
                        },
                        new do_event_info
                        {
                            id="id-ev-removepage-after-stylesltshown",
                            event_name="异步 在显示完成风格选择后，移除拍照类型选择页面",
                            do_event=eventtype.remove_page,
                            do_event_delay=1000,
                            do_event_param=new param_info()
                            {
                                id="67b1a629-75c1-4ad5-bc17-d59de79c135c",
                                target_uicode="ai1-page_slt_pho_type",
                            },
                        },
                        new do_event_info
                        {
                            id="190b1d8a-2b59-4b4f-9fb2-1a5d011fc0ba",
                            do_event=eventtype.event_ext,
                            event_ext_name="animation_local",
                            do_event_param=new param_info()
                            {
                                id="6558469b-fd78-40a9-a5cf-25a78f5770a0",
                                animation_type=ShaderEffectType.dlt_selected,
                                animation_dur_millsec=801,
                                visible_after_event =true,
                                target_uicode="ai1-page_slt_comic_style",
                                val="animation_slide_fade_show_from_bottom",
                                animation_viewold_code="page-pho-main",
                            },
                        },
                    },
                },
            };

            // Reset list of the page, run through do_event_ref with ref_event_name do_events_1
            // from events_after_loaded. After invoking another element's do_events_1 for the
            // category state, it sets the style key with no val, sends scroll_lst_to_top to five
            // content group names, sends enable_click_false to [container-slt-hide-list-join] and
            // to ai1-wait_pho_make, and sets slt-style-first-time with no val.
            parent.do_events_1 = new List<condition_event_info>
            {
                new condition_event_info
                {
                    id="d62ada73-233d-4b51-99d6-32daf7805f79",
                    name="使分类显示为初始状态",
                    events=new List<do_event_info>
                    {
                        new do_event_info
                        {
                            id="b5de7c59-8397-4938-8dc4-0e9d40434931",
                            do_event=eventtype.do_event_ref,
                            do_event_param=new param_info()
                            {
                                id="id-param-sltstyle-slt-first",
                                target_uicode="动态放置首个可用的分类，受到权限影响而不同",
                                ref_event_name="do_events_1",
                            },
                        },
                        new do_event_info
                        {
                            id="383ffc31-494b-435a-81f1-8db4b9c61527",
                            event_name="默认当前没有任何选中风格",
                            do_event=eventtype.keyvalue_changed,
                            is_asyn = false,
                            do_event_param=new param_info()
                            {
                                id="529ce9b9-30e4-4893-8595-1a91c49344f7",
                                key="curr-ai-style-param-name",
                            },
                        },
                        new do_event_info
                        {
                            id="e349a19a-c7ce-4ed5-9a27-8a40a26bd38b",
                            event_name="所有风格列表滚动到顶部",
                            do_event=eventtype.event_ext,
                            event_ext_name="scroll_lst_to_top",
                            do_event_param=new param_info()
                            {
                                id="2ce3c16c-2f82-43c4-8816-40318a4ffa74",
                                target_uicode="content_group_1,content_group_2,content_group_3,content_group_4,content_group_5",
                            },
                        },
                        new do_event_info
                        {
                            id="56baf28b-8eae-4c95-ba6d-fb5bc281a203",
                            event_name="所有风格项都取消选中",
                            do_event=eventtype.enable_click_false,
                            is_asyn = false,
                            do_event_param=new param_info()
                            {
                                id="id-p-hide-lst-after-stylepageremoved",
                                target_uicode="[container-slt-hide-list-join]",
                            },
                        },
                        new do_event_info
                        {
                            id="4b5e75ee-0697-47c1-a4e1-5ebb69ce5320",
                            event_name="所有风格项都取消选中",
                            do_event=eventtype.enable_click_false,
                            is_asyn = false,
                            do_event_param=new param_info()
                            {
                                id="9dc20bdb-9062-474f-8d64-db836271668b",
                                target_uicode="ai1-wait_pho_make",
                            },
                        },
                        new do_event_info
                        {
                            id="fb8765c8-37a4-4f9e-912f-f115c503189f",
                            event_name="所有风格项都取消选中",
                            do_event=eventtype.keyvalue_changed,
                            is_asyn = false,
                            do_event_param=new param_info()
                            {
                                id="9d94f25e-90a1-4e6d-bd02-8d14a0a22288",
                                key="slt-style-first-time",
                            },
                        },
                        new do_event_info
                        {
                            id="0dab9aae-da42-415a-a148-2c8d392eb646",
                            enable=false,
                            event_name="默认选中首个风格，不要默认选中，因为一是选中的样式很丑， 二是会破坏 鼠标滚动功能 使鼠标滚动和快捷键切换 混在一起 ",
                            do_event=eventtype.event_ext,
                            event_ext_name="style-fastkey-slt-next",
                        },
                    },
                },
            };

            // Returns the root; the container, the category list 列表 and flist are reachable only
            // through it.
            return parent;
        }
    }
}
