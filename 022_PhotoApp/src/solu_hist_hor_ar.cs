/*
 * Builds, once per instance, a nested tree of uiitem_base records that lays out a 1920x1080
 * landscape history page. The page has a row of three filter toggles, a history list, a popup that
 * previews the selected record and drives printing, and a standby photo carousel. Nothing here
 * draws or runs anything. The page's reactions are written as event lists attached to elements,
 * and those lists find their targets by uicode strings such as hist-lst or curr_merge_hst rather
 * than by object references. The solu getter caches the tree that do_get_solu returns, so every
 * later read on the same instance gets that one tree.
 */
using Lib.Model;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace PhotoApp
{
    /// <summary>
    /// Plugs this page tree into the PSolu base by overriding solu. The class keeps no state other
    /// than the cached tree in _solu.
    /// </summary>
    public class solu_hist_hor_ar : PSolu
    {
        /// <summary>
        /// Cache for the built tree. Because the field is internal, other code in the same assembly
        /// can read it or replace it. If it is set back to null, the next read of solu builds a
        /// fresh tree.
        /// </summary>
        internal uiitem_base _solu;

        /// <summary>
        /// Returns the same tree object on every read after the first, as long as _solu is not
        /// reassigned. Any change a caller makes to that tree, such as flipping visible on a child,
        /// is therefore seen by every later reader of solu on this instance.
        /// </summary>
        public override uiitem_base solu
        {
            get
            {
                // A null cache means either that nothing has been built yet or that the field was
                // cleared. In both cases the whole tree is built again from scratch.
                if (_solu == null)
                {
                    // do_get_solu allocates every node anew on each call, so two instances of this
                    // class never share a tree through this field.
                    _solu = do_get_solu();
                }
                // The value returned here is the root container. The page itself is reached as the
                // root's first child.
                return _solu;
            }
        }

        /// <summary>
        /// Builds the tree top-down and returns its outer container. Because the method is static
        /// and allocates every node on each call, code that needs an independent copy can call it
        /// directly instead of reading the cached solu. Elements are tied together only by strings:
        /// an event's target_uicode has to equal a uicode declared somewhere in this tree. Renaming
        /// one side without the other leaves the event naming a uicode that no element carries.
        /// </summary>
        internal static uiitem_base do_get_solu()
        {
            #region 整个方案的容器
            // The outer node fixes the design size at 1920x1080, and the positions below are laid
            // out against that size. The full-screen layers set fit_to_screen_scl, and
            // solution_type marks this tree as UISoluType.Customer.
            var rootItem = new uiitem_base()
            {
                id = "94d0efb7-f4b5-4de1-bcb6-d351049f5b37",
                uicode = "solu-hor-customer-ar",
                uiname = "横屏-自助拍照机-ar",
                width = 1920,
                height = 1080,
                fit_to_screen_scl = true,
                solution_type = UISoluType.Customer
            };
            // A new list is assigned before the first Add. This replaces whatever ele_childs held
            // after construction and gives the next line a list to append to. The root ends up
            // with exactly one child, the page node.
            rootItem.ele_childs = new List<uiitem_base>();
            #endregion

            #region 将AR页面包装在一个适配屏幕的容器当中
            // The page node itself. Its uicode page_epho is the target of the load-time slide
            // animation set at the end of this method. Its children are added below in a fixed
            // order: two hidden full-screen background layers, the content wrapper, then the
            // standby carousel page_epho_show.
            var hist_hor_ar = new uiitem_base()
            {
                id = "1a6bb769-19b4-4c3e-a605-dd39ef056f0f",
                uicode = "page_epho",
                uiname = "电子相册",
                width = 1920,
                height = 1080,
                fit_to_screen_scl = true,
                render_type = 1
            };
            // The page is attached to the root before its own children exist. This works because
            // Add stores a reference to the same object, so everything appended to
            // hist_hor_ar.ele_childs afterwards is already part of rootItem's tree.
            rootItem.ele_childs.Add(hist_hor_ar);
            // Children of the page are appended in the order written below. Anything that walks
            // them by position depends on this order: the mask, then the background image, then
            // the content wrapper, then page_epho_show.
            hist_hor_ar.ele_childs = new List<uiitem_base>();
            #endregion

            #region 遮罩层-5e581220-86fc-45ad-ade6-12f9176fbfe1
            // A full-size text layer used only as a flat color fill, hidden at start. It and the
            // next image layer both carry ext_1 is_screen_bg, the one marker the two full-screen
            // background layers share. Stretch.Fill scales to both dimensions without keeping
            // aspect ratio.
            hist_hor_ar.ele_childs.Add(new uiitem_base()
            {
                id = "5e581220-86fc-45ad-ade6-12f9176fbfe1",
                uicode = "pure-mask-loading-copy",
                layer_type = layertype.Text,
                stretch=Stretch.Fill,
                width = 1920,
                height = 1080,
                fit_to_screen_scl = true,
                bg_color = "255,227,227,227",
                ext_1 = "is_screen_bg",
                visible = false
            });
            #endregion
            #region AR屏幕背景
            // Full-screen image background, hidden at start, pointing at none.png under
            // solu_assets\screen-ver. Stretch.UniformToFill keeps the picture's aspect ratio and
            // crops whatever overflows 1920x1080, unlike the Fill used on the color layer above.
            hist_hor_ar.ele_childs.Add(new uiitem_base
            {
                id = "fea5e116-b529-42c3-9e67-a75c5d5cd233",
                uicode = "pho_bg_hist",
                layer_type = layertype.Img,
                stretch = Stretch.UniformToFill,
                width = 1920,
                height = 1080,
                fit_to_screen_scl = true,
                file_path = "solu_assets\\screen-ver\\none.png",
                ext_1 = "is_screen_bg",
                visible = false
            });
            #endregion

            #region container-pho-container-poto-container-copy
            // A wrapper with no id and no uicode, so no event in this tree can target it. Its only
            // marker is ext_1 BG_Container_ViewBox. It holds exactly one child, the content panel
            // built next, and all interactive elements are added to that panel rather than to this
            // wrapper.
            var pho_container_copy = new uiitem_base()
            {
                width = 1920,
                height = 1080,
                fit_to_screen_scl = true,
                ext_1 = "BG_Container_ViewBox"
            };
            // The wrapper is attached to the page before it is filled, just like the page was
            // attached to the root. The child list is created on the next line.
            hist_hor_ar.ele_childs.Add(pho_container_copy);

            pho_container_copy.ele_childs = new List<uiitem_base>();
            #endregion

            #region 访问页面内容容器-3710d7f5-d2dc-4a74-a302-58d0b3f852c8
            // The content panel is centered both ways at the full 1920x1080 size. Because it
            // matches the page size, its children's left and top values read as page coordinates.
            // Children are appended in this order: index 0 title image, 1 logo, 2 home button, 3
            // filter row, 4 history list, 5 hidden design aid, 6 detail popup.
            var pho_cont_therein = new uiitem_base()
            {
                id = "3710d7f5-d2dc-4a74-a302-58d0b3f852c8",
                uicode = "4948a40a-3bc5-40d5-a430-3fc29e65587a",
                horizontalAlignment = HorizontalAlignment.Center,
                verticalAlignment = VerticalAlignment.Center,
                width = 1920,
                height = 1080,
            };
            pho_container_copy.ele_childs.Add(pho_cont_therein);
            // Position in this list matters. The filter row is later reached as ele_childs[3],
            // which is the fourth child only because exactly three Adds come before it. Inserting
            // another element ahead of it would make the three button Adds land inside the wrong
            // node.
            pho_cont_therein.ele_childs = new List<uiitem_base>();
            #endregion

            #region 顶部title图片
            // Title image, 356x128 at left 814, top 48. Unlike the logo below, no file_path is set
            // on this node. bitmap_caling_mode Unspecified is used here as on most of the nodes
            // that set this field.
            pho_cont_therein.ele_childs.Add(new uiitem_base
            {
                id = "fa3baea0-c20c-42f5-a309-88cc2c5c05c7",
                uicode = "img-title-hist",
                uiname = "顶部title图片",
                layer_type = layertype.Img,
                width = 356,
                height = 128,
                left = 814,
                top = 48,
                bitmap_caling_mode = bitmap_caling_mode.Unspecified
            });
            #endregion
            #region logo
            // Logo image, 250x63 at left 57, top 81, hidden at start. It appears only if its
            // visible flag is changed here or an event targets its uicode img-lg-waiting-copy. No
            // event in this tree names that uicode.
            pho_cont_therein.ele_childs.Add(new uiitem_base
            {
                id = "1acd4ef5-4972-47e2-8fbc-b651aacf14b7",
                uicode = "img-lg-waiting-copy",
                uiname = "logo",
                visible = false,
                layer_type = layertype.Img,
                width = 250,
                height = 63,
                left = 57,
                top = 81,
                bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                file_path = "solu_assets\\common\\dalmero-hor.png"
            });
            #endregion

            #region img_btn_home  __ 返回主页
            // Home button, 76x76 at left 650, top 71, with enable_btnstyle on. Its bg_color
            // 1,0,0,0 is the same four-part value used on every full-size operation layer of the
            // filter buttons below.
            pho_cont_therein.ele_childs.Add(new uiitem_base()
            {
                id = "0210dea1-8e13-41a2-9bfa-5a4a94372f49",
                uicode = "img_btn_home_hist",
                uiname = "返回主页",
                visible = true,
                layer_type = layertype.Img,
                width = 76,
                height = 76,
                left = 650,
                top = 71,
                enable_btnstyle = true,
                file_path = "solu_assets\\screen-ver\\home.png",
                bg_color = "1,0,0,0",
                events_after_click = new List<condition_event_info>() {
                        new condition_event_info()
                        {
                            // The click holds a single do_event_info that sets no do_event of its
                            // own. It carries only events_after_done, so the work is done by the
                            // nested follow-up rather than by this step.
                            id = "61d21ff1-585e-428a-b360-d8f30710f429",
                            events=new List<do_event_info>(){
                                new do_event_info(){
                                    // The outer step exists only to hold events_after_done.
                                    // Removing it would also remove the nested close action,
                                    // because that action has no other place in this tree.
                                    id = "b79f5440-d8f2-44a9-8394-d8ca21442bfd",
                                    events_after_done=new List<condition_event_info>(){
                                        new condition_event_info(){
                                            // The nested condition list has no conditions entry,
                                            // only events. The same pattern is used by every click
                                            // handler in this tree except the print button's
                                            // follow-up.
                                            id = "16e37ed7-252d-4fff-8300-d88845fa9728",
                                            events =new List<do_event_info>()
                                            {
                                                new do_event_info(){
                                                    // Event type 89 with event_ext_name page_epho_close
                                                    // and no parameters. Every type 89 entry in this
                                                    // tree carries an event_ext_name, and that string is
                                                    // what differs between them. Changing the string
                                                    // here therefore changes which action the home
                                                    // button triggers.
                                                    do_event=(eventtype)89,
                                                    event_ext_name= "page_epho_close",
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
            });
            #endregion

            #region 3个按钮
            // Filter row, 610x63 at left 197, top 213. Its ele_childs list is created in the
            // initializer because the three buttons are added to it later through
            // pho_cont_therein.ele_childs[3]. That index reaches this node only while it stays the
            // fourth child of the panel.
            pho_cont_therein.ele_childs.Add(new uiitem_base
            {
                id = "c206b445-c49a-4e9d-b0a1-3c8758cfe587",
                uicode = "ab512d9f-8fd8-4e3c-8eed-f2d858159b59",
                uiname = "3个按钮",
                width = 610,
                height = 63,
                left = 197,
                top = 213,
                bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                ele_childs = new List<uiitem_base>()
            });
            #region 按钮-正在生成
            // First filter button, at the row's left edge because no left is set. Each of the
            // three buttons has the same shape. A default layer filter-N-default and a selected
            // layer filter-N-slt are stacked at the same 180x63 spot. Each layer ends with a
            // full-size operation layer whose click swaps the two layers and writes key
            // hist-filter-N. A change to one button has to be repeated in the other two.
            pho_cont_therein.ele_childs[3].ele_childs.Add(new uiitem_base
            {
                id = "5c32bcc1-2b49-4bdb-9b03-e96fd92d50b6",
                uicode = "a0273f86-e182-43dc-9725-813a11975f91",
                uiname = "按钮-正在生成",
                width = 180,
                height = 63,
                bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                ele_childs = new List<uiitem_base>(){
                    new uiitem_base{
                        // The default layer is declared with visible=false, while the selected
                        // layer below leaves visible unset. Which of the two shows when the page
                        // loads therefore rests on the default value of that property.
                        id = "44a8973d-5191-45d6-ab3e-8b594f226392",
                        uicode = "filter-1-default",
                        uiname = "默认",
                        visible=false,
                        width = 180,
                        height = 63,
                        bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                        ele_childs = new List<uiitem_base>(){
                            new uiitem_base{
                                // The pill background is 180x63, with corner and all four
                                // per-corner fields set to 30, close to half the 63 height. The
                                // hollow dot follows, 25x25 at 14,17 with corner 12, and then the
                                // text block, 113x41 at 50,9, which ends at x 163 inside the 180
                                // width. In this unselected layer, the dot's border_color and the
                                // text_color start with 100, where the selected layer uses 255.
                                id = "dddbcd84-7faa-49da-b127-77e063d1d7a0",
                                uicode = "5e67db35-6a00-417f-998b-e89af85e3219",
                                uiname = "底背景",
                                layer_type = layertype.Text,
                                width = 180,
                                height = 63,
                                corner = 30,
                                corner_topLeft =30,
                                corner_topRight =30,
                                corner_bottomRight =30,
                                corner_bottomLeft =30,
                                bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                bg_color = "128,0,0,0"
                            },
                            new uiitem_base{
                                id ="fdb95c49-0985-4e4d-81b8-bbd1fcbb788a",
                                uicode ="7f34a114-4669-410b-90de-1ebfcb09b12a",
                                uiname ="圆点",
                                layer_type =layertype.Text,
                                width =25,
                                height =25,
                                left =14,
                                top =17,
                                corner =12,
                                corner_topLeft =12,
                                corner_topRight =12,
                                corner_bottomRight =12,
                                corner_bottomLeft =12,
                                bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                border_thickness="2",
                                border_color="100,255,255,255"
                            },
                            new uiitem_base{
                                id = "8d415318-632e-4da7-a496-e11aef6d8c4e",
                                uicode= "b439e2f6-810b-4e57-8fcf-7d4d6afa44a9",
                                uiname= "文字",
                                layer_type=   layertype.Text,
                                width= 113,
                                height= 41,
                                left= 50,
                                top= 9,
                                bitmap_caling_mode=   bitmap_caling_mode.Unspecified,
                                text_color= "100,255,255,255",
                                text= "生成中"
                            },
                            new uiitem_base{
                                id = "2afb91c7-3a9a-49ee-842e-f6613aa4ce7d",
                                uicode= "d41dae3d-8bbb-4991-8877-4dea43a95176",
                                uiname= "操作层",
                                layer_type=   layertype.Text,
                                width= 180,
                                height= 63,
                                bitmap_caling_mode=   bitmap_caling_mode.Unspecified,
                                bg_color= "1,0,0,0",
                                events_after_click = new List<condition_event_info>()
                                { new condition_event_info(){
                                    // Clicking the unselected button runs five steps in list
                                    // order. First, FastHide on filter-1-default. Second, FastShow
                                    // on filter-1-slt over 50. Third, animation_btn_click on the
                                    // selected dot filter-1-ell for 1000. Fourth, a type 61 write
                                    // of "true" under key hist-filter-1, marked is_asyn=false.
                                    // Fifth, reload_hist_data on hist-lst. The reload is listed
                                    // after the key write, so it comes after the new filter value
                                    // in the sequence.
                                    id = "9cf957f1-ae03-496f-91ca-e05990566127",
                                    events = new List<do_event_info>(){
                                        new do_event_info(){
                                            // Type 3 entries here carry animation_type,
                                            // visible_after_event and target_uicode. The pair
                                            // flips the two layers: visible_after_event is false
                                            // for the layer being left and true for the layer
                                            // being entered.
                                            id = "9e91d065-0753-4995-a27e-4577c4baa017",
                                            do_event = (eventtype)3,
                                            do_event_param = new param_info{
                                                id ="ebf456e2-bb90-4036-a3bf-c86e8b701f1a",
                                                animation_type = ShaderEffectType.FastHide,
                                                visible_after_event =false,
                                                target_uicode = "filter-1-default"
                                            }
                                        },
                                        new do_event_info(){
                                            id = "ecb9cbdd-78df-4643-9fb6-70c5e421e894",
                                            do_event = (eventtype)3,
                                            do_event_param = new param_info{
                                                id ="fb2b3536-b860-412f-bc89-d5f822adcfb1",
                                                animation_type = ShaderEffectType.FastShow,
                                                animation_dur_millsec =50,
                                                visible_after_event =true,
                                                target_uicode = "filter-1-slt"
                                            }
                                        },
                                        new do_event_info(){
                                            id = "8a65b515-31f8-408b-8b01-8c9bc4694b51",
                                            do_event = (eventtype)89,
                                            do_event_param = new param_info{
                                                id ="0f0c4a82-0d99-4363-b914-ba5d3d018093",
                                                animation_dur_millsec =1000,
                                                visible_after_event =true,
                                                target_uicode = "filter-1-ell",
                                                val="animation_btn_click"
                                            },
                                            event_ext_name = "animation_local"
                                        },
                                        new do_event_info(){
                                            id = "73bfd026-324f-4228-a12c-21cc0964605e",
                                            do_event = (eventtype)61,
                                            is_asyn = false,
                                            do_event_param = new param_info{
                                                id ="2b13f0d5-6e3e-44ce-9905-3c696abe9450",
                                                val="true",
                                                key= "hist-filter-1"
                                            }
                                        },
                                        new do_event_info(){
                                            id = "c40d02a0-fcae-4665-93ac-8d04afe63a31",
                                            do_event = (eventtype)89,
                                            do_event_param = new param_info{
                                                id ="464718d5-5ae5-4c2b-ab17-7f6f72b22c44",
                                                target_uicode = "hist-lst",
                                            },
                                            event_ext_name = "reload_hist_data"
                                        }
                                    }
                                }}
                            }
                        }
                    },
                    new uiitem_base{
                        id = "c90ba44c-7de5-4bb4-be11-6784e2c7192d",
                        uicode = "filter-1-slt",
                        uiname = "选中",
                        width = 180,
                        height = 63,
                        bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                        ele_childs = new List<uiitem_base>(){
                            new uiitem_base{
                                // Selected layer of the first button, uicode filter-1-slt. Its
                                // pill background repeats the default layer's 180x63 shape, corner
                                // 30 and bg_color 128,0,0,0. Only the dot and the text colors
                                // differ between the two states.
                                id = "22e5309d-1e9d-43bb-bbc6-c5176fcfca23",
                                uicode = "d220c394-6776-4fc7-be0f-64dffb66160d",
                                uiname = "底背景",
                                layer_type = layertype.Text,
                                width = 180,
                                height = 63,
                                corner = 30,
                                corner_topLeft =30,
                                corner_topRight =30,
                                corner_bottomRight =30,
                                corner_bottomLeft =30,
                                bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                bg_color ="128,0,0,0",
                            },
                            new uiitem_base{
                                id ="0fabcfb7-967f-411e-8ece-69f35610795f",
                                uicode ="filter-1-ell",
                                uiname ="圆点-选中",
                                width=25,
                                height=25,
                                left=14,
                                top=17,
                                bitmap_caling_mode=bitmap_caling_mode.Unspecified,
                                ele_childs=new List<uiitem_base>(){
                                    new uiitem_base{
                                        // The selected dot filter-1-ell is a 25x25 group of two
                                        // circles. The outer ring has border 2. The filled inner
                                        // circle is 17x17 at 4,4, which leaves 4 on each side (4 +
                                        // 17 + 4 = 25) and centers it. The group's uicode, not
                                        // either circle's, is the target of the
                                        // animation_btn_click step.
                                        id = "af9da4ca-7db5-4076-83c1-7f5fa6008400",
                                        uicode ="569630fb-e20e-48b5-978d-1385bc299d92",
                                        uiname ="圆点",
                                        layer_type =layertype.Text,
                                        width =25,
                                        height =25,
                                        corner =12,
                                        corner_topLeft =12,
                                        corner_topRight =12,
                                        corner_bottomRight =12,
                                        corner_bottomLeft =12,
                                        bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                        border_thickness="2",
                                        border_color="255,255,255,255"
                                    },
                                    new uiitem_base{
                                        id = "b9705ca9-3246-417f-8241-e281617f3daa",
                                        uicode ="f7c43b62-170b-4620-afdb-5d18fd58627a",
                                        uiname ="圆点",
                                        layer_type =layertype.Text,
                                        width =17,
                                        height =17,
                                        left =4,
                                        top =4,
                                        corner =12,
                                        corner_topLeft =12,
                                        corner_topRight =12,
                                        corner_bottomRight =12,
                                        corner_bottomLeft =12,
                                        bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                        border_thickness="0",
                                        bg_color="255,255,255,255"
                                    }
                                }
                            },
                            new uiitem_base{
                                id = "a224db51-b1d8-46b9-aec0-a301d53cd933",
                                uicode= "def8e375-93eb-48f7-a7dd-14d1867675ff",
                                uiname= "文字",
                                layer_type=   layertype.Text,
                                width= 113,
                                height= 41,
                                left= 50,
                                top= 9,
                                bitmap_caling_mode=   bitmap_caling_mode.Unspecified,
                                text_color= "255,255,255,255",
                                text= "生成中"
                            },
                            new uiitem_base{
                                id = "ef6aac0c-4fc9-4045-9a8f-e0f118c36550",
                                uicode= "bd35a923-c9b5-4f32-a313-74efb9e78427",
                                uiname= "操作层",
                                layer_type=   layertype.Text,
                                width= 180,
                                height= 63,
                                bitmap_caling_mode=   bitmap_caling_mode.Unspecified,
                                bg_color= "1,0,0,0",
                                events_after_click = new List<condition_event_info>
                                { new condition_event_info(){
                                    // Clicking the selected button reverses the first click:
                                    // FastShow on filter-1-default, FastHide on filter-1-slt, a
                                    // write of "false" under hist-filter-1, then reload_hist_data
                                    // on hist-lst. There is no dot animation in this direction.
                                    // The show step also sets no duration, unlike the 50 used on
                                    // the forward show.
                                    id = "81b04439-6071-4d47-8d0b-a54e78e52b33",
                                    events = new List<do_event_info>(){
                                        new do_event_info(){
                                            // The stored filter values are the strings "true" and
                                            // "false", not booleans. The key name hist-filter-1 is
                                            // what ties this button to its filter. A copy that
                                            // kept the wrong digit would make two buttons write
                                            // the same key.
                                            id = "2bdb765c-fca9-4339-9f79-daf1dabee16d",
                                            do_event = (eventtype)3,
                                            do_event_param = new param_info{
                                                id ="0cf39ec4-5a26-4ed3-975b-8b8af4131544",
                                                animation_type = ShaderEffectType.FastShow,
                                                visible_after_event =true,
                                                target_uicode = "filter-1-default"
                                            }
                                        },
                                        new do_event_info(){
                                            id = "b5cb1a0c-b286-4f42-93d0-277f86b00b22",
                                            do_event = (eventtype)3,
                                            do_event_param = new param_info{
                                                id ="09d53c01-5707-404e-9950-18182adec482",
                                                animation_type = ShaderEffectType.FastHide,
                                                visible_after_event =false,
                                                target_uicode = "filter-1-slt"
                                            }
                                        },
                                        new do_event_info(){
                                            id = "ed40eef9-0682-488b-b783-b2ed119d0548",
                                            do_event = (eventtype)61,
                                            is_asyn = false,
                                            do_event_param = new param_info{
                                                id ="6afb1723-e427-4a2c-81ba-d21616c42fbb",
                                                val="false",
                                                key= "hist-filter-1"
                                            }
                                        },
                                        new do_event_info(){
                                            id = "ede14947-aff8-4785-a5fe-db56b50f5434",
                                            do_event = (eventtype)89,
                                            do_event_param = new param_info{
                                                id ="1e34594c-33fa-41f1-8923-ee00152fa9cd",
                                                target_uicode = "hist-lst",
                                            },
                                            event_ext_name = "reload_hist_data"
                                        }
                                    }
                                }}
                            }
                        }
                    },
                }
            });
            #endregion
            #region 按钮-已完成
            // Second filter button, with the same structure as the first, at left 205. With
            // 180-wide buttons at 0, 205 and 410, each gap is 25 and the last button ends at 590,
            // inside the row's 610 width. Every uicode and key in this block uses the digit 2:
            // filter-2-default, filter-2-slt, filter-2-ell and hist-filter-2.
            pho_cont_therein.ele_childs[3].ele_childs.Add(new uiitem_base
            {
                id = "96e83f1a-31fb-4605-ada1-7a1e7d671c24",
                uicode = "cfb785a7-90ce-49ad-962d-a8611cf1a00a",
                uiname = "按钮-已完成",
                width = 180,
                height = 63,
                left = 205,
                bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                ele_childs = new List<uiitem_base>(){
                    new uiitem_base{
                        // The default layer of button two starts hidden, like that of button one.
                        // Both layers sit at the button's origin with no left or top of their own.
                        id = "19d149d6-cff3-4f2d-861a-59af27e866fc",
                        uicode = "filter-2-default",
                        uiname = "默认",
                        visible=false,
                        width = 180,
                        height = 63,
                        bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                        ele_childs = new List<uiitem_base>(){
                            new uiitem_base{
                                // Same pill, hollow dot and text layout as the first button. The
                                // unselected dot and text again use 100 as the first component of
                                // their colors, against 255 in the selected layer, and that
                                // pairing is the only visual difference between the states.
                                id ="544f9457-913f-4dcd-9d30-ded0891dc608",
                                uicode ="4fb8e743-c06b-4aad-9b20-5ee142ae0334",
                                uiname ="底背景",
                                layer_type =layertype.Text,
                                width =180,
                                height =63,
                                corner =30,
                                corner_topLeft =30,
                                corner_topRight =30,
                                corner_bottomRight =30,
                                corner_bottomLeft =30,
                                bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                bg_color = "128,0,0,0"
                            },
                            new uiitem_base{
                                id = "2cfbee95-4fa1-457a-82d4-fd7d3cb1d21e",
                                uicode= "48da4de6-4204-4a77-8d78-69d190b5f236",
                                uiname= "圆点",
                                layer_type=   layertype.Text,
                                width= 25,
                                height= 25,
                                left= 14,
                                top= 17,
                                corner= 12,
                                corner_topLeft =12,
                                corner_topRight =12,
                                corner_bottomRight =12,
                                corner_bottomLeft =12,
                                bitmap_caling_mode=   bitmap_caling_mode.Unspecified,
                                border_thickness="2",
                                border_color="100,255,255,255"
                            },
                            new uiitem_base{
                                id = "495d3c7b-3fd9-4ae6-8777-327af3565706",
                                uicode= "ac69994d-5661-448b-82e6-e09fafda0dc6",
                                uiname= "文字",
                                layer_type=   layertype.Text,
                                width= 113,
                                height= 41,
                                left= 50,
                                top= 9,
                                bitmap_caling_mode=   bitmap_caling_mode.Unspecified,
                                text_color= "100,255,255,255",
                                text= "已完成"
                            },
                            new uiitem_base{
                                id = "d0a9c295-ac2e-42b9-b5c2-994d1a05d435",
                                uicode= "9284c7fe-e557-4f1f-b5c4-2de97dbcc34f",
                                uiname= "操作层",
                                layer_type=   layertype.Text,
                                width= 180,
                                height= 63,
                                bitmap_caling_mode=   bitmap_caling_mode.Unspecified,
                                bg_color= "1,0,0,0",
                                events_after_click = new List<condition_event_info>()
                                { new condition_event_info(){
                                    // Forward click on button two: hide filter-2-default, show
                                    // filter-2-slt over 50, animate filter-2-ell for 1000, write
                                    // "true" to hist-filter-2, then reload hist-lst. The steps
                                    // match the first button one for one, with only the digit
                                    // changed.
                                    id = "f1677091-d78b-4d61-9947-818a2ac52325",
                                    events = new List<do_event_info>(){
                                        new do_event_info(){
                                            // As on button one, the hide step gives no
                                            // animation_dur_millsec. Only the show step of the
                                            // pair has an explicit length.
                                            id = "f1947915-897e-48ac-8197-426193fee538",
                                            do_event = (eventtype)3,
                                            do_event_param = new param_info{
                                                id ="dde7d6d9-f2fd-4274-999e-2b137f5857d5",
                                                animation_type = ShaderEffectType.FastHide,
                                                visible_after_event =false,
                                                target_uicode = "filter-2-default"
                                            }
                                        },
                                        new do_event_info(){
                                            id = "95a73697-3d95-4835-8af2-0164e2bcd87d",
                                            do_event = (eventtype)3,
                                            do_event_param = new param_info{
                                                id ="6bd297e9-861f-4fcb-bef5-8c7be09960dc",
                                                animation_type = ShaderEffectType.FastShow,
                                                animation_dur_millsec =50,
                                                visible_after_event =true,
                                                target_uicode = "filter-2-slt"
                                            }
                                        },
                                        new do_event_info(){
                                            id = "6d637e8d-5f94-4b40-a2ae-ae7883658ea0",
                                            do_event = (eventtype)89,
                                            do_event_param = new param_info{
                                                id ="7721e6f2-4f94-414c-9f19-4d8d50590af8",
                                                animation_dur_millsec =1000,
                                                visible_after_event =true,
                                                target_uicode = "filter-2-ell",
                                                val="animation_btn_click"
                                            },
                                            event_ext_name = "animation_local"
                                        },
                                        new do_event_info(){
                                            id = "2cdd0136-b60a-4314-9a76-e608d717223d",
                                            do_event = (eventtype)61,
                                            is_asyn = false,
                                            do_event_param = new param_info{
                                                id ="b4a6e1ed-dd56-44c3-be63-2ad8b2351162",
                                                val="true",
                                                key= "hist-filter-2"
                                            }
                                        },
                                        new do_event_info(){
                                            id = "df0bb908-1b2f-4684-8176-53392ce59280",
                                            do_event = (eventtype)89,
                                            do_event_param = new param_info{
                                                id ="23df3708-e1a9-40e3-92b2-14282b260980",
                                                target_uicode = "hist-lst",
                                            },
                                            event_ext_name = "reload_hist_data"
                                        }
                                    }
                                }}
                            }
                        }
                    },
                    new uiitem_base{
                        id = "9f6d414e-2803-42fc-979c-ba1554f530e0",
                        uicode = "filter-2-slt",
                        uiname = "选中",
                        width = 180,
                        height = 63,
                        bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                        ele_childs = new List<uiitem_base>(){
                            new uiitem_base{
                                // Selected layer filter-2-slt, at the same spot as
                                // filter-2-default. Both are children of one 180x63 button node,
                                // so changing their visibility is enough to change how the button
                                // looks.
                                id ="1e8d2b72-f9ea-4c9e-bf0a-7f206fd7413c",
                                uicode ="11ab1e79-160f-4484-9606-3f639b1fa178",
                                uiname ="底背景",
                                layer_type =layertype.Text,
                                width =180,
                                height =63,
                                corner =30,
                                corner_topLeft =30,
                                corner_topRight =30,
                                corner_bottomRight =30,
                                corner_bottomLeft =30,
                                bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                bg_color = "128,0,0,0"
                            },
                            new uiitem_base{
                                id = "8f62e855-8645-403c-8d55-caa4b6ed8bf2",
                                uicode ="filter-2-ell",
                                uiname ="圆点-选中",
                                width=25,
                                height=25,
                                left=14,
                                top=17,
                                bitmap_caling_mode=bitmap_caling_mode.Unspecified,
                                ele_childs=new List<uiitem_base>(){
                                    new uiitem_base{
                                        // Ring and filled center of the selected dot filter-2-ell,
                                        // with the same 25, 17 and 4 geometry as on the first
                                        // button.
                                        id = "8a8e4c81-cdd3-423c-9b61-f0582c5c09ed",
                                        uicode= "6200b89b-5991-4e47-ac37-f10c7bfd00a5",
                                        uiname= "圆点",
                                        layer_type=   layertype.Text,
                                        width= 25,
                                        height= 25,
                                        corner= 12,
                                        corner_topLeft =12,
                                        corner_topRight =12,
                                        corner_bottomRight =12,
                                        corner_bottomLeft =12,
                                        bitmap_caling_mode=   bitmap_caling_mode.Unspecified,
                                        border_thickness="2",
                                        border_color="255,255,255,255"
                                    },
                                    new uiitem_base{
                                        id = "f7d93e1e-7bef-4617-b6c8-fa0a970127e5",
                                        uicode= "f25f0a2a-b9b6-40a1-9047-e22b04c66343",
                                        uiname= "圆点",
                                        layer_type=   layertype.Text,
                                        width= 17,
                                        height= 17,
                                        left= 4,
                                        top= 4,
                                        corner= 12,
                                        corner_topLeft =12,
                                        corner_topRight =12,
                                        corner_bottomRight =12,
                                        corner_bottomLeft =12,
                                        bitmap_caling_mode=   bitmap_caling_mode.Unspecified,
                                        border_thickness="0",
                                        bg_color="255,255,255,255"
                                    }
                                }
                            },
                            new uiitem_base{
                                id = "9a957fea-500a-4774-8594-286deaabb1d7",
                                uicode= "478581af-c8be-4b20-81c7-cbcd12dff18d",
                                uiname= "文字",
                                layer_type=   layertype.Text,
                                width= 113,
                                height= 41,
                                left= 50,
                                top= 9,
                                bitmap_caling_mode=   bitmap_caling_mode.Unspecified,
                                text_color= "255,255,255,255",
                                text= "已完成"
                            },
                            new uiitem_base{
                                id = "a472e96a-5c53-49a8-8344-8713e01244a4",
                                uicode= "8d263427-d961-4803-b18c-21905f2c1702",
                                uiname= "操作层",
                                layer_type=   layertype.Text,
                                width= 180,
                                height= 63,
                                bitmap_caling_mode=   bitmap_caling_mode.Unspecified,
                                bg_color= "1,0,0,0",
                                events_after_click = new List<condition_event_info>()
                                { new condition_event_info(){
                                    // Reverse click on button two: show filter-2-default, hide
                                    // filter-2-slt, write "false" to hist-filter-2, then reload
                                    // hist-lst. This direction has no animation step.
                                    id = "9edb6b28-ba1a-41c8-a22d-6ca4b710e502",
                                    events = new List<do_event_info>(){
                                        new do_event_info(){
                                            // The show step here has no duration, matching the
                                            // reverse click of button one.
                                            id = "a3834380-7d58-46e7-ad8d-2e74a470b9eb",
                                            do_event = (eventtype)3,
                                            do_event_param = new param_info{
                                                id ="ce10dc11-d181-4f73-b05e-c798cdc23e16",
                                                animation_type = ShaderEffectType.FastShow,
                                                visible_after_event =true,
                                                target_uicode = "filter-2-default"
                                            }
                                        },
                                        new do_event_info(){
                                            id = "edbd7d07-8feb-4985-89a3-587729edbb76",
                                            do_event = (eventtype)3,
                                            do_event_param = new param_info{
                                                id ="0adb4506-dd56-4151-8ded-35ace6caa232",
                                                animation_type = ShaderEffectType.FastHide,
                                                visible_after_event =false,
                                                target_uicode = "filter-2-slt"
                                            }
                                        },
                                        new do_event_info(){
                                            id = "93620796-92ab-41b4-a607-570b6cd350c8",
                                            do_event = (eventtype)61,
                                            is_asyn = false,
                                            do_event_param = new param_info{
                                                id ="0006a4b1-8888-4792-a0d4-2b27b7fc437b",
                                                val="false",
                                                key= "hist-filter-2"
                                            }
                                        },
                                        new do_event_info(){
                                            id = "ed4efa87-4e2c-4d10-b0a0-f4db834faa1b",
                                            do_event = (eventtype)89,
                                            do_event_param = new param_info{
                                                id ="b7696c59-eaef-467b-a6ea-336b01e0841d",
                                                target_uicode = "hist-lst",
                                            },
                                            event_ext_name = "reload_hist_data"
                                        }
                                    }
                                }}
                            }
                        }
                    },
                }
            });
            #endregion
            #region 按钮-未打印
            // Third filter button, at left 410, the last one in the row. Its uicodes and key use
            // the digit 3. The row has three separate keys, hist-filter-1 to hist-filter-3, and no
            // click touches another button's key, so more than one filter can be "true" at once.
            pho_cont_therein.ele_childs[3].ele_childs.Add(new uiitem_base
            {
                id = "0726c151-4cad-4c1c-a4af-b9a4bfd5fbcf",
                uicode = "0e83ca0c-f0a7-4169-9763-b7e46e0ce99a",
                uiname = "按钮-未打印",
                width = 180,
                height = 63,
                left = 410,
                bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                ele_childs = new List<uiitem_base>(){
                    new uiitem_base{
                        // Default state of button three, hidden at start like the other two
                        // default layers.
                        id = "507a9163-a5f8-40cb-836b-fb45a1e108a3",
                        uicode = "filter-3-default",
                        uiname = "默认",
                        visible=false,
                        width = 180,
                        height = 63,
                        bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                        ele_childs = new List<uiitem_base>(){
                            new uiitem_base{
                                // Same pill, hollow dot and text block as the other default
                                // layers. Apart from ids and uicodes, the text field is the only
                                // property that differs between buttons.
                                id = "ee774709-561b-4b6c-8193-2bc8de06b008",
                                uicode = "118c41b9-0dbb-4413-9670-1f749d5b521d",
                                uiname = "底背景",
                                layer_type = layertype.Text,
                                width = 180,
                                height = 63,
                                corner = 30,
                                corner_topLeft =30,
                                corner_topRight =30,
                                corner_bottomRight =30,
                                corner_bottomLeft =30,
                                bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                bg_color = "128,0,0,0"
                            },
                            new uiitem_base{
                                id = "4a32b459-935d-4fee-b43c-d06843eb0b37",
                                uicode= "913fa880-359d-4014-a1fb-c3030f46adc2",
                                uiname= "圆点",
                                layer_type=   layertype.Text,
                                width= 25,
                                height= 25,
                                left= 14,
                                top= 17,
                                corner= 12,
                                corner_topLeft =12,
                                corner_topRight =12,
                                corner_bottomRight =12,
                                corner_bottomLeft =12,
                                bitmap_caling_mode=   bitmap_caling_mode.Unspecified,
                                border_thickness="2",
                                border_color="100,255,255,255"
                            },
                            new uiitem_base{
                                id = "151403dc-7202-412a-ba40-ef3f12fb4966",
                                uicode= "3eae3c4d-a565-42aa-b00c-366cc581fbc8",
                                uiname= "文字",
                                layer_type=   layertype.Text,
                                width= 113,
                                height= 41,
                                left= 50,
                                top= 9,
                                bitmap_caling_mode=   bitmap_caling_mode.Unspecified,
                                text_color= "100,255,255,255",
                                text= "未打印"
                            },
                            new uiitem_base{
                                id = "454fcacb-0049-4cfc-9da3-22769ed3895b",
                                uicode= "158b2861-f852-47fb-adf8-c31c0d55df0b",
                                uiname= "操作层",
                                layer_type=   layertype.Text,
                                width= 180,
                                height= 63,
                                bitmap_caling_mode=   bitmap_caling_mode.Unspecified,
                                bg_color= "1,0,0,0",
                                events_after_click = new List<condition_event_info>()
                                { new condition_event_info(){
                                    // Forward click on button three, with the same five steps as
                                    // the others, targeting filter-3-default, filter-3-slt,
                                    // filter-3-ell and hist-filter-3.
                                    id = "b628ac7d-73cf-489d-b1c7-725f088d9242",
                                    events = new List<do_event_info>(){
                                        new do_event_info(){
                                            // The hide step leads so that the default layer is
                                            // sent toward hidden before the selected layer's 50
                                            // show is listed.
                                            id = "005d7784-5cfd-415a-a772-b2c86f814de8",
                                            do_event = (eventtype)3,
                                            do_event_param = new param_info{
                                                id ="7dc21fbe-d7aa-4aeb-850e-a310ce61f5b6",
                                                animation_type = ShaderEffectType.FastHide,
                                                visible_after_event =false,
                                                target_uicode = "filter-3-default"
                                            }
                                        },
                                        new do_event_info(){
                                            id = "16ec2f90-4b87-4dd0-8913-2696a867bf42",
                                            do_event = (eventtype)3,
                                            do_event_param = new param_info{
                                                id ="bcba7684-b3a4-4e98-9166-56ed19e7f0e7",
                                                animation_type = ShaderEffectType.FastShow,
                                                animation_dur_millsec =50,
                                                visible_after_event =true,
                                                target_uicode = "filter-3-slt"
                                            }
                                        },
                                        new do_event_info(){
                                            id = "54c12f26-87df-4b19-a322-033320f3f40c",
                                            do_event = (eventtype)89,
                                            do_event_param = new param_info{
                                                id ="49f12550-a7ba-4e62-b712-80a3edc5a25b",
                                                animation_dur_millsec =1000,
                                                visible_after_event =true,
                                                target_uicode = "filter-3-ell",
                                                val="animation_btn_click"
                                            },
                                            event_ext_name = "animation_local"
                                        },
                                        new do_event_info(){
                                            id = "3c00b609-d13d-4b62-8891-a8fed418e774",
                                            do_event = (eventtype)61,
                                            is_asyn = false,
                                            do_event_param = new param_info{
                                                id ="16f3da75-c331-482b-a132-9dad8bc5be48",
                                                val="true",
                                                key= "hist-filter-3"
                                            }
                                        },
                                        new do_event_info(){
                                            id = "b20a2da5-d394-46c9-bdcd-0196593f0e99",
                                            do_event = (eventtype)89,
                                            do_event_param = new param_info{
                                                id ="6b3e988f-0d05-4991-9b9a-c00cd5d6b3ad",
                                                target_uicode = "hist-lst",
                                            },
                                            event_ext_name = "reload_hist_data"
                                        }
                                    }
                                }}
                            }
                        }
                    },
                    new uiitem_base{
                        id = "3d44145f-f0e8-438b-b3a6-52b4a0dcb3ed",
                        uicode = "filter-3-slt",
                        uiname = "选中",
                        width = 180,
                        height = 63,
                        bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                        ele_childs = new List<uiitem_base>(){
                            new uiitem_base{
                                // Selected state filter-3-slt, with the same 180x63 pill as its
                                // default layer.
                                id = "e47ef613-7f1e-4a43-a653-66d927927402",
                                uicode = "0e3e81ae-4d45-4cd7-9361-870f31c47fd8",
                                uiname = "底背景",
                                layer_type = layertype.Text,
                                width = 180,
                                height = 63,
                                corner = 30,
                                corner_topLeft =30,
                                corner_topRight =30,
                                corner_bottomRight =30,
                                corner_bottomLeft =30,
                                bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                bg_color ="128,0,0,0",
                            },
                            new uiitem_base{
                                id ="bd40baf1-d88a-478f-bdad-0594e3000f98",
                                uicode ="filter-3-ell",
                                uiname ="圆点-选中",
                                width=25,
                                height=25,
                                left=14,
                                top=17,
                                bitmap_caling_mode=bitmap_caling_mode.Unspecified,
                                ele_childs=new List<uiitem_base>(){
                                    new uiitem_base{
                                        // Selected dot filter-3-ell: a ring 25x25 with border 2
                                        // and a filled 17x17 center at 4,4.
                                        id = "9efd1a31-fb88-45b7-994b-f2a30c15a229",
                                        uicode ="f92bd4c9-eb10-49d2-801f-98901d84f2d9",
                                        uiname ="圆点",
                                        layer_type =layertype.Text,
                                        width =25,
                                        height =25,
                                        corner =12,
                                        corner_topLeft =12,
                                        corner_topRight =12,
                                        corner_bottomRight =12,
                                        corner_bottomLeft =12,
                                        bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                        border_thickness="2",
                                        border_color="255,255,255,255"
                                    },
                                    new uiitem_base{
                                        id = "146af8b0-323d-4cfd-ba78-d4350b71281d",
                                        uicode ="1f54d748-1883-4e38-87bf-06f751820e4e",
                                        uiname ="圆点",
                                        layer_type =layertype.Text,
                                        width =17,
                                        height =17,
                                        left =4,
                                        top =4,
                                        corner =12,
                                        corner_topLeft =12,
                                        corner_topRight =12,
                                        corner_bottomRight =12,
                                        corner_bottomLeft =12,
                                        bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                                        border_thickness="0",
                                        bg_color="255,255,255,255"
                                    }
                                }
                            },
                            new uiitem_base{
                                id = "110ae958-8691-4154-bee9-25c879437fcc",
                                uicode= "ed061e7b-71a7-46c5-8242-ca75ebba6b91",
                                uiname= "文字",
                                layer_type=   layertype.Text,
                                width= 113,
                                height= 41,
                                left= 50,
                                top= 9,
                                bitmap_caling_mode=   bitmap_caling_mode.Unspecified,
                                text_color= "255,255,255,255",
                                text= "未打印"
                            },
                            new uiitem_base{
                                id = "4ee9a1e3-b602-45b9-80ba-c0d9d6dd3009",
                                uicode= "4b7dc4ff-2ac5-4a14-9a8d-e36ba47c5316",
                                uiname= "操作层",
                                layer_type=   layertype.Text,
                                width= 180,
                                height= 63,
                                bitmap_caling_mode=   bitmap_caling_mode.Unspecified,
                                bg_color= "1,0,0,0",
                                events_after_click = new List<condition_event_info>()
                                { new condition_event_info(){
                                    // Reverse click on button three: show filter-3-default, hide
                                    // filter-3-slt, write "false" to hist-filter-3, then reload
                                    // hist-lst.
                                    id = "f48757d0-7d69-4d65-885e-f687bbb3946b",
                                    events = new List<do_event_info>(){
                                        new do_event_info(){
                                            // The key write is marked is_asyn=false in every
                                            // reverse click, as in the forward clicks.
                                            id = "5aecc391-887b-4a6e-a9b9-d17396f395cd",
                                            do_event = (eventtype)3,
                                            do_event_param = new param_info{
                                                id ="47e36968-629b-4b69-9f56-5c749c198d94",
                                                animation_type = ShaderEffectType.FastShow,
                                                visible_after_event =true,
                                                target_uicode = "filter-3-default"
                                            }
                                        },
                                        new do_event_info(){
                                            id = "4ccf3f0e-559a-4e89-902c-aeddad65045d",
                                            do_event = (eventtype)3,
                                            do_event_param = new param_info{
                                                id ="bcb1cc7d-e376-4922-9f1d-92a6e8dee080",
                                                animation_type = ShaderEffectType.FastHide,
                                                visible_after_event =false,
                                                target_uicode = "filter-3-slt"
                                            }
                                        },
                                        new do_event_info(){
                                            id = "3ef1981f-4ebb-4510-a249-ad1bc2bdc32f",
                                            do_event = (eventtype)61,
                                            is_asyn = false,
                                            do_event_param = new param_info{
                                                id ="b444904c-d6f5-4367-9747-de316fcabe83",
                                                val="false",
                                                key= "hist-filter-3"
                                            }
                                        },
                                        new do_event_info(){
                                            id = "4e46ede2-1780-468a-bb98-146d503ce785",
                                            do_event = (eventtype)89,
                                            do_event_param = new param_info{
                                                id ="8b0b461c-2572-4262-9a29-d74de851313a",
                                                target_uicode = "hist-lst",
                                            },
                                            event_ext_name = "reload_hist_data"
                                        }
                                    }
                                }}
                            }
                        }
                    },
                }
            });
            #endregion
            #endregion
            #region 真正的历史列表
            // The history list, a List layer 1720x720 at left 150, top 300. It spans x 150 to 1870
            // and y 300 to 1020, just below the filter row, which ends at 213 + 63 = 276. Its
            // uicode hist-lst is the target of every filter button's reload_hist_data step and of
            // the load-time scroll step. ext_1 ListHist marks it.
            pho_cont_therein.ele_childs.Add(new uiitem_base
            {
                id = "189c7236-a7b1-4b93-ac9d-6607cbdb3f59",
                uicode = "hist-lst",
                layer_type = layertype.List,
                width = 1720,
                height = 720,
                left = 150,
                top = 300,
                events_after_sltone = new List<condition_event_info>()
                {
                    new condition_event_info(){
                        // Selecting an item runs these steps in list order, each with
                        // is_asyn=false except the delayed play step. First, a type 26 step puts
                        // the QR image into curr_qr_hst. Then update_img_source-print refreshes
                        // curr_merge_hst, and reset-animation-print resets it. After a 500 delay,
                        // play-animation-print plays the animation. Last, the popup
                        // container-pho-done-all-outter fades in over 1000.
                        id = "bd9e4d59-48e8-41bf-81a8-fb7d9d9c06ea",
                        events = new List<do_event_info>()
                        {
                            new do_event_info()
                            {
                                // The value {key:slt-hst-item-path-qr} names a key, not a file.
                                // curr_merge_hst's file_path and ext_2 use the same brace form
                                // with slt-hst-item-path-merge, -init and -border. The list
                                // selection and the popup meet through these keys rather than
                                // through direct references.
                                id = "5bcfc5d9-89c7-4970-8dde-2fed10389098",
                                do_event = (eventtype)26,
                                is_asyn = false,
                                do_event_param = new param_info{
                                    id = "71da14cd-a43d-4c9a-8b31-b67e37c75318",
                                    target_uicode= "curr_qr_hst",
                                    val_img_path = "{key:slt-hst-item-path-qr}",
                                }
                            },
                            new do_event_info()
                            {
                                id = "d0012e17-7f67-45b7-b072-e313e0771c4e",
                                do_event = (eventtype)89,
                                is_asyn = false,
                                do_event_param = new param_info{
                                    id = "7016486a-4f80-42d2-8e22-1fb0c25ccd12",
                                    target_uicode= "curr_merge_hst",
                                },
                                event_ext_name="update_img_source-print"
                            },
                            new do_event_info()
                            {
                                id = "a8eee170-438f-4da0-8328-87118d1e3599",
                                do_event = (eventtype)89,
                                is_asyn = false,
                                do_event_param = new param_info{
                                    id = "5c4c3184-7f7f-43df-a592-5b94b9aa96fe",
                                    target_uicode= "curr_merge_hst",
                                },
                                event_name="重置打印页效果",
                                event_ext_name="reset-animation-print"
                            },
                            new do_event_info()
                            {
                                id = "6fe3a97d-3f16-4f9a-b1bc-3e635421ef91",
                                do_event = (eventtype)89,
                                do_event_delay=500,
                                do_event_param = new param_info{
                                    id = "f664d342-2632-4e09-9257-ef471832e94a",
                                    target_uicode= "curr_merge_hst",
                                },
                                event_name="播放打印页效果",
                                event_ext_name="play-animation-print"
                            },
                            new do_event_info()
                            {
                                id = "401de5a4-b056-4667-a9f7-0a99497af958",
                                do_event = (eventtype)3,
                                is_asyn = false,
                                do_event_param = new param_info{
                                    id = "8aa17d65-e6b8-494d-bec5-567ce33eb97f",
                                    animation_type = ShaderEffectType.FastShow,
                                    animation_dur_millsec = 1000,
                                    target_uicode= "container-pho-done-all-outter",
                                }
                            },
                        }
                    }
                },
                do_events_1 = new List<condition_event_info>() {
                        new condition_event_info(){
                            // A second event list on the history list, separate from
                            // events_after_sltone. Its targets are the elements the print button
                            // changes: type 24 on the loading GIF and the after-print tip, then
                            // stop_all_animation_and_backstate and type 23 on curr_doprint-hist.
                            // Nothing in this tree names when do_events_1 is run.
                            id = "40bd6221-0d67-4af9-a836-9ff427b0dea4",
                            name="恢复操作区域的显隐",
                            events = new List<do_event_info>(){
                                new do_event_info(){
                                    // target_uicode here is one string holding a comma-separated
                                    // list of uicodes, so one step names several elements.
                                    // resume-loading and pause-loading in the print chain use the
                                    // same form.
                                    id = "88b46fd6-f908-46fe-b1b1-f3e583db054a",
                                    do_event=(eventtype)24,
                                    do_event_param=new param_info(){
                                        id = "1018ca68-93d7-47a3-8dba-ee14a198d2de",
                                        target_uicode ="loading-when-prt-hist,img-tip-after-print-hist,"
                                    }
                                },
                                new do_event_info(){
                                    id = "e5d20a51-c28c-4fee-af7a-3b7b60900add",
                                    do_event=(eventtype)89,
                                    is_asyn=false,
                                    do_event_param=new param_info(){
                                        id="cb921819-622d-403e-ac19-9501f962b5d7",
                                        target_uicode ="curr_doprint-hist,"
                                    },
                                    event_ext_name="stop_all_animation_and_backstate"
                                },
                                new do_event_info(){
                                    id = "3f90576d-5518-4ffd-83e6-1d1108ae04cb",
                                    do_event=(eventtype)23,
                                    do_event_param=new param_info(){
                                        id="015d7b9f-933a-4ecc-b33d-a14c6173a69d",
                                        target_uicode ="curr_doprint-hist,"
                                    }
                                }
                            }
                        }
                    },
                ext_1 = "ListHist"
            });
            #endregion
            #region 辅助设计
            // A hidden solid-color rectangle with the same 1720x885 size at 100,85 as the popup
            // container below. It has no uicode, so no event in this tree can show it.
            pho_cont_therein.ele_childs.Add(new uiitem_base()
            {
                id = "837e0256-040b-4c33-83a9-274bf8d1c0f2",
                uiname = "辅助设计",
                visible = false,
                layer_type = layertype.Text,
                stretch = Stretch.Fill,
                width = 1720,
                height = 885,
                left = 100,
                top = 85,
                bg_color = "255,0,255,0"
            });
            #endregion
            #region 中间展示整个打印结果的容器--container-pho-done-all-outter
            // Popup shown when a history item is selected. It is hidden at start, revealed by the
            // list's FastShow step, and targeted by the back button's type 24 step. clip_to_bounds
            // is false, and several children are larger than this 1720x885 box, among them the
            // 1920x1080 backdrop and the 925-high panel.
            pho_cont_therein.ele_childs.Add(new uiitem_base
            {
                id = "581698f2-3bad-4d82-9dcb-401b031754cf",
                uicode = "container-pho-done-all-outter",
                visible = false,
                clip_to_bounds = false,
                width = 1720,
                height = 885,
                left = 100,
                top = 85,
                ele_childs = new List<uiitem_base>(){
                        new uiitem_base{
                            // The backdrop is sized to the whole 1920x1080 page and offset by
                            // -100,-85. This cancels the container's own 100,85 offset: 100 +
                            // (-100) = 0 and 85 + (-85) = 0, so the image's corner lands on the
                            // page origin. No file_path is set here. The panel image after the
                            // hidden guide is 1320 wide at left 200, centered in 1720 because 200
                            // + 1320 + 200 = 1720.
                            id = "d71ec7b0-cbcb-4d95-ac0e-080df0bf4543",
                            uicode = "img-hist-item-bg-blur",
                            uiname = "弹出框的模糊背景",
                            layer_type = layertype.Img,
                            stretch = Stretch.Fill,
                            width = 1920,
                            height = 1080,
                            left = -100,
                            top = -85
                        },
                        new uiitem_base{
                            id = "326f79b9-8bfb-4bc4-ac83-38f318b1bb9c",
                            uicode = "container-print-all-hist-bg-copy-copy",
                            uiname = "辅助设计",
                            visible = false,
                            layer_type = layertype.Text,
                            stretch = Stretch.Fill,
                            width = 1720,
                            height = 925,
                            bg_color = "255,209,0,0"
                        },
                        new uiitem_base
                        {
                            id = "9aae1086-8869-4f51-8da9-0513b839b269",
                            uiname = "上半透明",
                            layer_type = layertype.Img,
                            stretch = Stretch.Fill,
                            width = 1320,
                            height = 925,
                            left = 200,
                            bitmap_caling_mode = bitmap_caling_mode.NearestNeighbor,
                            file_path = "solu_assets\\screen-ver\\hst-item-hor-1.png",
                            bg_color = "255,209,209,209"
                        },
                        #region curr_qr_printtmplt_bg_all-copy-copy
                        new uiitem_base {
                            id = "75a6d337-f3b5-46c9-a981-5151e60456f8",
                            uicode = "curr_qr_printtmplt_bg-copy-copy",
                            uiname = "二维码背景",
                            stretch = Stretch.Fill,
                            clip_to_bounds = false,
                            width=192,
                            height= 268,
                            left= 875,
                            top= 511,
                            ext_3= "511,336",
                            bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                            ele_childs = new List<uiitem_base> {
                                #region img_curr_qr_printtmplt_bg_hist
                                new uiitem_base
                                {
                                    // QR block, 192x268 at 875,511, with ext_3 511,336 whose first
                                    // number equals its top. The print container below repeats
                                    // both top 511 and that ext_3. Inside, the background image is
                                    // shifted by -5,2 with only the top corners rounded at 26.
                                    // curr_qr_hst, 116x116 at 36,112, uses bg_img_file_type
                                    // file_qr and HighQuality scaling, and it is the image the
                                    // list selection fills from slt-hst-item-path-qr.
                                    id = "71896ff7-8721-4dfc-9a76-6cb8a2f6fb10",
                                    uicode = "img_curr_qr_printtmplt_bg_hist",
                                    layer_type = layertype.Img,
                                    clip_to_bounds=false,
                                    width=192,
                                    height=268,
                                    left=-5,
                                    top=2,
                                    corner_topLeft=26,
                                    corner_topRight=26,
                                    bitmap_caling_mode=  bitmap_caling_mode.Unspecified,
                                    file_path="solu_assets\\screen-ver\\qr-bg.png",
                                    bg_color= "255,182,182,182",
                                },
                                new uiitem_base{
                                    id = "c32b5892-26bc-4f57-acce-60fe016a6502",
                                    uicode = "curr_qr_hst",
                                    uiname = "二维码",
                                    layer_type = layertype.Img,
                                    width= 116,
                                    height= 116,
                                    left= 36,
                                    top= 112,
                                    bitmap_caling_mode=          bitmap_caling_mode.HighQuality,
                                    bg_img_file_type = bg_img_file_type.file_qr,
                                }
                                #endregion
                            }
                        },
                        #endregion
                        #region curr_merge_one_hist
                        new uiitem_base()
                        {
                            id = "643a5b86-41ef-4b72-84c2-f154e0e4a2c6",
                            uicode = "curr_merge_hst",
                            uiname = "结果图预览-选中图片-2",
                            layer_type = layertype.List,
                            width = 530,
                            height = 745,
                            left = 295,
                            top = 105,
                            bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                            file_path= "{key:slt-hst-item-path-merge}",
                            effect_name="DropShadowEffect;255,0,0,0;10;315;8;0.3",

                            ext_1 = "UC_PrintAni",
                            ext_2= "{key:slt-hst-item-path-init},{key:slt-hst-item-path-merge},{key:slt-hst-item-path-border}"
                        },
                        #endregion
                        #region 返回按钮-f15544b0-473d-4973-82c6-26a00a9365a4
                        new uiitem_base
                        {
                            id = "f15544b0-473d-4973-82c6-26a00a9365a4",
                            uiname = "返回按钮",
                            layer_type = layertype.Img,
                            stretch = Stretch.Fill,
                            width = 80,
                            height = 80,
                            left = 1573,
                            top = 400,
                            bitmap_caling_mode = bitmap_caling_mode.NearestNeighbor,
                            file_path = "solu_assets\\screen-ver\\hst-item-back.png",
                            bg_color = "255,209,209,209",
                            enable_btnstyle = true,
                            ext_1 = "enable-click-pointer-pressed",
                            events_after_click = new List<condition_event_info>() {
                                new condition_event_info(){
                                    // Back button, 80x80 at 1573,400, right of the panel, which
                                    // ends at x 1520. Its only step is type 24 on
                                    // container-pho-done-all-outter, the popup the list reveals.
                                    // No step in this handler targets hist-lst or the filter keys.
                                    id = "fc79d203-f1eb-4cf2-b529-49d1aa53e06d",
                                    events = new List<do_event_info>(){
                                        new do_event_info(){
                                            // This uses the same event type 24 that the stop
                                            // branch of page_epho_show and hist-lst's do_events_1
                                            // use. All three occurrences name their target through
                                            // target_uicode.
                                            id = "365d0609-f927-4c34-abbb-df6abf6e66a5",
                                            do_event= (eventtype)24,
                                            do_event_param= new  param_info(){
                                                id="726fd45d-bc27-4d62-ba3e-702a4572e3f4",
                                                target_uicode = "container-pho-done-all-outter"
                                            }
                                        }
                                    }
                                }
                            },
                        },
                        #endregion
                        new uiitem_base
                        {
                            id = "fd2afb8f-c215-46ac-a269-6b62cf10b039",
                            uicode = "hist-item-slt-border",
                            uiname = "边框列表",
                            layer_type = layertype.List,
                            width = 544,
                            height = 320,
                            left = 866,
                            top = 160,
                            events_after_sltone = new List<condition_event_info>
                            {
                                new condition_event_info
                                {
                                    // Border list, a List layer 544x320 at 866,160, with ext_1
                                    // HistSltBorder and ext_2 2. Picking a border synchronously
                                    // sends update_img_source-print-border to curr_merge_hst, with
                                    // val_img_path {key:slt-hst-item-path-border}. curr_merge_hst,
                                    // 530x745 at 295,105, is itself a List layer with ext_1
                                    // UC_PrintAni. Its ext_2 lists the init, merge and border keys
                                    // in that order, and its file_path starts at the merge key.
                                    id = "ae1cf163-986a-44ad-acb0-12825031c9b0",
                                    events = new List<do_event_info>()
                                    {
                                        new do_event_info
                                        {
                                            // This is the only step in the border list's handler.
                                            // It updates only curr_merge_hst and does not rerun
                                            // the reset or play steps that a history selection
                                            // runs.
                                            id = "dcf8c34a-7d7c-44ce-8b1b-021739249779",
                                            do_event = (eventtype)89,
                                            is_asyn = false,
                                            do_event_param = new param_info
                                            {
                                                id = "25fcea49-7f7a-4f52-b3bf-2ec10a06cfee",
                                                target_uicode="curr_merge_hst",
                                                val_img_path="{key:slt-hst-item-path-border}"
                                            },
                                            event_name="重置打印页效果",
                                            event_ext_name="update_img_source-print-border"
                                        }
                                    }
                                }
                            },
                            ext_1="HistSltBorder",
                            ext_2="2"
                        },
                        #region container-print-all-hist-
                        new uiitem_base {
                            id = "975c1bad-d108-49fc-9462-3da827b11202",
                            uicode = "container-print-all-hist",
                            uiname = "打印操作总容器",
                            width=344,
                            height=298,
                            left= 1075,
                            top= 511,
                            ext_3= "511,336",
                            bitmap_caling_mode = bitmap_caling_mode.Unspecified,
                            file_path = "solu_assets\\screen-ver-trans\\char-dyfs.png",
                            text_color="255,255,255,255",
                            text = "打印份数",
                            ele_childs = new List<uiitem_base> {
                                #region opt-container-hist-
                                new uiitem_base
                                {
                                    // Print area, 344x298 at 1075,511. It holds the count
                                    // controls, then the loading GIF, the print button and the
                                    // after-print tip. In the count row at top 84, the minus
                                    // button is 48 wide at 24 and ends at 72. The input
                                    // curr_count_value-hist is 168 wide at 92, over a rounded
                                    // plate of the same size, and ends at 260. The plus button is
                                    // 48 wide at 284.
                                    id = "7f809a66-b715-457e-b5a8-749f85337b45",
                                    uicode = "opt-container-hist",
                                    uiname = "加减容器",
                                    stretch = Stretch.Fill,
                                    clip_to_bounds = false,
                                    width=  448,
                                    height=298,
            ele_childs= new List<uiitem_base> {
                new uiitem_base
                {
                    // A hidden copy of the visible label that follows. It has the same text, font
                    // and ext_2 and ext_3 values, but a different size and position.
                    id= "4219afcc-1e8d-420f-8bb9-b6084ef1fae2",
                    uicode= "a0377594-8f76-493a-ba22-461f3c8076bf",
                    uiname= "TEST",
                    visible=false,
                    layer_type= layertype.Text,
                    width=  448,
                    height=298,
                    left=-1,
                    top=1,
                    bitmap_caling_mode=  bitmap_caling_mode.Unspecified,
                    file_path= "solu_assets\\screen-ver-trans\\char-dyfs.png",
                    text_color= "255,255,255,255",
                    text= "打印份数",
                    text_font= "HarmonyOS Sans SC",
                    ext_2="text-split:2",
                    ext_3="UC_Text_Split"
                },
                new uiitem_base{
                    id= "af32037b-0cfa-4e9f-99ef-1a4894f9bdd0",
                    uicode= "bbe31ceb-d4c8-4d1c-9d5a-80c98b77e071",
                    uiname= "文字：打印分数",
                    layer_type= layertype.Text,
                    width=  136,
                    height= 48,
                    left= 104,
                    top= 12,
                    bitmap_caling_mode=  bitmap_caling_mode.Unspecified,
                    file_path="solu_assets\\screen-ver-trans\\char-dyfs.png",
                    text_color="255,255,255,255",
                    text="打印份数",
                    text_font="HarmonyOS Sans SC",
                    ext_2="text-split:2",
                    ext_3="UC_Text_Split"
                },
                new uiitem_base{
                    id= "96125262-a7d5-474a-b550-c302ad814151",
                    uicode= "fc8e145b-9c93-4616-8b92-bbab1ff69dce",
                    layer_type= layertype.Text,
                    width= 168,
                    height=48,
                    left= 92,
                    top= 84,
                    corner= 10,
                    corner_topLeft= 10,
                    corner_topRight= 10,
                    corner_bottomRight= 10,
                    corner_bottomLeft= 10,
                    bg_color="200,255,255,255"
                },
                new uiitem_base{
                    id="cf777c4b-ec8f-4385-8888-7e39fe853178",
                    uicode="curr_count_value-hist",
                    layer_type=layertype.TextInput,
                    stretch=Stretch.Fill,
                    width=168,
                    height=48,
                    left=92,
                    top=84,
                    text_size=26,
                    max_print_count=1,
                    bg_color="0,141,141,141",
                    text_color="255,0,0,0"
                },
                new uiitem_base{
                    id="8e716305-d0b9-46e6-bb1f-38954089832d",
                    uicode="1478f777-a76c-449c-9b04-85d69f9fb6e2",
                    uiname="-",
                    clip_to_bounds = false,
                    width=48,
                    height=48,
                    left=24,
                    top=84,
                    text_size=26,
                    enable_btnstyle=true,
                    max_print_count=1,
                    events_after_click=new List<condition_event_info>
                    {
                        new condition_event_info
                        {
                            // The minus click runs type 19 with no do_event_param, so it carries
                            // no target_uicode. The only TextInput in this group is
                            // curr_count_value-hist.
                            id="2b03922e-734d-4df8-a178-117226d56fa1",
                            events= new List<do_event_info>{
                                new do_event_info
                                {
                                    // A step with only an id and do_event. Its type number is what
                                    // sets it apart from the plus button's step.
                                    id ="0f7420e4-e694-44f6-b6c7-241edcb32603",
                                    do_event=(eventtype)19
                                }
                            }
                        }
                    },
                    ele_childs=new List<uiitem_base>
                    {
                        new uiitem_base
                        {
                            // Icon for the minus button, 48x48 with all corners 16 and uicode
                            // code-img-jian-hist. No file_path is set here.
                            id="eeb4a2ef-d58b-44d3-86bf-01711dbc8cf7",
                            uicode="code-img-jian-hist",
                            layer_type=layertype.Img,
                            width=48,
                            height=48,
                            corner=16,
                            corner_topLeft=16,
                            corner_topRight=16,
                            corner_bottomRight=16,
                            corner_bottomLeft=16,
                            bitmap_caling_mode=bitmap_caling_mode.Unspecified,
                            text_size=26,
                            max_print_count=1
                        }
                    },
                    text="1"
                },
                new uiitem_base{
                    id= "0ceee02b-15e3-4d14-99ce-5e3ddc543c56",
                    uicode= "ccab1d83-a93d-4401-971c-1811c7098501",
                    uiname= "+",
                    clip_to_bounds = false,
                    width=48,
                    height=48,
                    left=284,
                    top=84,
                    text_size=26,
                    enable_btnstyle=true,
                    max_print_count=1,
                    events_after_click=new List<condition_event_info>
                    {
                        new condition_event_info
                        {
                            id="039b96cb-517d-41fe-a2fe-48c9f90f6331",
                            events= new List<do_event_info>{
                                new do_event_info
                                {
                                    // The plus click mirrors the minus: type 20, again with no
                                    // parameters or target. Both buttons also carry text "1" and
                                    // max_print_count 1.
                                    id ="dbe265be-fe17-4958-b381-512a58862011",
                                    do_event=(eventtype)20
                                }
                            }
                        }
                    },
                    ele_childs=new List<uiitem_base>
                    {
                        new uiitem_base
                        {
                            // Icon for the plus button, uicode code-img-jia-hist, with the same
                            // size and corners as the minus icon.
                            id="028168ba-3a4c-4b1b-bff4-cc36967bde36",
                            uicode="code-img-jia-hist",
                            layer_type=layertype.Img,
                            width=48,
                            height=48,
                            corner=16,
                            corner_topLeft=16,
                            corner_topRight=16,
                            corner_bottomRight=16,
                            corner_bottomLeft=16,
                            bitmap_caling_mode=bitmap_caling_mode.Unspecified,
                            text_size=26,
                            max_print_count=1
                        }
                    },
                    text="1"
                }
            }
                                },
                                #endregion
                                new uiitem_base
                                {
                                    id = "80ec938c-d334-4351-a04b-45d96a4e7c15",
                                    uicode = "loading-when-prt-hist",
                                    uiname = "打印中",
                                    visible = false,
                                    layer_type = layertype.Gif,
                                    stretch = Stretch.Fill,
                                    width = 98,
                                    height = 98,
                                    left = 122,
                                    top = 160,
                                    file_path = "solu_assets\\screen-ver\\qr-bg.png",
                                },

                                #region curr_doprint-hist
                                new uiitem_base
                                {
                                    id = "25ad5d7e-c681-4c81-8a5b-f7cea5b24b05",
                                    uicode = "curr_doprint-hist",
                                    uiname = "按钮：打印",
                                    clip_to_bounds = false,
                                    width=184,
                                    height= 54,
                                    left=84,
                                    top=188,
                                    bitmap_caling_mode= bitmap_caling_mode.Unspecified,
                                    enable_btnstyle=true,
                                    events_after_click=new List<condition_event_info>()
                                    {
                                        new condition_event_info(){
                                            // Print click. It first writes "false" under
                                            // slt-hist-can-print with is_asyn=false, then after a
                                            // 50 delay runs prt_hist. Because the key is reset
                                            // before prt_hist starts, the guard on the follow-up
                                            // below passes only if the key reads "true" when that
                                            // check is made.
                                            id = "3623401d-bede-480e-b969-604c6a4c5211",
                                            events = new List<do_event_info>(){
                                                new do_event_info()
                                                {
                                                    // This write comes first in the list and is
                                                    // synchronous, so it is placed ahead of the delayed
                                                    // prt_hist step.
                                                    id = "9c8f032d-2b54-48fb-b43d-9b9c52d93749",
                                                    do_event=(eventtype)61,
                                                    is_asyn=false,
                                                    do_event_param=new param_info(){
                                                        id="cb9c1896-ca0d-409e-9543-276399873232",
                                                        val="false",
                                                        key="slt-hist-can-print"
                                                    }
                                                },
                                                new do_event_info(){
                                                    id = "1668d132-aac8-49ca-b99a-d30196f086ad",
                                                    do_event = (eventtype)89,
                                                    do_event_delay = 50,
                                                    events_after_done=new List<condition_event_info>(){
                                                        new condition_event_info(){
                                                            // events_after_done on prt_hist holds the feedback
                                                            // chain. Of the click handlers in this tree, it is
                                                            // the only one with a conditions list.
                                                            id = "b4c58d5b-055b-4348-bbc3-14043037344b",
                                                            conditions= new List<do_event_conditon>()
                                                            {
                                                                new do_event_conditon(){
                                                                    // The guard compares the KeyValueDict entry
                                                                    // slt-hist-can-print with "true", the same key the
                                                                    // first step of this click set to "false".
                                                                    id = "ce0aba03-0398-47ce-8d13-2358f42d5db4",
                                                                    target_sysvar = condition_target_sysvar.KeyValueDict,
                                                                    target_val = "true",
                                                                    target_sysvar_param = "slt-hist-can-print"
                                                                }
                                                            },
                                                            events=new List<do_event_info>(){
                                                                new do_event_info(){
                                                                    // The feedback steps, with their delays, are as
                                                                    // follows. At 100, the print button fades out. At
                                                                    // 200, the loading GIF shows over 1000. At 0,
                                                                    // resume-loading runs on loading-when-qr and
                                                                    // loading-when-prt-hist. At 400, the tip scales in
                                                                    // over 1000. At 1500, the GIF hides over 1000. At
                                                                    // 2000, pause-loading runs on the same two elements.
                                                                    // resume-loading has no delay even though it is
                                                                    // listed third. The print button is left with
                                                                    // visible_after_event false, and no step in this
                                                                    // chain shows it again.
                                                                    id = "554f9f07-6571-4fe0-b4db-5dbb4637a500",
                                                                    do_event=(eventtype)3,
                                                                    do_event_delay = 100,
                                                                    do_event_param = new param_info(){
                                                                        id = "d6568b71-e7bb-4f7b-b793-43a787914339",
                                                                        animation_type=  ShaderEffectType.Anima_FadeOut,
                                                                        visible_after_event=false,
                                                                        target_uicode="curr_doprint-hist"
                                                                    }
                                                                },
                                                                new do_event_info(){
                                                                    id = "2fd71cb4-7b71-4848-ac88-df336a0e547a",
                                                                    do_event=(eventtype)3,
                                                                    do_event_delay = 200,
                                                                    do_event_param = new param_info(){
                                                                        id = "b319c915-293c-488b-af5d-c48289d60e25",
                                                                        animation_type=  ShaderEffectType.FastShow,
                                                                        animation_dur_millsec = 1000,
                                                                        target_uicode="loading-when-prt-hist"
                                                                    }
                                                                },
                                                                new do_event_info(){
                                                                    id = "7f664c31-2683-4256-a243-2706688d42fe",
                                                                    do_event=(eventtype)89,
                                                                    event_ext_name="resume-loading",
                                                                    do_event_param = new param_info(){
                                                                        id = "9826e296-66ee-4bb9-ac79-60f99d1ba840",
                                                                        target_uicode="loading-when-qr,loading-when-prt-hist"
                                                                    }
                                                                },
                                                                new do_event_info(){
                                                                    id = "9d8c9166-77a3-4409-bc5b-7961551df828",
                                                                    do_event=(eventtype)3,
                                                                    do_event_delay = 400,
                                                                    do_event_param = new param_info(){
                                                                        id = "3d55ce8d-6ee4-4408-a0ea-f588e1d92e43",
                                                                        animation_type= ShaderEffectType.FastShow_ScaleTo005_Easing_Out,
                                                                        animation_dur_millsec = 1000,
                                                                        visible_after_event=true,
                                                                        target_uicode="img-tip-after-print-hist"
                                                                    }
                                                                },
                                                                new do_event_info(){
                                                                    id = "0fd8aea5-7a0f-444a-881f-b4d03128955b",
                                                                    do_event=(eventtype)3,
                                                                    do_event_delay = 1500,
                                                                    do_event_param = new param_info(){
                                                                        id = "925236d5-4d02-402f-a0c7-e197bc2ddd1b",
                                                                        animation_type=  ShaderEffectType.FastHide,
                                                                        animation_dur_millsec = 1000,
                                                                        visible_after_event=false,
                                                                        target_uicode="loading-when-prt-hist"
                                                                    }
                                                                },
                                                                new do_event_info(){
                                                                    id = "a364b8e5-6d94-4254-b000-971efa1b8007",
                                                                    do_event=(eventtype)89,
                                                                    do_event_delay=2000,
                                                                    event_ext_name="pause-loading",
                                                                    do_event_param = new param_info(){
                                                                        id = "91e6d700-7e88-4f68-98d6-7730de60174f",
                                                                        target_uicode="loading-when-qr,loading-when-prt-hist"
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    },
                                                    event_ext_name="prt_hist"
                                                }
                                            }
                                        }
                                    },
                                    ele_childs=new List<uiitem_base>{
                                        new uiitem_base(){
                                            // Face of the print button, 184x54 like its parent.
                                            // Its effect_name string starts with the effect name
                                            // and then lists semicolon-separated values, the same
                                            // layout used on curr_merge_hst.
                                            id = "7fc5eb65-6532-4415-8ab3-a62394b3371c",
                                            uicode = "img_curr_doprint-hist",
                                            layer_type = layertype.Img,
                                            width=184,
                                            height= 54,
                                            bitmap_caling_mode= bitmap_caling_mode.Unspecified,
                                            text_size=26,
                                            max_print_count=1,
                                            file_path= "solu_assets\\screen-ver\\img-prt.png",
                                            effect_name= "DropShadowEffect;255,255,255,255;20;60;5;0.8"
                                        }
                                    }
                                },
                                #endregion
                                new uiitem_base(){
                                    id = "164a9d73-0b8b-45e6-b1cb-b4789e101e13",
                                    uicode = "img-tip-after-print-hist",
                                    visible=false,
                                    clip_to_bounds = false,
                                    width=391,
                                    height=50,
                                    top=200,
                                    re_sum_size=true,
                                    ele_childs = new List<uiitem_base>{
                                        new uiitem_base(){
                                            // After-print tip, hidden at start, with top 200, no
                                            // left and re_sum_size set. It pairs a 54x54 icon with
                                            // a 282-wide text block at 60,17. It is the target of
                                            // the 400-delay scale-in in the print chain and of
                                            // type 24 in hist-lst's do_events_1.
                                            id="eb53fc19-1fbd-47d7-afff-65bb0c544e22",
                                            uicode="img-tip-after-print-bg-hist",
                                            layer_type= layertype.Img,
                                            stretch = Stretch.Fill,
                                            width=54,
                                            height=54,
                                            file_path="solu_assets\\screen-ver\\prt.png"
                                        },
                                        new uiitem_base() {
                                            id="312a1ba1-2e9f-4e9a-ae0f-b7b43675d794",
                                            uicode= "img-tip-after-print-text-hist",
                                            layer_type= layertype.Text,
                                            horizontalAlignment = HorizontalAlignment.Left,
                                            width = 282,
                                            height= 46,
                                            left = 60,
                                            top= 17,
                                            bitmap_caling_mode= bitmap_caling_mode.Unspecified,
                                            enable_click = false,
                                            text_color = "200,255,255,255",
                                            text = "正在打印，请稍后......"
                                        }
                                    }
                                }
                            }
                        }
                        #endregion
                    }
            });
            #endregion

            #region 相册轮播容器-page_epho
            // Standby carousel page, hidden at start, a sibling of the content wrapper on the same
            // 1920x1080 area. It holds a color layer, an auto-playing background with audio off
            // and an empty file_path, and two 1320x880 carousel frames at 300,100. The frames are
            // centered: 300 + 1320 + 300 = 1920 and 100 + 880 + 100 = 1080. No event in the
            // content panel targets page_epho_show; only its own events_after_subscribe changes
            // it.
            hist_hor_ar.ele_childs.Add(new uiitem_base
            {
                id = "e97c601b-d17f-4591-942f-45b4f8dd54fc",
                uicode = "page_epho_show",
                uiname = "相册展示",
                visible = false,
                width = 1920,
                height = 1080,
                fit_to_screen_scl = true,
                ele_childs = new List<uiitem_base> {
                            #region standby-bg-color
                            new uiitem_base
                            {
                                // Full-screen color layer, hidden at start, with bg_color
                                // 255,0,0,0. No event in this tree targets its uicode
                                // standby-bg-color.
                                id = "4c0b9bc4-bcb0-4194-b5ba-ed75f5e68842",
                                uicode = "standby-bg-color",
                                layer_type = layertype.Text,
                                width = 1920,
                                height = 1080,
                                fit_to_screen_scl = true,
                                visible = false,
                                bg_color= "255,0,0,0",
                            },
                            #endregion
                             #region standby-bg-img
                            new uiitem_base {
                                id = "e23e03d7-c517-419e-8bde-5bd4d6ff3cbf",
                                uicode = "standby-bg-img",
                                layer_type = layertype.Img,
                                is_auto_play = true,
                                is_audio_enable = false,
                                stretch = Stretch.UniformToFill,
                                width = 1920,
                                height = 1080,
                                fit_to_screen_scl = true,
                                visible = true,
                                file_path = ""
                            },
                            #endregion
                            #region 轮播容器容器-下
                            new uiitem_base{
                                uicode="pho_bg_epho_show_next_container",
                                width=1320,
                                height=880,
                                left=300,
                                top=100,
                                enable_align_correct=true,
                                horizontalAlignment=HorizontalAlignment.Center,
                                verticalAlignment=VerticalAlignment.Center,
                                ele_childs=new List<uiitem_base>{
                                    new uiitem_base{
                                        // The next frame is added before the current frame, and
                                        // both share geometry and enable_align_correct with center
                                        // alignment. Stretch.Uniform keeps each image's aspect
                                        // ratio inside 1320x880. Neither the frames nor their
                                        // containers have an id, so only their uicodes identify
                                        // them.
                                        uicode="pho_bg_epho_show_next",
                                        layer_type=layertype.Img,
                                        stretch= Stretch.Uniform,
                                        width=1320,
                                        height=880
                                    }
                                }
                            },
                            #endregion
                            #region 轮播容器容器-上
                            new uiitem_base{
                                uicode="pho_bg_epho_show_curr_container",
                                width=1320,
                                height=880,
                                left=300,
                                top=100,
                                enable_align_correct=true,
                                horizontalAlignment=HorizontalAlignment.Center,
                                verticalAlignment=VerticalAlignment.Center,
                                ele_childs=new List<uiitem_base>{
                                    new uiitem_base{
                                        // The current frame, pho_bg_epho_show_curr, comes after
                                        // the next frame in the child list.
                                        uicode="pho_bg_epho_show_curr",
                                        layer_type=layertype.Img,
                                        stretch= Stretch.Uniform,
                                        width=1320,
                                        height=880
                                    }
                                }
                            },
                            #endregion
                        },
                #region 状态管理
                events_after_subscribe=new List<condition_event_info>{
                    new condition_event_info{
                        // Start branch. It listens for the subscriber message
                        // standby-screen-mode-start and lists three more conditions.
                        // page_epho_show must not be "true" for visible (SameNot).
                        // standby_pho_from_type must not be "0". exists_playdata must equal "1". A
                        // start message that arrives while the page already shows does not meet
                        // the visibility condition.
                        conditions=new List<do_event_conditon>(){
                            new do_event_conditon(){
                                target_cat = condition_target_cat.Subscriber,
                                subscriber_type="standby-screen-mode-start"
                            },
                            new do_event_conditon(){
                                name="页面不可见",
                                target_cat=condition_target_cat.CustomEle,
                                target_uicode="page_epho_show",
                                compare_type= comppare_type.SameNot,
                                target_val="true"
                            },
                            new do_event_conditon(){
                                name="必须有轮播内容",
                                target_cat=condition_target_cat.SysVar,
                                target_sysvar = condition_target_sysvar.KeyValueDict,
                                target_val="0",
                                target_sysvar_param="standby_pho_from_type",
                                compare_type= comppare_type.SameNot
                            },
                            new do_event_conditon(){
                                name="必须有轮播内容",
                                target_cat=condition_target_cat.SysVar,
                                target_sysvar = condition_target_sysvar.KeyValueDict,
                                target_val="1",
                                target_sysvar_param="exists_playdata"
                            }
                        },
                        events = new List<do_event_info>(){
                            new do_event_info(){
                                // The mode key stand-by-mode-go is written as "1" with a 3000
                                // delay. The page's FastShow over 2000, listed next, has no delay
                                // of its own.
                                do_event=(eventtype)61,
                                do_event_delay=3000,
                                do_event_param =new param_info(){
                                    val="1",
                                    key="stand-by-mode-go"
                                }
                            },
                            new do_event_info(){
                                do_event=(eventtype)3,
                                do_event_param =new param_info(){
                                    target_uicode="page_epho_show",
                                    animation_dur_millsec=2000,
                                    visible_after_event=true,
                                    animation_type= ShaderEffectType.FastShow
                                }
                            }
                        }
                    },
                    new condition_event_info{
                        conditions=new List<do_event_conditon>(){
                            new do_event_conditon(){
                                // Stop branch. It listens for standby-screen-mode-stop, checks
                                // that page_epho_show is visible with value "true", and checks
                                // that standby_pho_from_type is not "0". The visibility check
                                // gives no compare_type, so the condition type's default
                                // comparison applies there. Unlike the start branch, it does not
                                // check exists_playdata.
                                target_cat = condition_target_cat.Subscriber,
                                subscriber_type="standby-screen-mode-stop"
                            },
                            new do_event_conditon(){
                                name="页面可见",
                                target_cat=condition_target_cat.CustomEle,
                                target_uicode="page_epho_show",
                                target_val="true"
                            },
                            new do_event_conditon(){
                                name="必须有轮播内容",
                                target_cat=condition_target_cat.SysVar,
                                target_sysvar = condition_target_sysvar.KeyValueDict,
                                target_val="0",
                                target_sysvar_param="standby_pho_from_type",
                                compare_type= comppare_type.SameNot
                            }
                        },
                        events = new List<do_event_info>(){
                            new do_event_info(){
                                // Writes "0" to stand-by-mode-go with no delay. The start branch's
                                // write of "1" waits 3000, so the two writes of this key are not
                                // timed alike.
                                do_event=(eventtype)61,
                                do_event_param =new param_info(){
                                    val="0",
                                    key="stand-by-mode-go"
                                }
                            },
                            new do_event_info(){
                                do_event=(eventtype)24,
                                event_name="直接隐藏，避免当前已隐藏的情况下看到动画",
                                do_event_param =new param_info(){
                                    target_uicode="page_epho_show",
                                    animation_dur_millsec=1000,
                                    visible_after_event=false,
                                    animation_type= ShaderEffectType.FastHide
                                }
                            }
                        }
                    }
                }
                #endregion
            });
            #endregion

            #region 电子相册页面加载后的事件
            // Page load steps, in list order. First, update-socket-interval runs with val "1000".
            // Then pause-loading runs synchronously, followed by type 74 with val "1". Next,
            // page_epho slides and fades in from the bottom over 801. After a 200 delay, hist-lst
            // scrolls to the top. The last entry, hist_data_slt_first, stays in the list with
            // enable=false.
            hist_hor_ar.events_after_loaded = new List<condition_event_info>() {
                    new condition_event_info(){
                        id = "ed6bd590-dd27-4a78-b30c-2210e1a0a6e1",
                        events = new List<do_event_info>(){
                            new do_event_info(){
                                // update-socket-interval takes its value only as the string "1000"
                                // in val, with no target_uicode.
                                id = "11379e84-cac4-47cf-a935-0032fd4e01e5",
                                do_event = (eventtype)89,
                                do_event_param = new param_info(){
                                    id = "437d47d1-ac94-4f3c-beb3-ecedf2b4a8ea",
                                    val = "1000"
                                },
                                event_name = "更新socket数据获取频率",
                                event_ext_name= "update-socket-interval"
                            },
                            new do_event_info(){
                                id = "2ea78ada-0d0e-4b2c-b690-5ff3f0c7172b",
                                do_event = (eventtype)89,
                                is_asyn = false,
                                event_ext_name= "pause-loading"
                            },
                            new do_event_info(){
                                id = "d3fa5fd9-4244-495e-a2c9-26a658ef5ad7",
                                do_event = (eventtype)74,
                                do_event_param = new param_info(){
                                    id = "4d75ec9e-5799-4fd5-834a-d43e648e866c",
                                    val="1"
                                }
                            },
                            new do_event_info(){
                                id = "5cf27d19-98f4-43c2-884a-ab6e602f48c2",
                                do_event = (eventtype)89,
                                do_event_param =new param_info(){
                                    id = "f5ca9d06-7b2a-4319-9e57-721cc7a6e192",
                                    animation_dur_millsec=801,
                                    visible_after_event=true,
                                    target_uicode= "page_epho",
                                    val="animation_slide_fade_show_from_bottom"
                                },
                                event_ext_name= "animation_local"
                            },
                            new do_event_info(){
                                id = "ac4f361b-9708-4085-a6f3-c2b14185b3dc",
                                do_event = (eventtype)89,
                                do_event_delay = 200,
                                do_event_param =new param_info(){
                                    id = "055c69e2-03b3-4437-b464-e03dfcfda6b9",
                                    animation_dur_millsec=801,
                                    target_uicode= "hist-lst"
                                },
                                event_ext_name= "hist_data_scrolltop"
                            },
                            new do_event_info(){
                                id = "a5a316ce-5fd3-4074-820a-55b1265d8bb2",
                                do_event = (eventtype)89,
                                do_event_delay = 350,
                                enable=false,
                                do_event_param =new param_info(){
                                    id = "713b916f-9c97-40a0-80d4-e283e8396e28",
                                    animation_dur_millsec=801,
                                    target_uicode= "hist-lst"
                                },
                                event_name= "禁用，默认不选中任何项",
                                event_ext_name= "hist_data_slt_first"
                            }
                        }
                    }
                };
            #endregion

            // Only the root is returned. The page and everything under it are reached through
            // rootItem.ele_childs[0].
            return rootItem;
        }
    }
}
