/*
 * Builds one nested uiitem_base tree for a photo-upload page: a QR code image with instructions, a
 * success view with upload previews, a countdown, and home, back and action buttons. GetPage first
 * creates the success container and the countdown as locals, then splices both into the root's
 * centered container and returns only the root. Behavior is held as data: nodes list click, load
 * or timeout events by type, target uicode, value and delay, and they name one another and other
 * pages by uicode strings. The using aliases bind HorizontalAlignment, VerticalAlignment and
 * Stretch to the System types instead of the same-named WPF types that the namespace imports bring
 * in.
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
    /// Keeps no state apart from model. Every GetPage call allocates a complete new tree, so two
    /// calls return independent node objects that carry the same ids and uicodes. Editing fields on
    /// one returned tree leaves the other unchanged.
    /// </summary>
    public class V_Page_PhotoUpload
    {
        /// <summary>
        /// Null until the first GetPage call, then replaced with a new UploadPho_ViewModel on every
        /// call. It always refers to the instance made by the latest call, and no earlier instance
        /// stays referenced by this object.
        /// </summary>
        UploadPho_ViewModel model = null;
        /// <summary>
        /// Returns the root node, page-pho-upload, which is created with visible = false and is
        /// revealed only by its own events_after_loaded chain. Under the root are two full-screen
        /// 1080x1920 layers and a centered container. That container holds, in order, the QR
        /// container, the success container, the countdown, the home icon, the title image and the
        /// back icon. Each call builds fresh objects, so no node is shared with a tree returned
        /// earlier.
        /// </summary>
        public uiitem_base GetPage()
        {
            // Runs before any node is built. The tree below takes no reference to model, so the
            // returned nodes are the same whichever view model instance is current.
            model = new UploadPho_ViewModel();
            // Success view, which the root's load events hide so that each page load starts on the
            // QR view. Its preview image spans 910x850 from (80,280), and its four 200x200
            // children sit at offsets (0,0), (200,0), (0,200) and (200,280). Both 416x176 buttons,
            // at left 80 and 580 (spans 80–496 and 580–996), stack a rounded acrylic background,
            // an icon, a label and, last, a full-size overlay that holds the click events.
            // Re-upload adds page-pho-upload, the root this method returns. Confirm runs
            // stop-to-slt-cloth with is_asyn false before publishing user-confirm-img.
            uiitem_base pageUploadSuccess = new uiitem_base() { top = 100 , id = "c6bcbd90-dd73-4fb7-9efd-8fe04d821a49" , uicode = "container-upload-success" , uiname = "上传成功后" , stretch = Stretch.UniformToFill , width = 1080 , height = 1920 , corner = 30 , corner_topLeft = 30 , corner_topRight = 30 , corner_bottomRight = 30 , corner_bottomLeft = 30 , bg_color = "0,0,0,0" ,  
                                ele_childs = new List<uiitem_base>()
                                {
                                    new uiitem_base(){id = "f33cb6c5-dafe-4775-8beb-2504bc763066" , uicode = "img-user-upload-preview" , uiname = "用户已经上传的图像" , width = 910 , height = 850 , left = 80 , top = 280 , bitmap_caling_mode = bitmap_caling_mode.HighQuality , file_path = "cache\\upload.jpg" , ext_1 = "TypeByName:UC_UploadList;" ,  
                                        ele_childs = new List<uiitem_base>()
                                        {
                                            new uiitem_base(){id = "762c1499-7aae-43b2-9d66-4fc5acc7d2c2" , uicode = "img-user-upload-preview-1" , uiname = "用户已经上传的图像1" , layer_type = layertype.Img , width = 200 , height = 200 , bitmap_caling_mode = bitmap_caling_mode.HighQuality , file_path = "cache\\upload1.jpg" },
                                            new uiitem_base(){id = "5db71307-513f-40fc-9850-9ca04f0663f4" , uicode = "img-user-upload-preview-2" , uiname = "用户已经上传的图像2" , layer_type = layertype.Img , width = 200 , height = 200 , left = 200 , bitmap_caling_mode = bitmap_caling_mode.HighQuality , file_path = "cache\\upload2.jpg" },
                                            new uiitem_base(){id = "f31ef501-482d-4cd8-893e-acfca705b702" , uicode = "img-user-upload-preview-3" , uiname = "用户已经上传的图像3" , layer_type = layertype.Img , width = 200 , height = 200 , top = 200 , bitmap_caling_mode = bitmap_caling_mode.HighQuality , file_path = "cache\\upload3.jpg"},
                                            new uiitem_base(){id = "7a0b1a15-1f03-4455-ad0c-850969a992f3" , uicode = "img-user-upload-preview-4" , uiname = "用户已经上传的图像4" , layer_type = layertype.Img , width = 200 , height = 200 , left = 200 , top = 280 , bitmap_caling_mode = bitmap_caling_mode.HighQuality , file_path = "cache\\upload4.jpg" },
                                        }},
                                    new uiitem_base(){id = "b53af4e9-7cef-458d-a6e4-aa4e7294e769" , uicode = "text-upload-done-message" , uiname = "说明-扫码上传提醒" , layer_type = layertype.Text , width = 860 , height = 30 , left = 130 , top = 1150 , bitmap_caling_mode = bitmap_caling_mode.HighQuality , enable_click = false , text_color = "255,255,255,255" , text = "您已成功上传照片！" , text_font = "HarmonyOS Sans SC" },
                                    new uiitem_base(){id = "d6ea8ce7-dcac-470f-8bef-28287cdd62b3" , uicode = "btn-upload-re" , uiname = "按钮-重新上传" , width = 416 , height = 176 , left = 80 , top = 1290 , bitmap_caling_mode = bitmap_caling_mode.HighQuality , text_color = "255,255,255,255" , text = "返回" , text_font = "HarmonyOS Sans SC" ,
                                        ele_childs = new List<uiitem_base>()
                                        {
                                            new uiitem_base(){id = "71836064-4251-4b46-82a8-bd2d1c853d5f" , uicode = "71d67da7-5379-4b83-af94-c3faca9e969c" , uiname = "模糊背景" , layer_type = layertype.PureColor , width = 416 , height = 176 , corner = 10 , corner_topLeft = 10 , corner_topRight = 10 , corner_bottomRight = 10 , corner_bottomLeft = 10 , bitmap_caling_mode = bitmap_caling_mode.HighQuality , enable_click = false , border_thickness = "1" , border_color = "255,255,255" , text_color = "255,255,255,255" , text = "返回" , effect_name = "AcrylicBrush" , text_font = "HarmonyOS Sans SC"  },
                                            new uiitem_base(){id = "1aa9ffa6-0288-45bc-a05f-6ecb2d7538a0" , uicode = "509140aa-5bd8-4f32-9738-5482f99053dd" , layer_type = layertype.Img , width = 416 , height = 85 , top = 15 , file_path = "solu_assets\\common\\photype-user.png" },
                                            new uiitem_base(){id = "39fd2d24-f901-4608-8cc9-cf5bfb2b8973" , uicode = "btn-slt-prttype-back-copy-copy-copy-copy-copy-copy" , layer_type = layertype.Text , width = 416 , height = 40 , top = 120 , bitmap_caling_mode = bitmap_caling_mode.HighQuality , enable_click = false , text_color = "255,255,255,255" , text = "重新上传" , text_font = "HarmonyOS Sans SC" },
                                            new uiitem_base(){id = "bc786ff9-532e-4a19-98ab-b1f65bd68c28" , uicode = "b7fb4d12-7d80-4372-b8af-df7097c7ed43" , uiname = "按钮-拍照" , layer_type = layertype.PureColor , width = 416 , height = 176 , bitmap_caling_mode = bitmap_caling_mode.HighQuality , bg_color = "1,138,138,138" ,
                                                events_after_click = new List<condition_event_info>()
                                                {
                                                    new condition_event_info(){id = "323e4383-2098-4cdc-861f-3465efdade12" ,  events = new List<do_event_info>()
                                                        {
                                                            new do_event_info(){id = "92176769-782d-461a-9fdb-43dd72463ab0" , do_event = eventtype.add_page , do_event_param = new param_info(){id = "73d9907c-6d58-4af1-894b-ff3722e97ac1" , target_uicode = "page-pho-upload"  } }
                                                        }
                                                    }
                                            }}}},
                                    new uiitem_base(){id = "a3ef1003-d436-4585-8dd4-1847cef988dc" , uicode = "btn-upload-confirm" , uiname = "按钮-上传完成" , width = 416 , height = 176 , left = 580 , top = 1290 , bitmap_caling_mode = bitmap_caling_mode.HighQuality , text_color = "255,255,255,255" , text = "返回" , text_font = "HarmonyOS Sans SC" ,
                                        ele_childs = new List<uiitem_base>()
                                        {
                                            new uiitem_base(){id = "1385a343-2672-42a3-b4dd-153fdf3e666c" , uicode = "8c65ffd5-5051-42d6-9623-6a7cbede774a" , uiname = "模糊背景" , layer_type = layertype.PureColor , width = 416 , height = 176 , corner = 10 , corner_topLeft = 10 , corner_topRight = 10 , corner_bottomRight = 10 , corner_bottomLeft = 10 , bitmap_caling_mode = bitmap_caling_mode.HighQuality , enable_click = false , border_thickness = "1" , border_color = "255,255,255" , text_color = "255,255,255,255" , text = "返回" , effect_name = "AcrylicBrush" , text_font = "HarmonyOS Sans SC"  },
                                            new uiitem_base(){id = "f3397856-cd55-438c-90da-944ef4f7ef21" , uicode = "1a722fdc-9eb2-4d24-904f-a22f9669b5df" , layer_type = layertype.Img , width = 416 , height = 85 , top = 15 , file_path = "solu_assets\\common\\photype-pho.png" },
                                            new uiitem_base(){id = "ce6e5796-89d5-431b-afce-3c9fa20b7783" , uicode = "btn-slt-prttype-back-copy-copy-copy-copy-copy-copy-copy" , layer_type = layertype.Text , width = 416 , height = 40 , top = 120 , bitmap_caling_mode = bitmap_caling_mode.HighQuality , enable_click = false , text_color = "255,255,255,255" , text = "开始合成" , text_font = "HarmonyOS Sans SC" },
                                            new uiitem_base(){id = "f3173f58-465c-4049-a80f-5cbeffb7450b" , uicode = "btn-slt-phoype-cam-ev-copy-copy-copy" , uiname = "按钮-拍照" , layer_type = layertype.PureColor , width = 416 , height = 176 , bitmap_caling_mode = bitmap_caling_mode.HighQuality , bg_color = "1,138,138,138" ,
                                                events_after_click = new List<condition_event_info>()
                                                {
                                                    new condition_event_info(){id = "3637b762-6e33-4396-9a0a-bdb778565662" ,  events = new List<do_event_info>()
                                                        {
                                                            new do_event_info(){id = "ev-choose-cloth" , do_event = eventtype.event_ext , is_asyn = false , do_event_param = new param_info(){id = "b3e72117-52f3-458c-b3cc-20933866da3e" , val = "do-not-continue-if-not-success" } , event_name = "阻塞执行：衣服选择，当接收到指定的信号，才继续执行该事件的后续事件；因为需要阻塞执行衣服的选择，do-not-continue-if-not-success 如果当前未完成确认，则放弃后续事件的执行" , event_ext_name = "stop-to-slt-cloth" } ,
                                                            new do_event_info(){id = "1e69b942-f088-4593-ae0f-02ee9a7769c0" , do_event = eventtype.publish_subscriber , do_event_param = new param_info(){id = "29391754-d64b-4b07-840d-71fba116d1db" , val = "user-confirm-img"}} ,
                                                        }
                                                    }
                                            }}}}
                                    }};
            // Countdown node of layer type PageCountDownPath with count_down_during_millsec 60000,
            // that is 60 seconds. Its text is a run of semicolon-terminated entries, each made of
            // a key from 0 to 9 or s, a colon, then path geometry. When the time runs out,
            // do_event_ref fires the events_after_click lists of both comma-separated uicodes in
            // target_uicode. The timeout therefore behaves as clicks on those elements, and
            // editing their click events changes what the timeout does. The node sits third in the
            // centered container, after the QR and success containers.
            uiitem_base pageRecUpNow = new uiitem_base(){id = "11dcde57-2ffe-431b-b298-40c5f5b28a89" , uicode = "page-counter-pay-copy-copy-copy" , uiname = "倒计时" , layer_type = layertype.PageCountDownPath , stretch = Stretch.UniformToFill , width = 76 , height = 16 , left = 1081 , top = 116 , count_down_during_millsec = 60000 , text_color = "255,255,255,255" , text = "0:M1.72972,1.68115 Q1.82857,0.964467 2.38462,0.482558 Q2.94067,0.000650406 3.65735,0.000650406 L16.0387,0.000650406 L14.3088,12.382 Q14.1852,13.0987 13.6415,13.5806 Q13.0978,14.0625 12.3811,14.0625 L0,14.0625 L1.72972,1.68115 Z M6.35109,2.3237 L5.01658,11.7147 L9.68738,11.7147 L11.0219,2.3237 L6.35109,2.3237 Z;1:M5.06652 14.3086L0.371009 14.3086L1.92794 3.23705L0.000310659 3.50889L0.371009 0.938716L7.0683 -0.000389099L5.06652 14.3086Z;2:M10.8183 2.34713L6.0981 2.34713L5.87568 4.22534L1.18017 4.22534L1.77329 -0.00062561L15.8351 -0.00062561L14.6489 8.45131L4.7883 8.45131L4.34346 11.7382L13.2649 11.7382L14.3276 10.7991L13.8581 14.0859L1.47673 14.0859Q0.760042 14.0859 0.339917 13.604Q-0.0802079 13.1221 0.018645 12.4054L0.908322 6.10355L10.2746 6.10355L10.8183 2.34713Z;3:M10.2561 7.95832L1.80413 7.95832L2.1254 5.61056L10.5773 5.61056L11.0469 2.3237L1.65585 2.3237L1.97712 0.000650406L16.0637 0.000650406L14.309 12.382Q14.2102 13.0987 13.6541 13.5806Q13.0981 14.0625 12.4061 14.0625L6.20931e-05 14.0625L0.346047 11.7147L9.71237 11.7147L10.2561 7.95832Z;4:M2.27335 0.000650406L7.66083 0.000650406L5.09066 8.89742L8.74822 8.89742L9.88503 0.91504L9.06949 0.000650406L14.7041 0.000650406L13.4437 8.89742L15.3219 8.89742L15.0007 11.2452L13.1225 11.2452L12.727 14.0625L8.03153 14.0625L8.42694 11.2452L-0.000270963 11.2452L0.321001 8.89742L2.81704 0.593768L2.27335 0.000650406Z;5:M9.68738 11.664L10.3052 7.43799L0.914181 7.43799L1.85328 0.839545L1.03775 -0.000704765L16.0387 -0.000704765L15.7174 2.27291L6.35109 2.27291L5.93097 5.09023L15.322 5.09023L14.4076 11.664L14.3088 12.3312Q14.1852 13.0479 13.6415 13.5298Q13.0978 14.0117 12.3811 14.0117L-0.000208735 14.0117L0.44463 10.7248L1.26017 11.664L9.68738 11.664Z;6:M15.5138 2.3237L6.14753 2.3237L5.77683 4.91859L15.1431 4.91859L13.8828 14.0625L1.47673 14.0625Q0.760042 14.0625 0.339917 13.5806Q-0.0802079 13.0987 0.018645 12.382L1.77329 0.000650406L15.8351 0.000650406L15.5138 2.3237ZM5.45556 7.26635L4.81301 11.7147L9.50853 11.7147L10.1264 7.26635L5.45556 7.26635Z;7:M14.0863 2.34713L7.26542 14.0859L2.59462 14.0859L9.31662 2.34713L-0.000270963 2.34713L0.345714 -0.00062561L14.4075 -0.00062561L14.0863 2.34713Z;8:M1.72972 1.70459Q1.85328 0.987905 2.40933 0.493639Q2.96538 -0.00062561 3.65735 -0.00062561L16.0634 -0.00062561L14.3088 12.4054Q14.2099 13.1221 13.6539 13.604Q13.0978 14.0859 12.3811 14.0859L-0.000208735 14.0859L1.72972 1.70459ZM6.35109 2.34713L5.88154 5.634L10.5771 5.634L11.0466 2.34713L6.35109 2.34713ZM5.56027 7.98176L5.01658 11.7382L9.7121 11.7382L10.2558 7.98176L5.56027 7.98176Z;9:M10.108 8.89742L0.741646 8.89742L1.97731 0.000650406L16.0639 0.000650406L14.3092 12.382Q14.2104 13.0987 13.6543 13.5806Q13.0983 14.0625 12.4063 14.0625L0.000248373 14.0625L0.370947 11.7147L9.71255 11.7147L10.108 8.89742ZM6.35155 2.3237L5.73372 6.54966L10.454 6.54966L11.0471 2.3237L6.35155 2.3237Z;s:M7.36479 8.05721L7.58721 6.40142L0.4698 6.40142L1.43362 0.000686646L12.8017 0.000686646L12.3322 3.06513L8.22976 3.06513L8.3039 2.37316L5.46187 2.37316L5.21474 4.02895L12.1097 4.02895L11.6155 8.77389Q11.4425 9.49058 10.8246 9.96013Q10.2068 10.4297 9.49013 10.4297L0.000248373 10.4297L0.4698 7.1181L1.18648 8.05721L7.36479 8.05721Z;" ,
                                            events_after_pagetimeout = new List<condition_event_info>()
                                                {
                                                    new condition_event_info(){id = "b7fd73e4-d5bf-4580-9aa3-b58d77d02614" ,  events = new List<do_event_info>()
                                                        {
                                                            new do_event_info(){id = "cc8c80d1-912c-440b-b43f-32963e30c69c" , do_event = eventtype.do_event_ref , do_event_param = new param_info(){id = "d461fc2c-11c7-4ce3-bf23-5f95b805a40e" , target_uicode = "ai1-page_to_print-aistyle-close,s2-ai1-page_to_print-aistyle-close" ,ref_event_name = "events_after_click" } }
                                                        }
                                                    }
                                            },
                                        ext_1 = "16" , ext_2 = "2" , ext_3 = "80"
                                    };
            // Root page, created hidden, over two full-screen backdrops: an acrylic layer and one
            // filled with 80,0,0,0. In the QR container the image spans 750x850 from (160,280),
            // and both lower buttons share one 416x176 rectangle at (330,1290); (1080−416)/2 =
            // 332, so they sit two pixels left of center. Give-up adds page-pho-main, then hides
            // this page and page-sltphotype after a 1000 ms delay. The home and back icons, 111
            // wide at left 75 and 894, leave 75 on each side. Both publish give-up-upload, then
            // after 200 ms run an 801 ms blinds-hide whose events_after_done hides the same
            // targets.
            uiitem_base pageUpload = new uiitem_base() { id = "43381554-b0e4-4d23-ba2e-ab888f591c8a" , uicode = "page-pho-upload" , uiname = "扫码上传照片" , visible = false , width = 1080 , height = 1920 , fit_to_screen_scl = true ,
                ele_childs = new List<uiitem_base>()
                {
                    new uiitem_base(){id = "b64f1fb6-2333-4923-bb88-de20ce613a2c" , uicode = "7d07c74f-eec4-4eb9-b166-a086f80c02d1" , layer_type = layertype.PureColor , width = 1080 , height = 1920 , fit_to_screen_scl = true , effect_name = "AcrylicBrush" },
                    new uiitem_base(){id = "943892d1-1f5f-4576-a749-9113e0d88c24" , uicode = "0f7d993d-27f6-43d0-a59f-4e314f0650f8" , layer_type = layertype.PureColor , width = 1080 , height = 1920 , fit_to_screen_scl = true , bg_color = "80,0,0,0" },
                    new uiitem_base(){id = "85164812-3d5e-43fc-ae2d-823898079d64" , uicode = "6c6bf997-3fce-49b3-8be4-83f87abfdf60" , enable_viewbox_corner = true , horizontalAlignment = HorizontalAlignment.Center , verticalAlignment = VerticalAlignment.Center, width = 1080 , height = 1920 , enable_align_correct = true ,  
                        ele_childs = new List<uiitem_base>()
                        {
                            new uiitem_base(){id = "7003ff82-b91b-41ab-b9c2-a67e5f0acc39" , uicode = "container-addr-qr" , uiname = "二维码地址" , stretch = Stretch.UniformToFill , width = 1080 , height = 1920 , corner = 30 , corner_topLeft = 30 , corner_topRight = 30 , corner_bottomRight = 30 , corner_bottomLeft = 30 , bg_color = "0,0,0,0" , top = 100 ,  
                                ele_childs = new List<uiitem_base>()
                                {
                                    new uiitem_base(){id = "38807b7d-810b-4314-915f-a2b55a5641be" , uicode = "img-uploadaddr-qr" , uiname = "地址二维码" , layer_type = layertype.Img , width = 750 , height = 850 , left = 160 , top = 280 , bitmap_caling_mode = bitmap_caling_mode.HighQuality , file_path = "cache\\upld.addr.png" },
                                    new uiitem_base(){id = "7414e5c3-2515-4381-a8a6-026ffd735790" , uicode = "text-upload-todo-message" , uiname = "说明-扫码上传提醒" , layer_type = layertype.Text , width = 860 , height = 30 , left = 110 , top = 1150 , bitmap_caling_mode = bitmap_caling_mode.HighQuality , enable_click = false , text_color = "255,255,255,255" , text = "请扫描上方二维码，在打开的网页中上传照片" , text_font = "HarmonyOS Sans SC" },
                                    new uiitem_base(){id = "d3b6984b-e650-4adc-9e00-7ea6bd6f18ac" , uicode = "btn-upload-giveup" , uiname = "按钮-不想上传了" , width = 416 , height = 176 , left = 330 , top = 1290 , bitmap_caling_mode = bitmap_caling_mode.HighQuality , text_color = "255,255,255,255" , text = "返回" , text_font = "HarmonyOS Sans SC" ,
                                        ele_childs = new List<uiitem_base>()
                                        {
                                            new uiitem_base(){id = "5d4028bd-2484-4e0d-a527-26d66db8ba87" , uicode = "ac911c5a-b07c-4bbd-a549-d12d3675f137" , uiname = "模糊背景" , layer_type = layertype.PureColor , width = 416 , height = 176 , corner = 10 , corner_topLeft = 10 , corner_topRight = 10 , corner_bottomRight = 10 , corner_bottomLeft = 10 , bitmap_caling_mode = bitmap_caling_mode.HighQuality , enable_click = false , border_thickness = "1" , border_color = "255,255,255" , text_color = "255,255,255,255" , text = "返回" , effect_name = "AcrylicBrush" , text_font = "HarmonyOS Sans SC"  },
                                            new uiitem_base(){id = "35b96d91-ba7d-4fdc-a85b-68026f675b99" , uicode = "0accd446-1dae-44f9-be76-3259fa8c9cbd" , layer_type = layertype.Img , width = 416 , height = 85 , top = 15 , bitmap_caling_mode = bitmap_caling_mode.HighQuality , file_path = "solu_assets\\common\\photype-pho.png" },
                                            new uiitem_base(){id = "7057986b-ccc3-4d23-ace1-3bb013a9f692" , uicode = "btn-slt-prttype-back-copy-copy-copy-copy-copy" , layer_type = layertype.Text , width = 416 , height = 40 , top = 120 , bitmap_caling_mode = bitmap_caling_mode.HighQuality , enable_click = false , text_color = "255,255,255,255" , text = "不想上传了，去拍照" , text_font = "HarmonyOS Sans SC" },
                                            new uiitem_base(){id = "1bcae93d-721a-4c17-bc8d-e7e597bf53b1" , uicode = "btn-slt-phoype-cam-ev-copy" , uiname = "按钮-拍照" , layer_type = layertype.PureColor , width = 416 , height = 176 , bitmap_caling_mode = bitmap_caling_mode.HighQuality , bg_color = "1,138,138,138" ,
                                                events_after_click = new List<condition_event_info>()
                                                {
                                                    new condition_event_info(){id = "bfc6cdcd-551b-4f7c-afcc-0e33571b6c42" ,  events = new List<do_event_info>()
                                                        {
                                                            new do_event_info(){id = "d78430d3-257e-47ed-a761-0e9c89b964d6" , do_event = eventtype.add_page , do_event_param = new param_info(){id = "31d4e8eb-44eb-4313-a3a0-e2912302aea5" , target_uicode = "page-pho-main" } } ,
                                                            new do_event_info(){id = "7f4fa611-1656-496f-9e46-c84ea0a4bb93" , do_event = eventtype.hide , do_event_param = new param_info(){id = "e477c6fd-3058-4e33-ab39-8ce64d7fd80d" , target_uicode = "page-pho-upload,page-sltphotype,"} , do_event_delay = 1000}
                                                        }
                                                    }
                                            }}}},
                                    new uiitem_base(){id = "df578a09-3c08-4789-919b-176ba9ed9581" , uicode = "btn-upload-back" , uiname = "按钮-返回" , width = 416 , height = 176 , left = 330 , top = 1290 , bitmap_caling_mode = bitmap_caling_mode.HighQuality , text_color = "255,255,255,255" , text = "返回" , text_font = "HarmonyOS Sans SC" ,
                                        ele_childs = new List<uiitem_base>()
                                        {
                                            new uiitem_base(){id = "6c20238b-8cd9-4dc0-b225-a41f11459074" , uicode = "3f593e4d-17b9-451c-8077-5506dff84dc0" , uiname = "模糊背景" , layer_type = layertype.PureColor , width = 416 , height = 176 , corner = 10 , corner_topLeft = 10 , corner_topRight = 10 , corner_bottomRight = 10 , corner_bottomLeft = 10 , bitmap_caling_mode = bitmap_caling_mode.HighQuality , enable_click = false , border_thickness = "1" , border_color = "255,255,255" , text_color = "255,255,255,255" , text = "返回" , effect_name = "AcrylicBrush" , text_font = "HarmonyOS Sans SC"  },
                                            new uiitem_base(){id = "6476fe43-249f-4473-bc62-98010fed46b2" , uicode = "fc45671a-7e76-492a-9262-9f963a37f854" , layer_type = layertype.Img , width = 416 , height = 85 , top = 15 , bitmap_caling_mode = bitmap_caling_mode.HighQuality , file_path = "solu_assets\\common\\photype-pho.png" },
                                            new uiitem_base(){id = "90a159fb-ed60-4bf6-ada6-045693297757" , uicode = "29570280-c2a4-48cd-a280-59d3c384e65e" , layer_type = layertype.Text , width = 416 , height = 40 , top = 120 , bitmap_caling_mode = bitmap_caling_mode.HighQuality , enable_click = false , text_color = "255,255,255,255" , text = "不想上传了" , text_font = "HarmonyOS Sans SC" },
                                            new uiitem_base(){id = "768ca34f-a054-40af-ae64-d90d0aedee51" , uicode = "62beee2d-7f4c-4bad-9c9c-f4588a984382" , uiname = "按钮-返回" , layer_type = layertype.PureColor , width = 416 , height = 176 , bitmap_caling_mode = bitmap_caling_mode.HighQuality , bg_color = "1,138,138,138" ,
                                                events_after_click = new List<condition_event_info>()
                                                {
                                                    new condition_event_info(){id = "d63e5dd6-3c26-4d44-a23f-d9de42462af3" ,  events = new List<do_event_info>()
                                                        {
                                                            new do_event_info(){id = "754316e8-4cfe-40ac-8039-a07c3bcd3e2f" , do_event = eventtype.do_animation , do_event_param = new param_info(){id = "657d7bc1-2716-4e6f-9153-a856ed28236f" , target_uicode = "page-pho-upload" , animation_type = ShaderEffectType.Transition_Blinds_Hide , visible_after_event = false } }
                                                        }
                                                    }
                                            }}}},
                                }},
                            pageUploadSuccess,
                            pageRecUpNow,
                            new uiitem_base(){id = "a18ed751-6089-48d8-b863-2b6b55605e6b" , uicode = "code-gohome-upload" , uiname = "返回主页" , layer_type = layertype.Img , width = 111 , height = 111 , left = 75 , top = 105 , enable_btnstyle = true , file_path = "solu_assets\\screen-ver\\home.png"  ,
                                events_after_click = new List<condition_event_info>()
                                {
                                        new condition_event_info(){id = "3192b126-354a-4db0-9061-c8bd83e7b8b5" ,  events = new List<do_event_info>()
                                            {
                                                new do_event_info(){id = "208e86e7-e70a-4b3f-96cd-9fb17a5bf38f" , do_event = eventtype.publish_subscriber , do_event_param = new param_info(){id = "025eb021-75c5-4a23-9009-e72c46e617ff" , val = "home"}} ,
                                                new do_event_info(){id = "5d5c23e0-fa2f-4177-81d4-565e30bcaf3b" , do_event = eventtype.list_refresh , is_asyn = false } ,
                                                new do_event_info(){id = "d219df09-7a01-4237-85b7-7540cf4617fd" , do_event = eventtype.visible , is_asyn = false , do_event_param = new param_info(){id = "a0b109f8-e906-4be1-be8a-ea909f18d5e9" , target_uicode = "page-default"  } } ,
                                                new do_event_info(){do_event = eventtype.publish_subscriber , do_event_param = new param_info(){val = "give-up-upload"}} ,
                                                new do_event_info(){id = "037c15ea-63d2-4471-8d81-b6310609f9f6" , do_event = eventtype.do_animation , do_event_delay = 200 , do_event_param = new param_info(){id = "a7dedfa3-bcfa-400f-9531-66444ccbe1a4" , target_uicode = "page-sltphotype,ai1-page_slt_comic_style,page-pho-upload" , animation_type = ShaderEffectType.Transition_Blinds_Hide , animation_dur_millsec = 801 , visible_after_event = false} , events_after_done = new List<condition_event_info>() { 
                                                        new condition_event_info(){id = "167ce977-f66d-4792-94ed-865e548a8ef5" ,  events = new List<do_event_info>()
                                                            {
                                                                new do_event_info(){id = "45f94b99-7f41-4d80-aa53-dcc1301a250d" , do_event = eventtype.hide , do_event_param = new param_info(){id = "b8584fa4-b8f8-4328-9844-68471a142757" , target_uicode = "page-sltphotype,ai1-page_slt_comic_style,page-pho-upload" } }
                                                            }
                                                    }}}
                                            }
                                    }}},
                            new uiitem_base(){id = "34fed071-9b87-4b0e-adb3-e5630f1c3a50" , uicode = "img-title-upload" , uiname = "顶部title图片" , layer_type = layertype.Img , width = 464 , height = 200 , left = 310 , top = 66 , bitmap_caling_mode = bitmap_caling_mode.HighQuality , file_path = "solu_assets\\screen-ver\\title-pho.png" },
                            new uiitem_base(){id = "433c5743-2a8d-4eb5-9f9e-fdc7c5d064f7" , uicode = "code-back-upload" , uiname = "返回上一个页面" , layer_type = layertype.Img , width = 111 , height = 111 , left = 894 , top = 105 , enable_btnstyle = true , file_path = "solu_assets\\screen-ver\\back.png"  ,
                                events_after_click = new List<condition_event_info>()
                                {
                                        new condition_event_info(){id = "91edae90-8aa8-423c-beef-a88fea61285e" ,  events = new List<do_event_info>()
                                            {
                                                new do_event_info(){id = "7102fefa-74cb-4850-9bad-a71c0bf15777" , do_event = eventtype.event_ext , event_ext_name = "curr-page-code-change" } ,
                                                new do_event_info(){id = "921a1791-33fe-4410-a3ef-e1261c0d32ef" , do_event = eventtype.list_refresh , is_asyn = false } ,
                                                new do_event_info(){id = "06ab81b5-97b4-4975-a6c0-a03c741381b2" , do_event = eventtype.do_event_ref , do_event_param = new param_info(){id = "a8729684-9a45-4a0b-9f8f-52d3575a6536" , target_uicode = "code-back-sltstyle" , ref_event_name = "events_after_click" } } ,
                                                new do_event_info(){do_event = eventtype.publish_subscriber , do_event_param = new param_info(){val = "give-up-upload"}} ,
                                                new do_event_info(){id = "08e359bf-c486-4535-9a27-240a89d8e29c" , do_event = eventtype.do_animation , do_event_delay = 200 , do_event_param = new param_info(){id = "6ad05111-4c34-45c8-b674-f784e45388ae" , target_uicode = "page-pho-upload" , animation_type = ShaderEffectType.Transition_Blinds_Hide , animation_dur_millsec = 801 , visible_after_event = false} , events_after_done = new List<condition_event_info>() { 
                                                        new condition_event_info(){id = "69b2a9cc-3408-40e1-9c27-c5ef93d07a00" ,  events = new List<do_event_info>()
                                                            {
                                                                new do_event_info(){id = "58a65579-54f9-4fc9-85a5-44b93b6f9a56" , do_event = eventtype.hide , do_event_param = new param_info(){id = "cf6b5fe9-957b-421b-9b8d-1a5d63f76ece" , target_uicode = "page-pho-upload" } }
                                                            }
                                                    }}}
                                            }
                                    }}},
                        }}
                },
                events_after_loaded = new List<condition_event_info>()
                {
                    new condition_event_info(){id = "59db83ae-80b8-44c2-9414-c967a1edb5e9" ,  events = new List<do_event_info>()
                        {
                            new do_event_info(){id = "a85b1f00-ae67-421e-a24e-b77cdc6fd26d" , do_event = eventtype.event_ext , do_event_param = new param_info(){id = "1f9ba37a-6efd-47c5-bbfc-4630dda16dcc" , val = "300"} , event_name = "更新socket数据获取频率" , event_ext_name = "update-socket-interval" } ,
                            new do_event_info(){id = "a32ccf06-a871-4783-87f4-9e76d4d5be39" , do_event = eventtype.event_ext , is_asyn = false , event_ext_name = "pause-loading" } ,
                            new do_event_info(){id = "cc140a9e-544a-484d-b73c-613c348a7782" , do_event = eventtype.event_ext , is_asyn = false , do_event_param = new param_info(){id = "0b7a3839-c400-4b03-81fa-a0dae4ee8439" , target_uicode = "pay-loading"} , event_ext_name = "resume-loading" } ,
                            new do_event_info(){id = "d46bf696-ad32-4aaf-acf8-5fe4c3ab7cf6" , do_event = eventtype.hide , is_asyn = false , do_event_param = new param_info(){id = "2799a79b-b86c-4c5c-b82b-e899b4e33ce5" , target_uicode = "container-upload-success"} } ,
                            new do_event_info(){id = "c0be687e-53c8-47cf-8263-2979d46cccdd" , do_event = eventtype.visible , is_asyn = false , do_event_param = new param_info(){id = "96a75308-e6ee-4997-9664-ab93baad0398" , target_uicode = "container-addr-qr"} } ,
                            new do_event_info(){id = "d9f6623d-7c0f-42aa-b953-7fc17ca9f03b" , do_event = eventtype.publish_subscriber , do_event_param = new param_info(){id = "81d84735-f633-4db9-9bdb-75e469fc9813" , val = "page-pho-upload-page-load"} } ,
                            new do_event_info(){id = "53313cad-58fc-4408-9680-5cceb30239ba" , do_event = eventtype.do_animation , do_event_delay = 100 , do_event_param = new param_info(){id = "07d8fbe6-f476-471b-aeea-0db92c3ba981" , target_uicode = "page-pho-upload" , animation_type = ShaderEffectType.Transition_Blinds_Show , animation_dur_millsec = 567 , visible_after_event = true } }
                        }
                    }
                }};
            // Only the root leaves this method; the success container and the countdown are
            // reachable solely through its centered container. Its load events are listed in this
            // order: update-socket-interval with val 300, then pause-loading and resume-loading on
            // pay-loading (both is_asyn false). They go on to hide container-upload-success, show
            // container-addr-qr, publish page-pho-upload-page-load and, 100 ms later, run a 567 ms
            // blinds-show. That blinds-show is the only event in this tree with
            // visible_after_event true on this page, so it is what turns the hidden root visible.
            return pageUpload;
        }
    }
}
