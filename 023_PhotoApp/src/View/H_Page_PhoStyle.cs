/*
 * Builds one nested object tree that describes the AI style selection page: its layout, its event
 * scripts and the shared keys those scripts read and write. Nodes refer to each other only by
 * uicode strings in event targets. Shared state passes through keyvalue keys such as
 * curr-ai-style-param-name, aistyle-slt-type and left-menu-num. On load, events_after_loaded
 * resets that state and runs the root's do_events_1. A style tap then records the style and either
 * replays the start button's click list or, for shortcut selection, only scrolls. Shortcut
 * subscriptions and a 60000 ms countdown reuse the buttons' click lists through do_event_ref.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Lib.Model;
using Lib.Trans;
using HorizontalAlignment = System.HorizontalAlignment;
using VerticalAlignment = System.VerticalAlignment;
using Stretch = System.Stretch;

namespace PhotoApp.View
{
	/// <summary>
	/// The class has no fields or state. Its one method creates new node, event and parameter
	/// objects on every call, so no two callers share the returned tree.
	/// </summary>
	public class H_Page_PhoStyle
	{
		/// <summary>
		/// Reads nothing from outside, so the result depends only on the literals below. Bracketed
		/// tokens such as [photype] or [left-menu-num] and braced tokens such as {mergepath} stay
		/// in the strings exactly as written. The same token must be spelled the same way in a
		/// node's uicode and in every event target that points at that node.
		/// </summary>
		public uiitem_base GetPage()
		{
			// The root's uicode ai1-page_slt_comic_style is the string used across this page to
			// fade, hide or test the page, including the curr_page_code and CustomEle conditions
			// of all four shortcuts. Renaming it means changing each of those copies. The root
			// starts with visible=false. The animation_local step at the end of
			// events_after_loaded is the step that carries visible_after_event=true for it.
			var pageRoot = new uiitem_base {
				id="501991bf-296b-4e37-bd3f-512bab7ccf27",
				uicode="ai1-page_slt_comic_style",
				uiname="选择AI风格",
				visible=false,
				fit_to_screen_scl=true,
				ele_childs=new List<uiitem_base> { 
					new uiitem_base {
						// The first two children are full-screen backdrops: a pure-colour mask
						// with Stretch.Fill and an image layer with UniformToFill, both using
						// fit_to_screen_scl; the image layer sets no file_path. The third child is
						// a fixed 1920×1080 canvas centred on screen, with viewbox corner and
						// align correction on. All left/top/width/height values below are in this
						// canvas's units, not screen pixels.
						id="03e22d17-89f8-429a-95ce-a2a0330eec8c",
						uicode="pure-mask-aistyle",
						layer_type=layertype.PureColor,
						stretch= Stretch.Fill,
						fit_to_screen_scl=true,
						bg_color="255,226,226,226",
					},
					new uiitem_base {
						id="a12184c3-f93b-48d4-a19c-6e479a40c281",
						uicode="ai1-ai_bg",
						layer_type=layertype.Img,
						stretch= Stretch.UniformToFill,
						fit_to_screen_scl=true,
					},
					new uiitem_base {
						id="33894855-7339-48b9-8a83-baf951de91d7",
						uicode="426daf45-2184-4c1d-b4cf-3d8c4b95f106",
						enable_viewbox_corner=true,
						horizontalAlignment=HorizontalAlignment.Center,
						verticalAlignment=VerticalAlignment.Center,
						width=1920,
						height=1080,
						enable_align_correct=true,
						ele_childs=new List<uiitem_base> { 
							new uiitem_base {
								// The category title starts hidden and holds a default text. Every
								// category switch rewrites it through text_changed aimed at
								// txt_cat_slt_title, so changing this uicode breaks both click
								// lists on the category entries. The stroke settings go in
								// ext_1..ext_3 as plain strings. The logo sits at (30,30). The
								// title image, 356 wide at left 780, is centred at x=780+178=958,
								// about the middle of 1920.
								id="9744460f-129d-4ac0-ad04-46453284e1b5",
								uicode="txt_cat_slt_title",
								uiname="分类名称",
								visible=false,
								layer_type=layertype.Text,
								horizontalAlignment=HorizontalAlignment.Left,
								clip_to_bounds=false,
								width=300,
								height=50,
								left=250,
								top=100,
								bitmap_caling_mode=bitmap_caling_mode.Fant,
								enable_click=false,
								text_color="255,155,155,155",
								text="女生",
								ext_1="stroke-color:255,255,255,255;stroke-thick:2",
								ext_2="text-split:3",
								ext_3="UC_Text_Stroke",
							},
							new uiitem_base {
								id="99b81a8c-3017-4f92-8ae9-155fcff807d8",
								uicode="f17955ed-895d-46a6-a554-5752d00a53fa",
								uiname="功能背景",
								layer_type=layertype.Img,
								stretch= Stretch.UniformToFill,
								width=1920,
								height=1080,
								file_path="solu_assets\\screen-hor\\none.png",
							},
							new uiitem_base {
								id="b32bd9f4-8806-438c-be8f-4c681cf7f558",
								uicode="img-lg-style",
								uiname="logo",
								layer_type=layertype.Img,
								width=306,
								height=63,
								left=30,
								top=30,
								bitmap_caling_mode=bitmap_caling_mode.Fant,
								file_path="solu_assets\\screen-hor\\dalmero-hor.png",
							},
							new uiitem_base {
								id="e9a8a0e2-6590-4913-96a9-ac77402b65af",
								uicode="img-title-slt-style",
								uiname="顶部title图片",
								layer_type=layertype.Img,
								width=356,
								height=128,
								left=780,
								top=40,
								bitmap_caling_mode=bitmap_caling_mode.Fant,
								file_path="solu_assets\\screen-hor\\title-style.png",
							},
							new uiitem_base {
								id="b4888e09-8067-4248-bbba-bc7a11be6601",
								uicode="code-left-menu-lst-container",
								uiname="切换按钮列表容器",
								clip_to_bounds=false,
								width=193,
								height=550,
								left=10,
								top=220,
								ele_childs=new List<uiitem_base> { 
									new uiitem_base {
										// Menu list for one photo type. The [photype] token in its
										// uicode, and in every entry, state and content group code
										// below, ties a menu to its own grid. The entry template
										// repeats once per [left-menu-num]. With entries 80 high
										// and a 105 vertical step between them, each entry is
										// followed by a 25 gap. The list is 193×550 and sits
										// inside a container at (10,220), so the menu's right edge
										// is at x=203.
										id="f9ecb30f-5a59-4445-8fc9-85b56a207109",
										uicode="code-left-menu-lst-[photype]",
										uiname="切换按钮列表",
										clip_to_bounds=false,
										width=193,
										height=550,
										ele_childs = new List<uiitem_base> { 
											new uiitem_base {
												// Each entry stacks two 193×80 states at the same
												// spot. The normal state has opacity 0.6 and carries
												// all the scripts. The selected state starts hidden
												// and has no events of its own. Selection is shown
												// by making the selected state visible on top of the
												// normal one, not by changing the normal state.
												id="dd8b5200-c5db-46a6-bf0a-571e2aec88fe",
												uicode="left-menu-stylecat-[photype]-[left-menu-num]",
												uiname="组-[left-menu-num]，项纵间距+105",
												clip_to_bounds=false,
												width=193,
												height=80,
												ele_childs=new List<uiitem_base> { 
													new uiitem_base {
														// events_after_click below is the full category
														// switch. do_events_1 further down replays only its
														// first steps plus a delayed title update. Both
														// lists use the same bracketed target tokens, such
														// as [visible-otherNormal-when-click] and
														// [left-menu-hide-code-lst-when-click]. A change to
														// a target in one list has to be made in the other
														// as well.
														id="189cfab2-ab8a-453c-9ad4-189c57074519",
														uicode="container_cat-[photype]_[left-menu-num]",
														uiname="正常状态",
														clip_to_bounds=false,
														width=193,
														height=80,
														opacity=0.6,
														events_after_click = new List<condition_event_info> { 
															new condition_event_info {
																// The switch runs in list order. It first stops
																// animations and restores state on
																// [visible-otherNormal-when-click], then hides
																// [left-menu-hide-code-lst-when-click]. Next it
																// makes this entry's selected state, its content
																// group and the other-normal token visible, and
																// fades [animation-currSlt-when-click] over 600 ms.
																// After that it writes left-menu-num and writes
																// curr-ai-style-param-name with no val, so a style
																// chosen in the previous category is dropped before
																// the new selected state and content group fade in.
																id="e5577ee8-2023-4e18-814b-4fdb7a57ff46",
																events = new List<do_event_info> { 
																	new do_event_info {
																		// The stop step is first and flagged is_asyn=false,
																		// so the hide and visible steps that follow act on
																		// targets whose running animations this step has
																		// already been told to stop and set back. Moving it
																		// later would let an earlier fade still act on those
																		// targets after they are hidden or shown.
																		id="8c891486-b357-4bbd-9f0f-f962b6581527",
																		do_event=eventtype.event_ext,
																		is_asyn=false,
																		do_event_param=new param_info {
																			id="9fcb510c-af74-4990-bbcb-a7f65f977197",
																			target_uicode="[visible-otherNormal-when-click]",
																		},
																		event_ext_name="stop_all_animation_and_backstate",
																	},
																	new do_event_info {
																		id="5a78ad85-9e55-4d5c-a93c-707d3cd225d4",
																		do_event=eventtype.hide,
																		is_asyn=false,
																		do_event_param=new param_info {
																			id="c3ec8eaa-81ee-481c-8e6a-8f7ae86d5eb9",
																			target_uicode="[left-menu-hide-code-lst-when-click]",
																		},
																	},
																	new do_event_info {
																		id="f422a479-36ea-45c1-a9f8-752d14ff0a89",
																		do_event=eventtype.visible,
																		is_asyn=false,
																		do_event_param=new param_info {
																			id="35dee59a-cfde-471d-9f75-9e20fd52e95a",
																			target_uicode="container_cat-[photype]_[left-menu-num]_slt,content_group-[photype]_[left-menu-num],[visible-otherNormal-when-click]",
																		},
																	},
																	new do_event_info {
																		id="46e3e83f-409d-450f-b523-e0715c43ea67",
																		do_event=eventtype.do_animation,
																		do_event_param=new param_info {
																			id="6424e193-2de6-4bde-9e6a-b2dc0e0692a3",
																			animation_type=ShaderEffectType.Mengpai_Transition_Fade_Show,
																			animation_dur_millsec=600,
																			visible_after_event=true,
																			target_uicode="[animation-currSlt-when-click]",
																		},
																	},
																	new do_event_info {
																		id="eca7ec88-9458-4f2e-a587-b699aaad3db2",
																		do_event=eventtype.keyvalue_changed,
																		is_asyn=false,
																		do_event_param=new param_info {
																			id="d39fdaf0-c6f4-4ff2-920e-32cb74a68d04",
																			val="[left-menu-num]",
																			key="left-menu-num",
																		},
																		event_name="每次更换分类，则清空选中的风格项",
																	},
																	new do_event_info {
																		id="c2d7ee78-cd26-4629-adfd-3265a091a03f",
																		do_event=eventtype.keyvalue_changed,
																		is_asyn=false,
																		do_event_param=new param_info {
																			id="3e70bae0-f4ee-4eff-a2ff-a37b918309bf",
																			key="curr-ai-style-param-name",
																		},
																		event_name="每次更换分类，则清空选中的风格项",
																	},
																	new do_event_info {
																		id="d8c92d4b-6d59-4a23-b98a-398d123ba8aa",
																		do_event=eventtype.do_animation,
																		do_event_param=new param_info {
																			id="483353f3-7f92-4c22-b323-081f1ceb0c29",
																			animation_type=ShaderEffectType.Mengpai_Transition_Fade_Show,
																			visible_after_event=true,
																			target_uicode="container_cat-[photype]_[left-menu-num]_slt",
																		},
																	},
																	new do_event_info {
																		id="9e97bcd0-2b0f-4adf-8990-86819f12d433",
																		do_event=eventtype.do_animation,
																		is_asyn=false,
																		do_event_param=new param_info {
																			id="cf2a3677-89a1-4795-be63-94ec0344ef52",
																			animation_type=ShaderEffectType.Mengpai_Transition_Fade_Show,
																			visible_after_event=true,
																			target_uicode="content_group-[photype]_[left-menu-num]",
																		},
																	},
																	new do_event_info {
																		id="81080a78-0792-45a4-b955-d7f18841320d",
																		do_event=eventtype.text_changed,
																		do_event_param=new param_info {
																			id="b279fd8c-1ac4-4ae6-b9c5-cbf34ec590a7",
																			target_uicode="txt_cat_slt_title",
																			val_text="[left-menu-name]",
																		},
																	},
																	new do_event_info {
																		id="54d3e236-5f90-41c0-bd3a-e5f6eec620ff",
																		do_event_delay=100,
																		events_after_done = new List<condition_event_info> { 
																			new condition_event_info {
																				// The second-screen forward is wrapped in an event
																				// that has a 100 ms delay and no action of its own,
																				// used only for its events_after_done list. That
																				// list runs only when the key enable-screen2 equals
																				// "true". It replays events_after_click on the s2-
																				// copy of this same entry, so both screens switch
																				// category together. The same delayed, gated forward
																				// appears again for the style image, back and home
																				// scripts.
																				id="9745cd2f-c1fb-4e1d-b4f9-cc6449ff94fc",
																				name="条件性执行：启用副屏 ",
																				conditions = new List<do_event_conditon> { 
																					new do_event_conditon {
																						// target_sysvar_param names the KeyValueDict key and
																						// target_val the text it is compared with. No
																						// compare_type is set here, whereas the inequality
																						// checks on this page set comppare_type.SameNot
																						// explicitly.
																						id="c08734fc-7a99-4d93-bfcd-a4365f977414",
																						target_sysvar=condition_target_sysvar.KeyValueDict,
																						target_val="true",
																						target_sysvar_param="enable-screen2",
																					},
																				},
																				events = new List<do_event_info> { 
																					new do_event_info {
																						// do_event_ref runs a named event list on another
																						// node instead of simulating a click. The target is
																						// built from the same [photype] and [left-menu-num]
																						// tokens as this entry, so the second-screen menu
																						// must use matching numbering or the forward reaches
																						// the wrong entry or none.
																						id="9d4fd125-ba29-48a9-a532-ab9ff914617b",
																						do_event=eventtype.do_event_ref,
																						do_event_param=new param_info {
																							id="531f1baa-eebe-447d-a8b9-49c8d3202f73",
																							target_uicode="s2-container_cat-[photype]_[left-menu-num]",
																							ref_event_name="events_after_click",
																						},
																					},
																				},
																			},
																		},
																	},
																},
															},
														},
														ele_childs=new List<uiitem_base> { 
															new uiitem_base {
																// The normal state's children are a background image
																// from [text-bg-img-default], a label coloured by
																// [text-color-unslt], and a top overlay with
																// right-hand corner radius 28 and a bg_color that
																// starts with 1. The label is 240 wide at left 20
																// while the entry is only 193 wide, and
																// clip_to_bounds is false, so the label box reaches
																// past the entry's right edge. The label has
																// enable_click=false.
																id="a5e3d716-8581-483b-b5f5-e34dbfc61cf1",
																uicode="img-bg-default-catitem-[photype]-[left-menu-num]",
																uiname="背景",
																layer_type=layertype.Img,
																stretch= Stretch.Fill,
																clip_to_bounds=false,
																width=193,
																height=81,
																file_path="[text-bg-img-default]",
															},
															new uiitem_base {
																id="c1b32dca-cb2d-41a4-b762-1f8ce7d25ae6",
																uicode="txt_cat-[photype]_[left-menu-num]",
																uiname="分类名称",
																layer_type=layertype.Text,
																horizontalAlignment=HorizontalAlignment.Left,
																clip_to_bounds=false,
																width=240,
																height=30,
																left=20,
																top=25,
																enable_click=false,
																text_color="[text-color-unslt]",
																text="[left-menu-name]",
																ext_1="[sign-load-or-not]",
																ext_2="text-split:2",
																ext_3="UC_Text_Split",
															},
															new uiitem_base {
																id="ab36eb56-f158-4d21-b7a7-6555ba4099b5",
																uicode="118534d7-2b75-44a9-834f-be6455de92a7",
																uiname="背景",
																layer_type=layertype.PureColor,
																stretch= Stretch.Fill,
																clip_to_bounds=false,
																width=193,
																height=81,
																corner_topRight=28,
																corner_bottomRight=28,
																bg_color="1,255,255,255",
															},
														},
														do_events_1 = new List<condition_event_info> { 
															new condition_event_info {
																// A reduced copy of the click list. It keeps the
																// stop, hide, visible and 600 ms fade steps, then
																// sets the title with do_event_delay=200. It leaves
																// out the left-menu-num and curr-ai-style-param-name
																// writes, the fades of the selected state and
																// content group, and the second-screen forward. The
																// root's do_events_1 calls a list of this name
																// through do_event_ref when the page is reset.
																id="a62eb055-aa3c-4dd1-9134-fa9fa5f3cefd",
																events = new List<do_event_info> { 
																	new do_event_info {
																		// The steps down to the 600 ms fade are copies of
																		// the click list's. If one target changes in either
																		// list, the normal-state display after a reset and
																		// after a tap will no longer agree.
																		id="3516949a-8c10-4954-a552-2dee1582f3a0",
																		do_event=eventtype.event_ext,
																		is_asyn=false,
																		do_event_param=new param_info {
																			id="5602631c-74d0-4a7e-b395-dc9e0a9099b5",
																			target_uicode="[visible-otherNormal-when-click]",
																		},
																		event_ext_name="stop_all_animation_and_backstate",
																	},
																	new do_event_info {
																		id="077099de-f70a-45fd-9c0f-d752abf246c7",
																		do_event=eventtype.hide,
																		is_asyn=false,
																		do_event_param=new param_info {
																			id="52635da2-bd8f-4d12-a519-7424bc7d2ffa",
																			target_uicode="[left-menu-hide-code-lst-when-click]",
																		},
																	},
																	new do_event_info {
																		id="3bb84d3b-c8dc-4ece-868d-ec7e2da254d7",
																		do_event=eventtype.visible,
																		is_asyn=false,
																		do_event_param=new param_info {
																			id="b0d89fb7-5856-437b-ad31-e86a52d2c692",
																			target_uicode="container_cat-[photype]_[left-menu-num]_slt,content_group-[photype]_[left-menu-num],[visible-otherNormal-when-click]",
																		},
																	},
																	new do_event_info {
																		id="1ecf2411-dc45-4f6a-a4f0-233c4f1cca37",
																		do_event=eventtype.do_animation,
																		do_event_param=new param_info {
																			id="366c01b2-1098-4af5-b664-c818c35ad89c",
																			animation_type=ShaderEffectType.Mengpai_Transition_Fade_Show,
																			animation_dur_millsec=600,
																			visible_after_event=true,
																			target_uicode="[animation-currSlt-when-click]",
																		},
																	},
																	new do_event_info {
																		id="680fd33c-68ff-4f48-b916-f0000334c80a",
																		do_event=eventtype.text_changed,
																		do_event_delay=200,
																		do_event_param=new param_info {
																			id="68feef70-b784-47ba-ba72-126959df7e1f",
																			target_uicode="txt_cat_slt_title",
																			val_text="[left-menu-name]",
																		},
																		event_name="更新标题3-页面加载时会执行，一定要稍微延迟，否则可能会被元素本身的初始化覆盖，延迟必须>50ms",
																	},
																},
															},
														},
													},
													new uiitem_base {
														id="576fd00f-45f1-4aaf-bfa5-62c3ab567f39",
														uicode="container_cat-[photype]_[left-menu-num]_slt",
														uiname="选中状态",
														visible=false,
														clip_to_bounds=false,
														width=193,
														height=80,
														ele_childs=new List<uiitem_base> { 
															new uiitem_base {
																// The selected background is 213×100 at (-10,-10),
																// which is the 193×80 entry grown by 10 on every
																// side: 193+2×10=213 and 80+2×10=100. The label
																// matches the normal one except for its colour
																// token, [text-color-slt]. The hidden overlay adds a
																// 6-thick border and corner radius 40.
																id="a6d23a3d-51ec-4de1-b625-7e2fcdccc675",
																uicode="img-bg-catitem-[photype]-[left-menu-num]",
																uiname="背景",
																layer_type=layertype.Img,
																stretch= Stretch.Fill,
																clip_to_bounds=false,
																left=-10,
																top=-10,
																width=213,
																height=100,
																file_path="[text-bg-img-slt]",
															},
															new uiitem_base {
																id="5aa242f1-d77c-4819-9a16-0384f127ac0c",
																uicode="txt_cat-[photype]_[left-menu-num]_slt",
																uiname="分类名称",
																layer_type=layertype.Text,
																horizontalAlignment=HorizontalAlignment.Left,
																clip_to_bounds=false,
																width=240,
																height=30,
																left=20,
																top=25,
																enable_click=false,
																text_color="[text-color-slt]",
																text="[left-menu-name]",
																ext_1="[sign-load-or-not]",
																ext_2="text-split:2",
																ext_3="UC_Text_Split",
															},
															new uiitem_base {
																id="a5ce9119-d3db-4c4f-9ecb-da0062be84ec",
																uicode="8fdad4be-0adf-4421-8afb-b9a7d75ef6df",
																uiname="背景",
																visible=false,
																layer_type=layertype.PureColor,
																stretch= Stretch.Fill,
																clip_to_bounds=false,
																width=193,
																height=81,
																corner_topRight=40,
																corner_bottomRight=40,
																bitmap_caling_mode=bitmap_caling_mode.Fant,
																border_thickness="6",
																border_color="255,255,255,255",
																bg_color="1,255,255,255",
															},
														},
													},
												},
											},
										},
									},
								},
							},
							new uiitem_base {
								id="af062598-b20a-470f-99af-0df19a1bffeb",
								uicode="content_group_container",
								clip_to_bounds=false,
								width=1545,
								height=910,
								left=258,
								top=170,
								ele_childs=new List<uiitem_base> { 
									new uiitem_base {
										// The content area is at (258,170) and is 1545×910. It
										// ends at x=258+1545=1803 and y=170+910=1080, so its
										// bottom edge is the canvas's bottom edge. There is one
										// content_group_container-[photype] per photo type, so
										// each type has its own set of groups.
										id="c4c7fba5-4567-4cec-ac66-1beaba38262a",
										uicode="content_group_container-[photype]",
										clip_to_bounds=false,
										width=1545,
										height=910,
										ele_childs=new List<uiitem_base> { 
											new uiitem_base {
												// One group per category, with uicode
												// content_group-[photype]_[groupno]. The category
												// click lists show and fade in
												// content_group-[photype]_[left-menu-num], so a
												// group's [groupno] has to equal its category's
												// [left-menu-num] for the right grid to appear. The
												// group is an Ext layer: ext_1 names UC_BG_List, and
												// ext_2 holds its layout as semicolon-separated
												// key:value pairs, here four items per row.
												id="cd524a55-64dc-48b2-8c4d-787b7d3488b5",
												uicode="content_group-[photype]_[groupno]",
												uiname="组-[photype]-[groupno]",
												layer_type=layertype.Ext,
												clip_to_bounds=false,
												width=1545,
												height=910,
												ext_1="UC_BG_List",
												ext_2="single-row-offset-v:-0;item-count-per-row:4;row-height-pct:0.60;item-ver-align:top;item-margin:0,5;",
												ele_childs=new List<uiitem_base> { 
													new uiitem_base {
														// Each style item is 390×620. The hidden background
														// inside is 420×650 at (-15,-25). That leaves 15
														// spare on the left and right (390+30=420) but 25
														// above and only 650-620-25=5 below. The demo image
														// is 350×580 at (20,20), which leaves 20 on all four
														// sides (390-350-20=20 and 620-580-20=20).
														id="0bb11a63-dc9c-47dc-b7bb-24d7334e3267",
														uicode="container-container-slt-[photype]-[groupno]-[itemno]",
														uiname="组-[photype]-[groupno]-[itemno]",
														clip_to_bounds=false,
														width=390,
														height=620,
														count_down_reverse=true,
														count_down_inner_margin="30,26,25,15",
														ele_childs=new List<uiitem_base> { 
															new uiitem_base {
																// This background starts hidden. Its uicode, ending
																// in -bg, is what the item's do_events_1 fades in to
																// mark the choice. The
																// [container-slt-hide-list-join] token is hidden
																// both on a new choice and in the root's reset, so
																// these backgrounds and that token's list must stay
																// in step.
																id="315440f3-a156-43cb-afed-5dd57c14c645",
																uicode="container-slt-[photype]-[groupno]-[itemno]-bg",
																uiname="旋转背景",
																visible=false,
																layer_type=layertype.Img,
																width=420,
																height=650,
																left=-15,
																top=-25,
																file_path="solu_assets\\screen-hor\\img-bg-item-2.png",
															},
															new uiitem_base {
																id="b785ca85-3797-4357-a255-3c0fc0e40b80",
																uicode="img-demo-[photype]-[groupno]-[itemno]",
																uiname="示例图",
																layer_type=layertype.Img,
																width=350,
																height=580,
																left=20,
																top=20,
																bitmap_caling_mode=bitmap_caling_mode.Fant,
																count_down_reverse=true,
																count_down_inner_margin="30,26,25,15",
																file_path="[demo-img-file-path]",
																events_after_click = new List<condition_event_info> { 
																	new condition_event_info {
																		// The demo-image click runs in order: turn off
																		// clicks on itself, queue them back on after 500 ms,
																		// set aistyle-slt-type to "click", copy
																		// [demo-img-file-path] into curr-demo-img-file-path,
																		// then run its own do_events_1. Setting
																		// aistyle-slt-type before that do_event_ref decides
																		// which branch do_events_1 takes. Moving the write
																		// later would let a "fastkey" value left by the
																		// change-style shortcut stop the jump to the start
																		// chain.
																		id="dbd23728-7662-4806-affb-fd06b2a90700",
																		events = new List<do_event_info> { 
																			new do_event_info {
																				// The disable step is flagged is_asyn=false, and the
																				// enable step carries do_event_delay=500. Together
																				// they bracket the whole click chain. The fourth
																				// step, the curr-demo-img-file-path write, is the
																				// only event in this list without an id.
																				id="0dcba49a-4499-4e35-b5d1-bf7b19c240dc",
																				do_event=eventtype.enable_click_false,
																				is_asyn=false,
																				do_event_param=new param_info {
																					id="f34d9430-b60a-42cc-98ca-fb8801b9fba9",
																					target_uicode="img-demo-[photype]-[groupno]-[itemno]",
																				},
																				event_name="禁止点击多次",
																			},
																			new do_event_info {
																				id="2ef1d4f7-ce0f-496e-b661-33cc7205ba0d",
																				do_event=eventtype.enable_click_true,
																				do_event_delay=500,
																				do_event_param=new param_info {
																					id="31398295-5cb3-47af-953b-bc4f4e66d22b",
																					target_uicode="img-demo-[photype]-[groupno]-[itemno]",
																				},
																			},
																			new do_event_info {
																				id="5ea096f6-7f98-4660-bda1-71cc6ac68beb",
																				do_event=eventtype.keyvalue_changed,
																				is_asyn=false,
																				do_event_param=new param_info {
																					id="c397a5f3-d8c1-48a7-a952-0cf0c8c1249c",
																					val="click",
																					key="aistyle-slt-type",
																				},
																				event_name="重置选中操作类型",
																			},
																			new do_event_info {
																				do_event=eventtype.keyvalue_changed,
																				is_asyn=false,
																				do_event_param=new param_info {
																					val="[demo-img-file-path]",
																					key="curr-demo-img-file-path",
																				},
																				event_name="重置选中操作类型",
																			},
																			new do_event_info {
																				id="1b368d8e-5d58-4969-bcb7-ff30875d2ebd",
																				do_event=eventtype.do_event_ref,
																				is_asyn=false,
																				do_event_param=new param_info {
																					id="0900f053-186c-4960-aaf1-f5e2beba7eb3",
																					target_uicode="img-demo-[photype]-[groupno]-[itemno]",
																					ref_event_name="do_events_1",
																				},
																				event_name="重置选中操作类型",
																			},
																			new do_event_info {
																				id="5ee69090-287e-4c2e-88f1-df7341b05756",
																				do_event_delay=100,
																				events_after_done = new List<condition_event_info> { 
																					new condition_event_info {
																						// After 100 ms, and only when enable-screen2 equals
																						// "true", the second screen's s2-slt-style-img gets
																						// the same [demo-img-file-path]. The second-screen
																						// preview therefore follows every main-screen tap.
																						id="78e31baf-fbce-4931-ac4b-8e33eb3e776f",
																						name="条件性执行：启用副屏 ",
																						conditions = new List<do_event_conditon> { 
																							new do_event_conditon {
																								id="2e2e78a4-3d94-4ee8-8059-1a4e626a470f",
																								target_sysvar=condition_target_sysvar.KeyValueDict,
																								target_val="true",
																								target_sysvar_param="enable-screen2",
																							},
																						},
																						events = new List<do_event_info> { 
																							new do_event_info {
																								// Unlike the category forward, this step sets an
																								// image path directly with img_path_changed instead
																								// of replaying an s2- click list. A second-screen
																								// item therefore does not run its own selection
																								// here.
																								id="d14e8124-9ce7-4d61-afa2-36462ee450ad",
																								do_event=eventtype.img_path_changed,
																								do_event_param=new param_info {
																									id="0825603e-9fc4-44c0-92d8-89483139575a",
																									target_uicode="s2-slt-style-img",
																									val_img_path="[demo-img-file-path]",
																								},
																							},
																						},
																					},
																				},
																			},
																		},
																	},
																},
																do_events_1 = new List<condition_event_info> { 
																	new condition_event_info {
																		// The selection script for one item. It hides every
																		// code in [container-slt-hide-list-join], fades in
																		// this item's -bg background, and writes [stylecode]
																		// to curr-ai-style-param-name. The start button's
																		// slt-one-aistyle step reads that key back as
																		// {key:curr-ai-style-param-name}. The keyvalue param
																		// id is itself templated with [photype], [groupno]
																		// and [itemno], so it differs per item.
																		id="6d46bef6-ecfd-4eab-be17-1acde4324f44",
																		events = new List<do_event_info> { 
																			new do_event_info {
																				// The hide runs before this item's own background
																				// fades in. The new selection is shown only after
																				// the single-selection list has been cleared. In
																				// reverse order, a hide list that covered this item
																				// would undo the fade.
																				id="e0718ebe-b8e0-478e-8858-36a7fd5fb418",
																				do_event=eventtype.hide,
																				is_asyn=false,
																				do_event_param=new param_info {
																					id="c83f709a-65d8-439b-8a36-981096822e19",
																					target_uicode="[container-slt-hide-list-join]",
																				},
																				event_name="单选模式，取消其他所有已选中项",
																			},
																			new do_event_info {
																				id="885f8e5f-2be4-43d7-be3a-4674fd402c9a",
																				do_event=eventtype.do_animation,
																				do_event_param=new param_info {
																					id="94e7c175-f3d0-4b9f-949c-e7518e3cc300",
																					animation_type=ShaderEffectType.Mengpai_Transition_Fade_Show,
																					visible_after_event=true,
																					target_uicode="container-slt-[photype]-[groupno]-[itemno]-bg",
																				},
																			},
																			new do_event_info {
																				id="2e996290-8520-4f11-bdb1-46885bde3cbd",
																				do_event=eventtype.keyvalue_changed,
																				do_event_param=new param_info {
																					id="p-ai-style-slt-[photype]-[groupno]-[itemno]",
																					name="它的值在软件加载时从服务器读取后按照约定进行设置",
																					val="[stylecode]",
																					key="curr-ai-style-param-name",
																				},
																			},
																			new do_event_info {
																				id="2b8d9285-bc24-448a-bf54-4d9aef83bc1e",
																				events_after_done = new List<condition_event_info> { 
																					new condition_event_info {
																						// Two branches test the same key, aistyle-slt-type,
																						// against the same value, "fastkey": the first with
																						// comppare_type.SameNot and the second with no
																						// compare_type. For a tap, which writes "click", the
																						// first branch replays the start button's click list
																						// after 100 ms and scrolls lists to top after 1000
																						// ms. For "fastkey", only the second branch runs and
																						// scrolls the item into view, so no generation
																						// starts until the confirm shortcut is used.
																						id="240ba27e-bc3e-41c0-8f02-9e7d50873a89",
																						name="条件性执行：直接点击选中  直接跳转到下一个页面 ",
																						conditions = new List<do_event_conditon> { 
																							new do_event_conditon {
																								// SameNot makes this branch match any value other
																								// than "fastkey", not only "click".
																								id="d6035304-b6cf-440f-99e4-2e4e25275a0f",
																								target_sysvar=condition_target_sysvar.KeyValueDict,
																								compare_type=comppare_type.SameNot,
																								target_val="fastkey",
																								target_sysvar_param="aistyle-slt-type",
																							},
																						},
																						events = new List<do_event_info> { 
																							new do_event_info {
																								// ai1-wait_pho_make is the start button and has
																								// visible=false. This step runs its
																								// events_after_click list by name through
																								// do_event_ref, with a 100 ms delay, instead of
																								// waiting for a tap on it.
																								id="ecf1b066-d765-4596-8400-a534f97f2e03",
																								do_event=eventtype.do_event_ref,
																								do_event_delay=100,
																								do_event_param=new param_info {
																									id="f0c2f22b-1968-4a06-a5b1-64618aa73157",
																									target_uicode="ai1-wait_pho_make",
																									ref_event_name="events_after_click",
																								},
																								event_name="直接选中点击的风格01",
																							},
																							new do_event_info {
																								id="00845b90-fa93-4acc-b85f-4a8c8fd87639",
																								do_event=eventtype.event_ext,
																								do_event_delay=1000,
																								event_name="所有列表滚动到顶部",
																								event_ext_name="scroll_lst_to_top",
																							},
																						},
																					},
																					new condition_event_info {
																						id="840b702f-eedb-4685-8ea8-b97682996106",
																						name="条件性执行：快捷键选中 不跳转到下一个页面 ",
																						conditions = new List<do_event_conditon> { 
																							new do_event_conditon {
																								// Matches the exact value "fastkey", which the
																								// change-style shortcut writes just before it calls
																								// style-fastkey-slt-next.
																								id="13e6e06a-3dc3-47b4-b421-b60a29b62ee5",
																								target_sysvar=condition_target_sysvar.KeyValueDict,
																								target_val="fastkey",
																								target_sysvar_param="aistyle-slt-type",
																							},
																						},
																						events = new List<do_event_info> { 
																							new do_event_info {
																								// scroll_target_to_view is given no do_event_param
																								// here, so nothing in this list names the element to
																								// scroll to.
																								id="81b1caae-8853-453e-8d8d-7bef959295f0",
																								do_event=eventtype.event_ext,
																								event_name="滚动到目标",
																								event_ext_name="scroll_target_to_view",
																							},
																						},
																					},
																				},
																			},
																		},
																	},
																},
															},
														},
													},
												},
											},
										},
									},
								},
							},
							new uiitem_base {
								id="ed5a3206-daeb-4543-868f-404a3a6eeddf",
								uicode="ai1-page_to_print-aistyle-close",
								uiname="关闭",
								layer_type=layertype.PureColor,
								width=55,
								height=55,
								left=649,
								top=9,
								bg_color="1,255,0,0",
								events_after_click = new List<condition_event_info> { 
									new condition_event_info {
										// The close script runs list_refresh and
										// curr-page-code-change, then fades this page with
										// visible_after_event=false and animation_viewold_code
										// page-default. The explicit hide of the page runs only in
										// that animation's events_after_done. The countdown
										// timeout replays this same list, so any change here also
										// changes what happens at timeout. The control is a 55×55
										// colour block at (649,9) with no image.
										id="2cc3442e-0006-4b6d-a2e0-042c5a7f4ad1",
										events = new List<do_event_info> { 
											new do_event_info {
												// Close and back both emit curr-page-code-change.
												// Home does not, and the start button emits it only
												// inside its pay branch.
												id="14427d38-26a2-43eb-9dad-b9abb3f7cae6",
												do_event=eventtype.list_refresh,
											},
											new do_event_info {
												id="e1dbf715-9716-424c-80c7-e616daa2c103",
												do_event=eventtype.event_ext,
												event_ext_name="curr-page-code-change",
											},
											new do_event_info {
												id="b746ab78-1fc5-478f-bb61-c5f7e6c39054",
												do_event=eventtype.do_animation,
												do_event_param=new param_info {
													id="33202eea-bcf0-495d-967f-779188e328a3",
													animation_type=ShaderEffectType.Mengpai_Transition_Fade_Show,
													visible_after_event=false,
													target_uicode="ai1-page_slt_comic_style",
													animation_viewold_code="page-default",
												},
												events_after_done = new List<condition_event_info> { 
													new condition_event_info {
														// The hide waits for the fade to finish. Back and
														// home end with the same fade-then-hide pair but set
														// animation_dur_millsec=801, while this fade leaves
														// the duration unset.
														id="eca6a0a5-9ea0-4f20-8d81-c957823c7f9b",
														events = new List<do_event_info> { 
															new do_event_info {
																id="b14b1c5c-ce60-49e2-8058-05f86bf4d568",
																do_event=eventtype.hide,
																do_event_param=new param_info {
																	id="85544ec1-8c15-4ba8-b008-3843d7d0fb3a",
																	target_uicode="ai1-page_slt_comic_style",
																},
															},
														},
													},
												},
											},
										},
									},
								},
							},
							new uiitem_base {
								id="4844e640-64d1-4c7b-9fa7-de44be96737f",
								uicode="ai1-wait_pho_make",
								uiname="开始生成",
								visible=false,
								layer_type=layertype.Img,
								width=266,
								height=70,
								left=-60,
								top=894,
								effect_name="DropShadowEffect;255,255,255,255;20;60;5;0.8",
								bitmap_caling_mode=bitmap_caling_mode.Fant,
								enable_btnstyle=true,
								file_path="solu_assets\\screen-hor\\stp-next.png",
								bg_color="1,0,0,0",
								events_after_click = new List<condition_event_info> { 
									new condition_event_info {
										// The start chain, in order: list_refresh; new_groupno;
										// slt-one-aistyle with the chosen style key; a pay branch
										// gated on curr_pay_by_ui; then, 1000 ms later, three
										// reset_operate steps. Two places reach it through
										// do_event_ref with a 100 ms delay: an item's tap branch
										// and the confirm shortcut.
										id="072fd2c8-0f69-45b2-8c59-e86137b35970",
										events = new List<do_event_info> { 
											new do_event_info {
												// The new_groupno val is a comma list of seven path
												// templates. In order they are {mergepath},
												// {mergepath_small}, {qrpath}, and four files under
												// {cache-dir-name}\ai named AI_{mergename}_1.jpg
												// through AI_{mergename}_4.jpg. All seven share one
												// {mergename}, so the list must keep matching the
												// naming used elsewhere. Both this step and
												// slt-one-aistyle are flagged is_asyn=false.
												id="793e566e-985a-4faa-8b71-bdbd351259c5",
												do_event=eventtype.list_refresh,
											},
											new do_event_info {
												id="3ab92f18-272e-4e24-b979-d41417f20b7f",
												do_event=eventtype.new_groupno,
												is_asyn=false,
												do_event_param=new param_info {
													id="3775d7d2-1eba-402e-98dd-624ed5b16e26",
													val="{mergepath},{mergepath_small},{qrpath},{cache-dir-name}\\ai\\AI_{mergename}_1.jpg,{cache-dir-name}\\ai\\AI_{mergename}_2.jpg,{cache-dir-name}\\ai\\AI_{mergename}_3.jpg,{cache-dir-name}\\ai\\AI_{mergename}_4.jpg",
												},
												event_name="生成新的组号，注意文件格式与方案内其他地方定义一致",
											},
											new do_event_info {
												id="4438928d-d07d-40ab-9623-195762b551d2",
												do_event=eventtype.event_ext,
												is_asyn=false,
												do_event_param=new param_info {
													id="8324bb57-4c8d-49f0-b4fe-4d91cbee7b6c",
													key="{key:curr-ai-style-param-name}",
												},
												event_ext_name="slt-one-aistyle",
											},
											new do_event_info {
												id="d5be6a1a-1672-4679-9be3-4932eb985b93",
												events_after_done = new List<condition_event_info> { 
													new condition_event_info {
														// The pay branch runs only when curr_pay_by_ui
														// equals "true". Its steps are the blocking check
														// stop-to-check-common, then add_page page-pay, then
														// curr-page-code-change. With any other value none
														// of these run, and the chain goes straight on to
														// the delayed resets.
														id="38f2fc54-a325-44fa-987c-f5ac9feff7cb",
														conditions = new List<do_event_conditon> { 
															new do_event_conditon {
																id="53f45f5e-18a9-4d3f-a0f6-53f7ca6ebd2c",
																target_sysvar=condition_target_sysvar.KeyValueDict,
																target_val="true",
																target_sysvar_param="curr_pay_by_ui",
															},
														},
														events = new List<do_event_info> { 
															new do_event_info {
																// This step's id is the readable
																// ev-confirm-before-pay rather than a GUID. It
																// passes val do-not-continue-if-not-success and
																// val_text before-pay, and it is placed before
																// add_page so that page-pay is added only after the
																// check step.
																id="ev-confirm-before-pay",
																do_event=eventtype.event_ext,
																is_asyn=false,
																do_event_param=new param_info {
																	val="do-not-continue-if-not-success",
																	val_text="before-pay",
																},
																event_name="阻塞执行：当接收到指定的信号，才继续执行该事件的后续事件，do-not-continue-if-not-success 如果当前未完成确认，则放弃后续事件的执行",
																event_ext_name="stop-to-check-common",
															},
															new do_event_info {
																id="d0d079e8-d09c-4dfb-802b-65ae24f3e87c",
																do_event=eventtype.add_page,
																do_event_param=new param_info {
																	id="1beaa2bb-e973-4421-ae8a-a1639842229a",
																	target_uicode="page-pay",
																},
															},
															new do_event_info {
																id="be2e840f-b550-410e-b4c3-e6d74e5eb901",
																do_event=eventtype.event_ext,
																event_ext_name="curr-page-code-change",
															},
														},
													},
												},
											},
											new do_event_info {
												id="2e53ad91-ba37-444d-a8e3-d892fd943f98",
												do_event_delay=1000,
												event_name="重置操作状态，为模板页面，提前做准备",
												events_after_done = new List<condition_event_info> { 
													new condition_event_info {
														// The reset block sits 1000 ms after the previous
														// step. Inside it, reset_operate runs three times:
														// with no target and no delay, on curr_draw with
														// do_event_delay=100, and on
														// curr_slt_printtmplt_dynamic_eles with
														// do_event_delay=200.
														id="e26acf04-0b48-49e5-abc0-b78cb4ef21bd",
														events = new List<do_event_info> { 
															new do_event_info {
																id="f4f35233-71b3-4a4b-a82b-8c962e9085f4",
																do_event=eventtype.reset_operate,
																event_name="重置操作状态，为模板页面，提前做准备",
															},
															new do_event_info {
																id="7ba173ef-ffcc-4f96-9dcc-3fec0feea09f",
																do_event=eventtype.reset_operate,
																do_event_delay=100,
																do_event_param=new param_info {
																	id="8470273f-087a-4e01-94ae-0f093cb90538",
																	target_uicode="curr_draw",
																},
																event_name="重置操作状态，为模板页面，提前做准备",
															},
															new do_event_info {
																id="85f8e977-7077-404b-a82d-5d7feba5343d",
																do_event=eventtype.reset_operate,
																do_event_delay=200,
																do_event_param=new param_info {
																	id="1eeb6223-9dc3-4d1f-8234-d440a33962b9",
																	target_uicode="curr_slt_printtmplt_dynamic_eles",
																},
																event_name="重置操作状态，为模板页面，提前做准备",
															},
														},
													},
												},
											},
										},
									},
								},
							},
							new uiitem_base {
								id="f107ec82-8d93-4c4a-918d-43d42d8e6cdb",
								uicode="page-counter-sltstyle",
								uiname="倒计时",
								layer_type=layertype.PageCountDownPath,
								stretch= Stretch.UniformToFill,
								width=76,
								height=16,
								left=1758,
								top=96,
								count_down_during_millsec=60000,
								text_color="255,255,255,255",
								text="0:M1.72972,1.68115 Q1.82857,0.964467 2.38462,0.482558 Q2.94067,0.000650406 3.65735,0.000650406 L16.0387,0.000650406 L14.3088,12.382 Q14.1852,13.0987 13.6415,13.5806 Q13.0978,14.0625 12.3811,14.0625 L0,14.0625 L1.72972,1.68115 Z M6.35109,2.3237 L5.01658,11.7147 L9.68738,11.7147 L11.0219,2.3237 L6.35109,2.3237 Z;1:M5.06652 14.3086L0.371009 14.3086L1.92794 3.23705L0.000310659 3.50889L0.371009 0.938716L7.0683 -0.000389099L5.06652 14.3086Z;2:M10.8183 2.34713L6.0981 2.34713L5.87568 4.22534L1.18017 4.22534L1.77329 -0.00062561L15.8351 -0.00062561L14.6489 8.45131L4.7883 8.45131L4.34346 11.7382L13.2649 11.7382L14.3276 10.7991L13.8581 14.0859L1.47673 14.0859Q0.760042 14.0859 0.339917 13.604Q-0.0802079 13.1221 0.018645 12.4054L0.908322 6.10355L10.2746 6.10355L10.8183 2.34713Z;3:M10.2561 7.95832L1.80413 7.95832L2.1254 5.61056L10.5773 5.61056L11.0469 2.3237L1.65585 2.3237L1.97712 0.000650406L16.0637 0.000650406L14.309 12.382Q14.2102 13.0987 13.6541 13.5806Q13.0981 14.0625 12.4061 14.0625L6.20931e-05 14.0625L0.346047 11.7147L9.71237 11.7147L10.2561 7.95832Z;4:M2.27335 0.000650406L7.66083 0.000650406L5.09066 8.89742L8.74822 8.89742L9.88503 0.91504L9.06949 0.000650406L14.7041 0.000650406L13.4437 8.89742L15.3219 8.89742L15.0007 11.2452L13.1225 11.2452L12.727 14.0625L8.03153 14.0625L8.42694 11.2452L-0.000270963 11.2452L0.321001 8.89742L2.81704 0.593768L2.27335 0.000650406Z;5:M9.68738 11.664L10.3052 7.43799L0.914181 7.43799L1.85328 0.839545L1.03775 -0.000704765L16.0387 -0.000704765L15.7174 2.27291L6.35109 2.27291L5.93097 5.09023L15.322 5.09023L14.4076 11.664L14.3088 12.3312Q14.1852 13.0479 13.6415 13.5298Q13.0978 14.0117 12.3811 14.0117L-0.000208735 14.0117L0.44463 10.7248L1.26017 11.664L9.68738 11.664Z;6:M15.5138 2.3237L6.14753 2.3237L5.77683 4.91859L15.1431 4.91859L13.8828 14.0625L1.47673 14.0625Q0.760042 14.0625 0.339917 13.5806Q-0.0802079 13.0987 0.018645 12.382L1.77329 0.000650406L15.8351 0.000650406L15.5138 2.3237ZM5.45556 7.26635L4.81301 11.7147L9.50853 11.7147L10.1264 7.26635L5.45556 7.26635Z;7:M14.0863 2.34713L7.26542 14.0859L2.59462 14.0859L9.31662 2.34713L-0.000270963 2.34713L0.345714 -0.00062561L14.4075 -0.00062561L14.0863 2.34713Z;8:M1.72972 1.70459Q1.85328 0.987905 2.40933 0.493639Q2.96538 -0.00062561 3.65735 -0.00062561L16.0634 -0.00062561L14.3088 12.4054Q14.2099 13.1221 13.6539 13.604Q13.0978 14.0859 12.3811 14.0859L-0.000208735 14.0859L1.72972 1.70459ZM6.35109 2.34713L5.88154 5.634L10.5771 5.634L11.0466 2.34713L6.35109 2.34713ZM5.56027 7.98176L5.01658 11.7382L9.7121 11.7382L10.2558 7.98176L5.56027 7.98176Z;9:M10.108 8.89742L0.741646 8.89742L1.97731 0.000650406L16.0639 0.000650406L14.3092 12.382Q14.2104 13.0987 13.6543 13.5806Q13.0983 14.0625 12.4063 14.0625L0.000248373 14.0625L0.370947 11.7147L9.71255 11.7147L10.108 8.89742ZM6.35155 2.3237L5.73372 6.54966L10.454 6.54966L11.0471 2.3237L6.35155 2.3237Z;s:M7.36479 8.05721L7.58721 6.40142L0.4698 6.40142L1.43362 0.000686646L12.8017 0.000686646L12.3322 3.06513L8.22976 3.06513L8.3039 2.37316L5.46187 2.37316L5.21474 4.02895L12.1097 4.02895L11.6155 8.77389Q11.4425 9.49058 10.8246 9.96013Q10.2068 10.4297 9.49013 10.4297L0.000248373 10.4297L0.4698 7.1181L1.18648 8.05721L7.36479 8.05721Z;",
								ext_1="16",
								ext_2="2",
								ext_3="80",
								events_after_pagetimeout = new List<condition_event_info> { 
									new condition_event_info {
										// On timeout of the 60000 ms countdown, which
										// events_after_loaded starts, one do_event_ref replays
										// events_after_click on both the close button and
										// s2-ai1-page_to_print-aistyle-close. Unlike the other
										// second-screen forwards there is no enable-screen2 check.
										// The counter's text is a semicolon-separated list of
										// key:path entries read by the PageCountDownPath layer,
										// and ext_1..ext_3 hold bare numbers.
										id="f368544b-62cd-4aa2-aeb1-593d81b8648e",
										events = new List<do_event_info> { 
											new do_event_info {
												id="2b7d0399-e195-4e44-8170-5942afde35cf",
												do_event=eventtype.do_event_ref,
												do_event_param=new param_info {
													id="c6327a86-3bf1-4ad8-ba46-502446cfe2d3",
													target_uicode="ai1-page_to_print-aistyle-close,s2-ai1-page_to_print-aistyle-close",
													ref_event_name="events_after_click",
												},
											},
										},
									},
								},
							},
							new uiitem_base {
								id="a9a6e42d-d0d0-48ce-97fb-d7f441e1bbb4",
								uicode="code-back-sltstyle",
								uiname="返回上一个页面",
								layer_type=layertype.Img,
								width=76,
								height=76,
								left=1236,
								top=70,
								enable_btnstyle=true,
								file_path="solu_assets\\screen-hor\\back.png",
								events_after_click = new List<condition_event_info> { 
									new condition_event_info {
										// The back script runs in order: curr-page-code-change;
										// the photo-type page's do_events_1 after 200 ms;
										// list_refresh; start of page-counter-photype; disabling
										// the event id-ev-removepage-after-stylesltshown; a branch
										// on cat-page-disable; an 801 ms fade-out of this page
										// after 200 ms, followed by a hide; a list scroll at 1000
										// ms; and the 100 ms second-screen forward.
										id="af55a61a-2090-483d-9a12-1477b838ae56",
										events = new List<do_event_info> { 
											new do_event_info {
												// The disable step, flagged is_asyn=false, matters
												// when back is pressed less than 1000 ms after load.
												// events_after_loaded queues a hide of
												// ai1-page_slt_pho_type under that event id with a
												// 1000 ms delay. If that hide were still enabled it
												// could hide the very page back has just shown.
												id="2e05f89e-ec1a-4f97-9119-fd13c9d970a3",
												do_event=eventtype.event_ext,
												event_ext_name="curr-page-code-change",
											},
											new do_event_info {
												id="80f84b83-6e04-43c6-8b80-80b4b211f41c",
												do_event=eventtype.do_event_ref,
												do_event_delay=200,
												do_event_param=new param_info {
													id="08130539-5576-4600-9812-6bde50654052",
													target_uicode="ai1-page_slt_pho_type",
													ref_event_name="do_events_1",
												},
												event_name="初始化拍照类型",
											},
											new do_event_info {
												id="deaf74a9-de2f-4fc5-b59c-a0d2d9c33153",
												do_event=eventtype.list_refresh,
											},
											new do_event_info {
												id="a16aa9f6-c5ba-4edd-999a-136c73353044",
												do_event=eventtype.pagecountdown_start,
												do_event_param=new param_info {
													id="469200f7-58e6-48fa-83f9-ed4e4654d2ed",
													target_uicode="page-counter-photype",
												},
											},
											new do_event_info {
												id="e624ebb7-61b0-4820-b911-6bba2db3f67e",
												do_event=eventtype.disable_do_event,
												is_asyn=false,
												do_event_param=new param_info {
													id="f4e84134-bb25-4844-851c-6cea4ce2be63",
													val_text="false",
													val_uicode="id-ev-removepage-after-stylesltshown",
													val="enable",
												},
												event_name="禁用上一个页面的动画后事件， 防止被动画后事隐藏上一个页面",
											},
											new do_event_info {
												id="05c3c7ff-bee6-4e1a-a39c-602f539b8223",
												events_after_done = new List<condition_event_info> { 
													new condition_event_info {
														// When cat-page-disable equals "true", back goes
														// home: it publishes val home and makes page-default
														// visible, skipping the photo-type page. When it
														// equals "false", back shows ai1-page_slt_pho_type
														// and starts media_play on its demo images. If
														// neither value matches, no page is made visible
														// here, yet this page still fades out below.
														id="bd1dbfbb-f427-42ce-95e9-f8fd31e27e9a",
														name="条件性执行：当只有一个分类的时候",
														conditions = new List<do_event_conditon> { 
															new do_event_conditon {
																id="6da4a66e-133f-4742-a1be-1b05553c02a8",
																target_sysvar=condition_target_sysvar.KeyValueDict,
																target_val="true",
																target_sysvar_param="cat-page-disable",
															},
														},
														events = new List<do_event_info> { 
															new do_event_info {
																id="b563955a-7247-4caa-a146-807cb7fc8d7e",
																do_event=eventtype.publish_subscriber,
																do_event_param=new param_info {
																	id="79a297e7-08ee-4f49-9914-feeda7d28e77",
																	val="home",
																},
															},
															new do_event_info {
																id="a6bc07b1-9b39-4a32-9968-ca3bfbaf300c",
																do_event=eventtype.visible,
																is_asyn=false,
																do_event_param=new param_info {
																	id="8dbd529b-6923-4067-83ed-6d04fa82dc45",
																	target_uicode="page-default",
																},
															},
														},
													},
													new condition_event_info {
														id="99d35af8-fe23-4354-bbc5-3eb23e09a0d4",
														name="条件性执行：当有多个分类的时候",
														conditions = new List<do_event_conditon> { 
															new do_event_conditon {
																id="c4417624-298e-4544-ba6c-9bbe42575feb",
																target_sysvar=condition_target_sysvar.KeyValueDict,
																target_val="false",
																target_sysvar_param="cat-page-disable",
															},
														},
														events = new List<do_event_info> { 
															new do_event_info {
																// The media_play list names seven fixed codes,
																// img-demo-1-1-1-photype through
																// img-demo-1-1-7-photype, on the photo-type page.
																id="6e6099b1-11e7-4c4e-aa47-f61e67f97cb0",
																do_event=eventtype.visible,
																is_asyn=false,
																do_event_param=new param_info {
																	id="c10ae2f3-5bc7-474c-bb18-3655a3928a4d",
																	target_uicode="ai1-page_slt_pho_type",
																},
																event_name="显示上一个页面",
															},
															new do_event_info {
																id="d3042f9f-bfb2-4729-b1d1-60908cefc78a",
																do_event=eventtype.media_play,
																do_event_param=new param_info {
																	id="c3a891bd-b9e9-4641-a857-e6280eef283e",
																	target_uicode="img-demo-1-1-1-photype,img-demo-1-1-2-photype,img-demo-1-1-3-photype,img-demo-1-1-4-photype,img-demo-1-1-5-photype,img-demo-1-1-6-photype,img-demo-1-1-7-photype",
																},
																event_name="启动gif播放",
															},
														},
													},
												},
											},
											new do_event_info {
												id="83f14238-6ef1-40e3-b8a9-d0bc143bddc7",
												do_event=eventtype.do_animation,
												do_event_delay=200,
												do_event_param=new param_info {
													id="92c71509-9260-4bb0-89a3-a5366ff6a62d",
													animation_type=ShaderEffectType.Mengpai_Transition_Fade_Show,
													animation_dur_millsec=801,
													visible_after_event=false,
													target_uicode="ai1-page_slt_comic_style",
												},
												events_after_done = new List<condition_event_info> { 
													new condition_event_info {
														// The fade uses 801 ms and
														// visible_after_event=false. The hide in
														// events_after_done runs only after it ends, and the
														// home script uses the same pair.
														id="82ad8262-fd4f-46dc-a236-b51326445709",
														events = new List<do_event_info> { 
															new do_event_info {
																id="30d2d156-1174-4908-ae54-4e5b03e37afd",
																do_event=eventtype.hide,
																do_event_param=new param_info {
																	id="da022644-1aa7-491d-be0e-7bfd03cd9494",
																	target_uicode="ai1-page_slt_comic_style",
																},
															},
														},
													},
												},
											},
											new do_event_info {
												id="80ecc449-a244-497f-9d89-ebfd5986b563",
												do_event=eventtype.event_ext,
												do_event_delay=1000,
												event_name="所有列表滚动到顶部",
												event_ext_name="scroll_lst_to_top",
											},
											new do_event_info {
												id="61caf4ea-f301-41a8-afaa-4440e7f4c710",
												do_event_delay=100,
												events_after_done = new List<condition_event_info> { 
													new condition_event_info {
														// After 100 ms, and only with enable-screen2 equal
														// to "true", the script replays
														// s2-code-back-sltstyle's click list, so the second
														// screen runs its own full back script as well.
														id="e0b6b4fe-e4be-44c5-a9c0-aecc5adbb6bb",
														name="条件性执行：启用副屏 ",
														conditions = new List<do_event_conditon> { 
															new do_event_conditon {
																id="01d88784-5744-417e-b76c-27821213a080",
																target_sysvar=condition_target_sysvar.KeyValueDict,
																target_val="true",
																target_sysvar_param="enable-screen2",
															},
														},
														events = new List<do_event_info> { 
															new do_event_info {
																id="534dc53c-17f8-45e1-b474-cc8527b25395",
																do_event=eventtype.do_event_ref,
																do_event_param=new param_info {
																	id="61ef6608-8a6e-49cd-bb78-f354484d98d3",
																	target_uicode="s2-code-back-sltstyle",
																	ref_event_name="events_after_click",
																},
															},
														},
													},
												},
											},
										},
									},
								},
							},
							new uiitem_base {
								id="ec97bd91-cb3b-458b-8064-86331bf7f05c",
								uicode="code-gohome-sltstyle",
								uiname="返回主页",
								layer_type=layertype.Img,
								width=76,
								height=76,
								left=604,
								top=70,
								enable_btnstyle=true,
								file_path="solu_assets\\screen-hor\\home.png",
								events_after_click = new List<condition_event_info> { 
									new condition_event_info {
										// The home script publishes val home, runs list_refresh,
										// and makes page-default visible at once. After 200 ms it
										// fades this page out over 801 ms and then hides it, and
										// it forwards to s2-code-gohome-sltstyle after 100 ms.
										// Unlike back, it sends no curr-page-code-change, starts
										// no countdown, and does not disable the delayed hide of
										// the photo-type page queued at load. The home shortcut
										// replays this list.
										id="0d1a796e-6a4b-4ec2-b3f4-49d81f460caf",
										events = new List<do_event_info> { 
											new do_event_info {
												id="edebd825-a991-4612-8e77-09bc78304792",
												do_event=eventtype.publish_subscriber,
												do_event_param=new param_info {
													id="97817d21-096f-46af-89da-794adcc98b7a",
													val="home",
												},
											},
											new do_event_info {
												id="3c400884-d5af-4209-b404-de0e506d5fd4",
												do_event=eventtype.list_refresh,
											},
											new do_event_info {
												id="382a979d-bfd4-4151-aa8f-81ceabfc39d4",
												do_event=eventtype.visible,
												is_asyn=false,
												do_event_param=new param_info {
													id="15b48288-2dcc-49aa-b351-6c58a1e2da36",
													target_uicode="page-default",
												},
											},
											new do_event_info {
												id="1ca40d7b-eaff-4b0a-94ac-841d0d3f0ada",
												do_event=eventtype.do_animation,
												do_event_delay=200,
												do_event_param=new param_info {
													id="ef7a4422-ca0b-4f97-97a6-1ac07f1152b5",
													animation_type=ShaderEffectType.Mengpai_Transition_Fade_Show,
													animation_dur_millsec=801,
													visible_after_event=false,
													target_uicode="ai1-page_slt_comic_style",
												},
												events_after_done = new List<condition_event_info> { 
													new condition_event_info {
														id="c8f1fea2-849d-48c6-a670-6b9faffb9c2c",
														events = new List<do_event_info> { 
															new do_event_info {
																id="9bda9555-340b-47d8-950b-9d2dacf06304",
																do_event=eventtype.hide,
																do_event_param=new param_info {
																	id="7d8605c8-d40f-401c-b31a-8b9a176838d1",
																	target_uicode="ai1-page_slt_comic_style",
																},
															},
														},
													},
												},
											},
											new do_event_info {
												id="6881c9f9-deac-43de-b304-bbabbb90bd5b",
												do_event_delay=100,
												events_after_done = new List<condition_event_info> { 
													new condition_event_info {
														id="1ebb65cd-3094-48b2-bdf8-ae4ffa7d041e",
														name="条件性执行：启用副屏 ",
														conditions = new List<do_event_conditon> { 
															new do_event_conditon {
																id="87789549-5506-4ac3-be0e-7fd69b4690a3",
																target_sysvar=condition_target_sysvar.KeyValueDict,
																target_val="true",
																target_sysvar_param="enable-screen2",
															},
														},
														events = new List<do_event_info> { 
															new do_event_info {
																id="4b00f90c-b946-4460-98d2-ee63d091d2b4",
																do_event=eventtype.do_event_ref,
																do_event_param=new param_info {
																	id="7d702eab-081e-4bc0-a6f8-e90d3d0c6bb0",
																	target_uicode="s2-code-gohome-sltstyle",
																	ref_event_name="events_after_click",
																},
															},
														},
													},
												},
											},
										},
									},
								},
							},
						},
					},
				},
				events_after_subscribe = new List<condition_event_info> { 
					new condition_event_info {
						// Four shortcut handlers share three guards besides their subscriber type.
						// fast-key-inpage-disable must not be "1", curr_page_code must equal
						// ai1-page_slt_comic_style, and a CustomEle check on this page's uicode
						// must meet target_val "true". All four handlers must pass these guards
						// before acting.
						id="aa878857-932a-43ce-8684-d0cf357aa35c",
						name="快捷键：返回首页",
						conditions = new List<do_event_conditon> { 
							new do_event_conditon {
								// The subscriber type fastkey:page_styleslt_home replays
								// code-gohome-sltstyle's click list, so the shortcut and the
								// button cannot drift apart.
								id="071ee929-0d21-46d3-9831-9b5f1d84c3dc",
								target_cat=condition_target_cat.Subscriber,
								subscriber_type="fastkey:page_styleslt_home",
							},
							new do_event_conditon {
								id="2bae139b-c17e-481f-95c0-2c85d26b520b",
								name="快捷键模式临时是否可用",
								target_sysvar=condition_target_sysvar.KeyValueDict,
								compare_type=comppare_type.SameNot,
								target_val="1",
								target_sysvar_param="fast-key-inpage-disable",
							},
							new do_event_conditon {
								id="157b6106-bda8-4397-912c-dd97be9c88fb",
								name="指定页面可见",
								target_sysvar=condition_target_sysvar.KeyValueDict,
								target_val="ai1-page_slt_comic_style",
								target_sysvar_param="curr_page_code",
							},
							new do_event_conditon {
								id="a3acb2e2-7e66-4a52-a752-22a5a4730ce4",
								target_cat=condition_target_cat.CustomEle,
								target_uicode="ai1-page_slt_comic_style",
								target_val="true",
							},
						},
						events = new List<do_event_info> { 
							new do_event_info {
								// Each handler sends fastkey-doing as its first step, before it
								// replays any click list.
								id="6a08cb59-d55f-4223-b913-2cbe2999ed43",
								do_event=eventtype.event_ext,
								event_name="标记在执行快捷键事件，可用于防止重复性操作快捷键",
								event_ext_name="fastkey-doing",
							},
							new do_event_info {
								id="db669774-2c45-4b30-8bd6-cd20b4295b00",
								do_event=eventtype.do_event_ref,
								do_event_param=new param_info {
									id="5646e619-2a04-4421-bdd4-2d3901824601",
									target_uicode="code-gohome-sltstyle",
									ref_event_name="events_after_click",
								},
							},
						},
					},
					new condition_event_info {
						id="63e59673-c85c-40fc-a05b-6193fd56e129",
						name="快捷键：返回上一页",
						conditions = new List<do_event_conditon> { 
							new do_event_conditon {
								// The subscriber type fastkey:page_styleslt_pageup replays
								// code-back-sltstyle's click list. That includes the disabling of
								// the delayed photo-type hide and the cat-page-disable branch.
								id="c5c9bb1a-70f6-4194-a17c-f550ad3a5ae7",
								target_cat=condition_target_cat.Subscriber,
								subscriber_type="fastkey:page_styleslt_pageup",
							},
							new do_event_conditon {
								id="9f1ca38a-b0da-4cfe-8e59-b5d4eafdfe2d",
								name="快捷键模式临时是否可用",
								target_sysvar=condition_target_sysvar.KeyValueDict,
								compare_type=comppare_type.SameNot,
								target_val="1",
								target_sysvar_param="fast-key-inpage-disable",
							},
							new do_event_conditon {
								id="869a3653-6397-4fe2-a35b-a4c08c5fcfcd",
								name="指定页面可见",
								target_sysvar=condition_target_sysvar.KeyValueDict,
								target_val="ai1-page_slt_comic_style",
								target_sysvar_param="curr_page_code",
							},
							new do_event_conditon {
								id="9f8715a5-d4a3-4910-904d-a28f1556c56f",
								target_cat=condition_target_cat.CustomEle,
								target_uicode="ai1-page_slt_comic_style",
								target_val="true",
							},
						},
						events = new List<do_event_info> { 
							new do_event_info {
								id="b965741d-9f98-410d-9cbe-a27f0283b7a6",
								do_event=eventtype.event_ext,
								event_name="标记在执行快捷键事件，可用于防止重复性操作快捷键",
								event_ext_name="fastkey-doing",
							},
							new do_event_info {
								id="7432bfc2-2973-4680-b944-88cf38a842e4",
								do_event=eventtype.do_event_ref,
								do_event_param=new param_info {
									id="b1360db6-00fa-4ec7-982e-8d9bac118b81",
									target_uicode="code-back-sltstyle",
									ref_event_name="events_after_click",
								},
							},
						},
					},
					new condition_event_info {
						id="3669dff2-62d2-4d72-b962-df3243de2573",
						name="快捷键：循环切换风格",
						conditions = new List<do_event_conditon> { 
							new do_event_conditon {
								// The subscriber type fastkey:page_styleslt_changestyle writes
								// "fastkey" to aistyle-slt-type and then calls
								// style-fastkey-slt-next. The key keeps "fastkey" until a
								// demo-image tap writes "click". While it holds "fastkey", an
								// item's do_events_1 takes the scroll-only branch.
								id="9e2d90d4-49d8-4a46-a0c7-1b75417de96c",
								target_cat=condition_target_cat.Subscriber,
								subscriber_type="fastkey:page_styleslt_changestyle",
							},
							new do_event_conditon {
								id="854a808c-81e8-4045-807c-c4b59c8b2e5e",
								name="快捷键模式临时是否可用",
								target_sysvar=condition_target_sysvar.KeyValueDict,
								compare_type=comppare_type.SameNot,
								target_val="1",
								target_sysvar_param="fast-key-inpage-disable",
							},
							new do_event_conditon {
								id="bbf5f66f-4cf6-4acf-8a45-1d3838e58249",
								name="指定页面可见",
								target_sysvar=condition_target_sysvar.KeyValueDict,
								target_val="ai1-page_slt_comic_style",
								target_sysvar_param="curr_page_code",
							},
							new do_event_conditon {
								id="8b737ea6-0bff-456f-9677-f30756224eb3",
								target_cat=condition_target_cat.CustomEle,
								target_uicode="ai1-page_slt_comic_style",
								target_val="true",
							},
						},
						events = new List<do_event_info> { 
							new do_event_info {
								// fastkey-doing comes first here too. The aistyle-slt-type write
								// is flagged is_asyn=false and is listed before
								// style-fastkey-slt-next.
								id="ba32c211-6c9d-4c9b-b901-85f34550874d",
								do_event=eventtype.event_ext,
								event_name="标记在执行快捷键事件，可用于防止重复性操作快捷键",
								event_ext_name="fastkey-doing",
							},
							new do_event_info {
								id="0b9b4fa4-7563-4f75-82ac-b7bf4bbf847d",
								do_event=eventtype.keyvalue_changed,
								is_asyn=false,
								do_event_param=new param_info {
									id="4ace1bc1-91dd-4d9f-a64d-52d5d3a1fa9a",
									val="fastkey",
									key="aistyle-slt-type",
								},
								event_name="选中操作类型",
							},
							new do_event_info {
								id="ee5164fa-08d5-46ef-aef6-f1f3d2e17dfb",
								do_event=eventtype.event_ext,
								event_ext_name="style-fastkey-slt-next",
							},
						},
					},
					new condition_event_info {
						id="02a9b240-c5bb-4783-8312-fdd93fda835f",
						name="快捷键：确认风格",
						conditions = new List<do_event_conditon> { 
							new do_event_conditon {
								// Confirm adds a fifth guard: curr-ai-style-param-name compared
								// with SameNot and no target_val. That key is written with
								// [stylecode] by an item's do_events_1. It is written with no val
								// on load, on reset and on each category switch.
								id="ff19e34e-44af-4a16-9a38-5fbf6f8281b5",
								target_cat=condition_target_cat.Subscriber,
								subscriber_type="fastkey:page_styleslt_confirm",
							},
							new do_event_conditon {
								id="172beee2-3478-496d-911c-a89d29ed8a1d",
								name="快捷键模式临时是否可用",
								target_sysvar=condition_target_sysvar.KeyValueDict,
								compare_type=comppare_type.SameNot,
								target_val="1",
								target_sysvar_param="fast-key-inpage-disable",
							},
							new do_event_conditon {
								id="d39749be-0304-4b9c-bf0d-a1121829242a",
								name="指定页面可见",
								target_sysvar=condition_target_sysvar.KeyValueDict,
								target_val="ai1-page_slt_comic_style",
								target_sysvar_param="curr_page_code",
							},
							new do_event_conditon {
								id="c8c5a69f-fe57-40b4-8494-143061409b2b",
								target_cat=condition_target_cat.CustomEle,
								target_uicode="ai1-page_slt_comic_style",
								target_val="true",
							},
							new do_event_conditon {
								id="29f3bfa8-135e-4b5a-b3b7-e4c6501178d9",
								target_sysvar=condition_target_sysvar.KeyValueDict,
								compare_type=comppare_type.SameNot,
								target_sysvar_param="curr-ai-style-param-name",
							},
						},
						events = new List<do_event_info> { 
							new do_event_info {
								// After fastkey-doing, confirm replays the start button's click
								// list with a 100 ms delay, the same step an item's tap branch
								// uses. It then scrolls lists to top at 1000 ms.
								id="ae0e1dab-4115-43e3-89e8-b5f19167564e",
								do_event=eventtype.event_ext,
								event_name="标记在执行快捷键事件，可用于防止重复性操作快捷键",
								event_ext_name="fastkey-doing",
							},
							new do_event_info {
								id="e689b583-d138-4852-9193-09985cfe3abb",
								do_event=eventtype.do_event_ref,
								do_event_delay=100,
								do_event_param=new param_info {
									id="8b64424c-9136-4320-bf81-c7f1edcebfce",
									target_uicode="ai1-wait_pho_make",
									ref_event_name="events_after_click",
								},
								event_name="直接选中点击的风格02",
							},
							new do_event_info {
								id="9f4daa9d-4924-42d9-be6a-5e7e482b3ec8",
								do_event=eventtype.event_ext,
								do_event_delay=1000,
								event_name="所有列表滚动到顶部",
								event_ext_name="scroll_lst_to_top",
							},
						},
					},
				},
				events_after_loaded = new List<condition_event_info> { 
					new condition_event_info {
						// The load script runs in order: update-socket-interval with val "1000"; a
						// clear of curr-ai-style-param-name; start of page-counter-sltstyle; the
						// root's do_events_1 (is_asyn=false); an in-order batch; enabling
						// id-ev-removepage-after-stylesltshown; the 1000 ms hide of the photo-type
						// page that carries that id; and animation_local showing this page. The
						// enable step must stay before the hide because the back script disables
						// that id.
						id="f2e53090-a219-4083-9113-0597f71e6236",
						events = new List<do_event_info> { 
							new do_event_info {
								id="2e8e0ddf-08f0-41c0-9069-8a6d886e94c4",
								do_event=eventtype.event_ext,
								do_event_param=new param_info {
									id="be4bb9a2-10e7-4e51-8161-be8775a884bc",
									val="1000",
								},
								event_name="更新socket数据获取频率",
								event_ext_name="update-socket-interval",
							},
							new do_event_info {
								id="04e3be33-924d-4f7e-ac20-7d926448a8c4",
								do_event=eventtype.keyvalue_changed,
								is_asyn=false,
								do_event_param=new param_info {
									id="a0c68c2e-3496-4f3f-bd52-b0b76817cd58",
									key="curr-ai-style-param-name",
								},
								event_name="所有风格项都取消选中,数据初始化；ui的重置page remove时已经预先处理了",
							},
							new do_event_info {
								id="55e3337f-aadc-40e0-8363-513e28d32490",
								do_event=eventtype.pagecountdown_start,
								do_event_param=new param_info {
									id="c2d932d0-5fbd-40e3-95ae-a6cbaf2ac1d2",
									target_uicode="page-counter-sltstyle",
								},
							},
							new do_event_info {
								id="14351a78-1568-4aaf-a7cc-e51cec9ddde0",
								do_event=eventtype.do_event_ref,
								is_asyn=false,
								do_event_param=new param_info {
									id="e09f4b9a-d6dc-4672-be2f-67413274f7f3",
									target_uicode="ai1-page_slt_comic_style",
									ref_event_name="do_events_1",
								},
							},
							new do_event_info {
								id="d14ae70c-ff02-4de4-a9f5-1128f9b60a25",
								do_event=eventtype.do_events_without_condition_inorder,
								do_event_param=new param_info {
									id="aa0ea999-d798-4edc-b464-d4760ffc43af",
									do_events = new do_event_info[] { 
										new do_event_info {
											// The batch is passed as an array through
											// do_events_without_condition_inorder. It writes
											// sltl_sum_count with no val, then hides the two codes
											// ai1-ai-item-1-hover and ai1-ai-item-3-hover.
											id="3890e56c-9c86-4730-ae28-ec90745d21ca",
											do_event=eventtype.keyvalue_changed,
											is_asyn=false,
											do_event_param=new param_info {
												id="8ad34ef7-78ae-4eda-9d21-3fb2b1db24f0",
												key="sltl_sum_count",
											},
											event_name="重置计数变量",
										},
										new do_event_info {
											id="9d74d17b-3ea9-4241-9799-d7021e8a94c4",
											do_event=eventtype.hide,
											do_event_param=new param_info {
												id="a8c6c702-9a6e-4449-983e-6d0c47463c22",
												target_uicode="ai1-ai-item-1-hover,ai1-ai-item-3-hover",
											},
										},
									},
								},
							},
							new do_event_info {
								id="7c7e83b9-bd09-4790-b80f-59590fb1bba6",
								do_event=eventtype.enable_doevent,
								is_asyn=false,
								do_event_param=new param_info {
									id="2c5e6dff-dcb2-44f4-868d-cfb715496925",
									val_text="true",
									val_uicode="id-ev-removepage-after-stylesltshown",
									val="enable",
								},
								event_name="恢复动画后事件，使其可用；防止已经被其他设置为不可用",
							},
							new do_event_info {
								id="id-ev-removepage-after-stylesltshown",
								do_event=eventtype.hide,
								do_event_delay=1000,
								do_event_param=new param_info {
									id="67b1a629-75c1-4ad5-bc17-d59de79c135c",
									target_uicode="ai1-page_slt_pho_type",
								},
								event_name="异步 在显示完成风格选择后，移除拍照类型选择页面",
							},
							new do_event_info {
								id="190b1d8a-2b59-4b4f-9fb2-1a5d011fc0ba",
								do_event=eventtype.event_ext,
								do_event_param=new param_info {
									id="6558469b-fd78-40a9-a5cf-25a78f5770a0",
									animation_type=ShaderEffectType.Mengpai_Transition_Fade_Show,
									animation_dur_millsec=801,
									visible_after_event=true,
									target_uicode="ai1-page_slt_comic_style",
									val="animation_slide_fade_show_from_bottom",
									animation_viewold_code="page-pho-main",
								},
								event_ext_name="animation_local",
							},
						},
					},
				},
				do_events_1 = new List<condition_event_info> { 
					new condition_event_info {
						// The reset list called from load runs in order. It selects the first
						// category through do_event_ref and clears curr-ai-style-param-name. It
						// then scrolls content_group_1 through content_group_5 to top and hides
						// [container-slt-hide-list-join]. Finally it hides the start button and
						// clears slt-style-first-time. Its last step, style-fastkey-slt-next, is
						// set enable=false.
						id="d62ada73-233d-4b51-99d6-32daf7805f79",
						name="使分类显示为初始状态",
						events = new List<do_event_info> { 
							new do_event_info {
								// This step runs do_events_1 on the node named by target_uicode,
								// and its param has the readable id id-param-sltstyle-slt-first.
								// The category normal states define a do_events_1 list of this
								// kind: it shows the category and sets the title after 200 ms,
								// without the key writes or the second-screen forward.
								id="b5de7c59-8397-4938-8dc4-0e9d40434931",
								do_event=eventtype.do_event_ref,
								do_event_param=new param_info {
									id="id-param-sltstyle-slt-first",
									target_uicode="动态放置首个可用的分类，受到权限影响而不同",
									ref_event_name="do_events_1",
								},
							},
							new do_event_info {
								id="383ffc31-494b-435a-81f1-8db4b9c61527",
								do_event=eventtype.keyvalue_changed,
								is_asyn=false,
								do_event_param=new param_info {
									id="529ce9b9-30e4-4893-8595-1a91c49344f7",
									key="curr-ai-style-param-name",
								},
								event_name="默认当前没有任何选中风格",
							},
							new do_event_info {
								id="e349a19a-c7ce-4ed5-9a27-8a40a26bd38b",
								do_event=eventtype.event_ext,
								do_event_param=new param_info {
									id="2ce3c16c-2f82-43c4-8816-40318a4ffa74",
									target_uicode="content_group_1,content_group_2,content_group_3,content_group_4,content_group_5",
								},
								event_name="所有风格列表滚动到顶部",
								event_ext_name="scroll_lst_to_top",
							},
							new do_event_info {
								id="56baf28b-8eae-4c95-ba6d-fb5bc281a203",
								do_event=eventtype.hide,
								is_asyn=false,
								do_event_param=new param_info {
									id="id-p-hide-lst-after-stylepageremoved",
									target_uicode="[container-slt-hide-list-join]",
								},
								event_name="所有风格项都取消选中",
							},
							new do_event_info {
								id="4b5e75ee-0697-47c1-a4e1-5ebb69ce5320",
								do_event=eventtype.hide,
								is_asyn=false,
								do_event_param=new param_info {
									id="9dc20bdb-9062-474f-8d64-db836271668b",
									target_uicode="ai1-wait_pho_make",
								},
								event_name="所有风格项都取消选中",
							},
							new do_event_info {
								id="fb8765c8-37a4-4f9e-912f-f115c503189f",
								do_event=eventtype.keyvalue_changed,
								is_asyn=false,
								do_event_param=new param_info {
									id="9d94f25e-90a1-4e6d-bd02-8d14a0a22288",
									key="slt-style-first-time",
								},
								event_name="所有风格项都取消选中",
							},
							new do_event_info {
								id="31af23dc-972f-4694-af70-7e10e223e393",
								do_event=eventtype.event_ext,
								enable=false,
								event_name="默认选中首个风格，不要默认选中，因为一是选中的样式很丑， 二是会破坏 鼠标滚动功能 使鼠标滚动和快捷键切换 混在一起 ",
								event_ext_name="style-fastkey-slt-next",
							},
						},
					},
				},
			};
			// Returns the tree built above, with every bracketed and braced token still in place.
			return pageRoot;
		}
	}
}
