/*
 * Builds, as one nested object initializer, the declarative description of an 800x480 print page:
 * a uiitem_base tree of layers, each with an id, a uicode and a geometry, plus lists of
 * condition_event_info that hold actions for load, subscription, click, timeout and removal.
 * Elements hold no references to each other; every action names its targets by uicode strings,
 * often several joined by commas, so renaming a uicode means updating every string that lists it.
 * The loaded events reset the page to its ready state, and the click list of s2-curr_doprint then
 * drives the printing sequence through timed animations. GetPage keeps no state and returns a
 * fresh tree on each call.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Animation;
using HorizontalAlignment = System.HorizontalAlignment;
using VerticalAlignment = System.VerticalAlignment;
using Stretch = System.Stretch;

namespace PhotoApp.View
{
    /// <summary>
    /// Has no fields or constructor logic, so an instance carries no state. Its one member only
    /// builds and returns the page definition, and nothing is shared between instances or between
    /// calls.
    /// </summary>
    public class S_Page_Print
    {
        /// <summary>
        /// Every uiitem_base, condition_event_info, do_event_info and param_info is created inside
        /// this call, so each call returns a separate tree that a caller may change without
        /// affecting later calls. The method does no lookups, checks or I/O. File paths such as the
        /// merge preview template are stored as plain strings with their brace placeholders left as
        /// they are, and must be resolved by whatever consumes the tree.
        /// </summary>
        public uiitem_base GetPage()
        {
            // The root carries the page uicode s2-page_to_print. The close button's slide-out and
            // add_page, the fast-key conditions and the loaded animation step all target this
            // uicode. It starts with visible false, a design size of 800x480 and fit_to_screen_scl
            // set. Its three children come in list order: a plain colour layer, a full-size image,
            // then a centred container that holds all interactive content. The four event lists at
            // the end of this initializer belong to the root, not to any child.
            var res = new uiitem_base()
            {
                id = "s2-e7db6326-5bc3-4808-9af6-0cfb70e80443",
                uicode = "s2-page_to_print",
                uiname = "等待打印",
                visible = false,
                width = 800,
                height = 480,
                fit_to_screen_scl = true,
                ele_childs = new List<uiitem_base>()
                {
                    new uiitem_base(){
                        // First child: a PureColor layer at the full 800x480 with
                        // fit_to_parent_scl, a fixed bg_color and UniformToFill stretch. The next
                        // sibling is an image of the same size that uses Stretch.Fill and a
                        // screen-ver asset. After both comes the container whose ext_1 is
                        // BG_Container_ViewBox. That container is centred both ways with
                        // fit_to_parent_scl, and it wraps the 800x480 box that holds every
                        // positioned element.
                        id="s2-ee24d161-fea4-4649-b770-136a3a906e81",
                        uicode="s2-pure-mask-print",
                        layer_type=layertype.PureColor,
                        stretch=Stretch.UniformToFill,
                        width=800,
                        height=480,
                        fit_to_parent_scl=true,
                        bg_color="255,227,227,227",
                        space_name="s2"
                    },
                    new uiitem_base(){
                        id="s2-ae53ee3d-4978-48e8-a6b4-f590ec3890c2",
                        uicode="s2-pho_mul_bg_toprint",
                        layer_type=layertype.Img,
                        stretch=Stretch.Fill,
                        width=800,
                        height=480,
                        fit_to_parent_scl=true,
                        bitmap_caling_mode=bitmap_caling_mode.HighQuality,
                        file_path = "solu_assets\\screen-ver\\none.png",
                        space_name="s2"
                    },
                    new uiitem_base(){
                        id="43deba1b-e715-474e-931a-f235d2e6f357",
                        uicode="95c5b71e-a206-4058-a9d9-3ee591d1e7c7",
                        horizontalAlignment=HorizontalAlignment.Center,
                        verticalAlignment=VerticalAlignment.Center,
                        width=800,
                        height=480,
                        fit_to_parent_scl=true,
                        ele_childs=new List<uiitem_base>(){
                            new uiitem_base(){
                                // Inner 800x480 container, centred, that holds every positioned
                                // item of the page. Children are placed by left and top offsets
                                // against this box, and several pairs share one rectangle. The
                                // print-control group and the QR hint group both sit at 483,203
                                // with size 277x255. The preview group and the QR image both sit
                                // at 31,31 with size 418x418. The print click sequence and the
                                // loaded reset switch each pair's visibility in opposite
                                // directions.
                                id="s2-7feff339-eae1-4530-a95c-84acec754555",
                                uicode="s2-afb41576-8650-4e65-bd71-a822841b2dce",
                                horizontalAlignment=HorizontalAlignment.Center,
                                verticalAlignment=VerticalAlignment.Center,
                                width=800,
                                height=480,
                                ele_childs=new List<uiitem_base>(){
                                    new uiitem_base(){
                                        // Full-size image layer listed first in this container, at
                                        // top 1 and left 1 with UniformToFill stretch. Its file is
                                        // under the screen-hor assets, while the root's background
                                        // image uses a screen-ver path. The title image follows it
                                        // at 492,31 with size 244x88, then the countdown layer.
                                        // Because these siblings follow it in the list, moving
                                        // this entry changes its order relative to them.
                                        id="s2-adb752de-b052-4681-aba1-f5995c574703",
                                        uicode="s2-pho_mul_bg_toprint_inner",
                                        layer_type=layertype.Img,
                                        stretch=Stretch.UniformToFill,
                                        width=800,
                                        height=480,
                                        top=1,
                                        left=1,
                                        file_path = "solu_assets\\screen-hor\\none.png",
                                        space_name="s2"
                                    },
                                    new uiitem_base(){//顶部
                                        id="s2-a6810887-0788-4e7b-a5b3-645c11ee2b56",
                                        uicode="s2-img-title-prt",
                                        uiname="顶部title图片",
                                        layer_type=layertype.Img,
                                        width=244,
                                        height=88,
                                        left=492,
                                        top=31,
                                        bitmap_caling_mode=bitmap_caling_mode.HighQuality,
                                        file_path = "solu_assets\\screen-hor\\title-print.png",
                                        space_name="s2"
                                    },
                                    new uiitem_base(){
                                        id="s2-0ff04852-7974-45a9-b89d-73371a9c3af6",
                                        uicode="s2-page-counter-prt",
                                        layer_type=layertype.PageCountDownPath,
                                        stretch=Stretch.Fill,
                                        width=76,
                                        height=16,
                                        left=1758,
                                        top=96,
                                        count_down_during_millsec=60*1000,
                                        text_color="255,255,255,255",
                                        text="0:M1.72972,1.68115 Q1.82857,0.964467 2.38462,0.482558 Q2.94067,0.000650406 3.65735,0.000650406 L16.0387,0.000650406 L14.3088,12.382 Q14.1852,13.0987 13.6415,13.5806 Q13.0978,14.0625 12.3811,14.0625 L0,14.0625 L1.72972,1.68115 Z M6.35109,2.3237 L5.01658,11.7147 L9.68738,11.7147 L11.0219,2.3237 L6.35109,2.3237 Z;1:M5.06652 14.3086L0.371009 14.3086L1.92794 3.23705L0.000310659 3.50889L0.371009 0.938716L7.0683 -0.000389099L5.06652 14.3086Z;2:M10.8183 2.34713L6.0981 2.34713L5.87568 4.22534L1.18017 4.22534L1.77329 -0.00062561L15.8351 -0.00062561L14.6489 8.45131L4.7883 8.45131L4.34346 11.7382L13.2649 11.7382L14.3276 10.7991L13.8581 14.0859L1.47673 14.0859Q0.760042 14.0859 0.339917 13.604Q-0.0802079 13.1221 0.018645 12.4054L0.908322 6.10355L10.2746 6.10355L10.8183 2.34713Z;3:M10.2561 7.95832L1.80413 7.95832L2.1254 5.61056L10.5773 5.61056L11.0469 2.3237L1.65585 2.3237L1.97712 0.000650406L16.0637 0.000650406L14.309 12.382Q14.2102 13.0987 13.6541 13.5806Q13.0981 14.0625 12.4061 14.0625L6.20931e-05 14.0625L0.346047 11.7147L9.71237 11.7147L10.2561 7.95832Z;4:M2.27335 0.000650406L7.66083 0.000650406L5.09066 8.89742L8.74822 8.89742L9.88503 0.91504L9.06949 0.000650406L14.7041 0.000650406L13.4437 8.89742L15.3219 8.89742L15.0007 11.2452L13.1225 11.2452L12.727 14.0625L8.03153 14.0625L8.42694 11.2452L-0.000270963 11.2452L0.321001 8.89742L2.81704 0.593768L2.27335 0.000650406Z;5:M9.68738 11.664L10.3052 7.43799L0.914181 7.43799L1.85328 0.839545L1.03775 -0.000704765L16.0387 -0.000704765L15.7174 2.27291L6.35109 2.27291L5.93097 5.09023L15.322 5.09023L14.4076 11.664L14.3088 12.3312Q14.1852 13.0479 13.6415 13.5298Q13.0978 14.0117 12.3811 14.0117L-0.000208735 14.0117L0.44463 10.7248L1.26017 11.664L9.68738 11.664Z;6:M15.5138 2.3237L6.14753 2.3237L5.77683 4.91859L15.1431 4.91859L13.8828 14.0625L1.47673 14.0625Q0.760042 14.0625 0.339917 13.5806Q-0.0802079 13.0987 0.018645 12.382L1.77329 0.000650406L15.8351 0.000650406L15.5138 2.3237ZM5.45556 7.26635L4.81301 11.7147L9.50853 11.7147L10.1264 7.26635L5.45556 7.26635Z;7:M14.0863 2.34713L7.26542 14.0859L2.59462 14.0859L9.31662 2.34713L-0.000270963 2.34713L0.345714 -0.00062561L14.4075 -0.00062561L14.0863 2.34713Z;8:M1.72972 1.70459Q1.85328 0.987905 2.40933 0.493639Q2.96538 -0.00062561 3.65735 -0.00062561L16.0634 -0.00062561L14.3088 12.4054Q14.2099 13.1221 13.6539 13.604Q13.0978 14.0859 12.3811 14.0859L-0.000208735 14.0859L1.72972 1.70459ZM6.35109 2.34713L5.88154 5.634L10.5771 5.634L11.0466 2.34713L6.35109 2.34713ZM5.56027 7.98176L5.01658 11.7382L9.7121 11.7382L10.2558 7.98176L5.56027 7.98176Z;9:M10.108 8.89742L0.741646 8.89742L1.97731 0.000650406L16.0639 0.000650406L14.3092 12.382Q14.2104 13.0987 13.6543 13.5806Q13.0983 14.0625 12.4063 14.0625L0.000248373 14.0625L0.370947 11.7147L9.71255 11.7147L10.108 8.89742ZM6.35155 2.3237L5.73372 6.54966L10.454 6.54966L11.0471 2.3237L6.35155 2.3237Z;s:M7.36479 8.05721L7.58721 6.40142L0.4698 6.40142L1.43362 0.000686646L12.8017 0.000686646L12.3322 3.06513L8.22976 3.06513L8.3039 2.37316L5.46187 2.37316L5.21474 4.02895L12.1097 4.02895L11.6155 8.77389Q11.4425 9.49058 10.8246 9.96013Q10.2068 10.4297 9.49013 10.4297L0.000248373 10.4297L0.4698 7.1181L1.18648 8.05721L7.36479 8.05721Z;",
                                        space_name="s2",
                                        events_after_pagetimeout=new List<condition_event_info>(){
                                            new condition_event_info()
                                            {
                                                // Timeout handler of the countdown layer, whose
                                                // count_down_during_millsec is 60*1000, or 60000 ms.
                                                // The entry has no conditions list. Its single
                                                // action is a do_event_ref that reuses the
                                                // events_after_click list of
                                                // s2-page_to_print-real_1_close, so an expired timer
                                                // runs the same steps as pressing the close button.
                                                // Any change to the close button's list also changes
                                                // what the timeout does. The layer's text holds its
                                                // path data and ext_1 to ext_3 hold its settings;
                                                // keep those strings intact.
                                                id="s2-75ff63bf-82a4-440b-96bd-0870af9c87b1",
                                                events=new List<do_event_info>(){
                                                    new do_event_info() {
                                                        // ref_event_name picks which event list of the
                                                        // target element to run; here it is
                                                        // events_after_click of the close button. The same
                                                        // target and list name appear in the home fast-key
                                                        // handler and in the auto-close entry chained after
                                                        // auto print. All three therefore share one close
                                                        // sequence defined in a single place.
                                                        id="s2-07ba9c35-135e-44fd-b8dd-21d888efc0ac",
                                                        do_event=eventtype.do_event_ref,
                                                        space_name="s2",
                                                        do_event_param=new param_info() { id="s2-2c0b433c-f5aa-4536-9a58-df8da6305e59", space_name="s2", target_uicode= "s2-page_to_print-real_1_close", ref_event_name="events_after_click" }
                                                    }
                                                }
                                            }
                                        },//倒数定时事件
                                        ext_1="16",
                                        ext_2="2",
                                        ext_3="80"
                                    },
                                    new uiitem_base(){
                                        id="aebc9d94-4f19-4f8a-af39-36b94b5a3e9d",
                                        uicode="s2-container-print-all",
                                        uiname="打印操作总容器",
                                        width=261+16,
                                        height=240+15,
                                        left=483,
                                        top=203,
                                        bitmap_caling_mode=bitmap_caling_mode.HighQuality,
                                        file_path = "solu_assets\\screen-ver-trans\\char-dyfs.png",
                                        ele_childs=new List<uiitem_base>(){
                                            new uiitem_base(){
                                                // Copy-count group, 355x237, placed at the top of
                                                // s2-container-print-all, whose size is 261+16 by
                                                // 240+15, or 277x255. clip_to_bounds is false here,
                                                // and the title image inside is placed at left -30,
                                                // beyond the group's left edge. Step two of the
                                                // print click slides this uicode out to the right
                                                // with visible_after_event false. The loaded reset
                                                // lists it again among the elements to make visible,
                                                // so the count controls return on each load.
                                                id="s2-f37d6462-e06a-495a-8456-ab2e01b8ce58",
                                                uicode="s2-opt-container",
                                                uiname="加减容器",
                                                stretch=Stretch.UniformToFill,
                                                clip_to_bounds=false,
                                                width=355,
                                                height=237,
                                                ele_childs=new List<uiitem_base>(){
                                                    new uiitem_base()
                                                    {
                                                        // A PureColor layer of the group's full 355x237 at
                                                        // top 2, declared with visible false and uiname
                                                        // TEST. It carries the same text, text_color,
                                                        // text_font, ext_2 text-split:2 and ext_3
                                                        // UC_Text_Split values as the title image and the
                                                        // strip background after it. The enclosing
                                                        // s2-container-print-all repeats those values too,
                                                        // so a change to that text setting has to be made in
                                                        // each copy.
                                                        id="s2-544ca28e-7fa7-46bb-89c3-43aa6f16f031",
                                                        uicode="s2-e2b11061-38a4-4825-8f45-cb04c77d1005",
                                                        uiname="TEST",
                                                        visible=false,
                                                        layer_type=layertype.PureColor,
                                                        width=355,
                                                        height=237,
                                                        top=2,
                                                        bitmap_caling_mode=bitmap_caling_mode.HighQuality,
                                                        file_path = "solu_assets\\screen-ver-trans\\char-dyfs.png",
                                                        text_color="255,255,255,255",
                                                        text = "打印份数",
                                                        text_font="HarmonyOS Sans SC",
                                                        ext_2="text-split:2",
                                                        ext_3="UC_Text_Split",
                                                    },
                                                    new uiitem_base()
                                                    {
                                                        id="s2-10186e56-6fb2-45e6-a5c1-7974cae81dd6",
                                                        uicode="s2-51ba1b9c-2ee7-4b77-bfd1-3c0225e5ee00",
                                                        uiname="文字：打印分数",
                                                        layer_type=layertype.Img,
                                                        width=329,
                                                        height=52,
                                                        left=-30,
                                                        bitmap_caling_mode=bitmap_caling_mode.HighQuality,
                                                        file_path = "solu_assets\\common\\title-qdyzp.png",
                                                        text_color="255,255,255,255",
                                                        text = "打印份数",
                                                        text_font="HarmonyOS Sans SC",
                                                        ext_2="text-split:2",
                                                        ext_3="UC_Text_Split",
                                                    },
                                                    new uiitem_base()
                                                    {
                                                        id="s2-33078ada-40c3-4a9e-87e6-58f2273a062b",
                                                        uicode="s2-e34df435-4283-4987-853a-8e768b283f04",
                                                        uiname="加减操作的横条背景",
                                                        layer_type=layertype.Img,
                                                        stretch=Stretch.UniformToFill,
                                                        width=269,
                                                        height=61,
                                                        top=57,
                                                        bitmap_caling_mode=bitmap_caling_mode.HighQuality,
                                                        file_path = "solu_assets\\screen-ver-trans\\jia-jian-bg.png",
                                                        text_color="255,255,255,255",
                                                        text = "打印份数",
                                                        text_font="HarmonyOS Sans SC",
                                                        ext_2="text-split:2",
                                                        ext_3="UC_Text_Split",
                                                    },
                                                    new uiitem_base()
                                                    {
                                                        id="s2-6b1f3ce5-06e6-41f9-ac41-a83624eedbf7",
                                                        uicode="s2-curr_count_value",
                                                        layer_type=layertype.Text,
                                                        stretch=Stretch.UniformToFill,
                                                        width=91,
                                                        height=35,
                                                        left=88,
                                                        top=70,
                                                        text_size = 26,
                                                        max_print_count=1,
                                                        bg_color="0,141,141,141",
                                                        text_color="255,255,255,255"
                                                    },
                                                    new uiitem_base()
                                                    {
                                                        id="s2-6acee083-0a86-429c-8ac9-6c47dd4c9518",
                                                        uicode="s2-11f2a899-8a12-44f5-850b-6003394013c7",
                                                        uiname="-",
                                                        clip_to_bounds=false,
                                                        width=41,
                                                        height=41,
                                                        left=32,
                                                        top=66,
                                                        text_size = 26,
                                                        enable_btnstyle=true,
                                                        max_print_count=1,
                                                        events_after_click=new List<condition_event_info>(){
                                                            new condition_event_info()
                                                            {
                                                                // The minus button's click list has one entry with
                                                                // no conditions: eventtype.commoncount_lower with no
                                                                // parameters. It does not name s2-curr_count_value,
                                                                // so which counter it lowers is not decided here.
                                                                // The button sits at 32,66, the value text at 88,70
                                                                // with width 91, ending at 179, and the plus button
                                                                // at 197,66. max_print_count is 1 on both buttons,
                                                                // their images and the value text, and the loaded
                                                                // reset sets the common count to 1.
                                                                id="s2-c7e2597d-aecd-4b05-bc02-b8b6b77078a9",
                                                                events=new List<do_event_info>(){
                                                                    new do_event_info(){
                                                                        // No do_event_param is given, so the action is
                                                                        // defined by its eventtype alone. The plus button
                                                                        // uses commoncount_upper in exactly the same shape.
                                                                        // A change to how counting works therefore belongs
                                                                        // in the handlers for those two event types, not in
                                                                        // these entries.
                                                                        id="s2-93b38154-cfa9-4e63-aebf-e0e0c7686c5a",
                                                                        do_event=eventtype.commoncount_lower,
                                                                    }
                                                                }
                                                            }
                                                        },
                                                        ele_childs=new List<uiitem_base>(){
                                                            new uiitem_base()
                                                            {
                                                                // 41x41 image child that fills the minus button. All
                                                                // four corner radii are 16, and the corner field is
                                                                // set as well. It sets no file_path here. Its uicode
                                                                // s2-code-img-jian is a readable name, unlike the
                                                                // generated uicode of the button itself, and the
                                                                // plus image follows the same pattern with
                                                                // s2-code-img-jia.
                                                                id="s2-ad45a33f-82cb-4ee3-b29b-9f5d7766e08b",
                                                                uicode="s2-code-img-jian",
                                                                layer_type=layertype.Img,
                                                                width=41,
                                                                height=41,
                                                                corner=16,
                                                                corner_topLeft=16,corner_topRight=16,
                                                                corner_bottomRight=16,corner_bottomLeft=16,
                                                                bitmap_caling_mode=bitmap_caling_mode.HighQuality,
                                                                text_size = 26,
                                                                max_print_count=1
                                                            },
                                                        },
                                                        text="1"
                                                    },
                                                    new uiitem_base()
                                                    {
                                                        id="s2-f80c920c-6063-4a4d-ba11-6ad07c521df1",
                                                        uicode="s2-3819328a-2931-4153-a3bb-8bfd55761daa",
                                                        uiname="+",
                                                        clip_to_bounds=false,
                                                        width=41,
                                                        height=41,
                                                        left=197,
                                                        top=66,
                                                        text_size = 26,
                                                        enable_btnstyle=true,
                                                        max_print_count=1,
                                                        events_after_click=new List<condition_event_info>(){
                                                            new condition_event_info()
                                                            {
                                                                // The plus button's click list mirrors the minus
                                                                // button: one unconditional entry and no parameters.
                                                                // Both buttons have enable_btnstyle set,
                                                                // clip_to_bounds false and text 1. The count value
                                                                // sits between them and keeps its own text_size of
                                                                // 26, matching the buttons.
                                                                id="s2-b0f80e0f-fc92-4ef7-b884-473a55afe21c",
                                                                events=new List<do_event_info>(){
                                                                    new do_event_info(){
                                                                        // commoncount_upper is the counterpart of
                                                                        // commoncount_lower above. Nothing in this entry
                                                                        // checks max_print_count, so any upper limit is
                                                                        // applied where the event type is handled, not in
                                                                        // this entry.
                                                                        id="s2-a14018ce-d26a-4cc1-a88b-db1fcd83808e",
                                                                        do_event=eventtype.commoncount_upper,
                                                                    }
                                                                }
                                                            }
                                                        },
                                                        ele_childs=new List<uiitem_base>(){
                                                            new uiitem_base()
                                                            {
                                                                // Image child of the plus button, identical in size,
                                                                // radius 16 on every corner and scaling mode to the
                                                                // minus image. Keeping the two in step keeps the row
                                                                // symmetric: each button is 41 wide, at 32 and at
                                                                // 197 on the same top of 66.
                                                                id="s2-c54cc878-c9c7-4edc-9a61-bc26191b3c44",
                                                                uicode="s2-code-img-jia",
                                                                layer_type=layertype.Img,
                                                                width=41,
                                                                height=41,
                                                                corner=16,
                                                                corner_topLeft=16,corner_topRight=16,
                                                                corner_bottomRight=16,corner_bottomLeft=16,
                                                                bitmap_caling_mode=bitmap_caling_mode.HighQuality,
                                                                text_size = 26,
                                                                max_print_count=1
                                                            },
                                                        },
                                                        text="1"
                                                    }
                                                }
                                            },
                                            new uiitem_base()
                                            {
                                                id="s2-3020ef70-3e5d-40e7-9e6e-ce18a2584ce5",
                                                uicode="s2-loading-when-prt",
                                                uiname="打印中",
                                                visible=false,
                                                layer_type=layertype.PageLoading,
                                                stretch=Stretch.UniformToFill,
                                                width=120,
                                                height=120,
                                                left=75,
                                                top=70,
                                                file_path = "solu_assets\\screen-ver\\qr-bg.png",
                                            },
                                            new uiitem_base(){
                                                id="s2-927b8b2d-81f8-4e7c-9e0f-001a0e712b70",
                                                uicode="s2-curr_doprint",
                                                uiname="按钮：打印",
                                                clip_to_bounds=false,
                                                width=197,
                                                height=54,
                                                left=35,
                                                top=155,
                                                bitmap_caling_mode=bitmap_caling_mode.HighQuality,
                                                enable_btnstyle=true,
                                                events_after_click=new List<condition_event_info>(){
                                                    new condition_event_info()
                                                    {
                                                        // Click sequence of s2-curr_doprint. The print fast
                                                        // key and the auto-print entry both reach it through
                                                        // do_event_ref. Each step has its own
                                                        // do_event_delay. At 100 ms the button fades itself
                                                        // out and the count group slides right, at 200 ms
                                                        // the 120x120 loading layer appears, at 100 ms the
                                                        // before-print tip fades, at 400 and 500 ms the
                                                        // after-print tip and its text slide in, and at 2000
                                                        // ms the completion chain starts. The fixed ids
                                                        // s2-id-ev-prt-1 to -5 let the load and removal
                                                        // lists enable or disable these steps by id.
                                                        id="s2-bedf4064-cb94-4d67-8b89-ad2e706d0817",
                                                        events=new List<do_event_info>(){
                                                            new do_event_info()
                                                            {
                                                                // First step: the button animates its own uicode
                                                                // with Mengpai_Transition_Fade_Hide and
                                                                // visible_after_event false. The loaded reset lists
                                                                // s2-curr_doprint among the elements to make visible
                                                                // again. The print fast key also has a CustomEle
                                                                // condition on this same uicode, which ties the key
                                                                // to the button's state.
                                                                id="s2-id-ev-prt-1",
                                                                do_event=eventtype.do_animation,
                                                                do_event_delay=100,
                                                                do_event_param=new param_info(){
                                                                    id="s2-28f4c6d6-c949-44b5-af8c-3e985b9a17f7",
                                                                    animation_type=ShaderEffectType.Mengpai_Transition_Fade_Hide,
                                                                    visible_after_event=false,
                                                                    target_uicode="s2-curr_doprint"
                                                                }
                                                            },// 当前的打印按钮渐隐
                                                            new do_event_info()
                                                            {
                                                                id="s2-a5688fb1-d6a4-48e9-b342-b0cab3308f59",
                                                                do_event=eventtype.do_animation,
                                                                do_event_delay=100,
                                                                do_event_param=new param_info(){
                                                                    id="s2-4f8445cd-9656-4857-ad9a-126ed7c69c46",
                                                                    animation_type=ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToRight,
                                                                    visible_after_event=false,
                                                                    target_uicode="s2-opt-container"
                                                                }
                                                            },// 加减比例容器渐隐
                                                            new do_event_info()
                                                            {//loading进度条
                                                                id="s2-527c1b85-4178-43b0-8fdd-88bb82a70656",
                                                                do_event=eventtype.do_animation,
                                                                do_event_delay=200,
                                                                do_event_param=new param_info(){
                                                                    id="s2-bb1b65d5-053a-402e-acad-2fd843ed304f",
                                                                    animation_type=ShaderEffectType.Distortion_OldMovie_Show,
                                                                    target_uicode="s2-loading-when-prt"
                                                                }
                                                            },
                                                            new do_event_info()
                                                            {
                                                                id="s2-id-ev-prt-2",
                                                                do_event=eventtype.do_animation,
                                                                do_event_delay=100,
                                                                do_event_param=new param_info(){
                                                                    id="s2-76e395a2-a3d3-471b-98ac-54372664c044",
                                                                    animation_type=ShaderEffectType.Mengpai_Transition_Fade_Hide,
                                                                    visible_after_event=false,
                                                                    target_uicode="s2-img-tip-before-print",
                                                                },
                                                            },//上方提示“加减按钮”文字渐隐
                                                            new do_event_info()
                                                            {
                                                                id="s2-id-ev-prt-3",
                                                                do_event=eventtype.do_animation,
                                                                do_event_delay=400,
                                                                do_event_param=new param_info(){
                                                                    id="s2-3cb66ebb-c517-4763-b1f0-70bd0487f73f",
                                                                    animation_type=ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromBottom,
                                                                    visible_after_event=true,
                                                                    target_uicode="s2-img-tip-after-print"
                                                                },
                                                            },//上方提示“正在打印文字图片”渐显  向上
                                                            new do_event_info()
                                                            {
                                                                id="s2-id-ev-prt-4",
                                                                do_event=eventtype.do_animation,
                                                                do_event_delay=500,
                                                                do_event_param=new param_info(){
                                                                    id="s2-a36ebc8d-9789-4037-84e0-e288765e6b6d",
                                                                    animation_type=ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromLeft,
                                                                    visible_after_event=true,
                                                                    target_uicode="s2-img-tip-after-print-text"
                                                                },
                                                            },//上方提示“正在打印文字图片”内部文字渐显 左滑
                                                            new do_event_info()
                                                            {
                                                                id="s2-id-ev-prt-5",
                                                                do_event=eventtype.do_events_without_condition_inorder,
                                                                do_event_delay=2000,
                                                                do_event_param=new param_info(){
                                                                    id="s2-655f8bf0-1f93-4fc4-81cb-d3814d56abd9",
                                                                    do_events=new do_event_info[]{
                                                                        new do_event_info(){
                                                                            // First item of the ordered chain in s2-id-ev-prt-5.
                                                                            // The after-print text changes to the completion
                                                                            // message and is then faded in by the next item.
                                                                            // After 100 ms the loading layer slides out. After
                                                                            // 500 ms a hide with is_asyn false removes the
                                                                            // preview group, the control group and the tip, and
                                                                            // the last item shows s2-curr_qr_printtmplt and
                                                                            // img-qr-des. Those two occupy the rectangles of the
                                                                            // preview group and the control group, at 31,31 and
                                                                            // 483,203.
                                                                            id="s2-0e9d272a-5afc-43d8-9ea0-7d0f3d576e08",
                                                                            do_event=eventtype.text_changed,
                                                                            do_event_param=new param_info(){
                                                                                id="s2-7d6e40a9-a5b9-4d8f-a1ab-9ce35aa8cf55",
                                                                                target_uicode="s2-img-tip-after-print-text",
                                                                                val_text="打印已完成，请返回主页"
                                                                            }
                                                                        },
                                                                        new do_event_info()
                                                                        {
                                                                            id="s2-a66c357c-6009-448a-ab74-49c83c3cf444",
                                                                            do_event=eventtype.do_animation,
                                                                            do_event_param=new param_info(){
                                                                                id="s2-c21dbf41-e100-44f8-91e1-a79c9e24d7a5",
                                                                                animation_type=ShaderEffectType.Mengpai_Transition_Fade_Show,
                                                                                visible_after_event=true,
                                                                                target_uicode="s2-img-tip-after-print-text"
                                                                            }
                                                                        },
                                                                        new do_event_info()
                                                                        {
                                                                            id="s2-67c5e9f1-572c-4946-8525-92665fd24f6f",
                                                                            do_event=eventtype.do_animation,
                                                                            do_event_delay=100,
                                                                            do_event_param=new param_info(){
                                                                                id="s2-5fa5de8f-4cc9-44d4-bb81-e1409289865f",
                                                                                animation_type=ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToRight,
                                                                                visible_after_event=false,
                                                                                target_uicode="s2-loading-when-prt"
                                                                            },
                                                                        },//移除打印过程的加载动画
                                                                        new do_event_info()
                                                                        {
                                                                            id="3bda5000-3b6c-4437-9607-dfbe9c518bbe",
                                                                            do_event=eventtype.hide,
                                                                            do_event_delay=500,
                                                                            is_asyn=false,
                                                                            do_event_param=new param_info(){
                                                                                id="e8c77cb0-7832-40ee-99ed-f3205b2cdc77",
                                                                                target_uicode="s2-img-prt-result-container,s2-container-print-all,s2-img-tip-after-print",
                                                                            },
                                                                        },
                                                                        new do_event_info()
                                                                        {
                                                                            id="188809c3-6e5b-4969-b2e4-2d2de748451c",
                                                                            do_event=eventtype.do_animation,
                                                                            do_event_param=new param_info(){
                                                                                id="f300cc5b-8646-458d-938d-ccbc2d3cbbd8",
                                                                                animation_type=ShaderEffectType.Distortion_OldMovie_Show,
                                                                                visible_after_event=true,
                                                                                target_uicode="s2-curr_qr_printtmplt,img-qr-des",
                                                                            },
                                                                        },
                                                                    },
                                                                }
                                                            },
                                                        }
                                                    }
                                                },
                                                ele_childs=new List<uiitem_base>(){
                                                    new uiitem_base()
                                                    {
                                                        // 197x54 image that fills the print button, so it
                                                        // matches the button's own size and the transparent
                                                        // layer placed over the button. effect_name packs an
                                                        // effect name followed by semicolon-separated
                                                        // settings. The preview layers use the same form
                                                        // with different values, so each string has to keep
                                                        // that layout.
                                                        id="s2-7dcddb55-4691-42b5-8543-b805070b6504",
                                                        uicode="s2-img_curr_doprint",
                                                        layer_type=layertype.Img,
                                                        width=197,
                                                        height=54,
                                                        bitmap_caling_mode=bitmap_caling_mode.HighQuality,
                                                        text_size = 26,
                                                        max_print_count=1,
                                                        file_path = "solu_assets\\screen-ver\\img-prt.png",
                                                        effect_name="DropShadowEffect;255,255,255,255;20;60;5;0.8",
                                                    },
                                                }
                                            },
                                            new uiitem_base()
                                            {
                                                id="s2-927b8b2d-81f8-4e7c-9e0f-001a0e712b70-mask",
                                                uicode="df373824-2416-4678-b8e6-c143ae88e47d",
                                                layer_type=layertype.PureColor,
                                                width=197,
                                                height=54,
                                                left=35,
                                                top=155,
                                                bg_color="0,0,0,0",
                                                events_after_click=new List<condition_event_info>(){
                                                    new condition_event_info()
                                                    {
                                                        // A transparent PureColor layer with exactly the
                                                        // print button's geometry, 197x54 at 35,155, listed
                                                        // after the button and the loading layer. Its click
                                                        // list forwards through do_event_ref to the
                                                        // events_after_click of the uicode it names. Its
                                                        // ext_1 holds semicolon-terminated key:value pairs:
                                                        // a click delay of 500 and visible-ref and hide-ref
                                                        // entries that name s2-curr_doprint.
                                                        id="4f0ec9f3-4f4c-4228-b076-be92721a08d9",
                                                        events=new List<do_event_info>(){
                                                            new do_event_info()
                                                            {
                                                                // This entry adds no actions of its own. Everything
                                                                // it does comes from the referenced
                                                                // events_after_click list, so steps added to that
                                                                // list take effect here as well.
                                                                id="d90fd592-b349-4acb-9a16-7af4204df6ce",
                                                                do_event=eventtype.do_event_ref,
                                                                do_event_param=new param_info(){id="a81441e5-1ac9-4883-acb4-dc4332d6ce57",
                                                                    target_uicode="curr_doprint",
                                                                    ref_event_name = "events_after_click",
                                                                }
                                                            },
                                                        }
                                                    }
                                                },
                                                ext_1="click_enable_after_click_delay:500;visible-ref:s2-curr_doprint;hide-ref:s2-curr_doprint;"
                                            },
                                            new uiitem_base()
                                            {
                                                id="s2-9c31b620-51a5-4db8-8ca7-146a56aedede",
                                                uicode="s2-img-tip-after-print",
                                                visible=false,
                                                clip_to_bounds=false,
                                                width=301+9,
                                                height=40,
                                                top=190,
                                                re_sum_size = true,
                                                ele_childs=new List<uiitem_base>(){
                                                    new uiitem_base()
                                                    {
                                                        // 43x43 icon at the origin of the tip group
                                                        // s2-img-tip-after-print. That group is 301+9 = 310
                                                        // wide, has re_sum_size set and starts hidden at top
                                                        // 190. The text beside the icon starts at left 43+5
                                                        // = 48 and top 8+5 = 13, and is 203+20 = 223 wide,
                                                        // ending at 271. Its initial text is the same string
                                                        // the loaded reset writes back, so both must change
                                                        // together.
                                                        id="s2-0deaf6c8-abc2-40b2-8687-a6944501740a",
                                                        uicode="s2-img-tip-after-print-bg",
                                                        layer_type=layertype.Img,
                                                        stretch=Stretch.UniformToFill,
                                                        width=43,
                                                        height=43,
                                                        file_path = "solu_assets\\screen-ver\\prt.png",
                                                    },
                                                    new uiitem_base()
                                                    {
                                                        id="s2-5360fc76-e359-47c1-ab8a-bb9aea12aa4d",
                                                        uicode="s2-img-tip-after-print-text",
                                                        layer_type=layertype.Text,
                                                        horizontalAlignment=HorizontalAlignment.Left,//括号内文字横向对齐：左对齐
                                                        width=203+20,
                                                        height=25,
                                                        left=43+5,
                                                        top=8+5,
                                                        bitmap_caling_mode=bitmap_caling_mode.HighQuality,
                                                        enable_click=false,
                                                        text_color="200,255,255,255",
                                                        text="正在打印，请稍后......",
                                                    }
                                                }
                                            },
                                        },
                                        text_color="255,255,255,255",
                                        text = "打印份数",
                                        text_font="HarmonyOS Sans SC",
                                        ext_2="text-split:2",
                                        ext_3="UC_Text_Split",
                                    },
                                    new uiitem_base(){
                                        id="s2-ecf619bd-75f0-42b2-a908-06ea84e943ef",
                                        uicode="s2-img-prt-result-container",
                                        uiname="分组-结果图",
                                        clip_to_bounds=false,
                                        width=418,
                                        height=418,
                                        left=30+1,
                                        top=30+1,
                                        corner=30,corner_topLeft=30,corner_topRight=30,corner_bottomRight=30,corner_bottomLeft=30,
                                        ele_childs=new List<uiitem_base>(){
                                            new uiitem_base(){
                                                // White PureColor base of the preview group, 418x418
                                                // like the image after it, with the same drop-shadow
                                                // string and ext_1 OpacityMaskDisabled. The group
                                                // sits at 30+1 = 31 from top and left, with every
                                                // corner radius at 30. The preview image's file_path
                                                // and ext_2 are brace-placeholder templates under a
                                                // cache directory. ext_2 lists two comma-separated
                                                // paths: an init file ending in -1.jpg and the merge
                                                // path again.
                                                id="s2-e658bce2-5949-4946-9d4f-3dc0bc7e14d3",
                                                uicode="s2-bg-white-merge-result",
                                                uiname="白色背景",
                                                layer_type=layertype.PureColor,
                                                width=418,
                                                height=418,
                                                bitmap_caling_mode=bitmap_caling_mode.HighQuality,
                                                bg_color="255,255,255,255",
                                                space_name="s2",
                                                effect_name="DropShadowEffect;255,0,0,0;10;315;8;0.3",
                                                ext_1="OpacityMaskDisabled"
                                            },
                                            new uiitem_base(){
                                                id="s2-b4e51b79-d62f-42a5-803f-b1ab8537f93c",
                                                uicode="s2-print-curr_slt_printtmplt",
                                                uiname="结果图预览",
                                                layer_type=layertype.Img,
                                                width=418,
                                                height=418,
                                                bitmap_caling_mode=bitmap_caling_mode.HighQuality,
                                                file_path = "{cache-dir-name}\\merge\\{mergename}.{key:merge-fmt-tail}",
                                                space_name="s2",
                                                effect_name="DropShadowEffect;255,0,0,0;10;315;8;0.3",
                                                ext_1="UC_PrintAni",
                                                ext_2="{cache-dir-name}\\init\\{mergename}-1.jpg,{cache-dir-name}\\merge\\{mergename}.{key:merge-fmt-tail}",
                                                ext_3="disable_ani",
                                            },
                                        },
                                        space_name="s2"
                                    },
                                    new uiitem_base()
                                    {
                                        id="7fe46aec-73d4-482e-8711-ae7614111de9",
                                        uicode="s2-curr_qr_printtmplt",
                                        uiname="二维码",
                                        visible=false,
                                        layer_type=layertype.Img,
                                        width=418,
                                        height=418,
                                        left=30+1,
                                        top=30+1,
                                        bitmap_caling_mode=bitmap_caling_mode.HighQuality,
                                        bg_img_file_type=bg_img_file_type.file_qr
                                    },
                                    new uiitem_base()
                                    {
                                        id="e1f7bec4-b675-45a0-9133-f694f96290c9",
                                        uicode="img-qr-des",
                                        uiname="扫码提示图标",
                                        visible=false,
                                        clip_to_bounds=false,
                                        width=277,
                                        height=255,
                                        left=483,
                                        top=203,
                                        ele_childs=new List<uiitem_base>(){
                                            new uiitem_base()
                                            {
                                                // Title image of the QR hint group img-qr-des, with
                                                // the same 329x52 size and left -30 offset as the
                                                // title in the copy-count group but its own png
                                                // file. The group starts hidden at 483,203 with size
                                                // 277x255. That equals 261+16 by 240+15 of
                                                // s2-container-print-all, so the completion chain
                                                // swaps one for the other in place. The second child
                                                // is a 112x94 icon at 78,82.
                                                id="0fd69742-49cf-4139-81c6-6c7d7b566ba1",
                                                uicode="f093d01d-4ea5-4c12-b48c-a0d88fd0b9d9",
                                                uiname="文字：打印分数",
                                                layer_type=layertype.Img,
                                                width=329,
                                                height=52,
                                                left=-30,
                                                bitmap_caling_mode=bitmap_caling_mode.HighQuality,
                                                file_path = "solu_assets\\common\\title-qsm.png",
                                            },
                                            new uiitem_base()
                                            {
                                                id="8ddd3f72-7bd8-4950-94f2-b8fbe712db0c",
                                                uicode="b92a3e42-3fd8-4adc-8631-3449d8046126",
                                                uiname="扫码提示图标",
                                                layer_type=layertype.Img,
                                                width=112,
                                                height=94,
                                                left=78,
                                                top=82,
                                                file_path = "solu_assets\\common\\img-qr-des.png",
                                            },
                                        },
                                    },
                                    new uiitem_base()
                                    {
                                        id="s2-55608d41-fa6d-4fc3-90c7-8209bbed3556",
                                        uicode="s2-8ac15a71-5c9f-40b7-95a3-4fe396ff9ae3",
                                        uiname="底部文字",
                                        layer_type=layertype.Img,
                                        width=800,
                                        height=58,
                                        top=617,
                                        bitmap_caling_mode=bitmap_caling_mode.HighQuality,
                                        file_path = "solu_assets\\common\\tip-printing.png",
                                        space_name="s2",
                                    },
                                    new uiitem_base()
                                    {
                                        id="s2-3cd61b57-4cba-4dd5-b4d6-ddfe0922cb17",
                                        uicode="s2-page_to_print-real_1_close",
                                        uiname="关闭按钮",
                                        layer_type=layertype.Img,
                                        width=75,
                                        height=75,
                                        left=480+51,
                                        top=131-5,
                                        enable_btnstyle=true,
                                        file_path = "solu_assets\\screen-hor\\home.png",
                                        bg_color="1,255,0,0",
                                        events_after_click=new List<condition_event_info>(){
                                            new condition_event_info()
                                            {
                                                // Close button click list. The countdown timeout,
                                                // the home fast key and the auto-close entry also
                                                // reach it through do_event_ref. Two steps with
                                                // is_asyn false come first: make s2-page-default
                                                // visible, then hide six other page uicodes listed
                                                // in one comma-separated target. After 200 ms the
                                                // print page slides out to the right over 800+1 =
                                                // 801 ms with visible_after_event false. Its
                                                // events_after_done then runs add_page on
                                                // s2-page_to_print.
                                                id="s2-5bcf6a9c-24d4-4e41-b12d-014566747279",
                                                events=new List<do_event_info>(){
                                                    new do_event_info(){
                                                        // space_name s2 is set both on this entry and on its
                                                        // param_info, as on most entries in this tree. The
                                                        // print button's click steps and the transparent
                                                        // click layers leave it unset, so adding new entries
                                                        // means choosing which of the two forms to follow.
                                                        id="s2-e683f81b-d809-4b44-81a9-72308646f311",
                                                        do_event=eventtype.visible,
                                                        is_asyn=false,
                                                        space_name="s2",
                                                        do_event_param=new param_info() { id="s2-bae45597-002f-4b47-8f35-8b0d67acdc6e", space_name="s2", target_uicode="s2-page-default" }
                                                    },
                                                    new do_event_info(){
                                                        id="s2-2ced36fa-b034-47f7-89cb-ecd199f83b4b",
                                                        do_event=eventtype.hide,
                                                        is_asyn=false,
                                                        space_name="s2",
                                                        do_event_param=new param_info() {
                                                            id="s2-8d621960-7cb1-42f4-96a4-18b6f5be6413",
                                                            space_name="s2",
                                                            target_uicode="s2-page_slt_printtmplat,s2-page_slt_printtmplat-edit,s2-page-pho-main,s2-page-pay,s2-ai1-page_slt_comic_style,s2-ai1-page_slt_pho_type" }
                                                    },
                                                    new do_event_info(){
                                                        id="s2-8e62e16a-0bb1-45ef-b4fc-7597901df787",
                                                        do_event=eventtype.do_animation,
                                                        do_event_delay=200,
                                                        space_name="s2",
                                                        do_event_param=new param_info() {
                                                            id="s2-3443010e-7bdc-40dc-ae9c-0119c63b8d3f",
                                                            animation_type=ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToRight,
                                                            animation_dur_millsec=800+1,
                                                            visible_after_event=false,
                                                            space_name="s2",
                                                            target_uicode="s2-page_to_print",
                                                        },
                                                        events_after_done=new List<condition_event_info>(){
                                                            new condition_event_info()
                                                            {
                                                                // Completion list of the 801 ms slide-out. It holds
                                                                // one add_page for the page's own uicode, attached
                                                                // through events_after_done instead of being listed
                                                                // next to the animation step. It uses the same
                                                                // condition_event_info shape as every other event
                                                                // list in the tree.
                                                                id="s2-b4d67ace-7285-493c-b505-53c896187726",
                                                                events=new List<do_event_info>(){
                                                                    new do_event_info(){
                                                                        // Names s2-page_to_print, the same uicode the loaded
                                                                        // entry animation targets. The loaded block in turn
                                                                        // ends with add_page for s2-page_loading and two
                                                                        // other pages, so leaving and reloading the print
                                                                        // page both go through add_page entries.
                                                                        id="s2-6018be28-1cf4-4d2e-8ae4-44b6d762464f",
                                                                        do_event=eventtype.add_page,
                                                                        space_name="s2",
                                                                        do_event_param=new param_info() {
                                                                            id="s2-f52d252a-b2cb-4693-8a92-748f52784977",
                                                                            space_name="s2",
                                                                            target_uicode="s2-page_to_print"
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    },
                                                }
                                            }
                                        },
                                        space_name="s2"
                                    },
                                    new uiitem_base()
                                    {
                                        id="s2-3cd61b57-4cba-4dd5-b4d6-ddfe0922cb17-mask",
                                        uicode="add3aa9e-c55b-45e2-8061-1678b75a4317",
                                        layer_type=layertype.PureColor,
                                        width=75,
                                        height=75,
                                        left=531,
                                        top=126,
                                        bg_color="0,0,0,0",
                                        events_after_click=new List<condition_event_info>(){
                                            new condition_event_info()
                                            {
                                                // Transparent PureColor layer over the close button,
                                                // 75x75 at 531,126. Those values equal the button's
                                                // 480+51 and 131-5. Like the print button's layer,
                                                // it forwards clicks by do_event_ref. Its ext_1
                                                // holds a click delay of 500 and visible-ref and
                                                // hide-ref pairs that name
                                                // s2-page_to_print-real_1_close. If the button is
                                                // moved, this entry's literal left and top must be
                                                // moved with it.
                                                id="67ea3c1b-3dd2-4db5-bfab-475b7d4b0efa",
                                                events=new List<do_event_info>(){
                                                    new do_event_info()
                                                    {
                                                        // Neither this entry nor its param_info sets a delay
                                                        // or space_name. Everything it does comes from the
                                                        // events_after_click list of the uicode it names.
                                                        id="e5bb9b24-1501-4bb6-ba9d-c23643e2a339",
                                                        do_event=eventtype.do_event_ref,
                                                        do_event_param=new param_info(){id="82aca7ea-89f9-44e1-bb34-78d9a63ff144",
                                                            target_uicode="page_to_print-real_1_close",
                                                            ref_event_name = "events_after_click",
                                                        }
                                                    },
                                                }
                                            }
                                        },
                                        ext_1="click_enable_after_click_delay:500;visible-ref:s2-page_to_print-real_1_close;hide-ref:s2-page_to_print-real_1_close;"
                                    },
                                },
                                space_name="s2"
                            }
                        },
                        space_name="s2",
                        ext_1="BG_Container_ViewBox"
                    }
                },
                events_after_subscribe=new List<condition_event_info>(){
                    new condition_event_info()
                    {
                        // Fast-key handler in events_after_subscribe. Its conditions list holds
                        // four entries: a Subscriber match on fastkey:page_prt_home, a SameNot
                        // compare of the fast-key-inpage-disable dictionary value with 1, a
                        // compare of curr_page_code with page_to_print, and a CustomEle check of
                        // s2-page_to_print against true. Its actions set the fastkey-doing marker
                        // through event_ext and then reuse the close button's click list.
                        id="s2-aa8c944e-e2b5-44fe-9ec6-99f5a0b0736b",
                        name="快捷键：返回首页",
                        conditions=new List<do_event_conditon>(){
                            new do_event_conditon(){
                                // Only this entry sets target_cat to Subscriber. The two
                                // dictionary entries set target_sysvar to KeyValueDict and name
                                // their key in target_sysvar_param. The page-code entry leaves
                                // compare_type at its default, while the disable-flag entry sets
                                // SameNot explicitly, so the two compare in different ways.
                                id="s2-5aff8605-f6e4-4790-beda-78e47ff909c4",
                                target_cat=condition_target_cat.Subscriber,
                                subscriber_type="fastkey:page_prt_home"
                            },
                            new do_event_conditon(){
                                id="s2-5dc81cf9-51bb-4710-8611-8c87e3369813",
                                name="快捷键模式临时是否可用",
                                target_sysvar=condition_target_sysvar.KeyValueDict,
                                compare_type=comppare_type.SameNot,
                                target_val="1",
                                target_sysvar_param="fast-key-inpage-disable"
                            },
                            new do_event_conditon(){
                                id="s2-c848a73f-e9b9-4eb1-b2d2-4b44d1ad7bec",
                                name="指定页面可见",
                                target_sysvar=condition_target_sysvar.KeyValueDict,
                                target_val="page_to_print",
                                target_sysvar_param="curr_page_code"
                            },
                            new do_event_conditon(){
                                id="s2-d5393168-c115-47b9-a442-9abfa38d3038",
                                target_cat=condition_target_cat.CustomEle,
                                target_uicode="s2-page_to_print",
                                target_val="true"
                            }
                        },
                        events=new List<do_event_info>(){
                            new do_event_info(){
                                // The fastkey-doing marker is listed before the do_event_ref that
                                // starts the close sequence. Its event_name text says the marker
                                // flags a fast-key action in progress, for use against repeating
                                // it.
                                id="s2-571bd1f8-c9a7-4ed2-a488-82fc8eeac399",
                                do_event=eventtype.event_ext,
                                space_name="s2",
                                event_name="标记在执行快捷键事件，可用于防止重复性操作快捷键",
                                event_ext_name="fastkey-doing"
                            },
                            new do_event_info(){
                                id="s2-98ef4628-2150-4fe8-85fa-5f41c3ebaf16",
                                do_event=eventtype.do_event_ref,
                                space_name="s2",
                                do_event_param=new param_info() { id="s2-06a59f85-990d-419b-8c8f-bf682eae85f1", space_name="s2", target_uicode="s2-page_to_print-real_1_close", ref_event_name="events_after_click" }
                            }
                        }
                    },
                    new condition_event_info()
                    {
                        id="s2-34385d0f-69fb-431a-8d66-667ff483aa93",
                        name="快捷键：打印",
                        conditions=new List<do_event_conditon>(){
                            new do_event_conditon(){
                                // Print fast key: the same first four conditions with
                                // fastkey:page_prt_prt, plus a fifth CustomEle check of
                                // s2-curr_doprint against true. That is the element the first
                                // print step fades out with visible_after_event false, so this key
                                // also depends on the print button's state, which the home key
                                // does not.
                                id="s2-02284e46-013e-41b7-b637-8507bcaacc30",
                                target_cat=condition_target_cat.Subscriber,
                                subscriber_type="fastkey:page_prt_prt"
                            },
                            new do_event_conditon(){
                                id="s2-5f7c7a72-2854-47ba-96e4-576f4becc6be",
                                name="快捷键模式临时是否可用",
                                target_sysvar=condition_target_sysvar.KeyValueDict,
                                compare_type=comppare_type.SameNot,
                                target_val="1",
                                target_sysvar_param="fast-key-inpage-disable"
                            },
                            new do_event_conditon(){
                                id="s2-9a0e7d4b-0988-4488-8c75-dc02e40952c8",
                                name="指定页面可见",
                                target_sysvar=condition_target_sysvar.KeyValueDict,
                                target_val="page_to_print",
                                target_sysvar_param="curr_page_code"
                            },
                            new do_event_conditon(){
                                id="s2-725c5add-b32e-40a8-b11c-4dbb3e970d62",
                                target_cat=condition_target_cat.CustomEle,
                                target_uicode="s2-page_to_print",
                                target_val="true"
                            },
                            new do_event_conditon(){
                                id="s2-b18d40df-ec77-46c7-b7fa-ff1deccf7538",
                                target_cat=condition_target_cat.CustomEle,
                                target_uicode="s2-curr_doprint",
                                target_val="true"
                            }
                        },
                        events=new List<do_event_info>(){
                            new do_event_info(){
                                // The marker comes first, then the print button's click list by
                                // reference. Pressing the key therefore runs the same seven-entry
                                // sequence as a click, including the 2000 ms completion chain.
                                id="s2-c76cfd6f-d29f-4ac0-904d-1ee0bda770da",
                                do_event=eventtype.event_ext,
                                space_name="s2",
                                event_name="标记在执行快捷键事件，可用于防止重复性操作快捷键",
                                event_ext_name="fastkey-doing"
                            },
                            new do_event_info(){
                                id="s2-70369e19-9e04-4d8f-b5f5-5e46b33bf2f8",
                                do_event=eventtype.do_event_ref,
                                space_name="s2",
                                do_event_param=new param_info() { id="s2-48cd2746-d42c-4d26-81b5-337fc507bd6c", space_name="s2", target_uicode="s2-curr_doprint", ref_event_name="events_after_click" }
                            }
                        }
                    },
                    new condition_event_info()
                    {
                        id="s2-7b3021e1-bada-4588-b80d-b78b795ab19b",
                        name="拍照图片的后背景，比例类型：竖",
                        conditions=new List<do_event_conditon>(){
                            new do_event_conditon(){
                                // Three handlers follow for the subscriptions
                                // bg-template-size-type-v, -h and -hv. Each has one Subscriber
                                // condition and two actions delayed 1000 ms: make one of
                                // s2-bg-phoprt-v, -h or -hv visible and hide the other two. Across
                                // the three handlers each background is shown once and hidden
                                // twice, so a new ratio type needs a fourth handler plus new
                                // entries in every hide list.
                                id="s2-bc7708e9-597e-42dd-a81b-3396af038a06",
                                target_cat=condition_target_cat.Subscriber,
                                subscriber_type="bg-template-size-type-v"
                            }
                        },
                        events=new List<do_event_info>(){
                            new do_event_info(){
                                // Shows s2-bg-phoprt-v. The hide below lists s2-bg-phoprt-h and
                                // s2-bg-phoprt-hv. Both actions use the same 1000 ms delay, so the
                                // delays do not order them against each other.
                                id="s2-8d47eef8-3926-46e8-b53f-f7b48719b01c",
                                do_event=eventtype.visible,
                                do_event_delay=1000,
                                space_name="s2",
                                do_event_param=new param_info() { id="s2-b57f4eac-c132-4adc-9561-95fedbe6df5a", space_name="s2", target_uicode="s2-bg-phoprt-v" }
                            },
                            new do_event_info(){
                                id="s2-cd7b8687-3ae6-4276-806e-b02767b610da",
                                do_event=eventtype.hide,
                                do_event_delay=1000,
                                space_name="s2",
                                do_event_param=new param_info() { id="s2-ecfbde3a-c671-4c59-aaf9-14571a5a5e9f", space_name="s2", target_uicode="s2-bg-phoprt-h,s2-bg-phoprt-hv" }
                            }
                        }
                    },
                    new condition_event_info()
                    {
                        id="s2-0319f5e4-0a7e-45a3-8f7c-8159252fc06c",
                        name="拍照图片的后背景，比例类型：横",
                        conditions=new List<do_event_conditon>(){
                            new do_event_conditon(){
                                // Horizontal case, same shape as the vertical one: a single
                                // Subscriber condition on bg-template-size-type-h and two actions,
                                // each delayed 1000 ms.
                                id="s2-654ce785-47cd-4dd0-ab76-a6d41b19e6d4",
                                target_cat=condition_target_cat.Subscriber,
                                subscriber_type="bg-template-size-type-h"
                            }
                        },
                        events=new List<do_event_info>(){
                            new do_event_info(){
                                // Shows s2-bg-phoprt-h. The matching hide lists s2-bg-phoprt-hv
                                // and s2-bg-phoprt-v, the other two members of the set.
                                id="s2-94b4bafb-8d6f-4879-95e3-685808eedd57",
                                do_event=eventtype.visible,
                                do_event_delay=1000,
                                space_name="s2",
                                do_event_param=new param_info() { id="s2-674abf45-945f-4450-9ae4-39960ef5c279", space_name="s2", target_uicode="s2-bg-phoprt-h" }
                            },
                            new do_event_info(){
                                id="s2-7e0a01d7-e6d3-4fc5-aefb-8cff11b4ad3e",
                                do_event=eventtype.hide,
                                do_event_delay=1000,
                                space_name="s2",
                                do_event_param=new param_info() { id="s2-8a645b1c-3577-4ccc-99c4-76df9670ac47", space_name="s2", target_uicode="s2-bg-phoprt-hv,s2-bg-phoprt-v" }
                            }
                        }
                    },
                    new condition_event_info()
                    {
                        id="s2-74af868b-3f57-489d-ab77-4d9d968063aa",
                        name="拍照图片的后背景，比例类型：横竖",
                        conditions=new List<do_event_conditon>(){
                            new do_event_conditon(){
                                // Mixed case, subscribed as bg-template-size-type-hv. It is the
                                // third member of the set and follows the same one-condition,
                                // two-action pattern.
                                id="s2-85146be9-ea1c-49c2-bc40-b2174b4eef44",
                                target_cat=condition_target_cat.Subscriber,
                                subscriber_type="bg-template-size-type-hv"
                            }
                        },
                        events=new List<do_event_info>(){
                            new do_event_info(){
                                // Shows s2-bg-phoprt-hv. The hide after it lists s2-bg-phoprt-h
                                // and s2-bg-phoprt-v, both with the same 1000 ms delay.
                                id="s2-8f1339f9-bc71-4326-b047-88ff439aebc1",
                                do_event=eventtype.visible,
                                do_event_delay=1000,
                                space_name="s2",
                                do_event_param=new param_info() { id="s2-e3203e6d-48d5-4bd8-8113-9eb457ee9611", space_name="s2", target_uicode="s2-bg-phoprt-hv" }
                            },
                            new do_event_info(){
                                id="s2-b68dc7ea-e013-4d9c-8e23-b455957baf79",
                                do_event=eventtype.hide,
                                do_event_delay=1000,
                                space_name="s2",
                                do_event_param=new param_info() { id="s2-aea07355-c0e1-4145-94b8-f2ae13a7d722", space_name="s2", target_uicode="s2-bg-phoprt-h,s2-bg-phoprt-v" }
                            }
                        }
                    }
                },
                events_after_loaded=new List<condition_event_info>(){
                    new condition_event_info()
                    {
                        // First loaded handler, with no conditions list. It holds three event_ext
                        // entries, each with is_asyn false. resume-loading targets the two loading
                        // layers. stop_all_animation_and_backstate targets the before-print tip,
                        // the print button and the count group, the three elements the click
                        // sequence animates out. The third entry, ver:block:page-print:loaded,
                        // carries the whole page reset in its events_after_done.
                        id="s2-567aa7a6-a51b-4cd2-8aa1-c047049153c6",
                        events=new List<do_event_info>(){
                            new do_event_info(){
                                // Targets s2-loading-when-qr and s2-loading-when-prt in one
                                // comma-separated string. The removal list later makes
                                // s2-loading-when-qr visible. The reset below hides
                                // s2-loading-when-prt, which the print sequence shows at 200 ms.
                                id="s2-721e7233-84e7-4856-a56f-b287fd1c7c03",
                                do_event=eventtype.event_ext,
                                is_asyn=false,
                                space_name="s2",
                                do_event_param=new param_info() {
                                    id="s2-aa672f60-7cff-4e94-8be1-c05d9c852bef",
                                    space_name="s2",
                                    target_uicode="s2-loading-when-qr,s2-loading-when-prt" },
                                event_ext_name = "resume-loading",
                            },
                            new do_event_info(){
                                id="s2-956b8f4c-d67e-4458-b4fd-2c3a0586985d",
                                do_event=eventtype.event_ext,
                                is_asyn=false,
                                do_event_param=new param_info() {
                                    id="s2-550930f1-c0c2-4781-8162-5d97489adeb6",
                                    target_uicode="s2-img-tip-before-print,s2-curr_doprint,s2-opt-container" },
                                event_ext_name = "stop_all_animation_and_backstate",
                            },
                            new do_event_info(){
                                id="s2-f059c82d-b80e-4c26-b189-b2c4f9be87c9",
                                do_event=eventtype.event_ext,
                                is_asyn=false,
                                space_name="s2",
                                events_after_done=new List<condition_event_info>(){
                                    new condition_event_info()
                                    {
                                        // Reset list that runs after the ver:block event. In
                                        // order, it sets the count to 1, shows the pre-print
                                        // controls and the preview, hides the after-print tip, its
                                        // text, the loading layer and both QR elements, and
                                        // restores the tip text. Then it re-enables the print step
                                        // ids, declares the auto-print entry and runs the page
                                        // entry animation. Each visibility change and the text
                                        // change made by the click sequence is reversed here, so
                                        // new print steps need a matching reset entry.
                                        id="s2-40b47feb-60ad-434c-bcf1-92b2e8ff9b93",
                                        events=new List<do_event_info>(){
                                            new do_event_info()
                                            {
                                                // commoncount_value with val 1 sets the starting
                                                // copy count, matching the max_print_count of 1 on
                                                // the count controls. The param uses the readable id
                                                // s2-id-param-printcount-value-default instead of a
                                                // generated one.
                                                id = "s2-631cc80f-5b4a-4606-9474-88772941ec18",
                                                do_event=eventtype.commoncount_value,
                                                space_name = "s2",
                                                do_event_param=new param_info() { id="s2-id-param-printcount-value-default", space_name = "s2", val = "1" },
                                            },
                                            new do_event_info()
                                            {//打印结果、QR码、最大支持次数、当前支持次数、打印按钮回到初始状态
                                                id = "s2-id-ev-show-print-ui",
                                                do_event=eventtype.visible,
                                                space_name = "s2",
                                                do_event_param=new param_info() {
                                                    id="s2-d0a4e632-db2f-40fb-9717-60d6ddd4f150", space_name="s2",
                                                    target_uicode = "s2-img-tip-before-print,s2-curr_doprint,s2-opt-container,s2-img-prt-result-container,s2-container-print-all"
                                                }
                                            },
                                            new do_event_info()
                                            {
                                                id = "s2-5546a894-e3e9-4d4b-b73b-8f36d6613548",
                                                do_event=eventtype.hide,
                                                space_name = "s2",
                                                do_event_param=new param_info() {
                                                    id="s2-2b43fd07-46d3-4702-8b91-ec6be433e340",
                                                    space_name = "s2",
                                                    target_uicode = "s2-img-tip-after-print,s2-img-tip-after-print-text,s2-loading-when-prt,s2-curr_qr_printtmplt,img-qr-des" }
                                            },
                                            new do_event_info()
                                            {//ui提示文字准备态
                                                id = "s2-e7309ea9-0df4-40dc-96c5-fcdf8f5e2229",
                                                do_event=eventtype.text_changed,
                                                space_name = "s2",
                                                do_event_param=new param_info() {
                                                    id="s2-804d68c0-1b67-4532-9b97-db0be97f73bf",
                                                    space_name = "s2", target_uicode="s2-img-tip-after-print-text",
                                                    val_text = "正在打印，请稍后......", }
                                            },
                                            new do_event_info()
                                            {//是否允许恢复被隐藏掉的视图
                                                id = "s2-1718e34e-3352-441b-b94a-cac4ce0e1514",
                                                do_event=eventtype.enable_doevent,
                                                space_name = "s2",
                                                do_event_param=new param_info() {
                                                    id="s2-84fa7ffb-cd74-4f88-84c6-2ff4af310516",
                                                    space_name = "s2", target_uicode="s2-id-ev-prt-1,s2-id-ev-prt-2,s2-id-ev-prt-3,s2-id-ev-prt-4,s2-id-ev-prt-5,s2-id-ev-prt-5,s2-id-ev-prt-7" }
                                            },
                                            new do_event_info()
                                            {
                                                id="s2-id-ev-autoprint",
                                                do_event = eventtype.do_event_ref,
                                                do_event_delay=1000,
                                                enable=false,
                                                space_name = "s2",
                                                do_event_param=new param_info()
                                                {
                                                    id="s2-d96ab511-a31d-48ae-95c3-428d4fc40f05",
                                                    space_name = "s2",
                                                    target_uicode = "s2-curr_doprint",
                                                    ref_event_name = "events_after_click"
                                                },
                                                events_after_done = new List<condition_event_info>()
                                                {
                                                    new condition_event_info()
                                                    {
                                                        // Completion list of s2-id-ev-autoprint. That entry
                                                        // has enable false and a 1000 ms delay, and reuses
                                                        // s2-curr_doprint's click list. Its one action,
                                                        // s2-id-ev-autoclose-afterprint, also has enable
                                                        // false and reuses the close button's click list.
                                                        // Both carry fixed readable ids, the same form the
                                                        // enable_doevent and disable_do_event entries use to
                                                        // switch the print steps by id.
                                                        id = "s2-ef17cfa3-1d98-43ca-b27c-f8ff3397bf61",
                                                        events = new List<do_event_info>()
                                                        {
                                                            new do_event_info()
                                                            {
                                                                // This entry has its own enable flag, set false here
                                                                // separately from the flag on s2-id-ev-autoprint.
                                                                // The two flags are independent, so the auto-close
                                                                // step can be switched apart from auto print.
                                                                id = "s2-id-ev-autoclose-afterprint", do_event = eventtype.do_event_ref,
                                                                enable=false,
                                                                space_name = "s2",
                                                                do_event_param = new param_info()
                                                                {
                                                                    id="s2-84a10095-f200-4361-a6da-8b79cb1ff4e0",
                                                                    space_name = "s2",
                                                                    target_uicode = "s2-page_to_print-real_1_close",
                                                                    ref_event_name = "events_after_click"
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            },
                                            new do_event_info()
                                            {//移动前的动画
                                                id="s2-4a957604-9701-4e5f-962c-7bc098f1eb04",
                                                do_event=eventtype.event_ext,
                                                space_name = "s2",
                                                do_event_param=new param_info() {
                                                    id="s2-9d64d1b5-3c7b-4790-b1c4-3d9376ffb2db",
                                                    animation_type=ShaderEffectType.Distortion_OldMovie_Show,
                                                    animation_dur_millsec=50*16+1,
                                                    visible_after_event=true,
                                                    space_name="s2",
                                                    target_uicode="s2-page_to_print",
                                                    val = "animation_slide_fade_show_from_bottom",
                                                    animation_viewold_code = "page_loading"
                                                },
                                                events_after_done=new List<condition_event_info>(){
                                                    new condition_event_info(){
                                                        // The entry that owns this list is an event_ext
                                                        // named animation_local. It targets the page with
                                                        // Distortion_OldMovie_Show, val
                                                        // animation_slide_fade_show_from_bottom,
                                                        // animation_viewold_code page_loading and a duration
                                                        // of 50*16+1 = 801 ms, the same 801 ms as the close
                                                        // slide-out. Its completion list holds two add_page
                                                        // entries with delays of 1000 ms and 500 ms.
                                                        id="s2-271263fa-aa57-4a0d-9e15-15c8ab043299",
                                                        events=new List<do_event_info>(){
                                                            new do_event_info(){
                                                                // One add_page entry lists two page uicodes,
                                                                // comma-separated, with a 1000 ms delay. The
                                                                // s2-page_loading entry after it has 500 ms. Any
                                                                // ordering between them therefore comes from the
                                                                // delays, not only from the list order.
                                                                id="s2-39337a45-8fa5-4739-bb2e-0b92fc3f9df7",
                                                                do_event=eventtype.add_page,
                                                                do_event_delay=1000,
                                                                space_name="s2",
                                                                do_event_param=new param_info() { id="s2-f3b25f7a-c11d-4c25-8f2c-214c792c5fea", space_name="s2", target_uicode = "s2-page_slt_printtmplat-edit,s2-page-pho-main-video-confirm" }
                                                            },
                                                            new do_event_info()
                                                            {
                                                                id="s2-d932046b-863a-4bff-ad05-c5eff3624322",
                                                                do_event=eventtype.add_page,
                                                                do_event_delay=500,
                                                                space_name="s2",
                                                                do_event_param=new param_info() { id="s2-d8ea3e69-898b-4432-9ef9-018ef042fc04", space_name="s2", target_uicode = "s2-page_loading" }
                                                            },
                                                        }
                                                    }
                                                },
                                                event_ext_name = "animation_local",
                                            },
                                        }
                                    }
                                },
                                event_ext_name = "ver:block:page-print:loaded",
                            },
                        }
                    },
                    new condition_event_info()
                    {
                        id="s2-cc117d3a-31a4-4e45-a356-8581279d62aa",
                        conditions=new List<do_event_conditon>(){
                            new do_event_conditon(){
                                // Four loaded handlers follow, one per value of the enableprintqr
                                // dictionary key: enableprintqr-all, -qr, -print and -none. Each
                                // has one KeyValueDict condition with compare_type left at its
                                // default. all shows the QR background and the print controls, qr
                                // shows only the QR background, print shows only the controls, and
                                // none hides both. all and print turn enable on for
                                // id-ev-show-print-ui; qr and none turn it off.
                                id="s2-84d77503-1f72-40b8-bbfd-ce80f10740a9",
                                target_sysvar=condition_target_sysvar.KeyValueDict,
                                target_val="enableprintqr-all",
                                target_sysvar_param="enableprintqr",
                            }
                        },
                        events=new List<do_event_info>()
                        {
                            new do_event_info(){
                                // event_ext_name on this visible entry holds only a label text.
                                // The enable_doevent after it passes its target through
                                // val_uicode, val_text and val rather than target_uicode, unlike
                                // the enable_doevent in the reset list, so the two forms are not
                                // interchangeable.
                                id="s2-728a96be-1f83-4416-b7a8-4029a211e9df",
                                do_event=eventtype.visible,
                                space_name = "s2",
                                do_event_param=new param_info() { id="s2-b0a9db02-9d62-465d-99db-d5b8a526f855",space_name="s2",target_uicode="s2-curr_qr_printtmplt_bg,s2-curr_doprint,s2-opt-container,s2-text-printcount-1,s2-text-printcount-2", },
                                event_ext_name = "同时显示 二维码   和   打印",
                            },
                            new do_event_info(){
                                id="s2-e1b25602-3587-4018-b6ea-c89fa3e64717",
                                do_event=eventtype.enable_doevent,
                                space_name = "s2",
                                do_event_param=new param_info() { id="s2-54128878-6a8b-4a79-97df-f81101e6d61b",space_name="s2", val_text="true",val_uicode="id-ev-show-print-ui",val="enable", },
                                event_name = "允许隐藏的动作被恢复",
                            },
                        }
                    },
                    new condition_event_info()
                    {
                        id="s2-ca5cf7ef-378b-43e4-9342-c2e73e2ad11b",
                        conditions=new List<do_event_conditon>(){
                            new do_event_conditon(){
                                // QR-only mode, matched on enableprintqr-qr. It shows the QR
                                // background, hides the tip, the loading layer, the print button,
                                // the count group and the two count texts, then runs
                                // disable_do_event with val_text false for the same id that modes
                                // all and print enable.
                                id="s2-ef435e5c-f645-4404-a19f-7b4002d4aaed",
                                target_sysvar=condition_target_sysvar.KeyValueDict,
                                target_val="enableprintqr-qr",
                                target_sysvar_param="enableprintqr",
                            }
                        },
                        events=new List<do_event_info>()
                        {
                            new do_event_info(){
                                // The only element this mode makes visible is
                                // s2-curr_qr_printtmplt_bg. The print controls are hidden by the
                                // next entry, and the disable_do_event after that completes the
                                // switch.
                                id="s2-0b4857f3-4d7c-4bba-a12d-bf2ff68b8ee0",
                                do_event=eventtype.visible,
                                space_name = "s2",
                                do_event_param=new param_info() { id="s2-f9f0d9f6-a0c3-4582-b026-b65fde874ac9",space_name="s2",target_uicode="s2-curr_qr_printtmplt_bg", },
                                event_ext_name = "显示 二维码",
                            },
                            new do_event_info(){
                                id="s2-0d2c1570-220c-434d-beea-e0218054fc9a",
                                do_event=eventtype.hide,
                                space_name = "s2",
                                do_event_param=new param_info() { id="s2-5ba30dbe-848b-40ca-bb27-80b112f63c9d",space_name="s2",target_uicode="s2-img-tip-after-print,s2-loading-when-prt,s2-curr_doprint,s2-opt-container,s2-text-printcount-1,s2-text-printcount-2", },
                            },
                            new do_event_info(){
                                id="s2-fb861474-64c8-47de-8eee-2bc6ff9aa5e3",
                                do_event=eventtype.disable_do_event,
                                space_name = "s2",
                                do_event_param=new param_info() { id="s2-147963c4-428b-4e79-aadb-4a00bda809b2",space_name="s2", val_text="false",val_uicode="id-ev-show-print-ui",val="enable", },
                                event_name = "允许隐藏的动作被恢复",
                            },
                        }
                    },
                    new condition_event_info()
                    {
                        id="s2-24aae44c-5a98-4e41-86f7-e7d1ca9a0a84",
                        conditions=new List<do_event_conditon>(){
                            new do_event_conditon(){
                                // Print-only mode, matched on enableprintqr-print. It is the
                                // reverse of QR-only: the QR background is hidden, and the print
                                // button, the count group and both count texts are made visible.
                                // It ends with enable_doevent using val_text true.
                                id="s2-7b36e235-45da-4e8f-a79f-7d0d610509cb",
                                target_sysvar=condition_target_sysvar.KeyValueDict,
                                target_val="enableprintqr-print",
                                target_sysvar_param="enableprintqr",
                            }
                        },
                        events=new List<do_event_info>()
                        {
                            new do_event_info(){
                                // The hide comes first, then the visible, each a single entry with
                                // a comma-separated target. event_ext_name again carries only a
                                // label.
                                id="s2-0cae4e13-299b-4646-9068-7294fe4c9611",
                                do_event=eventtype.hide,
                                space_name = "s2",
                                do_event_param=new param_info() { id="s2-9b3a1bd6-254f-4eb7-bb84-5650ffb13ad2",space_name="s2",target_uicode="s2-curr_qr_printtmplt_bg", },
                                event_ext_name = "显示 打印",
                            },
                            new do_event_info(){
                                id="s2-24183638-61ef-43ee-91ee-fc0c36d11667",
                                do_event=eventtype.visible,
                                space_name = "s2",
                                do_event_param=new param_info() { id="s2-4d461fc5-8f07-493f-875a-d93c57e5306b",space_name="s2",target_uicode="s2-curr_doprint,s2-opt-container,s2-text-printcount-1,s2-text-printcount-2", },
                            },
                            new do_event_info(){
                                id="s2-44203d86-bffc-475b-b562-0fe744801b21",
                                do_event=eventtype.enable_doevent,
                                space_name = "s2",
                                do_event_param=new param_info() { id="s2-cead715b-72c8-4159-8464-4a8168e7b53e",space_name="s2", val_text="true",val_uicode="id-ev-show-print-ui",val="enable", },
                                event_name = "允许隐藏的动作被恢复",
                            },
                        }
                    },
                    new condition_event_info()
                    {
                        id="s2-5d86a219-be8a-47b8-b790-13a29589db9e",
                        conditions=new List<do_event_conditon>(){
                            new do_event_conditon(){
                                // Mode none, matched on enableprintqr-none. One hide covers the QR
                                // background, the tip, the loading layer, the print button, the
                                // count group and both count texts. A disable_do_event with
                                // val_text false follows, the same as in QR-only mode.
                                id="s2-547ec41e-d77e-483d-84a7-2181662bdb10",
                                target_sysvar=condition_target_sysvar.KeyValueDict,
                                target_val="enableprintqr-none",
                                target_sysvar_param="enableprintqr",
                            }
                        },
                        events=new List<do_event_info>()
                        {
                            new do_event_info(){
                                // The target list is the union of what modes qr and print hide, so
                                // no print or QR element from this group is left visible. A new
                                // control added to either mode's list should also be added here.
                                id="s2-1eeb6bf0-1673-46fb-a647-765a7393b67f",
                                do_event=eventtype.hide,
                                space_name = "s2",
                                do_event_param=new param_info() { id="s2-f136ef23-7bf1-4188-b890-03de82ce4e31",space_name="s2",target_uicode="s2-curr_qr_printtmplt_bg,s2-img-tip-after-print,s2-loading-when-prt,s2-curr_doprint,s2-opt-container,s2-text-printcount-1,s2-text-printcount-2", },
                                event_ext_name = "隐藏 二维码  和  打印",
                            },
                            new do_event_info(){
                                id="s2-3508457c-12ea-4cf4-b2b3-3bd1da362ff3",
                                do_event=eventtype.disable_do_event,
                                space_name = "s2",
                                do_event_param=new param_info() { id="s2-6bac9657-4aba-4c3f-8c80-c8c6890fbedf",space_name="s2", val_text="false",val_uicode="id-ev-show-print-ui",val="enable", },
                                event_name = "允许隐藏的动作被恢复",
                            },
                        }
                    }
                },
                space_name="s2",
                events_after_removed=new List<condition_event_info>(){
                    new condition_event_info()
                    {
                        // Runs when the page is removed. It first disables the print step ids,
                        // then makes s2-loading-when-qr visible and hides s2-curr_qr_printtmplt,
                        // the QR image the completion chain shows, so that image is hidden after
                        // removal.
                        id="s2-ea72f7b2-8be7-424f-ba6e-e2061c1b254c",
                        events=new List<do_event_info>(){
                            new do_event_info()
                            {
                                // Its target_uicode string is identical to the one the reset list
                                // passes to enable_doevent. Each enable on load therefore pairs
                                // with a disable on removal, and renaming a step id means editing
                                // both strings.
                                id="s2-7e911173-7c72-4ab9-9bf9-d79bf6557a86",
                                do_event=eventtype.disable_do_event,
                                space_name = "s2",
                                do_event_param=new param_info(){ id="s2-19ffb766-3dd9-44ed-83d9-66cc3db08cd1", space_name="s2", target_uicode="s2-id-ev-prt-1,s2-id-ev-prt-2,s2-id-ev-prt-3,s2-id-ev-prt-4,s2-id-ev-prt-5,s2-id-ev-prt-5,s2-id-ev-prt-7" }
                            },
                            new do_event_info()
                            {
                                id="s2-90aecea1-2753-4eac-98f1-27f818844cdb",
                                do_event=eventtype.visible,
                                space_name = "s2",
                                do_event_param=new param_info() {
                                    id="s2-d03ecb8e-f948-4961-ab4c-8e76bf9abf88",
                                    space_name = "s2",
                                    target_uicode="s2-loading-when-qr"
                                }
                            },
                            new do_event_info()
                            {
                                id="s2-479b8ac0-f005-4336-aba3-50fe4c7c5bcb",
                                do_event=eventtype.hide,
                                space_name = "s2",
                                do_event_param=new param_info() {
                                    id="s2-ae4879f4-92f0-4e12-b513-77cd6328e729",
                                    space_name = "s2",
                                    target_uicode="s2-curr_qr_printtmplt"
                                }
                            },
                        }
                    }
                }
            };
            // The tree is returned without being stored anywhere, so the caller owns it and each
            // call gets its own copy.
            return res;
        }
    }
}
