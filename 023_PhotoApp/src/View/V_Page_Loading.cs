/*
 * Builds the declarative description of the loading page and hands it to the caller: a tree of
 * uiitem_base nodes that carries layout, asset paths and event chains. GetPage creates a new tree
 * on every call, and the class keeps no state between calls. Event steps reach nodes only through
 * uicode strings, so the page's own uicode and those of "vd-loading", "ad-wait",
 * "pho_loading_imgresult" and the button images must stay equal to the strings used inside the
 * event parameters. The events_after_loaded chain starts the loading video and, one second later,
 * the wait audio. The home and background-run buttons carry their own click chains.
 */
using System.Collections.Generic;
using System.Windows.Media;
using HorizontalAlignment = System.HorizontalAlignment;
using VerticalAlignment = System.VerticalAlignment;
using Stretch = System.Stretch;

namespace PhotoApp.View
{
    /// <summary>
    /// Exposes only the page description; it has no fields.
    /// </summary>
    public class V_Page_Loading
    {
        /// <summary>
        /// Returns a freshly built tree, so a caller that edits the result does not affect later
        /// calls. The root starts with visible = false; the loaded chain below targets this page
        /// with an animation whose visible_after_event is true.
        /// </summary>
        public uiitem_base GetPage()
        {
            // The first two children span the whole screen. The rest sit in a centered 1080 by
            // 1920 container and are placed by left/top inside that design space; the title, for
            // example, is at left 310, top 66. The shadow, the result image and the overlay all
            // use the same 600 by 900 rectangle at left 240, top 480. The shadow and the overlay
            // follow pho_loading_imgresult through the visible-ref and hide-ref entries in ext_1,
            // so a change to that rectangle has to be made in all three.
            return new uiitem_base()
            {
                id = "69a8ed46-7696-434a-99a2-efaef6fe0424",
                uicode = "page_loading",
                uiname = "加载",
                visible = false,
                fit_to_screen_scl = true,
                ele_childs = new List<uiitem_base>()
                {
				                 new uiitem_base() {id="2ba26bc6-4fcd-4cd1-b1d7-d0efc73e1065", uicode="pure-mask-loading", layer_type=layertype.PureColor, stretch=Stretch.Fill, fit_to_screen_scl=true, bg_color="255,227,227,227", },
				new uiitem_base() {id="774fa453-ef35-4ea3-b714-ab5e827e1233", uicode="pho_loading_bg", layer_type=layertype.Img, stretch=Stretch.UniformToFill, fit_to_screen_scl=true, file_path="solu_assets\\screen-ver\\none.png", },
new uiitem_base()
{
    id = "30289d48-f7b4-421b-b657-98a38b51576e",
    uicode = "6dc4395f-88a3-4ca8-8ee1-95080b50f0ce",
    enable_viewbox_corner = true,
    horizontalAlignment = HorizontalAlignment.Center,
    verticalAlignment = VerticalAlignment.Center,
    width = 1080.0,
    height = 1920.0,
    enable_align_correct = true,
    ele_childs = new List<uiitem_base>()
    {
         new uiitem_base() {id="4f6b04f9-516d-40a0-a1d8-e952711d44ae", uicode="pho_mul_bg_tmplt_inner", layer_type=layertype.Img, stretch=Stretch.Fill, width=1080.0, height=1920.0, file_path="solu_assets\\screen-ver\\none.png", },
        new uiitem_base() {id="c1519b71-2642-4720-bd6e-8f560a857321", uicode="img-title-waiting", uiname="顶部title图片", layer_type=layertype.Img, width=464.0, height=200.0, left=310.0, top=66.0, bitmap_caling_mode=bitmap_caling_mode.HighQuality, file_path="solu_assets\\screen-ver\\title-print.png", },
        new uiitem_base() {id="b5a9698d-6372-461f-ab76-d37945cc6587", uicode="img-lg-waiting", uiname="logo", layer_type=layertype.Img, width=306.0, height=63.0, left=30.0, top=30.0, bitmap_caling_mode=bitmap_caling_mode.HighQuality, file_path="solu_assets\\screen-hor\\dalmero-hor.png", },
        new uiitem_base() {id="f8620465-067d-44da-83e4-08f18c0a056a", uicode="code-gohome-loading", uiname="返回主页", layer_type=layertype.Img, width=111.0, height=111.0, left=75.0, top=105.0, enable_btnstyle=true, file_path="solu_assets\\screen-ver\\home.png", bg_color="1,0,0,0", events_after_click = [ 
	new condition_event_info() 
	{ 
		// Click handler of the home button. All of its work is nested one level deeper, under the
		// action that follows.
		id = "c3a038d5-8e0b-4456-b98f-3afa09a79223", 
		events = [ 
			new do_event_info() 
			{ 
				// This action sets no do_event of its own and carries enable = false. Its only
				// content is the events_after_done list, which holds the whole return-home
				// sequence.
				id = "7b176b05-df73-4fde-896b-59b5a002a119", 
				enable = false, 
				events_after_done = [ 
					new condition_event_info() 
					{ 
						// Steps in listed order: publish "home" through publish_subscriber, stop
						// the live view, add page-default, hide three pages, then run the two
						// delayed steps. The hide target is a single comma-separated string that
						// names this page, the template-selection page and the main photo page.
						// Renaming any of those pages means editing this string as well.
						id = "110d1308-fee1-46d3-9eee-2942714c9e8d", 
						events = [ 
							new do_event_info() 
							{ 
								id = "52d48a8c-52c7-4d33-8f22-5578566dae65", 
								do_event = eventtype.publish_subscriber, 
								do_event_param = new param_info() 
								{ 
									id = "16d74145-af45-4ee3-aa3b-be0eabf26ce4", 
									val="home"
								}, 
							},  
							new do_event_info() 
							{ 
								id = "4347c4f7-c237-4296-8007-766b84693b0c", 
								do_event = eventtype.stop_real_liveview, 
							},  
							new do_event_info() 
							{ 
								id = "3035b558-7adf-4238-8a0c-06c5dd419a29", 
								do_event = eventtype.add_page, 
								is_asyn = false,
								do_event_param = new param_info() 
								{ 
									id = "75b08373-19d0-4727-a589-092771249b0f", 
									target_uicode = "page-default", 
								}, 
							},  
							new do_event_info() 
							{ 
								id = "7a7a35f0-bae9-4087-b44b-40c8fb1d08f5", 
								do_event = eventtype.hide, 
								is_asyn = false,
								do_event_param = new param_info() 
								{ 
									id = "2fd90d37-2b16-4ccd-96e5-ef7b5cec8981", 
									target_uicode = "page_loading,page_slt_printtmplat,page-pho-main", 
								}, 
							},  
							new do_event_info() 
							{ 
								id = "dfedb50b-9748-4282-b521-fba2e2a0bc5f", 
								do_event_delay = 200, 
								do_event = eventtype.do_animation, 
								do_event_param = new param_info() 
								{ 
									id = "f90b176a-7ce3-4e29-bf05-2ae51e0571c7", 
									animation_type = ShaderEffectType.Mengpai_Transition_Fade_Show, 
									animation_dur_millsec = 801, 
									visible_after_event = false, 
									target_uicode = "page_loading", 
								}, 
								events_after_done = [ 
									new condition_event_info() 
									{ 
										// Attached to the fade step's events_after_done, so
										// page-pho-main is added again only after the 801 ms
										// animation on page_loading is done. Counting the 200 ms
										// delay before the fade, that comes about 1001 ms after
										// the fade step is reached.
										id = "c2d1c20d-bc62-416b-aa7e-d42e69ae9f0f", 
										events = [ 
											new do_event_info() 
											{ 
												id = "308ee0ad-493e-43a9-a566-15ddb5609ed7", 
												do_event = eventtype.add_page, 
												do_event_param = new param_info() 
												{ 
													id = "8f0278a4-fba0-4909-891c-dc45316c10be", 
													target_uicode = "page-pho-main", 
												}, 
											},  
										], 
									},  
								], 
							},  
							new do_event_info() 
							{ 
								id = "6b130314-3204-419a-acb2-9bcb43c82c98", 
								do_event_delay = 100, 
								events_after_done = [ 
									new condition_event_info() 
									{ 
										// Repeats the home action for a second screen. Only when
										// the key-value dictionary maps "enable-screen2" to the
										// text "true" does it replay another node's click events.
										// It does so 100 ms after this step is reached.
										id = "c77d5fa4-cdbc-4ac3-b552-0d36d94f3b00", 
										name = "条件性执行：启用副屏 ", 
										conditions = [ 
											new do_event_conditon() 
											{ 
												id = "e60055d6-2916-4e7d-bf4b-7033df9e3861", 
												target_sysvar = condition_target_sysvar.KeyValueDict, 
												target_val = "true", 
												target_sysvar_param = "enable-screen2", 
											},  
										], 
										events = [ 
											new do_event_info() 
											{ 
												// do_event_ref reuses an event list that belongs to
												// another node. Both target_uicode and
												// ref_event_name must match that node and list. The
												// node named here is not part of this tree.
												id = "34b12c99-7838-4d9c-a986-fb11317337b6", 
												do_event = eventtype.do_event_ref, 
												do_event_param = new param_info() 
												{ 
													id = "57f5d3ad-1872-4410-bbf3-1783c1b12aa7", 
													target_uicode = "s2-code-gohome-loading", 
													ref_event_name = "events_after_click", 
												}, 
											},  
										], 
									},  
								], 
							},  
						], 
					},  
				], 
			},  
		], 
	},  
]},
new uiitem_base() {id="0cb03c8f-9156-47be-9269-fa60105528c9", uicode="d3-prt-common-loading", uiname="3D阴影背景-通用", visible=false, layer_type=layertype.Ext, width=600.0, height=900.0, left=240.0, top=480.0, ext_1="DropShadowEffectUwp;visible-ref:pho_loading_imgresult;hide-ref:pho_loading_imgresult;", },
new uiitem_base() {id="774fa453-ef35-4ea3-b714-ab5e827e1234", uicode="pho_loading_imgresult", visible=false, layer_type=layertype.Img, stretch=Stretch.UniformToFill, width=600.0, height=900.0, left=240.0, top=480.0, file_path="solu_assets\\screen-hor\\none.png", },
new uiitem_base()
{
    id = "266f6698-0111-4f09-9a21-01e2ae2492a0",
    uicode = "container_img_real_1_background-copy-copy",
    uiname = "按钮：后台运行",
    visible = false,
    clip_to_bounds = false,
    width = 315.0,
    height = 88.0,
    left = 380.0,
    top = 1690.0,
    bitmap_caling_mode = bitmap_caling_mode.HighQuality,
    bg_color = "1,0,0,0",
    ele_childs = new List<uiitem_base>()
    {
         new uiitem_base() {id="578e5d6c-cd64-43e4-ba38-06d74db21427", uicode="img_real_1_background-copy", uiname="按钮：后台运行", layer_type=layertype.Img, width=315.0, height=88.0, bitmap_caling_mode=bitmap_caling_mode.HighQuality, enable_btnstyle=true, file_path="solu_assets\\screen-ver\\stp-next.png", events_after_click = [ 
	new condition_event_info() 
	{ 
		// Click handler of the background-run button, in listed order. It updates the button's own
		// image source and hides the button after 1000 ms. It then stops the live view and finally
		// calls the extension addto-task-background. The update and the live-view stop are marked
		// is_asyn = false.
		id = "473b76a4-8182-4c17-a01e-ac3b64321e38", 
		events = [ 
			new do_event_info() 
			{ 
				// The image update names only its target node and gives no new source in
				// param_info.
				id = "e07b995b-b92b-474c-9070-94bfb41ce025", 
				do_event = eventtype.update_img_source, 
				is_asyn = false,
				do_event_param = new param_info() 
				{ 
					id = "43381708-d0a6-40ae-9396-f9f326749132", 
					target_uicode = "img_real_1_background-copy", 
				}, 
			},  
			new do_event_info() 
			{ 
				id = "c5a204c5-e856-4da5-b669-c46171dab1c3", 
				do_event = eventtype.hide, 
				do_event_delay = 1000,
				do_event_param = new param_info() 
				{ 
					id = "5a938e3f-b829-4897-8bac-be0186c5738a", 
					target_uicode = "img_real_1_background-copy", 
				}, 
			},  
			new do_event_info() 
			{ 
				id = "d273b30e-e101-46ec-aeed-01b361a96046", 
				do_event = eventtype.stop_real_liveview, 
				is_asyn = false,
			},  
			new do_event_info() 
			{ 
				id = "c1a60cd7-d331-4f74-bf06-d116fcf43be4", 
				event_name = "添加到后台任务", 
				do_event = eventtype.event_ext, 
				event_ext_name = "addto-task-background", 
			},  
		], 
	},  
], effect_name = "DropShadowEffect;255,255,255,255;20;60;5;0.8", },
    }
},
new uiitem_base() {layer_type=layertype.PureColor, width=600.0, height=900.0, left=240.0, top=480.0, bg_color="50,0,0,0", visible=false, ext_1="visible-ref:pho_loading_imgresult;hide-ref:pho_loading_imgresult;cut-by-template;", },
new uiitem_base() {id="ab2bac11-7e6e-4de2-bf12-2f6ca9fe5114", uicode="vd-loading", layer_type=layertype.Media, width=350.0, height=350.0, left=360.0, top=760.0, is_auto_play=false, alpha_tolerance=0.80000000000000004, alpha_method=1, file_path="solu_assets\\screen-ver\\mp4\\loading.mp4", alpha_color="1,0,1", },
new uiitem_base() {id="dabe3dd1-c524-48da-8b3a-250831bbcfc5", uicode="ad-wait", layer_type=layertype.Audio, is_media_loop=false, is_auto_play=false, file_path="solu_assets\\common\\wav\\请稍等.wav", },
    }
},
				},
                events_after_loaded = [ 
	new condition_event_info() 
	{ 
		// Sequence for events_after_loaded, in listed order: set the socket polling interval, call
		// pause-loading, call resume-loading for vd-loading (both marked is_asyn = false), run a
		// local animation on this page, play the video, and play the wait audio after a 1000 ms
		// delay. The animation step passes a Fade_Hide shader type, 801 ms and the name
		// animation_slide_fade_show_from_bottom in val.
		id = "2128a54e-ead8-4b63-8ada-9756fc3190a8", 
		events = [ 
			new do_event_info() 
			{ 
				// The first four steps are extension calls chosen by event_ext_name. Of these,
				// only this step and the animation step pass a value through param_info.val; here
				// it is the text "1000".
				id = "d0c840d2-3c77-4a85-8975-dd29703d522e", 
				event_name = "更新socket数据获取频率", 
				do_event = eventtype.event_ext, 
				do_event_param = new param_info() 
				{ 
					id = "4fdfb8f1-36c3-4ca9-97ed-cd506f0f1521", 
					val = "1000", 
				}, 
				event_ext_name = "update-socket-interval", 
			},  
			new do_event_info() 
			{ 
				id = "07956c30-cbfe-4909-b2fe-a55e9e00054d", 
				do_event = eventtype.event_ext, 
				is_asyn = false,
				event_ext_name = "pause-loading", 
			},  
			new do_event_info() 
			{ 
				id = "bca430f8-34a8-4ba6-9577-318c6afa9ac2", 
				do_event = eventtype.event_ext, 
				is_asyn = false,
				do_event_param = new param_info() 
				{ 
					id = "de5fcc3d-777a-45ac-bc40-17a3a32c2336", 
					target_uicode = "vd-loading", 
				}, 
				event_ext_name = "resume-loading", 
			},  
			new do_event_info() 
			{ 
				id = "b7a83772-4fb1-43a5-afa4-0de82bfc6cee", 
				do_event = eventtype.event_ext, 
				do_event_param = new param_info() 
				{ 
					id = "bcf71e77-5bf4-47fe-a79d-e35cea109db8", 
					animation_type = ShaderEffectType.Mengpai_Transition_Fade_Hide, 
					animation_dur_millsec = 801, 
					visible_after_event = true, 
					target_uicode = "page_loading", 
					val = "animation_slide_fade_show_from_bottom", 
				}, 
				event_ext_name = "animation_local", 
			},  
			new do_event_info() 
			{ 
				id = "05d7b215-465b-4656-8fb8-fe1f38db9a1a", 
				do_event = eventtype.media_play, 
				do_event_param = new param_info() 
				{ 
					id = "f65c6586-f895-44b2-b3b9-63315fbd760c", 
					target_uicode = "vd-loading", 
				}, 
			},  
			new do_event_info() 
			{ 
				id = "42b586dd-60c2-42fb-8192-2770b3540c3f", 
				do_event = eventtype.media_play, 
				do_event_delay = 1000,
				do_event_param = new param_info() 
				{ 
					id = "ae66cebf-a784-4b7b-b70f-d1f847b873ad", 
					target_uicode = "ad-wait", 
				}, 
			},  
		], 
	},  
], };
        }
    }
}
