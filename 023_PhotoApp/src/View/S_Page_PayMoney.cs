/*
 * Builds the scan-to-pay page of space s2 as a nested object tree: a hidden 800x480 root, a
 * full-size colour overlay, and a viewbox container holding a rounded white card. The card stacks
 * a top image, a loading media item, the QR image, the amount text and a back button. On load,
 * events show the amount, swap the loading item for the QR area and slide the page in. After the
 * slide-in, a request-pay extension runs, and when it finishes the amount and QR image are
 * refreshed and animated. A subscriber condition adds the main photo page when a
 * pay-sltstyles-success message arrives.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Automation;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using PhotoApp;
using Newtonsoft.Json.Serialization;
using NAudio.Wave;
using NAudio.Utils;
using Lib.Trans;
using System.Windows.Controls;
using Size = System.Windows.Size;
using Image = System.Windows.Controls.Image;
using System.Windows.Ink;
using PhotoApp.Tool;
using HorizontalAlignment = System.HorizontalAlignment;
using VerticalAlignment = System.VerticalAlignment;
using Stretch = System.Stretch;

namespace PhotoApp.View
{
    /// <summary>
    /// Holds no state; GetPage is its only member.
    /// </summary>
    public class S_Page_PayMoney
    {

        /// <summary>
        /// Builds new nodes and lists on each call, so a returned tree is never shared with a later
        /// call.
        /// </summary>
        public uiitem_base GetPage()
        {
            // The root starts with visible false. It is shown by the load-time slide-in step,
            // which sets visible_after_event to true.
            return new uiitem_base()
            {
                id = "s2-29fe9e2f-9ef4-49f7-809e-65f6ea5d595a",
                uicode = "s2-page-pay",
                uiname = "扫码付款",
                visible = false,
                width = 800d,
                height = 480d,
                fit_to_screen_scl = true,
                ele_childs = new List<uiitem_base>
{new uiitem_base
{
// Full-size colour layer that scales with the root through fit_to_parent_scl.
id = "s2-431a22d6-dbc4-432e-b3cc-e9a0ff24dac0",
uicode = "s2-id-page-idx-bg-copy",
layer_type =layertype.PureColor,
stretch = Stretch.UniformToFill,
width = 800d,
height = 480d,
fit_to_parent_scl = true,
bg_color = "153,71,71,71",space_name="s2"},
new uiitem_base
{
id = "b866afba-9106-44e1-82b5-38d4a9668e6c",
uicode = "77645ea0-0505-4cfa-a713-ce82c55ad02d",
horizontalAlignment = HorizontalAlignment.Center,
verticalAlignment = VerticalAlignment.Center,
width = 800d,
height = 480d,
fit_to_parent_scl = true,
ele_childs = new List<uiitem_base>
{new uiitem_base
{
// Inner 800x480 panel; the card below is placed in it by left 233 and top 442.
id = "s2-a8747828-c90b-4133-9255-f30aa9d2b25d",
uicode = "s2-9a24bdf3-3f8d-41ae-956c-bea6241a6e50",
horizontalAlignment = HorizontalAlignment.Center,
verticalAlignment = VerticalAlignment.Center,
width = 800d,
height = 480d,
ele_childs = new List<uiitem_base>
{new uiitem_base
{
// The card is 622 wide, so its horizontal centre is at 311. Each child below is positioned so its
// centre falls there. For example, the text is 143 + 336/2 = 311, and the back button is 54 +
// 514/2 = 311.
id = "s2-d4692b96-6def-4090-88c9-2fa25d20aed6",
uicode = "s2-636f6488-0862-425c-acd7-b9df128fdd5d",
stretch = Stretch.UniformToFill,
width = 622d,
height = 942d,
left = 233d,
top = 442d,
corner = 30d,
corner_topLeft = 30d,
corner_topRight = 30d,
corner_bottomRight = 30d,
corner_bottomLeft = 30d,
bg_color = "255,255,255,255",
ele_childs = new List<uiitem_base>
{new uiitem_base
{
// Full-card colour layer with the same 30-unit corners as the card, listed first so the other
// children follow it.
id = "s2-067a68d9-4b82-4628-b4e4-185efe234569",
uicode = "s2-img_pay_qr_bg",
layer_type =layertype.PureColor,
width = 622d,
height = 942d,
corner = 30d,
corner_topLeft = 30d,
corner_topRight = 30d,
corner_bottomRight = 30d,
corner_bottomLeft = 30d,
bitmap_caling_mode = bitmap_caling_mode.HighQuality,
bg_color = "255,255,255,255",space_name="s2"},
new uiitem_base
{
id = "s2-253d0c32-a342-4279-8051-b2d6038c1b15",
uicode = "s2-img_pay_qr_bg_up",
layer_type =layertype.Img,
width = 515d,
height = 665d,
left = 53d,
top = 64d,
bitmap_caling_mode = bitmap_caling_mode.HighQuality,
file_path = "solu_assets\\screen-ver\\img_pay_qr_bg_up.png",
bg_color = "255,255,255,255",space_name="s2"},
new uiitem_base
{
id = "s2-0c9e04e0-3d47-4689-be60-fb3bab0c3781",
uicode = "s2-pay-loading",
layer_type =layertype.Media,
width = 208d,
height = 208d,
left = 207d,
top = 322d,
space_name = "s2"},
new uiitem_base
{
id = "s2-8ed651d9-731f-4930-a203-648b731538f3",
uicode = "s2-img-qr-pay",
uiname = "付款码",
layer_type =layertype.Img,
stretch = Stretch.Fill,
width = 308d,
height = 308d,
left = 157d,
top = 272d,
bitmap_caling_mode = bitmap_caling_mode.Unspecified,
file_path = "cache\\\\pay-qr\\\\{mergename}.png",
bg_color = "255,255,255,255",space_name="s2"},
new uiitem_base
{
id = "s2-d3c453bd-1fb7-4969-9e82-4853a53e1af8",
uicode = "s2-text-pay-money",
uiname = "付款金额",
layer_type =layertype.Text,
width = 336d,
height = 42d,
left = 143d,
top = 654d,
bitmap_caling_mode = bitmap_caling_mode.HighQuality,
enable_click = false,
file_path = "solu_assets\\screen-ver\\bg-idx-2.jpg",
text_color = "255,138,138,138",
text = "{key:curr_pay_money}",
space_name = "s2",
text_font = "HarmonyOS Sans SC"},
new uiitem_base
{
id = "s2-ba5f3131-0040-4ec1-82b4-157826776386",
uicode = "s2-uicode-btn-pay-back",
stretch = Stretch.Fill,
clip_to_bounds = false,
width = 514d,
height = 108d,
left = 54d,
top = 780d,
corner = 20d,
corner_topLeft = 20d,
corner_topRight = 20d,
corner_bottomRight = 20d,
corner_bottomLeft = 20d,
enable_btnstyle = true,
events_after_click =new List<condition_event_info>
{new condition_event_info
{
id = "s2-8cdec3fd-8385-43b4-90a9-0b65e2382174",
events = new List<do_event_info>
{new do_event_info
{
// The back button's single step waits 200 ms, then slides the whole pay page toward the bottom
// over 801 ms and leaves it with visible_after_event false.
id = "s2-6aa44de3-4788-4cbc-8e7b-84ef708166ef",
do_event = eventtype.do_animation,
do_event_delay = 200,
space_name = "s2",
do_event_param = new param_info
{id = "s2-e3900b1e-9a71-414e-bd4b-045610f54e8e",
animation_type = ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToBottom,
animation_dur_millsec = 801,
visible_after_event = false,
space_name = "s2",
target_uicode = "s2-page-pay"}}}}},
ele_childs = new List<uiitem_base>
{new uiitem_base
{
// Button face image sized exactly to the 514x108 button.
id = "s2-6656729f-7dfd-47c9-b291-25c545df2919",
uicode = "s2-img_pay_qr_bg_dn",
layer_type =layertype.Img,
stretch = Stretch.Fill,
width = 514d,
height = 108d,
file_path = "solu_assets\\screen-ver\\img_pay_qr_bg_dn.png",
bg_color = "1,255,255,255",space_name="s2"}},
space_name = "s2"}},
space_name = "s2"}},
space_name = "s2"}},
space_name = "s2",
ext_1 = "BG_Container_ViewBox"}},
events_after_subscribe =new List<condition_event_info>
{new condition_event_info
{
// Runs only on a subscriber message of type pay-sltstyles-success. It then adds s2-page-pho-main
// by uicode.
id = "s2-ad7156df-eeaf-41e2-8f8a-cc0ec516b08e",conditions = new List<do_event_conditon>
{new do_event_conditon
{
id = "s2-0acdcd6d-3f70-4080-a611-e58d2cfcfa45",
target_cat = condition_target_cat.Subscriber,
subscriber_type="pay-sltstyles-success"}},
events = new List<do_event_info>
{new do_event_info
{
id = "s2-bdfaad1d-366f-431a-822a-4d2d9168e44a",
do_event = eventtype.add_page,
space_name = "s2",
do_event_param = new param_info
{id = "s2-1c61f4a6-ffb0-4a8f-9a21-8886496762d0",
space_name = "s2",
target_uicode = "s2-page-pho-main"}}}}},
events_after_loaded = new List<condition_event_info>
{new condition_event_info
{
// Load sequence in list order: resume the loading item, refresh the amount text, hide the loading
// item, add the QR image, then slide the page in.
id = "s2-8b2b4f8b-efbb-45bb-a713-163e647ee263",
events = new List<do_event_info>
{new do_event_info
{
// The loading item at 207,322 with size 208 and the QR image at 157,272 with size 308 share one
// centre, (311,426), so the two occupy the same spot on the card.
id = "s2-aabb241f-b10a-4974-94c5-fbc551aa0e50",
do_event = eventtype.event_ext,
is_asyn = false,
space_name = "s2",
do_event_param = new param_info
{id = "s2-7213d700-6fdd-4f63-a9f0-a457dbace5fc",
space_name = "s2",
target_uicode = "s2-pay-loading"},
event_ext_name="resume-loading"},
new do_event_info
{
id = "s2-2a85e322-f37f-45a3-8f20-b2e51fbe42c6",
do_event = eventtype.text_update,
space_name = "s2",
do_event_param = new param_info
{id = "s2-ab8dca8b-e2b8-4b47-a4de-18420d3a28c6",
space_name = "s2",
target_uicode = "s2-text-pay-money"},
event_name="更新付款金额"},
new do_event_info
{
id = "s2-1d7f04fa-81b6-4388-9b4e-cdd4c38befcb",
do_event = eventtype.hide,
is_asyn = false,
space_name = "s2",
do_event_param = new param_info
{id = "s2-7bbb57fd-cd01-4158-ba86-c4ef1e1f4687",
space_name = "s2",
target_uicode = "s2-pay-loading"}},
new do_event_info
{
id = "s2-c82c6726-ec76-4aa9-a746-3f5c4d3ed10c",
do_event = eventtype.add_page,
is_asyn = false,
space_name = "s2",
do_event_param = new param_info
{id = "s2-e1401f47-3204-476c-9072-bc7de62958dc",
space_name = "s2",
target_uicode = "s2-img-qr-pay"}},
new do_event_info
{
id = "s2-268b83f6-25fd-4e07-be5e-9e57790172b7",
do_event = eventtype.do_animation,
do_event_delay = 100,
space_name = "s2",
do_event_param = new param_info
{id = "s2-25b4a51f-f3dc-4260-83bd-980784da81f7",
animation_type = ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromBottom,
animation_dur_millsec = 567,
visible_after_event = true,
space_name = "s2",
target_uicode = "s2-page-pay"},
events_after_done = new List<condition_event_info>
{new condition_event_info
{
// Runs once the 567 ms slide-in, which starts after a 100 ms delay, is done.
id = "s2-0a7ce95b-d71e-4046-9741-91824d9f58be",
events = new List<do_event_info>
{new do_event_info
{
// The request-pay step takes val from the curr-ai-style-param-name key. Its val_text holds five
// semicolon-separated fields in the order listed in name: a cache path using the {mergename}
// placeholder, two numbers and two comma-separated colour values. The QR image's file_path uses
// the same {mergename} placeholder.
id = "s2-4a81c6bd-4a0b-4d9c-b74a-0a62adcc65ac",
do_event = eventtype.event_ext,
space_name = "s2",
do_event_param = new param_info
{
id = "s2-f92d09d2-b0b4-4550-ac8f-c732a20a292f",
name="支付参数：本地存储路径；二维码显示宽度;二维码边距;背景色;前景色",
space_name = "s2",
val_text = "cache\\pay-qr\\{mergename}.png;500;0;0,0,0,0;255,0,0,0",
val = "{key:curr-ai-style-param-name}"},
events_after_done = new List<condition_event_info>
{new condition_event_info
{
// After request-pay is done, this list refreshes the amount and hides the QR image. It then slides
// the QR image back in, adds the loading item by uicode, and after a 1000 ms delay runs the jump
// animation on the QR image.
id = "s2-20753d8a-f01f-48ca-b856-8425cc6fbdad",
events = new List<do_event_info>
{new do_event_info
{
// A second amount refresh, identical to the one in the load sequence, repeated here once
// request-pay has finished.
id = "s2-2113c275-7cea-4259-ab76-c5eab94e3e2a",
do_event = eventtype.text_update,
space_name = "s2",
do_event_param = new param_info
{id = "s2-ecc02e8c-5682-40f8-af61-d6268536445f",
space_name = "s2",
target_uicode = "s2-text-pay-money"},
event_name="更新付款金额"},
new do_event_info
{
id = "s2-03e8d165-2eeb-45bd-9ed1-5684ab22cd27",
do_event = eventtype.hide,
is_asyn = false,
space_name = "s2",
do_event_param = new param_info
{id = "s2-e51aed0e-e670-48d4-a77d-f30edc62f3ac",
space_name = "s2",
target_uicode = "s2-img-qr-pay"}},
new do_event_info
{
id = "s2-ba96fec7-b512-4110-b51e-b3c8601d8b37",
do_event = eventtype.do_animation,
space_name = "s2",
do_event_param = new param_info
{id = "s2-52864789-7985-48d1-a2a4-93aecbfcddca",
animation_type = ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromBottom,
visible_after_event = true,
space_name = "s2",
target_uicode = "s2-img-qr-pay"}},
new do_event_info
{
id = "s2-0740df99-69b3-49a9-aeba-2e23e4d62aaf",
do_event = eventtype.add_page,
space_name = "s2",
do_event_param = new param_info
{id = "s2-9399b8ff-08b4-420c-863b-ae30873ccc6f",
space_name = "s2",
target_uicode = "s2-pay-loading"}},
new do_event_info
{
id = "s2-0a77ecc7-a2f4-4cfc-9b52-2f4d710da7e4",
do_event = eventtype.event_ext,
do_event_delay = 1000,
space_name = "s2",
do_event_param = new param_info
{id = "s2-83b24128-86b6-497a-b7b5-092a5306dae4",
space_name = "s2",
target_uicode = "s2-img-qr-pay",
val="animation_jump"},
event_ext_name="animation_local"}}}},
event_name="请求支付条码",
event_ext_name="request-pay"}}}}}}}},
space_name = "s2"};
        }
        }
    }
