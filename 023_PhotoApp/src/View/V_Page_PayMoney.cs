/*
 * Builds, in one nested object initializer, a full-screen payment page: a tinted backdrop, a
 * rounded card holding a QR image, a loading indicator, an amount text and a back button, plus a
 * 60-second countdown. Elements find each other only through uicode strings such as "page-pay",
 * "img-qr-pay", "pay-loading", "text-pay-money" and "uicode-btn-pay-back", so renaming one means
 * updating every event that targets it. On load the page resets the amount, slides itself in and
 * then fires a "request-pay" extension event, whose completion refreshes the amount and the QR
 * image. Leaving goes through the back button's click list, which a shortcut subscription reuses
 * by reference.
 */
namespace PhotoApp.View
{
    using System.Collections.Generic;
    using HorizontalAlignment = System.HorizontalAlignment;
    using VerticalAlignment = System.VerticalAlignment;
    using Stretch = System.Stretch;

    /// <summary>
    /// Holds no fields or state. Its only member builds and returns the page description, so the
    /// class needs no setup before use.
    /// </summary>
    public class V_Page_PayMoney
    {
        /// <summary>
        /// Each call runs the whole initializer again and returns new objects. Changing the
        /// returned tree therefore has no effect on what later calls produce.
        /// </summary>
        public uiitem_base GetPage()
        {
            // The root uses uicode "page-pay" as its handle. Both slide animations target it, the
            // shortcut checks it through "curr_page_code" and a CustomEle condition, and the back
            // button hides it. It starts with visible=false, and only the load sequence's
            // slide-in, with visible_after_event=true, makes it visible. The 1080×1920 size is the
            // canvas that the left and top values further down are measured against.
            uiitem_base page = new uiitem_base()
            {
                id = "29fe9e2f-9ef4-49f7-809e-65f6ea5d595a",    //["local_name":"付款页面","local_desc":"付款页面"]
                uicode = "page-pay",
                uiname = "扫码付款",
                visible = false,
                width = 1080,
                height = 1920,
                fit_to_screen_scl = true,

                ele_childs = new List<uiitem_base>()
                {
                    new uiitem_base()
                    {
                        // This backdrop is sized to the full 1080×1920 canvas and has no
                        // file_path, so only its bg_color fills it. The colour strings in this
                        // tree share a four-part comma format. Here the first part is 153, while
                        // the opaque white card fill further down uses 255,255,255,255.
                        id="431a22d6-dbc4-432e-b3cc-e9a0ff24dac0",
                        uicode="id-page-idx-bg-copy",
                        layer_type=layertype.Img,
                        stretch=Stretch.UniformToFill,
                        width=1080,
                        height=1920,
                        fit_to_screen_scl=true,
                        bg_color="153,71,71,71"
                    },
                    new uiitem_base()
                    {
                        id="a8747828-c90b-4133-9255-f30aa9d2b25d",
                        uicode="9a24bdf3-3f8d-41ae-956c-bea6241a6e50",
                        enable_viewbox_corner=true,

                        horizontalAlignment=HorizontalAlignment.Center,
                        verticalAlignment=VerticalAlignment.Center,
                        width=1080,
                        height=1920,
                        enable_align_correct=true,
                        ele_childs=new List<uiitem_base>()
                        {
                            new uiitem_base()
                            {
                                // This card sits at left 233, top 442 on the canvas. Its right
                                // edge is at 233+622=855, which leaves 225 units to the right, and
                                // its bottom edge is at 442+942=1384. The radius 30 is set in
                                // corner and in all four per-corner fields, both here and on the
                                // white fill child, so changing the rounding means editing ten
                                // values to keep them matching. Child left and top values are
                                // measured from this card's origin.
                                id="d4692b96-6def-4090-88c9-2fa25d20aed6",
                                uicode="636f6488-0862-425c-acd7-b9df128fdd5d",
                                stretch=Stretch.UniformToFill,
                                width=622,
                                height=942,
                                left=233,
                                top=442,
                                corner=30,
                                corner_topLeft=30,
                                corner_topRight=30,
                                corner_bottomRight=30,
                                corner_bottomLeft=30,
                                ele_childs= new List<uiitem_base>()
                                {
                                    new uiitem_base()
                                    {
                                        // The card's children are laid out around its 622 width.
                                        // The QR image gives 157+308+157=622, the loading
                                        // indicator 207+208+207=622, the amount text
                                        // 143+336+143=622 and the back button 54+514+54=622. The
                                        // QR image and the indicator share a vertical centre at
                                        // 272+154 and 322+104, both 426, so the indicator sits
                                        // over the QR area. The button runs from 780 to 888,
                                        // inside the card's 942 height. The QR image's file_path
                                        // holds a {mergename} placeholder, and the amount text
                                        // shows "{key:curr_pay_money}".
                                        id="067a68d9-4b82-4628-b4e4-185efe234569",
                                        uicode="img_pay_qr_bg",
                                        layer_type=layertype.Img,
                                        width=622,
                                        height=942,
                                        corner=30,
                                        corner_topLeft=30,
                                        corner_topRight=30,
                                        corner_bottomRight=30,
                                        corner_bottomLeft=30,
                                        bitmap_caling_mode=bitmap_caling_mode.HighQuality,
                                        bg_color="255,255,255,255",
                                    },
                                    new uiitem_base()
                                    {
                                        id="253d0c32-a342-4279-8051-b2d6038c1b15",
                                        uicode="img_pay_qr_bg_up",
                                        layer_type=layertype.Img,
                                        width=515,
                                        height=665,
                                        left=53,
                                        top=64,
                                        bitmap_caling_mode=bitmap_caling_mode.HighQuality,
                                        file_path=@"solu_assets\screen-ver\img_pay_qr_bg_up.png",
                                    },
                                    new uiitem_base()
                                    {
                                        id="0c9e04e0-3d47-4689-be60-fb3bab0c3781",
                                        uicode="pay-loading",
                                        layer_type=layertype.PageLoading,
                                        width=208,
                                        height=208,
                                        left=207,
                                        top=322,
                                    },
                                    new uiitem_base()
                                    {
                                        id="8ed651d9-731f-4930-a203-648b731538f3",
                                        uicode="img-qr-pay",
                                        uiname="付款码",
                                        layer_type=layertype.Img,
                                        stretch=Stretch.Fill,
                                        width=308,
                                        height=308,
                                        left=157,
                                        top=272,
                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,
                                        file_path=@"cache\\pay-qr\\{mergename}.png",
                                    },
                                    new uiitem_base()
                                    {
                                        id="d3c453bd-1fb7-4969-9e82-4853a53e1af8",
                                        uicode="text-pay-money",
                                        uiname="付款金额",
                                        layer_type=layertype.Text,

                                        width=336,
                                        height=42,
                                        left=143,
                                        top=654,
                                        bitmap_caling_mode=bitmap_caling_mode.HighQuality,
                                        enable_click=false,
                                        file_path=@"solu_assets\screen-ver\bg-idx-2.jpg",
                                        text_color="255,138,138,138",
                                        text="{key:curr_pay_money}",
                                        text_font="HarmonyOS Sans SC",
                                    },
                                    new uiitem_base()
                                    {
                                        id="ba5f3131-0040-4ec1-82b4-157826776386",
                                        uicode="uicode-btn-pay-back",
                                        stretch=Stretch.Fill,
                                        clip_to_bounds=false,
                                        width=514,
                                        height=108,
                                        left=54,
                                        top=780,
                                        corner=20,
                                        corner_topLeft=20,
                                        corner_topRight=20,
                                        corner_bottomRight=20,
                                        corner_bottomLeft=20,
                                        enable_btnstyle=true,
                                        events_after_click=new List<condition_event_info>()
                                        {
                                            new condition_event_info()
                                            {
                                                // The back button runs these steps in order. It
                                                // publishes "cancel-pay-query" and sets key
                                                // "pay2-done" to "cancel". After 200 ms it plays an
                                                // 801 ms slide on "page-pay" that ends with visible
                                                // false, and then it fires "curr-page-code-change".
                                                // The list has no conditions, so every click runs
                                                // all four steps. The shortcut handler calls this
                                                // same list through do_event_ref, so any edit here
                                                // changes both paths.
                                                id="8cdec3fd-8385-43b4-90a9-0b65e2382174",
                                                events=new List<do_event_info>()
                                                {
                                                    new do_event_info(){
                                                        // publish_subscriber reads only val as the message
                                                        // name. The keyvalue_changed step after it needs
                                                        // both key and val.
                                                        do_event = eventtype.publish_subscriber,
                                                        do_event_param = new param_info(){
                                                            val = "cancel-pay-query",
                                                        }
                                                    },
                                                    new do_event_info(){
                                                        do_event = eventtype.keyvalue_changed,
                                                        do_event_param = new param_info(){
                                                            key = "pay2-done",
                                                            val = "cancel"
                                                        }
                                                    },
                                                    new do_event_info(){
                                                        id = "6aa44de3-4788-4cbc-8e7b-84ef708166ef",
                                                        do_event = eventtype.do_animation,
                                                        do_event_param = new param_info()
                                                        {
                                                            id = "e3900b1e-9a71-414e-bd4b-045610f54e8e",
                                                            animation_type = ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromRight,
                                                            animation_dur_millsec = 801,
                                                            target_uicode = "page-pay",
                                                            visible_after_event = false,
                                                        },
                                                        do_event_delay = 200,
                                                    },
                                                    new do_event_info(){
                                                        id = "2bf38e39-5f5d-42c5-aa78-0becd100995f",
                                                        do_event = eventtype.event_ext,
                                                        event_ext_name = "curr-page-code-change",
                                                    },
                                                }

                                            },
                                        },
                                        ele_childs = new List<uiitem_base>()
                                        {
                                            new uiitem_base()
                                            {
                                                // This image is the button's face and is exactly the
                                                // button's 514×108 size. Stretch.Fill scales the
                                                // picture to that box whatever its own proportions
                                                // are. Its bg_color has 1 as the first part, unlike
                                                // the 255 used on the card fill.
                                                id="6656729f-7dfd-47c9-b291-25c545df2919",
                                                uicode="img_pay_qr_bg_dn",
                                                layer_type=layertype.Img,
                                                stretch=Stretch.Fill,
                                                width=514,
                                                height=108,
                                                file_path=@"solu_assets\screen-ver\img_pay_qr_bg_dn.png",
                                                bg_color="1,255,255,255",
                                            },
                                        }
                                    }
                                }
                            },
                            new uiitem_base()
                            {
                                id="7f3c8f4a-3cb6-433e-ab90-34c52f95db6a",
                                uicode="page-counter-pay",
                                uiname="倒计时",
                                layer_type=layertype.PageCountDownPath,
                                stretch=Stretch.UniformToFill,
                                width=76,
                                height=16,
                                left=1081,
                                top=116,
                                count_down_during_millsec=60000,
                                text_color="255,255,255,255",
                                text=@"0:M1.72972,1.68115 Q1.82857,0.964467 2.38462,0.482558 Q2.94067,0.000650406 3.65735,0.000650406 L16.0387,0.000650406 L14.3088,12.382 Q14.1852,13.0987 13.6415,13.5806 Q13.0978,14.0625 12.3811,14.0625 L0,14.0625 L1.72972,1.68115 Z M6.35109,2.3237 L5.01658,11.7147 L9.68738,11.7147 L11.0219,2.3237 L6.35109,2.3237 Z;1:M5.06652 14.3086L0.371009 14.3086L1.92794 3.23705L0.000310659 3.50889L0.371009 0.938716L7.0683 -0.000389099L5.06652 14.3086Z;2:M10.8183 2.34713L6.0981 2.34713L5.87568 4.22534L1.18017 4.22534L1.77329 -0.00062561L15.8351 -0.00062561L14.6489 8.45131L4.7883 8.45131L4.34346 11.7382L13.2649 11.7382L14.3276 10.7991L13.8581 14.0859L1.47673 14.0859Q0.760042 14.0859 0.339917 13.604Q-0.0802079 13.1221 0.018645 12.4054L0.908322 6.10355L10.2746 6.10355L10.8183 2.34713Z;3:M10.2561 7.95832L1.80413 7.95832L2.1254 5.61056L10.5773 5.61056L11.0469 2.3237L1.65585 2.3237L1.97712 0.000650406L16.0637 0.000650406L14.309 12.382Q14.2102 13.0987 13.6541 13.5806Q13.0981 14.0625 12.4061 14.0625L6.20931e-05 14.0625L0.346047 11.7147L9.71237 11.7147L10.2561 7.95832Z;4:M2.27335 0.000650406L7.66083 0.000650406L5.09066 8.89742L8.74822 8.89742L9.88503 0.91504L9.06949 0.000650406L14.7041 0.000650406L13.4437 8.89742L15.3219 8.89742L15.0007 11.2452L13.1225 11.2452L12.727 14.0625L8.03153 14.0625L8.42694 11.2452L-0.000270963 11.2452L0.321001 8.89742L2.81704 0.593768L2.27335 0.000650406Z;5:M9.68738 11.664L10.3052 7.43799L0.914181 7.43799L1.85328 0.839545L1.03775 -0.000704765L16.0387 -0.000704765L15.7174 2.27291L6.35109 2.27291L5.93097 5.09023L15.322 5.09023L14.4076 11.664L14.3088 12.3312Q14.1852 13.0479 13.6415 13.5298Q13.0978 14.0117 12.3811 14.0117L-0.000208735 14.0117L0.44463 10.7248L1.26017 11.664L9.68738 11.664Z;6:M15.5138 2.3237L6.14753 2.3237L5.77683 4.91859L15.1431 4.91859L13.8828 14.0625L1.47673 14.0625Q0.760042 14.0625 0.339917 13.5806Q-0.0802079 13.0987 0.018645 12.382L1.77329 0.000650406L15.8351 0.000650406L15.5138 2.3237ZM5.45556 7.26635L4.81301 11.7147L9.50853 11.7147L10.1264 7.26635L5.45556 7.26635Z;7:M14.0863 2.34713L7.26542 14.0859L2.59462 14.0859L9.31662 2.34713L-0.000270963 2.34713L0.345714 -0.00062561L14.4075 -0.00062561L14.0863 2.34713Z;8:M1.72972 1.70459Q1.85328 0.987905 2.40933 0.493639Q2.96538 -0.00062561 3.65735 -0.00062561L16.0634 -0.00062561L14.3088 12.4054Q14.2099 13.1221 13.6539 13.604Q13.0978 14.0859 12.3811 14.0859L-0.000208735 14.0859L1.72972 1.70459ZM6.35109 2.34713L5.88154 5.634L10.5771 5.634L11.0466 2.34713L6.35109 2.34713ZM5.56027 7.98176L5.01658 11.7382L9.7121 11.7382L10.2558 7.98176L5.56027 7.98176Z;9:M10.108 8.89742L0.741646 8.89742L1.97731 0.000650406L16.0639 0.000650406L14.3092 12.382Q14.2104 13.0987 13.6543 13.5806Q13.0983 14.0625 12.4063 14.0625L0.000248373 14.0625L0.370947 11.7147L9.71255 11.7147L10.108 8.89742ZM6.35155 2.3237L5.73372 6.54966L10.454 6.54966L11.0471 2.3237L6.35155 2.3237Z;s:M7.36479 8.05721L7.58721 6.40142L0.4698 6.40142L1.43362 0.000686646L12.8017 0.000686646L12.3322 3.06513L8.22976 3.06513L8.3039 2.37316L5.46187 2.37316L5.21474 4.02895L12.1097 4.02895L11.6155 8.77389Q11.4425 9.49058 10.8246 9.96013Q10.2068 10.4297 9.49013 10.4297L0.000248373 10.4297L0.4698 7.1181L1.18648 8.05721L7.36479 8.05721Z;",
                                events_after_pagetimeout=new List<condition_event_info>()
                                {
                                    new condition_event_info()
                                    {
                                        // The countdown element (count_down_during_millsec 60000,
                                        // that is 60 s) runs this list when its time runs out. Its
                                        // left of 1081 puts it one unit past the 1080 canvas
                                        // width.
                                        id="8d49ef88-2d0e-4714-b0c3-2fa69c057c9e",
                                        events=new List<do_event_info>()
                                        {
                                            new do_event_info()
                                            {
                                                // do_event_ref runs the events_after_click list of
                                                // the elements named in target_uicode. Here that
                                                // value holds two uicodes separated by a comma, so a
                                                // timeout triggers their click events and not this
                                                // page's back button.
                                                id="d090317c-fe79-484f-bc82-ec30748d8d41",
                                                do_event= eventtype.do_event_ref,
                                                do_event_param=new param_info()
                                                {
                                                    id="33d7427d-33cc-49ac-9921-fd919583f5b4",
                                                    target_uicode="ai1-page_to_print-aistyle-close,s2-ai1-page_to_print-aistyle-close",
                                                    ref_event_name="events_after_click"
                                                }
                                            },
                                        },
                                    },
                                },
                                ext_1="16",
                                ext_2="2",
                                ext_3="80",
                            },
                        }
                    },
                },
                events_after_subscribe=new List<condition_event_info>()
                {
                    new condition_event_info()
                    {
                        // Subscriptions the page reacts to. When a "pay-sltstyles-success" message
                        // arrives, the first entry fires the "after-pay-success" extension event.
                        id="ad7156df-eeaf-41e2-8f8a-cc0ec516b08e",
                        conditions=new List<do_event_conditon>()
                        {
                            new do_event_conditon()
                            {
                                // A Subscriber condition matches on subscriber_type. This string
                                // must equal the val that a publisher sends, such as the step near
                                // the end of the load chain that publishes the same name.
                                id = "0acdcd6d-3f70-4080-a611-e58d2cfcfa45",
                                target_cat=condition_target_cat.Subscriber,
                                subscriber_type="pay-sltstyles-success",
                            },
                        },
                        events=new List<do_event_info>()
                        {
                            new do_event_info()
                            {
                                // Fires the extension handler registered under "after-pay-success"
                                // without passing a parameter.
                                do_event= eventtype.event_ext,
                                event_ext_name="after-pay-success",
                            },
                        }
                    },
                    new condition_event_info()
                    {
                        id = "7ba3144e-c6bd-4ef3-9648-55d27c2eee0e",
                        name="快捷键：返回",
                        conditions=new List<do_event_conditon>()
                        {
                            new do_event_conditon()
                            {
                                // The shortcut entry lists four conditions. The first is the
                                // subscriber type "fastkey:page_pay_return". The second compares
                                // key "fast-key-inpage-disable" with "1" using comppare_type.Same.
                                // The third compares "curr_page_code" with "page-pay", with no
                                // compare_type set. The fourth checks the "page-pay" element with
                                // target_val "true".
                                id = "2f496ef8-d889-436c-ab3b-431935484545",
                                target_cat=condition_target_cat.Subscriber,
                                subscriber_type="fastkey:page_pay_return",
                            },
                            new do_event_conditon()
                            {
                                id = "e0595b25-c7e7-4843-ad3b-4ee1c28f0123",
                                name="快捷键模式临时是否可用",
                                target_sysvar=condition_target_sysvar.KeyValueDict,
                                target_sysvar_param="fast-key-inpage-disable",
                                compare_type=comppare_type.Same,
                                target_val="1",
                            },
                            new do_event_conditon()
                            {
                                id = "2fd34927-d211-4d5c-bbe8-b2e0720a5d22",
                                name="指定页面可见",
                                target_sysvar=condition_target_sysvar.KeyValueDict,
                                target_sysvar_param="curr_page_code",
                                target_val="page-pay",
                            },
                            new do_event_conditon()
                            {
                                id = "7bf53356-7e28-4600-816c-ad335b0393e6",
                                target_cat=condition_target_cat.CustomEle,
                                target_uicode="page-pay",
                                target_val="true" //安装目标事件务必要都可见的条件
                            },
                        },
                        events=new List<do_event_info>()
                        {
                            new do_event_info()
                            {
                                // The first step fires "fastkey-doing". The second runs the back
                                // button's click list through do_event_ref, so the shortcut and a
                                // tap run the same steps. The ref resolves only while the button
                                // keeps the uicode "uicode-btn-pay-back".
                                id = "b5d9b29c-fecf-476d-98a6-1a6bc52ab377",
                                do_event= eventtype.event_ext,
                                event_name="标记在执行快捷键事件，可用于防止重复性操作快捷键",
                                event_ext_name="fastkey-doing"
                            },
                            new do_event_info()
                            {
                                id = "55967d42-f422-454f-9d8c-523573775464",
                                do_event= eventtype.do_event_ref,
                                do_event_param=new param_info()
                                {
                                    id="67226c95-9574-4c36-a07a-148d86efa6f3",
                                    target_uicode="uicode-btn-pay-back",
                                    ref_event_name="events_after_click"
                                }
                            },
                        }
                    },
                },
                events_after_loaded=new List<condition_event_info>()
                 {
                    new condition_event_info()
                    {
                        // The load sequence runs these steps in order. It sets the socket interval
                        // to 300, pauses loading and then resumes it for "pay-loading". It sets
                        // curr_pay_money to "--" and refreshes text-pay-money, whose
                        // "{key:curr_pay_money}" template shows "--" until the later refresh. It
                        // plays an animation on "pay-loading" with no animation_type and reloads
                        // img-qr-pay's source. After a 100 ms delay it slides the page in over 567
                        // ms.
                        id="8b2b4f8b-efbb-45bb-a713-163e647ee263",
                        events=new List<do_event_info>()
                        {
                            new do_event_info()
                            {
                                // The interval is passed as the string "300" in val. No unit is
                                // given in this code. Later steps set is_asyn=false, while this
                                // one leaves is_asyn unset.
                                id = "c3e48ea3-3c38-4e9a-8d56-aa46e2d7aea1",
                                event_name="更新socket数据获取频率",
                                event_ext_name="update-socket-interval",
                                do_event= eventtype.event_ext,
                                do_event_param=new param_info()
                                {
                                    id="f41b25d4-9266-4eb4-9661-5cb41f2e0da5",
                                    val="300",
                                }
                            },
                            new do_event_info()
                            {
                                id = "4c0108bc-b5ff-48cb-845d-2a31037b28bf",
                                do_event= eventtype.event_ext,
                                is_asyn=false,
                                event_ext_name="pause-loading",
                            },
                            new do_event_info()
                            {
                                id = "aabb241f-b10a-4974-94c5-fbc551aa0e50",
                                do_event= eventtype.event_ext,
                                is_asyn=false,
                                event_ext_name="resume-loading",
                                do_event_param=new param_info()
                                {
                                    id="7213d700-6fdd-4f63-a9f0-a457dbace5fc",
                                    target_uicode= "pay-loading",
                                }
                            },
                            new do_event_info()
                            {
                                id = "9e66c675-be9e-4db2-9dca-eeb9602d0231",
                                do_event= eventtype.keyvalue_changed,
                                is_asyn=false,
                                event_name="更新付款金额",
                                do_event_param=new param_info()
                                {
                                    id="16146f1d-f8fb-45e5-b16d-6ab939072262",
                                    key="curr_pay_money",
                                    val="--"
                                }
                            },
                            new do_event_info()
                            {
                                id = "2a85e322-f37f-45a3-8f20-b2e51fbe42c6",
                                event_name="更新付款金额",
                                do_event=eventtype.text_update,
                                do_event_param=new param_info()
                                {
                                    id="ab8dca8b-e2b8-4b47-a4de-18420d3a28c6",
                                    target_uicode="text-pay-money",
                                },
                            },
                            new do_event_info()
                            {
                                id = "1d7f04fa-81b6-4388-9b4e-cdd4c38befcb",
                                do_event=eventtype.do_animation,
                                is_asyn=false,
                                do_event_param=new param_info(){
                                    id="7bbb57fd-cd01-4158-ba86-c4ef1e1f4687",
                                    target_uicode="pay-loading",
                                }
                            },
                            new do_event_info()
                            {
                                id = "c82c6726-ec76-4aa9-a746-3f5c4d3ed10c",
                                do_event=eventtype.update_img_source,
                                is_asyn=false,
                                do_event_param=new param_info(){
                                    id="e1401f47-3204-476c-9072-bc7de62958dc",
                                    target_uicode="img-qr-pay",
                                }
                            },
                            new do_event_info()
                            {
                                id="268b83f6-25fd-4e07-be5e-9e57790172b7",
                                do_event=eventtype.do_animation,
                                do_event_delay=100,
                                do_event_param=new param_info()
                                {
                                    id="25b4a51f-f3dc-4260-83bd-980784da81f7",
                                    animation_type = ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToLeft,
                                    animation_dur_millsec=567,
                                    target_uicode="page-pay",
                                    visible_after_event=true
                                },

                                events_after_done=new List<condition_event_info>()
                                {
                                    new condition_event_info()
                                    {
                                        // events_after_done on the slide-in animation starts the
                                        // payment request only after the page has finished
                                        // appearing. Each following stage is nested in the
                                        // previous one's events_after_done, giving the chain:
                                        // slide done, then request-pay, then the refresh steps.
                                        id="0a7ce95b-d71e-4046-9741-91824d9f58be",
                                        events=new List<do_event_info>()
                                        {
                                            new do_event_info()
                                            {
                                                // The semicolon-separated val_text lines up with the
                                                // parts listed in the name: save path, QR display
                                                // width, margin, background and foreground. Traced,
                                                // these are "cache\pay-qr\{mergename}.png", 500, 0,
                                                // "0,0,0,0" and "255,0,0,0". The path uses the same
                                                // pay-qr folder and {mergename} placeholder as
                                                // img-qr-pay's file_path. The 500 width differs from
                                                // that element's 308 box, which uses Stretch.Fill.
                                                // val is the template
                                                // "{key:curr-ai-style-param-name}", written in the
                                                // same {key:...} form as the amount text.
                                                id="4a81c6bd-4a0b-4d9c-b74a-0a62adcc65ac",
                                                do_event= eventtype.event_ext,
                                                event_name="请求支付条码",
                                                event_ext_name="request-pay",
                                                do_event_param=new param_info()
                                                {
                                                    id="f92d09d2-b0b4-4550-ac8f-c732a20a292f",
                                                    name="支付参数：本地存储路径；二维码显示宽度;二维码边距;背景色;前景色",
                                                    val_text="cache\\pay-qr\\{mergename}.png;500;0;0,0,0,0;255,0,0,0",
                                                    val="{key:curr-ai-style-param-name}",
                                                },
                                                events_after_done=new List<condition_event_info>()
                                                {
                                                    new condition_event_info()
                                                    {
                                                        // After request-pay completes, these steps run in
                                                        // order. They refresh text-pay-money from
                                                        // curr_pay_money again and reload img-qr-pay's
                                                        // source. They slide the QR image in with visible
                                                        // true and reload "pay-loading". After 1000 ms they
                                                        // fire "animation_local" with "animation_jump" on
                                                        // the QR image.
                                                        id="20753d8a-f01f-48ca-b856-8425cc6fbdad",
                                                        events=new List<do_event_info>()
                                                        {
                                                            new do_event_info()
                                                            {
                                                                // The last step in this list publishes
                                                                // "pay-sltstyles-success", the message the
                                                                // subscription handler matches, after 2000 ms. It
                                                                // carries enable=false.
                                                                id="2113c275-7cea-4259-ab76-c5eab94e3e2a",
                                                                event_name="更新付款金额",
                                                                do_event=eventtype.text_update,
                                                                do_event_param=new param_info()
                                                                {
                                                                    id="ecc02e8c-5682-40f8-af61-d6268536445f",
                                                                    target_uicode="text-pay-money",
                                                                },
                                                            },
                                                            new do_event_info()
                                                            {
                                                                id="03e8d165-2eeb-45bd-9ed1-5684ab22cd27",
                                                                do_event=eventtype.update_img_source,
                                                                is_asyn=false,
                                                                do_event_param=new param_info(){
                                                                    id="e51aed0e-e670-48d4-a77d-f30edc62f3ac",
                                                                    target_uicode="img-qr-pay",
                                                                }
                                                            },
                                                            new do_event_info()
                                                            {
                                                                id="ba96fec7-b512-4110-b51e-b3c8601d8b37",
                                                                do_event=eventtype.do_animation,
                                                                do_event_param=new param_info()
                                                                {
                                                                    id="52864789-7985-48d1-a2a4-93aecbfcddca",
                                                                    animation_type = ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToLeft,
                                                                    visible_after_event = true,
                                                                    target_uicode = "img-qr-pay"
                                                                }
                                                            },
                                                            new do_event_info()
                                                            {
                                                                id="0740df99-69b3-49a9-aeba-2e23e4d62aaf",
                                                                do_event=eventtype.update_img_source,
                                                                do_event_param=new param_info()
                                                                {
                                                                    id="9399b8ff-08b4-420c-863b-ae30873ccc6f",
                                                                    target_uicode="pay-loading",
                                                                }
                                                            },
                                                            new do_event_info()
                                                            {
                                                                id="0a77ecc7-a2f4-4cfc-9b52-2f4d710da7e4",
                                                                do_event=eventtype.event_ext,
                                                                do_event_delay=1000,
                                                                do_event_param=new param_info()
                                                                {
                                                                    id="83b24128-86b6-497a-b7b5-092a5306dae4",
                                                                    target_uicode="img-qr-pay",
                                                                    val="animation_jump"
                                                                },
                                                                event_ext_name="animation_local",
                                                            },
                                                            new do_event_info()
                                                            {
                                                                id="982b1a6d-8206-476b-b6e5-6b211d5caac6",
                                                                event_name="延迟模拟付款成功",
                                                                do_event=eventtype.publish_subscriber,
                                                                do_event_delay=2000,
                                                                enable=false,
                                                                do_event_param=new param_info()
                                                                {
                                                                    id="1ffc8b29-7055-4496-a259-b202716df536",
                                                                    val="pay-sltstyles-success"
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
                        }
                    }
                 }
            };

            // Returns the root element only. The method shows nothing on screen, and the page
            // stays invisible until its load sequence slides it in.
            return page;
        }

    }

}
