/*
 * Builds the declarative description of a 1920×1080 scan-to-pay screen as one nested
 * object-initializer tree: a tinted backdrop, a rounded card holding a QR image, a loading
 * indicator, an amount label, a back button and a countdown. Behaviour lives in event lists rather
 * than in code. On load the page resets the amount to "--", starts the loading layer, reveals
 * itself, then issues request-pay, and once that finishes it refreshes the amount and the QR
 * image. Elements refer to each other only through uicode strings, so renaming one silently breaks
 * every event that targets it.
 */
using Lib.Model;
using System.Collections.Generic;
using System.Windows;
using HorizontalAlignment = System.HorizontalAlignment;
using VerticalAlignment = System.VerticalAlignment;
using Stretch = System.Stretch;

namespace PhotoApp.View
{
    /// <summary>
    /// Holds no fields or state; its single method is the whole of its behaviour, so separate
    /// instances produce identical page trees.
    /// </summary>
    public class H_Page_PayMoney
    {
        /// <summary>
        /// Each call constructs a brand-new object graph from initializers and caches nothing.
        /// Callers that mutate the returned tree (visibility, text, image source) therefore never
        /// affect a later call, and two calls give two independent pages that share uicodes.
        /// </summary>
        public uiitem_base GetPage()
        {
            // The root is created with visible = false. It is shown by the reveal animation in
            // events_after_loaded, whose visible_after_event is true, and hidden again by the back
            // button's animation, whose visible_after_event is false. Its uicode "page-pay" is the
            // target of both animations, the shortcut's CustomEle condition and the curr_page_code
            // comparison, so all of these must change together.
            var page = new uiitem_base
            {
                id = "ab4df94d-b960-40e2-bcea-ea704d818c5f",
                uicode = "page-pay",
                uiname = "扫码付款",
                visible = false,
                width = 1920,
                height = 1080,
                fit_to_screen_scl = true,


                ele_childs = new List<uiitem_base>
                {
                    new uiitem_base {


                        // A full-screen pure-colour backdrop sized to the page (1920×1080,
                        // fit_to_screen_scl). It is listed before the centred container, so the
                        // payment card sits on top of it. It has no events and exists only to tint
                        // whatever lies beneath the page.
                        id = "7364dd15-a1d4-4bf1-b9c3-5aee267826a6",
                        uicode = "id-page-idx-bg-copy",


layer_type = layertype.PureColor,
stretch = Stretch.UniformToFill,
width = 1920,
height = 1080,
fit_to_screen_scl = true,
bg_color  = "153,71,71,71",


                    },
                    new uiitem_base
                    {
                        id = "847adea3-90fd-4f65-bbde-cf4b26d7eb5e",
                        uicode = "38ae9e53-d49e-4deb-a1e4-7dfc661901ed",

                        enable_viewbox_corner = true,
                        horizontalAlignment = HorizontalAlignment.Center,
                        verticalAlignment = VerticalAlignment.Center,

                        width = 1920,
                        height = 1080,


                        enable_align_correct = true,

                        ele_childs = new List<uiitem_base>
                        {
                            new uiitem_base
                            {
                                // The card is 622×942 placed at top 69, which centres it
                                // vertically: 69 + 942 + 69 = 1080. Every child below uses
                                // coordinates relative to this card, and most are centred
                                // horizontally by hand. For example, the QR image is (622 − 308) /
                                // 2 = 157 from the left, and the back button is (622 − 514) / 2 =
                                // 54. The five corner values are all 30 and are repeated on the
                                // white background layer, so that fill matches the card's rounded
                                // outline.
                                id = "1266ab6e-c8aa-4d21-bfff-add0d6979301",
                                uicode = "035de719-67f2-4f3f-949a-192a4c792b9b",
                                stretch = Stretch.UniformToFill,


                                width = 622,
                                height = 942,
                                left = 671,
                                top = 69,


                                corner = 30, corner_topLeft = 30, corner_topRight = 30, corner_bottomRight = 30, corner_bottomLeft = 30,

                                ele_childs = new List<uiitem_base>
                                {
                                    new uiitem_base
                                    {
                                        // The white fill repeats the card's full size and its
                                        // 30-unit corners. Its uicode is the base of the naming
                                        // pattern continued by the _up image above the QR area and
                                        // the _dn image inside the back button.
                                        id = "0e271b63-8826-472e-8236-c8be841390e4",
                                        uicode ="img_pay_qr_bg",
                                        layer_type = layertype.PureColor,
                                        width = 622,
                                        height = 942,


                                        corner = 30, corner_topLeft = 30, corner_topRight = 30, corner_bottomRight = 30, corner_bottomLeft = 30,
                                        bitmap_caling_mode = bitmap_caling_mode.HighQuality,

                                        bg_color = "255,255,255,255",
                                    },
                                    new uiitem_base
                                    {
                                        id = "9189a483-671d-4b5f-a249-17196c8c6e58",
                                        layer_type = layertype.Img,
                                        uicode = "img_pay_qr_bg_up",
                                        width = 515,
                                        height = 665,
                                        left = 53,
                                        top = 64,
                                        bitmap_caling_mode = bitmap_caling_mode.HighQuality,
                                        file_path = "solu_assets\\screen-hor\\img_pay_qr_bg_up.png",

                                    },
                                    new uiitem_base
                                    {
                                        id = "20d64001-6aad-4ad9-a909-823736d02630",
                                        uicode = "pay-loading",
                                        layer_type = layertype.PageLoading,
                                        width = 208,
                                        height = 208,

                                        left = 207,
                                        top = 322,
                                    },
                                    new uiitem_base
                                    {
                                        id = "bfafb3ce-006f-48f4-ba8d-7edb0924cbea",
                                        uicode = "img-qr-pay",
                                        uiname="付款码",
                                        layer_type = layertype.Img,
                                        width = 308,
                                        height = 308,
                                        left = 157,
                                        top = 272,
                                        stretch = Stretch.Fill,
                bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                
                file_path  = "cache\\\\pay-qr\\\\{mergename}.png",

                                    },
new uiitem_base
{
    id = "85fee8e8-f56c-4f9c-9ca1-c403cec10d61",
    uicode = "text-pay-money",
    uiname = "付款金额",
    layer_type = layertype.Text,
    width = 336 ,
    height = 42,
    left = 143,	 
    top = 654,
    bitmap_caling_mode = bitmap_caling_mode.HighQuality,
    enable_click = false,
    text_color = "255,138,138,138",
    file_path  = "solu_assets\\screen-hor\\bg-idx-2.jpg",
    text       = "{key:curr_pay_money}",
    text_font = "HarmonyOS Sans SC"
    
},
                                    new uiitem_base
                                    {id = "ba5f3131-0040-4ec1-82b4-157826776386",
                                        uicode = "uicode-btn-pay-back",
                                        width = 514,
                                        height = 108,
                                        left = 54, top = 780,
                                        corner = 20,corner_topLeft = 20, corner_topRight = 20, corner_bottomRight = 20, corner_bottomLeft = 20,
                                        stretch = Stretch.Fill,
                                        clip_to_bounds = false,
                                        enable_btnstyle = true,
                                        ele_childs = new List<uiitem_base>
                                        {
                                            new uiitem_base {
                                                // The button's only visual is this image, stretched
                                                // with Fill to exactly the button's 514×108 box. The
                                                // clickable area therefore coincides with the image,
                                                // and resizing the button means resizing this child
                                                // too.
                                                id = "9670fd9a-71fd-4a5d-9fee-26acf81a0658",
                                                uicode = "img_pay_qr_bg_dn",
                                                layer_type = layertype.Img, stretch = Stretch.Fill,
                                                width = 514, height = 108, file_path = "solu_assets\\screen-hor\\img_pay_qr_bg_dn.png",
                                                bg_color = "1,255,255,255"
                                            }
                                        },
                                        events_after_click = new List<condition_event_info>
                                        {
                                             new condition_event_info
                                             {
                                                 // Runs four steps in list order. It publishes
                                                 // "cancel-pay-query", then sets key pay2-done to
                                                 // "cancel", then starts the page's hide animation,
                                                 // then raises curr-page-code-change. The animation
                                                 // waits 200 ms and runs for 801 ms, so the page
                                                 // disappears roughly 1,001 ms after the click while
                                                 // the earlier steps have already fired. The return
                                                 // shortcut and external do_event_ref calls reuse
                                                 // this list by name, so any step added here also
                                                 // runs for them.
                                                 id = "8cdec3fd-8385-43b4-90a9-0b65e2382174",
                                                events = new List<do_event_info>
                                                {
                                                    new do_event_info
                                                    {
                                                        // Publishes a message named "cancel-pay-query"
                                                        // through the publish/subscribe channel before any
                                                        // state change. This list never issues any payment
                                                        // query itself; the message is only the signal that
                                                        // other listeners can react to.
                                                        do_event = eventtype.publish_subscriber,
                                                        do_event_param = new param_info{ val = "cancel-pay-query"},
                                                    },
                                                    new do_event_info
                                                    {
                                                        do_event = eventtype.keyvalue_changed,
                                                        do_event_param = new param_info{ key = "pay2-done", val = "cancel"}
                                                    },
                                                    new do_event_info
                                                    {
                                                        id = "9c9ce4a5-aa5c-4a68-9b4b-eb6ade67ccc5",
                                                        do_event = eventtype.do_animation,
                                                        do_event_param = new param_info
                                                        {
                                                            id = "96aa07ff-253c-42ec-b273-9d306d3c2eb1",
                                                            animation_type =  ShaderEffectType.Mengpai_Transition_LineReveal_Show_FromLeft,
                                                            animation_dur_millsec = 801,
                                                            target_uicode = "page-pay",
                                                            visible_after_event = false,
                                                        },
                                                        
                                                        do_event_delay = 200,
                                                    },
                                                    new do_event_info
                                                    {
                                                        id = "2bf38e39-5f5d-42c5-aa78-0becd100995f",
                                                        do_event = eventtype.event_ext,
                                                        event_ext_name = "curr-page-code-change",
                                                    }
                                                },
                                             }
                                        }
                                    },
                                    new uiitem_base
                                    {
                                        id = "e346877e-93df-4908-b0ae-4bea221c441f",
                                        layer_type = layertype.PageCountDownPath,
                                        uicode = "page-counter-pay",
                                        uiname = "倒计时",
                                        count_down_during_millsec = 60000,
                                        left = 1081,
                                        top =  116,
                                        width = 76,
                                        height = 16,
                                        ext_1 = "16",
                                        ext_2 = "2",
                                        ext_3 = "80",
                                        stretch = Stretch.UniformToFill,
                                        text = "0:M1.72972,1.68115 Q1.82857,0.964467 2.38462,0.482558 Q2.94067,0.000650406 3.65735,0.000650406 L16.0387,0.000650406 L14.3088,12.382 Q14.1852,13.0987 13.6415,13.5806 Q13.0978,14.0625 12.3811,14.0625 L0,14.0625 L1.72972,1.68115 Z M6.35109,2.3237 L5.01658,11.7147 L9.68738,11.7147 L11.0219,2.3237 L6.35109,2.3237 Z;1:M5.06652 14.3086L0.371009 14.3086L1.92794 3.23705L0.000310659 3.50889L0.371009 0.938716L7.0683 -0.000389099L5.06652 14.3086Z;2:M10.8183 2.34713L6.0981 2.34713L5.87568 4.22534L1.18017 4.22534L1.77329 -0.00062561L15.8351 -0.00062561L14.6489 8.45131L4.7883 8.45131L4.34346 11.7382L13.2649 11.7382L14.3276 10.7991L13.8581 14.0859L1.47673 14.0859Q0.760042 14.0859 0.339917 13.604Q-0.0802079 13.1221 0.018645 12.4054L0.908322 6.10355L10.2746 6.10355L10.8183 2.34713Z;3:M10.2561 7.95832L1.80413 7.95832L2.1254 5.61056L10.5773 5.61056L11.0469 2.3237L1.65585 2.3237L1.97712 0.000650406L16.0637 0.000650406L14.309 12.382Q14.2102 13.0987 13.6541 13.5806Q13.0981 14.0625 12.4061 14.0625L6.20931e-05 14.0625L0.346047 11.7147L9.71237 11.7147L10.2561 7.95832Z;4:M2.27335 0.000650406L7.66083 0.000650406L5.09066 8.89742L8.74822 8.89742L9.88503 0.91504L9.06949 0.000650406L14.7041 0.000650406L13.4437 8.89742L15.3219 8.89742L15.0007 11.2452L13.1225 11.2452L12.727 14.0625L8.03153 14.0625L8.42694 11.2452L-0.000270963 11.2452L0.321001 8.89742L2.81704 0.593768L2.27335 0.000650406Z;5:M9.68738 11.664L10.3052 7.43799L0.914181 7.43799L1.85328 0.839545L1.03775 -0.000704765L16.0387 -0.000704765L15.7174 2.27291L6.35109 2.27291L5.93097 5.09023L15.322 5.09023L14.4076 11.664L14.3088 12.3312Q14.1852 13.0479 13.6415 13.5298Q13.0978 14.0117 12.3811 14.0117L-0.000208735 14.0117L0.44463 10.7248L1.26017 11.664L9.68738 11.664Z;6:M15.5138 2.3237L6.14753 2.3237L5.77683 4.91859L15.1431 4.91859L13.8828 14.0625L1.47673 14.0625Q0.760042 14.0625 0.339917 13.5806Q-0.0802079 13.0987 0.018645 12.382L1.77329 0.000650406L15.8351 0.000650406L15.5138 2.3237ZM5.45556 7.26635L4.81301 11.7147L9.50853 11.7147L10.1264 7.26635L5.45556 7.26635Z;7:M14.0863 2.34713L7.26542 14.0859L2.59462 14.0859L9.31662 2.34713L-0.000270963 2.34713L0.345714 -0.00062561L14.4075 -0.00062561L14.0863 2.34713Z;8:M1.72972 1.70459Q1.85328 0.987905 2.40933 0.493639Q2.96538 -0.00062561 3.65735 -0.00062561L16.0634 -0.00062561L14.3088 12.4054Q14.2099 13.1221 13.6539 13.604Q13.0978 14.0859 12.3811 14.0859L-0.000208735 14.0859L1.72972 1.70459ZM6.35109 2.34713L5.88154 5.634L10.5771 5.634L11.0466 2.34713L6.35109 2.34713ZM5.56027 7.98176L5.01658 11.7382L9.7121 11.7382L10.2558 7.98176L5.56027 7.98176Z;9:M10.108 8.89742L0.741646 8.89742L1.97731 0.000650406L16.0639 0.000650406L14.3092 12.382Q14.2104 13.0987 13.6543 13.5806Q13.0983 14.0625 12.4063 14.0625L0.000248373 14.0625L0.370947 11.7147L9.71255 11.7147L10.108 8.89742ZM6.35155 2.3237L5.73372 6.54966L10.454 6.54966L11.0471 2.3237L6.35155 2.3237Z;s:M7.36479 8.05721L7.58721 6.40142L0.4698 6.40142L1.43362 0.000686646L12.8017 0.000686646L12.3322 3.06513L8.22976 3.06513L8.3039 2.37316L5.46187 2.37316L5.21474 4.02895L12.1097 4.02895L11.6155 8.77389Q11.4425 9.49058 10.8246 9.96013Q10.2068 10.4297 9.49013 10.4297L0.000248373 10.4297L0.4698 7.1181L1.18648 8.05721L7.36479 8.05721Z;",
                                        text_color = "255,255,255,255",
                                        events_after_pagetimeout = new List<condition_event_info>
                                        {
                                            new condition_event_info
                                            {
                                                // The countdown runs for count_down_during_millsec =
                                                // 60000, that is 60 seconds. When it times out this
                                                // condition block runs with no conditions attached.
                                                // The text field above holds a semicolon-separated
                                                // table of "key:geometry" entries used by the
                                                // PageCountDownPath layer, and ext_1..ext_3 are
                                                // passed to that layer as strings.
                                                id = "8fe49750-6680-49ef-94d1-d7098cc189d6",
                                                events = new List<do_event_info>
                                                {
                                                    new do_event_info
                                                    {
                                                        // On timeout this does not touch the back button.
                                                        // Instead it invokes the events_after_click lists of
                                                        // the two comma-separated uicodes in target_uicode.
                                                        // Whatever happens after the page times out is
                                                        // therefore defined by those two elements' click
                                                        // handlers, not by anything in this tree.
                                                        id = "888d2bed-322b-4f8f-80cb-e6a4b8726629",
                                                        do_event = eventtype.do_event_ref,
                                                        do_event_param = new param_info
                                                        {
                                                            id = "33d7427d-33cc-49ac-9921-fd919583f5b4",
                                                            ref_event_name = "events_after_click",
                                                            target_uicode = "ai1-page_to_print-aistyle-close,s2-ai1-page_to_print-aistyle-close"
                                                        },
                                                    }
                                                }
                                            }
                                        }
                                     }
                                 }
                             },
                         }
                     },
                 },


                    events_after_subscribe = new List<condition_event_info>
                    {
                        new condition_event_info
                        {
                            // Reacts to the subscriber message "pay-sltstyles-success" by raising
                            // the external "after-pay-success" event. This tree attaches no
                            // conditions beyond the message type, so every such message received
                            // while this page object is live leads to that event.
                            id = "ad7156df-eeaf-41e2-8f8a-cc0ec516b08e",
                            conditions = new List<do_event_conditon>
                            {
                                new do_event_conditon
                                {
                                     // The message type here must match, character for character,
                                     // the val published elsewhere under "pay-sltstyles-success";
                                     // the comparison is by string.
                                     id = "0acdcd6d-3f70-4080-a611-e58d2cfcfa45",
                                     target_cat = condition_target_cat.Subscriber,
                                     subscriber_type = "pay-sltstyles-success"
                                },
                            },
                            events = new List<do_event_info>
                            {
                                new do_event_info
                                {
                                  
                                   // Hands control to the external "after-pay-success" handler.
                                   // This page neither hides itself nor stops its loading layer
                                   // here, so that work belongs to the handler.
                                   do_event = eventtype.event_ext,
                                   event_ext_name = "after-pay-success"
                                }
                            }
                        },
                        new condition_event_info
                        {
                            id = "7ba3144e-c6bd-4ef3-9648-55d27c2eee0e",
                            name = "快捷键：返回",
                            conditions = new List<do_event_conditon>
                            {
                                new do_event_conditon
                                {
                                    // This block is the return shortcut ("快捷键：返回"). Its trigger is
                                    // the subscriber message "fastkey:page_pay_return". It also
                                    // carries three further conditions: the key-value entry
                                    // fast-key-inpage-disable is compared with "1" using Same,
                                    // curr_page_code is compared with "page-pay", and the
                                    // "page-pay" element is compared with "true". Together these
                                    // restrict the shortcut to the moment this payment page is the
                                    // one shown.
                                    id = "2f496ef8-d889-436c-ab3b-431935484545",
                                    target_cat =  condition_target_cat.Subscriber,
                                    subscriber_type = "fastkey:page_pay_return"
                                },
                                new do_event_conditon
                                {
                                    id = "e0595b25-c7e7-4843-ad3b-4ee1c28f0123",
                                    name = "快捷键模式临时是否可用",
                                    target_sysvar = condition_target_sysvar.KeyValueDict,
                                    target_sysvar_param = "fast-key-inpage-disable",
                                    target_val = "1",
                                    compare_type = comppare_type.Same,
                                },
                                new do_event_conditon
                                {
                                    id = "2fd34927-d211-4d5c-bbe8-b2e0720a5d22",
                                    name = "指定页面可见",
                                    target_sysvar = condition_target_sysvar.KeyValueDict,
                                    target_sysvar_param = "curr_page_code",
                                    target_val = "page-pay",
                                },
                                new do_event_conditon
                                {
                                    id = "7bf53356-7e28-4600-816c-ad335b0393e6",
                                    target_cat =  condition_target_cat.CustomEle,
                                    target_uicode = "page-pay",
                                    target_val = "true",
                                }
                            },
                            events = new List<do_event_info>
                            {
                                new do_event_info
                                {
                                    // First raises "fastkey-doing", which its event_name describes
                                    // as a flag that a shortcut is executing, used to prevent
                                    // repeated shortcut triggers. The next step replays the back
                                    // button's events_after_click by reference. Because of that,
                                    // the shortcut and a tap on the button follow exactly the same
                                    // cancel, hide and page-code sequence.
                                    id = "b5d9b29c-fecf-476d-98a6-1a6bc52ab377",
                                    do_event = eventtype.event_ext,
                                    event_name = "标记在执行快捷键事件，可用于防止重复性操作快捷键",
                                    event_ext_name = "fastkey-doing"
                                },
                                new do_event_info
                                {
                                  id = "55967d42-f422-454f-9d8c-523573775464",
                                  do_event_param = new param_info{ id = "67226c95-9574-4c36-a07a-148d86efa6f3", target_uicode = "uicode-btn-pay-back", ref_event_name = "events_after_click" },
                                  do_event = eventtype.do_event_ref,
                                }
                            }
                        }
                    },


events_after_loaded = new List<condition_event_info>
{
    new condition_event_info
    {
        // Load sequence, in order. It sets the socket polling value to "300" and pauses, then
        // resumes the "pay-loading" layer. It resets curr_pay_money to "--" and refreshes the
        // amount label, whose text is "{key:curr_pay_money}", so it shows "--" instead of the
        // previous order's amount. It then animates the loader, stops any animation on the QR
        // image, and reveals the page. The request for a new code starts only after the reveal
        // finishes, through events_after_done.
        id = "8b2b4f8b-efbb-45bb-a713-163e647ee263",
        events = new List<do_event_info>
        {
            new do_event_info
            {
                // Passes val "300" to the external update-socket-interval handler; its event_name
                // reads "update socket data fetch frequency". The unit and meaning of 300 are
                // decided by that handler, not here.
                id = "c3e48ea3-3c38-4e9a-8d56-aa46e2d7aea1",
                do_event = eventtype.event_ext,
                do_event_param = new param_info{ id = "f41b25d4-9266-4eb4-9661-5cb41f2e0da5", val = "300" },
                event_name = "更新socket数据获取频率",
                event_ext_name = "update-socket-interval",
            },
            new do_event_info
            {
                id = "4c0108bc-b5ff-48cb-845d-2a31037b28bf",
                do_event = eventtype.event_ext,
                is_asyn = false,
                event_ext_name = "pause-loading",
            },
            new do_event_info
            {
                id = "aabb241f-b10a-4974-94c5-fbc551aa0e50",
                do_event = eventtype.event_ext,
                is_asyn = false,
                do_event_param = new param_info{ id = "7213d700-6fdd-4f63-a9f0-a457dbace5fc", target_uicode = "pay-loading" },
                event_ext_name = "resume-loading",
            },
            new do_event_info
            {
                id = "9e66c675-be9e-4db2-9dca-eeb9602d0231",
                do_event = eventtype.keyvalue_changed,
                is_asyn = false,
                do_event_param = new param_info{ id = "16146f1d-f8fb-45e5-b16d-6ab939072262", val = "--", key = "curr_pay_money" },
                event_name = "更新付款金额",
            },
            new do_event_info
            {
                id = "2a85e322-f37f-45a3-8f20-b2e51fbe42c6",
                do_event = eventtype.text_update,
                do_event_param = new param_info{ id = "ab8dca8b-e2b8-4b47-a4de-18420d3a28c6", target_uicode = "text-pay-money" },
                event_name = "更新付款金额",
            },
            new do_event_info
            {
                id = "1d7f04fa-81b6-4388-9b4e-cdd4c38befcb",
                do_event = eventtype.do_animation,
                is_asyn = false,
                do_event_param = new param_info{ id = "7bbb57fd-cd01-4158-ba86-c4ef1e1f4687", target_uicode = "pay-loading" },
            },
            new do_event_info
            {
                id = "c82c6726-ec76-4aa9-a746-3f5c4d3ed10c",
                do_event = eventtype.stop_animation,
                is_asyn = false,
                do_event_param = new param_info{ id = "e1401f47-3204-476c-9072-bc7de62958dc", target_uicode = "img-qr-pay" },
            },
            new do_event_info
            {
                id = "268b83f6-25fd-4e07-be5e-9e57790172b7",
                do_event = eventtype.do_animation,
                do_event_param = new param_info
                {
                    id = "25b4a51f-f3dc-4260-83bd-980784da81f7",
                    visible_after_event = true,
                    target_uicode = "page-pay",
                    animation_type = ShaderEffectType.Mengpai_Transition_LineReveal_Hide_ToLeft,
                    animation_dur_millsec = 567,
                },
                do_event_delay = 100,
                events_after_done = new List<condition_event_info>
                {
                    new condition_event_info
                    {
                        // Runs once the 567 ms reveal animation, started after its 100 ms delay,
                        // has finished. Chaining through events_after_done rather than listing
                        // request-pay next keeps the payment request from starting while the page
                        // is still sliding in.
                        id = "0a7ce95b-d71e-4046-9741-91824d9f58be",
                        events = new List<do_event_info>
                        {
                            new do_event_info
                            {
                                // Requests a payment code. val_text packs five semicolon-separated
                                // parameters in the order given by name: storage path, QR display
                                // width, QR margin, background colour and foreground colour.
                                // Traced, these are the path "cache\pay-qr\{mergename}.png", width
                                // 500, margin 0, background "0,0,0,0" and foreground "255,0,0,0".
                                // val carries "{key:curr-ai-style-param-name}", so the request
                                // depends on that key-value entry already being set by an earlier
                                // page. The img-qr-pay layer's file_path uses the same {mergename}
                                // placeholder.
                                id = "4a81c6bd-4a0b-4d9c-b74a-0a62adcc65ac",
                                do_event = eventtype.event_ext,
                                event_name = "请求支付条码",
                                event_ext_name = "request-pay",
                                do_event_param = new param_info { name = "支付参数：本地存储路径；二维码显示宽度;二维码边距;背景色;前景色", val_text = "cache\\pay-qr\\{mergename}.png;500;0;0,0,0,0;255,0,0,0", val = "{key:curr-ai-style-param-name}", id = "f92d09d2-b0b4-4550-ac8f-c732a20a292f" },

events_after_done = new List<condition_event_info>
{
    new condition_event_info
    {
        // Runs after request-pay reports done. It refreshes the amount label, presumably from
        // whatever curr_pay_money holds by then (the "--" set at load is replaced only if the
        // request updated that key). It then reloads img-qr-pay from its file_path, reveals the QR
        // image, stops the loading layer that sits under it, and one second later starts a local
        // "animation_jump" on the QR image.
        id = "20753d8a-f01f-48ca-b856-8425cc6fbdad",
        events = new List<do_event_info>
        {
            new do_event_info
            {
                // This second text_update on text-pay-money is what replaces the "--" written at
                // load. Without it the label would keep showing "--" even after a new amount has
                // been stored.
                id = "2113c275-7cea-4259-ab76-c5eab94e3e2a",
                do_event = eventtype.text_update,
                do_event_param = new param_info{ id = "ecc02e8c-5682-40f8-af61-d6268536445f", target_uicode = "text-pay-money" },
                event_name = "更新付款金额",
            },

            new do_event_info
            {
                id = "03e8d165-2eeb-45bd-9ed1-5684ab22cd27",
                do_event = eventtype.update_img_source,
                is_asyn = false,
                do_event_param = new param_info{ id = "e51aed0e-e670-48d4-a77d-f30edc62f3ac", target_uicode = "img-qr-pay" },
            },
            new do_event_info
            {
                id = "ba96fec7-b512-4110-b51e-b3c8601d8b37",
                do_event = eventtype.do_animation,
                do_event_param = new param_info{ id = "52864789-7985-48d1-a2a4-93aecbfcddca", visible_after_event = true, target_uicode = "img-qr-pay", animation_type = ShaderEffectType.Mengpai_Transition_LineReveal_Hide_ToLeft },
            },
            new do_event_info
            {
                id = "0740df99-69b3-49a9-aeba-2e23e4d62aaf",
                do_event = eventtype.stop_animation,
                do_event_param = new param_info{ id = "9399b8ff-08b4-420c-863b-ae30873ccc6f", target_uicode = "pay-loading" },
            },
            new do_event_info
            {
                id = "0a77ecc7-a2f4-4cfc-9b52-2f4d710da7e4",
                do_event = eventtype.event_ext,
                do_event_param = new param_info{ id = "83b24128-86b6-497a-b7b5-092a5306dae4", target_uicode = "img-qr-pay", val = "animation_jump" },
                event_ext_name = "animation_local",
                do_event_delay = 1000
            },
            new do_event_info
            {
                id = "982b1a6d-8206-476b-b6e5-6b211d5caac6",
                do_event = eventtype.publish_subscriber,
                event_name = "延迟模拟付款成功",
                enable = false,
                do_event_delay = 2000,
                do_event_param = new param_info
                {
                    id = "1ffc8b29-7055-4496-a259-b202716df536",
                    val = "pay-sltstyles-success",
                }
            }
        }
    }
},
                            }
                        }
                    }
                }
            }
        }
    }
}
            };


            // The returned root still has visible = false. The caller must let events_after_loaded
            // run for the page to appear and for the payment request to be made; building the tree
            // alone issues no request.
            return page;
        }
    }
}
