/*
 * Builds the photo-type selection screen as one nested tree of uiitem_base nodes, and pairs it
 * with a view model that fills the screen's style preview image. GetPage creates the view model,
 * and its constructor subscribes Do_Update_StylePreview under the key "photype-page-loaded". The
 * page's events_after_loaded list publishes that same key, so loading the page triggers the
 * preview update. That update reads the demo image path from GlobalInfo.key_val_dict and sends it
 * to the layer whose uicode is "img-sltphotype-aipreview". Only these matching strings tie the two
 * classes together. The page has two choice buttons, which open the upload page or the camera
 * page, and home and back icons that run animated page transitions.
 */
using System.Collections.Generic;


namespace PhotoApp.View
{
    #region
    /// <summary>
    /// Has no fields. Its whole job is the subscription made in the constructor and the preview
    /// refresh that the subscription points at.
    /// </summary>
    public class SltPhoType_ViewModel
    {
        /// <summary>
        /// The subscription exists only once an instance has been built. In the shown code that
        /// happens in H_Page_PhotoTypeSlt.GetPage, so GetPage must run before the page's loaded
        /// events publish the key.
        /// </summary>
        public SltPhoType_ViewModel()
        {
            // This key string must match the val of the publish_subscriber event in the page's
            // events_after_loaded list. If the two strings differ, the preview is never refreshed
            // when the page appears.
            System.MsgManager.AddActionToSubscriber("photype-page-loaded", Do_Update_StylePreview);
        }

        /// <summary>
        /// Takes the demo image path kept under "curr-demo-img-file-path" in the shared key/value
        /// store. If the path is usable, it asks the UI instance to show it in the preview image
        /// layer. Otherwise it publishes an error message and leaves the preview untouched.
        /// </summary>
        public void Do_Update_StylePreview()
        {
            // The three tests are joined by ||, which short-circuits. The entry is read only after
            // ContainsKey succeeds, and File.Exists runs only when the value is not null, empty or
            // whitespace. Any one failing test is enough to take the error path. For example, a
            // key that holds "   " stops at the second test and never reaches the file check.
            if (!System.GlobalInfo.key_val_dict.ContainsKey("curr-demo-img-file-path") ||
               string.IsNullOrWhiteSpace(System.GlobalInfo.key_val_dict["curr-demo-img-file-path"]) ||
               !System.IO.File.Exists(System.GlobalInfo.key_val_dict["curr-demo-img-file-path"]))
            {
                // Sends the message through the same MsgManager, tagged as a UI error. The text
                // goes through PepeLang.trans before it is published, so the message is passed
                // through the translation lookup rather than shown raw.
                System.MsgManager.PublishMsg(PhotoApp.Enums.PubMsgType.Message,
                    new object[] { PhotoApp.Enums.LogMessageType.UI_Error, System.PepeLang.trans("风格预览图缺失！") });
                // Returning here skips building the event, so the preview layer keeps whatever
                // image it showed before, or none.
                return;
            }
            // Reads the value again after the guard has passed. The event below therefore carries
            // exactly the path that was just checked for existence, unless the store changes in
            // between.
            string curr_demo_img_path = System.GlobalInfo.key_val_dict["curr-demo-img-file-path"];
            // Builds an img_path_changed event. Its target_uicode equals the uicode of the preview
            // Img layer declared in GetPage (588 by 457 at left 666, top 247). If that uicode is
            // renamed in either place, the event no longer reaches the layer.
            var do_event = new System.do_event_info()
            {
                do_event = System.eventtype.img_path_changed,
                do_event_param = new System.param_info()
                {
                    target_uicode = "img-sltphotype-aipreview",
                    val_img_path = curr_demo_img_path
                }
            };
            // Hands the single event to the UI instance, which is the only point where this class
            // touches the page itself. The view model never holds a reference to the uiitem_base
            // tree.
            System.UI_INST.do_events(do_event);
        }
    }

