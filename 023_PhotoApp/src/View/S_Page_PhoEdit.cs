/*
 * Builds, as one nested object initializer, the layout and event wiring for an 800×480 page that
 * shows the current print template with its stacked content layers, border, drawing board and
 * drawing result, plus home, close and next buttons. No logic runs here: every button, page
 * lifecycle hook and shortcut is a list of condition_event_info entries whose do_event_info steps
 * name their targets by uicode, often several at once in one comma-separated string. Steps that
 * must wait for an earlier one are nested in its events_after_done, so order comes from nesting
 * and delays rather than list position. Entries also reach each other by uicode. The shortcut
 * handlers and the transparent mask layers replay a button's events_after_click through
 * do_event_ref, so editing a button's chain also changes the shortcut that replays it. The page
 * starts hidden and is revealed by its own events_after_loaded chain.
 */
using System.Collections.Generic; 
using System.Media;
using HorizontalAlignment = System.HorizontalAlignment;
using VerticalAlignment = System.VerticalAlignment;
using Stretch = System.Stretch;

namespace PhotoApp.View
{ 
	/// <summary>
	/// Declares no fields, so an instance keeps no state between calls to GetPage.
	/// </summary>
	public class S_Page_PhoEdit
	{ 
		/// <summary>
		/// Returns a freshly built uiitem_base tree on every call, so two calls never share
		/// element, list or event objects, and changes to one result do not reach another. Elements
		/// and events are tied together only by uicode strings. Renaming a uicode here has to be
		/// matched in every target_uicode that names it, including the long comma-separated lists
		/// in events_after_removed.
		/// </summary>
		public System.uiitem_base GetPage()
		{ 
			// Root page element. Its uicode s2-page_slt_printtmplat-edit is the target that the
			// home, close and load chains animate and re-show. visible=false keeps it hidden until
			// events_after_loaded brings it in. The 800×480 size is repeated on each full-screen
			// child, which sets fit_to_parent_scl alongside the root's fit_to_screen_scl.
			return new System.uiitem_base()
			{ 
				id="s2-327dd273-07d4-4e42-94e5-90d3fbc8668b", uicode="s2-page_slt_printtmplat-edit", 
				uiname="选择边框+涂鸦+签名", visible=false, width=800, height=480, 
				fit_to_screen_scl=true, ele_childs = new List<System.uiitem_base>()
				{
					new System.uiitem_base()
					{ 
						// The first two children are full-page image layers: a solid bg_color fill
						// with Stretch.Fill, then none.png with UniformToFill. Both come before
						// the viewbox container in ele_childs.
						id="s2-230c6fe2-f075-4db6-a349-11d1e2931fad", uicode="s2-pure-mask-2-edit", 
						layer_type=System.layertype.Img, stretch=System.Stretch.Fill, width=800, 
						height=480, fit_to_parent_scl=true, bg_color="255,227,227,227", space_name="s2"
					}, 
					new System.uiitem_base()
					{ 
						id="s2-e33b643f-bf6c-47f8-bc83-640b6329e849", uicode="s2-pho_border_sign-edit", 
						layer_type=System.layertype.Img, stretch=System.Stretch.UniformToFill, 
						width=800, height=480, fit_to_parent_scl=true, file_path="solu_assets\\screen-ver\\none.png", space_name="s2"
					}, 
					new System.uiitem_base()
					{ 
						id="a92f84b5-1a4f-425a-ae80-de189a1189b3", uicode="2575245d-c1f9-4073-8ba7-565710c11739", 
						horizontalAlignment=HorizontalAlignment.Center, verticalAlignment=VerticalAlignment.Center, 
						width=800, height=480, fit_to_parent_scl=true, ext_1="BG_Container_ViewBox", ele_childs = new List<System.uiitem_base>()
						{
							new System.uiitem_base()
							{ 
								// Inner 800×480 box centred in the container. Its children place
								// themselves with left/top inside it. For example, the template
								// list sits at (31,31), and the next wrapper sits at (498,380),
								// whose 250×71 size puts its far corner at (748,451).
								id="s2-19e88fa4-6a2e-4a52-9761-34db4f789bf1", uicode="s2-106c5c48-a681-4384-a092-b80abd557126", 
								horizontalAlignment=HorizontalAlignment.Center, verticalAlignment=VerticalAlignment.Center, 
								width=800, height=480, ele_childs = new List<System.uiitem_base>()
								{
									new System.uiitem_base()
									{ 
										// The offsets left=2 and top=-1 shift this image slightly
										// from the box origin. It uses the same none.png as the
										// full-page border layer.
										id="s2-9a56f2b4-8e54-449a-b1de-965add43fed1", uicode="s2-page_slt_printtmplat_ai_bginner-edit", 
										layer_type=System.layertype.Img, width=800, height=480, left=2, 
										top=-1, file_path="solu_assets\\screen-ver\\none.png", space_name="s2"
									}, 
									new System.uiitem_base()
									{ 
										id="s2-c495b7ab-dde1-4d78-9abd-32486964f20f", uicode="s2-img-title-preview-edit", 
										uiname="顶部title图片", layer_type=System.layertype.Img, width=244, 
										height=88, left=492, top=31, bitmap_caling_mode=System.bitmap_caling_mode.HighQuality, 
										file_path="solu_assets\\screen-ver\\title-preview.png", space_name="s2"
									}, 
									new System.uiitem_base()
									{ 
										id="s2-6dac85a7-4ffc-44f2-bf16-de31feaf5c26", uicode="s2-curr_slt_printtmplt", 
										uiname="照片模板编辑-列表", is_remove_corner_when_prt=true, enable_viewbox_corner=true, 
										width=418, height=418, left=31, top=31, corner=14, corner_topLeft=14, 
										corner_topRight=14, corner_bottomRight=14, corner_bottomLeft=14, ele_childs = new List<System.uiitem_base>()
										{
											new System.uiitem_base()
											{ 
												// The template list around this layer is 418×418 at
												// (31,31), with corner=14 on all four corners, and
												// carries the same DropShadowEffect string as this
												// white fill. The first two list layers, this fill
												// and the stretched bg-limit image, both set ext_1
												// to OpacityMaskDisabled. The effect string is one
												// semicolon-separated value and has to stay in that
												// exact form.
												id="s2-8c22a73f-e732-4857-86aa-d358925053c5", uicode="s2-bg-white-tmplt-content", 
												layer_type=System.layertype.Img, width=418, height=418, bg_color="255,255,255,255", 
												space_name="s2", effect_name="DropShadowEffect;255,0,0,0;10;315;8;0.3", ext_1="OpacityMaskDisabled"
											}, 
											new System.uiitem_base()
											{ 
												id="s2-17aef24e-203c-44fc-b616-d7d1e1e158d4", uicode="s2-bg-limit-tmplt-content", 
												layer_type=System.layertype.Img, stretch=Stretch.Fill, width=418, 
												height=418, file_path="solu_assets\\common\\bg-limit.png", 
												bg_color="255,255,255,255", space_name="s2", ext_1="OpacityMaskDisabled"
											}, 
											new System.uiitem_base()
											{ 
												id="s2-0148225b-c320-4228-b1ef-a9fd8b0859f3", uicode="s2-curr_slt_printtmplt_container", 
												uiname="照片模板编辑-1", width=418, height=418, ele_childs = new List<System.uiitem_base>()
												{
													new System.uiitem_base()
													{ 
														// Four content layers with suffixes -1 through -4.
														// All are 418×418 with Fill and re_sum_size and no
														// left/top, so they line up with each other and with
														// the 418×418 operation layer that follows.
														// events_after_removed hides all four by uicode, so
														// a renamed layer must be renamed there too.
														id="s2-c045cd84-39a3-429c-b54e-90b075eabdc2", uicode="s2-content-tmplt-32-ai-1-1", 
														uiname="content-tmplt-32-ai-1-1", stretch=System.Stretch.Fill, width=418, 
														height=418, re_sum_size=true, space_name="s2"
													}, 
													new System.uiitem_base()
													{ 
														id="7b90461e-a745-43f1-844f-d4acac96c18c", uicode="s2-content-tmplt-32-ai-1-2", 
														uiname="content-tmplt-32-ai-1-2", stretch=System.Stretch.Fill, width=418, 
														height=418, re_sum_size=true, space_name="s2"
													}, 
													new System.uiitem_base()
													{ 
														id="1d30d175-304d-4c0b-94c1-4c018135efda", uicode="s2-content-tmplt-32-ai-1-3", 
														uiname="content-tmplt-32-ai-1-3", stretch=System.Stretch.Fill, width=418, 
														height=418, re_sum_size=true, space_name="s2"
													}, 
													new System.uiitem_base()
													{ 
														id="7a1e75af-35a4-4546-9766-66d17d1821cd", uicode="s2-content-tmplt-32-ai-1-4", 
														uiname="content-tmplt-32-ai-1-4", stretch=System.Stretch.Fill, width=418, 
														height=418, re_sum_size=true, space_name="s2"
													}, 
													new System.uiitem_base()
													{ 
														id="s2-0ba51e39-a3f3-4c1b-87f8-81284921567f", uicode="s2-ct-opt", 
														uiname="照片模板 操作层", width=418, height=418, ele_childs = new List<System.uiitem_base>()
														{
															new System.uiitem_base()
															{ 
																// Every operation-layer child keeps left/top unset
																// and matches the 418×418 container, as the uiname
																// here requires. This border image sets
																// isHitTestVisible=false. The dynamic-elements box
																// follows it. The DrawingName board s2-curr_draw and
																// its result image s2-curr_draw_done both start
																// hidden, and the result image takes its picture
																// through bg_img_file_type file_path_last_signname
																// with ext_1 "color".
																id="s2-3480770a-f519-4b80-bc94-a42e5b963874", uicode="s2-bd-pho-tmplate", 
																uiname="不要设置相对的左上位置，因为该元素需要保持为0放入到动态容器中", isHitTestVisible=false, 
																layer_type=System.layertype.Img, stretch=System.Stretch.Fill, width=418, 
																height=418, space_name="s2"
															}, 
															new System.uiitem_base()
															{ 
																id="s2-c497a9dc-04c8-4811-ac7d-6f2a266d0801", uicode="s2-curr_slt_printtmplt_dynamic_eles", 
																width=418, height=418, space_name="s2"
															}, 
															new System.uiitem_base()
															{ 
																id="s2-d52635f4-6811-49cb-b258-74304f782a3b", uicode="s2-curr_draw", 
																uiname="绘制板：不要设置相对的左上位置，因为该元素需要保持为0放入到动态容器中", visible=false, 
																layer_type=System.layertype.DrawingName, width=418, height=418, space_name="s2"
															}, 
															new System.uiitem_base()
															{ 
																id="s2-ba1ac4eb-84a8-4056-a93b-c60e29a48992", uicode="s2-curr_draw_done", 
																uiname="绘制结果：不要设置相对的左上位置，因为该元素需要保持为0放入到动态容器中", visible=false, 
																layer_type=System.layertype.Img, width=418, height=418, 
																bg_img_file_type=System.bg_img_file_type.file_path_last_signname, space_name="s2", ext_1="color"
															}
														}, space_name="s2"
													}
												}, space_name="s2"
											}
										}, space_name="s2", effect_name="DropShadowEffect;255,0,0,0;10;315;8;0.3"
									}, 
									new System.uiitem_base()
									{ 
										id="9885b5fc-fede-4911-a124-eb869296e531", uicode="356a0f54-17e5-4480-840a-7aa62e1aec1d", 
										uiname="文字说明-当前模板", layer_type=System.layertype.Img, width=418, 
										height=52, left=428, top=225, bitmap_caling_mode=System.bitmap_caling_mode.HighQuality, 
										file_path="solu_assets\\common\\title-dqmb.png", space_name="s2"
									}, 
									new System.uiitem_base()
									{ 
										id="s2-3fe00407-bf1d-458b-8fcd-6d10aa3ad46a", uicode="s2-code-gohome-tmpltedit-2", 
										uiname="返回主页", layer_type=System.layertype.Img, width=75, 
										height=75, left=531, top=126, enable_btnstyle=true, file_path="solu_assets\\screen-ver\\home.png", 
										bg_color="1,0,0,0", space_name="s2", events_after_click = new List<System.condition_event_info>()
										{
											new System.condition_event_info()
											{ 
												// Home button click chain. Two hides with
												// is_asyn=false run first: one clears
												// s2-page-default, and the other clears the
												// comic-style and video-confirm pages named in one
												// comma-separated target. Then, after a
												// do_event_delay of 200, this page plays ZoomIn for
												// 801 with visible_after_event=false.
												id="s2-7347cfe1-86a7-4ddb-9d3a-ee8da2c6ae59", events = new List<System.do_event_info>()
												{
													new System.do_event_info()
													{ 
														// The hides are listed ahead of the delayed
														// animation and set is_asyn=false, so the other
														// pages are dealt with before this page's own
														// animation starts.
														id="s2-982f5a1d-755b-447f-9ad9-1c5390aa9cbe", do_event=eventtype.hide, 
														is_asyn=false, do_event_param=new System.param_info()
														{ 
															id="s2-f354da84-decc-4450-a05c-baf594f1378c", space_name="s2", 
															target_uicode="s2-page-default"
														}, space_name="s2"
													}, 
													new System.do_event_info()
													{ 
														id="s2-8b5f0430-8dca-4f05-85da-7a7da32e2da9", do_event=eventtype.hide, 
														is_asyn=false, do_event_param=new System.param_info()
														{ 
															id="s2-546f333c-82e4-41c2-a5a6-0f29adb15c97", space_name="s2", 
															target_uicode="s2-ai1-page_slt_comic_style,s2-page-pho-main-video-confirm"
														}, space_name="s2"
													}, 
													new System.do_event_info()
													{ 
														id="s2-7a3848f2-ef8b-4ebf-bb52-1e326479b339", do_event=eventtype.do_animation, 
														do_event_delay=200, do_event_param=new System.param_info()
														{ 
															id="s2-f7038e2b-8cec-48af-8512-68e871d089e9", animation_type=ShaderEffectType.ZoomIn, 
															animation_dur_millsec=801, visible_after_event=false, 
															space_name="s2", target_uicode="s2-page_slt_printtmplat-edit"
														}, space_name="s2", events_after_done = new List<System.condition_event_info>()
														{
															new System.condition_event_info()
															{ 
																// Runs only after the ZoomIn is done. The animation
																// was told to leave the page not visible, and this
																// visible step targets the same root uicode so the
																// element becomes visible again afterwards.
																id="s2-2d62855d-f53c-496a-82b8-cbb410dc3253", 
																events = new List<System.do_event_info>()
																{
																	new System.do_event_info()
																	{ 
																		id="s2-396d44eb-cd42-4764-9fb2-383da1dc112d", 
																		do_event=eventtype.visible, space_name="s2", 
																		do_event_param=new System.param_info()
																		{ 
																			id="s2-34d2ec82-3099-4db1-9b86-8a68b4f0f0e7", space_name="s2", 
																			target_uicode="s2-page_slt_printtmplat-edit"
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
									new System.uiitem_base()
									{ 
										id="s2-3fe00407-bf1d-458b-8fcd-6d10aa3ad46a-mask", uicode="ae0877d8-d557-40ed-86ff-4185d856f46d", 
										layer_type=System.layertype.Img, width=75, height=75, left=531, top=126, 
										bg_color="0,0,0,0", ext_1="click_enable_after_click_delay:500;visible-ref:s2-code-gohome-tmpltedit-2;hide-ref:s2-code-gohome-tmpltedit-2;", events_after_click = new List<System.condition_event_info>()
										{
											new System.condition_event_info()
											{ 
												// Transparent 75×75 mask placed on exactly the home
												// button's rectangle at (531,126). Its ext_1 packs
												// three semicolon-terminated settings:
												// click_enable_after_click_delay 500, and
												// visible-ref and hide-ref both naming the home
												// button. Its click replays a chain through
												// do_event_ref instead of repeating the steps.
												id="061efbc0-c775-4f6a-adc0-71172ef48b01", events = new List<System.do_event_info>()
												{
													new System.do_event_info()
													{ 
														// ref_event_name picks which event list on the
														// target is replayed, here events_after_click. The
														// target is looked up by the uicode string as
														// written.
														id="26b2431d-7f1a-4d5b-8ef0-e93a65f8011c", do_event=eventtype.do_event_ref, 
														do_event_param=new System.param_info()
														{ 
															id="931fc4cc-57e8-4606-bc41-0084c859a49a", target_uicode="code-gohome-tmpltedit-2", 
															ref_event_name="events_after_click"
														}
													}
												}
											}
										}
									}, 
									new System.uiitem_base()
									{ 
										id="s2-71fb9db7-91dd-4083-af7c-4d887783ad31", uicode="s2-page_slt_printtmplat-real_1_close-edit", 
										uiname="关闭按钮", visible=false, layer_type=System.layertype.Img, 
										width=55, height=55, left=443, top=79, bg_color="1,255,0,0", space_name="s2",
										events_after_click = new List<System.condition_event_info>()
										{
											new System.condition_event_info()
											{ 
												// Close button, hidden by default, 55×55 at
												// (443,79). Its left edge at 443 falls inside the
												// template list, which ends at 31+418=449. Its click
												// runs ZoomIn on this page with no
												// animation_dur_millsec given, unlike the 801 in the
												// home chain.
												id="s2-7647314b-a0ea-45ff-b669-3ab4861b371c", events = new List<System.do_event_info>()
												{
													new System.do_event_info()
													{ 
														id="s2-3a216f31-6870-4a98-983a-6f96a1e632ab", do_event=eventtype.do_animation, 
														do_event_param=new System.param_info()
														{ 
															id="s2-4254c660-744d-4974-9e99-4e1bbafb93ed", animation_type=ShaderEffectType.ZoomIn, 
															visible_after_event=false, space_name="s2", target_uicode="s2-page_slt_printtmplat-edit"
														}, space_name="s2", events_after_done = new List<System.condition_event_info>()
														{
															new System.condition_event_info()
															{ 
																// Both visible steps wait for the close animation to
																// finish. The first re-shows this page. The second
																// shows six s2-slt-tmplt-done-* elements, suffixes
																// 1-1 through 3-2, named in one comma-separated
																// target.
																id="s2-7f1d1f8a-3ef0-4a6f-b8e7-ac0f95427ee7", events = new List<System.do_event_info>()
																{
																	new System.do_event_info()
																	{ 
																		id="s2-b2416430-6c0d-45e7-b680-1fa659e60499", 
																		do_event=eventtype.visible, space_name="s2", 
																		do_event_param=new System.param_info()
																		{ 
																			id="s2-b5855473-162f-4f5a-be95-9ad57c3726a3", space_name="s2", 
																			target_uicode="s2-page_slt_printtmplat-edit"
																		}
																	}, 
																	new System.do_event_info()
																	{ 
																		id="s2-b8029279-b284-433d-b536-66295cea565c", 
																		do_event=eventtype.visible, space_name="s2", 
																		do_event_param=new System.param_info()
																		{ 
																			id="s2-c5e5978b-9544-405e-be57-0cf0d05b876e", space_name="s2", 
																			target_uicode="s2-slt-tmplt-done-1-1,s2-slt-tmplt-done-1-2,s2-slt-tmplt-done-2-1,s2-slt-tmplt-done-2-2,s2-slt-tmplt-done-3-1,s2-slt-tmplt-done-3-2"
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
									new System.uiitem_base()
									{ 
										id="s2-a2a34909-b153-49d7-9843-4cfa8b9df561", uicode="s2-real_1_next_tmplt-edit", 
										uiname="按钮：下一步", clip_to_bounds=false, width=250, height=71, 
										left=498, top=380, bitmap_caling_mode=System.bitmap_caling_mode.HighQuality, 
										bg_color="1,0,0,0", space_name="s2", ele_childs = new List<System.uiitem_base>()
										{
											new System.uiitem_base()
											{ 
												// The wrapper around this image is 250×71 with
												// clip_to_bounds=false and carries no events of its
												// own. The click chain lives on this image, whose
												// uicode is also the one the next-page shortcut
												// replays.
												id="s2-f8c15b42-cbc9-446b-91ab-b1f9ea67b4f3", uicode="s2-img_real_1_next_tmplt-edit", 
												uiname="按钮：下一步", layer_type=System.layertype.Img, 
												width=250, height=71, bitmap_caling_mode=System.bitmap_caling_mode.HighQuality, 
												enable_btnstyle=true, file_path="solu_assets\\screen-ver\\stp-next.png", 
												space_name="s2", effect_name="DropShadowEffect;255,255,255,255;20;60;5;0.8", 
												events_after_click = new List<System.condition_event_info>()
												{
													new System.condition_event_info()
													{ 
														// Two steps in this chain. The first shows
														// s2-page_loading after a delay of 200. The second
														// sets no do_event, only a delay of 300 and an
														// events_after_done that synchronously hides
														// s2-curr_slt_printtmplt-white.
														id="s2-3756149e-7729-461e-9414-5e82da68b325", events = new List<System.do_event_info>()
														{
															new System.do_event_info()
															{ 
																id="s2-2e0321a6-34f5-408d-9da9-904103d99247", 
																do_event=eventtype.visible, do_event_delay=200, 
																do_event_param=new System.param_info()
																{ 
																	id="s2-830a2583-abd7-439b-9c90-bb17316a4fe8", 
																	space_name="s2", target_uicode="s2-page_loading"
																}, space_name="s2"
															}, 
															new System.do_event_info()
															{ 
																id="s2-39385239-7fb1-40d5-b76c-13d910965920", 
																do_event_delay=300, events_after_done = new List<System.condition_event_info>()
																{
																	new System.condition_event_info()
																	{ 
																		id="s2-e77daa7c-1ea5-4d8f-a797-1415e79e3184", events = new List<System.do_event_info>()
																		{
																			new System.do_event_info()
																			{ 
																				// is_asyn=false on this hide, like the home chain's
																				// hides.
																				id="s2-fe285bc0-6e7f-4952-988f-f9eb5813f18f", do_event=eventtype.hide, 
																				is_asyn=false, do_event_param=new System.param_info()
																				{ 
																					id="s2-d6dfb4ac-898d-4bb3-b26f-676ebbc4c433", 
																					space_name="s2", target_uicode="s2-curr_slt_printtmplt-white"
																				}, space_name="s2"
																			}
																		}
																	}
																}, space_name="s2"
															}
														}
													}
												}
											}, 
											new System.uiitem_base()
											{ 
												id="s2-f8c15b42-cbc9-446b-91ab-b1f9ea67b4f3-mask", uicode="de0e4394-af66-4ad7-b342-f76e30944eb7", 
												layer_type=System.layertype.Img, width=200, height=87, bg_color="0,0,0,0", 
												ext_1="click_enable_after_click_delay:500;visible-ref:s2-img_real_1_next_tmplt-edit;hide-ref:s2-img_real_1_next_tmplt-edit;", 
												events_after_click = new List<System.condition_event_info>()
												{
													new System.condition_event_info()
													{ 
														// 200×87 transparent mask with no left/top, so it
														// starts at the wrapper origin. It is 50 narrower
														// and 16 taller than the 250×71 image, and the
														// wrapper's clip_to_bounds=false leaves that
														// overhang unclipped. Its ext_1 follows the same
														// three-key pattern as the home mask, naming the
														// next image.
														id="3ddc235a-a474-4380-a396-ca291cc19882", events = new List<System.do_event_info>()
														{
															new System.do_event_info()
															{ 
																// Replays events_after_click on the uicode written
																// here by do_event_ref, the same forwarding used by
																// the home mask.
																id="2e0d5477-8bb4-422e-9baf-43e582328d8a", do_event=eventtype.do_event_ref, 
																do_event_param=new System.param_info()
																{ 
																	id="1c774dd6-dd2a-4d25-8712-a66373bd5d11", target_uicode="img_real_1_next_tmplt-edit", 
																	ref_event_name="events_after_click"
																}
															}
														}
													}
												}
											}
										}
									}
								}, space_name="s2"
							}
						}, space_name="s2"
					}
				}, space_name="s2", events_after_loaded = new List<System.condition_event_info>()
				{
					new System.condition_event_info()
					{ 
						// Page-load sequence. Each stage sits in the previous stage's
						// events_after_done, so they run strictly in order. First comes a
						// synchronous event_ext named ver:block:page-template-edit:loaded, then
						// the slide-in animation, then a delayed visible step.
						id="s2-f0d1bb58-55a5-4e7a-8af1-940e6e1a3996", events = new List<System.do_event_info>()
						{
							new System.do_event_info()
							{ 
								id="s2-54e35f3b-6f72-409d-aad7-bd571fa8a30c", do_event=eventtype.event_ext, 
								is_asyn=false, event_ext_name="ver:block:page-template-edit:loaded", space_name="s2", 
								events_after_done = new List<System.condition_event_info>()
								{
									new System.condition_event_info()
									{ 
										id="s2-071bd91c-15a9-4aa3-9b8b-fe398bc86bf2", events = new List<System.do_event_info>()
										{
											new System.do_event_info()
											{ 
												// Unlike the home and close chains, which use
												// do_animation with an animation_type, this step
												// uses event_ext animation_local and passes the
												// animation name as a string in do_event_param.val.
												// It runs for 801 and leaves this page visible.
												id="s2-86b02653-6bc8-4581-8d3b-33ea3a12cb5d", 
												do_event=eventtype.event_ext, space_name="s2", 
												do_event_param=new System.param_info()
												{ 
													id="s2-dc53945b-00a1-4052-b1db-c123ace198c0", animation_dur_millsec=801, 
													visible_after_event=true, space_name="s2", target_uicode="s2-page_slt_printtmplat-edit", 
													val="animation_slide_fade_show_from_bottom"
												}, event_ext_name="animation_local", 
												events_after_done = new List<System.condition_event_info>()
												{
													new System.condition_event_info()
													{ 
														id="s2-3e33f5aa-d1bc-4dca-85ce-7754469bf957", events = new List<System.do_event_info>()
														{
															new System.do_event_info()
															{ 
																// Waits 1500 after the slide-in completes, then
																// makes s2-page_slt_printtmplat and s2-page-pho-main
																// visible, both named in one comma-separated target.
																id="s2-07199fbb-ed28-45cf-98ef-099240d1435b", 
																do_event=eventtype.visible, do_event_delay=1500, 
																space_name="s2", do_event_param=new System.param_info()
																{ 
																	id="s2-5db22f78-2a71-4738-974f-bc7650172703", space_name="s2", 
																	target_uicode="s2-page_slt_printtmplat,s2-page-pho-main"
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
					}
				}, 
				events_after_subscribe = new List<System.condition_event_info>()
				{
					new System.condition_event_info()
					{ 
						// The two shortcut handlers share one shape. Each lists four conditions: a
						// Subscriber type; the KeyValueDict entry fast-key-inpage-disable compared
						// Same to "1"; curr_page_code with target_val page_slt_printtmplat-edit
						// and no compare_type; and this page element with target_val "true". Its
						// events are a fastkey-doing event_ext followed by a do_event_ref. This
						// handler replays the home button's chain, so a key press and a tap share
						// the same hide, animate and re-show steps.
						id="s2-5eb4a4a2-e505-4479-b27f-80e1e5b617a1", name="快捷键：返回首页", 
						conditions = new List<System.do_event_conditon>()
						{
							new System.do_event_conditon()
							{ 
								id="s2-691a178d-02e9-4bf7-b1d4-46ea41fbc3d6", target_cat=condition_target_cat.Subscriber, 
								subscriber_type="fastkey:page_template_home"
							}, 
							new System.do_event_conditon()
							{ 
								id="s2-ff0dac1b-7cf0-445b-b58c-68ed50be8a78", name="快捷键模式临时是否可用", 
								target_sysvar=condition_target_sysvar.KeyValueDict, compare_type=System.comppare_type.Same, 
								target_val="1", target_sysvar_param="fast-key-inpage-disable"
							}, 
							new System.do_event_conditon()
							{ 
								id="s2-4daafce3-839c-4377-b0a7-9c1366877ce8", name="指定页面可见", target_sysvar=condition_target_sysvar.KeyValueDict, 
								target_val="page_slt_printtmplat-edit", target_sysvar_param="curr_page_code"
							}, 
							new System.do_event_conditon()
							{ 
								id="s2-a295cbba-0e80-44da-be81-5b09a03b0dd9", target_cat=condition_target_cat.CustomEle, 
								target_uicode="s2-page_slt_printtmplat-edit", target_val="true"
							}
						}, events = new List<System.do_event_info>()
						{
							new System.do_event_info()
							{ 
								// fastkey-doing is listed before the replay. Its event_name
								// describes it as marking a shortcut in progress so repeated key
								// presses can be held off.
								id="s2-4e040766-442d-49e0-ac17-596a633acf8b", do_event=eventtype.event_ext, 
								space_name="s2", event_name="标记在执行快捷键事件，可用于防止重复性操作快捷键", 
								event_ext_name="fastkey-doing"
							}, 
							new System.do_event_info()
							{ 
								id="s2-117682ad-998e-490d-b6d0-91f1e7b62247", do_event=eventtype.do_event_ref, 
								space_name="s2", do_event_param=new System.param_info()
								{ 
									id="s2-069c1cd3-7f17-4d94-9772-baf36e2e0b17", space_name="s2", 
									target_uicode="s2-code-gohome-tmpltedit-2", ref_event_name="events_after_click"
								}
							}
						}
					}, 
					new System.condition_event_info()
					{ 
						id="s2-0db34511-fb3c-44fb-891b-5129eda83f03", name="快捷键：下一页", 
						conditions = new List<System.do_event_conditon>()
						{
							new System.do_event_conditon()
							{ 
								// Same four conditions as the home shortcut, keyed to
								// fastkey:page_template_next. The two handlers differ only in
								// subscriber_type and in the uicode they replay.
								id="s2-87d72369-81d6-41e8-befe-f31264d48a0e", target_cat=condition_target_cat.Subscriber, 
								subscriber_type="fastkey:page_template_next"
							}, 
							new System.do_event_conditon()
							{ 
								id="s2-909f9af4-9cf9-434a-bbfe-f04f65a3fcb3", name="快捷键模式临时是否可用", 
								target_sysvar=condition_target_sysvar.KeyValueDict, compare_type=System.comppare_type.Same, 
								target_val="1", target_sysvar_param="fast-key-inpage-disable"
							}, 
							new System.do_event_conditon()
							{ 
								id="s2-fca38c69-79b6-4e06-acfd-36e5c7c75812", name="指定页面可见", target_sysvar=condition_target_sysvar.KeyValueDict, 
								target_val="page_slt_printtmplat-edit", target_sysvar_param="curr_page_code"
							}, 
							new System.do_event_conditon()
							{ 
								id="s2-105632d2-53ed-4b31-94d7-ea7d97983a77", target_cat=condition_target_cat.CustomEle, 
								target_uicode="s2-page_slt_printtmplat-edit", target_val="true"
							}
						}, events = new List<System.do_event_info>()
						{
							new System.do_event_info()
							{ 
								// Listed ahead of the replay, as in the home shortcut. The replay
								// below targets the next image, so this shortcut shows
								// s2-page_loading and hides s2-curr_slt_printtmplt-white just as a
								// tap does.
								id="s2-3007a357-d196-4786-bf04-bdf46dc198d6", do_event=eventtype.event_ext, 
								space_name="s2", event_name="标记在执行快捷键事件，可用于防止重复性操作快捷键", 
								event_ext_name="fastkey-doing"
							}, 
							new System.do_event_info()
							{ 
								id="s2-681b7d95-f3cd-415f-8354-b7ba073691bc", do_event=eventtype.do_event_ref, 
								space_name="s2", do_event_param=new System.param_info()
								{ 
									id="s2-ce268141-bcce-4027-a5c1-c605838bc5d5", space_name="s2", 
									target_uicode="s2-img_real_1_next_tmplt-edit", ref_event_name="events_after_click"
								}
							}
						}
					}
				}, events_after_removed = new List<System.condition_event_info>()
				{
					new System.condition_event_info()
					{ 
						// Runs when the page is removed. Two hides are issued with no delay. Three
						// steps then each carry a delay of 500: a do_animation on seven photype
						// demo images, the scroll_lst_to_top event_ext, and a do_event_ref to
						// do_events_1.
						id="s2-aadd19c1-1217-43a7-95d2-073ea6e1833d", events = new List<System.do_event_info>()
						{
							new System.do_event_info()
							{ 
								// This first hide names 33 uicodes in one string: the four content
								// layers, the drawing board s2-curr_draw, 21 s2-code-itembg-cr-*
								// items and a few buttons and panels. The second hide names five
								// more. Neither hide sets is_asyn. The last step's target contains
								// a literal {photype} token, which this code passes on as written.
								id="s2-e2245c37-375d-4dc1-a1b1-66d9793666a3", do_event=eventtype.hide, 
								space_name="s2", do_event_param=new System.param_info()
								{ 
									id="s2-46964514-a005-4d5f-8188-fcbfeb53ad9f", space_name="s2", 
									target_uicode="s2-real_1_next_tmplt,s2-page_slt_color_sum,s2-curr_draw,s2-check-pen,s2-content-tmplt-32-ai-1-1,s2-content-tmplt-32-ai-1-2,s2-content-tmplt-32-ai-1-3,s2-content-tmplt-32-ai-1-4,s2-ai4-bg-btn-remake,s2-pho-1-bg-new,s2-pho-1-bg-new-3,s2-pho-1-bg-new-2,s2-code-itembg-cr-11,s2-code-itembg-cr-12,s2-code-itembg-cr-13,s2-code-itembg-cr-14,s2-code-itembg-cr-15,s2-code-itembg-cr-16,s2-code-itembg-cr-17,s2-code-itembg-cr-21,s2-code-itembg-cr-22,s2-code-itembg-cr-23,s2-code-itembg-cr-24,s2-code-itembg-cr-25,s2-code-itembg-cr-26,s2-code-itembg-cr-27,s2-code-itembg-cr-31,s2-code-itembg-cr-32,s2-code-itembg-cr-33,s2-code-itembg-cr-34,s2-code-itembg-cr-35,s2-code-itembg-cr-36,s2-code-itembg-cr-37"
								}
							}, 
							new System.do_event_info()
							{ 
								id="s2-324ab79e-645e-460d-86fa-26354ba253ed", do_event=eventtype.hide, 
								space_name="s2", do_event_param=new System.param_info()
								{ 
									id="s2-e81da4c2-c447-43e2-8fee-31f6dfccc046", space_name="s2", 
									target_uicode="s2-real_1_next_border,s2-btn-pan-hide-container,s2-page_slt_face_sum,s2-check-face,s2-loading-content"
								}
							}, 
							new System.do_event_info()
							{ 
								id="s2-3780d6d8-c71c-41e3-8cad-21b250ebfc84", do_event=eventtype.do_animation, 
								do_event_delay=500, space_name="s2", do_event_param=new System.param_info()
								{ 
									id="s2-277f4307-bf3f-438d-8e4c-77cb3fc2a5bd", space_name="s2", 
									target_uicode="s2-img-demo-1-1-1-photype,s2-img-demo-1-1-2-photype,s2-img-demo-1-1-3-photype,s2-img-demo-1-1-4-photype,s2-img-demo-1-1-5-photype,s2-img-demo-1-1-6-photype,s2-img-demo-1-1-7-photype"
								}, event_name="停止gif播放"
							}, 
							new System.do_event_info()
							{ 
								id="s2-42781447-9fc1-4de1-abda-27193379c76e", do_event=eventtype.event_ext, 
								do_event_delay=500, space_name="s2", event_name="所有列表滚动到顶部", 
								event_ext_name="scroll_lst_to_top"
							}, 
							new System.do_event_info()
							{ 
								id="s2-775d62f0-b592-45b3-9494-c1d4bccdb55e", do_event=eventtype.do_event_ref, 
								do_event_delay=500, space_name="s2", do_event_param=new System.param_info()
								{ 
									id="s2-b3c1b072-087d-4d25-a52d-60a94f520777", space_name="s2", 
									target_uicode="s2-code-itembg-border-{photype}-1", ref_event_name="do_events_1"
								}, event_name="取消全部选中的边框"
							}
						}
					}
				}
			}; 
		} 
	} 
}
