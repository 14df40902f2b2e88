/*
 * Builds the loading page of space s2 as one nested object tree rather than as code. The tree is a
 * hidden 800x480 root scaled to the screen, two full-size background layers, and a viewbox
 * container holding a background image, a hidden title, a hidden home button and a loading video.
 * Behaviour is declared in event lists. On load the page resumes the video and slides itself in
 * from the bottom. The home button's click carries a chain of page actions. Every action addresses
 * its target by uicode string, so renaming an item's uicode breaks each target_uicode that names
 * it.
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
    public class S_Page_Loading
    {

        /// <summary>
        /// Constructs every node and list with new on each call, so each caller gets its own tree
        /// and can change it without touching the result of a later call.
        /// </summary>
        public uiitem_base GetPage()
        {
            // The root is built with visible false. The only step in this file with
            // visible_after_event true is the slide-in inside events_after_loaded at the end of
            // the tree.
            return new uiitem_base()
            {
                id = "s2-69a8ed46-7696-434a-99a2-efaef6fe0424",
                uicode = "s2-page_loading",
                uiname = "加载",
                visible = false,
                width = 800d,
                height = 480d,
                fit_to_screen_scl = true,
                ele_childs = new List<uiitem_base>
{new uiitem_base
{
// First entry in the root's child list, ahead of the image layer. Both are 800x480 with
// fit_to_parent_scl, so they follow the root's scale.
id = "s2-2ba26bc6-4fcd-4cd1-b1d7-d0efc73e1065",
uicode = "s2-pure-mask-loading",
layer_type =layertype.PureColor,
stretch = Stretch.Fill,
width = 800d,
height = 480d,
fit_to_parent_scl = true,
bg_color = "255,227,227,227",space_name="s2"},
new uiitem_base
{
id = "s2-774fa453-ef35-4ea3-b714-ab5e827e1233",
uicode = "s2-pho_loading_bg",
layer_type =layertype.Img,
stretch = Stretch.UniformToFill,
width = 800d,
height = 480d,
fit_to_parent_scl = true,
file_path = "solu_assets\\screen-ver\\none.png",space_name="s2"},
new uiitem_base
{
id = "65c1addd-cd2f-477a-b473-d5551834ca70",
uicode = "7c19b50a-ed38-4c73-8499-b260acc89285",
horizontalAlignment = HorizontalAlignment.Center,
verticalAlignment = VerticalAlignment.Center,
width = 800d,
height = 480d,
fit_to_parent_scl = true,
ele_childs = new List<uiitem_base>
{new uiitem_base
{
// Inner panel whose children are placed by left and top in an 800x480 space. For example, the
// video at 271,121 with size 240 covers the range up to 511,361.
id = "s2-30289d48-f7b4-421b-b657-98a38b51576e",
uicode = "s2-6dc4395f-88a3-4ca8-8ee1-95080b50f0ce",
horizontalAlignment = HorizontalAlignment.Center,
verticalAlignment = VerticalAlignment.Center,
width = 800d,
height = 480d,
ele_childs = new List<uiitem_base>
{new uiitem_base
{
// Panel background image; it points at the same asset as the page-level image layer.
id = "s2-4f6b04f9-516d-40a0-a1d8-e952711d44ae",
uicode = "s2-pho_mul_bg_tmplt_inner",
layer_type =layertype.Img,
stretch = Stretch.Fill,
width = 800d,
height = 480d,
file_path = "solu_assets\\screen-ver\\none.png",space_name="s2"},
new uiitem_base
{
id = "s2-c1519b71-2642-4720-bd6e-8f560a857321",
uicode = "s2-img-title-waiting",
uiname = "顶部title图片",
visible = false,
layer_type =layertype.Img,
width = 244d,
height = 88d,
left = 492d,
top = 31d,
bitmap_caling_mode = bitmap_caling_mode.HighQuality,
file_path = "solu_assets\\screen-ver\\title-print.png",space_name="s2"},
new uiitem_base
{
id = "s2-f8620465-067d-44da-83e4-08f18c0a056a",
uicode = "s2-code-gohome-loading",
uiname = "返回主页",
visible = false,
layer_type =layertype.Img,
width = 75d,
height = 75d,
left = 531d,
top = 126d,
enable_btnstyle = true,
file_path = "solu_assets\\screen-ver\\home.png",
bg_color = "1,0,0,0",
events_after_click =new List<condition_event_info>
{new condition_event_info
{
// The click condition holds one outer action that sets enable to false and names no do_event. The
// page steps hang from that action's events_after_done list.
id = "s2-c3a038d5-8e0b-4456-b98f-3afa09a79223",
events = new List<do_event_info>
{new do_event_info
{
id = "s2-7b176b05-df73-4fde-896b-59b5a002a119",
enable = false,
space_name = "s2",
events_after_done = new List<condition_event_info>
{new condition_event_info
{
// Steps are listed in this order: hide s2-page-default, add three pages through one
// comma-separated uicode list, then slide this page out.
id = "s2-110d1308-fee1-46d3-9eee-2942714c9e8d",
events = new List<do_event_info>
{new do_event_info
{
id = "s2-3035b558-7adf-4238-8a0c-06c5dd419a29",
do_event = eventtype.hide,
is_asyn = false,
space_name = "s2",
do_event_param = new param_info
{id = "s2-75b08373-19d0-4727-a589-092771249b0f",
space_name = "s2",
target_uicode = "s2-page-default"}},
new do_event_info
{
id = "s2-7a7a35f0-bae9-4087-b44b-40c8fb1d08f5",
do_event = eventtype.add_page,
is_asyn = false,
space_name = "s2",
do_event_param = new param_info
{id = "s2-2fd90d37-2b16-4ccd-96e5-ef7b5cec8981",
space_name = "s2",
target_uicode = "s2-page_loading,s2-page_slt_printtmplat,s2-page-pho-main"}},
new do_event_info
{
id = "s2-dfedb50b-9748-4282-b521-fba2e2a0bc5f",
do_event = eventtype.do_animation,
do_event_delay = 200,
space_name = "s2",
do_event_param = new param_info
{id = "s2-f90b176a-7ce3-4e29-bf05-2ae51e0571c7",
animation_type = ShaderEffectType.Mengpai_Transition_SlideIn_Hide_ToBottom,
animation_dur_millsec = 801,
visible_after_event = false,
space_name = "s2",
target_uicode = "s2-page_loading"},
events_after_done = new List<condition_event_info>
{new condition_event_info
{
// Attached to the slide-out, which waits 200 ms and runs for 801 ms; when it is done,
// s2-page-pho-main is added again by uicode.
id = "s2-c2d1c20d-bc62-416b-aa7e-d42e69ae9f0f",
events = new List<do_event_info>
{new do_event_info
{
id = "s2-308ee0ad-493e-43a9-a566-15ddb5609ed7",
do_event = eventtype.add_page,
space_name = "s2",
do_event_param = new param_info
{id = "s2-8f0278a4-fba0-4909-891c-dc45316c10be",
space_name = "s2",
target_uicode = "s2-page-pho-main"}}}}}}}}}}}}},
space_name = "s2"},
new uiitem_base
{
id = "s2-ab2bac11-7e6e-4de2-bf12-2f6ca9fe5114",
uicode = "s2-vd-loading",
layer_type =layertype.Media,
width = 240d,
height = 240d,
left = 271d,
top = 121d,
is_auto_play = false,
alpha_tolerance =0.8,
alpha_method =1,
file_path = "solu_assets\\screen-ver\\mp4\\loading.mp4",
space_name = "s2",
alpha_color="1,0,1"}},
space_name = "s2"}},
space_name = "s2",
ext_1 = "BG_Container_ViewBox"}},
events_after_loaded = new List<condition_event_info>
{new condition_event_info
{
// Load sequence: resume the video through the resume-loading extension, then run the local
// slide-in animation on this page over 801 ms.
id = "s2-2128a54e-ead8-4b63-8ada-9756fc3190a8",
events = new List<do_event_info>
{new do_event_info
{
// Only this first step sets is_asyn to false; the animation step after it leaves is_asyn unset.
id = "s2-bca430f8-34a8-4ba6-9577-318c6afa9ac2",
do_event = eventtype.event_ext,
is_asyn = false,
space_name = "s2",
do_event_param = new param_info
{id = "s2-de5fcc3d-777a-45ac-bc40-17a3a32c2336",
space_name = "s2",
target_uicode = "s2-vd-loading"},
event_ext_name="resume-loading"
},
new do_event_info
{
id = "s2-b7a83772-4fb1-43a5-afa4-0de82bfc6cee",
do_event = eventtype.event_ext,
space_name = "s2",
do_event_param = new param_info
{id = "s2-bcf71e77-5bf4-47fe-a79d-e35cea109db8",
animation_type = ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromBottom,
animation_dur_millsec = 801,
visible_after_event = true,
space_name = "s2",
target_uicode = "s2-page_loading",
val="animation_slide_fade_show_from_bottom"
},
event_ext_name="animation_local"
}
}
}},
space_name = "s2",
            };

        }
    }
}