    /// <summary>
    /// Builds the definition of the "page-sltphotype" page. It also keeps the view model that
    /// supplies the page's preview image.
    /// </summary>
    public class H_Page_PhotoTypeSlt
    {
        #region 拍照方式
        /// <summary>
        /// Each call returns a freshly built tree and also replaces the model field with a new view
        /// model. Every node carries a fixed id and uicode, so the tree has the same shape and
        /// identifiers every time.
        /// </summary>
        public System.uiitem_base GetPage()
        {
            // Creating the view model here is what registers the "photype-page-loaded" handler. It
            // has to happen before the tree's loaded events run, and building the tree in the same
            // call guarantees that.
            model = new SltPhoType_ViewModel();

            // The root starts with visible set to false and a 1920 by 1080 design size that
            // fit_to_screen_scl scales to the screen. It becomes visible through the last loaded
            // event, a ripple animation with visible_after_event set to true. Its uicode
            // "page-sltphotype" is the name the back and home transitions target.
            return           new System.uiitem_base()
            {
                id = "fae0c323-eabb-4821-99ce-0d6af070ff3e",
                uicode = "page-sltphotype",
                uiname = "选择拍照方式",
                visible = false,
                width = 1920,
                height = 1080,
                fit_to_screen_scl = true,
                 ele_childs = new List<System.uiitem_base>()
                {
                    new System.uiitem_base()
                    {
                        // The first two children are full-screen 1920 by 1080 layers listed before
                        // the content. The first draws an image file with the "AcrylicBrush"
                        // effect. The second lays a flat bg_color of "80,0,0,0" over it.
                        id = "55a8540e-3161-4372-86f4-3abbf6024666",
                        uicode = "ea7fd851-7baa-46ee-b425-4ead3e06c5ff",
                        uiname = "亚克力毛玻璃背景",
                        layer_type = System.layertype.PureColor,
                        width = 1920,
                        height = 1080,
                        fit_to_screen_scl = true,
                        bitmap_caling_mode = System.bitmap_caling_mode.HighQuality,
                        file_path = "solu_assets\\screen-ver\\img_pay_qr_bg_up.png",
                        effect_name = "AcrylicBrush"
                    },
                    new System.uiitem_base()
                    {
                        id = "3cec6913-e346-432c-90a2-fa4d7940f928",
                        uicode = "d20579c2-057f-447b-a491-c12f7b6980a8",
                        layer_type = System.layertype.PureColor,
                        width = 1920,
                        height = 1080,
                        fit_to_screen_scl = true,
                        bg_color = "80,0,0,0"
                    },
                    new System.uiitem_base()
                    {
                        id = "d6fd4664-56b5-4361-9c8b-6c00e9a388cc",
                        uicode = "0811eb98-dad3-4cf0-8163-b28b452d1aaa",
                        enable_viewbox_corner = true,
                        horizontalAlignment = System.HorizontalAlignment.Left,
                        verticalAlignment = System.VerticalAlignment.Top,
                        width = 1920,
                        height = 1080,
                        enable_align_correct = true,
                        ele_childs = new List<System.uiitem_base>()
                        {
                            new System.uiitem_base()
                            {
                                // Every interactive and visible element of the page sits inside
                                // this 1920 by 1080 container, placed by left and top in design
                                // pixels. The layout is centred on x = 960. The title spans 780 to
                                // 1136 (356 wide), the label spans 729 to 1189, and the two
                                // buttons span 498 to 914 and 998 to 1414. The midpoint of the
                                // button pair is (498 + 1414) / 2 = 956.
                                id = "25077b00-b820-41b2-b6a4-216bd5dafa72",
                                uicode = "a076cc3b-de11-4ff5-a9b5-9761c5899fd8",
                                stretch = System.Stretch.Fill,
                                width = 1920,
                                height = 1080,
                                fit_to_screen_scl = true,
                                bg_color = "0,0,0,0",
                                ele_childs = new List<System.uiitem_base>()
                                {
                                    #region preview img
                                     new System.uiitem_base()
                                    {
                                         // The view model writes its image path into this layer by
                                         // matching the uicode. It has no file_path of its own, so
                                         // it stays empty until Do_Update_StylePreview succeeds.
                                         // Horizontally it runs from 666 to 666 + 588 = 1254,
                                         // which centres it on 960.
                                         id = "75547a7e-7941-475b-a009-6d06be22710d",
                                         uicode = "img-sltphotype-aipreview",
                                        uiname = "风格类型-预览图",
                                        layer_type = System.layertype.Img,
                                        width = 588,
                                        height = 457,
                                        left = 666,
                                        top = 247,
                           bitmap_caling_mode = System.bitmap_caling_mode.HighQuality
                                    },
                                    #endregion
                                    #region lable
                                     new System.uiitem_base()
                                    {
                                        id = "84c63934-9125-4cfb-a971-562540127b9f",
                                        uicode = "tipstr-slt-phostyle",
                                        uiname = "说明-当前已选择风格",
                           layer_type = System.layertype.Text,
                                        width = 460,
                                        height =30,
                                        left = 729,
                                        top = 724,
                           bitmap_caling_mode = System.bitmap_caling_mode.HighQuality,
                                         enable_click = false,
                                         text_color = "255,255,255,255",
                                        text = "当前已选择风格",
                                        text_font = "HarmonyOS Sans SC",
                                        ext_3 = "PureText"
                                    },
                                    #endregion
                                    #region 按钮-手机上传
                                     new System.uiitem_base()
                                    {
                                         id = "baa77170-70fe-4443-bd88-d4660f56ea6f",
                                         uicode = "btn-photype-pho",
                                        uiname = "按钮-手机上传",
                                         width = 416,
                                        height =176,
                                        left = 498,
                                        top = 836,
                           bitmap_caling_mode = System.bitmap_caling_mode.HighQuality,
                                           ele_childs = new List<System.uiitem_base>()
                                         {
                                              new System.uiitem_base()
                                            {
                                                // Each choice button stacks four 416-wide children
                                                // inside its 416 by 176 box. First comes a rounded
                                                // acrylic background with 10-pixel corners, then an
                                                // icon from y 15 to 100, then a title from y 120 to
                                                // 160. Last comes a full-size PureColor layer that
                                                // holds the click events. Every child except that
                                                // last layer has enable_click set to false.
                                                id = "3845d92d-163f-4c39-8659-220e13678474",
                                                uicode = "d8f21697-e6e6-4ebc-b5a7-081886edd457",
                                                uiname = "模糊背景",
                                                layer_type = System.layertype.PureColor,
                                                width = 416,
                                                height =176,
                                                corner = 10,
                                                corner_topLeft = 10,
                                                corner_topRight = 10,
                                                corner_bottomRight = 10,
                                                corner_bottomLeft =  10,
                              bitmap_caling_mode = System.bitmap_caling_mode.HighQuality,
                                                enable_click = false,
                                                border_thickness = "1",
                                                border_color = "255,255,255",
                                                text_color = "255,255,255,255",
                                                text = "返回",
                                                effect_name = "AcrylicBrush",
                                                text_font = "HarmonyOS Sans SC"
                                            },
                                            #region 按钮 icon
                                                   new System.uiitem_base()
                                                {
                                                    id = "6e9fd450-904b-4c9f-bd27-8e344fb9958d",
                                                    uicode = "d54ba219-fb01-4348-9249-060ceaf57efa",
                                                    layer_type = System.layertype.Img,
                                                    width = 416,
                                                    height =85,
                                                    top = 15,
                               bitmap_caling_mode = System.bitmap_caling_mode.HighQuality,
                                                    enable_click = false,
                                                    file_path = "solu_assets\\common\\photype-user.png",
                                                    text_color = "255,255,255,255",
                                                    text = "返 回",
                                                    text_font = "HarmonyOS Sans SC"
                                                },
                                            #endregion 
                                             #region 按钮 标题
                                                    new System.uiitem_base()
                                                {
                                                    id = "84058dca-5303-475a-ab39-5c203d4dda5d",
                                                    uicode = "btn-slt-prttype-back-copy-copy-copy",
                                                    layer_type = System.layertype.Text,
                                                    width = 416,
                                                    height =40,
                                                    top = 120,
                               bitmap_caling_mode = System.bitmap_caling_mode.HighQuality,
                                                    enable_click = false,
                                                    text_color = "255,255,255,255",
                                                    text = "手机上传",
                                                    text_font = "HarmonyOS Sans SC"
                                                },
                                            #endregion  
                                             #region 按钮 背景
                                                   new System.uiitem_base()
                                                {
                                                    id = "57dcac48-1f6d-487b-98b8-b82e9e14efc9",
                                                    uicode = "btn-slt-phoype-upload-ev",
                                                    uiname = "按钮-手机上传",
                                                    layer_type = System.layertype.PureColor,
                                                    width = 416,
                                                    height =176,
                               bitmap_caling_mode = System.bitmap_caling_mode.HighQuality,
                                                    bg_color = "1,138,138,138",
                                                        events_after_click = new List<System.condition_event_info>()
                                                    {
                                                        new System.condition_event_info()
                                                        {
                                                            // Clicking the upload button runs a single event.
                                                            // Unlike the camera button, it starts no live view.
                                                            id = "f2799615-75a1-497e-ad04-d565f783ee57",
                                                            events = new List<System.do_event_info>()
                                                            {
                                                                new System.do_event_info()
                                                                {
                                                                    // add_page is given "page-pho-upload" as its
                                                                    // target_uicode. This page stays defined as it is,
                                                                    // and the transition to the upload page is handled
                                                                    // by that page.
                                                                    id = "c40babff-416e-4f8d-a0c8-314f83152b2c",
                                                                    do_event = System.eventtype.add_page,
                                                                    do_event_param = new System.param_info()
                                                                    {
                                                                        id = "dad8a859-5937-4f8d-8639-c55fc2153055",
                                                                        target_uicode = "page-pho-upload",
                                                                    },
                                                                }
                                                            }
                                                        }
                                                    },
                                                },
                                            #endregion    
                                         },
                                        text_color = "255,255,255,255",
                                        text = "返回",
                                        text_font = "HarmonyOS Sans SC"
                                    },
                                    #endregion
                                     #region 自拍
                                     new System.uiitem_base()
                                    {
                                         id = "92cf23da-7df9-49d1-8642-da9ddc5328d7",
                                         uicode = "btn-photype-device",
                                        uiname = "按钮-拍照",
                                         width = 416,
                                        height =176,
                                        left = 998,
                                        top = 836,
                           bitmap_caling_mode = System.bitmap_caling_mode.HighQuality,
                                           ele_childs = new List<System.uiitem_base>()
                                         {

                                              new System.uiitem_base()
                                            {
                                                // Same structure as the upload button, shifted to
                                                // left = 998. Its 416-wide box starts 998 − 914 = 84
                                                // pixels after the upload button ends. Only the icon
                                                // file, the title text and the click events differ.
                                                id = "ad4440ed-c640-4df4-a4b3-1060cab25cfa",
                                                uicode = "4454ef57-5586-414f-a694-08d0d03949df",
                                                uiname = "模糊背景",
                                                layer_type = System.layertype.PureColor,
                                                width = 416,
                                                height =176,
                                                corner = 10,
                                                corner_topLeft = 10,
                                                corner_topRight = 10,
                                                corner_bottomRight = 10,
                                                corner_bottomLeft =  10,
                              bitmap_caling_mode = System.bitmap_caling_mode.HighQuality,
                                                enable_click = false,
                                                border_thickness = "1",
                                                border_color = "255,255,255",
                                                text_color = "255,255,255,255",
                                                text = "返回",
                                                effect_name = "AcrylicBrush",
                                                text_font = "HarmonyOS Sans SC"
                                            },
                                            #region 按钮 icon
                                                   new System.uiitem_base()
                                                {
                                                    id = "a5278ae4-6c37-40db-9fc9-d3a3e2be3983",
                                                    uicode = "2392763d-7bd6-483f-b971-a55f8d3a1136",
                                                    layer_type = System.layertype.Img,
                                                    width = 416,
                                                    height =85,
                                                    top = 15,
                               bitmap_caling_mode = System.bitmap_caling_mode.HighQuality,
                                                    file_path = "solu_assets\\common\\photype-pho.png"
                                                },
                                            #endregion 
                                             #region 按钮 标题
                                                    new System.uiitem_base()
                                                {
                                                    id = "bb5cb662-1d64-4396-9282-ae95e635658e",
                                                    uicode = "btn-slt-prttype-back-copy-copy-copy-copy",
                                                    layer_type = System.layertype.Text,
                                                    width = 416,
                                                    height =40,
                                                    top = 120,
                               bitmap_caling_mode = System.bitmap_caling_mode.HighQuality,
                                                    enable_click = false,
                                                    text_color = "255,255,255,255",
                                                    text = "拍 照",
                                                    text_font = "HarmonyOS Sans SC"
                                                },
                                            #endregion  
                                             #region 按钮 背景
                                                   new System.uiitem_base()
                                                {
                                                    id = "0a478613-6163-4f37-a1a6-09320c8d75f6",
                                                    uicode = "btn-slt-phoype-cam-ev",
                                                    uiname = "按钮-拍照",
                                                    layer_type = System.layertype.PureColor,
                                                    width = 416,
                                                    height =176,
                               bitmap_caling_mode = System.bitmap_caling_mode.HighQuality,
                                                    bg_color = "1,138,138,138",
                                                        events_after_click = new List<System.condition_event_info>()
                                                    {
                                                        new System.condition_event_info()
                                                        {
                                                            // Clicking the camera button runs two events in list
                                                            // order. The first opens the camera page, and the
                                                            // second starts the live view.
                                                            id = "e717cace-e746-4505-a154-99b8048c3e1a",
                                                            events = new List<System.do_event_info>()
                                                            {
                                                                new System.do_event_info()
                                                                {
                                                                    // Opens "page-pho-main" first. The following
                                                                    // start_real_liveview event names "page-sltphotype"
                                                                    // as its target_uicode and waits do_event_delay =
                                                                    // 1000 before it runs.
                                                                    id = "1218ef52-8263-4850-972c-0c62fe425f8c",
                                                                    do_event = System.eventtype.add_page,
                                                                    do_event_param = new System.param_info()
                                                                    {
                                                                        id = "8a33b7a0-ef8d-4a8d-af7d-04850dab494a",
                                                                        target_uicode = "page-pho-main",
                                                                    },
                                                                },
                                                                new System.do_event_info()
                                                                {
                                                                    id = "4d4072eb-3a19-4706-85aa-d235cc970114",
                                                                    do_event = System.eventtype.start_real_liveview,
                                                                    do_event_delay = 1000,// 避免点击 createnew 时差
                                                                     do_event_param = new System.param_info()
                                                                    {
                                                                        id = "142ec0a2-c199-4564-b599-9fea6ea75b82",
                                                                        target_uicode = "page-sltphotype",
                                                                    },
                                                                }
                                                            }
                                                        }
                                                    },
                                                },
                                            #endregion    
                                         },
                                        text_color = "255,255,255,255",
                                        text = "返回",
                                        text_font = "HarmonyOS Sans SC"
                                    },
                                    #endregion
                                    #region 返回主页
                                    new System.uiitem_base()
                                    {
                                        id ="5af359d3-39b6-4040-9b36-e376ed02867a",
                                        uicode = "code-gohome-sltphotype",
                                        uiname = "返回主页",
                                        layer_type = System.layertype.Img,
                                        width = 76,
                                        height =76,
                                        left = 604,
                                        top = 70,
                                        enable_btnstyle = true,
                                        file_path = "solu_assets\\screen-ver\\home.png",
                                        events_after_click = new List<System.condition_event_info>()
                                        {
                                            new System.condition_event_info()
                                            {
                                                // The home icon runs a chain in list order. It
                                                // publishes "home", refreshes the list
                                                // synchronously, makes "page-default" visible, and
                                                // then after 200 runs an 801-long ripple on this
                                                // page and "ai1-page_slt_comic_style". The animation
                                                // has visible_after_event set to false, and its
                                                // events_after_done then run a visible event on the
                                                // same two uicodes.
                                                id = "e2fd8b45-29aa-40aa-b926-2b576ce42c46",
                                                events = new List<System.do_event_info>()
                                                {
                                                    new System.do_event_info()
                                                    {
                                                        // Publishes "home" through the same
                                                        // publish_subscriber mechanism the loaded events use
                                                        // for "photype-page-loaded". Whatever is subscribed
                                                        // to "home" runs first in this chain, before the
                                                        // list refresh and the page switch.
                                                        id = "8c35e625-1ef5-47ca-b089-19ef984fc81e",
                                                        do_event = System.eventtype.publish_subscriber,
                                                        do_event_param = new System.param_info()
                                                        {
                                                            id = "568c4e30-ac7f-4b01-aec7-d8857a2a5dce",
                                                            val = "home",
                                                        },
                                                    },
                                                     new System.do_event_info()
                                                    {
                                                        id = "912c0dcd-3162-45ae-8d68-55d172e6b503",
                                                        do_event = System.eventtype.list_refresh,
                                                        is_asyn = false
                                                    },
                                                    new System.do_event_info()
                                                    {
                                                        id = "b9911522-9697-4614-b8e3-adf287fdbda5",
                                                        do_event = System.eventtype.visible,
                                                        is_asyn = false,
                                                        do_event_param = new System.param_info()
                                                        {
                                                            id = "5c8d5d9f-cc1f-4eb1-9cc8-404378c89af6",
                                                            target_uicode = "page-default",
                                                        },
                                                    },
                                                    new System.do_event_info()
                                                    {
                                                        id = "bf9002e1-f1c2-4827-9880-23ae2e99e4a6",
                                                        do_event = System.eventtype.do_animation,
                                                        do_event_delay = 200,
                                                        do_event_param = new System.param_info()
                                                        {
                                                            id = "d529fca7-fb34-4bca-9caa-4c80279c92bc",
                                                            animation_type = System.ShaderEffectType.Distortion_Ripple_Show,
                                                            animation_dur_millsec = 801,
                                                            visible_after_event = false,
                                                            target_uicode = "page-sltphotype,ai1-page_slt_comic_style"
                                                        },
                                                        events_after_done = new List<System.condition_event_info>()
                                                        {
                                                            new System.condition_event_info()
                                                            {
                                                                // Runs only after the 801 ripple has finished, so
                                                                // the visible event below does not overlap the
                                                                // animation.
                                                                id = "c164d2a4-bc61-40fa-a5ae-732f83774814",
                                                                events = new List<System.do_event_info>()
                                                                {
                                                                    new System.do_event_info()
                                                                    {
                                                                        // Its target_uicode holds two uicodes joined by a
                                                                        // comma, the same pair the ripple animated. Changing
                                                                        // one of the two strings without the other makes the
                                                                        // animation and the follow-up act on different
                                                                        // pages.
                                                                        id = "205b63b6-27f6-4af8-aa58-cf4cf77c525c",
                                                                        do_event = System.eventtype.visible,
                                                                        do_event_param = new System.param_info()
                                                                        {
                                                                            id = "ff5dad99-ccd6-4b03-8c2f-cc8e71a3132b",
                                                                            target_uicode = "page-sltphotype,ai1-page_slt_comic_style"
                                                                        },
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    },
                                    #endregion
                                    #region title
                                    new System.uiitem_base()
                                    {
                                        id ="cb287e42-1958-4500-ba6f-db36c5c7b675",
                                        uicode = "img-title-sltphotype",
                                        uiname = "顶部title图片",
                                        layer_type = System.layertype.Img,
                                        width = 356,
                                        height =128,
                                        left = 780,
                                        top = 40,
                                        bitmap_caling_mode = System.bitmap_caling_mode.HighQuality,
                                        file_path = "solu_assets\\screen-ver\\title-pho.png"
                                    },
                                    #endregion
                                    #region 返回上一个页面
                                    new System.uiitem_base()
                                    {
                                        id ="b396b080-f552-46ed-be65-fc28a2a68bab",
                                        uicode = "code-back-sltphotype",
                                        uiname = "返回上一个页面",
                                        layer_type = System.layertype.Img,
                                        width = 76,
                                        height =76,
                                        left = 1236,
                                        top = 70,
                                        enable_btnstyle = true,
                                        file_path = "solu_assets\\screen-ver\\back.png",
                                        events_after_click = new List<System.condition_event_info>()
                                        {
                                            new System.condition_event_info()
                                            {
                                                // The back icon runs a chain in list order. It
                                                // raises "curr-page-code-change", refreshes the list
                                                // synchronously, and adds the page named
                                                // "code-back-sltstyle". After 200 it runs an
                                                // 801-long ripple on "page-sltphotype" alone with
                                                // visible_after_event set to false, and then runs a
                                                // visible event on it once the ripple is done.
                                                id = "a0a2b855-92b0-43c5-9795-40c6e2e5574d",
                                                events = new List<System.do_event_info>()
                                                {
                                                    new System.do_event_info()
                                                    {
                                                        // Runs as an event_ext identified only by
                                                        // event_ext_name, with no do_event_param. Any data
                                                        // it needs has to come from outside this event
                                                        // definition.
                                                        id = "2459c7df-2682-48f2-9415-929030552945",
                                                        do_event = System.eventtype.event_ext,
                                                        event_ext_name = "curr-page-code-change",
                                                    },
                                                     new System.do_event_info()
                                                    {
                                                        id = "fe47c321-59c9-40f5-8fe7-05c2d535fe27",
                                                        do_event = System.eventtype.list_refresh,
                                                        is_asyn = false
                                                    },
                                                      new System.do_event_info()
                                                    {
                                                        id = "93d9436b-bc8a-4809-82e1-76516d186efb",
                                                        do_event = System.eventtype.add_page,
                                                        do_event_param = new System.param_info()
                                                        {
                                                            id = "c2d0aade-000e-41d7-9dc7-4349eb7862e6",
                                                            target_uicode = "code-back-sltstyle",
                                                        },
                                                    },
                                                    new System.do_event_info()
                                                    {
                                                        id = "48eb2389-63d6-41ed-b191-3093411a4800",
                                                        do_event = System.eventtype.do_animation,
                                                        do_event_delay = 200,
                                                        do_event_param = new System.param_info()
                                                        {
                                                            id = "3c88a77e-85eb-4339-8aaa-29a23a69a903",
                                                            animation_type = System.ShaderEffectType.Distortion_Ripple_Show,
                                                            animation_dur_millsec = 801,
                                                            visible_after_event = false,
                                                            target_uicode = "page-sltphotype"
                                                        },
                                                        events_after_done = new List<System.condition_event_info>()
                                                        {
                                                            new System.condition_event_info()
                                                            {
                                                                // Starts only after the back transition's 801 ripple
                                                                // has completed.
                                                                id = "c4277ecd-b1e8-45f1-a4fc-ddfa066db038",
                                                                events = new List<System.do_event_info>()
                                                                {
                                                                    new System.do_event_info()
                                                                    {
                                                                        // Targets only "page-sltphotype". The home chain
                                                                        // instead also covers "ai1-page_slt_comic_style".
                                                                        id = "64c2864e-5062-49ce-85a0-a131d60637b3",
                                                                        do_event = System.eventtype.visible,
                                                                        do_event_param = new System.param_info()
                                                                        {
                                                                            id = "1a08cf01-7ce7-48b3-ae01-b01a01acc8ac",
                                                                            target_uicode = "page-sltphotype",
                                                                        },
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    },
                                    #endregion
                                }
                            },
                       }
                    },
                },
                events_after_loaded = new List<System.condition_event_info>()
                {
                    new System.condition_event_info()
                    {
                        // Runs when the page loads, in list order. It sets the socket interval,
                        // pauses the loading indicator synchronously and publishes
                        // "photype-page-loaded" to trigger the preview update. It then resumes
                        // "pay-loading" synchronously and finally, after 100, plays a 567-long
                        // ripple with visible_after_event set to true to reveal the page.
                        id = "dc55c372-5ee4-4b39-ae93-d9a1f0a22033",
                        events = new List<System.do_event_info>()
                        {
                            new System.do_event_info()
                            {
                                // The interval is passed as the string "300" in val, under the
                                // event name "update-socket-interval". Whatever handles that name
                                // has to parse the string.
                                id = "e7c809e2-d6e9-49e5-98ac-8e0dbcd4b234",
                                do_event = System.eventtype.event_ext,
                                do_event_param = new System.param_info()
                                {
                                    id = "caaac39b-f979-4f34-bab7-6e901355f758",
                                    val = "300",
                                },
                                event_name = "更新socket数据获取频率",
                                event_ext_name = "update-socket-interval",
                            },
                            new System.do_event_info()
                            {
                                id = "c57d1d3a-b511-47b5-b1b6-21fa589ae143",
                                do_event = System.eventtype.event_ext,
                                is_asyn = false,
                                event_ext_name = "pause-loading",
                            },
                            new System.do_event_info()
                            {
                                id = "e0696346-9d7d-4d13-bdce-b82c44f6a784",
                                do_event = System.eventtype.publish_subscriber,
                                do_event_param = new System.param_info()
                                {
                                    id = "df1bb8e1-5566-4853-ba50-8b7364d88402",
                                    val = "photype-page-loaded",
                                },
                            },
                            new System.do_event_info()
                            {
                                id = "c9f9710d-0cd6-4e0b-96ee-67646b5b3329",
                                do_event = System.eventtype.event_ext,
                              event_ext_name = "resume-loading",
                                is_asyn = false,
                                do_event_param = new System.param_info()
                                {
                                    id = "d980a6f2-dc5d-4eb8-9a0a-181cb52b5240",
                                    target_uicode = "pay-loading",
                                }
                            },
                                new System.do_event_info()
                                {
                                    id = "84739ae5-e873-41a2-b45d-1628bf633845",
                                    do_event = System.eventtype.do_animation,
                                    do_event_delay = 100,
                                    do_event_param = new System.param_info()
                                    {
                                        id = "dabf375c-1e95-47ed-ac30-3a16abfb855c",
                                        animation_type = System.ShaderEffectType.Distortion_Ripple_Show,
                                        animation_dur_millsec = 567,
                                        visible_after_event = true,
                                        target_uicode = "page-sltphotype"
                                    },
                                }
                            }
                        }
                    }
            };
        }
        /// <summary>
        /// Holds the view model created by the most recent GetPage call. Each call replaces the
        /// reference with a new instance.
        /// </summary>
        private SltPhoType_ViewModel model = null;

        #endregion
    }
    #endregion
}
