/*
 * Builds the whole description of the print-waiting page as one nested uiitem_base tree and
 * returns it. Nothing is drawn or run here. The child elements fix the layout in a 1920 by 1080
 * space: a countdown, a QR area, a print-count row, a print button with its progress tips, the
 * result preview groups and a close button. Behaviour is stored as data too. Lists of
 * condition_event_info on the elements and on the root hold ordered do_event_info entries that
 * name other elements by uicode and other entries by string id. Those strings are the only links
 * between parts of this tree and the elements with an s2- prefix, so renaming any uicode or event
 * id means updating every string that mentions it.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using HorizontalAlignment = System.HorizontalAlignment;
using VerticalAlignment = System.VerticalAlignment;
using Stretch = System.Stretch;

namespace PhotoApp.View
{
    /// <summary>
    /// The class holds no fields, so each call of GetPage is independent of earlier calls and of
    /// any other instance.
    /// </summary>
    public class H_Page_Print
    {
        /// <summary>
        /// Builds the tree in one object initializer and returns it. It takes no input, reads no
        /// state and has no branches, so the result has the same shape and values on every call.
        /// Runtime choices, such as which enableprintqr mode applies, are not made here. They are
        /// stored as conditions inside the event lists and checked when those lists run.
        /// </summary>
        public uiitem_base GetPage()
        {
            // The root starts with visible set to false. Besides its children it carries three
            // page-level lists. events_after_subscribe reacts to subscriber messages for the two
            // hotkeys and for bg-template-size-type-v, -h and -hv. events_after_loaded resets the
            // page and shows it. events_after_removed turns the print animations off again. Each
            // size-type entry shows one of bg-phoprt-v, bg-phoprt-h or bg-phoprt-hv with a
            // do_event_delay of 1000, and in the same delay hides the other two through one comma
            // list.
            var p = new uiitem_base {
                id = "e7db6326-5bc3-4808-9af6-0cfb70e80443",
                uicode = "page_to_print", uiname = "等待打印",
                visible = false,
                fit_to_screen_scl = true,
                ele_childs = new List<uiitem_base> {
                                new uiitem_base {
                                // The first two children are full-screen backgrounds under the
                                // fixed-size stage. One is a plain bg_color fill with
                                // Stretch.Fill, the other an image with Stretch.UniformToFill and
                                // HighQuality scaling. Both set fit_to_screen_scl like the root.
                                // The third child, the stage, works differently: it is a 1920 by
                                // 1080 box centred on both axes, with enable_viewbox_corner and
                                // enable_align_correct set, so every left and top value inside it
                                // is measured in that fixed space.
                                id = "ee24d161-fea4-4649-b770-136a3a906e81",
                                uicode = "pure-mask-print",
                                layer_type = layertype.Img,
                                stretch = Stretch.Fill,
                                fit_to_screen_scl = true,
                                    bg_color = "255,227,227,227"
                                },
                                new uiitem_base
                                {
                                    id = "ae53ee3d-4978-48e8-a6b4-f590ec3890c2",
                                    uicode = "pho_mul_bg_toprint",
                                    layer_type = layertype.Img,
                                    stretch = Stretch.UniformToFill,
                                    fit_to_screen_scl = true,
                                    bitmap_caling_mode = bitmap_caling_mode.HighQuality,
                                    file_path = "solu_assets\\screen-ver\\none.png"
                                },
                                new uiitem_base
                                {
                                    id = "7feff339-eae1-4530-a95c-84acec754555",
                                    uicode = "afb41576-8650-4e65-bd71-a822841b2dce",
                                    enable_viewbox_corner = true,
                                    horizontalAlignment = HorizontalAlignment.Center,
                                    verticalAlignment = VerticalAlignment.Center,
                                    width = 1920,
                                    height = 1080,
                                    enable_align_correct = true,
                                    ele_childs = new List<uiitem_base> {
                                        new uiitem_base {
                                        // Every position below uses the stage's 1920 by 1080
                                        // coordinates. Worked example: the title image is 356 wide
                                        // at left 780, so it spans 780 to 1136 and its middle is
                                        // at 958, two units left of the stage centre at 960. The
                                        // logo sits at 30,30, in the opposite corner from the
                                        // countdown at left 1758, top 96. This inner background
                                        // has the stage's size but is shifted by one unit on each
                                        // axis, so it reaches one unit past the right and bottom
                                        // edges.
                                        id = "adb752de-b052-4681-aba1-f5995c574703",
                                        uicode = "pho_mul_bg_toprint_inner", layer_type = layertype.Img,
                                        stretch = Stretch.Fill,
                                        width = 1920, height= 1080, left= 1, top = 1,//修正上面 normal 状态下的错位
                                        file_path = "solu_assets\\screen-hor\\none.png", },
                                        new uiitem_base
                                        {
                                            id = "a6810887-0788-4e7b-a5b3-645c11ee2b56", uicode = "img-title-prt", uiname = "顶部title图片",
                                            layer_type = layertype.Img,
                                            width = 356, height = 128, left = 780, top = 40,
                                            bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                            file_path = "solu_assets\\screen-hor\\title-print.png"
                                        },
                                        new uiitem_base
                                        {
                                            id = "1926702f-5266-4f1f-9e44-9f19a8a60dc9", uicode = "img-lg-prt", uiname = "logo",
                                            layer_type = layertype.Img,
                                            width = 306, height = 63, left = 30, top = 30,
                                            bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                            file_path = "solu_assets\\screen-hor\\pepe-hor.png"
                                        },
                                        new uiitem_base {
                                            id = "0ff04852-7974-45a9-b89d-73371a9c3af6", uicode = "page-counter-prt",
                                            layer_type = layertype.PageCountDownPath, stretch = Stretch.UniformToFill,
                                            width = 76, height = 16, left = 1758, top = 96,
                                            count_down_during_millsec = 60000,
                                            text_color = "255,255,255,255",
                                            text = "0:M1.72972,1.68115 Q1.82857,0.964467 2.38462,0.482558 Q2.94067,0.000650406 3.65735,0.000650406 L16.0387,0.000650406 L14.3088,12.382 Q14.1852,13.0987 13.6415,13.5806 Q13.0978,14.0625 12.3811,14.0625 L0,14.0625 L1.72972,1.68115 Z M6.35109,2.3237 L5.01658,11.7147 L9.68738,11.7147 L11.0219,2.3237 L6.35109,2.3237 Z;1:M5.06652 14.3086L0.371009 14.3086L1.92794 3.23705L0.000310659 3.50889L0.371009 0.938716L7.0683 -0.000389099L5.06652 14.3086Z;2:M10.8183 2.34713L6.0981 2.34713L5.87568 4.22534L1.18017 4.22534L1.77329 -0.00062561L15.8351 -0.00062561L14.6489 8.45131L4.7883 8.45131L4.34346 11.7382L13.2649 11.7382L14.3276 10.7991L13.8581 14.0859L1.47673 14.0859Q0.760042 14.0859 0.339917 13.604Q-0.0802079 13.1221 0.018645 12.4054L0.908322 6.10355L10.2746 6.10355L10.8183 2.34713Z;3:M10.2561 7.95832L1.80413 7.95832L2.1254 5.61056L10.5773 5.61056L11.0469 2.3237L1.65585 2.3237L1.97712 0.000650406L16.0637 0.000650406L14.309 12.382Q14.2102 13.0987 13.6541 13.5806Q13.0981 14.0625 12.4061 14.0625L6.20931e-05 14.0625L0.346047 11.7147L9.71237 11.7147L10.2561 7.95832Z;4:M2.27335 0.000650406L7.66083 0.000650406L5.09066 8.89742L8.74822 8.89742L9.88503 0.91504L9.06949 0.000650406L14.7041 0.000650406L13.4437 8.89742L15.3219 8.89742L15.0007 11.2452L13.1225 11.2452L12.727 14.0625L8.03153 14.0625L8.42694 11.2452L-0.000270963 11.2452L0.321001 8.89742L2.81704 0.593768L2.27335 0.000650406Z;5:M9.68738 11.664L10.3052 7.43799L0.914181 7.43799L1.85328 0.839545L1.03775 -0.000704765L16.0387 -0.000704765L15.7174 2.27291L6.35109 2.27291L5.93097 5.09023L15.322 5.09023L14.4076 11.664L14.3088 12.3312Q14.1852 13.0479 13.6415 13.5298Q13.0978 14.0117 12.3811 14.0117L-0.000208735 14.0117L0.44463 10.7248L1.26017 11.664L9.68738 11.664Z;6:M15.5138 2.3237L6.14753 2.3237L5.77683 4.91859L15.1431 4.91859L13.8828 14.0625L1.47673 14.0625Q0.760042 14.0625 0.339917 13.5806Q-0.0802079 13.0987 0.018645 12.382L1.77329 0.000650406L15.8351 0.000650406L15.5138 2.3237ZM5.45556 7.26635L4.81301 11.7147L9.50853 11.7147L10.1264 7.26635L5.45556 7.26635Z;7:M14.0863 2.34713L7.26542 14.0859L2.59462 14.0859L9.31662 2.34713L-0.000270963 2.34713L0.345714 -0.00062561L14.4075 -0.00062561L14.0863 2.34713Z;8:M1.72972 1.70459Q1.85328 0.987905 2.40933 0.493639Q2.96538 -0.00062561 3.65735 -0.00062561L16.0634 -0.00062561L14.3088 12.4054Q14.2099 13.1221 13.6539 13.604Q13.0978 14.0859 12.3811 14.0859L-0.000208735 14.0859L1.72972 1.70459ZM6.35109 2.34713L5.88154 5.634L10.5771 5.634L11.0466 2.34713L6.35109 2.34713ZM5.56027 7.98176L5.01658 11.7382L9.7121 11.7382L10.2558 7.98176L5.56027 7.98176Z;9:M10.108 8.89742L0.741646 8.89742L1.97731 0.000650406L16.0639 0.000650406L14.3092 12.382Q14.2104 13.0987 13.6543 13.5806Q13.0983 14.0625 12.4063 14.0625L0.000248373 14.0625L0.370947 11.7147L9.71255 11.7147L10.108 8.89742ZM6.35155 2.3237L5.73372 6.54966L10.454 6.54966L11.0471 2.3237L6.35155 2.3237Z;s:M7.36479 8.05721L7.58721 6.40142L0.4698 6.40142L1.43362 0.000686646L12.8017 0.000686646L12.3322 3.06513L8.22976 3.06513L8.3039 2.37316L5.46187 2.37316L5.21474 4.02895L12.1097 4.02895L11.6155 8.77389Q11.4425 9.49058 10.8246 9.96013Q10.2068 10.4297 9.49013 10.4297L0.000248373 10.4297L0.4698 7.1181L1.18648 8.05721L7.36479 8.05721Z;",
                                            ext_1 = "16",ext_2 = "2",ext_3 = "80",
                                            events_after_pagetimeout = new List<condition_event_info> {
                                                new condition_event_info
                                                {
                                                // This is the entry that events_after_pagetimeout
                                                // holds for page-counter-prt, and it has no
                                                // conditions list. The counter has
                                                // count_down_during_millsec set to 60000, and the
                                                // loaded sequence targets it with
                                                // pagecountdown_start. Its layer_type is
                                                // PageCountDownPath. Its text is a
                                                // semicolon-separated table of entries keyed 0 to 9
                                                // and s, each followed by path markup. The three ext
                                                // values are left exactly as given.
                                                id = "75ff63bf-82a4-440b-96bd-0870af9c87b1",
                                                    events = new List<do_event_info>
                                                {
                                                        new do_event_info
                                                    {
                                                        // A do_event_ref entry defines no steps of its own.
                                                        // It names elements in target_uicode and, in
                                                        // ref_event_name, a list on those elements, here
                                                        // events_after_click. The target is a comma list of
                                                        // two: the close button further down and
                                                        // s2-page_to_print-real_1_close. A timeout therefore
                                                        // points at the close button's click list instead of
                                                        // copying it, so changes to what closing does belong
                                                        // in that list.
                                                        id = "07ba9c35-135e-44fd-b8dd-21d888efc0ac",
                                                        do_event = eventtype.do_event_ref,
                                                        do_event_param = new param_info {
                                                            id = "2c0b433c-f5aa-4536-9a58-df8da6305e59", target_uicode = "page_to_print-real_1_close,s2-page_to_print-real_1_close",
                                                            ref_event_name = "events_after_click" }
                                                    }
                                                }
                                                }
                                            }
                                        },
                                        // background
                                        new uiitem_base {
                                         id = "d6c0891f-1b9c-4d02-a84d-42e167c765cc", uicode = "pho_mul_bg_toprint_inner-copy-copy", uiname = "内容区mask背景",
                                            layer_type = layertype.Img,
                                            stretch = Stretch.Fill,
                                            width = 1370, height = 836, left = 278, top = 201,
                                            file_path = "solu_assets\\screen-hor\\print-inner-bg.png"
                                        },
                                        new uiitem_base {
                                            //美化打印的二维码
                                            id = "60dc9575-93e8-4f3a-8c43-43ff545c1817", uicode = "curr_qr_printtmplt_bg", uiname = "二维码背景",
                                            stretch = Stretch.Fill,
                                            width = 319, height = 341, left = 1110, top = 284,
                                            bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                            ele_childs = new List<uiitem_base>
                                            {
                                                new uiitem_base {
                                                    // The QR panel is laid out so that the loader and
                                                    // the QR image share one centre. Worked numbers: the
                                                    // QR image is 168 square at left 75, top 142, so its
                                                    // centre is at 159,226. loading-when-qr is 148
                                                    // square at left 85, top 152, so its centre is 85
                                                    // plus 74 by 152 plus 74, also 159,226. Inside the
                                                    // 319-wide panel the QR image leaves 75 on the left
                                                    // and 76 on the right. The QR element starts hidden
                                                    // and gets its picture through
                                                    // bg_img_file_type.file_qr rather than a file_path.
                                                    id = "8ec298a9-02f6-47db-b4a2-e7dc27d408c5",
                                                    uicode = "img_curr_qr_printtmplt_bg", layer_type = layertype.Img,
                                                    width = 319, height = 341,
                                                    bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                                    file_path = "solu_assets\\screen-ver-trans\\qr-bg.png",
                                                    bg_color = "255,182,182,182",
                                                },
                                                new uiitem_base {
                                                id = "d6b3aaf9-8185-4ed7-abcf-86b5e902feb8",
                                                uicode = "curr_qr_printtmplt", uiname = "二维码",
                                                layer_type = layertype.Img,
                                                visible = false,
                                                width = 168, height = 168, left = 75, top = 142,
                                                bitmap_caling_mode = bitmap_caling_mode.HighQuality,
                                                bg_img_file_type = bg_img_file_type.file_qr
                                            },
                                            new uiitem_base {
                                                id="04da64cd-6d93-4b1e-a286-ee9226826da7",
                                                uicode = "loading-when-qr", uiname = "打印中",
                                                layer_type = layertype.PageLoading,
                                                stretch = Stretch.Fill,
                                                width = 148, height = 148, left = 85, top = 152,
                                                file_path = "solu_assets\\screen-ver\\qr-bg.png"
                                            },
                                            }
                                        },
                                        new uiitem_base {
                                            id = "400f63d7-6fc4-485f-9939-c8dbadf783bc", uicode = "container-print-all", uiname = "打印操作总容器",
                                            width = 361, height = 313, left = 1090, top = 631, bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                            file_path = "solu_assets\\screen-ver-trans\\char-dyfs.png", text_color = "255,255,255,255", text = "打印份数", text_font = "HarmonyOS Sans SC", ext_2 = "text-split:2", ext_3 = "UC_Text_Split",
                                            ele_childs = new List<uiitem_base> {
                                                new uiitem_base{
                                                    // opt-container is 470 wide inside
                                                    // container-print-all, which is only 361 wide, and
                                                    // it sets clip_to_bounds to false. The print click
                                                    // fades this element out, and the loaded sequence
                                                    // brings it back together with curr_doprint and
                                                    // img-tip-before-print. Anything added to this row
                                                    // is therefore hidden and restored along with it.
                                                    id = "302bcfd1-a470-484c-9d9a-7855463b9241",
                                                    uicode = "opt-container", uiname = "加减容器", stretch = Stretch.Fill,
                                                    clip_to_bounds = false,
                                                    width = 470, height = 313,
                                                    ele_childs = new List<uiitem_base>
                                                    {
                                                        new uiitem_base{
                                                            // The count row inside opt-container lines up on one
                                                            // horizontal band. Worked numbers: the strip image
                                                            // is 357 by 82 at top 75, so it covers 75 to 157 and
                                                            // its middle is 116. The minus button, the value and
                                                            // the plus button all sit at top 88 with height 54,
                                                            // so they cover 88 to 142 and their middle is 115.
                                                            // Horizontally the minus button covers 42 to 96, the
                                                            // value 117 to 238 and the plus button 260 to 314,
                                                            // all within the strip's 0 to 357. The first item in
                                                            // this list starts hidden and repeats its parent's
                                                            // text settings.
                                                            id = "29297f42-8d3e-4a7c-8650-aec7d34efe58",
                                                            uicode = "3c33f968-d623-48fe-9420-e0e6fa21a47e", uiname = "TEST", layer_type = layertype.Img, visible = false,
                                                            width = 470, height = 313, bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                                            file_path = "solu_assets\\screen-ver-trans\\char-dyfs.png", text_color = "255,255,255,255", text = "打印份数", text_font = "HarmonyOS Sans SC"
                                                                    ,ext_2 = "text-split:2", ext_3 = "UC_Text_Split"
                                                        },
                                                        new uiitem_base{
                                                            id = "7b80c11c-467c-44d3-97f2-bc0756515b44",
                                                            uicode = "text-printcount-1", uiname = "文字：打印分数",
                                                            layer_type =  layertype.Text,
                                                            width = 172, height = 50, left = 92,  bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                                            file_path = "solu_assets\\screen-ver-trans\\char-dyfs.png", text_color = "255,255,255,255", text = "打印份数", text_font = "HarmonyOS Sans SC"
                                                                    ,ext_2 = "text-split:2", ext_3 = "UC_Text_Split"
                                                        },
                                                        new uiitem_base {
                                                            id = "cef3a652-0310-40d8-9689-2c057fa0094c", uicode = "bdde05d4-1e10-47c9-8b0f-314ba6c2c04a", uiname = "加减操作的横条背景",
                                                            layer_type =  layertype.Img, stretch = Stretch.Fill,
                                                            width = 357, height = 82, top = 75,bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                                            file_path = "solu_assets\\screen-ver-trans\\jia-jian-bg.png", text_color = "255,255,255,255", text = "打印份数", text_font = "HarmonyOS Sans SC"
                                                            ,ext_2 = "text-split:2", ext_3 = "UC_Text_Split"
                                                        },
                                                        new uiitem_base {
                                                            id = "a2048f51-4fe1-47aa-a8cf-cb7ea4e6c8dd", uicode = "curr_count_value",
                                                            layer_type =  layertype.PrintCountValue,
                                                            stretch = Stretch.Fill,
                                                            width = 121, height = 54,  left = 117, top = 88, text_size = 26, max_print_count = 1, text_color = "255,255,255,255"
                                                        },
                                                        new uiitem_base {
                                                            id = "593a9c56-f707-4d83-9c37-b6abbb94f144", uicode = "e180db5a-c459-4043-82c9-d80b4493abe5", uiname = "-",
                                                            clip_to_bounds = false,
                                                            width = 54, height = 54,  left = 42, top = 88, text_size = 26, enable_btnstyle = true, max_print_count = 1,
                                                            events_after_click = new List<condition_event_info> { new condition_event_info {
                                                             // The minus button's only click step is
                                                             // commoncount_lower, and the plus button's only step
                                                             // is commoncount_upper. Neither step names a target.
                                                             // curr_count_value is the only PrintCountValue
                                                             // element in this tree, and the loaded sequence sets
                                                             // a value of "1" through commoncount_value.
                                                             // max_print_count is 1 on six elements: the value,
                                                             // both buttons, their two images and the print
                                                             // button's image. Any change to that number has to
                                                             // be repeated across all six.
                                                             id = "50cb3981-0406-42ad-8cd8-762a85b6846c",
                                                             events = new List<do_event_info>{ new do_event_info {
                                                                 // This entry has no delay, target or follow-up list;
                                                                 // it is a bare command. Both count buttons set
                                                                 // enable_btnstyle, turn clip_to_bounds off and carry
                                                                 // text "1". Each takes its look from a single image
                                                                 // child of the same 54 by 54 size.
                                                                 id = "13ae2fa2-d17b-4434-aa24-1c77e0a33ff9",
                                                                 do_event = eventtype.commoncount_lower
                                                             }}
                                                            }},
                                                            ele_childs = new List<uiitem_base>
                                                            {
                                                                new uiitem_base {
                                                                    // corner and all four per-corner fields are set to
                                                                    // the same 16 on a 54 square, so every corner is
                                                                    // rounded alike. Changing the rounding means
                                                                    // changing all five values here and the same five on
                                                                    // the plus image.
                                                                    id = "31b5650e-1f8e-4535-8ba6-d5b9e34b35c7",
                                                                    uicode = "code-img-jian", layer_type = layertype.Img,
                                                                    width = 54, height = 54,
                                                                    corner = 16,
                                                                    corner_topLeft = 16,
                                                                    corner_topRight = 16,
                                                                    corner_bottomRight = 16,
                                                                    corner_bottomLeft = 16,
                                                                    bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                                                    text_size = 26, max_print_count = 1,
                                                                },
                                                            },
                                                            text = "1"
                                                        },new uiitem_base {
                                                            id = "de35208f-3d00-40e8-8896-6fd59afa2da7", uicode = "dad67f1e-d308-4f7e-ba41-982ec12b950b", uiname = "+",
                                                            clip_to_bounds = false,
                                                            width = 54, height = 54,  left = 260, top = 88, text_size = 26, enable_btnstyle = true, max_print_count = 1,
                                                            events_after_click = new List<condition_event_info> { new condition_event_info {
                                                             // This has the same shape as the minus button's
                                                             // click list, with commoncount_upper as its one
                                                             // step. The two buttons sit almost evenly around the
                                                             // value. The value's centre is 117 plus 60.5, which
                                                             // is 177.5. The minus button's centre is 69, 108.5
                                                             // to the left, and the plus button's centre is 287,
                                                             // 109.5 to the right.
                                                             id = "257227c8-c84c-41bc-8041-eb2bd4d24705",
                                                             events = new List<do_event_info>{ new do_event_info {
                                                                 // The step names no target, so which count it raises
                                                                 // is left to whatever handles commoncount_upper. The
                                                                 // same holds for commoncount_lower on the minus
                                                                 // button.
                                                                 id = "e26601bd-c5ba-484e-b030-9f410f135f64",
                                                                 do_event = eventtype.commoncount_upper
                                                             }}
                                                            }},
                                                            ele_childs = new List<uiitem_base>
                                                            {
                                                                new uiitem_base {
                                                                    // The plus image repeats the minus image's settings
                                                                    // exactly: 54 square, rounding 16 on every corner
                                                                    // and the same scaling mode. The two differ only in
                                                                    // uicode, so any styling change belongs in both.
                                                                    id = "4614c716-87a1-4b01-8d66-a7eb6743f2db",
                                                                    uicode = "code-img-jia", layer_type = layertype.Img,
                                                                    width = 54, height = 54,
                                                                    corner = 16,
                                                                    corner_topLeft = 16,
                                                                    corner_topRight = 16,
                                                                    corner_bottomRight = 16,
                                                                    corner_bottomLeft = 16,
                                                                    bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                                                    text_size = 26, max_print_count = 1,
                                                                },
                                                            },
                                                            text = "1"
                                                        }
                                                    }
                                                },
                                                new uiitem_base {
                                                    id = "051a7615-274a-4e58-90ef-9a9d7a441975",
                                                    uicode = "loading-when-prt", uiname = "打印中",
                                                    visible = false,
                                                    layer_type = layertype.PageLoading,
                                                    stretch = Stretch.Fill,
                                                    width = 102, height = 102, left = 127, top = 168,
                                                    file_path = "solu_assets\\screen-ver\\qr-bg.png"
                                                },
                                                new uiitem_base{
                                                    id = "06f7e6b0-51b3-4fd5-8ec3-3083936d9b7d",
                                                    uicode = "curr_doprint", uiname = "按钮：打印",
                                                    clip_to_bounds = false,
                                                    width = 260, height = 71, left = 48, top = 205,
                                                    bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                                    enable_btnstyle = true,
                                                    events_after_click = new List<condition_event_info> {
                                                        new condition_event_info
                                                            {
                                                                // The print button's click list runs in this order.
                                                                // First comes the print command with a
                                                                // do_event_delay of 500. Then come animations that
                                                                // hide curr_doprint, opt-container and
                                                                // img-tip-before-print and show loading-when-prt and
                                                                // the after-print tip. Next is id-ev-prt-5 with a
                                                                // delay of 10000, and last a conditional hand-off to
                                                                // the second screen. Five entries carry string ids
                                                                // id-ev-prt-1 to id-ev-prt-5, so the loaded and
                                                                // removed lists can turn them on and off by id. No
                                                                // list in this tree toggles the entries with
                                                                // generated ids. The print hotkey and
                                                                // id-ev-autoprint both reach this list by reference.
                                                                id = "bedf4064-cb94-4d67-8b89-ad2e706d0817",
                                                                events = new List<do_event_info>
                                                                {
                                                                    new do_event_info
                                                                        {
                                                                            // The print step has its own events_after_done list
                                                                            // for what follows the print. It holds a
                                                                            // do_event_ref to the close button, declared with
                                                                            // enable set to false, and an event_ext named
                                                                            // print-finish. The animation entries below sit
                                                                            // beside this step in the click list, not inside
                                                                            // events_after_done. They are therefore tied to the
                                                                            // click, not to the print's completion.
                                                                            id = "cb263091-48f8-4a3a-8bff-930303edc20a", do_event = eventtype.print, do_event_delay = 500,
                                                                            events_after_done = new List<condition_event_info>
                                                                            {
                                                                                new condition_event_info{
                                                                                    // This condition_event_info carries no conditions,
                                                                                    // unlike the enable-screen2 and enableprintqr
                                                                                    // entries, so nothing but the print step's
                                                                                    // after-done stage stands in front of its two steps.
                                                                                    id = "c159f1e8-2222-4302-87ff-ac425ca1ab8d",
                                                                                    events = new List<do_event_info> {
                                                                                        new do_event_info {
                                                                                        // This auto-close step is declared with enable =
                                                                                        // false, so it sits in the list switched off. An
                                                                                        // enable_doevent naming id-ev-autoclose-afterprint-2
                                                                                        // is what would turn it on. It mirrors
                                                                                        // id-ev-autoclose-afterprint in the loaded sequence,
                                                                                        // which is switched off the same way. When on, it
                                                                                        // replays the close button's click list after
                                                                                        // printing is done, and it comes before the
                                                                                        // print-finish report in list order.
                                                                                        id = "id-ev-autoclose-afterprint-2", do_event = eventtype.do_event_ref, enable = false,
                                                                                        do_event_param = new param_info {
                                                                                            id = "bb1df9ca-c94f-48bd-8bb0-322c07a770b9", target_uicode = "page_to_print-real_1_close",
                                                                                            ref_event_name = "events_after_click" }
                                                                                        },
                                                                                        new do_event_info {
                                                                                        id = "b929e698-5128-45ab-bdc8-276e3ba5fef1", do_event = eventtype.event_ext,  event_name = "上报打印完成",
                                                                                        event_ext_name = "print-finish"
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        },
                                                                        new do_event_info {
                                                                        id = "id-ev-prt-1", do_event = eventtype.do_animation, do_event_delay = 100,
                                                                            do_event_param = new param_info {
                                                                                id = "28f4c6d6-c949-44b5-af8c-3e985b9a17f7",animation_type = ShaderEffectType.Mengpai_Transition_LineReveal_Show_FromLeft,
                                                                                visible_after_event = false,
                                                                                target_uicode = "curr_doprint"
                                                                            }
                                                                        },
                                                                        new do_event_info {
                                                                        id = "a5688fb1-d6a4-48e9-b342-b0cab3308f59", do_event = eventtype.do_animation, do_event_delay = 100,
                                                                            do_event_param = new param_info {
                                                                                id = "4f8445cd-9656-4857-ad9a-126ed7c69c46",animation_type = ShaderEffectType.Mengpai_Transition_Fade_Hide,
                                                                                visible_after_event = false,
                                                                                target_uicode = "opt-container"
                                                                            }
                                                                        },
                                                                        new do_event_info {
                                                                        id = "527c1b85-4178-43b0-8fdd-88bb82a70656", do_event = eventtype.do_animation, do_event_delay = 200,
                                                                            do_event_param = new param_info {
                                                                                id = "bb1b65d5-053a-402e-acad-2fd843ed304f",animation_type = ShaderEffectType.Mengpai_Transition_Fade_Show,
                                                                                target_uicode = "loading-when-prt"
                                                                            }
                                                                        },
                                                                        new do_event_info {
                                                                        id = "id-ev-prt-2", do_event = eventtype.do_animation, do_event_delay = 100,
                                                                            do_event_param = new param_info {
                                                                                id = "76e395a2-a3d3-471b-98ac-54372664c044",animation_type = ShaderEffectType.Mengpai_Transition_LineReveal_Show_FromLeft,
                                                                                visible_after_event = false,
                                                                                target_uicode = "img-tip-before-print"
                                                                            }
                                                                        },
                                                                        new do_event_info {
                                                                        id = "id-ev-prt-3", do_event = eventtype.do_animation, do_event_delay = 400,
                                                                            do_event_param = new param_info {
                                                                                id = "3cb66ebb-c517-4763-b1f0-70bd0487f73f", animation_type = ShaderEffectType.Distortion_Pivot_Show,
                                                                                visible_after_event = true,
                                                                                target_uicode = "img-tip-after-print"
                                                                            }
                                                                        },
                                                                        new do_event_info {
                                                                        id = "id-ev-prt-4", do_event = eventtype.do_animation, do_event_delay = 500,
                                                                             do_event_param = new param_info {
                                                                                id = "a36ebc8d-9789-4037-84e0-e288765e6b6d", animation_type = ShaderEffectType.Mengpai_Transition_Fade_Show,
                                                                                visible_after_event = true,
                                                                                target_uicode = "img-tip-after-print-text"
                                                                            }
                                                                        },
                                                                        new do_event_info {
                                                                        id = "id-ev-prt-5", do_event = eventtype.do_events_without_condition_inorder, do_event_delay = 10000,
                                                                            do_event_param = new param_info {
                                                                                id = "655f8bf0-1f93-4fc4-81cb-d3814d56abd9",
                                                                                do_events = new do_event_info[]{
                                                                                    new do_event_info { do_event = eventtype.hide,
                                                                                        do_event_param = new param_info { target_uicode = "img-tip-after-print-text" }
                                                                                    },
                                                                                    new do_event_info { id = "a66c357c-6009-448a-ab74-49c83c3cf444",
                                                                                        do_event = eventtype.do_animation,
                                                                                        do_event_param = new param_info { id = "c21dbf41-e100-44f8-91e1-a79c9e24d7a5", animation_type = ShaderEffectType.Mengpai_Transition_Fade_Show,
                                                                                            visible_after_event = true,
                                                                                            target_uicode = "img-tip-after-print-text2"
                                                                                        }
                                                                                    },
                                                                                    new do_event_info {
                                                                                        id = "67c5e9f1-572c-4946-8525-92665fd24f6f",
                                                                                        do_event = eventtype.do_animation, do_event_delay = 100,
                                                                                        do_event_param = new param_info {
                                                                                            id = "5fa5de8f-4cc9-44d4-bb81-e1409289865f",animation_type = ShaderEffectType.Mengpai_Transition_Fade_Hide,
                                                                                            visible_after_event = false,
                                                                                            target_uicode = "loading-when-prt"
                                                                                        }
                                                                                    },
                                                                                }
                                                                            }
                                                                        },
                                                                        new do_event_info {
                                                                            id = "62bb799b-d098-460a-a70f-dbce9bed1e72",
                                                                            do_event_delay = 100,
                                                                            events_after_done = new List<condition_event_info> {
                                                                                        new condition_event_info {
                                                                                            // The last click step has no do_event of its own. It
                                                                                            // only sets a do_event_delay of 100 and carries a
                                                                                            // conditional follow-up. The condition reads the
                                                                                            // KeyValueDict entry enable-screen2 and compares it
                                                                                            // with the text "true". The close button ends with
                                                                                            // the same pattern.
                                                                                            id = "09da0fd7-1179-4b85-a229-960c4950c1bb",
                                                                                            name = "条件性执行：启用副屏 ",
                                                                                            conditions = new List<do_event_conditon> { new do_event_conditon {
                                                                                                // target_sysvar picks the KeyValueDict store,
                                                                                                // target_sysvar_param names the key and target_val
                                                                                                // gives the expected value. compare_type is left
                                                                                                // unset here. The hotkey check on
                                                                                                // fast-key-inpage-disable, by contrast, sets SameNot
                                                                                                // explicitly.
                                                                                                id = "7bac9527-3931-46c3-a88c-620efb644145",
                                                                                                target_sysvar = condition_target_sysvar.KeyValueDict, target_val = "true", target_sysvar_param = "enable-screen2"
                                                                                            }},
                                                                                            events = new List<do_event_info> {
                                                                                                new do_event_info {
                                                                                                    // Forwards the press by running events_after_click
                                                                                                    // of s2-curr_doprint, so that element goes through
                                                                                                    // its own print click list. Its uicode has to stay
                                                                                                    // in step with the element of that name, because
                                                                                                    // this string is the only link between them.
                                                                                                    id = "1eb371b5-c709-4db1-bcaf-f5d16768e875",
                                                                                                    do_event = eventtype.do_event_ref,
                                                                                                    do_event_param = new param_info {
                                                                                                        id = "8ff76f1b-5028-4272-8985-d14d7d5bc8f0",
                                                                                                        target_uicode = "s2-curr_doprint",
                                                                                                        ref_event_name = "events_after_click"
                                                                                                    }
                                                                                                }
                                                                                            }
                                                                                        }
                                                                                    }
                                                                        }
                                                                }
                                                            }
                                                    },
                                                    ele_childs = new List<uiitem_base> {
                                                        new uiitem_base {
                                                            // The print button's whole picture is this one
                                                            // child, sized 260 by 71 like its parent.
                                                            // effect_name packs the effect into one
                                                            // semicolon-separated string that starts with
                                                            // DropShadowEffect, in the same form as the preview
                                                            // images below. Changing the effect means editing
                                                            // that string, since there are no separate fields
                                                            // for it.
                                                            id = "8c53eea5-c277-474f-9d48-9799f9ca7afb",
                                                            uicode = "img_curr_doprint",
                                                            layer_type = layertype.Img,
                                                            width = 260, height = 71,
                                                            bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                                            text_size = 26, max_print_count = 1,
                                                            file_path = "solu_assets\\screen-ver\\img-prt.png",
                                                            effect_name = "DropShadowEffect;255,255,255,255;20;60;5;0.8"
                                                        },
                                                    }
                                                },
                                                new uiitem_base {
                                                    id = "cf44fb25-a372-4c6c-9b44-905b42b90b1a",
                                                    uicode = "img-tip-after-print",
                                                    visible = false,
                                                    clip_to_bounds = false,
                                                    width = 410, height = 52, top = 252,
                                                    re_sum_size = true,
                                                    ele_childs = new List<uiitem_base> {
                                                        new uiitem_base {
                                                            // The after-print tip is an icon plus two text lines
                                                            // placed on top of each other. Both texts are 295 by
                                                            // 31 at left 63, top 21, and the icon is 57 wide,
                                                            // which leaves a gap of 6 before the text. Because
                                                            // the two texts share one rectangle, the events show
                                                            // them one at a time. id-ev-prt-5 hides the first
                                                            // and then shows the second, and the loaded sequence
                                                            // hides both along with the parent.
                                                            id = "34c3f12d-7184-4d48-8972-0b930a9ce472",
                                                            uicode = "img-tip-after-print-bg",
                                                            layer_type = layertype.Img,
                                                            stretch = Stretch.Fill,
                                                            width = 57, height = 57,
                                                            file_path = "solu_assets\\screen-ver\\prt.png"
                                                        },
                                                        new uiitem_base{
                                                            id = "ad17f168-79d2-47cf-b38a-0da2e9e1c421",
                                                            uicode = "img-tip-after-print-text",
                                                            layer_type = layertype.Text,
                                                            width = 295, height = 31, left = 63, top = 21,
                                                            bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                                            enable_click = false,
                                                            text_color = "200,255,255,255",
                                                            text = "正在打印，请稍后......",
                                                            ext_3 = "PureText",
                                                        },
                                                        new uiitem_base {
                                                            uicode = "img-tip-after-print-text2",
                                                            layer_type = layertype.Text,
                                                            width = 295, height = 31, left = 63, top = 21,
                                                            bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                                            enable_click = false,
                                                            text_color = "200,255,255,255",
                                                            text = "打印已完成，请返回主页",
                                                            ext_3 = "PureText",
                                                        }
                                                    }
                                                },
                                            }
                                        },
                                        new uiitem_base{
                                            id = "bb89b654-2acf-42a3-80bb-a9050cd67d5a",
                                            uicode = "loading-when-aigcdoing", uiname = "ai 合成中", visible = false,
                                            layer_type = layertype.Img,
                                            width = 361, height = 313, left = 1090, top = 631,
                                        },
                                        new uiitem_base
                                        {
                                            id = "9860552f-620b-4b60-b8be-d5330d751997",
                                            uicode = "bg-phoprt-v", uiname = "旋转背景-v",
                                            visible = false,
                                            layer_type = layertype.Img,
                                            width = 670, height = 798, left = 310, top = 220,
                                            file_path = "solu_assets\\common\\bg-v-r.png",
                                        },
                                        new uiitem_base
                                        {
                                            id = "c8a82148-6c2c-4ba4-8cf4-7bd07238710e",
                                            uicode = "bg-phoprt-hv", uiname = "旋转背景-hv",
                                            visible = false,
                                            layer_type = layertype.Img,
                                            width = 670, height = 798, left = 310, top = 220,
                                            file_path = "solu_assets\\common\\bg-hv-r.png",
                                        },
                                        new uiitem_base
                                        {
                                            id = "ed5bc605-3c5a-4b32-86a4-52e4888d88a3",
                                            uicode = "bg-phoprt-h", uiname = "旋转背景-h",
                                            visible = false,
                                            layer_type = layertype.Img,
                                            width = 670, height = 798, left = 310, top = 220,
                                            file_path = "solu_assets\\common\\bg-h-r.png",
                                        },
                                        new uiitem_base
                                        {
                                            id = "6e43c199-baae-4f68-b828-d3a7de8611d5",
                                            uicode = "d3-prt-common", uiname = "3D阴影背景-通用",
                                            layer_type = layertype.Ext,
                                            width = 510, height = 638, left = 390, top = 300,
                                            ext_1 = "DropShadowEffectUwp;"
                                        },
                                        new uiitem_base
                                        {
                                            id = "ecf619bd-75f0-42b2-a908-06ea84e943ef",
                                            uicode = "container_prt_phoresult", uiname = "分组-结果图",
                                            clip_to_bounds = false,
                                            width = 510, height = 638, left = 390, top = 300,
                                            ele_childs = new List<uiitem_base>
                                            {
                                                new uiitem_base
                                                {
                                                    // The result group is 510 by 638, and its first
                                                    // child, a hidden grey card, is 550 by 678 at left
                                                    // -20, top -20. That puts 20 beyond each edge: 510
                                                    // plus 2 times 20 is 550, and 638 plus 2 times 20 is
                                                    // 678. The card is also turned by a
                                                    // render_rotate_angle of 4, and the parent sets
                                                    // clip_to_bounds to false. The three rotating
                                                    // backgrounds are 670 by 798 at 310,220, so this
                                                    // group sits 80 inside them on every side: 390 minus
                                                    // 310 is 80, and 670 minus 510 is 160, which is two
                                                    // margins of 80.
                                                    id = "7a79f80f-9ee2-4f49-b234-5cbfcb77ac56",
                                                    uicode = "bg-white-merge-result-bg",uiname = "原图背景",
                                                    visible = false,
                                                    layer_type = layertype.Img,
                                                    width = 550, height = 678, left = -20, top = -20,
                                                    corner = 14,
                                                    corner_topLeft = 14,
                                                    corner_topRight = 14,
                                                    corner_bottomRight = 14,
                                                    corner_bottomLeft = 14,
                                                    render_rotate_angle = 4,
                                                    bg_color = "255,204,204,204",
                                                    effect_name = "DropShadowEffect;255,0,0,0;10;315;8;0.3",
                                                    ext_1 = "OpacityMaskDisabled"
                                                },
                                                new uiitem_base
                                                {
                                                    id = "e658bce2-5949-4946-9d4f-3dc0bc7e14d3",
                                                    uicode = "bg-white-merge-result",uiname = "白色背景",
                                                    layer_type = layertype.Img,
                                                    width = 510, height = 638,bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                                    bg_color = "255,255,255,255",
                                                    effect_name = "DropShadowEffect;255,0,0,0;10;315;8;0.3",
                                                    ext_1 = "OpacityMaskDisabled"
                                                },
                                                new uiitem_base
                                                {
                                                    id = "b4e51b79-d62f-42a5-803f-b1ab8537f93c",
                                                    uicode = "print-curr_slt_printtmplt",uiname = "结果图预览",
                                                    layer_type = layertype.Ext,
                                                    width = 510, height = 638,bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                                    file_path = "{cache-dir-name}\\merge\\{mergename}.{key:merge-fmt-tail}",
                                                    effect_name = "DropShadowEffect;255,0,0,0;10;315;8;0.3",
                                                    ext_1 = "UC_PrintAni",
                                                    ext_2 = "{cache-dir-name}\\init\\{mergename}-1.jpg,{cache-dir-name}\\merge\\{mergename}.{key:merge-fmt-tail}"
                                                }
                                            }
                                        },
                                        new uiitem_base
                                        {
                                            id = "9c4a02f8-9c17-4b9c-a934-f1f3be706802",
                                            uicode = "container_modeback_prt_phoinit", uiname = "分组-原图-后台模式",
                                            visible = false,
                                            clip_to_bounds = false,
                                            width = 510, height = 638, left = 390, top = 300,
                                            ele_childs = new List<uiitem_base>
                                            {
                                                new uiitem_base
                                                {
                                                    // The back-mode group covers the same 510 by 638
                                                    // rectangle at 390,300 as the result group and
                                                    // starts hidden. Its layers stack a white base, a
                                                    // thumb-blur image with the init_20_ prefix, a
                                                    // second one with the result_25_ prefix, and finally
                                                    // a bg_color fill of "50,0,0,0". The paths are
                                                    // templates built from the placeholders
                                                    // {cache-dir-name} and {mergename}. The result
                                                    // preview above uses the same pair, plus
                                                    // {key:merge-fmt-tail}, and lists two such paths in
                                                    // ext_2 separated by a comma.
                                                    id = "1dc078c4-011c-44fe-82be-5311f9e04b59",
                                                    uicode = "bg-white-merge-result-back",uiname = "白色背景",
                                                    layer_type = layertype.Img,
                                                    width = 510, height = 638,bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                                    bg_color = "255,255,255,255",
                                                    effect_name = "DropShadowEffect;255,0,0,0;10;315;8;0.3",
                                                    ext_1 = "OpacityMaskDisabled"
                                                },
                                                new uiitem_base
                                                {
                                                    id = "ed86aa9e-dc95-43f8-b002-c69c14db778f",
                                                    uicode = "print-curr_slt_printtmplt-init",uiname = "原图预览",
                                                    layer_type = layertype.Img,
                                                    width = 510, height = 638,bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                                    file_path = "{cache-dir-name}\\thumb-blur\\init_20_{mergename}-1.jpg",
                                                    effect_name = "DropShadowEffect;255,0,0,0;10;315;8;0.3",
                                                },
                                                new uiitem_base
                                                {
                                                    id = "d15610f7-5e1f-4b69-9b00-7e84f75a4c11",
                                                    uicode = "print-curr_slt_printtmplt-init2", uiname = "原图预览-需要拉伸 UniformToFill，因为ai图可能与原图有少许的尺寸差异，避免盖不住原图的情况出现",
                                                    layer_type = layertype.Img,
                                                    width = 510, height = 638,
                                                    bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                                    file_path = "{cache-dir-name}\\thumb-blur\\result_25_{mergename}.jpg",
                                                },
                                                new uiitem_base{
                                                    id = "c885aa9f-210f-4b00-93b5-2f42ebf5893a",
                                                    uicode = "06fcd6d6-5831-4924-b24d-9950a3d3d8ce",
                                                    layer_type = layertype.Img,
                                                    width = 510, height = 638,
                                                    bg_color = "50,0,0,0",
                                                }
                                            }
                                        },
                                        new uiitem_base
                                        {
                                            id = "440fc0ef-23a9-4066-b0ca-bed6e378ee47",
                                            uicode = "loading-when-prt-init", uiname = "打印中",
                                            visible = false,
                                            layer_type = layertype.PageLoading,
                                            stretch = Stretch.Fill,
                                            width = 275, height = 275, left = 507, top = 478,
                                            ext_1 = "always-loading"
                                        },
                                        new uiitem_base
                                        {
                                            id="3cd61b57-4cba-4dd5-b4d6-ddfe0922cb17",
                                            uicode = "page_to_print-real_1_close", uiname = "关闭按钮",
                                            layer_type = layertype.Img,
                                            width = 76, height = 76, left = 604, top = 70,
                                            enable_btnstyle = true,
                                            file_path = "solu_assets\\screen-hor\\home.png",
                                            bg_color = "1,255,0,0",
                                            events_after_click = new List<condition_event_info> {
                                                new condition_event_info {
                                                // The close button's click list is the target that
                                                // the countdown timeout, the home hotkey and both
                                                // disabled auto-close steps reach by do_event_ref.
                                                // In order it publishes the value home, runs
                                                // reset_operate, and shows page-default. It then
                                                // hides six other pages named in one comma list,
                                                // with is_asyn false on both the show and the hide.
                                                // After a do_event_delay of 200 it fades
                                                // page_to_print out over an animation_dur_millsec of
                                                // 801, runs list_refresh, and finally hands off to
                                                // the second screen when enable-screen2 is "true".
                                                id = "5bcf6a9c-24d4-4e41-b12d-014566747279",
                                                events = new List<do_event_info> {
                                                    new do_event_info {
                                                    // publish_subscriber carries only the val home and
                                                    // names no target. The reset_operate step after it
                                                    // has no parameters at all. The visible and hide
                                                    // steps that follow set is_asyn to false, while most
                                                    // entries in this tree leave it unset.
                                                    id = "331a10a0-2c98-44a3-8cec-4c8045bd6d7a", do_event = eventtype.publish_subscriber,
                                                        do_event_param = new param_info { id = "39be089c-fb7e-49b5-a739-d7dafd8c1448", val = "home" } },
                                                    new do_event_info {
                                                    id = "94e46e87-bc23-4d7f-9232-f19dbbf731c5",
                                                        do_event = eventtype.reset_operate,},
                                                    new do_event_info {
                                                    id = "e683f81b-d809-4b44-81a9-72308646f311",
                                                        do_event = eventtype.visible, is_asyn = false,
                                                        do_event_param = new param_info { id = "bae45597-002f-4b47-8f35-8b0d67acdc6e", target_uicode = "page-default" }},
                                                    new do_event_info {
                                                    id = "2ced36fa-b034-47f7-89cb-ecd199f83b4b",
                                                        do_event = eventtype.hide, is_asyn = false,
                                                        do_event_param = new param_info { id = "8d621960-7cb1-42f4-96a4-18b6f5be6413",
                                                            target_uicode = "page_slt_printtmplat,page_slt_printtmplat-edit,page-pho-main,page-pay,ai1-page_slt_comic_style,ai1-page_slt_pho_type"
                                                            }
                                                            },
                                                        new do_event_info {
                                                            id = "8e62e16a-0bb1-45ef-b4fc-7597901df787", do_event = eventtype.do_animation, do_event_delay = 200,
                                                                do_event_param = new param_info {
                                                                id = "3443010e-7bdc-40dc-ae9c-0119c63b8d3f",animation_type = ShaderEffectType.Mengpai_Transition_Fade_Hide,
                                                                animation_dur_millsec = 801,
                                                                visible_after_event = false,
                                                                target_uicode = "page_to_print"
                                                            },
                                                            events_after_done = new List<condition_event_info>
                                                            {
                                                                new condition_event_info {
                                                                    // After the fade-out, its own after-done list runs
                                                                    // add_page on page_to_print, the same page being
                                                                    // closed. Because this sits inside the fade's
                                                                    // events_after_done and not beside it in the list,
                                                                    // it follows the animation instead of starting
                                                                    // together with it.
                                                                    id = "b4d67ace-7285-493c-b505-53c896187726",
                                                                    events = new List<do_event_info>
                                                                    {
                                                                        new do_event_info
                                                                        {
                                                                            // The only parameter is target_uicode, which is the
                                                                            // uicode of this tree's root, so the step points
                                                                            // back at the page that GetPage returns.
                                                                            id = "6018be28-1cf4-4d2e-8ae4-44b6d762464f", do_event = eventtype.add_page,
                                                                            do_event_param = new param_info
                                                                            {
                                                                                id = "f52d252a-b2cb-4693-8a92-748f52784977", target_uicode = "page_to_print",
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        },
                                                    new do_event_info { id = "a986757d-f690-4dea-9766-0c420941e323", do_event = eventtype.list_refresh },
                                                                    new do_event_info {
                                                                        id = "5fa2acb4-1b51-471c-920b-430409608758",
                                                                        do_event_delay = 100,
                                                                        events_after_done = new List<condition_event_info>
                                                                        {
                                                                            new condition_event_info
                                                                            {
                                                                            // This is the same second-screen hand-off used at
                                                                            // the end of the print click: a carrier step with a
                                                                            // do_event_delay of 100 and no do_event, whose
                                                                            // follow-up checks enable-screen2 against "true". It
                                                                            // is the last entry in the close list, after
                                                                            // list_refresh.
                                                                            id="bd2f836b-c0a9-48a8-a82c-e72bee32a178",
                                                                                name = "条件性执行：启用副屏 ",
                                                                                conditions = new List<do_event_conditon> { new do_event_conditon {
                                                                                    // This condition matches the print hand-off
                                                                                    // condition in everything except its id. Both read
                                                                                    // the key enable-screen2, so renaming that key means
                                                                                    // changing both places.
                                                                                    id = "0d8a2d9d-a688-4986-8847-d7fe87f5b35f",
                                                                                    target_sysvar = condition_target_sysvar.KeyValueDict, target_val = "true", target_sysvar_param = "enable-screen2"
                                                                                }},
                                                                                events = new List<do_event_info> {
                                                                                    new do_event_info {
                                                                                        // Runs events_after_click of
                                                                                        // s2-page_to_print-real_1_close. The countdown
                                                                                        // timeout already names that element directly in its
                                                                                        // own target list, next to this close button. A
                                                                                        // timeout therefore reaches it both through that
                                                                                        // list and through this step when enable-screen2 is
                                                                                        // "true".
                                                                                        id = "0fbc93fe-d9e3-4eb1-8ff9-cfde19bdfdee",
                                                                                        do_event = eventtype.do_event_ref,
                                                                                        do_event_param = new param_info {
                                                                                            id = "df3bbe4f-b268-47d4-99ba-783f2964258a",
                                                                                            target_uicode = "s2-page_to_print-real_1_close",
                                                                                            ref_event_name = "events_after_click"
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
                                }
                            },
                events_after_subscribe = new List<condition_event_info> {
                    new condition_event_info {
                        // The home hotkey entry lists four conditions. The first matches the
                        // subscriber message fastkey:page_prt_home. The second requires the
                        // KeyValueDict key fast-key-inpage-disable to differ from "1", through
                        // compare_type SameNot. The third requires curr_page_code to equal
                        // page_to_print, and the fourth is a CustomEle check on page_to_print with
                        // "true". The last two both point at this page, one through a stored page
                        // code and one through the element itself. The events mark fastkey-doing
                        // and then replay the close button's click list.
                        id="aa8c944e-e2b5-44fe-9ec6-99f5a0b0736b", name = "快捷键：返回首页",
                        conditions = new List<do_event_conditon> {
                            new do_event_conditon {
                                // A Subscriber condition uses target_cat instead of target_sysvar
                                // and matches on subscriber_type. The other three conditions here
                                // read values, not messages. The print hotkey repeats those three
                                // value checks word for word, so any change to when hotkeys are
                                // allowed has to be made in both entries.
                                id = "5aff8605-f6e4-4790-beda-78e47ff909c4",
                                target_cat = condition_target_cat.Subscriber,
                                subscriber_type = "fastkey:page_prt_home"
                            },
                            new do_event_conditon {
                                id = "5dc81cf9-51bb-4710-8611-8c87e3369813", name = "快捷键模式临时是否可用",
                                target_sysvar = condition_target_sysvar.KeyValueDict,
                                compare_type = comppare_type.SameNot,
                                target_val = "1",
                                target_sysvar_param = "fast-key-inpage-disable"
                            },
                            new do_event_conditon {
                                id = "c848a73f-e9b9-4eb1-b2d2-4b44d1ad7bec", name = "指定页面可见",
                                target_sysvar = condition_target_sysvar.KeyValueDict,
                                target_val = "page_to_print",
                                target_sysvar_param = "curr_page_code"
                            },
                            new do_event_conditon {
                                id = "d5393168-c115-47b9-a442-9abfa38d3038",
                                target_cat = condition_target_cat.CustomEle,
                                target_uicode = "page_to_print",
                                target_val = "true"
                            }
                        },
                        events = new List<do_event_info> {
                            new do_event_info {
                            // event_ext fastkey-doing comes first in the list, ahead of the replay
                            // of the close click. It names no target and carries no parameters.
                            id = "571bd1f8-c9a7-4ed2-a488-82fc8eeac399",
                            do_event = eventtype.event_ext, event_name = "标记在执行快捷键事件，可用于防止重复性操作快捷键",
                            event_ext_name = "fastkey-doing"},
                            new do_event_info {
                                id = "98ef4628-2150-4fe8-85fa-5f41c3ebaf16", do_event = eventtype.do_event_ref,
                                do_event_param = new param_info { id = "06a59f85-990d-419b-8c8f-bf682eae85f1", target_uicode = "page_to_print-real_1_close", ref_event_name = "events_after_click" }
                            },
                        }
                    },
                    new condition_event_info {
                        id="34385d0f-69fb-431a-8d66-667ff483aa93", name = "快捷键：打印",
                        conditions = new List<do_event_conditon> {
                            new do_event_conditon {
                                // The print hotkey uses the same subscriber, disable-flag,
                                // page-code and page-element checks as the home hotkey, with
                                // subscriber_type fastkey:page_prt_prt. It adds a fifth CustomEle
                                // check on curr_doprint with "true". That is the element
                                // id-ev-prt-1 animates with visible_after_event set to false.
                                id = "02284e46-013e-41b7-b637-8507bcaacc30",
                                target_cat = condition_target_cat.Subscriber,
                                subscriber_type = "fastkey:page_prt_prt"
                            },
                            new do_event_conditon {
                                id = "5f7c7a72-2854-47ba-96e4-576f4becc6be", name = "快捷键模式临时是否可用",
                                target_sysvar = condition_target_sysvar.KeyValueDict,
                                compare_type = comppare_type.SameNot,
                                target_val = "1",
                                target_sysvar_param = "fast-key-inpage-disable"
                            },
                            new do_event_conditon {
                                id = "9a0e7d4b-0988-4488-8c75-dc02e40952c8", name = "指定页面可见",
                                target_sysvar = condition_target_sysvar.KeyValueDict,
                                target_val = "page_to_print",
                                target_sysvar_param = "curr_page_code"
                            },
                            new do_event_conditon {
                                id = "725c5add-b32e-40a8-b11c-4dbb3e970d62",
                                target_cat = condition_target_cat.CustomEle,
                                target_uicode = "page_to_print",
                                target_val = "true"
                            },
                            new do_event_conditon {
                                id = "7834bce5-b726-4fab-9c2e-93c383a7ed13",
                                target_cat = condition_target_cat.CustomEle,
                                target_uicode = "curr_doprint",
                                target_val = "true"
                            },
                        },
                        events = new List<do_event_info> {
                            new do_event_info {
                            // Marks fastkey-doing and then replays curr_doprint's
                            // events_after_click. The hotkey therefore runs the same print list as
                            // a press on the button, including the second-screen hand-off.
                            id = "c76cfd6f-d29f-4ac0-904d-1ee0bda770da",
                            do_event = eventtype.event_ext, event_name = "标记在执行快捷键事件，可用于防止重复性操作快捷键",
                            event_ext_name = "fastkey-doing"},
                            new do_event_info {
                                id = "70369e19-9e04-4d8f-b5f5-5e46b33bf2f8", do_event = eventtype.do_event_ref,
                                do_event_param = new param_info { id = "48cd2746-d42c-4d26-81b5-337fc507bd6c", target_uicode = "curr_doprint", ref_event_name = "events_after_click" }
                            },
                        }
                    },
                    new condition_event_info {
                        id="f23ab716-c3b3-4c45-8b17-de80caa6d7b8", name = "拍照图片的后背景，比例类型：竖",
                        conditions = new List<do_event_conditon> {
                            new do_event_conditon { id="0f80efe6-5a43-40fe-ae0e-685cf1405e5e", target_cat = condition_target_cat.Subscriber, subscriber_type = "bg-template-size-type-v"}
                        },
                        events = new List<do_event_info> {
                            new do_event_info { id="75562985-bb91-4cbe-b76d-fa5a89a33f56", do_event = eventtype.visible, do_event_delay = 1000,
                                do_event_param = new param_info { id = "05c7a5cd-facf-4954-9694-ed0cef15eeae", target_uicode = "bg-phoprt-v" } },
                            new do_event_info { id="bd70a9c1-0a1a-4669-9101-025b068dba7b", do_event = eventtype.hide, do_event_delay = 1000,
                                do_event_param = new param_info { id = "dc6306a7-3fc4-4f29-89fa-050b5e48ac55", target_uicode = "bg-phoprt-h,bg-phoprt-hv," } },
                        }
                    },
                    new condition_event_info {
                        id="73471a11-f512-4672-90d4-4972ef235800", name = "拍照图片的后背景，比例类型：横",
                        conditions = new List<do_event_conditon> {
                            new do_event_conditon { id="c6887f17-3a8b-46ce-908e-edb7cf6e1521", target_cat = condition_target_cat.Subscriber, subscriber_type = "bg-template-size-type-h"}
                        },
                        events = new List<do_event_info> {
                            new do_event_info { id="86ec3164-dcad-4a5f-aa11-3f79f163b456", do_event = eventtype.visible, do_event_delay = 1000,
                                do_event_param = new param_info { id = "3d3163b7-5d8d-414b-bd39-6044ac8c78f7", target_uicode = "bg-phoprt-h" } },
                            new do_event_info { id="95109a0b-71b6-44c8-a434-eaf4e9a2820f", do_event = eventtype.hide, do_event_delay = 1000,
                                do_event_param = new param_info { id = "3ab4b751-5f36-404b-bf2e-fc450a914052", target_uicode = "bg-phoprt-hv,bg-phoprt-v," } },
                        }
                    },
                    new condition_event_info {
                        id="ce4fc27e-a3f7-408b-9e10-6ed122f6ba04", name = "拍照图片的后背景，比例类型：横竖",
                        conditions = new List<do_event_conditon> {
                            new do_event_conditon { id="12d1038e-dd44-4321-bfa6-ef67b24c8791", target_cat = condition_target_cat.Subscriber, subscriber_type = "bg-template-size-type-hv"}
                        },
                        events = new List<do_event_info> {
                            new do_event_info { id="3e107c1f-4876-46f8-b6d8-6629fa0e4327", do_event = eventtype.visible, do_event_delay = 1000,
                                do_event_param = new param_info { id = "933a0f30-a3f8-48f3-a428-f0c396c283c4", target_uicode = "bg-phoprt-hv" } },
                            new do_event_info { id="f0f81c9b-2015-4ac9-a5fb-b098fe5d60f3", do_event = eventtype.hide, do_event_delay = 1000,
                                do_event_param = new param_info { id = "ce3ad5e4-98b4-4838-8b67-d9d9f598e832", target_uicode = "bg-phoprt-h,bg-phoprt-v," } },
                        }
                    }
                },
                events_after_loaded = new List<condition_event_info> {
                        new condition_event_info
                        {
                            // The loaded list's first entry has no conditions and does the reset
                            // work in order. It runs pause_animation on everything except
                            // container_set_items, then update-socket-interval with val 1000, then
                            // pause-loading. Next come resume-loading for loading-when-qr and
                            // loading-when-prt, and stop_all_animation_and_backstate on
                            // img-tip-before-print, curr_doprint and opt-container. Those three
                            // are the elements the print click animates away. Everything after
                            // that hangs on the after-done list of the ver:block:page-print:loaded
                            // step.
                            id="567aa7a6-a51b-4cd2-8aa1-c047049153c6",
                            events = new List<do_event_info> {
                                new do_event_info {
                                    // val_text "except:container_set_items" is one string: an
                                    // except: prefix followed by a single uicode. is_asyn is false
                                    // on this step and on the four later event_ext steps, but not
                                    // on update-socket-interval.
                                    id = "e48132f8-f27b-4809-8217-839b90ba2513", event_name = "暂停所有动画",
                                    do_event = eventtype.pause_animation, is_asyn = false,
                                    do_event_param = new param_info { id = "4fedb8df-371c-4680-a007-8ca33e1f5c9a", val_text = "except:container_set_items" }
                                },
                                new do_event_info {
                                    id = "b325482a-51b4-438f-b73e-b4bcd87ec093", do_event = eventtype.event_ext,
                                    event_name = "更新socket数据获取频率", event_ext_name = "update-socket-interval",
                                    do_event_param = new param_info { id = "f1a26c2f-bbcc-46bc-b54f-1918272b9706", val = "1000" }
                                },
                                new do_event_info {
                                    id = "5194da11-fc1a-4c8a-bd19-547f89fcedd3", do_event = eventtype.event_ext, is_asyn = false,
                                    event_ext_name = "pause-loading"
                                },
                                new do_event_info {
                                    id = "721e7233-84e7-4856-a56f-b287fd1c7c03", do_event = eventtype.event_ext, is_asyn = false,
                                    event_ext_name = "resume-loading",
                                    do_event_param = new param_info { id = "aa672f60-7cff-4e94-8be1-c05d9c852bef", target_uicode = "loading-when-qr,loading-when-prt" }
                                },
                                new do_event_info {
                                    id = "956b8f4c-d67e-4458-b4fd-2c3a0586985d", do_event = eventtype.event_ext, is_asyn = false,
                                    event_ext_name = "stop_all_animation_and_backstate",
                                    do_event_param = new param_info { id = "550930f1-c0c2-4781-8162-5d97489adeb6", target_uicode = "img-tip-before-print,curr_doprint,opt-container" }
                                },
                                new do_event_info {
                                    id = "f059c82d-b80e-4c26-b189-b2c4f9be87c9", do_event = eventtype.event_ext, is_asyn = false,
                                    event_ext_name = "ver:block:page-print:loaded",
                                    events_after_done = new List<condition_event_info> {
                                        new condition_event_info {
                                            // The follow-up after ver:block:page-print:loaded
                                            // rebuilds the print state in order. It sets the count
                                            // back to "1", shows the print controls, and hides the
                                            // after-print tips and the loader. It then enables
                                            // id-ev-prt-1 to id-ev-prt-5, starts page-counter-prt,
                                            // runs the disabled auto-print, and plays the page's
                                            // show animation. The removed list disables the same
                                            // id string, so the print animations are on between a
                                            // load and the next removal.
                                            id = "40b47feb-60ad-434c-bcf1-92b2e8ff9b93",
                                            events = new List<do_event_info> {
                                                new do_event_info {
                                                    // commoncount_value with val "1" restores the print
                                                    // count on each load. Its param carries the readable
                                                    // id id-param-printcount-value-default instead of a
                                                    // generated one. The next step, id-ev-show-print-ui,
                                                    // is the one the enableprintqr branches in this same
                                                    // loaded list enable or disable, so those branches
                                                    // decide whether it runs.
                                                    id = "631cc80f-5b4a-4606-9474-88772941ec18", do_event = eventtype.commoncount_value,
                                                    do_event_param = new param_info { id = "id-param-printcount-value-default", val = "1" }
                                                },
                                                new do_event_info {
                                                    id = "id-ev-show-print-ui", do_event = eventtype.visible,
                                                    do_event_param = new param_info { id = "d0a4e632-db2f-40fb-9717-60d6ddd4f150", target_uicode = "img-tip-before-print,curr_doprint,opt-container" }
                                                },
                                                new do_event_info {
                                                    id = "5546a894-e3e9-4d4b-b73b-8f36d6613548", do_event = eventtype.hide,
                                                    do_event_param = new param_info { id = "2b43fd07-46d3-4702-8b91-ec6be433e340", target_uicode = "img-tip-after-print,img-tip-after-print-text,img-tip-after-print-text2,loading-when-prt" }
                                                },
                                                new do_event_info {
                                                    id = "1718e34e-3352-441b-b94a-cac4ce0e1514", do_event = eventtype.enable_doevent,
                                                    do_event_param = new param_info { id = "84fa7ffb-cd74-4f88-84c6-2ff4af310516",
                                                        target_uicode = "id-ev-prt-1,id-ev-prt-2,id-ev-prt-3,id-ev-prt-4,id-ev-prt-5,id-ev-prt-5,id-ev-prt-7"
                                                    }
                                                },
                                                new do_event_info {
                                                    id = "d7702f34-9faf-4542-ab98-e545119deb5c", do_event = eventtype.pagecountdown_start,
                                                    do_event_param = new param_info { id = "70c4d6d1-389a-4574-86e5-cddd34f08fee", target_uicode = "page-counter-prt" }
                                                },
                                                new do_event_info {
                                                    id = "id-ev-autoprint", do_event = eventtype.do_event_ref, do_event_delay = 1000, enable = false,
                                                    do_event_param = new param_info { id = "d96ab511-a31d-48ae-95c3-428d4fc40f05", target_uicode = "curr_doprint", ref_event_name = "events_after_click" },
                                                    events_after_done = new List<condition_event_info> {
                                                        new condition_event_info {
                                                            // id-ev-autoprint is declared with enable = false
                                                            // and a do_event_delay of 1000, and it points at
                                                            // curr_doprint's click list. Its own follow-up holds
                                                            // id-ev-autoclose-afterprint, which is also declared
                                                            // disabled. The enable_doevent target list above
                                                            // names only the id-ev-prt- entries, not these two.
                                                            id = "ef17cfa3-1d98-43ca-b27c-f8ff3397bf61",
                                                            events = new List<do_event_info> {
                                                                new do_event_info {
                                                                    // When enabled, this step points at the close
                                                                    // button's click list after the auto-print reference
                                                                    // is done. The print step's
                                                                    // id-ev-autoclose-afterprint-2 points at the same
                                                                    // target.
                                                                    id = "id-ev-autoclose-afterprint", do_event = eventtype.do_event_ref, enable = false,
                                                                    do_event_param = new param_info { id = "84a10095-f200-4361-a6da-8b79cb1ff4e0", target_uicode = "page_to_print-real_1_close", ref_event_name = "events_after_click" }
                                                                }
                                                            }
                                                        }
                                                    }
                                                },
                                                new do_event_info {
                                                    id = "4a957604-9701-4e5f-962c-7bc098f1eb04", do_event = eventtype.event_ext,
                                                    event_ext_name = "animation_local",
                                                    do_event_param = new param_info {
                                                        id = "9d64d1b5-3c7b-4790-b1c4-3d9376ffb2db", animation_type = ShaderEffectType.Mengpai_Transition_Fade_Show,
                                                        animation_dur_millsec = 801,
                                                        visible_after_event = true,
                                                        target_uicode = "page_to_print",
                                                        val = "animation_slide_fade_show_from_bottom",
                                                        animation_viewold_code = "page_loading"
                                                    },
                                                    events_after_done = new List<condition_event_info> {
                                                        new condition_event_info {
                                                            // The animation_local step plays
                                                            // Mengpai_Transition_Fade_Show on page_to_print,
                                                            // with val animation_slide_fade_show_from_bottom, a
                                                            // duration of 801 and animation_viewold_code
                                                            // page_loading. After it, this follow-up runs two
                                                            // add_page steps: one for page_slt_printtmplat-edit
                                                            // and page-pho-main-video-confirm with a
                                                            // do_event_delay of 1000, and one for page_loading
                                                            // with 500. The 801 duration matches the close
                                                            // button's fade on this same page.
                                                            id = "271263fa-aa57-4a0d-9e15-15c8ab043299",
                                                            events = new List<do_event_info> {
                                                                new do_event_info {
                                                                    // target_uicode holds two page uicodes in one comma
                                                                    // list, so both get the same add_page step and the
                                                                    // same delay. To give them different timing they
                                                                    // would have to be split into separate entries, as
                                                                    // page_loading is.
                                                                    id = "39337a45-8fa5-4739-bb2e-0b92fc3f9df7", do_event = eventtype.add_page, do_event_delay = 1000,
                                                                    do_event_param = new param_info { id = "f3b25f7a-c11d-4c25-8f2c-214c792c5fea", target_uicode = "page_slt_printtmplat-edit,page-pho-main-video-confirm" }
                                                                },
                                                                new do_event_info {
                                                                    id = "d932046b-863a-4bff-ad05-c5eff3624322", do_event = eventtype.add_page, do_event_delay = 500,
                                                                    do_event_param = new param_info { id = "d8ea3e69-898b-4432-9ef9-018ef042fc04", target_uicode = "page_loading" }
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
                        new condition_event_info
                            {
                            id="cc117d3a-31a4-4e45-a356-8581279d62aa",
                                conditions = new List<do_event_conditon> { new do_event_conditon {
                                    // The next four loaded entries act as a switch on the
                                    // KeyValueDict key enableprintqr, with one entry for each
                                    // target_val: enableprintqr-all, -qr, -print and -none. Each
                                    // branch chooses which of the QR panel and the print controls
                                    // are visible and may move them with set_item_property. It
                                    // also enables or disables id-ev-show-print-ui so that the
                                    // reset step agrees with the mode. A value other than these
                                    // four meets none of the four conditions.
                                    id = "84d77503-1f72-40b8-bbfd-ce80f10740a9",
                                    target_sysvar = condition_target_sysvar.KeyValueDict, target_val = "enableprintqr-all", target_sysvar_param = "enableprintqr"
                                }},
                                events = new List<do_event_info> {
                                    new do_event_info {
                                        // All mode shows the QR panel, the print button, the count
                                        // row and the count texts. It then calls updateui with
                                        // three comma lists that line up entry by entry.
                                        // val_uicode names curr_qr_printtmplt_bg and
                                        // container-print-all, val gives top and top, and val_text
                                        // gives 284 and 630. So the QR panel goes to top 284, its
                                        // declared value, and the print container to 630, one
                                        // above its declared 631. The last step enables
                                        // id-ev-show-print-ui through val_uicode and val_text
                                        // rather than target_uicode.
                                        id = "728a96be-1f83-4416-b7a8-4029a211e9df", event_ext_name = "同时显示 二维码   和   打印",
                                        do_event = eventtype.visible,
                                        do_event_param = new param_info { id = "b0a9db02-9d62-465d-99db-d5b8a526f855",
                                            target_uicode = "curr_qr_printtmplt_bg,curr_doprint,opt-container,text-printcount-1,text-printcount-2"
                                        }
                                    },
                                    new do_event_info {
                                        id = "3e9494ee-cecf-49df-9f9a-68d5135ff73c", event_name = "使二维码在左侧", do_event = eventtype.set_item_property,
                                        do_event_param = new param_info {id = "83a2fcc6-db1c-42bc-a296-cf58f64d9573",
                                        apiname = "updateui", val_text = "284,630", val_uicode = "curr_qr_printtmplt_bg,container-print-all", val="top,top", val_api_param = "col-col-set" }
                                    },
                                    new do_event_info {
                                        id = "e1b25602-3587-4018-b6ea-c89fa3e64717", event_name = "允许隐藏的动作被恢复", do_event = eventtype.enable_doevent,
                                        do_event_param = new param_info { id = "54128878-6a8b-4a79-97df-f81101e6d61b",
                                            val_text = "true", val_uicode = "id-ev-show-print-ui", val="enable"
                                        }
                                    }
                                }
                            },
                            new condition_event_info
                            {
                                id="ca5cf7ef-378b-43e4-9342-c2e73e2ad11b",
                                conditions = new List<do_event_conditon> { new do_event_conditon {
                                    // QR-only mode compares enableprintqr with enableprintqr-qr,
                                    // reading the same KeyValueDict source as the other three
                                    // branches. The branches appear in the order all, qr, print,
                                    // none. Since each expects a different target_val, any single
                                    // value of the key meets at most one of these equality checks.
                                    id = "ef435e5c-f645-4404-a19f-7b4002d4aaed" ,
                                    target_sysvar = condition_target_sysvar.KeyValueDict, target_val = "enableprintqr-qr", target_sysvar_param = "enableprintqr"
                                }},
                                events = new List<do_event_info> {
                                    new do_event_info {
                                        // Shows only curr_qr_printtmplt_bg, hides the print
                                        // controls, the after-print tip and loading-when-prt, and
                                        // moves the QR panel to top 440. Worked: the panel is 341
                                        // high, so it spans 440 to 781 and its middle is 610.5.
                                        // That is close to the middle, 619, of the content mask,
                                        // which covers 201 to 1037. The branch then disables
                                        // id-ev-show-print-ui, so that step is switched off in
                                        // this mode.
                                        id = "0b4857f3-4d7c-4bba-a12d-bf2ff68b8ee0", event_ext_name = "显示 二维码",
                                        do_event = eventtype.visible,
                                        do_event_param = new param_info { id = "f9f0d9f6-a0c3-4582-b026-b65fde874ac9",
                                            target_uicode = "curr_qr_printtmplt_bg"
                                        }
                                    },
                                    new do_event_info {
                                        id = "0d2c1570-220c-434d-beea-e0218054fc9a", do_event = eventtype.hide,
                                        do_event_param = new param_info {id = "5ba30dbe-848b-40ca-bb27-80b112f63c9d",
                                            target_uicode = "img-tip-after-print,loading-when-prt,curr_doprint,opt-container,text-printcount-1,text-printcount-2"
                                        }
                                    },
                                    new do_event_info {
                                        id = "ff001ef7-1d04-4158-9c01-52a50860e567", event_name = "使二维码居中", do_event = eventtype.set_item_property,
                                        do_event_param = new param_info { id = "43f8d936-60b6-4ebb-b6b8-8adbfc4551c2",
                                        apiname = "updateui", val_text = "440", val_uicode = "curr_qr_printtmplt_bg", val="top"}
                                    },
                                    new do_event_info {
                                        id = "fb861474-64c8-47de-8eee-2bc6ff9aa5e3", event_name = "允许隐藏的动作被恢复", do_event = eventtype.disable_do_event,
                                        do_event_param = new param_info { id = "147963c4-428b-4e79-aadb-4a00bda809b2",
                                            val_text = "false", val_uicode = "id-ev-show-print-ui", val="enable"
                                        }
                                    }
                                }
                            },
                            new condition_event_info
                            {
                                id="24aae44c-5a98-4e41-86f7-e7d1ca9a0a84",
                                conditions = new List<do_event_conditon> { new do_event_conditon {
                                    // Print-only mode is keyed on enableprintqr-print and is the
                                    // QR-only branch turned around: the QR panel is hidden and the
                                    // print controls are shown.
                                    id = "7b36e235-45da-4e8f-a79f-7d0d610509cb" ,
                                    target_sysvar = condition_target_sysvar.KeyValueDict, target_val = "enableprintqr-print", target_sysvar_param = "enableprintqr"
                                }},
                                events = new List<do_event_info> {
                                    new do_event_info {
                                        // Hides the QR panel, shows the print button, the count
                                        // row and the texts, and moves container-print-all to top
                                        // 460 with val_api_param col-col-set, as all mode does.
                                        // Worked: the container is 313 high, so it spans 460 to
                                        // 773 and its middle is 616.5, again near the mask's
                                        // middle at 619. Its last step enables id-ev-show-print-ui
                                        // with eventtype.enable_doevent and val_text "true". The
                                        // QR-only and none branches use the opposite, a disable.
                                        id = "0cae4e13-299b-4646-9068-7294fe4c9611", event_ext_name = "显示 打印",
                                        do_event = eventtype.hide,
                                        do_event_param = new param_info { id = "9b3a1bd6-254f-4eb7-bb84-5650ffb13ad2",
                                            target_uicode = "curr_qr_printtmplt_bg"
                                        }
                                    },
                                    new do_event_info {
                                        id = "24183638-61ef-43ee-91ee-fc0c36d11667",
                                        do_event = eventtype.visible,
                                        do_event_param = new param_info {id = "4d461fc5-8f07-493f-875a-d93c57e5306b",
                                            target_uicode = "curr_doprint,opt-container,text-printcount-1,text-printcount-2"
                                        }
                                    },
                                    new do_event_info {
                                        id = "e689fde1-0679-4bae-8251-e62759f824bb", event_name = "使打印居中", do_event = eventtype.set_item_property,
                                        do_event_param = new param_info { id = "ee91e116-83e0-4572-867d-67281104d662",
                                        apiname = "updateui", val_text = "460", val_uicode = "container-print-all", val="top", val_api_param = "col-col-set"}
                                    },
                                    new do_event_info {
                                        id = "44203d86-bffc-475b-b562-0fe744801b21", event_name = "允许隐藏的动作被恢复", do_event = eventtype.enable_doevent,
                                        do_event_param = new param_info { id = "cead715b-72c8-4159-8464-4a8168e7b53e",
                                            val_text = "true", val_uicode = "id-ev-show-print-ui", val="enable"
                                        }
                                    }
                                }
                            },
                            new condition_event_info
                            {
                                id="5d86a219-be8a-47b8-b790-13a29589db9e",
                                conditions = new List<do_event_conditon> { new do_event_conditon {
                                    // None mode is keyed on enableprintqr-none. It moves nothing
                                    // and shows nothing; it only hides elements and switches a
                                    // step off.
                                    id = "547ec41e-d77e-483d-84a7-2181662bdb10" ,
                                    target_sysvar = condition_target_sysvar.KeyValueDict, target_val = "enableprintqr-none", target_sysvar_param = "enableprintqr"
                                }},
                                events = new List<do_event_info> {
                                    new do_event_info {
                                        // Hides the QR panel and every print control in one comma
                                        // list: the list the QR-only branch hides, plus
                                        // curr_qr_printtmplt_bg. It then disables
                                        // id-ev-show-print-ui, so the loaded reset does not show
                                        // them again.
                                        id = "1eeb6bf0-1673-46fb-a647-765a7393b67f", event_ext_name = "隐藏 二维码  和  打印", do_event = eventtype.hide,
                                        do_event_param = new param_info { id = "f136ef23-7bf1-4188-b890-03de82ce4e31",
                                            target_uicode = "curr_qr_printtmplt_bg,img-tip-after-print,loading-when-prt,curr_doprint,opt-container,text-printcount-1,text-printcount-2"
                                        }
                                    },
                                    new do_event_info {
                                        id = "3508457c-12ea-4cf4-b2b3-3bd1da362ff3", event_name = "允许隐藏的动作被恢复", do_event = eventtype.disable_do_event,
                                        do_event_param = new param_info { id = "6bac9657-4aba-4c3f-8c80-c8c6890fbedf",
                                            val_text = "false", val_uicode = "id-ev-show-print-ui", val="enable"
                                        }
                                    }
                                }
                            }
                        },
                        events_after_removed = new List<condition_event_info> {
                            new condition_event_info
                            {
                                // events_after_removed has one entry with no conditions that
                                // undoes load-time state. It disables id-ev-prt-1 to id-ev-prt-5
                                // with the same target string the loaded list enables, shows
                                // loading-when-qr and hides curr_qr_printtmplt. The QR image goes
                                // back to its declared hidden state, and the loader sits centred
                                // on the same slot.
                                id="ea72f7b2-8be7-424f-ba6e-e2061c1b254c",
                                events = new List<do_event_info> {
                                    new do_event_info {
                                        // This step passes its id list in target_uicode, while the
                                        // enableprintqr branches pass id-ev-show-print-ui through
                                        // val_uicode. Both forms appear with enable_doevent and
                                        // disable_do_event in this tree, so a new toggle should
                                        // follow the form of the entry it pairs with.
                                        id = "7e911173-7c72-4ab9-9bf9-d79bf6557a86", do_event = eventtype.disable_do_event,
                                        do_event_param = new param_info { id = "19ffb766-3dd9-44ed-83d9-66cc3db08cd1",
                                                    target_uicode = "id-ev-prt-1,id-ev-prt-2,id-ev-prt-3,id-ev-prt-4,id-ev-prt-5,id-ev-prt-5,id-ev-prt-7"
                                                }
                                    },
                                    new do_event_info {
                                        id = "90aecea1-2753-4eac-98f1-27f818844cdb", do_event = eventtype.visible,
                                        do_event_param = new param_info { id = "d03ecb8e-f948-4961-ab4c-8e76bf9abf88",
                                                    target_uicode = "loading-when-qr"
                                                }
                                    },
                                    new do_event_info {
                                        id = "479b8ac0-f005-4336-aba3-50fe4c7c5bcb", do_event = eventtype.hide,
                                        do_event_param = new param_info { id = "ae4879f4-92f0-4e12-b513-77cd6328e729",
                                                    target_uicode = "curr_qr_printtmplt"
                                                }
                                    },
                                }
                            }
                        }
            };
            // Returns the finished tree. Each call builds new lists and elements with new, so a
            // caller that changes the returned objects does not affect later calls.
            return p;
        }
    }
}
