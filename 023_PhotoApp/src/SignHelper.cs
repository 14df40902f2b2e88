/*
 * Runs a signing step: when the template edit page loads, it pushes the stored brush colors to the
 * large signature control. An external event handler opens the sign page and polls shared flags
 * until the user finishes or cancels. On finish it queues UI events that place the drawn image on
 * the print template. A separate method copies the visible signature image into the cache folder
 * under the merge name. State is shared through GlobalInfo.key_val_dict ("finish-large-sign") and
 * DataCache.ClothData and DataCache.EventResult, and InitEvents must run before the load message
 * is published.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;

namespace PhotoApp
{
    class SignHelper
    {
        /// <summary>
        /// 初始化事件
        /// </summary>
        public static void InitEvents()
        {
            // Registers the handler for the template edit page's load message; without this call
            // the brush colors are never applied.
            MsgManager.AddActionToSubscriber("page-template-edit-loaded", OnPageTmpltEditLoad);
        }

        /// <summary>
        /// 模板编辑页加载完成
        /// </summary>
        private static void OnPageTmpltEditLoad()
        {
            // The color update is queued on the UI with a 200 ms delay rather than run inline; if
            // the control is not registered by then, update_largesign_colors just returns.
            StaticTool.begin_do_ui_directly_into_uwpqueue(()=> {
                update_largesign_colors();
            },200); 
        }

        /// <summary>
        /// 执行外部签名事件
        /// </summary>
        /// <param name="ev_info"></param>
        /// <param name="glbinfo"></param>
        /// <returns></returns>
        internal static bool do_ext_stop_to_check_sign(System.do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            // Result slot keyed by event id; the finish, cancel and exception paths store false
            // here, while the path after the loop leaves it unwritten.
            var ret_key = "event-excute-result-" + ev_info.id;
            try
            {
                if (glbinfo == null) glbinfo = GlobalInfo.Instance;
                var curr_style = StaticTool.Get(glbinfo.key_val_dict, "curr-ai-style-param-name");

                UIHelper.GoToPage("page-sign");

                var finish_sign_key = "finish-large-sign";
                // Resets the flag before waiting, so a "true" or "cancel" left from an earlier
                // signing cannot end this wait at once.
                GlobalInfo.key_val_dict[finish_sign_key] = "false";
                // A fresh GUID key set to "1" keeps the loop alive; the loop leaves through this
                // condition only if the value under this key stops being "1".
                var wait_sign_key = "large-sign-wait-" + Guid.NewGuid().ToString();
                DataCache.ClothData[wait_sign_key] = "1";
                // Blocking poll on the calling thread, checking every 100 ms; flag values are
                // compared case-insensitively through ToLower.
                while (StaticTool.ValStr(StaticTool.Get(DataCache.ClothData, wait_sign_key)) == "1")
                {
                    Thread.Sleep(100);

                    if (StaticTool.ValStr(StaticTool.Get(GlobalInfo.key_val_dict, finish_sign_key)).ToLower() == "true")
                    {
                        Loger.info("用户完成了签名");
                        DataCache.EventResult[ret_key] = false;

                        //用户画完了
                        //显示图片，并结束
                        var img = Image.FromFile(UC_SignFast.last_draw_file_path);
                        var imgsize = img.Size;
                        img.Dispose();
                        var photoheight = 80;
                        // Height is fixed at 80 and width keeps the aspect ratio: a 400×200
                        // drawing gives 400/200×80 = 160 wide.
                        var photowidth = ((double)imgsize.Width /
                            (double)imgsize.Height * photoheight);
                        // One GUID serves as both id and uicode, so the follow-up events below can
                        // target this exact element.
                        var draw_ele_uicode = Guid.NewGuid().ToString();

                        // Hides the sign page with a water transition after 50 ms. 200 ms later it
                        // adds the drawing as a hidden, movable element at (200,200) to the
                        // template's dynamic elements. Its ext_1 "color" is the marker
                        // save_sign_img searches for.
                        UI_INST.do_events(new List<do_event_info>{
                            new do_event_info { do_event= eventtype.do_animation, do_event_delay=50,do_event_param= new param_info() {
                                    target_uicode = "page-sign",
                                    visible_after_event = false,
                                    animation_type = ShaderEffectType.Transition_WaterEffect_Show
                                } },
                            new do_event_info
                            {
                                do_event = eventtype.add_ele_to_ui,
                                do_event_delay = 200,
                                do_event_param = new param_info()
                                {
                                    is_create_new = false,
                                    target_uicode = "curr_slt_printtmplt_dynamic_eles",
                                    val_text = "add-to-draw-operate-cache",
                                    val_ele = new uiitem_base
                                    {
                                        id=draw_ele_uicode,
                                        uicode = draw_ele_uicode,
                                        visible = false,
                                        width = photowidth,
                                        height = photoheight,
                                        left = 200,
                                        top = 200,
                                        can_move = true,
                                        can_scale = true,
                                        can_rotate = true,
                                        can_delete = true,
                                        file_path = UC_SignFast.last_draw_file_path,
                                        ext_1= "color"
                                    }
                                }, events_after_done = new List<condition_event_info>{
                                    new condition_event_info
                                    {
                                        // Once the element is added, these run in order: "up" and
                                        // a local click animation run synchronously, then after
                                        // 200 ms "reset-large-sign-draw" is published.
                                        events = new List<do_event_info>{
                                            new do_event_info
                                            {
                                                do_event = eventtype.up, is_asyn = false,
                                                do_event_param = new param_info{
                                                    target_uicode=draw_ele_uicode
                                                }
                                            }  ,
                                            new do_event_info
                                            {
                                                do_event = eventtype.event_ext, is_asyn = false,
                                                do_event_param = new param_info{
                                                    target_uicode=draw_ele_uicode,
                                                    val = "animation_btn_click_slow",
                                                }  ,event_ext_name= "animation_local"
                                            },
                                            new do_event_info
                                            {
                                                do_event = eventtype.publish_subscriber,do_event_delay=200,
                                                do_event_param = new param_info{
                                                    val= "reset-large-sign-draw"
                                                }
                                            }
                                        }
                                    }
                                } }
                        });
                        

                        // Every path returns false; the outcome reaches the rest of the app
                        // through the queued UI events and DataCache.EventResult.
                        return false;
                    }
                    // On cancel, only the sign page is hidden and no element is added to the
                    // template.
                    if (StaticTool.ValStr(StaticTool.Get(GlobalInfo.key_val_dict, finish_sign_key)).ToLower() == "cancel")
                    {
                        Loger.info("用户取消了签名");
                        DataCache.EventResult[ret_key] = false;
                        UI_INST.do_events(new do_event_info
                        {
                            do_event = eventtype.do_animation,
                            do_event_delay = 200,
                            do_event_param = new param_info
                            {
                                target_uicode = "page-sign",
                                visible_after_event = false,
                                animation_type = ShaderEffectType.Transition_WaterEffect_Show
                            }
                        });
                        return false;
                    }

                }
                // Reached only when the wait key no longer holds "1".
                Loger.info("用户放弃签名");
                return false;
            }
            catch (Exception e)
            {
                // Any failure, including a missing or unreadable drawing file, is logged and
                // reported as false.
                DataCache.EventResult[ret_key] = false;
                Loger.error(e);
                return false;
            }
        }

        /// <summary>
        /// 更新笔刷颜色
        /// </summary>
        private static void update_largesign_colors()
        {
            try
            {
                if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey("ele-large-sign")) return;
                // Takes the first UI element registered under this uicode and uses it only if it
                // is a UC_SignFast.
                var ctrl = UI_INST_Uwp.uielement_uiitem_uicode_fe["ele-large-sign"].FirstOrDefault() as UC_SignFast;
                if (ctrl == null) return;

                // Colors are stored per current photo type; a missing key, a value that is not a
                // List of Color, or an empty list leaves the control's colors unchanged.
                var color_key = "draw-brush-" + GlobalInfo.curr_photype.ToString();
                if (!GlobalInfo.key_val_dict_object.ContainsKey(color_key)) return;
                var color_obj = GlobalInfo.key_val_dict_object[color_key] as List<System.Drawing.Color>;
                if (color_obj == null || color_obj.Count < 1) return;

                // Converts each System.Drawing.Color to a Windows.UI.Color, keeping alpha, red,
                // green and blue.
                ctrl.SetColorList(color_obj.Select(a => Windows.UI.Color.FromArgb(a.A, a.R, a.G, a.B)).ToArray());
            }
            catch (Exception e)
            {
                Loger.error(e);
            }
        }

        /// <summary>
        /// 保存签字图
        /// </summary>
        /// <param name="mergename"></param>
        /// <param name="curr_print_item"></param>
        internal static void save_sign_img(string mergename, uiitem_base curr_print_item)
        {
            try
            {
                var itemjson = ImgHelper.ToJsonStr(curr_print_item, Newtonsoft.Json.Formatting.None, 3);
                // Collects the uiitem_base objects found within the print item, which the search
                // below filters.
                var item_list = StaticTool.SearchObjectsWithAttribute<uiitem_base>(curr_print_item);
                // Picks the first visible image layer with the "color" marker whose file exists on
                // disk; if none matches, nothing is saved.
                var sign_item = item_list.FirstOrDefault(a => a.visible
                    && a.layer_type == layertype.Img
                    && StaticTool.ValStr(a.ext_1) == "color"
                    && File.Exists(StaticTool.ValStr(a.file_path)));
                if (sign_item == null) return;
                // Builds the target path in the cache directory's sign folder as
                // "<mergename>-sign.png", then resolves it to an absolute path.
                var new_sign1 = FileNameHelper.GetFmtName($@"{{cache-dir-name}}\sign\{mergename}-sign.png");
                var new_sign2 = FileNameHelper.absolutePath(new_sign1);
                FileNameHelper.CheckDir(new_sign2);
                // Clears any previous file (3 tries, 500 ms apart), because File.Copy without
                // overwrite throws when the destination exists.
                StaticTool.Try_Delete(new_sign2, 3, 500);
                File.Copy(sign_item.file_path, new_sign2);
            }
            catch (Exception e)
            {
                // Errors are only logged, so callers cannot tell whether the copy happened.
                Loger.error(e);
            }
        }
    }
}
