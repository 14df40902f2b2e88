/*
 * Builds, as a plain object tree, the description of one full-screen 1920x1080 page whose uicode
 * is page-pho-upload: a QR-code state and an upload-success state inside a centered container,
 * plus a countdown, a home button, a title and a back button. Nothing here draws or handles input
 * directly; behavior is expressed as lists of do_event_info entries attached to
 * events_after_loaded, events_after_click, events_after_pagetimeout or events_after_done, which
 * name their targets by uicode. GetPage creates the root, then fills it top-down, reaching back
 * into already-added children by list index to attach their children and events, so the order of
 * every Add call is part of the structure. On load the page hides the success state, shows the QR
 * state and plays a pixelate animation, while its buttons add or hide pages, publish string keys
 * or replay other elements' click events.
 */
using Lib.Model;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using HorizontalAlignment = System.HorizontalAlignment;
using VerticalAlignment = System.VerticalAlignment;
using Stretch = System.Stretch;

namespace PhotoApp.View
{
    public class H_Page_PhotoUpload
    {
        /// <summary>
        /// Holds the view model created by the most recent GetPage call; it stays null until
        /// GetPage first runs.
        /// </summary>
        UploadPho_ViewModel model = null;
        /// <summary>
        /// Each call builds a brand-new tree with no caching between calls, so two calls return
        /// independent objects. The returned root starts with visible = false, and its own
        /// events_after_loaded list ends with an animation whose visible_after_event is true.
        /// </summary>
        public uiitem_base GetPage()
        {
            // Replaces any view model left by a previous call on this instance.
            model = new UploadPho_ViewModel();

            // Root page item. Its uicode page-pho-upload is the name that events further down use
            // to target this page itself for animations, add_page and hide, so renaming it means
            // updating every one of those target strings.
            uiitem_base _界面1 = new uiitem_base() { id = "43381554-b0e4-4d23-ba2e-ab888f591c8a", fit_to_screen_scl = true, height = 1080, width = 1920, uicode = "page-pho-upload", uiname = "扫码上传照片", visible = false };
            // Root children by index: 0 is the acrylic layer, 1 the tinted layer and 2 the content
            // container. Later lines address the container as ele_childs[2], so a new root child
            // must be appended after it, or every [2] below must change.
            _界面1.ele_childs = new List<uiitem_base>();
            // First full-screen PureColor layer. It sets effect_name AcrylicBrush and no bg_color.
            _界面1.ele_childs.Add(new uiitem_base() { id = "f021f766-f026-43de-b390-3b520b710306", fit_to_screen_scl = true, height = 1080, width = 1920, uicode = "3487e833-df92-4219-b70b-0652bb44f7a2", effect_name = "AcrylicBrush", layer_type = layertype.PureColor });
            // Second full-screen PureColor layer, added after the acrylic one. It carries a plain
            // bg_color instead of an effect.
            _界面1.ele_childs.Add(new uiitem_base() { id = "d8a003c4-e00f-4c2c-9f9e-16a406d1aab6", fit_to_screen_scl = true, height = 1080, width = 1920, uicode = "ef2bbd2b-21a9-46ec-b14c-69fdfbaa9e98", bg_color = "80,0,0,0", layer_type = layertype.PureColor });
            // Content container, centered both ways at the same 1920x1080 design size with
            // enable_viewbox_corner and enable_align_correct set. Its children by index: 0
            // container-addr-qr, 1 container-upload-success, 2 countdown, 3 home button, 4 title
            // image, 5 back button.
            _界面1.ele_childs.Add(new uiitem_base() { id = "85164812-3d5e-43fc-ae2d-823898079d64", enable_viewbox_corner = true, horizontalAlignment = HorizontalAlignment.Center, verticalAlignment = VerticalAlignment.Center, height = 1080, width = 1920, uicode = "6c6bf997-3fce-49b3-8be4-83f87abfdf60", enable_align_correct = true });
            _界面1.ele_childs[2].ele_childs = new List<uiitem_base>();
            // Waiting-for-scan state, with radius 30 on every corner, a transparent bg_color and
            // top = 50. Its children by index: 0 QR image, 1 instruction text, 2
            // btn-upload-giveup, 3 btn-upload-back. The load events toggle it against
            // container-upload-success by uicode, so this uicode must match those targets.
            _界面1.ele_childs[2].ele_childs.Add(new uiitem_base() { id = "7003ff82-b91b-41ab-b9c2-a67e5f0acc39", corner = 30, top = 50, stretch = Stretch.UniformToFill, height = 1080, width = 1920, uicode = "container-addr-qr", uiname = "二维码地址", corner_bottomLeft = 30, corner_bottomRight = 30, corner_topLeft = 30, corner_topRight = 30, bg_color = "0,0,0,0" });
            // Created on the QR container just added, which the lines below reach as
            // ele_childs[2].ele_childs[0].
            _界面1.ele_childs[2].ele_childs[0].ele_childs = new List<uiitem_base>();
            _界面1.ele_childs[2].ele_childs[0].ele_childs.Add(new uiitem_base() { id = "38807b7d-810b-4314-915f-a2b55a5641be", bitmap_caling_mode = bitmap_caling_mode.HighQuality, file_path = "cache\\upld.addr.png", height = 457, left = 666, top = 197, width = 588, uicode = "img-uploadaddr-qr", uiname = "地址二维码", layer_type = layertype.Img });
            // Instruction text placed below the QR image: the image ends at 197 + 457 = 654 and
            // the text starts at 674. It is centered at 729 + 460 / 2 = 959.
            _界面1.ele_childs[2].ele_childs[0].ele_childs.Add(new uiitem_base() { id = "3371606e-749c-4058-a7f4-6b7bc5baf5cc", bitmap_caling_mode = bitmap_caling_mode.HighQuality, enable_click = false, text_color = "255,255,255,255", text_font = "HarmonyOS Sans SC", height = 30, left = 729, text = "请扫描上方二维码，在打开的网页中上传照片", top = 674, width = 460, uicode = "text-upload-todo-message", uiname = "说明-扫码上传提醒", layer_type = layertype.Text });
            // Index 2 of the QR state: an outer frame named btn-upload-giveup with no layer_type
            // and no events of its own. Its four children, added below, supply the look, and the
            // click events sit on its last child. Centered at 748 + 416 / 2 = 956. Its own text
            // repeats the value used by the other frames; the wording shown as the label is set on
            // its child at index 2.
            _界面1.ele_childs[2].ele_childs[0].ele_childs.Add(new uiitem_base()
            {
                id = "d3b6984b-e650-4adc-9e00-7ea6bd6f18ac",
                bitmap_caling_mode = bitmap_caling_mode.HighQuality,
                text_color = "255,255,255,255", text_font = "HarmonyOS Sans SC",
                height = 176,
                left = 748,
                text = "返回",
                top = 786,
                width = 416,
                uicode = "btn-upload-giveup",
                uiname = "按钮-不想上传了",
            });

            // Children of the give-up frame by index: 0 rounded acrylic background, 1 icon, 2
            // label, 3 overlay that carries the click events. The lines below reach the overlay as
            // ele_childs[3], so these four Adds must keep this order.
            _界面1.ele_childs[2].ele_childs[0].ele_childs[2].ele_childs = new List<uiitem_base>();
            // Background with radius 10 on each corner, a 1 px white border and the AcrylicBrush
            // effect. Its enable_click is off, as on the label, so the overlay at index 3 is the
            // child given click events.
            _界面1.ele_childs[2].ele_childs[0].ele_childs[2].ele_childs.Add(new uiitem_base() { id = "5d4028bd-2484-4e0d-a527-26d66db8ba87", bitmap_caling_mode = bitmap_caling_mode.HighQuality, corner_bottomLeft = 10, corner_bottomRight = 10, corner_topLeft = 10, corner_topRight = 10, enable_click = false, border_thickness = "1", border_color = "255,255,255", text_color = "255,255,255,255", text_font = "HarmonyOS Sans SC", effect_name = "AcrylicBrush", height = 176, text = "返回", width = 416, uicode = "ac911c5a-b07c-4bbd-a549-d12d3675f137", uiname = "模糊背景", corner = 10, layer_type = layertype.PureColor });
            // Icon is 85 tall starting at top 15, so it ends at 100. That leaves room for the
            // label, which starts at 120.
            _界面1.ele_childs[2].ele_childs[0].ele_childs[2].ele_childs.Add(new uiitem_base() { id = "35b96d91-ba7d-4fdc-a85b-68026f675b99", bitmap_caling_mode = bitmap_caling_mode.HighQuality, file_path = "solu_assets\\common\\photype-pho.png", height = 85, top = 15, width = 416, uicode = "0accd446-1dae-44f9-be76-3259fa8c9cbd", layer_type = layertype.Img });
            // Label text. Its uicode is a chain of -copy suffixes, and nothing in this method
            // targets it.
            _界面1.ele_childs[2].ele_childs[0].ele_childs[2].ele_childs.Add(new uiitem_base() { id = "7057986b-ccc3-4d23-ace1-3bb013a9f692", bitmap_caling_mode = bitmap_caling_mode.HighQuality, enable_click = false, text_color = "255,255,255,255", text_font = "HarmonyOS Sans SC", height = 40, text = "不想上传了，去拍照", top = 120, width = 416, uicode = "btn-slt-prttype-back-copy-copy-copy-copy-copy", layer_type = layertype.Text });
            // Last child, covering the whole 416x176 frame as a PureColor layer with bg_color
            // 1,138,138,138. It is the only child of this frame given events_after_click.
            _界面1.ele_childs[2].ele_childs[0].ele_childs[2].ele_childs.Add(new uiitem_base() { id = "1bcae93d-721a-4c17-bc8d-e7e597bf53b1", bitmap_caling_mode = bitmap_caling_mode.HighQuality, bg_color = "1,138,138,138", height = 176, width = 416, uicode = "btn-slt-phoype-cam-ev-copy", uiname = "按钮-拍照", layer_type = layertype.PureColor });
            // Index 3 refers to the overlay just added. Its events_after_click list is created
            // here, before entries are appended through it.
            _界面1.ele_childs[2].ele_childs[0].ele_childs[2].ele_childs[3].events_after_click = new List<condition_event_info>();
            // A single condition_event_info with only an id set. The actions live in its events
            // list.
            _界面1.ele_childs[2].ele_childs[0].ele_childs[2].ele_childs[3].events_after_click.Add(new condition_event_info() { id = "bfc6cdcd-551b-4f7c-afcc-0e33571b6c42" });
            _界面1.ele_childs[2].ele_childs[0].ele_childs[2].ele_childs[3].events_after_click[0].events = new List<do_event_info>();
            // First action: add_page. Its target, page-pho-main, is set on the next line through
            // events[0].
            _界面1.ele_childs[2].ele_childs[0].ele_childs[2].ele_childs[3].events_after_click[0].events.Add(new do_event_info() { id = "d78430d3-257e-47ed-a761-0e9c89b964d6", do_event = eventtype.add_page });
            _界面1.ele_childs[2].ele_childs[0].ele_childs[2].ele_childs[3].events_after_click[0].events[0].do_event_param = new param_info() { id = "31d4e8eb-44eb-4313-a3a0-e2912302aea5", target_uicode = "page-pho-main" };
            // Second action: hide, delayed 1000 ms after the add_page above. target_uicode holds a
            // comma-separated list naming page-pho-upload and page-sltphotype, so one action
            // covers several pages.
            _界面1.ele_childs[2].ele_childs[0].ele_childs[2].ele_childs[3].events_after_click[0].events.Add(new do_event_info()
            {
                id = "7f4fa611-1656-496f-9e46-c84ea0a4bb93",
                do_event = eventtype.hide,
                do_event_delay = 1000,
                do_event_param = new param_info()
                {
                    id = "e477c6fd-3058-4e33-ab39-8ce64d7fd80d",
                    target_uicode = "page-pho-upload,page-sltphotype,"
                }
            });
            // Index 3 of the QR state: btn-upload-back. It occupies exactly the same 748,786
            // rectangle of 416x176 as btn-upload-giveup.
            _界面1.ele_childs[2].ele_childs[0].ele_childs.Add(new uiitem_base()
            {
                id = "df578a09-3c08-4789-919b-176ba9ed9581",
                bitmap_caling_mode = bitmap_caling_mode.HighQuality,
                text_color = "255,255,255,255", text_font = "HarmonyOS Sans SC",
                height = 176,
                left = 748,
                text = "返回",
                top = 786,
                width = 416,
                uicode = "btn-upload-back",
                uiname = "按钮-返回",
            });

            // Same four-part layout as the give-up frame, so ele_childs[3] below again means the
            // click overlay.
            _界面1.ele_childs[2].ele_childs[0].ele_childs[3].ele_childs = new List<uiitem_base>();
            _界面1.ele_childs[2].ele_childs[0].ele_childs[3].ele_childs.Add(new uiitem_base() { id = "6c20238b-8cd9-4dc0-b225-a41f11459074", bitmap_caling_mode = bitmap_caling_mode.HighQuality, corner_bottomLeft = 10, corner_bottomRight = 10, corner_topLeft = 10, corner_topRight = 10, enable_click = false, border_thickness = "1", border_color = "255,255,255", text_color = "255,255,255,255", text_font = "HarmonyOS Sans SC", effect_name = "AcrylicBrush", height = 176, text = "返回", width = 416, uicode = "3f593e4d-17b9-451c-8077-5506dff84dc0", uiname = "模糊背景", corner = 10, layer_type = layertype.PureColor });
            _界面1.ele_childs[2].ele_childs[0].ele_childs[3].ele_childs.Add(new uiitem_base() { id = "6476fe43-249f-4473-bc62-98010fed46b2", bitmap_caling_mode = bitmap_caling_mode.HighQuality, file_path = "solu_assets\\common\\photype-pho.png", height = 85, top = 15, width = 416, uicode = "fc45671a-7e76-492a-9262-9f963a37f854", layer_type = layertype.Img });
            _界面1.ele_childs[2].ele_childs[0].ele_childs[3].ele_childs.Add(new uiitem_base() { id = "90a159fb-ed60-4bf6-ada6-045693297757", bitmap_caling_mode = bitmap_caling_mode.HighQuality, enable_click = false, text_color = "255,255,255,255", text_font = "HarmonyOS Sans SC", height = 40, text = "不想上传了", top = 120, width = 416, uicode = "484f6e9e-be9d-4e1d-b2f0-7b6a5fbe1c8b", layer_type = layertype.Text });
            // Click overlay for btn-upload-back. It has the same size and color as the give-up
            // overlay, so the two differ only in their attached events.
            _界面1.ele_childs[2].ele_childs[0].ele_childs[3].ele_childs.Add(new uiitem_base() { id = "768ca34f-a054-40af-ae64-d90d0aedee51", bitmap_caling_mode = bitmap_caling_mode.HighQuality, bg_color = "1,138,138,138", height = 176, width = 416, uicode = "1cf6feb3-88c8-4d3c-97b5-fe1a93f5e0a0", uiname = "按钮-返回", layer_type = layertype.PureColor });
            // The events list belongs to the overlay at index 3 of btn-upload-back, not to the
            // frame itself.
            _界面1.ele_childs[2].ele_childs[0].ele_childs[3].ele_childs[3].events_after_click = new List<condition_event_info>();
            _界面1.ele_childs[2].ele_childs[0].ele_childs[3].ele_childs[3].events_after_click.Add(new condition_event_info() { id = "d63e5dd6-3c26-4d44-a23f-d9de42462af3" });
            _界面1.ele_childs[2].ele_childs[0].ele_childs[3].ele_childs[3].events_after_click[0].events = new List<do_event_info>();
            // The only action is a SwirlEffect_Show transition on page-pho-upload with
            // visible_after_event = false. Unlike the home and back buttons further down, no hide
            // is chained in events_after_done.
            _界面1.ele_childs[2].ele_childs[0].ele_childs[3].ele_childs[3].events_after_click[0].events.Add(new do_event_info()
            {
                id = "754316e8-4cfe-40ac-8039-a07c3bcd3e2f",
                do_event = eventtype.do_animation,
                do_event_param = new param_info()
                {
                    id = "47623da9-8bcd-423e-a646-c02af8d95be8",
                    animation_type = ShaderEffectType.Transition_SwirlEffect_Show,
                    visible_after_event = false,
                    target_uicode = "page-pho-upload"
                }
            });

            // After-upload state, added second so that it is ele_childs[2].ele_childs[1]. It has
            // the same geometry and rounding as the QR state. Its children by index: 0 preview
            // with four thumbnails, 1 success text, 2 btn-upload-re, 3 btn-upload-confirm.
            _界面1.ele_childs[2].ele_childs.Add(new uiitem_base() { id = "c6bcbd90-dd73-4fb7-9efd-8fe04d821a49", corner = 30, top = 50, stretch = Stretch.UniformToFill, height = 1080, width = 1920, uicode = "container-upload-success", uiname = "上传成功后", corner_bottomLeft = 30, corner_bottomRight = 30, corner_topLeft = 30, corner_topRight = 30, bg_color = "0,0,0,0" });
            _界面1.ele_childs[2].ele_childs[1].ele_childs = new List<uiitem_base>();
            _界面1.ele_childs[2].ele_childs[1].ele_childs.Add(new uiitem_base() { id = "f33cb6c5-dafe-4775-8beb-2504bc763066", bitmap_caling_mode = bitmap_caling_mode.HighQuality, file_path = "cache\\upload.jpg", height = 534, left = 266, top = 170, width = 1388, uicode = "img-user-upload-preview", uiname = "用户已经上传的图像", ext_1 = "TypeByName:UC_UploadList;" });
            _界面1.ele_childs[2].ele_childs[1].ele_childs[0].ele_childs = new List<uiitem_base>();
            // Thumbnails are placed by left/top at (0,0), (200,0), (0,200) and (200,280), in that
            // order.
            _界面1.ele_childs[2].ele_childs[1].ele_childs[0].ele_childs.Add(new uiitem_base() { id = "762c1499-7aae-43b2-9d66-4fc5acc7d2c2", bitmap_caling_mode = bitmap_caling_mode.HighQuality, file_path = "cache\\upload1.jpg", height = 200, width = 200, uicode = "img-user-upload-preview-1", uiname = "用户已经上传的图像1", layer_type = layertype.Img });
            _界面1.ele_childs[2].ele_childs[1].ele_childs[0].ele_childs.Add(new uiitem_base() { id = "5db71307-513f-40fc-9850-9ca04f0663f4", bitmap_caling_mode = bitmap_caling_mode.HighQuality, file_path = "cache\\upload2.jpg", height = 200, left = 200, width = 200, uicode = "img-user-upload-preview-2", uiname = "用户已经上传的图像2", layer_type = layertype.Img });
            _界面1.ele_childs[2].ele_childs[1].ele_childs[0].ele_childs.Add(new uiitem_base() { id = "f31ef501-482d-4cd8-893e-acfca705b702", bitmap_caling_mode = bitmap_caling_mode.HighQuality, file_path = "cache\\upload3.jpg", height = 200, top = 200, width = 200, uicode = "img-user-upload-preview-3", uiname = "用户已经上传的图像3", layer_type = layertype.Img });
            _界面1.ele_childs[2].ele_childs[1].ele_childs[0].ele_childs.Add(new uiitem_base() { id = "7a0b1a15-1f03-4455-ad0c-850969a992f3", bitmap_caling_mode = bitmap_caling_mode.HighQuality, file_path = "cache\\upload4.jpg", height = 200, left = 200, top = 280, width = 200, uicode = "img-user-upload-preview-4", uiname = "用户已经上传的图像4", layer_type = layertype.Img });
            // Success text at top 724, below the preview, which ends at 170 + 534 = 704.
            _界面1.ele_childs[2].ele_childs[1].ele_childs.Add(new uiitem_base() { id = "3405fba4-87c4-4859-989c-816261f836c8", bitmap_caling_mode = bitmap_caling_mode.HighQuality, enable_click = false, text_color = "255,255,255,255", text_font = "HarmonyOS Sans SC", height = 30, left = 729, text = "您已成功上传照片！", top = 724, width = 460, uicode = "text-upload-done-message", uiname = "说明-扫码上传提醒", layer_type = layertype.Text });
            // btn-upload-re at left 498. Together with btn-upload-confirm at 998, the pair spans
            // 498 to 1414 and is centered at 956, like the single buttons of the QR state. The gap
            // between them is 998 - 914 = 84.
            _界面1.ele_childs[2].ele_childs[1].ele_childs.Add(new uiitem_base()
            {
                id = "d6ea8ce7-dcac-470f-8bef-28287cdd62b3",
                bitmap_caling_mode = bitmap_caling_mode.HighQuality,
                text_color = "255,255,255,255", text_font = "HarmonyOS Sans SC",
                height = 176,
                left = 498,
                text = "返回",
                top = 786,
                width = 416,
                uicode = "btn-upload-re",
                uiname = "按钮-重新上传",
            });

            // Same four-part layout, with the click overlay at index 3.
            _界面1.ele_childs[2].ele_childs[1].ele_childs[2].ele_childs = new List<uiitem_base>();
            _界面1.ele_childs[2].ele_childs[1].ele_childs[2].ele_childs.Add(new uiitem_base() { id = "71836064-4251-4b46-82a8-bd2d1c853d5f", bitmap_caling_mode = bitmap_caling_mode.HighQuality, corner_bottomLeft = 10, corner_bottomRight = 10, corner_topLeft = 10, corner_topRight = 10, enable_click = false, border_thickness = "1", border_color = "255,255,255", text_color = "255,255,255,255", text_font = "HarmonyOS Sans SC", effect_name = "AcrylicBrush", height = 176, text = "返回", width = 416, uicode = "71d67da7-5379-4b83-af94-c3faca9e969c", uiname = "模糊背景", corner = 10, layer_type = layertype.PureColor });
            _界面1.ele_childs[2].ele_childs[1].ele_childs[2].ele_childs.Add(new uiitem_base() { id = "1aa9ffa6-0288-45bc-a05f-6ecb2d7538a0", file_path = "solu_assets\\common\\photype-user.png", height = 85, top = 15, width = 416, uicode = "509140aa-5bd8-4f32-9738-5482f99053dd", layer_type = layertype.Img });
            _界面1.ele_childs[2].ele_childs[1].ele_childs[2].ele_childs.Add(new uiitem_base() { id = "39fd2d24-f901-4608-8cc9-cf5bfb2b8973", bitmap_caling_mode = bitmap_caling_mode.HighQuality, enable_click = false, text_color = "255,255,255,255", text_font = "HarmonyOS Sans SC", height = 40, text = "重新上传", top = 120, width = 416, uicode = "btn-slt-prttype-back-copy-copy-copy-copy-copy-copy", layer_type = layertype.Text });
            // Click overlay for re-upload. Its uiname is shared with the give-up and confirm
            // overlays, so find it by position, not by uiname.
            _界面1.ele_childs[2].ele_childs[1].ele_childs[2].ele_childs.Add(new uiitem_base() { id = "bc786ff9-532e-4a19-98ab-b1f65bd68c28", bitmap_caling_mode = bitmap_caling_mode.HighQuality, bg_color = "1,138,138,138", height = 176, width = 416, uicode = "074a2e26-b9cf-46a7-9427-df37a299628f", uiname = "按钮-拍照", layer_type = layertype.PureColor });
            // Events attach to the overlay at index 3 of btn-upload-re.
            _界面1.ele_childs[2].ele_childs[1].ele_childs[2].ele_childs[3].events_after_click = new List<condition_event_info>();
            _界面1.ele_childs[2].ele_childs[1].ele_childs[2].ele_childs[3].events_after_click.Add(new condition_event_info() { id = "323e4383-2098-4cdc-861f-3465efdade12" });
            _界面1.ele_childs[2].ele_childs[1].ele_childs[2].ele_childs[3].events_after_click[0].events = new List<do_event_info>();
            // Re-upload runs add_page with this page's own uicode rather than switching containers
            // directly. The container toggle lives only in events_after_loaded.
            _界面1.ele_childs[2].ele_childs[1].ele_childs[2].ele_childs[3].events_after_click[0].events.Add(new do_event_info() { id = "92176769-782d-461a-9fdb-43dd72463ab0", do_event = eventtype.add_page, do_event_param = new param_info() { id = "73d9907c-6d58-4af1-894b-ff3722e97ac1", target_uicode = "page-pho-upload" } });
            // btn-upload-confirm, the right-hand button of the pair, at 998 + 416 = 1414.
            _界面1.ele_childs[2].ele_childs[1].ele_childs.Add(new uiitem_base()
            {
                id = "a3ef1003-d436-4585-8dd4-1847cef988dc",
                bitmap_caling_mode = bitmap_caling_mode.HighQuality,
                text_color = "255,255,255,255", text_font = "HarmonyOS Sans SC",
                height = 176,
                left = 998,
                text = "返回",
                top = 786,
                width = 416,
                uicode = "btn-upload-confirm",
                uiname = "按钮-上传完成",
            });

            // Same four-part layout, with the click overlay at index 3.
            _界面1.ele_childs[2].ele_childs[1].ele_childs[3].ele_childs = new List<uiitem_base>();
            _界面1.ele_childs[2].ele_childs[1].ele_childs[3].ele_childs.Add(new uiitem_base() { id = "1385a343-2672-42a3-b4dd-153fdf3e666c", bitmap_caling_mode = bitmap_caling_mode.HighQuality, corner_bottomLeft = 10, corner_bottomRight = 10, corner_topLeft = 10, corner_topRight = 10, enable_click = false, border_thickness = "1", border_color = "255,255,255", text_color = "255,255,255,255", text_font = "HarmonyOS Sans SC", effect_name = "AcrylicBrush", height = 176, text = "返回", width = 416, uicode = "8c65ffd5-5051-42d6-9623-6a7cbede774a", uiname = "模糊背景", corner = 10, layer_type = layertype.PureColor });
            _界面1.ele_childs[2].ele_childs[1].ele_childs[3].ele_childs.Add(new uiitem_base() { id = "f3397856-cd55-438c-90da-944ef4f7ef21", file_path = "solu_assets\\common\\photype-pho.png", height = 85, top = 15, width = 416, uicode = "1a722fdc-9eb2-4d24-904f-a22f9669b5df", layer_type = layertype.Img });
            _界面1.ele_childs[2].ele_childs[1].ele_childs[3].ele_childs.Add(new uiitem_base() { id = "ce6e5796-89d5-431b-afce-3c9fa20b7783", bitmap_caling_mode = bitmap_caling_mode.HighQuality, enable_click = false, text_color = "255,255,255,255", text_font = "HarmonyOS Sans SC", height = 40, text = "开始合成", top = 120, width = 416, uicode = "btn-slt-prttype-back-copy-copy-copy-copy-copy-copy-copy", layer_type = layertype.Text });
            // Click overlay for confirm, the fourth child, so it is reached below as
            // ele_childs[3].
            _界面1.ele_childs[2].ele_childs[1].ele_childs[3].ele_childs.Add(new uiitem_base() { id = "f3173f58-465c-4049-a80f-5cbeffb7450b", bitmap_caling_mode = bitmap_caling_mode.HighQuality, bg_color = "1,138,138,138", height = 176, width = 416, uicode = "btn-slt-phoype-cam-ev-copy-copy-copy", uiname = "按钮-拍照", layer_type = layertype.PureColor });
            _界面1.ele_childs[2].ele_childs[1].ele_childs[3].ele_childs[3].events_after_click = new List<condition_event_info>();
            _界面1.ele_childs[2].ele_childs[1].ele_childs[3].ele_childs[3].events_after_click.Add(new condition_event_info() { id = "3637b762-6e33-4396-9a0a-bdb778565662" });
            _界面1.ele_childs[2].ele_childs[1].ele_childs[3].ele_childs[3].events_after_click[0].events = new List<do_event_info>();
            // Confirm only publishes the string key user-confirm-img through publish_subscriber.
            // This button's own event list holds no add_page, hide or animation.
            _界面1.ele_childs[2].ele_childs[1].ele_childs[3].ele_childs[3].events_after_click[0].events.Add(new do_event_info() { id = "c5622df9-fd43-48d6-8e0f-551dce5bfc5f", do_event = eventtype.publish_subscriber, do_event_param = new param_info() { id = "e0ea4226-c3be-4db0-b456-ac7a39dba606", val = "user-confirm-img" } });

            // Countdown, index 2 of the content container, with count_down_during_millsec 60000,
            // i.e. 60 s. With layer_type PageCountDownPath, its text holds semicolon-separated
            // key:value entries of path data rather than words, so edit it only as whole entries.
            // ext_1 to ext_3 are set as strings.
            _界面1.ele_childs[2].ele_childs.Add(new uiitem_base()
            {
                id = "11dcde57-2ffe-431b-b298-40c5f5b28a89",
                stretch = Stretch.UniformToFill,
                count_down_during_millsec = 60000,
                text_color = "255,255,255,255",
                height = 16,
                left = 1081,
                top = 116,
                width = 76,
                text = "0:M1.72972,1.68115 Q1.82857,0.964467 2.38462,0.482558 Q2.94067,0.000650406 3.65735,0.000650406 L16.0387,0.000650406 L14.3088,12.382 Q14.1852,13.0987 13.6415,13.5806 Q13.0978,14.0625 12.3811,14.0625 L0,14.0625 L1.72972,1.68115 Z M6.35109,2.3237 L5.01658,11.7147 L9.68738,11.7147 L11.0219,2.3237 L6.35109,2.3237 Z;1:M5.06652 14.3086L0.371009 14.3086L1.92794 3.23705L0.000310659 3.50889L0.371009 0.938716L7.0683 -0.000389099L5.06652 14.3086Z;2:M10.8183 2.34713L6.0981 2.34713L5.87568 4.22534L1.18017 4.22534L1.77329 -0.00062561L15.8351 -0.00062561L14.6489 8.45131L4.7883 8.45131L4.34346 11.7382L13.2649 11.7382L14.3276 10.7991L13.8581 14.0859L1.47673 14.0859Q0.760042 14.0859 0.339917 13.604Q-0.0802079 13.1221 0.018645 12.4054L0.908322 6.10355L10.2746 6.10355L10.8183 2.34713Z;3:M10.2561 7.95832L1.80413 7.95832L2.1254 5.61056L10.5773 5.61056L11.0469 2.3237L1.65585 2.3237L1.97712 0.000650406L16.0637 0.000650406L14.309 12.382Q14.2102 13.0987 13.6541 13.5806Q13.0981 14.0625 12.4061 14.0625L6.20931e-05 14.0625L0.346047 11.7147L9.71237 11.7147L10.2561 7.95832Z;4:M2.27335 0.000650406L7.66083 0.000650406L5.09066 8.89742L8.74822 8.89742L9.88503 0.91504L9.06949 0.000650406L14.7041 0.000650406L13.4437 8.89742L15.3219 8.89742L15.0007 11.2452L13.1225 11.2452L12.727 14.0625L8.03153 14.0625L8.42694 11.2452L-0.000270963 11.2452L0.321001 8.89742L2.81704 0.593768L2.27335 0.000650406Z;5:M9.68738 11.664L10.3052 7.43799L0.914181 7.43799L1.85328 0.839545L1.03775 -0.000704765L16.0387 -0.000704765L15.7174 2.27291L6.35109 2.27291L5.93097 5.09023L15.322 5.09023L14.4076 11.664L14.3088 12.3312Q14.1852 13.0479 13.6415 13.5298Q13.0978 14.0117 12.3811 14.0117L-0.000208735 14.0117L0.44463 10.7248L1.26017 11.664L9.68738 11.664Z;6:M15.5138 2.3237L6.14753 2.3237L5.77683 4.91859L15.1431 4.91859L13.8828 14.0625L1.47673 14.0625Q0.760042 14.0625 0.339917 13.5806Q-0.0802079 13.0987 0.018645 12.382L1.77329 0.000650406L15.8351 0.000650406L15.5138 2.3237ZM5.45556 7.26635L4.81301 11.7147L9.50853 11.7147L10.1264 7.26635L5.45556 7.26635Z;7:M14.0863 2.34713L7.26542 14.0859L2.59462 14.0859L9.31662 2.34713L-0.000270963 2.34713L0.345714 -0.00062561L14.4075 -0.00062561L14.0863 2.34713Z;8:M1.72972 1.70459Q1.85328 0.987905 2.40933 0.493639Q2.96538 -0.00062561 3.65735 -0.00062561L16.0634 -0.00062561L14.3088 12.4054Q14.2099 13.1221 13.6539 13.604Q13.0978 14.0859 12.3811 14.0859L-0.000208735 14.0859L1.72972 1.70459ZM6.35109 2.34713L5.88154 5.634L10.5771 5.634L11.0466 2.34713L6.35109 2.34713ZM5.56027 7.98176L5.01658 11.7382L9.7121 11.7382L10.2558 7.98176L5.56027 7.98176Z;9:M10.108 8.89742L0.741646 8.89742L1.97731 0.000650406L16.0639 0.000650406L14.3092 12.382Q14.2104 13.0987 13.6543 13.5806Q13.0983 14.0625 12.4063 14.0625L0.000248373 14.0625L0.370947 11.7147L9.71255 11.7147L10.108 8.89742ZM6.35155 2.3237L5.73372 6.54966L10.454 6.54966L11.0471 2.3237L6.35155 2.3237Z;s:M7.36479 8.05721L7.58721 6.40142L0.4698 6.40142L1.43362 0.000686646L12.8017 0.000686646L12.3322 3.06513L8.22976 3.06513L8.3039 2.37316L5.46187 2.37316L5.21474 4.02895L12.1097 4.02895L11.6155 8.77389Q11.4425 9.49058 10.8246 9.96013Q10.2068 10.4297 9.49013 10.4297L0.000248373 10.4297L0.4698 7.1181L1.18648 8.05721L7.36479 8.05721Z;",
                uicode = "page-counter-pay-copy-copy-copy",
                uiname = "倒计时",
                layer_type = layertype.PageCountDownPath,
                ext_1 = "16",
                ext_2 = "2",
                ext_3 = "80"
            });
            // Timeout handling hangs on the countdown item itself, reached as
            // ele_childs[2].ele_childs[2]. Moving the countdown in the Add order would attach it
            // to a different element.
            _界面1.ele_childs[2].ele_childs[2].events_after_pagetimeout = new List<condition_event_info>();
            // A single condition_event_info with only an id, whose events run when the page times
            // out.
            _界面1.ele_childs[2].ele_childs[2].events_after_pagetimeout.Add(new condition_event_info() { id = "b7fd73e4-d5bf-4580-9aa3-b58d77d02614" });
            _界面1.ele_childs[2].ele_childs[2].events_after_pagetimeout[0].events = new List<do_event_info>();
            // do_event_ref replays the events_after_click lists of the two comma-separated
            // elements named in target_uicode, so the timeout acts as their click. Neither uicode
            // is defined in this method.
            _界面1.ele_childs[2].ele_childs[2].events_after_pagetimeout[0].events.Add(new do_event_info()
            {
                id = "cc8c80d1-912c-440b-b43f-32963e30c69c",
                do_event = eventtype.do_event_ref,
                do_event_param = new param_info()
                {
                    id = "d461fc2c-11c7-4ce3-bf23-5f95b805a40e",
                    target_uicode = "ai1-page_to_print-aistyle-close,s2-ai1-page_to_print-aistyle-close",
                    ref_event_name = "events_after_click"
                }
            });

            // Home button, index 3 of the content container, is an image with enable_btnstyle set
            // and 76x76 in size.
            _界面1.ele_childs[2].ele_childs.Add(new uiitem_base()
            {
                id = "42d95078-a78a-4985-8ff0-a69767159a22",
                enable_btnstyle = true, file_path = "solu_assets\\screen-ver\\home.png",
                height = 76,
                left = 604,
                top = 70,
                width = 76,
                uicode = "code-gohome-upload",
                uiname = "返回主页",
                layer_type = layertype.Img
            });

            // Home click list, in order: publish home, list_refresh, show page-default, publish
            // give-up-upload, then the swirl animation. Entries are addressed later by position,
            // so events[4] below is the animation.
            _界面1.ele_childs[2].ele_childs[3].events_after_click = new List<condition_event_info>();
            _界面1.ele_childs[2].ele_childs[3].events_after_click.Add(new condition_event_info() { id = "66c5a522-011c-4584-8820-ba5624c95dde" });
            _界面1.ele_childs[2].ele_childs[3].events_after_click[0].events = new List<do_event_info>();
            // Publishes the string key home before any of the screen changes that follow.
            _界面1.ele_childs[2].ele_childs[3].events_after_click[0].events.Add(new do_event_info() { id = "5018d731-bc30-4f48-89ca-66fb2e84d426", do_event = eventtype.publish_subscriber, do_event_param = new param_info() { id = "7b15f483-450b-47db-b817-f5071ec97f61", val = "home" } });
            // is_asyn is set to false explicitly here and on the page-default show that follows,
            // unlike on the publishes.
            _界面1.ele_childs[2].ele_childs[3].events_after_click[0].events.Add(new do_event_info() { id = "5d5c23e0-fa2f-4177-81d4-565e30bcaf3b", do_event = eventtype.list_refresh, is_asyn = false });
            // Shows page-default before the animation and hide that remove this page and the two
            // others.
            _界面1.ele_childs[2].ele_childs[3].events_after_click[0].events.Add(new do_event_info() { id = "d219df09-7a01-4237-85b7-7540cf4617fd", do_event = eventtype.visible, is_asyn = false, do_event_param = new param_info() { id = "a0b109f8-e906-4be1-be8a-ea909f18d5e9", target_uicode = "page-default" } });
            // Unlike its neighbors, this entry has no id, but it still counts as events[3]. That
            // is why the animation after it is events[4].
            _界面1.ele_childs[2].ele_childs[3].events_after_click[0].events.Add(new do_event_info() { do_event = eventtype.publish_subscriber, do_event_param = new param_info() { val = "give-up-upload" } });
            // Delayed 200 ms and lasting 801 ms, it targets three pages at once with
            // visible_after_event = false. The explicit hide in its events_after_done covers the
            // same three uicodes.
            _界面1.ele_childs[2].ele_childs[3].events_after_click[0].events.Add(new do_event_info()
            {
                id = "037c15ea-63d2-4471-8d81-b6310609f9f6",
                do_event = eventtype.do_animation,
                do_event_delay = 200,
                do_event_param = new param_info()
                {
                    id = "a7dedfa3-bcfa-400f-9531-66444ccbe1a4",
                    animation_type = ShaderEffectType.Transition_SwirlEffect_Show,
                    animation_dur_millsec = 801,
                    visible_after_event = false,
                    target_uicode = "page-sltphotype,ai1-page_slt_comic_style,page-pho-upload"
                }
            });
            // events[4] must be the animation: adding or removing an entry above it shifts the
            // index and would hang this hide on a different action.
            _界面1.ele_childs[2].ele_childs[3].events_after_click[0].events[4].events_after_done = new List<condition_event_info>();
            _界面1.ele_childs[2].ele_childs[3].events_after_click[0].events[4].events_after_done.Add(new condition_event_info() { id = "167ce977-f66d-4792-94ed-865e548a8ef5" });
            _界面1.ele_childs[2].ele_childs[3].events_after_click[0].events[4].events_after_done[0].events = new List<do_event_info>();
            // Runs only after the animation completes, so the three pages stay in place while the
            // transition plays.
            _界面1.ele_childs[2].ele_childs[3].events_after_click[0].events[4].events_after_done[0].events.Add(new do_event_info()
            {
                id = "45f94b99-7f41-4d80-aa53-dcc1301a250d",
                do_event = eventtype.hide,
                do_event_param = new param_info()
                {
                    id = "b8584fa4-b8f8-4328-9844-68471a142757",
                    target_uicode = "page-sltphotype,ai1-page_slt_comic_style,page-pho-upload"
                }
            });
            // Title image, index 4, with no events. It is centered at 780 + 356 / 2 = 958.
            _界面1.ele_childs[2].ele_childs.Add(new uiitem_base() { id = "bea834fe-c040-41b9-9fc0-fde47ab7ebfc", bitmap_caling_mode = bitmap_caling_mode.HighQuality, file_path = "solu_assets\\screen-ver\\title-pho.png", height = 128, left = 780, top = 40, width = 356, uicode = "img-title-upload", uiname = "顶部title图片", layer_type = layertype.Img });
            // Back button, index 5. Home at 604 and back at 1236, both 76 wide, are mirrored
            // around x = 958, the title's center: 642 and 1274 average to 958.
            _界面1.ele_childs[2].ele_childs.Add(new uiitem_base()
            {
                id = "0b66d194-292c-479e-8c28-a8ee51d0fd48",
                enable_btnstyle = true, file_path = "solu_assets\\screen-ver\\back.png",
                height = 76,
                left = 1236,
                top = 70,
                width = 76,
                uicode = "code-back-upload",
                uiname = "返回上一个页面",
                layer_type = layertype.Img
            });

            // Back click list, in order: event_ext curr-page-code-change, list_refresh, replay of
            // code-back-sltstyle's click events, publish give-up-upload, then the animation at
            // events[4].
            _界面1.ele_childs[2].ele_childs[5].events_after_click = new List<condition_event_info>();
            _界面1.ele_childs[2].ele_childs[5].events_after_click.Add(new condition_event_info() { id = "91edae90-8aa8-423c-beef-a88fea61285e" });
            _界面1.ele_childs[2].ele_childs[5].events_after_click[0].events = new List<do_event_info>();
            // event_ext names its handler only through event_ext_name and carries no
            // do_event_param.
            _界面1.ele_childs[2].ele_childs[5].events_after_click[0].events.Add(new do_event_info()
            {
                id = "7102fefa-74cb-4850-9bad-a71c0bf15777",
                do_event = eventtype.event_ext,
                event_ext_name = "curr-page-code-change"
            });
            // Synchronous refresh, run before the replayed click below.
            _界面1.ele_childs[2].ele_childs[5].events_after_click[0].events.Add(new do_event_info() { id = "921a1791-33fe-4410-a3ef-e1261c0d32ef", do_event = eventtype.list_refresh, is_asyn = false });
            // Replays the events_after_click of the element named code-back-sltstyle, which is not
            // defined in this method. Going back from here therefore also performs whatever that
            // element's click does.
            _界面1.ele_childs[2].ele_childs[5].events_after_click[0].events.Add(new do_event_info() { id = "06ab81b5-97b4-4975-a6c0-a03c741381b2", do_event = eventtype.do_event_ref, do_event_param = new param_info() { id = "a8729684-9a45-4a0b-9f8f-52d3575a6536", target_uicode = "code-back-sltstyle", ref_event_name = "events_after_click" } });
            // Same give-up-upload key the home button publishes, and it has no id. It still counts
            // as events[3].
            _界面1.ele_childs[2].ele_childs[5].events_after_click[0].events.Add(new do_event_info() { do_event = eventtype.publish_subscriber, do_event_param = new param_info() { val = "give-up-upload" } });
            // Unlike home, the swirl animates and later hides only this page, with the same 200 ms
            // delay and 801 ms duration.
            _界面1.ele_childs[2].ele_childs[5].events_after_click[0].events.Add(new do_event_info()
            {
                id = "08e359bf-c486-4535-9a27-240a89d8e29c",
                do_event = eventtype.do_animation,
                do_event_delay = 200,
                do_event_param = new param_info()
                {
                    id = "6ad05111-4c34-45c8-b674-f784e45388ae",
                    animation_type = ShaderEffectType.Transition_SwirlEffect_Show,
                    animation_dur_millsec = 801,
                    visible_after_event = false,
                    target_uicode = "page-pho-upload"
                }
            });
            // Again bound to events[4], the animation, so the order of the five entries above must
            // be kept.
            _界面1.ele_childs[2].ele_childs[5].events_after_click[0].events[4].events_after_done = new List<condition_event_info>();
            _界面1.ele_childs[2].ele_childs[5].events_after_click[0].events[4].events_after_done.Add(new condition_event_info() { id = "69b2a9cc-3408-40e1-9c27-c5ef93d07a00" });
            _界面1.ele_childs[2].ele_childs[5].events_after_click[0].events[4].events_after_done[0].events = new List<do_event_info>();
            // Hides page-pho-upload once its swirl has finished.
            _界面1.ele_childs[2].ele_childs[5].events_after_click[0].events[4].events_after_done[0].events.Add(new do_event_info()
            {
                id = "58a65579-54f9-4fc9-85a5-44b93b6f9a56",
                do_event = eventtype.hide,
                do_event_param = new param_info()
                {
                    id = "cf6b5fe9-957b-421b-9b8d-1a5d63f76ece",
                    target_uicode = "page-pho-upload"
                }
            });
            // Runs when the root loads. Order: socket interval update, pause-loading,
            // resume-loading on pay-loading, hide the success state, show the QR state, publish
            // the page-load key, then the pixelate animation.
            _界面1.events_after_loaded = new List<condition_event_info>();
            _界面1.events_after_loaded.Add(new condition_event_info() { id = "59db83ae-80b8-44c2-9414-c967a1edb5e9" });
            _界面1.events_after_loaded[0].events = new List<do_event_info>();
            // event_ext selected by event_ext_name update-socket-interval, with val passed as the
            // string 300.
            _界面1.events_after_loaded[0].events.Add(new do_event_info()
            {
                id = "a85b1f00-ae67-421e-a24e-b77cdc6fd26d",
                do_event = eventtype.event_ext,
                event_name = "更新socket数据获取频率",
                event_ext_name = "update-socket-interval",
                do_event_param = new param_info() { id = "1f9ba37a-6efd-47c5-bbfc-4630dda16dcc", val = "300" }
            });
            // pause-loading names no target, while the resume-loading entry that follows names
            // pay-loading. Both are synchronous.
            _界面1.events_after_loaded[0].events.Add(new do_event_info() { id = "a32ccf06-a871-4783-87f4-9e76d4d5be39", do_event = eventtype.event_ext, is_asyn = false, event_ext_name = "pause-loading" });
            _界面1.events_after_loaded[0].events.Add(new do_event_info() { id = "cc140a9e-544a-484d-b73c-613c348a7782", do_event = eventtype.event_ext, is_asyn = false, event_ext_name = "resume-loading", do_event_param = new param_info() { id = "0b7a3839-c400-4b03-81fa-a0dae4ee8439", target_uicode = "pay-loading" } });
            // Synchronous and before the QR container is shown. Each load begins by hiding the
            // success container, then shows the QR state.
            _界面1.events_after_loaded[0].events.Add(new do_event_info() { id = "9c11818b-87af-4649-933d-4f562acc6579", do_event = eventtype.hide, is_asyn = false, do_event_param = new param_info() { id = "380c63e1-1bef-487e-bd9c-1237a4ad714d", target_uicode = "container-upload-success" } });
            // Shown only after the success container has been hidden, so this list never makes
            // both states visible together.
            _界面1.events_after_loaded[0].events.Add(new do_event_info() { id = "999d25cc-476a-44f0-9754-ebc6aaa498b8", do_event = eventtype.visible, is_asyn = false, do_event_param = new param_info() { id = "970e1667-a521-4953-a301-500e733c6965", target_uicode = "container-addr-qr" } });
            // Publishes page-pho-upload-page-load after the two synchronous container toggles
            // above.
            _界面1.events_after_loaded[0].events.Add(new do_event_info() { id = "ddcffa6d-6c58-4b0e-81cc-f8f60687770a", do_event = eventtype.publish_subscriber, do_event_param = new param_info() { id = "8c81f7f2-2476-42e0-870b-09a3478a5a71", val = "page-pho-upload-page-load" } });
            // Pixelate_Show on the page itself, with a 100 ms delay, a 567 ms duration and
            // visible_after_event = true. This is the reverse of the swirl animations used when
            // leaving, and the only shown step that brings the root, built with visible = false,
            // to visible.
            _界面1.events_after_loaded[0].events.Add(new do_event_info() { id = "53313cad-58fc-4408-9680-5cceb30239ba", do_event = eventtype.do_animation, do_event_delay = 100, do_event_param = new param_info() { id = "07d8fbe6-f476-471b-aeea-0db92c3ba981", animation_type = ShaderEffectType.Transition__Pixelate_Show, animation_dur_millsec = 567, visible_after_event = true, target_uicode = "page-pho-upload" } });
            // The returned tree is not stored in any field; model is the only value kept on the
            // instance.
            return _界面1;
        }
    }
}
