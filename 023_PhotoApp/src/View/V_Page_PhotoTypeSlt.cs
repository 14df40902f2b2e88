/*
 * Builds, as one nested object tree, the layout and behaviour of a 1080x1920 page whose uicode is
 * "page-sltphotype", on which the user picks between uploading a photo from a phone and taking one
 * with the camera. Each uiitem_base node sets position, size and imagery, and nests its children
 * in ele_childs. Behaviour is declared, not coded: lists of do_event_info steps under
 * events_after_click, events_after_loaded or events_after_done, each naming an eventtype and
 * addressing other items or pages only through target_uicode strings. Those strings are the shared
 * state: "page-pho-upload", "page-pho-main", "page-default", "pay-loading" and
 * "ai1-page_slt_comic_style" must match uicodes defined elsewhere. The page is created with
 * visible = false and is shown by the slide-in animation that ends its events_after_loaded list.
 */
using System.Collections.Generic;
using static System.eventtype;
using HorizontalAlignment = System.HorizontalAlignment;
using VerticalAlignment = System.VerticalAlignment;
using Stretch = System.Stretch;

namespace PhotoApp.View
{
    /// <summary>
    /// Holds the page definition and the view-model instance created alongside it.
    /// </summary>
    public class V_Page_PhotoTypeSlt
	{
		/// <summary>
		/// Returns a new tree on every call and replaces the model field each time, so any earlier
		/// tree and model are not reused.
		/// </summary>
		public uiitem_base GetPage() 
		{
			// Assigned before the tree is built; the tree itself holds no reference to it.
			model = new SltPhoType_ViewModel();
			// Root page node, sized 1080x1920 with fit_to_screen_scl. Children are listed back to
			// front: two full-screen background layers, then one centered container holding every
			// visible control.
			return new uiitem_base()
			{
				id = "fae0c323-eabb-4821-99ce-0d6af070ff3e",
				uicode = "page-sltphotype",
				uiname = "选择拍照方式",
				visible = false,
				width = 1080d,
				height = 1920d,
				fit_to_screen_scl = true,

				ele_childs = new List<uiitem_base>()
				{
					/*
					 * 亚克力毛玻璃背景
					 */
					new uiitem_base()
					{
						// Full-screen image drawn with the "AcrylicBrush" effect; the plain
						// colored layer declared next sits over it.
						id = "55a8540e-3161-4372-86f4-3abbf6024666",
						uicode = "8ac1a09a-eab5-4654-bef0-51d2c0fb31f8",
						uiname = "亚克力毛玻璃背景",
						layer_type = layertype.Img,
						width = 1080d,
						height = 1920d,
						fit_to_screen_scl = true,
						bitmap_caling_mode = bitmap_caling_mode.HighQuality,
						file_path = @"solu_assets\screen-ver\img_pay_qr_bg_up.png",
						effect_name = "AcrylicBrush",
					},

					/*
					 * 纯色背景
					 */
					new uiitem_base()
					{
						id = "ca01252d-4015-447a-a143-843ff5cc6ee8",
						uicode = "913a59c5-1e75-4ed2-a5c0-79eb84c6395e",
						layer_type = layertype.Img,
						width = 1080d,
						height = 1920d,
						bg_color = "80,0,0,0",
						fit_to_screen_scl = true
					},

					#region 页面展示和处理结果
					/*
					 * 页面展示和处理结果
					 */
					new uiitem_base()
					{
						id = "d6fd4664-56b5-4361-9c8b-6c00e9a388cc",
						uicode = "0811eb98-dad3-4cf0-8163-b28b452d1aaa",
						horizontalAlignment = HorizontalAlignment.Center,
						verticalAlignment = VerticalAlignment.Center,
						width = 1080d,
						height = 1920d,
						enable_align_correct = true,
						enable_viewbox_corner = true,
						ele_childs = new List<uiitem_base>()
						{
							new uiitem_base()
							{
								// Inner 1080x1920 canvas using Stretch.UniformToFill. The left and
								// top values of all controls below are measured in this 1080-wide
								// space. Example: the preview spans 80 to 1000, the two buttons
								// span 80 to 496 and 580 to 996, and the home and back icons span
								// 75 to 186 and 894 to 1005, so the margins on the left and right
								// sides match.
								id = "25077b00-b820-41b2-b6a4-216bd5dafa72",
								uicode = "a076cc3b-de11-4ff5-a9b5-9761c5899fd8",
								width = 1080d,
								height = 1920d,
								stretch = Stretch.UniformToFill,
								bg_color = "0,0,0,0",
								ele_childs = new List<uiitem_base>()
								{
									/*
									 * 风格类型-预览图
									 */
									new uiitem_base()
									{
										// No file_path is set here, unlike the other image layers;
										// only its geometry and the uicode
										// "img-sltphotype-aipreview" are fixed, and that uicode is
										// the handle any event would need to address it.
										id = "75547a7e-7941-475b-a009-6d06be22710d",
										uicode = "img-sltphotype-aipreview",
										uiname = "风格类型-预览图",
										layer_type = layertype.Img|layertype.Img,
										width = 920d,
										height = 715d,
										left = 80d,
										top = 480d,
										bitmap_caling_mode = bitmap_caling_mode.HighQuality,
									},

									/*
									 * 说明-当前已选择风格
									 */
									new uiitem_base()
									{
										id = "84c63934-9125-4cfb-a971-562540127b9f",
										uicode = "tipstr-slt-phostyle",
										uiname = "说明-当前已选择风格",
										layer_type = layertype.Text,
										width = 460d,
										height = 30d,
										left = 330d,
										top = 1230d,
										bitmap_caling_mode = bitmap_caling_mode.HighQuality,
										enable_click = false,
										text_color = "255,255,255,255",
										text = "当前已选择风格",
										text_font = "HarmonyOS Sans SC",
										ext_3 = "PureText",
									},

									/*
									 * 按钮-手机上传
									 */
									new uiitem_base()
									{
										id = "baa77170-70fe-4443-bd88-d4660f56ea6f",
										uicode = "btn-photype-pho",
										uiname = "按钮-手机上传",
										width = 416d,
										height = 176d,
										left = 80d,
										top = 1390d,
										bitmap_caling_mode = bitmap_caling_mode.HighQuality,
										ele_childs = new List<uiitem_base>()
										{
											/*模糊背景*/
											new uiitem_base()
											{
												// First of four stacked layers that make up the
												// 416x176 upload button: blurred frame, icon, label,
												// then a full-size event layer. The first three set
												// enable_click = false; only the last, declared on
												// top, carries events_after_click. The corner values
												// of 10 on every side round all four corners
												// equally.
												id = "3845d92d-163f-4c39-8659-220e13678474",
												uicode = "d8f21697-e6e6-4ebc-b5a7-081886edd457",
												uiname = "模糊背景",
												layer_type = layertype.Img,
												width = 416d,
												height = 176d,
												corner = 10d,
												corner_topLeft = 10d,
												corner_topRight = 10d,
												corner_bottomRight = 10d,
												corner_bottomLeft = 10d,
												bitmap_caling_mode = bitmap_caling_mode.HighQuality,
												enable_click = false,
												border_thickness = "1",
												border_color = "255,255,255",

												text_color = "255,255,255,255",
												text = "返回",
												effect_name = "AcrylicBrush",
												text_font = "HarmonyOS Sans SC",
											},
											/*
											 * 手机拍照icon
											 */
											new uiitem_base()
											{
												id = "6e9fd450-904b-4c9f-bd27-8e344fb9958d",
												uicode = "9eb97166-b3ce-4ba3-851f-fe02252d0b5b",
												layer_type = layertype.Img,
												width = 416d,
												height = 85d,
												top = 15d,
												bitmap_caling_mode = bitmap_caling_mode.HighQuality,
												enable_click = false,
												file_path = @"solu_assets\common\photype-user.png",

												text_color = "255,255,255,255",
												text = "返 回",
												text_font = "HarmonyOS Sans SC",
											},
											/*
											 * 按钮ui
											 */
											new uiitem_base()
											{
												id = "84058dca-5303-475a-ab39-5c203d4dda5d",
												uicode = "btn-slt-prttype-back-copy-copy-copy",
												layer_type = layertype.Text,
												width = 416d,
												height = 40d,
												top = 120d,
												bitmap_caling_mode = bitmap_caling_mode.HighQuality,
												enable_click = false,

												text_color = "255,255,255,255",
												text = "手机上传",
												text_font = "HarmonyOS Sans SC",
											},
											/*
											 * 按钮事件
											 */
											new uiitem_base()
											{
												id = "57dcac48-1f6d-487b-98b8-b82e9e14efc9",
												uicode = "btn-slt-phoype-upload-ev",
												uiname = "按钮-手机上传",
												layer_type = layertype.Img,
												width = 416d,
												height = 176d,
												bitmap_caling_mode = bitmap_caling_mode.HighQuality,
												bg_color = "1,138,138,138",

												events_after_click=new List<condition_event_info>()
												{
													new condition_event_info()
													{
														// A single step runs on click: it makes
														// "page-pho-upload" visible. This page is neither
														// hidden nor removed here, unlike the camera
														// button's sequence.
														id="f2799615-75a1-497e-ad04-d565f783ee57",
														events=new List<do_event_info>()
														{
															new do_event_info()
															{
																// eventtype.visible addressed to another page by
																// uicode; the string must match that page's uicode
																// exactly or nothing is addressed.
																id = "c40babff-416e-4f8d-a0c8-314f83152b2c",
																do_event = eventtype.visible,
																do_event_param = new param_info()
																{
																	id = "dad8a859-5937-4f8d-8639-c55fc2153055",
																	/*返回页面*/
																	target_uicode = "page-pho-upload",
																}
															},
														},
													},
												},
											},
										},
										text_color = "255,255,255,255",
										text = "返回",
										text_font = "HarmonyOS Sans SC",
									},

									/*
									 * 按钮-拍照
									 */
									new uiitem_base()
									{
										id = "92cf23da-7df9-49d1-8642-da9ddc5328d7",
										uicode = "btn-photype-device",
										uiname = "按钮-拍照",
										width = 416d,
										height = 176d,
										left = 580d,
										top = 1390d,
										bitmap_caling_mode = bitmap_caling_mode.HighQuality,
										ele_childs = new List<uiitem_base>()
										{
											/*模糊背景*/
											new uiitem_base()
											{
												// Camera button, built the same way as the upload
												// button but placed at left 580 with a different
												// icon, label and event list.
												id = "ad4440ed-c640-4df4-a4b3-1060cab25cfa",
												uicode = "4454ef57-5586-414f-a694-08d0d03949df",
												uiname = "模糊背景",
												layer_type = layertype.Img,
												width = 416d,
												height = 176d,
												corner = 10d,
												corner_topLeft = 10d,
												corner_topRight = 10d,
												corner_bottomRight = 10d,
												corner_bottomLeft = 10d,
												bitmap_caling_mode = bitmap_caling_mode.HighQuality,
												enable_click=false,
												border_thickness="1",
												border_color="255,255,255",

												text_color = "255,255,255,255",
												text = "返回",
												effect_name = "AcrylicBrush",
												text_font = "HarmonyOS Sans SC",
											},
											/*
											 * 摄像头icon
											 */
											new uiitem_base()
											{
												id = "a5278ae4-6c37-40db-9fc9-d3a3e2be3983",
												uicode = "2392763d-7bd6-483f-b971-a55f8d3a1136",
												layer_type = layertype.Img,
												width = 416d,
												height = 85d,
												top = 15d,
												bitmap_caling_mode = bitmap_caling_mode.HighQuality,
												file_path = @"solu_assets\common\photype-pho.png",
											},
											/*
											 * 按钮ui
											 */
											new uiitem_base()
											{
												id = "bb5cb662-1d64-4396-9282-ae95e635658e",
												uicode = "btn-slt-prttype-back-copy-copy-copy-copy",
												layer_type = layertype.Text,
												width = 416d,
												height = 40d,
												top = 120d,
												bitmap_caling_mode = bitmap_caling_mode.HighQuality,
												enable_click = false,

												text_color = "255,255,255,255",
												text = "拍 照",
												text_font = "HarmonyOS Sans SC",
											},
											/*
											 * 按钮事件
											 */
											new uiitem_base()
											{
												id = "0a478613-6163-4f37-a1a6-09320c8d75f6",
												uicode = "btn-slt-phoype-cam-ev",
												uiname = "按钮-拍照",
												layer_type = layertype.Img,
												width = 416d,
												height = 176d,
												bitmap_caling_mode = bitmap_caling_mode.HighQuality,
												bg_color = "1,138,138,138",

												events_after_click=new List<condition_event_info>()
												{
													new condition_event_info()
													{
														// Two steps in order: show the main photo page, then
														// remove this page after a do_event_delay of 1000,
														// so removal follows the show step rather than
														// running at the same moment.
														id="e717cace-e746-4505-a154-99b8048c3e1a",
														events=new List<do_event_info>()
														{
															//跳转到主页面
															new do_event_info()
															{
																// Makes "page-pho-main" visible before this page is
																// removed by the next step.
																id = "1218ef52-8263-4850-972c-0c62fe425f8c",
																do_event = eventtype.visible,
																do_event_param = new param_info()
																{
																	id = "8a33b7a0-ef8d-4a8d-af7d-04850dab494a",
																	target_uicode = "page-pho-main",
																},
															},

															/*关闭当前页*/
															new do_event_info()
															{
																id = "4d4072eb-3a19-4706-85aa-d235cc970114",
																do_event = eventtype.remove_page,
																do_event_delay = 1000,
																do_event_param = new param_info()
																{
																	id = "142ec0a2-c199-4564-b599-9fea6ea75b82",
																	target_uicode = "page-sltphotype",
																},
															},
														},
													},
												},
											},
										},
										text_color = "255,255,255,255",
										text = "返回",
										text_font = "HarmonyOS Sans SC",
									},

					/*
					 * 返回主页面
					 */
					new uiitem_base()
					{
						id = "52ef650e-2179-4ee2-8123-7d9408640643",
						uicode = "code-gohome-sltphotype",
						uiname = "返回主页",
						layer_type = layertype.Img,
						width = 111d,
						height = 111d,
						left = 75d,
						top = 105d,
						file_path = @"solu_assets\screen-ver\home.png",
						enable_btnstyle = true,
						events_after_click=new List<condition_event_info>()
						{
							new condition_event_info()
							{
							    // Home click sequence: publish "home", refresh the list, add
							    // "page-default", then slide this page and
							    // "ai1-page_slt_comic_style" out, and hide them only when that
							    // animation completes.
							    id="fdde7ba6-2b43-43e0-9ac0-07a899d9ed54",
								events=new List<do_event_info>()
								{									
									/*清空备份*/
									new do_event_info()
									{
										// Publishes the value "home" through publish_subscriber;
										// what listens for it is decided by subscribers registered
										// elsewhere.
										id = "412852ad-ad15-4e6b-9205-e870b31a6008",
										do_event = eventtype.publish_subscriber,
										do_event_param = new param_info()
										{
											id = "6c47b5ee-0c8b-48ef-9bba-978f55b43327",
											val = @"home"
										}
									},

									/////------------清空操作----------

									/*
									 * 恢复主页
									 */
									new do_event_info()
									{
										id = "d9f1f467-4fb3-4c17-b109-d9cd0927f76a",
										do_event = eventtype.list_refresh,
										is_asyn = false,
									},

									/*返回*/
									new do_event_info()
									{
										id = "ede658db-18d5-4519-9d01-a0da584921ac",
										do_event = eventtype.add_page,
										is_asyn = false,
										do_event_param = new param_info()
										{
											id = "605f1682-bd3b-4545-aa10-c5acf4b3767a",
											target_uicode = "page-default"
										}
									},
									/*消失动画*/
									new do_event_info()
									{
										id = "b6f0d2f1-870e-4b0d-9729-569367427ab3",
										do_event = eventtype.do_animation,
										do_event_delay=200,
										do_event_param = new param_info()
										{
											id = "14328339-0c53-451b-a02a-1c0a7088661a",
											animation_type = ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromRight,
											animation_dur_millsec=801,
											target_uicode = "page-sltphotype,ai1-page_slt_comic_style",
											visible_after_event=false,
										},
										events_after_done=new List<condition_event_info>()
										{
											new condition_event_info()
											{
												// Runs from events_after_done, so hiding waits for
												// the 801 ms slide animation to finish instead of
												// relying on a fixed delay. visible_after_event =
												// false on the animation already marks the pages as
												// not visible afterwards.
												id="2ce11fe3-bd55-48cb-92b8-4078fbe5be3e",
												events=new List<do_event_info>()
												{
													/*消失完成回到模板页*/
													new do_event_info()
													{
														// One comma-joined target string names both pages,
														// so this page and the comic-style page are hidden
														// by a single step.
														id = "96dc599c-66a4-4f38-a1c9-07eb57acd3b2",
														do_event = eventtype.hide,
														do_event_param = new param_info()
														{
															id = "fbcfc854-7235-449f-b630-8aee4e25fd9d",
															target_uicode = "page-sltphotype,ai1-page_slt_comic_style",
														}
													},
												},
											},
										},
									},
								},
							},
						},
					},


					/*
					 * Title图片
					 */
					new uiitem_base()
					{
						id = "53be0a53-2616-428b-8803-a0993e101cdf",
						uicode = "img-title-sltphotype",
						uiname = "顶部title图片",
						layer_type = layertype.Img,
						width = 464d,
						height = 200d,
						left = 310d,
						top = 66d,
						bitmap_caling_mode = System.bitmap_caling_mode.HighQuality,
						file_path = @"solu_assets\screen-ver\title-pho.png",
					},

					/*
					 * 返回上一个页面
					 */
					new uiitem_base()
					{
						id = "7e08ea47-0e27-481f-bf77-d1f037fc0c4f",
						uicode = "code-back-sltphotype",
						uiname = "返回上一个页面",
						layer_type = layertype.Img,
						width = 111d,
						height = 111d,
						left = 894d,
						top = 105d,
						file_path = @"solu_assets\screen-ver\back.png",
						enable_btnstyle = true,
						events_after_click=new List<condition_event_info>()
						{
							new condition_event_info()
							{
							    // Back click sequence: report the page change, refresh the list
							    // synchronously, stop the animation on "code-back-sltstyle", then
							    // animate this page out with a do_event_delay of 200 and hide it
							    // when the animation is done. No page is added, so whatever lies
							    // under this page is what remains.
							    id="db083744-0cae-4998-9fef-d1f67372de86",
								events=new List<do_event_info>()
								{
									//保存页面切换
									new do_event_info()
									{
										// Custom event dispatched by name through event_ext with
										// no parameters; the handler for "curr-page-code-change"
										// is looked up by this exact string.
										id = "1d085979-3d8c-4bae-9df6-bfb30dfaf290",
										do_event = eventtype.event_ext,
										event_ext_name="curr-page-code-change",
									},

									
									/*
									 * 恢复主页
									 */
									new do_event_info()
									{
										id = "6605f53c-4533-4b0f-bdb4-38b51933608f",
										do_event = eventtype.list_refresh,
										is_asyn = false,
									},

									/*恢复按钮*/
									new do_event_info()
									{
										id = "2f3ff9a2-1dd5-4a1e-888a-06dba3c22558",
										do_event = eventtype.stop_animation,
										do_event_param = new param_info()
										{
											id = "ef7f84ca-6505-43e0-854d-85417dba94c4",
											target_uicode = "code-back-sltstyle"
										}
									},
									/*返回动画*/
									new do_event_info()
									{
										id = "736866b8-0005-4bda-a327-2450cd462f48",
										do_event = eventtype.do_animation,
                                        do_event_delay = 200,
										do_event_param = new param_info()
										{
											id = "cd1214ce-c6c1-4a14-af9d-6c428703b12c",
											animation_type = ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromRight,
											animation_dur_millsec=801,
											target_uicode = "page-sltphotype",
											visible_after_event=false,
										},
										events_after_done=new List<condition_event_info>()
										{
											new condition_event_info()
											{
											    // Completion handler of the 801 ms back animation;
											    // unlike the home button, it targets only
											    // "page-sltphotype".
											    id="21e89cd0-b330-4ef2-9508-b5ea6c177be1",
												events=new List<do_event_info>()
												{
													/*返回成功*/
													new do_event_info()
													{
														// Hides this page once the slide-out ends, so it is
														// no longer shown even though its definition still
														// exists.
														id = "395b46ac-a715-4e1e-919a-e7758be3ecea",
														do_event = eventtype.hide,
														do_event_param = new param_info()
														{
															id = "5a187d4b-4391-44d7-984a-b95bf991e7fd",
															target_uicode = "page-sltphotype",
														}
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
						}
					},
					#endregion
				},
				events_after_loaded = new List<condition_event_info>()
				{
					new condition_event_info()
					{
						// Runs once the page is loaded, in this order: set the socket polling
						// value to "300", pause loading, publish "photype-page-loaded", resume
						// loading on "pay-loading", then slide the page in. The pause and resume
						// steps set is_asyn = false, so they are marked to run synchronously
						// around the publish step.
						id="dc55c372-5ee4-4b39-ae93-d9a1f0a22033",
						events=new List<do_event_info>()
						{
							/*socket继续获取数据*/
							new do_event_info()
							{
								// Passes "300" as a string in param val; any conversion to a
								// number is left to the "update-socket-interval" handler.
								id = "e7c809e2-d6e9-49e5-98ac-8e0dbcd4b234",
								do_event = eventtype.event_ext,						
								event_ext_name = "update-socket-interval",
								event_name = "更新socket数据获取频率",
								do_event_param= new param_info()
								{
									id = "caaac39b-f979-4f34-bab7-6e901355f758",
									val = "300"
								},
							},

							/*继续处理socket数据*/
							new do_event_info()
							{
								id = "c57d1d3a-b511-47b5-b1b6-21fa589ae143",
								do_event = eventtype.event_ext,
								is_asyn = false,	
								event_ext_name = "pause-loading",
							},

							/*进入选择图片生成方式页面 计数*/
							new do_event_info()
							{
								do_event_param= new param_info()
								{
									id = "740b56ab-2214-484f-9ac6-67fbb9065581",
									val = "photype-page-loaded"
								},
								id = "2392edf0-0981-4a45-8de8-de1dd330c4ad",
								do_event = eventtype.publish_subscriber,
							},
							new do_event_info()
							{
								id = "c9f9710d-0cd6-4e0b-96ee-67646b5b3329",
								do_event = eventtype.event_ext,
								is_asyn = false,	
								event_ext_name = "resume-loading",
								do_event_param = new param_info()
								{
									id = "d980a6f2-dc5d-4eb8-9a0a-181cb52b5240",
									target_uicode = "pay-loading",
								},
							},

							/*动画*/
							new do_event_info()
							{
								id = "84739ae5-e873-41a2-b45d-1628bf633845",
								do_event = eventtype.do_animation,
								do_event_delay = 100,
								do_event_param = new param_info()
								{
									id = "dabf375c-1e95-47ed-ac30-3a16abfb855c",
									animation_type = ShaderEffectType.Mengpai_Transition_SlideIn_Show_FromRight,
									animation_dur_millsec=567,
									visible_after_event=true,
									target_uicode = "page-sltphotype",
								},
							},					
						},
					},
				},
			};
		}

		/// <summary>
		/// Replaced on each GetPage call; it is null until GetPage runs for the first time.
		/// </summary>
		SltPhoType_ViewModel model = null;
	}
}
