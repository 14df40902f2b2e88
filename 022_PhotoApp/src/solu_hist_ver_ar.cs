/*
 * Declares, as one nested tree of uiitem_base nodes, a portrait 1080 by 1920 customer screen for
 * looking back over photo results: a history list with three toggle buttons that each write a key
 * and ask the list to reload, an overlay with a QR image, merged preview, border list, print
 * counter and print button, and a standby picture page. Behaviour is held as data: click,
 * selection, load and subscription hooks carry ordered lists of do_event_info steps. Nodes reach
 * each other through uicode strings in target_uicode and through shared key-value keys. The solu
 * property builds the tree once and caches it.
 */
using System.Collections.Generic;

using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;


using System.Windows.Media.Animation;


using System.Runtime;
using System.Runtime.ExceptionServices;
using System.Security;

using Newtonsoft.Json;
using System.Net.NetworkInformation;

using Lib.Model;

using Microsoft.Win32;
using System.Drawing.Imaging;
using System.Windows.Controls;
using System.Data.SqlClient;
using System.Drawing.Drawing2D;
using System.Net.Http;
using System.Net.Http.Headers;
using PhotoApp;
using QRCoder;

namespace PhotoApp
{
    /// <summary>
    /// 手机AR方案
    /// </summary>
    public class solu_hist_ver_ar : PSolu
    {
        /// <summary>
        /// Cache behind the solu property. It starts null, is filled by the first read of solu and
        /// is returned by every later read. All callers of one instance therefore share a single
        /// tree, and a change one of them makes to a node is seen by the others. Being internal, it
        /// can be assigned by other code in the assembly: null makes the next read build a fresh
        /// tree through do_get_solu, and any other tree is returned unchanged in place of the one
        /// declared below.
        /// </summary>
        internal uiitem_base _solu = null;
        /// <summary>
        /// Builds a brand-new tree on each call and keeps no reference to it. Two calls give two
        /// independent trees whose nodes carry the same fixed id and uicode strings. Being static,
        /// it needs no instance; the solu getter is the route that caches the result. Editing a
        /// literal here changes every later build, but a tree already held in _solu keeps its old
        /// values until that field is set back to null. There is no parameter and no branch, so
        /// every build is identical.
        /// </summary>
        internal static uiitem_base do_get_solu()
        {
            // Root of the solution, sized 1080 by 1920 with fit_to_screen_scl set. The page below
            // repeats that size, and child sizes and offsets are laid out against the same frame.
            // For example, the history list at left 40 with width 1000 ends at 1040, leaving 40 on
            // each side. uicode solu-ver-customer-ar and the id are the root's string identities,
            // and order 91 with solution_type Customer is carried as given. The root has a single
            // child, page_epho, which holds both the browsing content and the standby page.
            uiitem_base solu = new uiitem_base
            {
                id = "e9543e5a-11f8-4ca0-864c-678416af1b69",
                uicode = "solu-ver-customer-ar",
                uiname = "竖屏-自助拍照机-AR",
                order = 91,
                width = 1080,
                height = 1920,
                fit_to_screen_scl = true,//是否进行放大缩小
                solution_type = UISoluType.Customer,//方案类型
                ele_childs = new List<uiitem_base>{
                    new uiitem_base
                    {
                        // page_epho is the one direct child of the root and has the same 1080 by
                        // 1920 size. Its children are declared in this order: the full-screen
                        // image pho_bg_hist; the container that holds all browsing controls; and
                        // page_epho_show, the standby page, which starts hidden. Its
                        // events_after_loaded list sits after the children in the source and
                        // prepares the page when it loads. It sets the polling interval, pauses
                        // the loaders, sets the print count, runs the entry animation and sets the
                        // list's scroll position.
                        id="1a6bb769-19b4-4c3e-a605-dd39ef056f0f",
                        uicode="page_epho",
                        uiname="电子相册",
                        visible=true,

                        width=1080,
                        height=1920,
                        fit_to_screen_scl = true,//是否进行放大缩小

                        render_type=1,
                        ele_childs = new List<uiitem_base>{

                            new uiitem_base
                            {
                                // Full-screen background. UniformToFill keeps the image's aspect
                                // ratio and crops whatever overflows 1080 by 1920. For example, a
                                // 1920 by 1080 landscape picture would scale by max(1080/1920,
                                // 1920/1080) ≈ 1.78 to 3413 by 1920 and lose about 1166 on each
                                // side. It has no click events, and no target_uicode in this tree
                                // names pho_bg_hist, so the picture can be replaced by changing
                                // file_path alone.
                                id="fea5e116-b529-42c3-9e67-a75c5d5cd233",
                                uicode="pho_bg_hist",
                                layer_type=layertype.Img,
                                stretch =Stretch.UniformToFill,
                                width=1080,
                                height=1920,
                                fit_to_screen_scl = true,//是否进行放大缩小
                                file_path = @"solu_assets\screen-ver\none.png",
                                ext_1="is_screen_bg",//屏幕分辨率变更后，重新设置图标大小
                            },

                            new uiitem_base
                            {
                                width=1080,
                                height=1920,
                                fit_to_screen_scl = true,//是否进行放大缩小

                                ext_1="BG_Container_ViewBox",//整体缩放需要应用到这里
                                ele_childs=new List<uiitem_base>{
                                    new uiitem_base
                                    {
                                        // Inner frame holding every browsing control: title, logo,
                                        // home button, filter row, history list and the overlay.
                                        // It matches the page at 1080 by 1920 and is centred on
                                        // both axes inside its parent container. Its uicode is a
                                        // generated string that no target_uicode in this tree
                                        // names, so it can be renamed without touching any
                                        // handler.
                                        id= "3710d7f5-d2dc-4a74-a302-58d0b3f852c8",
                                        uicode="4948a40a-3bc5-40d5-a430-3fc29e65587a",
                                        width=1080,//能够适应不同分辨率屏幕的宽度
                                        height=1920,//能够适应不同分辨率屏幕的宽度
                                        horizontalAlignment=HorizontalAlignment.Center,
                                        verticalAlignment=VerticalAlignment.Center,

                                        ele_childs=new List<uiitem_base>{
                                            new uiitem_base
                                            {
                                                // Title image at 300,85, sized 450 by 162, so it
                                                // covers x 300 to 750 and y 85 to 247. Its centre at
                                                // x 525 sits 15 left of the frame's centre at 540.
                                                // Unlike the logo below, it sets no file_path. The
                                                // filter row starts at top 284, 37 below the title's
                                                // bottom edge. The home button at 80,96 is 111
                                                // square and ends at x 191, so it sits to the
                                                // title's left without overlap.
                                                id="fa3baea0-c20c-42f5-a309-88cc2c5c05c7",
                                                uicode="img-title-hist",
                                                uiname="顶部title图片",
                                                layer_type=layertype.Img,
                                                width=450,
                                                height=162,
                                                left=300,
                                                top=85,
                                                bitmap_caling_mode=bitmap_caling_mode.Unspecified,
                                            },

                                            new uiitem_base
                                            {
                                                id="1acd4ef5-4972-47e2-8fbc-b651aacf14b7",
                                                uicode="img-lg-waiting-copy",
                                                uiname="logo",
                                                visible=false,

                                                layer_type=layertype.Img,
                                                width=306,
                                                height=63,
                                                left=30,
                                                top=30,
                                                bitmap_caling_mode=bitmap_caling_mode.Unspecified,
                                                file_path=@"solu_assets\common\dalmero-hor.png",
                                            },

                                            new uiitem_base//和拍照无关  返回按钮
                                            {
                                                id="0210dea1-8e13-41a2-9bfa-5a4a94372f49",
                                                uicode="img_btn_home_hist",
                                                uiname="返回主页",
                                                layer_type=layertype.Img,

                                                width=111,
                                                height=111,
                                                left=80,
                                                top=96,
                                                visible =true,

                                                enable_btnstyle = true,
                                                file_path=@"solu_assets\screen-ver\home.png",
                                                bg_color="1,0,0,0",
                                                events_after_click=new List<condition_event_info>{
                                                    new condition_event_info
                                                    {
                                                        // Click handler of the home button, a 111 square
                                                        // image at 80,96 with enable_btnstyle set. The steps
                                                        // nest three levels deep: this condition holds one
                                                        // step whose events_after_done holds a condition
                                                        // with one step, whose events_after_done holds the
                                                        // last condition. None of these levels sets
                                                        // conditions, so no check stands between the click
                                                        // and the close. Only the innermost step names an
                                                        // action.
                                                        id="61d21ff1-585e-428a-b360-d8f30710f429",
                                                        events=new List<do_event_info>{
                                                            new do_event_info
                                                            {
                                                                // Outer step with no do_event of its own; its role
                                                                // in this chain is to own events_after_done. The
                                                                // same id string is used again on the step two
                                                                // levels down.
                                                                id="b79f5440-d8f2-44a9-8394-d8ca21442bfd",
                                                                events_after_done=new List<condition_event_info>{
                                                                    new condition_event_info
                                                                    {
                                                                        // Middle condition, again without conditions. Its id
                                                                        // is repeated on the innermost condition.
                                                                        id="16e37ed7-252d-4fff-8300-d88845fa9728",
                                                                        events=new List<do_event_info>{
                                                                            new do_event_info
                                                                            {
                                                                                // Second wrapper step, shaped exactly like the outer
                                                                                // one and carrying the same id. The close is reached
                                                                                // one level further in.
                                                                                id="b79f5440-d8f2-44a9-8394-d8ca21442bfd",
                                                                                events_after_done=new List<condition_event_info>{
                                                                                    new condition_event_info
                                                                                    {
                                                                                        // Innermost condition, holding the only action in
                                                                                        // the whole chain.
                                                                                        id="16e37ed7-252d-4fff-8300-d88845fa9728",
                                                                                        events=new List<do_event_info>{

                                                                                            //退出相册
                                                                                            new do_event_info
                                                                                            {
                                                                                                // Raises the extension named page_epho_close. The
                                                                                                // name appears nowhere else in this tree, so this
                                                                                                // button is the one declared route here that closes
                                                                                                // the page. If the handler name changes, this string
                                                                                                // must change with it.
                                                                                                do_event=eventtype.event_ext,
                                                                                                event_ext_name="page_epho_close",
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
                                            },

                                            new uiitem_base
                                            {
                                                id="c206b445-c49a-4e9d-b0a1-3c8758cfe587",
                                                uicode="ab512d9f-8fd8-4e3c-8eed-f2d858159b59",
                                                uiname="3个按钮",

                                                width=610,
                                                height=63,
                                                left=242,
                                                top=284,
                                                bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                ele_childs=new List<uiitem_base>{
                                                    new uiitem_base
                                                    {
                                                        // First of three filter buttons in a 610 by 63 row
                                                        // placed at 242,284. This button sets no left, and
                                                        // the other two sit at 205 and 410. With each button
                                                        // 180 wide, the gaps are 25 and the last ends at
                                                        // 590, so in frame terms the row covers x 242 to
                                                        // 832. Each button holds two faces of the same size,
                                                        // a default face and a selected face. Clicking the
                                                        // operation layer of either face hides that face and
                                                        // shows the other.
                                                        id="5c32bcc1-2b49-4bdb-9b03-e96fd92d50b6",
                                                        uicode="a0273f86-e182-43dc-9725-813a11975f91",
                                                        uiname="按钮-正在生成",
                                                        width=180,
                                                        height=63,
                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,
                                                        ele_childs=new List<uiitem_base>{//第一步 生成中
                                                            new uiitem_base
                                                            {
                                                                // Default face of filter 1. It declares
                                                                // visible=false, while its sibling filter-1-slt sets
                                                                // no visible value, so the two faces start from
                                                                // different declared states. A click here turns the
                                                                // filter on: hide this face, show filter-1-slt, play
                                                                // the local animation on filter-1-ell, write "true"
                                                                // to hist-filter-1 and ask hist-lst to reload. The
                                                                // uicode filter-1-default is named by both faces'
                                                                // handlers, so a rename must be repeated in both.
                                                                id="44a8973d-5191-45d6-ab3e-8b594f226392",
                                                                uicode="filter-1-default",
                                                                uiname="默认",
                                                                visible=false,

                                                                width=180,
                                                                height=63,
                                                                bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                ele_childs=new List<uiitem_base>{
                                                                    new uiitem_base
                                                                    {
                                                                        // Pill background: 180 by 63 with radius 30 on every
                                                                        // corner, just under half of 63 (31.5), so the ends
                                                                        // are nearly semicircles. The default and selected
                                                                        // faces use the same size, corners and bg_color for
                                                                        // this layer, so switching faces leaves the outline
                                                                        // unchanged. The faces differ in the dot and in
                                                                        // text_color, whose first component is 100 on
                                                                        // default faces and 255 on selected ones. The radius
                                                                        // is written both as corner and as each of the four
                                                                        // named corners.
                                                                        id="dddbcd84-7faa-49da-b127-77e063d1d7a0",
                                                                        uicode="5e67db35-6a00-417f-998b-e89af85e3219",
                                                                        uiname="底背景",
                                                                        layer_type=layertype.PureColor,

                                                                        width=180,
                                                                        height=63,
                                                                        corner=30,
                                                                        corner_topLeft=30,
                                                                        corner_topRight=30,
                                                                        corner_bottomRight=30,
                                                                        corner_bottomLeft=30,

                                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                        bg_color="128,0,0,0",
                                                                    },
                                                                    new uiitem_base
                                                                    {
                                                                        id="fdb95c49-0985-4e4d-81b8-bbd1fcbb788a",
                                                                        uicode="7f34a114-4669-410b-90de-1ebfcb09b12a",
                                                                        uiname="圆点",
                                                                        layer_type=layertype.PureColor,

                                                                        width=25,
                                                                        height=25,
                                                                        left=14,
                                                                        top=17,
                                                                        corner=12,
                                                                        corner_topLeft=12,
                                                                        corner_topRight=12,
                                                                        corner_bottomRight=12,
                                                                        corner_bottomLeft=12,
                                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                        border_thickness="2",
                                                                        border_color="100,255,255,255",
                                                                    },
                                                                    new uiitem_base
                                                                    {
                                                                        id="8d415318-632e-4da7-a496-e11aef6d8c4e",
                                                                        uicode="b439e2f6-810b-4e57-8fcf-7d4d6afa44a9",
                                                                        uiname="文字",
                                                                        layer_type=layertype.Text,

                                                                        width=113,
                                                                        height=41,
                                                                        left=50,
                                                                        top=9,
                                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                        text_color="100,255,255,255",
                                                                        text="生成中",
                                                                    },
                                                                    new uiitem_base
                                                                    {
                                                                        id="2afb91c7-3a9a-49ee-842e-f6613aa4ce7d",
                                                                        uicode="d41dae3d-8bbb-4991-8877-4dea43a95176",
                                                                        uiname="操作层",
                                                                        layer_type=layertype.PureColor,

                                                                        width=180,
                                                                        height=63,
                                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,
                                                                        bg_color="1,0,0,0",

                                                                        events_after_click=new List<condition_event_info>{
                                                                            new condition_event_info
                                                                            {
                                                                                // Turning filter 1 on. The operation layer covers
                                                                                // the whole 180 by 63 face and is declared after the
                                                                                // pill, dot and text. Five steps follow in list
                                                                                // order: hide this face; show filter-1-slt with a 50
                                                                                // ms duration; run animation_local with val
                                                                                // animation_btn_click on filter-1-ell for 1000 ms;
                                                                                // write "true" to hist-filter-1 with is_asyn=false;
                                                                                // and send reload_hist_data to hist-lst. The key
                                                                                // write is declared before the reload, so the reload
                                                                                // is requested after the new value is written.
                                                                                id="9cf957f1-ae03-496f-91ca-e05990566127",
                                                                                events=new List<do_event_info>{
                                                                                    new do_event_info
                                                                                    {
                                                                                        // FastHide on this face, ending with
                                                                                        // visible_after_event false. No duration is set
                                                                                        // here, while the show step that follows sets 50 ms.
                                                                                        id="9e91d065-0753-4995-a27e-4577c4baa017",
                                                                                        do_event=eventtype.do_animation,
                                                                                        do_event_param=new param_info
                                                                                        {
                                                                                            id="ebf456e2-bb90-4036-a3bf-c86e8b701f1a",
                                                                                            animation_type=ShaderEffectType.FastHide,
                                                                                            visible_after_event=false,
                                                                                            target_uicode="filter-1-default",
                                                                                        },
                                                                                    },
                                                                                    new do_event_info
                                                                                    {
                                                                                        id="ecb9cbdd-78df-4643-9fb6-70c5e421e894",
                                                                                        do_event=eventtype.do_animation,
                                                                                        do_event_param=new param_info
                                                                                        {
                                                                                            id="fb2b3536-b860-412f-bc89-d5f822adcfb1",
                                                                                            animation_type=ShaderEffectType.FastShow,
                                                                                            animation_dur_millsec=50,
                                                                                            visible_after_event=true,
                                                                                            target_uicode="filter-1-slt",
                                                                                        },
                                                                                    },

                                                                                    new do_event_info
                                                                                    {
                                                                                        id="8a65b515-31f8-408b-8b01-8c9bc4694b51",
                                                                                        do_event=eventtype.event_ext,

                                                                                        do_event_param=new param_info
                                                                                        {
                                                                                            id="0f0c4a82-0d99-4363-b914-ba5d3d018093",
                                                                                            animation_dur_millsec =1000,
                                                                                            visible_after_event=true,
                                                                                            target_uicode="filter-1-ell",
                                                                                            val="animation_btn_click",
                                                                                        },
                                                                                        event_ext_name="animation_local",
                                                                                    },

                                                                                    new do_event_info
                                                                                    {
                                                                                        id="73bfd026-324f-4228-a12c-21cc0964605e",
                                                                                        do_event=eventtype.keyvalue_changed,
                                                                                        is_asyn=false,
                                                                                        do_event_param=new param_info
                                                                                        {
                                                                                            id="2b13f0d5-6e3e-44ce-9905-3c696abe9450",
                                                                                            val="true",
                                                                                            key="hist-filter-1",
                                                                                        },
                                                                                    },

                                                                                    new do_event_info
                                                                                    {
                                                                                        id="c40d02a0-fcae-4665-93ac-8d04afe63a31",
                                                                                        do_event=eventtype.event_ext,
                                                                                        event_ext_name="reload_hist_data",//触发动画执行
                                                                                        do_event_param=new param_info
                                                                                        {
                                                                                            id="464718d5-5ae5-4c2b-ab17-7f6f72b22c44",
                                                                                            target_uicode="hist-lst",
                                                                                        },
                                                                                    },
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            },
                                                            new uiitem_base
                                                            {
                                                                id="c90ba44c-7de5-4bb4-be11-6784e2c7192d",
                                                                uicode="filter-1-slt",
                                                                uiname="选中",
                                                                width=180,
                                                                height=63,
                                                                bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                ele_childs=new List<uiitem_base>{
                                                                    new uiitem_base
                                                                    {
                                                                        // First layer of filter-1-slt, the selected face. It
                                                                        // is the same pill as on the default face, so the
                                                                        // outline does not move when the faces swap. This
                                                                        // face differs in its dot, which is the container
                                                                        // filter-1-ell holding a ring and a filled inner
                                                                        // dot, and in its text colour. Its uicode is a
                                                                        // generated string that no handler names.
                                                                        id="22e5309d-1e9d-43bb-bbc6-c5176fcfca23",
                                                                        uicode="d220c394-6776-4fc7-be0f-64dffb66160d",
                                                                        uiname="底背景",
                                                                        layer_type=layertype.PureColor,

                                                                        width=180,
                                                                        height=63,
                                                                        corner=30,
                                                                        corner_topLeft=30,
                                                                        corner_topRight=30,
                                                                        corner_bottomRight=30,
                                                                        corner_bottomLeft=30,

                                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                        bg_color="128,0,0,0",
                                                                    },
                                                                    new uiitem_base
                                                                    {
                                                                        id="0fabcfb7-967f-411e-8ece-69f35610795f",
                                                                        uicode="filter-1-ell",
                                                                        uiname="圆点-选中",

                                                                        width=25,
                                                                        height=25,
                                                                        left=14,
                                                                        top=17,
                                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                        ele_childs=new List<uiitem_base>{
                                                                            //外圈点
                                                                            new uiitem_base
                                                                            {
                                                                                // Outer ring of the selected dot: 25 by 25, radius
                                                                                // 12, border 2. The filled inner dot below is 17 by
                                                                                // 17 at offset 4,4, so it is centred (4 + 17 + 4 =
                                                                                // 25). A gap of 2 separates the ring's inner edge at
                                                                                // 2 from the dot's edge at 4. Both sit inside
                                                                                // filter-1-ell, the node that animation_local
                                                                                // targets on selection, so that animation acts on
                                                                                // ring and dot together.
                                                                                id="af9da4ca-7db5-4076-83c1-7f5fa6008400",
                                                                                uicode="569630fb-e20e-48b5-978d-1385bc299d92",
                                                                                uiname="圆点",
                                                                                layer_type=layertype.PureColor,

                                                                                width=25,
                                                                                height=25,
                                                                                corner=12,
                                                                                corner_topLeft=12,
                                                                                corner_topRight=12,
                                                                                corner_bottomRight=12,
                                                                                corner_bottomLeft=12,
                                                                                bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                                border_thickness="2",
                                                                                border_color="255,255,255,255",
                                                                            },

                                                                            //内圈点
                                                                            new uiitem_base
                                                                            {
                                                                                id="b9705ca9-3246-417f-8241-e281617f3daa",
                                                                                uicode="f7c43b62-170b-4620-afdb-5d18fd58627a",
                                                                                uiname="圆点",
                                                                                layer_type=layertype.PureColor,

                                                                                width=17,
                                                                                height=17,
                                                                                left=4,
                                                                                top=4,
                                                                                corner=12,
                                                                                corner_topLeft=12,
                                                                                corner_topRight=12,
                                                                                corner_bottomRight=12,
                                                                                corner_bottomLeft=12,
                                                                                bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                                border_thickness="0",
                                                                                bg_color="255,255,255,255",
                                                                            }
                                                                        },
                                                                    },

                                                                    new uiitem_base
                                                                    {
                                                                        id="a224db51-b1d8-46b9-aec0-a301d53cd933",
                                                                        uicode="def8e375-93eb-48f7-a7dd-14d1867675ff",
                                                                        uiname="文字",
                                                                        layer_type=layertype.Text,

                                                                        width=113,
                                                                        height=41,
                                                                        left=50,
                                                                        top=9,
                                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                        text_color="255,255,255,255",
                                                                        text="生成中",
                                                                    },
                                                                    new uiitem_base
                                                                    {
                                                                        id="ef6aac0c-4fc9-4045-9a8f-e0f118c36550",
                                                                        uicode="bd35a923-c9b5-4f32-a313-74efb9e78427",
                                                                        uiname="操作层",
                                                                        layer_type=layertype.PureColor,

                                                                        width=180,
                                                                        height=63,
                                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,
                                                                        bg_color="1,0,0,0",

                                                                        events_after_click=new List<condition_event_info>{
                                                                            new condition_event_info
                                                                            {
                                                                                // Turning filter 1 off, the reverse of the default
                                                                                // face's handler: show filter-1-default, hide
                                                                                // filter-1-slt, write "false" to hist-filter-1 and
                                                                                // reload hist-lst. It has four steps against five,
                                                                                // with no local dot animation and no duration on the
                                                                                // show. Each button writes only its own key, so
                                                                                // hist-filter-1, hist-filter-2 and hist-filter-3 can
                                                                                // be in any of eight on and off combinations when
                                                                                // the list reloads.
                                                                                id="81b04439-6071-4d47-8d0b-a54e78e52b33",
                                                                                events=new List<do_event_info>{
                                                                                    new do_event_info
                                                                                    {
                                                                                        // FastShow brings the default face back with
                                                                                        // visible_after_event true. Its declared
                                                                                        // visible=false only describes the state before any
                                                                                        // click.
                                                                                        id="2bdb765c-fca9-4339-9f79-daf1dabee16d",
                                                                                        do_event=eventtype.do_animation,
                                                                                        do_event_param=new param_info
                                                                                        {
                                                                                            id="0cf39ec4-5a26-4ed3-975b-8b8af4131544",
                                                                                            animation_type=ShaderEffectType.FastShow,
                                                                                            visible_after_event=true,
                                                                                            target_uicode="filter-1-default",
                                                                                        },
                                                                                    },
                                                                                    new do_event_info
                                                                                    {
                                                                                        id="b5cb1a0c-b286-4f42-93d0-277f86b00b22",
                                                                                        do_event=eventtype.do_animation,
                                                                                        do_event_param=new param_info
                                                                                        {
                                                                                            id="09d53c01-5707-404e-9950-18182adec482",
                                                                                            animation_type=ShaderEffectType.FastHide,
                                                                                            visible_after_event=false,
                                                                                            target_uicode="filter-1-slt",
                                                                                        },
                                                                                    },

                                                                                    new do_event_info
                                                                                    {
                                                                                        id="ed40eef9-0682-488b-b783-b2ed119d0548",
                                                                                        do_event=eventtype.keyvalue_changed,
                                                                                        is_asyn=false,
                                                                                        do_event_param=new param_info
                                                                                        {
                                                                                            id="6afb1723-e427-4a2c-81ba-d21616c42fbb",
                                                                                            val="false",
                                                                                            key="hist-filter-1",
                                                                                        },
                                                                                    },

                                                                                    new do_event_info
                                                                                    {
                                                                                        id="ede14947-aff8-4785-a5fe-db56b50f5434",
                                                                                        do_event=eventtype.event_ext,
                                                                                        event_ext_name="reload_hist_data",//触发动画执行
                                                                                        do_event_param=new param_info
                                                                                        {
                                                                                            id="1e34594c-33fa-41f1-8923-ee00152fa9cd",
                                                                                            target_uicode="hist-lst",
                                                                                        },
                                                                                    },
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            },
                                                        }
                                                    },

                                                    new uiitem_base
                                                    {
                                                        id="96e83f1a-31fb-4605-ada1-7a1e7d671c24",
                                                        uicode="cfb785a7-90ce-49ad-962d-a8611cf1a00a",
                                                        uiname="按钮-已完成",

                                                        width=180,
                                                        height=63,
                                                        left=205,
                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                        ele_childs=new List<uiitem_base>{
                                                            new uiitem_base
                                                            {
                                                                // Default face of filter 2, built like filter 1 with
                                                                // its own label. Its handler names filter-2-default,
                                                                // filter-2-slt, filter-2-ell and hist-filter-2. When
                                                                // copying a button, these four strings must change
                                                                // together; one left at filter-1 would make a click
                                                                // on filter 2 move filter 1's faces or write filter
                                                                // 1's key. The parent button sits at left 205 in the
                                                                // row, 25 past the end of the first button at 180.
                                                                id="19d149d6-cff3-4f2d-861a-59af27e866fc",
                                                                uicode="filter-2-default",
                                                                uiname="默认",
                                                                visible=false,

                                                                width=180,
                                                                height=63,
                                                                bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                ele_childs=new List<uiitem_base>{
                                                                    new uiitem_base
                                                                    {
                                                                        // Pill of filter 2's default face, matching every
                                                                        // other pill. Its uicode is generated and no handler
                                                                        // names it, so this layer can be restyled without
                                                                        // touching any event.
                                                                        id="544f9457-913f-4dcd-9d30-ded0891dc608",
                                                                        uicode="4fb8e743-c06b-4aad-9b20-5ee142ae0334",
                                                                        uiname="底背景",
                                                                        layer_type=layertype.PureColor,

                                                                        width=180,
                                                                        height=63,
                                                                        corner=30,
                                                                        corner_topLeft=30,
                                                                        corner_topRight=30,
                                                                        corner_bottomRight=30,
                                                                        corner_bottomLeft=30,

                                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                        bg_color="128,0,0,0",
                                                                    },
                                                                    new uiitem_base
                                                                    {
                                                                        id="2cfbee95-4fa1-457a-82d4-fd7d3cb1d21e",
                                                                        uicode="48da4de6-4204-4a77-8d78-69d190b5f236",
                                                                        uiname="圆点",
                                                                        layer_type=layertype.PureColor,

                                                                        width=25,
                                                                        height=25,
                                                                        left=14,
                                                                        top=17,
                                                                        corner=12,
                                                                        corner_topLeft=12,
                                                                        corner_topRight=12,
                                                                        corner_bottomRight=12,
                                                                        corner_bottomLeft=12,
                                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                        border_thickness="2",
                                                                        border_color="100,255,255,255",
                                                                    },
                                                                    new uiitem_base
                                                                    {
                                                                        id="495d3c7b-3fd9-4ae6-8777-327af3565706",
                                                                        uicode="ac69994d-5661-448b-82e6-e09fafda0dc6",
                                                                        uiname="文字",
                                                                        layer_type=layertype.Text,

                                                                        width=113,
                                                                        height=41,
                                                                        left=50,
                                                                        top=9,
                                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                        text_color="100,255,255,255",
                                                                        text="已完成",
                                                                    },
                                                                    new uiitem_base
                                                                    {
                                                                        id="d0a9c295-ac2e-42b9-b5c2-994d1a05d435",
                                                                        uicode="9284c7fe-e557-4f1f-b5c4-2de97dbcc34f",
                                                                        uiname="操作层",
                                                                        layer_type=layertype.PureColor,

                                                                        width=180,
                                                                        height=63,
                                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,
                                                                        bg_color="1,0,0,0",

                                                                        events_after_click=new List<condition_event_info>{
                                                                            new condition_event_info
                                                                            {
                                                                                // Turning filter 2 on, step for step the same as
                                                                                // filter 1: hide this face, show filter-2-slt over
                                                                                // 50 ms, animate filter-2-ell for 1000 ms, write
                                                                                // "true" to hist-filter-2 and reload hist-lst. All
                                                                                // three filters send reload_hist_data to the same
                                                                                // target, hist-lst. Each carries only target_uicode
                                                                                // in its parameters, so the reload is told which
                                                                                // list to rebuild but not which filter changed.
                                                                                id="f1677091-d78b-4d61-9947-818a2ac52325",
                                                                                events=new List<do_event_info>{
                                                                                    new do_event_info
                                                                                    {
                                                                                        // Hides filter-2-default with FastHide. As on filter
                                                                                        // 1, no duration is given for the hide, only for the
                                                                                        // show after it.
                                                                                        id="f1947915-897e-48ac-8197-426193fee538",
                                                                                        do_event=eventtype.do_animation,
                                                                                        do_event_param=new param_info
                                                                                        {
                                                                                            id="dde7d6d9-f2fd-4274-999e-2b137f5857d5",
                                                                                            animation_type=ShaderEffectType.FastHide,
                                                                                            visible_after_event=false,
                                                                                            target_uicode="filter-2-default",
                                                                                        },
                                                                                    },
                                                                                    new do_event_info
                                                                                    {
                                                                                        id="95a73697-3d95-4835-8af2-0164e2bcd87d",
                                                                                        do_event=eventtype.do_animation,
                                                                                        do_event_param=new param_info
                                                                                        {
                                                                                            id="6bd297e9-861f-4fcb-bef5-8c7be09960dc",
                                                                                            animation_type=ShaderEffectType.FastShow,
                                                                                            animation_dur_millsec=50,
                                                                                            visible_after_event=true,
                                                                                            target_uicode="filter-2-slt",
                                                                                        },
                                                                                    },

                                                                                    new do_event_info
                                                                                    {
                                                                                        id="6d637e8d-5f94-4b40-a2ae-ae7883658ea0",
                                                                                        do_event=eventtype.event_ext,

                                                                                        do_event_param=new param_info
                                                                                        {
                                                                                            id="7721e6f2-4f94-414c-9f19-4d8d50590af8",
                                                                                            animation_dur_millsec =1000,
                                                                                            visible_after_event=true,
                                                                                            target_uicode="filter-2-ell",
                                                                                            val="animation_btn_click",
                                                                                        },
                                                                                        event_ext_name="animation_local",
                                                                                    },

                                                                                    new do_event_info
                                                                                    {
                                                                                        id="2cdd0136-b60a-4314-9a76-e608d717223d",
                                                                                        do_event=eventtype.keyvalue_changed,
                                                                                        is_asyn=false,
                                                                                        do_event_param=new param_info
                                                                                        {
                                                                                            id="b4a6e1ed-dd56-44c3-be63-2ad8b2351162",
                                                                                            val="true",
                                                                                            key="hist-filter-2",
                                                                                        },
                                                                                    },

                                                                                    new do_event_info
                                                                                    {
                                                                                        id="df0bb908-1b2f-4684-8176-53392ce59280",
                                                                                        do_event=eventtype.event_ext,
                                                                                        event_ext_name="reload_hist_data",//触发动画执行
                                                                                        do_event_param=new param_info
                                                                                        {
                                                                                            id="23df3708-e1a9-40e3-92b2-14282b260980",
                                                                                            target_uicode="hist-lst",
                                                                                        },
                                                                                    },
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            },
                                                            new uiitem_base
                                                            {
                                                                id="9f6d414e-2803-42fc-979c-ba1554f530e0",
                                                                uicode="filter-2-slt",
                                                                uiname="选中",
                                                                width=180,
                                                                height=63,
                                                                bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                ele_childs=new List<uiitem_base>{
                                                                    new uiitem_base
                                                                    {
                                                                        // First layer of filter-2-slt, identical to the
                                                                        // default face's pill, so the outline stays put when
                                                                        // the faces swap.
                                                                        id="1e8d2b72-f9ea-4c9e-bf0a-7f206fd7413c",
                                                                        uicode="11ab1e79-160f-4484-9606-3f639b1fa178",
                                                                        uiname="底背景",
                                                                        layer_type=layertype.PureColor,

                                                                        width=180,
                                                                        height=63,
                                                                        corner=30,
                                                                        corner_topLeft=30,
                                                                        corner_topRight=30,
                                                                        corner_bottomRight=30,
                                                                        corner_bottomLeft=30,

                                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                        bg_color="128,0,0,0",
                                                                    },
                                                                    new uiitem_base
                                                                    {
                                                                        id="8f62e855-8645-403c-8d55-caa4b6ed8bf2",
                                                                        uicode="filter-2-ell",
                                                                        uiname="圆点-选中",

                                                                        width=25,
                                                                        height=25,
                                                                        left=14,
                                                                        top=17,
                                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                        ele_childs=new List<uiitem_base>{
                                                                            //外圈点
                                                                            new uiitem_base
                                                                            {
                                                                                // Ring of filter-2-ell: the same 25 square with
                                                                                // border 2 as filter 1's ring. The inner dot in the
                                                                                // same container keeps the 4,4 offset that centres
                                                                                // it.
                                                                                id="8a8e4c81-cdd3-423c-9b61-f0582c5c09ed",
                                                                                uicode="6200b89b-5991-4e47-ac37-f10c7bfd00a5",
                                                                                uiname="圆点",
                                                                                layer_type=layertype.PureColor,

                                                                                width=25,
                                                                                height=25,
                                                                                corner=12,
                                                                                corner_topLeft=12,
                                                                                corner_topRight=12,
                                                                                corner_bottomRight=12,
                                                                                corner_bottomLeft=12,
                                                                                bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                                border_thickness="2",
                                                                                border_color="255,255,255,255",
                                                                            },

                                                                            //内圈点
                                                                            new uiitem_base
                                                                            {
                                                                                id="f7d93e1e-7bef-4617-b6c8-fa0a970127e5",
                                                                                uicode="f25f0a2a-b9b6-40a1-9047-e22b04c66343",
                                                                                uiname="圆点",
                                                                                layer_type=layertype.PureColor,

                                                                                width=17,
                                                                                height=17,
                                                                                left=4,
                                                                                top=4,
                                                                                corner=12,
                                                                                corner_topLeft=12,
                                                                                corner_topRight=12,
                                                                                corner_bottomRight=12,
                                                                                corner_bottomLeft=12,
                                                                                bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                                border_thickness="0",
                                                                                bg_color="255,255,255,255",
                                                                            }
                                                                        },
                                                                    },

                                                                    new uiitem_base
                                                                    {
                                                                        id="9a957fea-500a-4774-8594-286deaabb1d7",
                                                                        uicode="478581af-c8be-4b20-81c7-cbcd12dff18d",
                                                                        uiname="文字",
                                                                        layer_type=layertype.Text,

                                                                        width=113,
                                                                        height=41,
                                                                        left=50,
                                                                        top=9,
                                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                        text_color="255,255,255,255",
                                                                        text="已完成",
                                                                    },
                                                                    new uiitem_base
                                                                    {
                                                                        id="a472e96a-5c53-49a8-8344-8713e01244a4",
                                                                        uicode="8d263427-d961-4803-b18c-21905f2c1702",
                                                                        uiname="操作层",
                                                                        layer_type=layertype.PureColor,

                                                                        width=180,
                                                                        height=63,
                                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,
                                                                        bg_color="1,0,0,0",

                                                                        events_after_click=new List<condition_event_info>{
                                                                            new condition_event_info
                                                                            {
                                                                                // Turning filter 2 off: show filter-2-default, hide
                                                                                // filter-2-slt, write "false" to hist-filter-2 and
                                                                                // reload hist-lst. The key values are the strings
                                                                                // "true" and "false", the same pair this tree writes
                                                                                // to slt-hist-can-print, and they are written as
                                                                                // strings rather than booleans.
                                                                                id="9edb6b28-ba1a-41c8-a22d-6ca4b710e502",
                                                                                events=new List<do_event_info>{
                                                                                    new do_event_info
                                                                                    {
                                                                                        // Restores filter-2-default with FastShow and
                                                                                        // visible_after_event true before the next step
                                                                                        // hides the selected face.
                                                                                        id="a3834380-7d58-46e7-ad8d-2e74a470b9eb",
                                                                                        do_event=eventtype.do_animation,
                                                                                        do_event_param=new param_info
                                                                                        {
                                                                                            id="ce10dc11-d181-4f73-b05e-c798cdc23e16",
                                                                                            animation_type=ShaderEffectType.FastShow,
                                                                                            visible_after_event=true,
                                                                                            target_uicode="filter-2-default",
                                                                                        },
                                                                                    },
                                                                                    new do_event_info
                                                                                    {
                                                                                        id="edbd7d07-8feb-4985-89a3-587729edbb76",
                                                                                        do_event=eventtype.do_animation,
                                                                                        do_event_param=new param_info
                                                                                        {
                                                                                            id="0adb4506-dd56-4151-8ded-35ace6caa232",
                                                                                            animation_type=ShaderEffectType.FastHide,
                                                                                            visible_after_event=false,
                                                                                            target_uicode="filter-2-slt",
                                                                                        },
                                                                                    },

                                                                                    new do_event_info
                                                                                    {
                                                                                        id="93620796-92ab-41b4-a607-570b6cd350c8",
                                                                                        do_event=eventtype.keyvalue_changed,
                                                                                        is_asyn=false,
                                                                                        do_event_param=new param_info
                                                                                        {
                                                                                            id="0006a4b1-8888-4792-a0d4-2b27b7fc437b",
                                                                                            val="false",
                                                                                            key="hist-filter-2",
                                                                                        },
                                                                                    },

                                                                                    new do_event_info
                                                                                    {
                                                                                        id="ed4efa87-4e2c-4d10-b0a0-f4db834faa1b",
                                                                                        do_event=eventtype.event_ext,
                                                                                        event_ext_name="reload_hist_data",//触发动画执行
                                                                                        do_event_param=new param_info
                                                                                        {
                                                                                            id="b7696c59-eaef-467b-a6ea-336b01e0841d",
                                                                                            target_uicode="hist-lst",
                                                                                        },
                                                                                    },
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            },
                                                        }
                                                    },

                                                    new uiitem_base
                                                    {
                                                        id="0726c151-4cad-4c1c-a4af-b9a4bfd5fbcf",
                                                        uicode="0e83ca0c-f0a7-4169-9763-b7e46e0ce99a",
                                                        uiname="按钮-未打印",
                                                        width=180,
                                                        height=63,
                                                        left=410,
                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                        ele_childs=new List<uiitem_base>{
                                                            new uiitem_base
                                                            {
                                                                // Default face of filter 3, the last button, placed
                                                                // at left 410 in the row with its own label. It
                                                                // spans 410 to 590 in the row and 652 to 832 in the
                                                                // frame. Its handler targets filter-3-default,
                                                                // filter-3-slt, filter-3-ell and the key
                                                                // hist-filter-3.
                                                                id="507a9163-a5f8-40cb-836b-fb45a1e108a3",
                                                                uicode="filter-3-default",
                                                                uiname="默认",
                                                                visible=false,

                                                                width=180,
                                                                height=63,
                                                                bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                ele_childs=new List<uiitem_base>{
                                                                    new uiitem_base
                                                                    {
                                                                        // Pill of filter 3's default face: 180 by 63 with
                                                                        // radius 30, like every other pill in the row.
                                                                        id="ee774709-561b-4b6c-8193-2bc8de06b008",
                                                                        uicode="118c41b9-0dbb-4413-9670-1f749d5b521d",
                                                                        uiname="底背景",
                                                                        layer_type=layertype.PureColor,

                                                                        width=180,
                                                                        height=63,
                                                                        corner=30,
                                                                        corner_topLeft=30,
                                                                        corner_topRight=30,
                                                                        corner_bottomRight=30,
                                                                        corner_bottomLeft=30,

                                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                        bg_color="128,0,0,0",
                                                                    },
                                                                    new uiitem_base
                                                                    {
                                                                        id="4a32b459-935d-4fee-b43c-d06843eb0b37",
                                                                        uicode="913fa880-359d-4014-a1fb-c3030f46adc2",
                                                                        uiname="圆点",
                                                                        layer_type=layertype.PureColor,

                                                                        width=25,
                                                                        height=25,
                                                                        left=14,
                                                                        top=17,
                                                                        corner=12,
                                                                        corner_topLeft=12,
                                                                        corner_topRight=12,
                                                                        corner_bottomRight=12,
                                                                        corner_bottomLeft=12,
                                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                        border_thickness="2",
                                                                        border_color="100,255,255,255",
                                                                    },
                                                                    new uiitem_base
                                                                    {
                                                                        id="151403dc-7202-412a-ba40-ef3f12fb4966",
                                                                        uicode="3eae3c4d-a565-42aa-b00c-366cc581fbc8",
                                                                        uiname="文字",
                                                                        layer_type=layertype.Text,

                                                                        width=113,
                                                                        height=41,
                                                                        left=50,
                                                                        top=9,
                                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                        text_color="100,255,255,255",
                                                                        text="未打印",
                                                                    },
                                                                    new uiitem_base
                                                                    {
                                                                        id="454fcacb-0049-4cfc-9da3-22769ed3895b",
                                                                        uicode="158b2861-f852-47fb-adf8-c31c0d55df0b",
                                                                        uiname="操作层",
                                                                        layer_type=layertype.PureColor,

                                                                        width=180,
                                                                        height=63,
                                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,
                                                                        bg_color="1,0,0,0",

                                                                        events_after_click=new List<condition_event_info>{
                                                                            new condition_event_info
                                                                            {
                                                                                // Turning filter 3 on, with the same five steps as
                                                                                // the other two buttons. Within each step, the
                                                                                // parameters set the target: the animation step
                                                                                // reads target_uicode filter-3-ell, the key step
                                                                                // reads key hist-filter-3, and the reload reads
                                                                                // target_uicode hist-lst. A copied step keeps
                                                                                // working only if these parameter values are changed
                                                                                // along with it.
                                                                                id="b628ac7d-73cf-489d-b1c7-725f088d9242",
                                                                                events=new List<do_event_info>{
                                                                                    new do_event_info
                                                                                    {
                                                                                        // FastHide of filter-3-default, which leaves it
                                                                                        // hidden through visible_after_event false.
                                                                                        id="005d7784-5cfd-415a-a772-b2c86f814de8",
                                                                                        do_event=eventtype.do_animation,
                                                                                        do_event_param=new param_info
                                                                                        {
                                                                                            id="7dc21fbe-d7aa-4aeb-850e-a310ce61f5b6",
                                                                                            animation_type=ShaderEffectType.FastHide,
                                                                                            visible_after_event=false,
                                                                                            target_uicode="filter-3-default",
                                                                                        },
                                                                                    },
                                                                                    new do_event_info
                                                                                    {
                                                                                        id="16ec2f90-4b87-4dd0-8913-2696a867bf42",
                                                                                        do_event=eventtype.do_animation,
                                                                                        do_event_param=new param_info
                                                                                        {
                                                                                            id="bcba7684-b3a4-4e98-9166-56ed19e7f0e7",
                                                                                            animation_type=ShaderEffectType.FastShow,
                                                                                            animation_dur_millsec=50,
                                                                                            visible_after_event=true,
                                                                                            target_uicode="filter-3-slt",
                                                                                        },
                                                                                    },

                                                                                    new do_event_info
                                                                                    {
                                                                                        id="54c12f26-87df-4b19-a322-033320f3f40c",
                                                                                        do_event=eventtype.event_ext,

                                                                                        do_event_param=new param_info
                                                                                        {
                                                                                            id="49f12550-a7ba-4e62-b712-80a3edc5a25b",
                                                                                            animation_dur_millsec =1000,
                                                                                            visible_after_event=true,
                                                                                            target_uicode="filter-3-ell",
                                                                                            val="animation_btn_click",
                                                                                        },
                                                                                        event_ext_name="animation_local",
                                                                                    },

                                                                                    new do_event_info
                                                                                    {
                                                                                        id="3c00b609-d13d-4b62-8891-a8fed418e774",
                                                                                        do_event=eventtype.keyvalue_changed,
                                                                                        is_asyn=false,
                                                                                        do_event_param=new param_info
                                                                                        {
                                                                                            id="16f3da75-c331-482b-a132-9dad8bc5be48",
                                                                                            val="true",
                                                                                            key="hist-filter-3",
                                                                                        },
                                                                                    },
                                                                                    new do_event_info
                                                                                    {
                                                                                        id="b20a2da5-d394-46c9-bdcd-0196593f0e99",
                                                                                        do_event=eventtype.event_ext,
                                                                                        event_ext_name="reload_hist_data",//触发动画执行
                                                                                        do_event_param=new param_info
                                                                                        {
                                                                                            id="6b3e988f-0d05-4991-9b9a-c00cd5d6b3ad",
                                                                                            target_uicode="hist-lst",
                                                                                        },
                                                                                    },
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            },
                                                            new uiitem_base
                                                            {
                                                                id="3d44145f-f0e8-438b-b3a6-52b4a0dcb3ed",
                                                                uicode="filter-3-slt",
                                                                uiname="选中",
                                                                width=180,
                                                                height=63,
                                                                bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                ele_childs=new List<uiitem_base>{
                                                                    new uiitem_base
                                                                    {
                                                                        // Pill of filter-3-slt. Like the default pill it
                                                                        // carries bg_color 128,0,0,0, so the two faces of
                                                                        // filter 3 share one outline.
                                                                        id="e47ef613-7f1e-4a43-a653-66d927927402",
                                                                        uicode="0e3e81ae-4d45-4cd7-9361-870f31c47fd8",
                                                                        uiname="底背景",
                                                                        layer_type=layertype.PureColor,

                                                                        width=180,
                                                                        height=63,
                                                                        corner=30,
                                                                        corner_topLeft=30,
                                                                        corner_topRight=30,
                                                                        corner_bottomRight=30,
                                                                        corner_bottomLeft=30,

                                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                        bg_color="128,0,0,0",
                                                                    },
                                                                    new uiitem_base
                                                                    {
                                                                        id="bd40baf1-d88a-478f-bdad-0594e3000f98",
                                                                        uicode="filter-3-ell",
                                                                        uiname="圆点-选中",

                                                                        width=25,
                                                                        height=25,
                                                                        left=14,
                                                                        top=17,
                                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                        ele_childs=new List<uiitem_base>{
                                                                            //外圈点
                                                                            new uiitem_base
                                                                            {
                                                                                // Ring of filter-3-ell. The dot group is 25 square
                                                                                // at 14,17 inside a 63-tall face, so it spans y 17
                                                                                // to 42, leaving 21 below it against 17 above. The
                                                                                // text at left 50 starts 11 past the dot's right
                                                                                // edge at 39.
                                                                                id="9efd1a31-fb88-45b7-994b-f2a30c15a229",
                                                                                uicode="f92bd4c9-eb10-49d2-801f-98901d84f2d9",
                                                                                uiname="圆点",
                                                                                layer_type=layertype.PureColor,

                                                                                width=25,
                                                                                height=25,
                                                                                corner=12,
                                                                                corner_topLeft=12,
                                                                                corner_topRight=12,
                                                                                corner_bottomRight=12,
                                                                                corner_bottomLeft=12,
                                                                                bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                                border_thickness="2",
                                                                                border_color="255,255,255,255",
                                                                            },

                                                                            //内圈点
                                                                            new uiitem_base
                                                                            {
                                                                                id="146af8b0-323d-4cfd-ba78-d4350b71281d",
                                                                                uicode="1f54d748-1883-4e38-87bf-06f751820e4e",
                                                                                uiname="圆点",
                                                                                layer_type=layertype.PureColor,

                                                                                width=17,
                                                                                height=17,
                                                                                left=4,
                                                                                top=4,
                                                                                corner=12,
                                                                                corner_topLeft=12,
                                                                                corner_topRight=12,
                                                                                corner_bottomRight=12,
                                                                                corner_bottomLeft=12,
                                                                                bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                                border_thickness="0",
                                                                                bg_color="255,255,255,255",
                                                                            }
                                                                        },
                                                                    },

                                                                    new uiitem_base
                                                                    {
                                                                        id="110ae958-8691-4154-bee9-25c879437fcc",
                                                                        uicode="ed061e7b-71a7-46c5-8242-ca75ebba6b91",
                                                                        uiname="文字",
                                                                        layer_type=layertype.Text,

                                                                        width=113,
                                                                        height=41,
                                                                        left=50,
                                                                        top=9,
                                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,

                                                                        text_color="255,255,255,255",
                                                                        text="未打印",
                                                                    },
                                                                    new uiitem_base
                                                                    {
                                                                        id="4ee9a1e3-b602-45b9-80ba-c0d9d6dd3009",
                                                                        uicode="4b7dc4ff-2ac5-4a14-9a8d-e36ba47c5316",
                                                                        uiname="操作层",
                                                                        layer_type=layertype.PureColor,

                                                                        width=180,
                                                                        height=63,
                                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,
                                                                        bg_color="1,0,0,0",

                                                                        events_after_click=new List<condition_event_info>{
                                                                            new condition_event_info
                                                                            {
                                                                                // Turning filter 3 off, mirroring the other two off
                                                                                // handlers: show default, hide selected, write
                                                                                // "false" to hist-filter-3 and reload hist-lst. No
                                                                                // handler in the row reads a filter key before
                                                                                // writing it. Each face has a fixed direction: every
                                                                                // default face writes "true" and every selected face
                                                                                // writes "false".
                                                                                id="f48757d0-7d69-4d65-885e-f687bbb3946b",
                                                                                events=new List<do_event_info>{
                                                                                    new do_event_info
                                                                                    {
                                                                                        // Shows filter-3-default again with FastShow. No
                                                                                        // duration is set, unlike the 50 ms used when the
                                                                                        // selected face is shown.
                                                                                        id="5aecc391-887b-4a6e-a9b9-d17396f395cd",
                                                                                        do_event=eventtype.do_animation,
                                                                                        do_event_param=new param_info
                                                                                        {
                                                                                            id="47e36968-629b-4b69-9f56-5c749c198d94",
                                                                                            animation_type=ShaderEffectType.FastShow,
                                                                                            visible_after_event=true,
                                                                                            target_uicode="filter-3-default",
                                                                                        },
                                                                                    },
                                                                                    new do_event_info
                                                                                    {
                                                                                        id="4ccf3f0e-559a-4e89-902c-aeddad65045d",
                                                                                        do_event=eventtype.do_animation,
                                                                                        do_event_param=new param_info
                                                                                        {
                                                                                            id="bcb1cc7d-e376-4922-9f1d-92a6e8dee080",
                                                                                            animation_type=ShaderEffectType.FastHide,
                                                                                            visible_after_event=false,
                                                                                            target_uicode="filter-3-slt",
                                                                                        },
                                                                                    },

                                                                                    new do_event_info
                                                                                    {
                                                                                        id="3ef1981f-4ebb-4510-a249-ad1bc2bdc32f",
                                                                                        do_event=eventtype.keyvalue_changed,
                                                                                        is_asyn=false,
                                                                                        do_event_param=new param_info
                                                                                        {
                                                                                            id="b444904c-d6f5-4367-9747-de316fcabe83",
                                                                                            val="false",
                                                                                            key="hist-filter-3",
                                                                                        },
                                                                                    },

                                                                                    new do_event_info
                                                                                    {
                                                                                        id="4e46ede2-1780-468a-bb98-146d503ce785",
                                                                                        do_event=eventtype.event_ext,
                                                                                        event_ext_name="reload_hist_data",//触发动画执行
                                                                                        do_event_param=new param_info
                                                                                        {
                                                                                            id="8b0b461c-2572-4262-9a29-d74de851313a",
                                                                                            target_uicode="hist-lst",
                                                                                        },
                                                                                    },
                                                                                }
                                                                            }
                                                                        }
                                                                    }
                                                                }
                                                            },
                                                        }
                                                    },
                                                }
                                            },

                                            new uiitem_base
                                            {
                                                id="189c7236-a7b1-4b93-ac9d-6607cbdb3f59",

                                                uicode="hist-lst",
                                                layer_type= layertype.List,

                                                width=1000,
                                                height=1530,
                                                left=40,
                                                top=390,
                                                events_after_sltone=new List<condition_event_info>{
                                                    new condition_event_info
                                                    { id="bd9e4d59-48e8-41bf-81a8-fb7d9d9c06ea",
                                                        events=new List<do_event_info>{
                                                            new do_event_info
                                                            {
                                                                // events_after_sltone of hist-lst, the 1000 by 1530
                                                                // list at 40,390, whose bottom lands at 390 + 1530 =
                                                                // 1920, the frame's bottom. Choosing an item runs
                                                                // five steps. First, curr_qr_hst gets val_img_path
                                                                // {key:slt-hst-item-path-qr}, which names a key
                                                                // rather than a file. Then the preview
                                                                // curr_merge_hst is refreshed, its print animation
                                                                // is reset and played 500 ms later, and the overlay
                                                                // container-pho-done-all-outter fades in over 1000
                                                                // ms.
                                                                id="5bcfc5d9-89c7-4970-8dde-2fed10389098",
                                                                do_event=eventtype.img_path_changed,
                                                                is_asyn=false,
                                                                do_event_param=new param_info
                                                                {
                                                                   id="71da14cd-a43d-4c9a-8b31-b67e37c75318",
                                                                   target_uicode="curr_qr_hst",
                                                                   val_img_path= "{key:slt-hst-item-path-qr}"
                                                                }
                                                            },

                                                            new do_event_info
                                                            {
                                                                do_event=eventtype.event_ext,
                                                                is_asyn=false,
                                                                event_ext_name="update_img_source-print",
                                                                do_event_param=new param_info
                                                                {
                                                                   target_uicode="curr_merge_hst",
                                                                }
                                                            },


                                                            new do_event_info
                                                            {
                                                                event_name="重置打印页效果",
                                                                do_event=eventtype.event_ext,
                                                                is_asyn=false,
                                                                event_ext_name="reset-animation-print",
                                                                do_event_param=new param_info
                                                                {
                                                                   target_uicode="curr_merge_hst",
                                                                }
                                                            },
                                                            new do_event_info
                                                            {
                                                                event_name="播放打印页效果",
                                                                do_event_delay=500,
                                                                do_event=eventtype.event_ext,
                                                                event_ext_name="play-animation-print",
                                                                do_event_param=new param_info
                                                                {
                                                                   target_uicode="curr_merge_hst",
                                                                }
                                                            },

                                                            new do_event_info
                                                            {
                                                                do_event=eventtype.do_animation,
                                                                is_asyn=false,
                                                                do_event_param=new param_info
                                                                {
                                                                   target_uicode="container-pho-done-all-outter",
                                                                   animation_type=  ShaderEffectType.FastShow,
                                                                   animation_dur_millsec=1000,
                                                                }
                                                            },
                                                        }
                                                    }
                                                },
                                                do_events_1=new List<condition_event_info>{
                                                    new condition_event_info
                                                    {
                                                        // do_events_1 of hist-lst puts the print area back
                                                        // to its idle look. It hides the spinner and the
                                                        // tip, stops animations on the print button and
                                                        // returns it to its earlier state, then makes the
                                                        // button visible. This undoes what a print click
                                                        // leaves behind, since that sequence fades the
                                                        // button out and pops up the tip. The target strings
                                                        // here are comma lists ending in a comma.
                                                        id="40bd6221-0d67-4af9-a836-9ff427b0dea4",
                                                        name="恢复操作区域的显隐",
                                                        events=new List<do_event_info>{
                                                            new do_event_info
                                                            {
                                                                // One hide step covers two nodes,
                                                                // loading-when-prt-hist and
                                                                // img-tip-after-print-hist, through a
                                                                // comma-separated target_uicode. Another node can be
                                                                // added to the reset by appending its uicode to this
                                                                // string.
                                                                id="88b46fd6-f908-46fe-b1b1-f3e583db054a",
                                                                do_event=eventtype.hide,
                                                                do_event_param=new param_info
                                                                {
                                                                    id ="1018ca68-93d7-47a3-8dba-ee14a198d2de",
                                                                    target_uicode="loading-when-prt-hist,img-tip-after-print-hist,",
                                                                },
                                                            },

                                                            new do_event_info
                                                            {
                                                                id="e5d20a51-c28c-4fee-af7a-3b7b60900add",
                                                                do_event=eventtype.event_ext,
                                                                is_asyn=false,
                                                                event_ext_name="stop_all_animation_and_backstate",
                                                                do_event_param=new param_info
                                                                {
                                                                    id ="cb921819-622d-403e-ac19-9501f962b5d7",
                                                                    target_uicode="curr_doprint-hist,",
                                                                },
                                                            },

                                                            new do_event_info
                                                            {
                                                                id="3f90576d-5518-4ffd-83e6-1d1108ae04cb",
                                                                do_event=eventtype.visible,
                                                                do_event_param=new param_info
                                                                {
                                                                    id ="015d7b9f-933a-4ecc-b33d-a14c6173a69d",
                                                                    target_uicode="curr_doprint-hist,",
                                                                },
                                                            },

                                                        },
                                                    }
                                                },//打开后,要先清掉上次空间的信息
                                                ext_1="ListHist",
                                            },

                                            new uiitem_base
                                            {
                                                id="581698f2-3bad-4d82-9dcb-401b031754cf",
                                                uicode="container-pho-done-all-outter",
                                                visible=false,
                                                clip_to_bounds=false,
                                                width=1080,
                                                height=1647,
                                                top=277,
                                                ele_childs =new List<uiitem_base>{

                                                    //模糊背景
                                                    new uiitem_base
                                                    {
                                                        // Backdrop of the overlay
                                                        // container-pho-done-all-outter, which is 1080 by
                                                        // 1647 at top 277 and starts hidden. Top -277
                                                        // cancels the container's offset, so this 1080 by
                                                        // 1920 image starts at the frame's top edge; the
                                                        // container sets clip_to_bounds false. The two grey
                                                        // panel images that follow overlap: the upper runs
                                                        // from y -30 to 910 and the lower from 800 to 1650,
                                                        // sharing 110. No file_path is set on this backdrop.
                                                        uicode="img-hist-item-bg-blur",
                                                        uiname="弹出框的模糊背景",
                                                        layer_type=layertype.Img,
                                                        stretch =Stretch.Fill,
                                                        width=1080,
                                                        height=1920,
                                                        top = -277,

                                                    },

                                                    new uiitem_base
                                                    {
                                                        id="326f79b9-8bfb-4bc4-ac83-38f318b1bb9c",
                                                        uicode="container-print-all-hist-bg-copy-copy",
                                                        uiname="辅助设计",
                                                        layer_type=layertype.PureColor,
                                                        stretch =Stretch.Fill,
                                                        width=974,
                                                        height=902,
                                                        left=52,
                                                        bg_color="255,209,0,0",
                                                        visible=false,
                                                    },

                                                    //解决阴影问题，分上下两个矩形来做灰色背景
                                                    new uiitem_base
                                                    {
                                                        id="9aae1086-8869-4f51-8da9-0513b839b269",
                                                        uicode="container-print-all-hist-bg-copy-copy-copy-copy",
                                                        uiname="上半透明",
                                                        layer_type=layertype.Img,
                                                        stretch =Stretch.Fill,
                                                        width=1020,
                                                        height=940,
                                                        left=30,
                                                        top=-30,
                                                        bitmap_caling_mode=bitmap_caling_mode.LowQuality,
                                                        file_path=@"solu_assets\screen-ver\hst-item-up.png",
                                                        bg_color="255,209,209,209",
                                                    },
                                                    new uiitem_base
                                                    {
                                                        id="edb3d2f6-ead5-40c0-9b90-fa34f2d56fb9",
                                                        uicode="container-print-all-hist-bg-copy-copy",
                                                        uiname="下半透明",
                                                        layer_type=layertype.Img,
                                                        stretch =Stretch.Fill,
                                                        width=1120,
                                                        height=850,
                                                        left=-20,
                                                        top=800,
                                                        bitmap_caling_mode=bitmap_caling_mode.LowQuality,
                                                        file_path=@"solu_assets\screen-ver\hst-item-dn.png",
                                                        bg_color="255,209,209,209",
                                                    },


                                                    new uiitem_base//二维码图
                                                    {
                                                        id="75a6d337-f3b5-46c9-a981-5151e60456f8",
                                                        uicode="curr_qr_printtmplt_bg-copy-copy",
                                                        uiname="二维码背景",
                                                        stretch =Stretch.Fill,

                                                        clip_to_bounds=false,

                                                        width=240,
                                                        height=335,
                                                        left= 185,
                                                        top=1267,
                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,
                                                        ele_childs=new List<uiitem_base>{
                                                            new uiitem_base
                                                            {
                                                                // Card behind the QR code: 240 by 335 at -6,3 inside
                                                                // its 240 by 335 holder at 185,1267. It is shifted 6
                                                                // left and 3 down, so it overhangs the holder, and
                                                                // both set clip_to_bounds false. Only the top two
                                                                // corners are rounded, at 26. The QR image
                                                                // curr_qr_hst sits at 45,140 and is 145 square, so
                                                                // it ends at x 190 and y 285, leaving 50 below it
                                                                // inside the 335-tall card.
                                                                id="71896ff7-8721-4dfc-9a76-6cb8a2f6fb10",
                                                                uicode="img_curr_qr_printtmplt_bg_hist",
                                                                layer_type=layertype.Img,

                                                                clip_to_bounds=false,

                                                                width=240,
                                                                height=335,
                                                                left= -6,
                                                                top=3,
                                                                corner_topLeft=26,
                                                                corner_topRight=26,
                                                                bitmap_caling_mode=bitmap_caling_mode.Unspecified,
                                                                file_path=@"solu_assets\screen-ver\qr-bg.png",
                                                                bg_color="255,182,182,182",
                                                            },

                                                            new uiitem_base
                                                            {
                                                                id="c32b5892-26bc-4f57-acce-60fe016a6502",
                                                                uicode="curr_qr_hst",
                                                                uiname="二维码",
                                                                layer_type=layertype.Img,

                                                                width=145,
                                                                height=145,
                                                                left=45,
                                                                top=140,
                                                                bitmap_caling_mode=bitmap_caling_mode.HighQuality,
                                                                bg_img_file_type=bg_img_file_type.file_qr,
                                                            },
                                                        },
                                                    },

                                                    new uiitem_base//结果图预览
                                                    {
                                                        id="643a5b86-41ef-4b72-84c2-f154e0e4a2c6",
                                                        uicode="curr_merge_hst",
                                                        uiname="结果图预览-选中图片-2",
                                                        layer_type=layertype.List,
                                                        width=675,
                                                        height=740,
                                                        left=200,
                                                        top=50,
                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,
                                                        file_path= "{key:slt-hst-item-path-merge}",
                                                        effect_name="DropShadowEffect;255,0,0,0;10;315;8;0.3",
                                                        ext_1="UC_PrintAni",//创建动画效果的关键
                                                        ext_2= "{key:slt-hst-item-path-init},{key:slt-hst-item-path-merge},{key:slt-hst-item-path-border}",
                                                    },

                                                    new uiitem_base//-
                                                    {
                                                        id="f15544b0-473d-4973-82c6-26a00a9365a4",
                                                        uicode="container-print-all-hist-bg-copy-copy-copy-copy",
                                                        uiname="返回按钮",
                                                        layer_type=layertype.Img,
                                                        stretch =Stretch.Fill,
                                                        width=80,
                                                        height=80,
                                                        left=894,
                                                        top=364,
                                                        bitmap_caling_mode=bitmap_caling_mode.LowQuality,
                                                        file_path=@"solu_assets\screen-ver\hst-item-back.png",
                                                        bg_color="255,209,209,209",

                                                        ext_1="enable-click-pointer-pressed",
                                                        enable_btnstyle=true,//enable_btnstyle

                                                        events_after_click=new List<condition_event_info>{
                                                            new condition_event_info
                                                            {
                                                                // Click handler of the back button at 894,364. It is
                                                                // 80 square and ends at 974,444, inside the upper
                                                                // panel that spans x 30 to 1050. Its single step
                                                                // hides the overlay directly, with no animation,
                                                                // while the overlay is opened with a 1000 ms
                                                                // FastShow from the list selection. No step here
                                                                // clears a key, so the selected item's key values
                                                                // are left as they are.
                                                                events=new List<do_event_info>{
                                                                    new do_event_info
                                                                    {
                                                                        // Because the target is the outer container, one
                                                                        // step covers the backdrop, panels, QR card,
                                                                        // preview, border list and print controls.
                                                                        do_event=eventtype.hide,
                                                                        do_event_param=new param_info
                                                                        {
                                                                            target_uicode="container-pho-done-all-outter",
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    },

                                                    new uiitem_base//边框列表
                                                    {
                                                        id="fd2afb8f-c215-46ac-a269-6b62cf10b039",
                                                        uicode="hist-item-slt-border",
                                                        uiname="边框列表",
                                                        ext_1="HistSltBorder",
                                                        layer_type=layertype.List,
                                                        width=850,
                                                        height=360,
                                                        left=110,
                                                        top=870,

                                                        events_after_sltone=new List<condition_event_info>{
                                                            new condition_event_info
                                                            {
                                                                // Selection handler of the border list
                                                                // hist-item-slt-border, 850 by 360 at 110,870. The
                                                                // list ends at y 1230, 37 above the QR card and
                                                                // print area that start at 1267, and spans x 110 to
                                                                // 960. Picking a border runs one step, so unlike the
                                                                // history list it does not reset or replay the print
                                                                // animation or touch the QR code.
                                                                events=new List<do_event_info>{

                                                                    //选中边框后，打印大图的状态
                                                                    new do_event_info
                                                                    {
                                                                        // Sends the path named by key
                                                                        // slt-hst-item-path-border to curr_merge_hst through
                                                                        // the update_img_source-print-border extension. Its
                                                                        // event_name matches the history list's reset step,
                                                                        // but the extension name differs, and the extension
                                                                        // name is what selects the action.
                                                                        event_name="重置打印页效果",
                                                                        do_event=eventtype.event_ext,
                                                                        is_asyn=false,
                                                                        event_ext_name="update_img_source-print-border",
                                                                        do_event_param=new param_info
                                                                        {
                                                                            target_uicode="curr_merge_hst",
                                                                            val_img_path= "{key:slt-hst-item-path-border}",
                                                                        }
                                                                    },
                                                                }},
                                                        }
                                                    },

                                                    new uiitem_base//操作区域
                                                    {
                                                        id="975c1bad-d108-49fc-9462-3da827b11202",
                                                        uicode="container-print-all-hist",
                                                        uiname="打印操作总容器",
                                                        width=430,
                                                        height=373,
                                                        left=488,
                                                        top=1267,
                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,
                                                        file_path=@"solu_assets\screen-ver-trans\char-dyfs.png",
                                                        ele_childs=new List<uiitem_base>{

                                                            new uiitem_base//下面这部份的父级，主要是想要实现加减的显隐功能
                                                            {
                                                                // Counter group, 560 by 373, inside
                                                                // container-print-all-hist, which is 430 by 373 at
                                                                // 488,1267 and so spans x 488 to 918. Its children
                                                                // form one row at top 105: minus from 30 to 90, the
                                                                // field from 115 to 325 and plus from 355 to 415,
                                                                // with gaps of 25 and 30. The text, font, ext_2 and
                                                                // ext_3 written after the print container's child
                                                                // list belong to container-print-all-hist itself,
                                                                // not to the tip that precedes them.
                                                                id="7f809a66-b715-457e-b5a8-749f85337b45",

                                                                uicode="opt-container-hist",
                                                                uiname="加减容器",
                                                                stretch =Stretch.Fill,
                                                                clip_to_bounds=false,
                                                                width=560,
                                                                height=373,

                                                                ele_childs=new List<uiitem_base>{

                                                                    //测试字体大小以便推算显示位置
                                                                    new uiitem_base//-
                                                                    {
                                                                        // Hidden node with the same text, font, ext_2 and
                                                                        // ext_3 as the visible label below, but sized to the
                                                                        // whole 560 by 373 group and typed PureColor. The
                                                                        // visible label is its sibling at 130,15, 170 by 60,
                                                                        // which ends at x 300.
                                                                        id="4219afcc-1e8d-420f-8bb9-b6084ef1fae2",
                                                                        uicode="a0377594-8f76-493a-ba22-461f3c8076bf",
                                                                        uiname="TEST",
                                                                        visible =false,
                                                                        layer_type=layertype.PureColor,
                                                                        width=560,height=373,
                                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,
                                                                        file_path=@"solu_assets\screen-ver-trans\char-dyfs.png",
                                                                        text_color="255,255,255,255",
                                                                        text="打印份数",
                                                                        text_font="HarmonyOS Sans SC",
                                                                        ext_2="text-split:2",
                                                                        ext_3="UC_Text_Split"
                                                                    },

                                                                    new uiitem_base//-
                                                                    {
                                                                        id="af32037b-0cfa-4e9f-99ef-1a4894f9bdd0",
                                                                        uicode="bbe31ceb-d4c8-4d1c-9d5a-80c98b77e071",
                                                                        uiname="文字：打印分数",
                                                                        layer_type=layertype.Text,

                                                                        width=170,height=60,
                                                                        left=130,top=15,
                                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,
                                                                        file_path=@"solu_assets\screen-ver-trans\char-dyfs.png",
                                                                        text_color="255,255,255,255",
                                                                        text="打印份数",
                                                                        text_font="HarmonyOS Sans SC",
                                                                        ext_2="text-split:2",
                                                                        ext_3="UC_Text_Split"
                                                                    },


                                                                    new uiitem_base//-  数量框背景色，背景色加上绿底背景才是最终效果
                                                                    {
                                                                        layer_type=layertype.PureColor,

                                                                        width=210,height=60,
                                                                        left=115,top=105,
                                                                        bg_color="200,255,255,255",
                                                                        corner=10
                                                                    },


                                                                    new uiitem_base//-
                                                                    {
                                                                        id="cf777c4b-ec8f-4385-8888-7e39fe853178",
                                                                        uicode="curr_count_value-hist",
                                                                        layer_type=layertype.TextInput,
                                                                        stretch =Stretch.Fill,

                                                                        width=210,height=60,
                                                                        left=115,top=105,
                                                                        text_size=26,
                                                                        max_print_count=1,
                                                                        bg_color="0,141,141,141",
                                                                        text_color="255,0,0,0",
                                                                    },

                                                                    //减号
                                                                    new uiitem_base//-
                                                                    {
                                                                        id="8e716305-d0b9-46e6-bb1f-38954089832d",
                                                                        uicode="1478f777-a76c-449c-9b04-85d69f9fb6e2",
                                                                        uiname="-",

                                                                        width=60,height=60,
                                                                        left=30,top=105,
                                                                        text="1",
                                                                        text_size=26,
                                                                        clip_to_bounds=false,
                                                                        enable_btnstyle=true,// enable_btnstyle
                                                                        max_print_count=1,


                                                                        events_after_click=new List<condition_event_info>{
                                                                            new condition_event_info
                                                                            {
                                                                                // Minus button, 60 square at 30,105. Its click
                                                                                // raises printcount_lower with no parameter, so
                                                                                // neither a step size nor a lower limit is set here.
                                                                                // The button, its icon and the field each carry
                                                                                // max_print_count 1, and the page load sets the
                                                                                // count to 1 through printcount_value.
                                                                                id="2b03922e-734d-4df8-a178-117226d56fa1",
                                                                                events=new List<do_event_info>{
                                                                                    new do_event_info
                                                                                    {
                                                                                        // The only step: no delay, no condition and no
                                                                                        // do_event_param, so no target_uicode is given for
                                                                                        // the count.
                                                                                        id="0f7420e4-e694-44f6-b6c7-241edcb32603",
                                                                                        do_event=eventtype.printcount_lower
                                                                                    }
                                                                                }
                                                                            }
                                                                        },
                                                                        ele_childs=new List<uiitem_base>{
                                                                            new uiitem_base
                                                                            {
                                                                                // Icon layer of the minus button: the same 60 square
                                                                                // with radius 16 on every corner. It has no
                                                                                // file_path, so its picture is not fixed in this
                                                                                // tree. Its text_size and max_print_count repeat the
                                                                                // parent's values.
                                                                                id="eeb4a2ef-d58b-44d3-86bf-01711dbc8cf7",
                                                                                uicode="code-img-jian-hist",
                                                                                layer_type=layertype.Img,

                                                                                width=60,height=60,
                                                                                text_size=26,
                                                                                max_print_count=1,

                                                                                corner=16,
                                                                                corner_topLeft=16,
                                                                                corner_topRight=16,
                                                                                corner_bottomRight=16,
                                                                                corner_bottomLeft=16,
                                                                                bitmap_caling_mode=bitmap_caling_mode.Unspecified,
                                                                            }
                                                                        }
                                                                    },

                                                                    //加号
                                                                    new uiitem_base//-
                                                                    {
                                                                        id="0ceee02b-15e3-4d14-99ce-5e3ddc543c56",
                                                                        uicode="ccab1d83-a93d-4401-971c-1811c7098501",
                                                                        uiname="+",

                                                                        width=60,height=60,
                                                                        left=355,top=105,
                                                                        text="1",
                                                                        text_size=26,
                                                                        clip_to_bounds=false,
                                                                        enable_btnstyle=true,//enable_btnstyle
                                                                        max_print_count=1,


                                                                        events_after_click=new List<condition_event_info>{
                                                                            new condition_event_info
                                                                            {
                                                                                // Plus button at 355,105, mirroring minus: 60
                                                                                // square, text "1", text_size 26 and clip_to_bounds
                                                                                // false. Its click raises printcount_upper. The two
                                                                                // buttons sit symmetrically around the field: 25
                                                                                // from the minus button's right edge at 90 to the
                                                                                // field at 115, and 30 from the field's end at 325
                                                                                // to plus at 355.
                                                                                id="039b96cb-517d-41fe-a2fe-48c9f90f6331",
                                                                                events=new List<do_event_info>{
                                                                                    new do_event_info
                                                                                    {
                                                                                        // printcount_upper mirrors printcount_lower; neither
                                                                                        // step carries a do_event_param.
                                                                                        id="dbe265be-fe17-4958-b381-512a58862011",
                                                                                        do_event=eventtype.printcount_upper
                                                                                    }
                                                                                }
                                                                            }
                                                                        },
                                                                        ele_childs=new List<uiitem_base>{
                                                                            new uiitem_base
                                                                            {
                                                                                // Icon for plus, shaped like the minus icon. Its
                                                                                // uicode code-img-jia-hist and the minus icon's
                                                                                // code-img-jian-hist are readable names, while the
                                                                                // two buttons themselves carry generated uicodes.
                                                                                id="028168ba-3a4c-4b1b-bff4-cc36967bde36",
                                                                                uicode="code-img-jia-hist",
                                                                                layer_type=layertype.Img,

                                                                                width=60,height=60,
                                                                                text_size=26,
                                                                                max_print_count=1,

                                                                                corner=16,
                                                                                corner_topLeft=16,
                                                                                corner_topRight=16,
                                                                                corner_bottomRight=16,
                                                                                corner_bottomLeft=16,
                                                                                bitmap_caling_mode=bitmap_caling_mode.Unspecified,
                                                                            }
                                                                        }
                                                                    },
                                                                }
                                                            },

                                                            new uiitem_base//打印
                                                            {
                                                                id="80ec938c-d334-4351-a04b-45d96a4e7c15",
                                                                uicode="loading-when-prt-hist",
                                                                uiname="打印中",
                                                                visible=false,

                                                                layer_type=layertype.PageLoading,
                                                                stretch =Stretch.Fill,

                                                                width=122,
                                                                height=122,
                                                                left=152,
                                                                top=200,
                                                                file_path=@"solu_assets\screen-ver\qr-bg.png",
                                                            },

                                                            //打印+信纸
                                                            //背景是打印机，信纸是另外一个图片
                                                            //打印按钮
                                                            new uiitem_base//-
                                                            {
                                                                id="25ad5d7e-c681-4c81-8a5b-f7cea5b24b05",
                                                                uicode="curr_doprint-hist",
                                                                uiname="按钮：打印",
                                                                clip_to_bounds=false,
                                                                width=230,
                                                                height=68,
                                                                left=105,
                                                                top=235,
                                                                bitmap_caling_mode=bitmap_caling_mode.Unspecified,
                                                                enable_btnstyle=true,//enable_btnstyle
                                                                events_after_click=new List<condition_event_info>{
                                                                    new condition_event_info
                                                                    { id="3623401d-bede-480e-b969-604c6a4c5211",
                                                                        events=new List<do_event_info>{


                                                                            new do_event_info//禁止备用打印机设备继续打印
                                                                            {
                                                                                // First print step: writes "false" to
                                                                                // slt-hist-can-print with is_asyn=false before
                                                                                // anything else. The animations that follow prt_hist
                                                                                // are gated on this key equalling "true", so they
                                                                                // run only if the key reads "true" again when that
                                                                                // condition is checked. If the key stays "false",
                                                                                // the button is not faded and no tip appears.
                                                                                // Writing "false" first stops a "true" left from an
                                                                                // earlier print from letting the animations through.
                                                                                id="9c8f032d-2b54-48fb-b43d-9b9c52d93749",
                                                                                is_asyn=false,
                                                                                do_event=eventtype.keyvalue_changed,
                                                                                do_event_param=new param_info
                                                                                {
                                                                                    id="cb9c1896-ca0d-409e-9543-276399873232",
                                                                                    key="slt-hist-can-print",
                                                                                    val="false",
                                                                                }
                                                                            },

                                                                            new do_event_info
                                                                            {
                                                                                id="1668d132-aac8-49ca-b99a-d30196f086ad",
                                                                                do_event_delay=50,
                                                                                do_event=eventtype.event_ext,
                                                                                event_ext_name="prt_hist",
                                                                                events_after_done=new List<condition_event_info>{
                                                                                    new condition_event_info
                                                                                    {//备用打印机设备，不允许执行
                                                                                        // Follow-up to prt_hist, declared in its
                                                                                        // events_after_done. It holds one condition and six
                                                                                        // steps: the print button fades out at 100 ms, the
                                                                                        // spinner fades in from 200 ms over 1000, the
                                                                                        // loaders resume with no delay, the tip shows from
                                                                                        // 400 ms over 1000, the spinner fades out from 1500
                                                                                        // ms over 1000, and the loaders pause at 2000 ms.
                                                                                        // The spinner at 152,200, 122 square, overlaps the
                                                                                        // print button's area, which it replaces.
                                                                                        id="b4c58d5b-055b-4348-bbc3-14043037344b",
                                                                                        conditions=new List<do_event_conditon>{
                                                                                            new do_event_conditon
                                                                                            {//如果要执行多个条件，最后一个条件可以设置为永不继续执行的类型
                                                                                                // Compares the value stored under key
                                                                                                // slt-hist-can-print against "true" in the
                                                                                                // KeyValueDict. No compare_type is set here, whereas
                                                                                                // the standby conditions set SameNot where they mean
                                                                                                // not-equal.
                                                                                                id="ce0aba03-0398-47ce-8d13-2358f42d5db4",
                                                                                                target_sysvar=condition_target_sysvar.KeyValueDict,
                                                                                                target_val="true",
                                                                                                target_sysvar_param="slt-hist-can-print",
                                                                                            }
                                                                                        },
                                                                                        events=new List<do_event_info>{

                                                                                            new do_event_info
                                                                                            {
                                                                                                // Fades curr_doprint-hist out with Anima_FadeOut and
                                                                                                // leaves it hidden. In this tree, it becomes visible
                                                                                                // again only through the history list's do_events_1
                                                                                                // reset, so after a print the button stays away
                                                                                                // until that reset runs.
                                                                                                id="554f9f07-6571-4fe0-b4db-5dbb4637a500",
                                                                                                do_event=eventtype.do_animation,
                                                                                                do_event_delay=100,
                                                                                                do_event_param=new param_info
                                                                                                {
                                                                                                    id="d6568b71-e7bb-4f7b-b793-43a787914339",
                                                                                                    animation_type= ShaderEffectType.Anima_FadeOut,
                                                                                                    visible_after_event=false,
                                                                                                    target_uicode="curr_doprint-hist",
                                                                                                },
                                                                                            },

                                                                                            new do_event_info
                                                                                            {
                                                                                                id="2fd71cb4-7b71-4848-ac88-df336a0e547a",
                                                                                                do_event=eventtype.do_animation,
                                                                                                do_event_delay=200, //需要设置过渡，将打印机的图和image进行动画切换
                                                                                                do_event_param=new param_info
                                                                                                {
                                                                                                    id="b319c915-293c-488b-af5d-c48289d60e25",
                                                                                                    animation_type= ShaderEffectType.FastShow,
                                                                                                    animation_dur_millsec=1000,
                                                                                                    target_uicode="loading-when-prt-hist",

                                                                                                },
                                                                                            },

                                                                                            new do_event_info
                                                                                            {
                                                                                                id="7f664c31-2683-4256-a243-2706688d42fe",
                                                                                                do_event=eventtype.event_ext,
                                                                                                event_ext_name="resume-loading",
                                                                                                do_event_param=new param_info
                                                                                                {
                                                                                                    id="9826e296-66ee-4bb9-ac79-60f99d1ba840",
                                                                                                    target_uicode="loading-when-qr,loading-when-prt-hist"
                                                                                                },
                                                                                            },
                                                                                            new do_event_info
                                                                                            {
                                                                                                id="9d8c9166-77a3-4409-bc5b-7961551df828",  //如果set_sysvar == false，则表示打印机状态正常，执行以下动画
                                                                                                do_event=eventtype.do_animation,
                                                                                                do_event_delay=400, //需要设置过渡
                                                                                                do_event_param=new param_info
                                                                                                {
                                                                                                    id="3d55ce8d-6ee4-4408-a0ea-f588e1d92e43",
                                                                                                    animation_type= ShaderEffectType.FastShow_ScaleTo005_Easing_Out,
                                                                                                    animation_dur_millsec=1000,
                                                                                                    visible_after_event=true,
                                                                                                    target_uicode="img-tip-after-print-hist",

                                                                                                },
                                                                                            },

                                                                                            new do_event_info
                                                                                            {
                                                                                                id="0fd8aea5-7a0f-444a-881f-b4d03128955b",
                                                                                                do_event=eventtype.do_animation,
                                                                                                do_event_delay=1500, //需要设置过渡，将打印机的图和image进行动画切换
                                                                                                do_event_param=new param_info
                                                                                                {
                                                                                                    id="925236d5-4d02-402f-a0c7-e197bc2ddd1b",
                                                                                                    animation_type= ShaderEffectType.FastHide,
                                                                                                    animation_dur_millsec=1000,
                                                                                                    visible_after_event=false,
                                                                                                    target_uicode="loading-when-prt-hist",

                                                                                                },
                                                                                            },
                                                                                            new do_event_info
                                                                                            {
                                                                                                id="a364b8e5-6d94-4254-b000-971efa1b8007",
                                                                                                do_event=eventtype.event_ext,
                                                                                                do_event_delay=2000, //需要设置过渡，将打印机的图和image进行动画切换
                                                                                                event_ext_name="pause-loading",
                                                                                                do_event_param=new param_info
                                                                                                {
                                                                                                    id="91e6d700-7e88-4f68-98d6-7730de60174f",
                                                                                                    target_uicode="loading-when-qr,loading-when-prt-hist"
                                                                                                },
                                                                                            }
                                                                                        }
                                                                                    }
                                                                                },
                                                                            }
                                                                        }
                                                                    }
                                                                },
                                                                ele_childs=new List<uiitem_base>{

                                                                    new uiitem_base
                                                                    {//打印机状态图
                                                                        // Picture of the print button, filling its 230 by 68
                                                                        // parent. The parent sits at 105,235 in the print
                                                                        // container, so the picture spans x 105 to 335 and y
                                                                        // 235 to 303 there. It carries file_path img-prt.png
                                                                        // and a DropShadowEffect string; the preview
                                                                        // curr_merge_hst uses the same effect name with
                                                                        // different values.
                                                                        id="7fc5eb65-6532-4415-8ab3-a62394b3371c",
                                                                        uicode="img_curr_doprint-hist",
                                                                        layer_type=layertype.Img,

                                                                        width=230,
                                                                        height=68,
                                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,
                                                                        text_size=26,
                                                                        max_print_count=1,
                                                                        file_path = @"solu_assets\screen-ver\img-prt.png",
                                                                        effect_name="DropShadowEffect;255,255,255,255;20;60;5;0.8",
                                                                    },

                                                                }
                                                            },

                                                            new uiitem_base//打印后，提示已经从xx打印flask
                                                            {
                                                                id="164a9d73-0b8b-45e6-b1cb-b4789e101e13",

                                                                uicode="img-tip-after-print-hist",
                                                                visible=false,
                                                                clip_to_bounds=false,
                                                                width=489,
                                                                height=63,
                                                                top=250,
                                                                re_sum_size=true,

                                                                ele_childs=new List<uiitem_base>{
                                                                    new uiitem_base
                                                                    {
                                                                        // Icon of the post-print tip: 68 square at the tip's
                                                                        // left edge. The text starts at left 75, 7 past the
                                                                        // icon, and is 352 wide, ending at x 427 within the
                                                                        // tip's 489 width. The tip sits at top 250 in the
                                                                        // print container with re_sum_size set. It stays
                                                                        // hidden until the print sequence shows it after 400
                                                                        // ms with FastShow_ScaleTo005_Easing_Out.
                                                                        id= "eb53fc19-1fbd-47d7-afff-65bb0c544e22",
                                                                        uicode="img-tip-after-print-bg-hist",
                                                                        layer_type= layertype.Img,
                                                                        stretch =Stretch.Fill,

                                                                        width=68,
                                                                        height=68,

                                                                        file_path=@"solu_assets\screen-ver\prt.png",
                                                                    },
                                                                    new uiitem_base
                                                                    {
                                                                        id="312a1ba1-2e9f-4e9a-ae0f-b7b43675d794",
                                                                        uicode="img-tip-after-print-text-hist",
                                                                        layer_type= layertype.Text,

                                                                        enable_click=false,
                                                                        text_color="200,255,255,255",
                                                                        text="正在打印，请稍后......",

                                                                        horizontalAlignment=HorizontalAlignment.Left,
                                                                        width=352,
                                                                        height=57,
                                                                        left=75,
                                                                        top=21,
                                                                        bitmap_caling_mode=bitmap_caling_mode.Unspecified,
                                                                    },
                                                                },
                                                            },
                                                        },
                                                        text_color="255,255,255,255",
                                                        text="打印份数",
                                                        text_font="HarmonyOS Sans SC",
                                                        ext_2="text-split:2",
                                                        ext_3="UC_Text_Split"
                                                    },
                                                }
                                            },
                                        }
                                    },
                                }
                            },

                            new uiitem_base
                            {
                                id="e97c601b-d17f-4591-942f-45b4f8dd54fc",
                                uicode="page_epho_show",
                                uiname="相册展示",
                                visible=false,
                                width=1080,
                                height=1920,
                                fit_to_screen_scl = true,//是否进行放大缩小
                                ele_childs=new List<uiitem_base>{
                                    new uiitem_base
                                    {
                                        // First layer of the standby page page_epho_show, which
                                        // starts hidden and covers the full 1080 by 1920. This
                                        // solid fill is also visible=false. Above it,
                                        // standby-bg-img is visible, auto-playing, has audio
                                        // disabled and has an empty file_path, so its content is
                                        // not fixed in this tree. In this tree, the page is shown
                                        // and hidden only through its own events_after_subscribe
                                        // list.
                                        id="4c0b9bc4-bcb0-4194-b5ba-ed75f5e68842",
                                        uicode="standby-bg-color",
                                        layer_type=layertype.PureColor,
                                        width=1080,
                                        height=1920,
                                        fit_to_screen_scl = true,
                                        visible=false,
                                        bg_color="255,0,0,0",
                                    },
                                    new uiitem_base
                                    {
                                        id="e23e03d7-c517-419e-8bde-5bd4d6ff3cbf",
                                        uicode="standby-bg-img",
                                        layer_type=layertype.Img,
                                        is_auto_play=true,
                                        is_audio_enable=false,
                                        stretch =Stretch.UniformToFill,
                                        width=1080,
                                        height=1920,
                                        fit_to_screen_scl = true,
                                        visible=true,
                                        file_path="",
                                    },
                                    new uiitem_base
                                    {
                                        uicode="pho_bg_epho_show_next_container",
                                        layer_type=layertype.BG_Container,
                                        width=880,
                                        height=1320,
                                        left=100,
                                        top=300,
                                        enable_align_correct=true,
                                        horizontalAlignment=HorizontalAlignment.Center,
                                        verticalAlignment=VerticalAlignment.Center,
                                        ele_childs=new List<uiitem_base>{
                                            new uiitem_base
                                            {
                                                // The next image, inside a BG_Container 880 by 1320
                                                // at 100,300. Those numbers centre it: 100 + 880 +
                                                // 100 = 1080 and 300 + 1320 + 300 = 1920. Stretch
                                                // Uniform fits the whole image without cropping. For
                                                // example, a 1200 by 900 picture scales by
                                                // min(880/1200, 1320/900) ≈ 0.73 to 880 by 660,
                                                // leaving bands above and below.
                                                uicode="pho_bg_epho_show_next",
                                                layer_type=layertype.Img,
                                                stretch =Stretch.Uniform,
                                                width=880,
                                                height=1320,
                                            },
                                        }
                                    },
                                    new uiitem_base
                                    {
                                        uicode="pho_bg_epho_show_curr_container",
                                        layer_type=layertype.BG_Container,
                                        width=880,
                                        height=1320,
                                        left=100,
                                        top=300,
                                        enable_align_correct=true,
                                        horizontalAlignment=HorizontalAlignment.Center,
                                        verticalAlignment=VerticalAlignment.Center,
                                        ele_childs=new List<uiitem_base>{
                                            new uiitem_base
                                            {
                                                // Twin of the next-image slot, with the same size,
                                                // offsets, alignment and enable_align_correct, and
                                                // declared after it, so the two containers overlap
                                                // exactly. Any change to one container's size or
                                                // offset has to be made to the other to keep their
                                                // pictures aligned.
                                                uicode="pho_bg_epho_show_curr",
                                                layer_type=layertype.Img,
                                                stretch =Stretch.Uniform,
                                                width=880,
                                                height=1320,
                                            },
                                        }
                                    },
                                },
                                events_after_subscribe=new List<condition_event_info>{
                                    new condition_event_info
                                    {
                                        // Start rule for standby, with four conditions. It names
                                        // the subscriber message standby-screen-mode-start,
                                        // requires page_epho_show's value not to equal "true"
                                        // (SameNot), requires standby_pho_from_type not to equal
                                        // "0", and requires exists_playdata to equal "1". Its
                                        // steps fade the page in over 3000 ms with no delay and,
                                        // after a 3000 ms delay, set stand-by-mode-go to "1".
                                        conditions=new List<do_event_conditon>{
                                            new do_event_conditon
                                            {
                                                // Matches on the subscriber message name. The stop
                                                // rule below uses standby-screen-mode-stop in the
                                                // same place, so the two rules differ by this string
                                                // and by their other checks.
                                                target_cat=condition_target_cat.Subscriber,
                                                subscriber_type="standby-screen-mode-start",
                                            },
                                            new do_event_conditon
                                            {
                                                name="页面不可见",
                                                target_cat=condition_target_cat.CustomEle,
                                                target_uicode="page_epho_show",
                                                compare_type=comppare_type.SameNot,
                                                target_val="true",
                                            },
                                            new do_event_conditon
                                            {
                                                name="必须有轮播内容",
                                                target_cat=condition_target_cat.SysVar,
                                                target_sysvar=condition_target_sysvar.KeyValueDict,
                                                target_val="0",
                                                target_sysvar_param="standby_pho_from_type",
                                                compare_type=comppare_type.SameNot,
                                            },
                                            new do_event_conditon
                                            {
                                                name="必须有轮播内容",
                                                target_cat=condition_target_cat.SysVar,
                                                target_sysvar=condition_target_sysvar.KeyValueDict,
                                                target_val="1",
                                                target_sysvar_param="exists_playdata",
                                            },
                                        },
                                        events=new List<do_event_info>{
                                            new do_event_info
                                            {
                                                // Setting stand-by-mode-go to "1" is delayed 3000
                                                // ms, the same length as the fade-in declared next.
                                                // The stop rule writes "0" to the same key with no
                                                // delay.
                                                do_event=eventtype.keyvalue_changed,
                                                do_event_delay=3000,
                                                do_event_param=new param_info
                                                {
                                                    val="1",
                                                    key="stand-by-mode-go",
                                                }
                                            },
                                            new do_event_info
                                            {
                                                do_event=eventtype.do_animation,
                                                do_event_param=new param_info
                                                {
                                                    target_uicode="page_epho_show",
                                                    animation_dur_millsec=3000,
                                                    visible_after_event=true,
                                                    animation_type=ShaderEffectType.FastShow,
                                                }
                                            },
                                        }
                                    },
                                    new condition_event_info
                                    {
                                        conditions=new List<do_event_conditon>{
                                            new do_event_conditon
                                            {
                                                // Stop rule, with three conditions: the stop
                                                // message, the page's visible state equal to "true",
                                                // and standby_pho_from_type not equal to "0". Unlike
                                                // the start rule, it does not check exists_playdata,
                                                // so its conditions do not depend on that flag.
                                                target_cat=condition_target_cat.Subscriber,
                                                subscriber_type="standby-screen-mode-stop",
                                            },
                                            new do_event_conditon
                                            {
                                                name="页面可见",
                                                target_cat=condition_target_cat.CustomEle,
                                                target_uicode="page_epho_show",
                                                target_val="true",
                                            },
                                            new do_event_conditon
                                            {
                                                name="必须有轮播内容",
                                                target_cat=condition_target_cat.SysVar,
                                                target_sysvar=condition_target_sysvar.KeyValueDict,
                                                target_val="0",
                                                target_sysvar_param="standby_pho_from_type",
                                                compare_type=comppare_type.SameNot,
                                            },
                                        },
                                        events=new List<do_event_info>{
                                            new do_event_info
                                            {
                                                // Writes "0" to stand-by-mode-go with no delay, then
                                                // hides the page. The hide step still carries a
                                                // FastHide type and a 500 ms duration, but its
                                                // do_event is hide rather than do_animation; its
                                                // event_name gives the reason.
                                                do_event=eventtype.keyvalue_changed,
                                                do_event_param=new param_info
                                                {
                                                    val="0",
                                                    key="stand-by-mode-go",
                                                }
                                            },
                                            new do_event_info
                                            {
                                                do_event=eventtype.hide,
                                                event_name="直接隐藏，避免当前已隐藏的情况下看到动画",
                                                do_event_param=new param_info
                                                {
                                                    target_uicode="page_epho_show",
                                                    animation_dur_millsec=500,
                                                    visible_after_event=false,
                                                    animation_type=ShaderEffectType.FastHide,
                                                }
                                            },
                                        }
                                    },
                                }
                            },
                        },
                        events_after_loaded=new List<condition_event_info>{
                            new condition_event_info
                            {
                                // Load hook of page_epho. Its six steps, in order:
                                // update-socket-interval with val "1000"; pause-loading; print
                                // count set to "1"; animation_local on page_epho with val
                                // animation_slide_fade_show_from_bottom over 801 ms;
                                // hist_data_scrolltop on hist-lst after 200 ms; and
                                // hist_data_slt_first after 350 ms, which sets enable=false.
                                id="ed6bd590-dd27-4a78-b30c-2210e1a0a6e1",
                                events=new List<do_event_info>{
                                    new do_event_info
                                    {
                                        // Passes "1000" as val to update-socket-interval. No unit
                                        // is stated on this step, while the duration and delay
                                        // fields elsewhere in this tree are named in milliseconds.
                                        id="11379e84-cac4-47cf-a935-0032fd4e01e5",
                                        do_event=eventtype.event_ext,
                                        do_event_param=new param_info
                                        {
                                            id="437d47d1-ac94-4f3c-beb3-ecedf2b4a8ea",
                                            val="1000",
                                        },
                                        event_name="更新socket数据获取频率",
                                        event_ext_name="update-socket-interval",
                                    },
                                    new do_event_info
                                    {
                                        id="2ea78ada-0d0e-4b2c-b690-5ff3f0c7172b",
                                        do_event=eventtype.event_ext,
                                        is_asyn=false,
                                        event_ext_name="pause-loading",
                                    },
                                    new do_event_info
                                    {
                                        id="d3fa5fd9-4244-495e-a2c9-26a658ef5ad7",
                                        do_event=eventtype.printcount_value,
                                        do_event_param=new param_info
                                        {
                                            id="4d75ec9e-5799-4fd5-834a-d43e648e866c",
                                            val="1",
                                        },
                                    },
                                    new do_event_info
                                    {
                                        id="5cf27d19-98f4-43c2-884a-ab6e602f48c2",
                                        do_event=eventtype.event_ext,
                                        do_event_param=new param_info
                                        {
                                            id="f5ca9d06-7b2a-4319-9e57-721cc7a6e192",
                                            animation_dur_millsec=801,
                                            visible_after_event=true,
                                            target_uicode="page_epho",
                                            val="animation_slide_fade_show_from_bottom",
                                        },
                                        event_ext_name="animation_local",
                                    },
                                    new do_event_info
                                    {
                                        id="ac4f361b-9708-4085-a6f3-c2b14185b3dc",
                                        do_event=eventtype.event_ext,
                                        do_event_delay=200,
                                        do_event_param=new param_info
                                        {
                                            id="055c69e2-03b3-4437-b464-e03dfcfda6b9",
                                            animation_dur_millsec=801,
                                            target_uicode="hist-lst",
                                        },
                                        event_ext_name="hist_data_scrolltop",
                                    },
                                    new do_event_info
                                    {
                                        id="a5a316ce-5fd3-4074-820a-55b1265d8bb2",
                                        enable=false,
                                        event_name="禁用，默认不选中任何项",
                                        do_event=eventtype.event_ext,
                                        do_event_delay=350,
                                        do_event_param=new param_info
                                        {
                                            id="713b916f-9c97-40a0-80d4-e283e8396e28",
                                            animation_dur_millsec=801,
                                            target_uicode="hist-lst",
                                        },
                                        event_ext_name="hist_data_slt_first",
                                    },
                                }
                            }
                        },
                    }
                }
            };


            // Returns the new tree. The solu getter stores it in _solu, while a direct call from
            // other code gets its own uncached copy.
            return solu;
        }
        /// <summary>
        /// Override of the base class's solu member, returning this solution's tree. The first read
        /// builds the tree through do_get_solu and stores it in _solu; later reads return that same
        /// object, so edits made to its nodes persist for the life of this instance.
        /// </summary>
        override public uiitem_base solu
        {
            // Getter only; the tree is replaced by assigning _solu, not through this property.
            get
            {
                // Null is the only trigger for building; a tree placed in _solu by other code is
                // returned as it is.
                if (this._solu == null)
                {
                    // do_get_solu allocates every node again, which happens once per instance
                    // unless _solu is reset to null.
                    var solu = do_get_solu();
                    // The tree is stored before it is returned, so the next read skips the build.
                    this._solu = solu; 
                }
                // Callers receive the same reference on every read, not a copy.
                return this._solu;
            }
             
        }
    }
}
