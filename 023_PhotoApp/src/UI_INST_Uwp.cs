/*
 * Builds and keeps up to date the UWP XAML elements that show uiitem_base layout items. Get_View
 * picks a control from the item's layer_type and ext_* strings. SetFeWhenCreate wraps that control
 * when needed and records it in a set of static dictionaries keyed by element, id and uicode;
 * Refresh_View_Uwp later updates the cached element in place instead of rebuilding it, and the
 * remove_cache_* helpers drop those entries. The SetPropertyValue_With_* extensions write one
 * property and then push the change to the WPF or UWP view on the matching dispatcher, optionally
 * after a delay. Image helpers load bitmaps from files (with path-keyed caches) or from preview
 * byte frames, while pointer and visibility handlers run click events and visible-ref/hide-ref
 * rules. All of this state is static and shared, so an item's element must be registered by
 * SetFeWhenCreate before refreshes, property updates or removals can find it by id or uicode.
 */
using Newtonsoft.Json;
using PhotoApp.Enums;
using PhotoApp.Pages;
using PhotoApp.Tool;
using PhotoApp.UC;
using PhotoApp.UC_Uwp;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Media;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using System.Threading.Tasks;
using Windows.Storage.Streams;
using Windows.UI.Core;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Media.Imaging;
using Stretch = global::Windows.UI.Xaml.Media.Stretch;

namespace PhotoApp
{
    public static class UI_INST_Uwp
    {
        /// <summary>
        /// Guard for the check that runs before the "img-start-draw" item's events: 0 means idle
        /// and 1 means a check task is running. do_Uc_MouseLeftButtonDown flips it with
        /// Interlocked.CompareExchange so that overlapping clicks are ignored. The task's finally
        /// block sets it back to 0 whether the check passes, fails or throws.
        /// </summary>
        private static int startDrawAuthInProgress;
        public static WinUwp curr_win_uwp;
        /// <summary>
        /// Running count of byte frames handed to the async ToBitmapImg_Static_Bytes_uwp overload.
        /// It is incremented with Interlocked because calls can arrive from non-UI threads, and it
        /// is read only to throttle logging to frames 1 to 3 and every 60th frame.
        /// </summary>
        private static int previewFrameReceived;
        /// <summary>
        /// Counterpart of previewFrameReceived that counts only frames whose decode actually
        /// reached img.Source. Frames dropped as stale are not counted, so the gap between the two
        /// counters shows how many frames were superseded.
        /// </summary>
        private static int previewFrameDisplayed;
        public static Windows.UI.Xaml.Controls.Grid curr_win_hist_container;

        /// <summary>
        /// Appends an item to the list kept for its uicode, creating the list on first use. Several
        /// items may share one uicode, which is why each code maps to a list. The Contains check
        /// stops the same item from being listed twice when SetFeWhenCreate runs again for it.
        /// </summary>
        public static void uielement_uiitem_uicode_item_set(string code, uiitem_base setitem)
        {
            if (!uielement_uiitem_uicode_item.ContainsKey(code))
            {
                uielement_uiitem_uicode_item[code] = new List<uiitem_base>();
            }

            if (!uielement_uiitem_uicode_item[code].Contains(setitem))
            {
                uielement_uiitem_uicode_item[code].Add(setitem);
            }
        }
        /// <summary>
        /// Same bookkeeping as the item variant, but for elements. SetFeWhenCreate passes the outer
        /// element here, and GetFeContent_Uwp and do_update_visible_by_ref read these lists to
        /// reach every element that shows a given uicode.
        /// </summary>
        public static void uielement_uiitem_uicode_fe_set(string code, FrameworkElement setfe)
        {
            if (!uielement_uiitem_uicode_fe.ContainsKey(code))
            {
                uielement_uiitem_uicode_fe[code] = new List<FrameworkElement>();
            }

            if (!uielement_uiitem_uicode_fe[code].Contains(setfe))
            {
                uielement_uiitem_uicode_fe[code].Add(setfe);
            }
        }

        /// <summary>
        /// Exposes UI_INST's parent map instead of keeping a separate one. set_align and the
        /// fit_to_parent_scl step of correct_fe_update_to_itemval therefore see the same
        /// child-id-to-parent entries as the rest of UI_INST.
        /// </summary>
        public static Dictionary<string, uiitem_base> item_parent_dict => UI_INST.item_parent_dict;

        /// <summary>
        /// ViewBox缩放时，会优先根据子元素的长宽，比例扩大当前元素的大小
        /// </summary>
        public static System.Windows.Size get_size_by_child_for_viewbox_uwp(uiitem_base s, uiitem_base childitem)
        {
            // The size is computed from the first entry of s.ele_childs, whatever was passed as
            // childitem, so that list must hold at least one child. When s is wider than tall, the
            // child's height is kept and the width is stretched to s's aspect ratio; otherwise the
            // child's width is kept and the height is stretched. Example: s is 400×200 and the
            // child is 150 high, so ratio = 2 and the result is 300×150. If s is 200×400 and the
            // child is 150 wide, the result is 150×300. Equal sides take the else branch.
            childitem = s.ele_childs[0];
            double tar_wt = 0;
            double tar_ht = 0;
            if (s.width > s.height)
            {
                var ratio = s.width / s.height;
                tar_wt = childitem.height * ratio;
                tar_ht = childitem.height;
            }
            else
            {
                var ratio = s.height / s.width;
                tar_ht = childitem.width * ratio;
                tar_wt = childitem.width;
            }
            return new System.Windows.Size(tar_wt, tar_ht);
        }

        /// <summary>
        /// Builds the XAML element for one layout item, or returns the refreshed cached one. It
        /// returns null when need_load is false, when ext_1 is exactly "force-load-not", when
        /// UI_INST.isUwp rejects the item, when no branch below produces content, or when any step
        /// throws (the exception is logged). Content is chosen in this order: a TypeByName entry in
        /// ext_1, then a .gif file on an Img or Media layer, then the layer_type branches. The
        /// result is the outer element from SetFeWhenCreate, already registered in the static maps.
        /// </summary>
        public static UIElement Get_View(uiitem_base s)
        {
            if (!s.need_load) return null;
            if (System.StaticTool.ValStr(s.ext_1) == "force-load-not") return null;

            if (!UI_INST.isUwp(s))
            {
                return null;
            }

            try
            {
                // Ids of items that can be moved, rotated or scaled, or that carry the design
                // "is_design_addnew" marker, are collected for the manipulation code. This happens
                // before the cache check, so a call that ends in a refresh also adds the id.
                if (s.can_move || s.can_rotate || s.can_scale || s.ext_10 == "is_design_addnew")
                {
                    itemid_can_operate_movescalerotate.Add(s.id);
                }

                // An id already in uiid_fe_dict_cache has a live element from an earlier call.
                // That element is updated in place by Refresh_View_Uwp instead of being rebuilt,
                // and none of the normalisation steps below run for it.
                if (uiid_fe_dict_cache.ContainsKey(s.id))
                {
                    var v = Refresh_View_Uwp(s);
                    return v;
                }
                // The four UI_INST corrections run before any control reads width, height, left or
                // top, so every constructor below sees the corrected geometry.
                // Ext_Before_GetViewNewCreate may return a different item object, which is why s
                // is reassigned and used from here on.
                System.UI_INST.reset_loc_size(s);
                System.UI_INST.correct_cut_type_container(s);
                System.UI_INST.correct_img_scale(s);
                System.UI_INST.correct_relative_location(s);

                s = s.Ext_Before_GetViewNewCreate();

                // fe stays null here. SetFeWhenCreate decides whether the outer element is a
                // UC_Viewbox_Corner_Visual_Uwp wrapper or fe_content itself.
                FrameworkElement fe = null;
                FrameworkElement fe_content = null;

                if (System.StaticTool.ValStr(s.ext_1).Contains("TypeByName:"))
                {
                    // ext_1 is treated as a ';'-separated list. The first segment containing
                    // "TypeByName:" names the type, with the marker stripped. Example: ext_1
                    // "a;TypeByName:UC_Foo;b" passes "UC_Foo" to ElementFactory.CreateElement.
                    // This branch takes precedence over every layer_type rule.
                    string type_name = System.StaticTool.ValStr(System.StaticTool.ValStr(s.ext_1).Split(';').FirstOrDefault(a => a.Contains("TypeByName:"))).Replace("TypeByName:", "");
                    fe_content = PhotoApp.Tool2.ElementFactory.CreateElement(type_name, s);
                }
                else if ((s.layer_type == layertype.Img || s.layer_type == layertype.Media || s.layer_type == layertype.Media) && System.StaticTool.ValStr(s.file_path).ToLower().EndsWith(".gif"))
                {
                    // A .gif path on an Img or Media layer goes to UC_GifImage before layer_type
                    // is looked at. The path is lowercased before the comparison, so ".GIF"
                    // matches too.
                    fe_content = new PhotoApp.UC_Uwp.UC_GifImage(s);
                }
                else
                {
                    // For image, gif and media layers, the file extension overrides the stored
                    // layer_type, and the new type is written back into the item. Example: an Img
                    // layer whose file_path ends in ".MOV" becomes Media and reaches the media
                    // branch further down. A path with none of the listed endings keeps its type.
                    if (s.layer_type == layertype.Img || (int)s.layer_type == (int)layertype.Gif || s.layer_type == layertype.Media || s.layer_type == layertype.Media)
                    {
                        if (System.StaticTool.ValStr(s.file_path).ToLower().EndsWith(".gif")) s.layer_type = layertype.Gif;
                        else if (new string[] { ".mp4", ".avi", ".mov", ".wmv", ".flv" }.Any(a => System.StaticTool.ValStr(s.file_path).ToLower().EndsWith(a))) s.layer_type = layertype.Media;
                    }

                    if (s.layer_type == layertype.BG_Container)
                    {
                        // Only the exact ext_1 value "BG_Container_ViewBox" builds a Viewbox
                        // around the first child. Other BG_Container items fall through to the
                        // control choices below.
                        if (s.ext_1 == "BG_Container_ViewBox")
                        {
                            uiitem_base childitem = null;
                            // Without children, fe_content stays null and Get_View returns null
                            // for this container. The child's element is built by a recursive
                            // Get_View call, so it is registered in the static maps like any other
                            // item before it is placed in the Grid.
                            if (s.ele_childs != null && s.ele_childs.Any())
                            {
                                childitem = s.ele_childs[0];
                                var tar_size = get_size_by_child_for_viewbox_uwp(s, childitem);
                                var child_ele = Get_View(childitem) as FrameworkElement;
                                // The Grid takes the size from get_size_by_child_for_viewbox_uwp.
                                // The Viewbox's Uniform stretch therefore scales a box with the
                                // container's aspect ratio rather than the child's own.
                                Grid c = new Grid() { Width = tar_size.Width, Height = tar_size.Height };
                                c.Children.Add(child_ele);

                                var vb = new Viewbox();
                                vb.Child = c;
                                vb.Stretch = Stretch.Uniform;
                                fe_content = vb;
                                fe_content.DataContext = s;
                            }
                        }
                        else
                        {
                            // re_sum_size selects UC_BG_ViewBox_Uwp outright. Otherwise ext_1 is
                            // tested with Contains in the order written: a value holding both
                            // "UC_BG_Scroll" and "UC_StyleList" gets the scroll control, and a
                            // value holding neither gets UC_BG_Uwp.
                            if (!s.re_sum_size)
                            {
                                if (System.StaticTool.ValStr(s.ext_1).Contains("UC_BG_Scroll"))
                                {
                                    fe_content = new UC_BG_Scroll_Uwp(s);
                                }
                                else if (System.StaticTool.ValStr(s.ext_1).Contains("UC_StyleList"))
                                {
                                    fe_content = new UC_StyleList_Uwp(s);
                                }
                                else fe_content = new UC.UC_BG_Uwp(s);
                            }
                            else fe_content = new UC_BG_ViewBox_Uwp(s);
                        }

                    }
                    else if (s.layer_type == layertype.RealLive)
                    {
                        fe_content = new UC.UC_TakePho_Uwp(s);
                    }
                    else if (s.layer_type == layertype.DrawingName)
                    {
                        fe_content = new UC.UC_DrawingName_Uwp(s);
                    }
                    else if (s.layer_type == layertype.PrintCountValue)
                    {
                        fe_content = new UC.UC_PrintCountValue_Uwp(s);
                    }
                    else if (s.layer_type == layertype.Text)
                    {
                        // ext_3 picks the text variant by exact match. Any other value, null
                        // included, yields UC_Text_Uwp.
                        if (s.ext_3 == "UC_Text_Split")
                        {
                            fe_content = new UC.UC_Text_Split_Uwp(s);
                        }
                        else if (s.ext_3 == "UC_Text_Stroke")
                        {
                            fe_content = new UC_Uwp.UC_Text_Stroke_Uwp(s);
                        }
                        else if (s.ext_3 == "PureText")
                        {
                            fe_content = new UC.UC_TextPure_Uwp(s);
                        }
                        else fe_content = new UC.UC_Text_Uwp(s);
                    }
                    else if (s.layer_type == layertype.TextInput)
                    {
                        fe_content = new UC.UC_TextInput_Uwp(s);
                    }
                    else if ((int)s.layer_type == (int)layertype.TextSelect)
                    {
                        fe_content = new UC.UC_TextSelect_Uwp(s);
                    }
                    else if ((int)s.layer_type == (int)layertype.PageCountDownPath)
                    {
                        fe_content = new UC.UC_PageCountDownPath_Uwp(s);
                    }
                    else if (s.layer_type == layertype.PageLoading)
                    {
                        // Loading controls are stored in item_loading_dict keyed by their item, so
                        // other code can reach the loading control that belongs to an item.
                        // Building the same item again replaces the entry. Only ext_1 exactly
                        // "UC_Loading_Common_ByImg" selects the image-based control; every other
                        // value gets UC_Loading6_Uwp.
                        string ext_1 = System.StaticTool.ValStr(s.ext_1);
                        if (ext_1 == "UC_Loading_Common_ByImg")
                        {
                            fe_content = new UC.UC_Loading_Common_Uwp(s, false);
                            item_loading_dict[s] = (fe_content as UC.UC_Loading_Common_Uwp);
                        }
                        else
                        {
                            fe_content = new UC.UC_Loading6_Uwp(s);
                            item_loading_dict[s] = (fe_content as UC.UC_Loading6_Uwp);
                        }
                    }
                    else if ((int)s.layer_type == (int)layertype.Ext)
                    {
                        // For Ext layers, the first five names are matched exactly and the rest by
                        // substring, in the order written, so the first test that matches wins.
                        // For example, a value containing both "SltImg" and "SltText" gets
                        // UC_SltImg_Uwp. When nothing matches, fe_content stays null and the item
                        // gets no view.
                        string ext_1 = System.StaticTool.ValStr(s.ext_1);
                        if (ext_1 == "ListHist")
                        {
                            try
                            {
                                // A failure while building the history list is logged here and
                                // leaves fe_content null. Get_View then returns null for this item
                                // without reaching the outer catch.
                                fe_content = UwpHistHelper.add_img_lst(s);
                            }
                            catch (System.Exception ex)
                            {
                                Loger.error(ex);
                            }
                        }
                        else if (ext_1 == "UC_BG_List")
                        {
                            fe_content = new UC.UC_BG_List_Uwp(s);
                        }
                        else if (ext_1 == "UC_PrintAni")
                        {
                            // UC_PrintAni_Uwp receives only the rounded width and height, not the
                            // item. item_printani_dict links the control back to its item for
                            // later lookups.
                            fe_content = new UC.UC_PrintAni_Uwp(System.StaticTool.RoundInt(s.width), System.StaticTool.RoundInt(s.height));
                            item_printani_dict[s] = fe_content as UC.UC_PrintAni_Uwp;
                        }
                        else if (ext_1 == "UC_Loading5")
                        {
                            fe_content = new UC.UC_Loading5_Uwp(s, true);
                            item_loading_dict[s] = (fe_content as UC.UC_Loading5_Uwp);
                        }
                        else if (ext_1 == "UC_Loading_Common_ByImg")
                        {
                            fe_content = new UC.UC_Loading_Common_Uwp(s, false);
                            item_loading_dict[s] = (fe_content as UC.UC_Loading_Common_Uwp);
                        }
                        else if (ext_1.Contains("DropShadowEffectUwp"))
                        {
                            // The shadow layer comes from Effect_Shadow_Layer_FakeByWpf.Get,
                            // called with the item and a fixed 20d argument.
                            fe_content = UC.Effect_Shadow_Layer_FakeByWpf.Get(s, 20d);
                        }
                        else if (ext_1.Contains("HistSltBorder"))
                        {
                            var hs = new UC.UC_HistSltBorder(s);
                            fe_content = hs;
                        }
                        else if (ext_1.Contains("SltThick"))
                        {
                            fe_content = new UC_Uwp.UC_SltThick_Uwp(s);
                        }
                        else if (ext_1.Contains("PenColor"))
                        {
                            fe_content = new UC_Uwp.UC_SltColor_Uwp(s);
                        }
                        else if (ext_1.Contains("SltImg"))
                        {
                            fe_content = new UC_Uwp.UC_SltImg_Uwp(s);
                        }
                        else if (ext_1.Contains("SltText"))
                        {
                            fe_content = new UC_Uwp.UC_SltFont_Uwp(s);
                        }
                        else if (ext_1.Contains("TransTextBox"))
                        {
                            fe_content = new UC.UC_TransTextBox_Uwp(s);
                        }
                        else if (ext_1.Contains("custom-score"))
                        {
                            fe_content = new UC.UC_Score_Uwp(s);
                        }

                    }
                    else if (s.layer_type == layertype.PureColor)
                    {
                        // ext_1 exactly "Ellipse" draws an Ellipse whose stroke width is the Left
                        // part of border_thickness. Any other PureColor item becomes a Border with
                        // four separate corner radii.
                        if (s.ext_1 == "Ellipse")
                        {
                            fe_content =
                             new Windows.UI.Xaml.Shapes.Ellipse()
                             {
                                 Fill = StaticToolUwp.ToBrush_Uwp(s.bg_color),
                                 Stroke = StaticToolUwp.ToBrush_Uwp(s.border_color),
                                 StrokeThickness = System.StaticTool.ToThickness(s.border_thickness).Left,
                             };
                        }
                        else
                        {
                            fe_content = new Windows.UI.Xaml.Controls.Border()
                            {
                                BorderThickness = StaticToolUwp.ToThickness_Uwp(s.border_thickness),
                                BorderBrush = StaticToolUwp.ToBrush_Uwp(s.border_color),
                                Background = StaticToolUwp.ToBrush_Uwp(s.bg_color),
                                CornerRadius = new Windows.UI.Xaml.CornerRadius(s.corner_topLeft, s.corner_topRight, s.corner_bottomRight, s.corner_bottomLeft),
                            };
                            // Only the Border branch positions and sizes itself here and runs
                            // set_align. SetFeWhenCreate skips its own set_align call for exactly
                            // this case (PureColor with ext_1 not "Ellipse"). set_align adds the
                            // offset into s.left and s.top, so a second call would move the item
                            // twice.
                            fe_content.DataContext = s;
                            Windows.UI.Xaml.Controls.Canvas.SetLeft(fe_content, s.left);
                            Windows.UI.Xaml.Controls.Canvas.SetTop(fe_content, s.top);

                            fe_content.Width = s.width;
                            fe_content.Height = s.height;

                            if (s.enable_align_correct)
                            {
                                set_align(fe_content, s);
                            }
                        }
                    }
                    else if (s.layer_type == layertype.Img && (string.IsNullOrWhiteSpace(s.file_path) || !s.file_path.ToLower().EndsWith(".mp4")))
                    {
                        // Negative sizes are clamped to 0 because XAML rejects a negative Width or
                        // Height. The stretch value is cast directly from the item's enum, so its
                        // numbering must match Windows.UI.Xaml.Media.Stretch.
                        Windows.UI.Xaml.Controls.Image img = new Windows.UI.Xaml.Controls.Image()
                        {
                            Width = Math.Max(0, s.width),
                            Height = Math.Max(0, s.height),
                            Stretch = (Stretch)s.stretch,
                        };

                        fe_content = img;
                        // img_item_dict records which item owns this Image. GetBgImg_Uwp then
                        // resolves the item's image path and loads it through the path-keyed
                        // bitmap caches.
                        img_item_dict[fe_content] = s;

                        GetBgImg_Uwp(s, img);
                    }
                    else if ((int)s.layer_type == (int)layertype.Gif)
                    {
                        fe_content = new PhotoApp.UC_Uwp.UC_GifImage(s);
                    }
                    else if (s.layer_type == layertype.Media || (s.layer_type == layertype.Img && !string.IsNullOrWhiteSpace(s.file_path) && s.file_path.ToLower().EndsWith(".mp4")))
                    {
                        // ext_1 exactly "MediaPlayerElement" selects the MediaPlayer-based
                        // control; any other value gets a MediaElement. Both resolve the file
                        // through FileNameHelper.absolutePath.
                        if (System.StaticTool.ValStr(s.ext_1) == "MediaPlayerElement")
                        {
                            var me = new Windows.UI.Xaml.Controls.MediaPlayerElement();
                            me.Stretch = (Stretch)s.stretch.GetHashCode();
                            me.Source = Windows.Media.Core.MediaSource.CreateFromUri(new System.Uri(FileNameHelper.absolutePath(System.StaticTool.ValStr(s.file_path))));
                            me.AutoPlay = s.is_auto_play;
                            // Looping, mute and playback are set on me.MediaPlayer inside Loaded,
                            // once the element is in the tree. With is_media_loop, the player gets
                            // IsLoopingEnabled and also a MediaEnded handler that seeks to zero
                            // and plays again.
                            me.Loaded += delegate (object sender, RoutedEventArgs args)
                            {
                                me.MediaPlayer.IsLoopingEnabled = s.is_media_loop;
                                me.MediaPlayer.IsMuted = !s.is_audio_enable;
                                if (s.is_media_loop)
                                {
                                    me.MediaPlayer.MediaEnded += delegate (Windows.Media.Playback.MediaPlayer player, object obj)
                                    {
                                        me.MediaPlayer.PlaybackSession.Position = TimeSpan.Zero;
                                        me.MediaPlayer.Play();
                                    };
                                }
                                if (s.is_auto_play)
                                {
                                    me.MediaPlayer.Play();
                                }
                            };
                            fe_content = me;
                        }
                        else
                        {
                            // MediaElement path: SetSourceLocal leaves Source null when the file
                            // is missing. Looping goes through the shared UI_INST_MediaEnded
                            // handler, and sound is switched with Volume 1 or 0 rather than with
                            // IsMuted.
                            var me = new Windows.UI.Xaml.Controls.MediaElement();
                            me.Stretch = (Stretch)s.stretch.GetHashCode();
                            me.SetSourceLocal(FileNameHelper.absolutePath(System.StaticTool.ValStr(s.file_path)));
                            me.AutoPlay = s.is_auto_play;
                            if (s.is_media_loop)
                            {
                                me.MediaEnded += UI_INST_MediaEnded;
                            }
                            if (s.is_audio_enable) me.Volume = 1;
                            else me.Volume = 0;
                            fe_content = me;
                        }
                    }
                    else if (s.layer_type == layertype.Audio)
                    {
                        // Audio items only register a SoundPlayer for .wav files and produce no
                        // element, so fe_content stays null and Get_View returns null for them. A
                        // player is created at most once per uicode, because any existing entry in
                        // audios_uiitem with the same uicode blocks a new one.
                        if (!string.IsNullOrWhiteSpace(s.file_path))
                        {
                            if (s.file_path.ToLower().EndsWith(".wav"))
                            {
                                if (!audios_uiitem.Any(a => a.Value.uicode == s.uicode))
                                {
                                    string p = System.FileNameHelper.absolutePath(s.file_path);
                                    if (System.IO.File.Exists(p))
                                    {
                                        byte[] fbs = null;
                                        // The file is read under GlobalInfo.FileOperateCommonLock,
                                        // the same lock the image reader uses. The player receives
                                        // the bytes as an in-memory stream, and LoadAsync starts
                                        // loading without blocking the caller.
                                        lock (GlobalInfo.FileOperateCommonLock)
                                        {
                                            fbs = System.IO.File.ReadAllBytes(p);
                                        }
                                        var player = new SoundPlayer(new System.IO.MemoryStream(fbs));
                                        player.LoadAsync();
                                        audios_uiitem.Add(player, s);
                                    }
                                }
                            }
                        }
                    }
                }

                // Returning here, before SetFeWhenCreate, keeps items without content out of every
                // cache. A later Get_View for the same id therefore tries to build the element
                // again.
                if (fe_content == null) return null;

                // Multi-click items get their counting PointerPressed handler on the content
                // element. SetFeWhenCreate then leaves out the normal click handler for them, so
                // their events run only through the click counter.
                if (System.StaticTool.ValStr(s.ext_1) == "enable-multi-click") BindMultiClick(fe_content, s);

                // Each Ext hook around SetFeWhenCreate may return a different item object. The
                // last one returned is the one synced to the element.
                s = s.Ext_Before_SetFeWhenCreate();
                var fes = SetFeWhenCreate(fe, fe_content, s);
                s = s.Ext_After_SetFeWhenCreate();

                // fes[0] is the outer element (the corner-visual wrapper or the content itself)
                // and fes[1] is the content. correct_fe_update_to_itemval pushes the item's values
                // into IReset elements and applies fit_to_parent_scl sizing.
                var fe_result = fes[0];
                s.correct_fe_update_to_itemval(fe_result);

                // A centred origin makes later scale and rotate render transforms pivot around the
                // middle of the element. last_new_create_uicode records the item built most
                // recently.
                fe_result.RenderTransformOrigin = new Windows.Foundation.Point(.5, .5);
                GlobalInfo.last_new_create_uicode = s.uicode;
                return fe_result;
            }
            catch (System.Exception ex)
            {
                Loger.error(ex);
            }
            return null;
        }

        /// <summary>
        /// Empty or missing paths clear Source instead of throwing, so a media item whose file is
        /// gone shows nothing. Otherwise the absolute path becomes a file Uri.
        /// </summary>
        public static void SetSourceLocal(this MediaElement me, string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                me.Source = null;
                return;
            }

            me.Source = new System.Uri(filePath);
        }

        /// <summary>
        /// Stream-based variant: it opens the file as a StorageFile and passes a read stream, with
        /// the file's content type, to SetSource. It follows the same empty-or-missing rule as
        /// SetSourceLocal, and it must be awaited before the source is set.
        /// </summary>
        public static async Task SetSourceLocal2(this MediaElement me, string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                me.Source = null;
                return;
            }

            var file = await Windows.Storage.StorageFile.GetFileFromPathAsync(filePath);
            var stream = await file.OpenAsync(Windows.Storage.FileAccessMode.Read);
            me.SetSource(stream, file.ContentType);
        }

        /// <summary>
        /// Loop handler for MediaElement. On MediaEnded it rewinds to zero and plays again, running
        /// through begin_do_ui on the element's own dispatcher.
        /// </summary>
        private static void UI_INST_MediaEnded(object sender, RoutedEventArgs e)
        {
            MediaElement me = sender as MediaElement;
            StaticTool.begin_do_ui(me, delegate
            {
                me.Position = TimeSpan.Zero;
                me.Play();
            });
        }

        /// <summary>
        /// Shorthand that routes to the UWP refresh.
        /// </summary>
        public static UIElement Refresh_View(uiitem_base s)
            => Refresh_View_Uwp(s);
        /// <summary>
        /// 刷新已经加载过的uiview
        /// </summary>
        public static UIElement Refresh_View_Uwp(uiitem_base s)
        {
            // Refresh_View_Uwp and Get_View call each other only in opposite cases (a cached id
            // here, an uncached id in Get_View), so the pair cannot loop. On the cached path,
            // correct_img_scale is the only creation-time correction that runs again.
            try
            {
                FrameworkElement fe = null;
                FrameworkElement fe_content = null;
                if (uiid_fe_dict_cache.ContainsKey(s.id))
                {

                    System.UI_INST.correct_img_scale(s);

                    fe = uiid_fe_dict_cache[s.id] as FrameworkElement;
                    // The content is found through container_ele_dict, which SetFeWhenCreate fills
                    // for every element it registers. A missing pair raises KeyNotFoundException,
                    // which the catch below logs before returning null.
                    fe_content = container_ele_dict[uiid_fe_dict_cache[s.id] as FrameworkElement];
                    // The property writes go through begin_do_ui with fe, so they run on that
                    // element's dispatcher. DataContext and uielement_uiitem are reset to s, which
                    // lets a replacement item object take over an existing element.
                    StaticTool.begin_do_ui(fe, delegate
                    {
                        fe.DataContext = s;

                        uielement_uiitem[fe] = s;
                        fe.Visibility = s.visible ? Visibility.Visible : Visibility.Collapsed;
                        fe.Opacity = s.opacity;

                        fe.Width = s.width;
                        fe.Height = s.height;

                        // With enable_align_correct on, the Canvas position is not rewritten,
                        // because set_align already wrote the aligned position when the element
                        // was built.
                        if (!s.enable_align_correct)
                        {
                            Windows.UI.Xaml.Controls.Canvas.SetLeft(fe, s.left);
                            Windows.UI.Xaml.Controls.Canvas.SetTop(fe, s.top);
                        }
                    });

                    // Only items with an entry in MainWindow.solu_itemid_childs_dict get the
                    // deeper refresh. Their child items are marked is_del_into_cache = false,
                    // ILoadItems content reloads its children, and the item's values are pushed
                    // through correct_fe_update_to_itemval. Other items return after the basic
                    // property update.
                    if (MainWindow.solu_itemid_childs_dict.ContainsKey(s.id))
                    {
                        var lst = MainWindow.solu_itemid_childs_dict[s.id];
                        foreach (var item in lst)
                        {
                            item.is_del_into_cache = false;
                        }

                        if (fe_content is ILoadItems)
                        {
                            (fe_content as ILoadItems).LoadItems();
                        }

                        StaticTool.begin_do_ui(fe, delegate
                        {
                            correct_fe_update_to_itemval(s, fe);
                        });
                    }
                    return fe;
                }
                else return Get_View(s);
            }
            catch (System.Exception ex)
            {
                Loger.error(ex);
                return null;
            }
        }
        /// <summary>
        /// Pushes an item's values into an element and, for containers, into the content as well. A
        /// null element returns at once. IReset elements get UpdateToItemVal with the item returned
        /// by the Ext_Before hook, and IViewContainer elements recurse into ContentEle with that
        /// same item. Size and Canvas position then come from s. In design mode, Image and
        /// UC_GifImage elements also reload their source.
        /// </summary>
        internal static void correct_fe_update_to_itemval(this uiitem_base s, FrameworkElement fe)
        {
            if (fe == null) return;
            if (fe is IReset)
            {
                s = s.Ext_Before_correct_fe_update_to_itemval();
                (fe as IReset).UpdateToItemVal(s);
            }

            if (fe is IViewContainer)
            {
                var c_fe = (fe as IViewContainer).ContentEle as FrameworkElement;
                correct_fe_update_to_itemval(s, c_fe);
            }

            fe.Width = s.width;
            fe.Height = s.height;
            Windows.UI.Xaml.Controls.Canvas.SetLeft(fe, s.left);
            Windows.UI.Xaml.Controls.Canvas.SetTop(fe, s.top);

            // fit_to_parent_scl replaces the plain position and size with insets from the parent.
            // Example: a parent at left 100, top 50, size 500×300, with insets left 20, right 30,
            // top 10, bottom 10, gives left 120, top 60, width 450 and height 280, each passed
            // through RoundInt. Items without a parent entry keep the plain values.
            if (s.fit_to_parent_scl)
            {
                if (item_parent_dict.ContainsKey(s.id))
                {
                    // cache_loc_size is called for both the item and the parent before the
                    // parent's values are read.
                    System.UI_INST.cache_loc_size(s);
                    var parent = item_parent_dict[s.id];
                    System.UI_INST.cache_loc_size(parent);
                    var tmp_result = parent.left + s.fit_to_parent_scl_left;
                    Windows.UI.Xaml.Controls.Canvas.SetLeft(fe, System.StaticTool.RoundInt(tmp_result));
                    tmp_result = parent.top + s.fit_to_parent_scl_top;
                    Windows.UI.Xaml.Controls.Canvas.SetTop(fe, System.StaticTool.RoundInt(tmp_result));
                    tmp_result = (parent.width - s.fit_to_parent_scl_left - s.fit_to_parent_scl_right);
                    fe.Width = System.StaticTool.RoundInt(tmp_result);
                    tmp_result = (parent.height - s.fit_to_parent_scl_top - s.fit_to_parent_scl_bottom);
                    fe.Height = System.StaticTool.RoundInt(tmp_result);
                }
            }

            if (fe is Image || fe is UC_Uwp.UC_GifImage)
            {
                if (System.GlobalInfo.design_mode_enable) System.StaticTool.do_update_imgsource_uwp(s, null);
            }
        }

        /// <summary>
        /// Loading controls built by Get_View, keyed by their item, so callers can find the loading
        /// control that belongs to an item.
        /// </summary>
        public static Dictionary<uiitem_base, FrameworkElement> item_loading_dict = new Dictionary<uiitem_base, Windows.UI.Xaml.FrameworkElement>();
        /// <summary>
        /// Print animation controls built for UC_PrintAni Ext items, keyed by their item.
        /// </summary>
        public static Dictionary<uiitem_base, PhotoApp.UC.UC_PrintAni_Uwp> item_printani_dict = new Dictionary<uiitem_base, PhotoApp.UC.UC_PrintAni_Uwp>();

        public static Dictionary<string, IntPtr> pagecat_process = new Dictionary<string, IntPtr>();

        public static Dictionary<string, WinPage> pagecat_window = new Dictionary<string, WinPage>();
        public static Dictionary<string, string> id_pagecat_dict = new Dictionary<string, string>();
        public static Dictionary<string, string> code_pagecat_dict = new Dictionary<string, string>();


        private static void ItemContainer_Tapped(object sender, Windows.UI.Xaml.Input.TappedRoutedEventArgs e)
        {

        }

        /// <summary>
        /// Maps each outer element to its item. It is written by SetFeWhenCreate and
        /// Refresh_View_Uwp and cleared by the remove_cache_* helpers.
        /// </summary>
        public static Dictionary<Windows.UI.Xaml.FrameworkElement, uiitem_base> uielement_uiitem = new Dictionary<Windows.UI.Xaml.FrameworkElement, uiitem_base>();
        /// <summary>
        /// Item by id. SetFeWhenCreate stores the latest item object for each id.
        /// </summary>
        public static Dictionary<string, uiitem_base> uielement_uiitem_id_item = new Dictionary<string, uiitem_base>();
        /// <summary>
        /// Outer element by id. The UWP branches of SetPropertyValue_With_* look elements up here
        /// and return without touching the UI when the id is absent.
        /// </summary>
        public static Dictionary<string, Windows.UI.Xaml.FrameworkElement> uielement_uiitem_id_fe = new Dictionary<string, FrameworkElement>();
        /// <summary>
        /// Ids collected by Get_View for items that can be moved, rotated or scaled, or that carry
        /// the design add marker.
        /// </summary>
        public static List<string> itemid_can_operate_movescalerotate = new List<string>();
        /// <summary>
        /// Flag for a text box being focused. Fe_PointerPressed clears it on a click over a
        /// non-Text item and hides the touch keyboard.
        /// </summary>
        internal static bool Focus_TextBox_Going = false;
        /// <summary>
        /// Decode width in pixels, per absolute image path. Entries of 0 or less are ignored by the
        /// decode helpers.
        /// </summary>
        public static Dictionary<string, int> ImgDecodeWidthDict = new Dictionary<string, int>();
        public static Dictionary<string, List<uiitem_base>> uielement_uiitem_uicode_item = new Dictionary<string, List<uiitem_base>>();
        public static Dictionary<string, List<FrameworkElement>> uielement_uiitem_uicode_fe = new Dictionary<string, List<FrameworkElement>>();

        /// <summary>
        /// One SoundPlayer per .wav audio item, keyed by the player. Get_View checks the values by
        /// uicode, so each uicode gets a single player.
        /// </summary>
        public static Dictionary<SoundPlayer, uiitem_base> audios_uiitem = new Dictionary<SoundPlayer, uiitem_base>();
        public static Dictionary<SoundPlayer, uiitem_base> audios_uiitem_other = new Dictionary<SoundPlayer, uiitem_base>();
        /// <summary>
        /// Maps each Image element to the item whose picture it shows. It is filled by the Img
        /// branch of Get_View.
        /// </summary>
        public static Dictionary<FrameworkElement, uiitem_base> img_item_dict = new Dictionary<FrameworkElement, uiitem_base>();

        /// <summary>
        /// Maps content elements to outer elements. When no wrapper is used, the two are the same
        /// object, so the entry maps an element to itself.
        /// </summary>
        public static Dictionary<FrameworkElement, FrameworkElement> ele_container_dict = new Dictionary<FrameworkElement, FrameworkElement>();
        /// <summary>
        /// Maps outer elements to content elements, the reverse of ele_container_dict.
        /// Refresh_View_Uwp and GetFeContent_Uwp rely on it.
        /// </summary>
        public static Dictionary<FrameworkElement, FrameworkElement> container_ele_dict = new Dictionary<FrameworkElement, FrameworkElement>();
        /// <summary>
        /// Id to outer element. An id being present here is what makes Get_View refresh instead of
        /// building a new element.
        /// </summary>
        public static Dictionary<string, UIElement> uiid_fe_dict_cache = new Dictionary<string, UIElement>();
        public static List<UIElement> eles_remove_stillincache = new List<UIElement>();
        internal static object eles_remove_stillincache_locker = new object();
        public static List<string> EventIdUnvalid = new List<string>();
        private static object EventIdUnvalidLocker = new object();
        public static bool Test_ShowView = false;
        public static string Test_ShowView_TargetUICode = "text-ready";
        /// <summary>
        /// Serialises ToBitmapImg_Static_uwp, including its cache lookups and any file decode it
        /// triggers.
        /// </summary>
        private static object locker_ToBitmapImg_Static = new object();
        /// <summary>
        /// Weakly held bitmaps by absolute path. This cache is consulted only after the strong
        /// cache misses.
        /// </summary>
        internal static Dictionary<string, System.WeakReference<BitmapSource>> bitmap_img_dict_cache_uwp = new Dictionary<string, System.WeakReference<BitmapSource>>();
        /// <summary>
        /// Bitmaps held for as long as their entry stays, keyed by absolute path. It is filled by
        /// ToBitmapImg_Static_Bytes_uwp after each successful decode.
        /// </summary>
        internal static Dictionary<string, BitmapSource> bitmap_img_dict_cache_uwp_strong = new Dictionary<string, BitmapSource>();
        internal static Dictionary<string, BitmapImage> cache_map_maskbg = new Dictionary<string, BitmapImage>();
        /// <summary>
        /// Last observed visibility per uicode. OnVisibilityChanged writes it and
        /// do_update_visible_by_ref reads it; a uicode not yet recorded falls back to the item's
        /// visible flag.
        /// </summary>
        internal static Dictionary<string, bool> code_visible_dict = new Dictionary<string, bool>();


        /// <summary>
        /// Loads an item's background picture into img. The path comes from UI_INST.GetBgImgPath,
        /// using the global instance unless ginfo is given. With enable_img_decode_scl, the width
        /// passed on is s.width × GlobalInfo.img_decode_scl (for example 400 × 0.5 = 200);
        /// otherwise it is -1.
        /// </summary>
        public static void GetBgImg_Uwp(this uiitem_base s, Image img, System.GlobalInfoInst ginfo = null)
        {
            if (ginfo == null) ginfo = System.GlobalInfo.Instance;
            var imgpath = System.StaticTool.ValStr(System.UI_INST.GetBgImgPath(s, ginfo));
            img.ToBitmapImg_Static_uwp(imgpath, s.enable_img_decode_scl ? (s.width * System.GlobalInfo.img_decode_scl) : -1);
        }
        /// <summary>
        /// 根据文本图像路径读取图像到指定img控件
        /// </summary>
        public static void ToBitmapImg_Static_uwp(this Image img, string imgpath, double decode_wd = -1, bool isWeakFeference = false)
        {
            try
            {
                if (img == null)
                {
                    return;
                }
                // Everything below runs under locker_ToBitmapImg_Static, so concurrent loads are
                // serialised, including the file read and decode on a cache miss.
                lock (locker_ToBitmapImg_Static)
                {

                    // The path is made absolute before the existence check and before it is used
                    // as a cache key, so relative and absolute forms of the same file share one
                    // entry. A missing file clears the image.
                    imgpath = System.FileNameHelper.absolutePath(imgpath);
                    if (string.IsNullOrWhiteSpace(imgpath) || !File.Exists(imgpath))
                    {
                        img.Source = null;
                        return;
                    }

                    var itmData = img.DataContext as uiitem_base;

                    // The strong cache is checked first and the weak one second. Only a path found
                    // in neither is read from disk and decoded.
                    if (bitmap_img_dict_cache_uwp_strong.ContainsKey(imgpath))
                    {
                        var img_cached = bitmap_img_dict_cache_uwp_strong[imgpath];
                        img.Source = img_cached;
                    }
                    else if (bitmap_img_dict_cache_uwp.ContainsKey(imgpath))
                    {
                        if (bitmap_img_dict_cache_uwp[imgpath].TryGetTarget(out BitmapSource img_cached))
                        {
                            img.Source = img_cached;
                        }
                    }
                    else
                    {
                        img.ToBitmapImg_Static_Bytes_uwp(imgpath, decode_wd);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Synchronous file decode. Paths ending in .gif or .db are logged and skipped without
        /// changing img.Source. Other files are read under FileOperateCommonLock and decoded on the
        /// calling thread by GetImageFrame. Read failures and decode failures are logged by
        /// separate catches, and the outer one adds the path.
        /// </summary>
        public static void ToBitmapImg_Static_Bytes_uwp(this Image img, string imgpath, double decode_wd = -1)
        {
            imgpath = System.FileNameHelper.absolutePath(imgpath);
            if (string.IsNullOrWhiteSpace(imgpath)) return;
            if (!File.Exists(imgpath)) return;

            if (System.StaticTool.ValStr(imgpath).ToLower().EndsWith(".gif"))
            {
                System.Loger.info("img.dec", "不对图像进行gif解码：" + imgpath);
            }
            else if (System.StaticTool.ValStr(imgpath).ToLower().EndsWith(".db"))
            {
                System.Loger.info("img.dec", "不对.db解码：" + imgpath);
            }
            else
            {
                try
                {
                    byte[] bs = null;
                    lock (GlobalInfo.FileOperateCommonLock)
                    {
                        bs = System.IO.File.ReadAllBytes(imgpath);
                    }
                    try
                    {
                        var img_tmp = bs.GetImageFrame();
                        // The DecodePixelWidth from ImgDecodeWidthDict is applied only after
                        // SetSource has already run in GetImageFrame.
                        if (ImgDecodeWidthDict.ContainsKey(imgpath) && ImgDecodeWidthDict[imgpath] > 0)
                        {
                            img_tmp.DecodePixelWidth = ImgDecodeWidthDict[imgpath];
                        }

                        // A successful decode stays in bitmap_img_dict_cache_uwp_strong under the
                        // absolute path. Later loads of that path reuse this BitmapImage without
                        // reading the file again.
                        if (img_tmp != null)
                        {
                            bitmap_img_dict_cache_uwp_strong[imgpath] = img_tmp;
                        }
                        img.Source = img_tmp;
                    }
                    catch (System.Exception ex)
                    {
                        System.Loger.error(ex);
                    };
                }
                catch (System.Exception ex)
                {
                    Loger.error("图像解码失败：" + ex + "，源路径：" + imgpath);
                }
            }
        }

        /// <summary>
        /// Async path for preview frames that arrive as raw bytes. Each call takes a new version
        /// number for its Image, and SetImageFrameAndCloseStreamAsync assigns Source only if that
        /// version is still the latest, so a slow older frame cannot overwrite a newer one.
        /// Example: frames with versions 7 and 8 decode at the same time and 8 finishes first; when
        /// 7 finishes, LatestRequestVersion is 8, so frame 7 is dropped. Null or empty input, or an
        /// Image without a Dispatcher, returns at once.
        /// </summary>
        public static async Task ToBitmapImg_Static_Bytes_uwp(this Image img, byte[] bs)
        {
            if (img == null || bs == null || bs.Length == 0) return;
            try
            {
                if (img.Dispatcher == null) return;

                var decodeState = previewImageDecodeStates.GetValue(img, _ => new PreviewImageDecodeState());
                long requestVersion = Interlocked.Increment(ref decodeState.LatestRequestVersion);
                int receivedCount = Interlocked.Increment(ref previewFrameReceived);
                // Logs frames 1, 2 and 3, then every 60th frame (60, 120, and so on).
                if (receivedCount <= 3 || receivedCount % 60 == 0)
                {
                    System.Loger.info("camera.preview", $"收到预览帧 #{receivedCount}，字节数：{bs.Length}");
                }

                // On the UI thread the decode runs directly. From other threads it is marshalled
                // with RunAsync, whose void delegate completes at the lambda's first await. The
                // TaskCompletionSource is what lets this method wait for the decode to finish and
                // receive its exception.
                if (img.Dispatcher.HasThreadAccess)
                {
                    if (await SetImageFrameAndCloseStreamAsync(img, bs, -1, decodeState, requestVersion))
                    {
                        LogPreviewFrameDisplayed();
                    }
                    return;
                }

                var completion = new TaskCompletionSource<bool>();
                await img.Dispatcher.RunAsync(CoreDispatcherPriority.Normal, async () =>
                {
                    try
                    {
                        if (await SetImageFrameAndCloseStreamAsync(img, bs, -1, decodeState, requestVersion))
                        {
                            LogPreviewFrameDisplayed();
                        }
                        completion.TrySetResult(true);
                    }
                    catch (System.Exception ex)
                    {
                        completion.TrySetException(ex);
                    }
                });
                // ConfigureAwait(false) lets the rest of the method continue off the UI thread;
                // nothing after this point touches the Image.
                await completion.Task.ConfigureAwait(false);
            }
            catch (System.Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// ConditionalWeakTable ties each Image's version state to that Image's lifetime, so no
        /// entry needs to be removed when an Image is discarded.
        /// </summary>
        private static readonly ConditionalWeakTable<Image, PreviewImageDecodeState> previewImageDecodeStates =
            new ConditionalWeakTable<Image, PreviewImageDecodeState>();

        /// <summary>
        /// Uses the same throttle as frame receipt: frames 1 to 3 and every 60th displayed frame
        /// are logged.
        /// </summary>
        private static void LogPreviewFrameDisplayed()
        {
            var count = Interlocked.Increment(ref previewFrameDisplayed);
            if (count <= 3 || count % 60 == 0)
            {
                System.Loger.info("camera.preview", $"完成预览帧显示 #{count}");
            }
        }

        /// <summary>
        /// Holds the version counter in a field so that Interlocked can work on it by ref.
        /// </summary>
        private sealed class PreviewImageDecodeState
        {
            public long LatestRequestVersion;
        }

        /// <summary>
        /// Builds a BitmapImage that loads from a file Uri, instead of decoding bytes read here, so
        /// no decoding happens at this point. It returns null for empty, missing, .gif or .db
        /// paths. DecodePixelWidth from ImgDecodeWidthDict is set before UriSource so that the
        /// decode uses it.
        /// </summary>
        public static BitmapSource ToBitmapImg_Static_Path_uwp(this string imgpath, double decode_wd = -1)
        {
            imgpath = System.FileNameHelper.absolutePath(imgpath);
            if (string.IsNullOrWhiteSpace(imgpath)) return null;
            if (!File.Exists(imgpath)) return null;

            if (System.StaticTool.ValStr(imgpath).ToLower().EndsWith(".gif"))
            {
                System.Loger.info("img.dec", "不对图像进行gif解码：" + imgpath);
                return null;
            }
            else if (System.StaticTool.ValStr(imgpath).ToLower().EndsWith(".db"))
            {
                System.Loger.info("img.dec", "不对.db解码：" + imgpath);
                return null;
            }
            else
            {
                try
                {
                    BitmapImage bitmap_img = new BitmapImage();

                    if (ImgDecodeWidthDict.ContainsKey(imgpath) && ImgDecodeWidthDict[imgpath] > 0)
                    {
                        bitmap_img.DecodePixelWidth = ImgDecodeWidthDict[imgpath];
                    }
                    bitmap_img.UriSource = new System.Uri(imgpath);
                    return bitmap_img;
                }
                catch (System.Exception ex)
                {
                    Loger.error("图像解码失败：" + ex + "，源路径：" + imgpath);
                    return null;
                }
            }
        }

        /// <summary>
        /// Writes targetProperty on targetitem and then refreshes the view. For non-UWP items with
        /// no delay, the WPF refresh runs inline when the caller is already on the WPF UI thread,
        /// and otherwise is awaited through Dispatcher.BeginInvoke. With a delay, the refresh is
        /// handed to begin_do_ui and not awaited. UWP items need an entry in
        /// uielement_uiitem_id_fe; without one, only the property write happens. Refresh errors are
        /// logged and not rethrown.
        /// </summary>
        public static async Task SetPropertyValue_With_UiUpdate(this object targetitem, System.Reflection.PropertyInfo targetProperty, object target_val, int delayMillsec = 0)
        {
            if (targetitem == null) return;
            targetitem.SetPropertyValue(targetProperty, target_val);
            uiitem_base itm = targetitem as uiitem_base;
            if (itm != null)
            {
                if (!System.UI_INST.isUwp(itm))
                {
                    if (delayMillsec <= 0)
                    {
                        // CheckAccess tells whether the caller is on the WPF UI thread. If it is
                        // not, the awaited BeginInvoke operation makes the returned Task finish
                        // only after the refresh has run.
                        if (System.Windows.Application.Current.CheckAccess())
                        {
                            try
                            {
                                System.UI_INST.Refresh_View_Wpf(itm);
                            }
                            catch (System.Exception ex)
                            {
                                Loger.error(ex);
                            }
                        }
                        else await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                System.UI_INST.Refresh_View_Wpf(itm);
                            }
                            catch (System.Exception ex)
                            {
                                Loger.error(ex);
                            }
                        }));
                    }
                    else
                    {
                        StaticTool.begin_do_ui(System.Windows.Application.Current, delegate
                        {
                            try
                            {
                                System.UI_INST.Refresh_View_Wpf(itm);
                            }
                            catch (System.Exception ex)
                            {
                                Loger.error(ex);
                            }
                        }, delayMillsec);
                    }
                }
                else
                {
                    if (!uielement_uiitem_id_fe.ContainsKey(itm.id)) return;
                    StaticTool.begin_do_ui(uielement_uiitem_id_fe[itm.id], delegate
                    {
                        try
                        {
                            Refresh_View(itm);
                        }
                        catch (System.Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }, delayMillsec);
                }
            }
        }
        /// <summary>
        /// Same steps as SetPropertyValue_With_UiUpdate: the property is written, then the WPF or
        /// UWP view is refreshed on the matching dispatcher.
        /// </summary>
        public static async Task SetPropertyValue_With_UiUpdateBegin(this object targetitem, System.Reflection.PropertyInfo targetProperty, object target_val, int delayMillsec = 0)
        {
            if (targetitem == null) return;
            targetitem.SetPropertyValue(targetProperty, target_val);
            uiitem_base itm = targetitem as uiitem_base;
            if (itm != null)
            {
                if (!System.UI_INST.isUwp(itm))
                {
                    if (delayMillsec <= 0)
                    {
                        if (System.Windows.Application.Current.CheckAccess())
                        {
                            try
                            {
                                System.UI_INST.Refresh_View_Wpf(itm);
                            }
                            catch (System.Exception ex)
                            {
                                Loger.error(ex);
                            }
                        }
                        else await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                System.UI_INST.Refresh_View_Wpf(itm);
                            }
                            catch (System.Exception ex)
                            {
                                Loger.error(ex);
                            }
                        }));
                    }
                    else
                    {
                        StaticTool.begin_do_ui(System.Windows.Application.Current, delegate
                        {
                            try
                            {
                                System.UI_INST.Refresh_View_Wpf(itm);
                            }
                            catch (System.Exception ex)
                            {
                                Loger.error(ex);
                            }
                        }, delayMillsec);
                    }
                }
                else
                {
                    if (!uielement_uiitem_id_fe.ContainsKey(itm.id)) return;
                    StaticTool.begin_do_ui(uielement_uiitem_id_fe[itm.id], delegate
                    {
                        try
                        {
                            Refresh_View(itm);
                        }
                        catch (System.Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }, delayMillsec);
                }
            }
        }

        /// <summary>
        /// Uses the same dispatch pattern, but the refresh only reloads the image source through
        /// the no-cache helpers (do_update_imgsource_nocache for WPF,
        /// do_update_imgsource_nocache_uwp for UWP) instead of refreshing the whole view.
        /// </summary>
        public static async Task SetPropertyValue_With_ImgSource_NoCache(this object targetitem, System.Reflection.PropertyInfo targetProperty, object target_val, int delayMillsec = 0)
        {
            if (targetitem == null) return;
            targetitem.SetPropertyValue(targetProperty, target_val);
            uiitem_base itm = targetitem as uiitem_base;
            if (itm != null)
            {
                if (!System.UI_INST.isUwp(itm))
                {
                    if (delayMillsec <= 0)
                    {
                        if (System.Windows.Application.Current.CheckAccess())
                        {
                            try
                            {
                                string msg = "";
                                System.StaticTool.do_update_imgsource_nocache(itm, out msg);
                            }
                            catch (System.Exception ex)
                            {
                                Loger.error(ex);
                            }
                        }
                        else await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                string msg = "";
                                System.StaticTool.do_update_imgsource_nocache(itm, out msg);
                            }
                            catch (System.Exception ex)
                            {
                                Loger.error(ex);
                            }
                        }));
                    }
                    else
                    {
                        StaticTool.begin_do_ui(System.Windows.Application.Current, delegate
                        {
                            try
                            {
                                string msg = "";
                                System.StaticTool.do_update_imgsource_nocache(itm, out msg);
                            }
                            catch (System.Exception ex)
                            {
                                Loger.error(ex);
                            }
                        }, delayMillsec);
                    }
                }
                else
                {
                    if (!uielement_uiitem_id_fe.ContainsKey(itm.id)) return;
                    StaticTool.begin_do_ui(uielement_uiitem_id_fe[itm.id], delegate
                    {
                        try
                        {
                            System.StaticTool.do_update_imgsource_nocache_uwp(itm, null);
                        }
                        catch (System.Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }, delayMillsec);
                }
            }
        }
        /// <summary>
        /// Refreshes the image source through the cached helpers do_update_imgsource and
        /// do_update_imgsource_uwp. The UWP branch fetches its dispatcher element with
        /// StaticTool.Get after the ContainsKey check.
        /// </summary>
        public static async Task SetPropertyValue_With_ImgSource_Cache(this object targetitem, System.Reflection.PropertyInfo targetProperty, object target_val, int delayMillsec = 0)
        {
            if (targetitem == null) return;
            targetitem.SetPropertyValue(targetProperty, target_val);
            uiitem_base itm = targetitem as uiitem_base;
            if (itm != null)
            {
                if (!System.UI_INST.isUwp(itm))
                {
                    if (delayMillsec <= 0)
                    {
                        if (System.Windows.Application.Current.CheckAccess())
                        {
                            try
                            {
                                string msg = "";
                                StaticTool.do_update_imgsource(itm, out msg);
                            }
                            catch (System.Exception ex)
                            {
                                Loger.error(ex);
                            }
                        }
                        else await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                string msg = "";
                                StaticTool.do_update_imgsource(itm, out msg);
                            }
                            catch (System.Exception ex)
                            {
                                Loger.error(ex);
                            }
                        }));
                    }
                    else
                    {
                        StaticTool.begin_do_ui(System.Windows.Application.Current, delegate
                        {
                            try
                            {
                                string msg = "";
                                StaticTool.do_update_imgsource(itm, out msg);
                            }
                            catch (System.Exception ex)
                            {
                                Loger.error(ex);
                            }
                        }, delayMillsec);
                    }
                }
                else
                {
                    if (!uielement_uiitem_id_fe.ContainsKey(itm.id)) return;
                    StaticTool.begin_do_ui(StaticTool.Get(uielement_uiitem_id_fe, itm.id), delegate
                    {
                        try
                        {
                            System.StaticTool.do_update_imgsource_uwp(itm, null);
                        }
                        catch (System.Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }, delayMillsec);
                }
            }
        }
        /// <summary>
        /// Shows or hides the element after the write. It reads itm.visible rather than target_val,
        /// so the result follows the item's flag whatever property was written. Visibility is set
        /// on the element returned by try_get_container. WPF items are looked up in
        /// System.UI_INST's maps and return early when their id is not registered there.
        /// </summary>
        public static async Task SetPropertyValue_With_Visible(this object targetitem, System.Reflection.PropertyInfo targetProperty, object target_val, int delayMillsec = 0)
        {
            if (targetitem == null) return;
            targetitem.SetPropertyValue(targetProperty, target_val);
            uiitem_base itm = targetitem as uiitem_base;
            if (itm == null) return;
            if (!System.UI_INST.isUwp(itm))
            {
                if (!System.UI_INST.uielement_uiitem_id_fe.ContainsKey(itm.id)) return;
                if (delayMillsec <= 0)
                {
                    if (System.Windows.Application.Current.CheckAccess())
                    {
                        try
                        {
                            if (itm.visible) System.UI_INST.try_get_container(System.UI_INST.uielement_uiitem_id_fe[itm.id]).Visibility = System.Windows.Visibility.Visible;
                            else System.UI_INST.try_get_container(System.UI_INST.uielement_uiitem_id_fe[itm.id]).Visibility = System.Windows.Visibility.Collapsed;
                        }
                        catch (System.Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }
                    else await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            if (itm.visible) System.UI_INST.try_get_container(System.UI_INST.uielement_uiitem_id_fe[itm.id]).Visibility = System.Windows.Visibility.Visible;
                            else System.UI_INST.try_get_container(System.UI_INST.uielement_uiitem_id_fe[itm.id]).Visibility = System.Windows.Visibility.Collapsed;
                        }
                        catch (System.Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }));
                }
                else
                {
                    StaticTool.begin_do_ui(System.Windows.Application.Current, delegate
                    {
                        try
                        {
                            if (itm.visible) System.UI_INST.try_get_container(System.UI_INST.uielement_uiitem_id_fe[itm.id]).Visibility = System.Windows.Visibility.Visible;
                            else System.UI_INST.try_get_container(System.UI_INST.uielement_uiitem_id_fe[itm.id]).Visibility = System.Windows.Visibility.Collapsed;
                        }
                        catch (System.Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }, delayMillsec);
                }
            }
            else
            {
                if (!uielement_uiitem_id_fe.ContainsKey(itm.id)) return;
                StaticTool.begin_do_ui(uielement_uiitem_id_fe[itm.id], delegate
                {
                    try
                    {
                        if (itm.visible) try_get_container(uielement_uiitem_id_fe[itm.id]).Visibility = Windows.UI.Xaml.Visibility.Visible;
                        else try_get_container(uielement_uiitem_id_fe[itm.id]).Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                    }
                    catch (System.Exception ex)
                    {
                        Loger.error(ex);
                    }
                }, delayMillsec);
            }
        }

        /// <summary>
        /// Opacity update with no UWP branch. For every item it checks
        /// System.UI_INST.uielement_uiitem_id_fe and the WPF Application dispatcher, then sets
        /// target_val directly on the container returned by System.UI_INST.try_get_container.
        /// </summary>
        public static async Task SetPropertyValue_With_Opacity(this object targetitem, System.Reflection.PropertyInfo targetProperty, double target_val, int delayMillsec = 0)
        {
            if (targetitem == null) return;
            targetitem.SetPropertyValue(targetProperty, target_val);
            uiitem_base itm = targetitem as uiitem_base;
            if (itm == null) return;

            if (!System.UI_INST.uielement_uiitem_id_fe.ContainsKey(itm.id)) return;
            if (delayMillsec <= 0)
            {
                if (System.Windows.Application.Current.CheckAccess())
                {
                    try
                    {
                        System.UI_INST.try_get_container(System.UI_INST.uielement_uiitem_id_fe[itm.id]).Opacity = target_val;
                    }
                    catch (System.Exception ex)
                    {
                        Loger.error(ex);
                    }
                }
                else await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    try
                    {
                        System.UI_INST.try_get_container(System.UI_INST.uielement_uiitem_id_fe[itm.id]).Opacity = target_val;
                    }
                    catch (System.Exception ex)
                    {
                        Loger.error(ex);
                    }
                }));
            }
            else
            {
                StaticTool.begin_do_ui(System.Windows.Application.Current, delegate
                {
                    try
                    {
                        System.UI_INST.try_get_container(System.UI_INST.uielement_uiitem_id_fe[itm.id]).Opacity = target_val;
                    }
                    catch (System.Exception ex)
                    {
                        Loger.error(ex);
                    }
                }, delayMillsec);
            }
        }
        /// <summary>
        /// Same behaviour as SetPropertyValue_With_Visible, written with braces around each branch.
        /// </summary>
        public static async Task SetPropertyValue_With_VisibleBegin(this object targetitem, System.Reflection.PropertyInfo targetProperty, object target_val, int delayMillsec = 0)
        {
            if (targetitem == null) return;
            targetitem.SetPropertyValue(targetProperty, target_val);
            uiitem_base itm = targetitem as uiitem_base;
            if (itm == null) return;
            if (!System.UI_INST.isUwp(itm))
            {

                if (!System.UI_INST.uielement_uiitem_id_fe.ContainsKey(itm.id)) return;
                if (delayMillsec <= 0)
                {
                    if (System.Windows.Application.Current.CheckAccess())
                    {
                        try
                        {
                            if (itm.visible) System.UI_INST.try_get_container(System.UI_INST.uielement_uiitem_id_fe[itm.id]).Visibility = System.Windows.Visibility.Visible;
                            else System.UI_INST.try_get_container(System.UI_INST.uielement_uiitem_id_fe[itm.id]).Visibility = System.Windows.Visibility.Collapsed;
                        }
                        catch (System.Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }
                    else
                    {
                        await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                if (itm.visible)
                                {
                                    System.UI_INST.try_get_container(System.UI_INST.uielement_uiitem_id_fe[itm.id]).Visibility = System.Windows.Visibility.Visible;
                                }
                                else
                                {
                                    System.UI_INST.try_get_container(System.UI_INST.uielement_uiitem_id_fe[itm.id]).Visibility = System.Windows.Visibility.Collapsed;
                                }
                            }
                            catch (System.Exception ex)
                            {
                                Loger.error(ex);
                            }
                        }));
                    }
                }
                else
                {
                    StaticTool.begin_do_ui(System.Windows.Application.Current, delegate
                    {
                        try
                        {
                            if (itm.visible)
                            {
                                System.UI_INST.try_get_container(System.UI_INST.uielement_uiitem_id_fe[itm.id]).Visibility = System.Windows.Visibility.Visible;
                            }
                            else
                            {
                                System.UI_INST.try_get_container(System.UI_INST.uielement_uiitem_id_fe[itm.id]).Visibility = System.Windows.Visibility.Collapsed;
                            }
                        }
                        catch (System.Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }, delayMillsec);
                }
            }
            else
            {
                if (!uielement_uiitem_id_fe.ContainsKey(itm.id)) return;
                StaticTool.begin_do_ui(uielement_uiitem_id_fe[itm.id], delegate
                {
                    try
                    {
                        if (itm.visible) try_get_container(uielement_uiitem_id_fe[itm.id]).Visibility = Windows.UI.Xaml.Visibility.Visible;
                        else try_get_container(uielement_uiitem_id_fe[itm.id]).Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                    }
                    catch (System.Exception ex)
                    {
                        Loger.error(ex);
                    }
                }, delayMillsec);
            }
        }

        /// <summary>
        /// Moves the element horizontally to itm.left after the write. In the UWP branch, the
        /// element stored in uielement_uiitem_id_fe is the outer element from SetFeWhenCreate, so
        /// the offset applies to the wrapper and the content moves with it.
        /// </summary>
        public static async Task SetPropertyValue_With_Left(this object targetitem, System.Reflection.PropertyInfo targetProperty, object target_val, int delayMillsec = 0)
        {
            if (targetitem == null) return;
            targetitem.SetPropertyValue(targetProperty, target_val);
            uiitem_base itm = targetitem as uiitem_base;
            if (itm == null) return;
            if (!System.UI_INST.isUwp(itm))
            {
                if (!System.UI_INST.uielement_uiitem_id_fe.ContainsKey(itm.id)) return;
                if (delayMillsec <= 0)
                {
                    if (System.Windows.Application.Current.CheckAccess())
                    {
                        try
                        {
                            System.Windows.Controls.Canvas.SetLeft(System.StaticTool.Get(System.UI_INST.uielement_uiitem_id_fe, itm.id), itm.left);
                        }
                        catch (System.Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }
                    else
                    {
                        await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                System.Windows.Controls.Canvas.SetLeft(System.StaticTool.Get(System.UI_INST.uielement_uiitem_id_fe, itm.id), itm.left);
                            }
                            catch (System.Exception ex)
                            {
                                Loger.error(ex);
                            }
                        }));
                    }
                }
                else
                {
                    StaticTool.begin_do_ui(System.Windows.Application.Current, delegate
                    {
                        try
                        {
                            System.Windows.Controls.Canvas.SetLeft(System.StaticTool.Get(System.UI_INST.uielement_uiitem_id_fe, itm.id), itm.left);

                        }
                        catch (System.Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }, delayMillsec);
                }
            }
            else
            {
                if (!uielement_uiitem_id_fe.ContainsKey(itm.id)) return;
                StaticTool.begin_do_ui(uielement_uiitem_id_fe[itm.id], delegate
                {
                    try
                    {
                        Windows.UI.Xaml.Controls.Canvas.SetLeft(uielement_uiitem_id_fe[itm.id], itm.left);
                    }
                    catch (System.Exception ex)
                    {
                        Loger.error(ex);
                    }

                }, delayMillsec);
            }
        }
        /// <summary>
        /// Same as SetPropertyValue_With_Left, except that the UWP branch reads the element through
        /// StaticTool.Get.
        /// </summary>
        public static async Task SetPropertyValue_With_LeftBegin(this object targetitem, System.Reflection.PropertyInfo targetProperty, object target_val, int delayMillsec = 0)
        {
            if (targetitem == null) return;
            targetitem.SetPropertyValue(targetProperty, target_val);
            uiitem_base itm = targetitem as uiitem_base;
            if (itm == null) return;
            if (!System.UI_INST.isUwp(itm))
            {
                if (!System.UI_INST.uielement_uiitem_id_fe.ContainsKey(itm.id)) return;
                if (delayMillsec <= 0)
                {
                    if (System.Windows.Application.Current.CheckAccess())
                    {
                        try
                        {
                            System.Windows.Controls.Canvas.SetLeft(System.StaticTool.Get(System.UI_INST.uielement_uiitem_id_fe, itm.id), itm.left);
                        }
                        catch (System.Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }
                    else
                    {
                        await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                System.Windows.Controls.Canvas.SetLeft(System.StaticTool.Get(System.UI_INST.uielement_uiitem_id_fe, itm.id), itm.left);
                            }
                            catch (System.Exception ex)
                            {
                                Loger.error(ex);
                            }
                        }));
                    }
                }
                else
                {
                    StaticTool.begin_do_ui(System.Windows.Application.Current, delegate
                    {
                        try
                        {
                            System.Windows.Controls.Canvas.SetLeft(System.StaticTool.Get(System.UI_INST.uielement_uiitem_id_fe, itm.id), itm.left);

                        }
                        catch (System.Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }, delayMillsec);
                }
            }
            else
            {
                if (!uielement_uiitem_id_fe.ContainsKey(itm.id)) return;
                StaticTool.begin_do_ui(uielement_uiitem_id_fe[itm.id], delegate
                {
                    try
                    {
                        Windows.UI.Xaml.Controls.Canvas.SetLeft(System.StaticTool.Get(uielement_uiitem_id_fe, itm.id), itm.left);
                    }
                    catch (System.Exception ex)
                    {
                        Loger.error(ex);
                    }
                }, delayMillsec);
            }
        }
        /// <summary>
        /// Vertical counterpart of SetPropertyValue_With_Left, using itm.top and Canvas.SetTop.
        /// </summary>
        public static async Task SetPropertyValue_With_Top(this object targetitem, System.Reflection.PropertyInfo targetProperty, object target_val, int delayMillsec = 0)
        {
            if (targetitem == null) return;
            targetitem.SetPropertyValue(targetProperty, target_val);
            uiitem_base itm = targetitem as uiitem_base;
            if (itm == null) return;
            if (!System.UI_INST.isUwp(itm))
            {
                if (!System.UI_INST.uielement_uiitem_id_fe.ContainsKey(itm.id)) return;
                if (delayMillsec <= 0)
                {
                    if (System.Windows.Application.Current.CheckAccess())
                    {
                        try
                        {
                            System.Windows.Controls.Canvas.SetTop(System.StaticTool.Get(System.UI_INST.uielement_uiitem_id_fe, itm.id), itm.top);
                        }
                        catch (System.Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }
                    else
                    {
                        await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                System.Windows.Controls.Canvas.SetTop(System.StaticTool.Get(System.UI_INST.uielement_uiitem_id_fe, itm.id), itm.top);
                            }
                            catch (System.Exception ex)
                            {
                                Loger.error(ex);
                            }
                        }));
                    }
                }
                else
                {
                    StaticTool.begin_do_ui(System.Windows.Application.Current, delegate
                    {
                        try
                        {
                            System.Windows.Controls.Canvas.SetTop(System.StaticTool.Get(System.UI_INST.uielement_uiitem_id_fe, itm.id), itm.top);

                        }
                        catch (System.Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }, delayMillsec);
                }
            }
            else
            {
                if (!uielement_uiitem_id_fe.ContainsKey(itm.id)) return;
                StaticTool.begin_do_ui(uielement_uiitem_id_fe[itm.id], delegate
                {
                    try
                    {
                        Windows.UI.Xaml.Controls.Canvas.SetTop(System.StaticTool.Get(uielement_uiitem_id_fe, itm.id), itm.top);
                    }
                    catch (System.Exception ex)
                    {
                        Loger.error(ex);
                    }
                }, delayMillsec);
            }
        }
        /// <summary>
        /// Same as SetPropertyValue_With_Top.
        /// </summary>
        public static async Task SetPropertyValue_With_TopBegin(this object targetitem, System.Reflection.PropertyInfo targetProperty, object target_val, int delayMillsec = 0)
        {
            if (targetitem == null) return;
            targetitem.SetPropertyValue(targetProperty, target_val);
            uiitem_base itm = targetitem as uiitem_base;
            if (itm == null) return;
            if (!System.UI_INST.isUwp(itm))
            {
                if (!System.UI_INST.uielement_uiitem_id_fe.ContainsKey(itm.id)) return;
                if (delayMillsec <= 0)
                {
                    if (System.Windows.Application.Current.CheckAccess())
                    {
                        try
                        {
                            System.Windows.Controls.Canvas.SetTop(System.StaticTool.Get(System.UI_INST.uielement_uiitem_id_fe, itm.id), itm.top);
                        }
                        catch (System.Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }
                    else
                    {
                        await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                System.Windows.Controls.Canvas.SetTop(System.StaticTool.Get(System.UI_INST.uielement_uiitem_id_fe, itm.id), itm.top);
                            }
                            catch (System.Exception ex)
                            {
                                Loger.error(ex);
                            }
                        }));
                    }
                }
                else
                {
                    StaticTool.begin_do_ui(System.Windows.Application.Current, delegate
                    {
                        try
                        {
                            System.Windows.Controls.Canvas.SetTop(System.StaticTool.Get(System.UI_INST.uielement_uiitem_id_fe, itm.id), itm.top);

                        }
                        catch (System.Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }, delayMillsec);
                }
            }
            else
            {
                if (!uielement_uiitem_id_fe.ContainsKey(itm.id)) return;
                StaticTool.begin_do_ui(uielement_uiitem_id_fe[itm.id], delegate
                {
                    try
                    {
                        Windows.UI.Xaml.Controls.Canvas.SetTop(System.StaticTool.Get(uielement_uiitem_id_fe, itm.id), itm.top);
                    }
                    catch (System.Exception ex)
                    {
                        Loger.error(ex);
                    }
                }, delayMillsec);
            }
        }

        /// <summary>
        /// Writes itm.width to the registered outer element's Width, on the WPF or UWP side
        /// depending on UI_INST.isUwp.
        /// </summary>
        public static async Task SetPropertyValue_With_Width(this object targetitem, System.Reflection.PropertyInfo targetProperty, object target_val, int delayMillsec = 0)
        {
            if (targetitem == null) return;
            targetitem.SetPropertyValue(targetProperty, target_val);
            uiitem_base itm = targetitem as uiitem_base;
            if (itm == null) return;
            if (!System.UI_INST.isUwp(itm))
            {
                if (!System.UI_INST.uielement_uiitem_id_fe.ContainsKey(itm.id)) return;
                if (delayMillsec <= 0)
                {
                    if (System.Windows.Application.Current.CheckAccess())
                    {
                        try
                        {
                            System.StaticTool.Get(System.UI_INST.uielement_uiitem_id_fe, itm.id).Width = itm.width;
                        }
                        catch (System.Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }
                    else
                    {
                        await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                System.StaticTool.Get(System.UI_INST.uielement_uiitem_id_fe, itm.id).Width = itm.width;
                            }
                            catch (System.Exception ex)
                            {
                                Loger.error(ex);
                            }
                        }));
                    }
                }
                else
                {
                    StaticTool.begin_do_ui(System.Windows.Application.Current, delegate
                    {
                        try
                        {
                            System.StaticTool.Get(System.UI_INST.uielement_uiitem_id_fe, itm.id).Width = itm.width;

                        }
                        catch (System.Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }, delayMillsec);
                }
            }
            else
            {
                if (!uielement_uiitem_id_fe.ContainsKey(itm.id)) return;
                StaticTool.begin_do_ui(uielement_uiitem_id_fe[itm.id], delegate
                {
                    try
                    {
                        uielement_uiitem_id_fe[itm.id].Width = itm.width;

                    }
                    catch (System.Exception ex)
                    {
                        Loger.error(ex);
                    }
                }, delayMillsec);
            }
        }
        /// <summary>
        /// Same as SetPropertyValue_With_Width.
        /// </summary>
        public static async Task SetPropertyValue_With_WidthBegin(this object targetitem, System.Reflection.PropertyInfo targetProperty, object target_val, int delayMillsec = 0)
        {
            if (targetitem == null) return;
            targetitem.SetPropertyValue(targetProperty, target_val);
            uiitem_base itm = targetitem as uiitem_base;
            if (itm == null) return;
            if (!System.UI_INST.isUwp(itm))
            {
                if (!System.UI_INST.uielement_uiitem_id_fe.ContainsKey(itm.id)) return;
                if (delayMillsec <= 0)
                {
                    if (System.Windows.Application.Current.CheckAccess())
                    {
                        try
                        {
                            System.StaticTool.Get(System.UI_INST.uielement_uiitem_id_fe, itm.id).Width = itm.width;
                        }
                        catch (System.Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }
                    else
                    {
                        await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                System.StaticTool.Get(System.UI_INST.uielement_uiitem_id_fe, itm.id).Width = itm.width;
                            }
                            catch (System.Exception ex)
                            {
                                Loger.error(ex);
                            }
                        }));
                    }
                }
                else
                {
                    StaticTool.begin_do_ui(System.Windows.Application.Current, delegate
                    {
                        try
                        {
                            System.StaticTool.Get(System.UI_INST.uielement_uiitem_id_fe, itm.id).Width = itm.width;

                        }
                        catch (System.Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }, delayMillsec);
                }
            }
            else
            {
                if (!uielement_uiitem_id_fe.ContainsKey(itm.id)) return;
                StaticTool.begin_do_ui(uielement_uiitem_id_fe[itm.id], delegate
                {
                    try
                    {
                        System.StaticTool.Get(uielement_uiitem_id_fe, itm.id).Width = itm.width;

                    }
                    catch (System.Exception ex)
                    {
                        Loger.error(ex);
                    }
                }, delayMillsec);
            }
        }
        /// <summary>
        /// Height counterpart of SetPropertyValue_With_Width.
        /// </summary>
        public static async Task SetPropertyValue_With_Height(this object targetitem, System.Reflection.PropertyInfo targetProperty, object target_val, int delayMillsec = 0)
        {
            if (targetitem == null) return;
            targetitem.SetPropertyValue(targetProperty, target_val);
            uiitem_base itm = targetitem as uiitem_base;
            if (itm == null) return;
            if (!System.UI_INST.isUwp(itm))
            {
                if (!System.UI_INST.uielement_uiitem_id_fe.ContainsKey(itm.id)) return;
                if (delayMillsec <= 0)
                {
                    if (System.Windows.Application.Current.CheckAccess())
                    {
                        try
                        {
                            System.StaticTool.Get(System.UI_INST.uielement_uiitem_id_fe, itm.id).Height = itm.height;
                        }
                        catch (System.Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }
                    else
                    {
                        await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                System.StaticTool.Get(System.UI_INST.uielement_uiitem_id_fe, itm.id).Height = itm.height;
                            }
                            catch (System.Exception ex)
                            {
                                Loger.error(ex);
                            }
                        }));
                    }
                }
                else
                {
                    StaticTool.begin_do_ui(System.Windows.Application.Current, delegate
                    {
                        try
                        {
                            System.StaticTool.Get(System.UI_INST.uielement_uiitem_id_fe, itm.id).Height = itm.height;

                        }
                        catch (System.Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }, delayMillsec);
                }
            }
            else
            {
                if (!uielement_uiitem_id_fe.ContainsKey(itm.id)) return;
                StaticTool.begin_do_ui(uielement_uiitem_id_fe[itm.id], delegate
                {
                    try
                    {
                        uielement_uiitem_id_fe[itm.id].Height = itm.height;

                    }
                    catch (System.Exception ex)
                    {
                        Loger.error(ex);
                    }
                }, delayMillsec);
            }
        }
        /// <summary>
        /// Same as SetPropertyValue_With_Height.
        /// </summary>
        public static async Task SetPropertyValue_With_HeightBegin(this object targetitem, System.Reflection.PropertyInfo targetProperty, object target_val, int delayMillsec = 0)
        {
            if (targetitem == null) return;
            targetitem.SetPropertyValue(targetProperty, target_val);
            uiitem_base itm = targetitem as uiitem_base;
            if (itm == null) return;
            if (!System.UI_INST.isUwp(itm))
            {
                if (!System.UI_INST.uielement_uiitem_id_fe.ContainsKey(itm.id)) return;
                if (delayMillsec <= 0)
                {
                    if (System.Windows.Application.Current.CheckAccess())
                    {
                        try
                        {
                            System.StaticTool.Get(System.UI_INST.uielement_uiitem_id_fe, itm.id).Height = itm.height;
                        }
                        catch (System.Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }
                    else
                    {
                        await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                        {
                            try
                            {
                                System.StaticTool.Get(System.UI_INST.uielement_uiitem_id_fe, itm.id).Height = itm.height;
                            }
                            catch (System.Exception ex)
                            {
                                Loger.error(ex);
                            }
                        }));
                    }
                }
                else
                {
                    StaticTool.begin_do_ui(System.Windows.Application.Current, delegate
                    {
                        try
                        {
                            System.StaticTool.Get(System.UI_INST.uielement_uiitem_id_fe, itm.id).Height = itm.height;

                        }
                        catch (System.Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }, delayMillsec);
                }
            }
            else
            {
                if (!uielement_uiitem_id_fe.ContainsKey(itm.id)) return;
                StaticTool.begin_do_ui(uielement_uiitem_id_fe[itm.id], delegate
                {
                    try
                    {
                        uielement_uiitem_id_fe[itm.id].Height = itm.height;

                    }
                    catch (System.Exception ex)
                    {
                        Loger.error(ex);
                    }
                }, delayMillsec);
            }
        }

        /// <summary>
        /// Returns the outer element for a content element, or fe itself when no container is
        /// recorded. An element taken from uielement_uiitem_id_fe comes back unchanged, because
        /// only content elements are keys here and an unwrapped element maps to itself.
        /// </summary>
        public static FrameworkElement try_get_container(this FrameworkElement fe)
        {
            if (ele_container_dict.ContainsKey(fe)) return ele_container_dict[fe];
            else return fe;
        }
        /// <summary>
        /// Returns the content elements for a uicode or an id. The uicode lists are tried first, so
        /// a string that is both a uicode and an id resolves as a uicode. Elements with no entry in
        /// container_ele_dict are dropped, and an unknown key gives an empty list.
        /// </summary>
        public static List<FrameworkElement> GetFeContent_Uwp(this string idOrCode)
        {
            if (uielement_uiitem_uicode_fe.ContainsKey(idOrCode))
            {
                var fes = uielement_uiitem_uicode_fe[idOrCode];
                return fes.Select(a => container_ele_dict.ContainsKey(a) ? container_ele_dict[a] : null).Where(a => a != null).ToList();
            }
            else if (uielement_uiitem_id_fe.ContainsKey(idOrCode))
            {
                var fe = uielement_uiitem_id_fe[idOrCode];
                if (container_ele_dict.ContainsKey(fe)) return new List<FrameworkElement>() { container_ele_dict[fe] };
                else return new List<FrameworkElement>() { };
            }
            else return new System.Collections.Generic.List<Windows.UI.Xaml.FrameworkElement>();
        }

        /// <summary>
        /// Writes the bytes into an in-memory stream, rewinds it and decodes with SetSourceAsync;
        /// Seek(0) is needed because the write leaves the position at the end. The version is
        /// compared only after decoding, since a newer request may have arrived in the meantime.
        /// Returns true only when Source was set. The using block disposes the stream once decoding
        /// has finished.
        /// </summary>
        private static async Task<bool> SetImageFrameAndCloseStreamAsync(Image img, byte[] imageBytes, int decodeWd, PreviewImageDecodeState decodeState, long requestVersion)
        {
            using (var inMemoryRandomAccessStream = new InMemoryRandomAccessStream())
            {
                await inMemoryRandomAccessStream.WriteAsync(imageBytes.AsBuffer());
                inMemoryRandomAccessStream.Seek(0);

                BitmapImage bitmapImage = new BitmapImage();
                if (decodeWd > 0)
                {
                    bitmapImage.DecodePixelWidth = decodeWd;
                }
                await bitmapImage.SetSourceAsync(inMemoryRandomAccessStream);

                if (requestVersion != Interlocked.Read(ref decodeState.LatestRequestVersion))
                {
                    return false;
                }
                img.Source = bitmapImage;
                return true;
            }
        }

        /// <summary>
        /// Decodes bytes into a BitmapImage synchronously on the calling thread, so no continuation
        /// needs the captured context and the UI thread may wait for it.
        /// </summary>
        public static BitmapImage GetImageFrame(this byte[] imageBytes)
        {
            var bitmapImage = new BitmapImage();
            bitmapImage.SetSource(new MemoryStream(imageBytes).AsRandomAccessStream());
            return bitmapImage;
        }

        /// <summary>
        /// Async-written variant of GetImageFrame. The bytes go into an InMemoryRandomAccessStream,
        /// and DecodePixelWidth is applied before SetSource when decodeWd is positive. The stream
        /// is disposed only when a step throws; on success it is left open for the bitmap.
        /// </summary>
        public async static Task<BitmapImage> GetImageFrameAsync(this byte[] imageBytes, int decodeWd = -1)
        {
            var inMemoryRandomAccessStream = new InMemoryRandomAccessStream();
            try
            {
                await inMemoryRandomAccessStream.WriteAsync(imageBytes.AsBuffer());

                inMemoryRandomAccessStream.Seek(0);

                BitmapImage bitmapImage = new BitmapImage();
                if (decodeWd > 0)
                {
                    bitmapImage.DecodePixelWidth = decodeWd;
                }
                bitmapImage.SetSource(inMemoryRandomAccessStream);
                return bitmapImage;
            }
            catch
            {
                inMemoryRandomAccessStream.Dispose();
                throw;
            }
        }

        /// <summary>
        /// Drops every cached mapping for the item and for each uiitem_base that
        /// SearchObjectsWithAttribute finds from it, so a later Get_View builds fresh elements.
        /// Removing by uicode clears the whole list for that code, including entries of other items
        /// that share it. ele_container_dict, container_ele_dict and code_visible_dict are left
        /// untouched.
        /// </summary>
        internal static void remove_cache_from_view(this uiitem_base item)
        {
            var itms = System.StaticTool.SearchObjectsWithAttribute<uiitem_base>(item).Select(a => a).ToList();
            foreach (var itm in itms)
            {
                if (uielement_uiitem_id_fe.ContainsKey(itm.id))
                {
                    var fe = uielement_uiitem_id_fe[itm.id];
                    uielement_uiitem.Remove(fe);
                }
                uiid_fe_dict_cache.Remove(itm.id);
                uielement_uiitem_id_fe.Remove(itm.id);
                uielement_uiitem_id_item.Remove(itm.id);
                uielement_uiitem_uicode_fe.Remove(itm.uicode);
                uielement_uiitem_uicode_item.Remove(itm.uicode);
            }
        }
        /// <summary>
        /// Id-only version: removes the element, cache and item entries for one id and leaves the
        /// uicode lists alone.
        /// </summary>
        internal static void remove_cache_from_view_id(this string s_id)
        {
            if (uielement_uiitem_id_fe.ContainsKey(s_id))
            {
                var fe = uielement_uiitem_id_fe[s_id];
                uielement_uiitem.Remove(fe);
            }
            uiid_fe_dict_cache.Remove(s_id);
            uielement_uiitem_id_fe.Remove(s_id);
            uielement_uiitem_id_item.Remove(s_id);
        }
        /// <summary>
        /// Uicode-only version: removes both per-uicode lists and leaves the id maps alone.
        /// </summary>
        internal static void remove_cache_from_view_uicode(this string s_uicode)
        {
            uielement_uiitem_uicode_fe.Remove(s_uicode);
            uielement_uiitem_uicode_item.Remove(s_uicode);
        }

        private static layertype[] type_no_corner_arr = new layertype[] {
            layertype.TextInput
        };
        private static layertype[] type_no_viewbox_arr = new layertype[] {
            layertype.TextInput
        };

        /// <summary>
        /// Shifts the item inside its parent according to its alignment and writes the result into
        /// both s and the element. Example: a parent 800 wide and an item 200 wide at left 10 give
        /// 10 + 300 = 310 for Center and 10 + 600 = 610 for Right, while Left and Stretch keep 10.
        /// Top works the same way with heights. Items without a parent entry are left alone.
        /// Because the offset is added into s.left and s.top, each call moves the item again.
        /// </summary>
        private static void set_align(FrameworkElement fe, uiitem_base s)
        {
            if (!item_parent_dict.ContainsKey(s.id)) return;
            double left = s.left;
            double top = s.top;
            var parent = item_parent_dict[s.id];

            System.HorizontalAlignment horizontal = s.horizontalAlignment;
            switch (horizontal)
            {
                case System.HorizontalAlignment.Center:
                    left += (parent.width - s.width) * 0.5;
                    break;
                case System.HorizontalAlignment.Right:
                    left += parent.width - s.width;
                    break;
            }

            System.VerticalAlignment vertical = s.verticalAlignment;
            switch (vertical)
            {
                case System.VerticalAlignment.Center:
                    top += (parent.height - s.height) * 0.5;
                    break;
                case System.VerticalAlignment.Bottom:
                    top += parent.height - s.height;
                    break;
            }

            // cache_loc_size runs before s.left and s.top are overwritten.
            System.UI_INST.cache_loc_size(s);
            s.left = left;
            s.top = top;
            Windows.UI.Xaml.Controls.Canvas.SetLeft(fe, left);
            Windows.UI.Xaml.Controls.Canvas.SetTop(fe, top);
        }

        /// <summary>
        /// Counts presses on the content element and runs events_after_click once ext_2 presses
        /// arrive with no gap over 500 ms; an ext_2 of 0 or less binds nothing. The dictionary
        /// holds one entry per press, keyed by time, with the gap as its value. Example with ext_2
        /// = 3: presses at 0, 300 and 550 ms give gaps of 300 and 250, the third press makes three
        /// entries, the events run and the entries are cleared. A gap of 800 ms instead restarts
        /// the count at one.
        /// </summary>
        private static void BindMultiClick(FrameworkElement fe_content, uiitem_base s)
        {
            if (System.StaticTool.ValStr(s.ext_1) == "enable-multi-click")
            {
                int clickcount = System.StaticTool.ValInt(System.StaticTool.ValStr(s.ext_2));
                if (clickcount > 0)
                {
                    var time_lastuse_dict = new Dictionary<DateTime, int>();
                    fe_content.PointerPressed += (object sender, PointerRoutedEventArgs e) =>
                    {
                        if (time_lastuse_dict.Count == 0)
                        {
                            time_lastuse_dict[DateTime.Now] = 0;
                        }
                        else
                        {
                            int interval = System.StaticTool.RoundInt((DateTime.Now - time_lastuse_dict.Last().Key).TotalMilliseconds);
                            if (interval > 500)
                            {
                                time_lastuse_dict.Clear();
                                time_lastuse_dict[DateTime.Now] = 0;
                            }
                            else
                            {
                                time_lastuse_dict[DateTime.Now] = interval;
                            }

                            if (time_lastuse_dict.Count >= clickcount)
                            {
                                time_lastuse_dict.Clear();
                                System.UI_INST.do_events(s.events_after_click);
                            }
                        }
                    };
                }
            }
        }

        /// <summary>
        /// True when the item needs the UC_Viewbox_Corner_Visual_Uwp wrapper. That is the case for
        /// a visible corner, any move, rotate or scale ability, a non-zero rotation, a render scale
        /// other than 1, or the design add marker in ext_10.
        /// </summary>
        internal static bool is_need_UC_Viewbox_Corner_Visual_Uwp(uiitem_base s)
        => (s.enable_viewbox_corner || s.can_move || s.can_rotate || s.can_scale || s.render_rotate_angle != 0 || s.render_scale != 1
                || s.ext_10 == "is_design_addnew");

        /// <summary>
        /// Wraps the content in its outer element, configures that element and registers both. The
        /// content is first pinned to (0,0); when there is no wrapper, the same element then
        /// receives its real position. The later assignments settle Width, Height and position at
        /// s.width, s.height, s.left and s.top. Returns the pair [outer, content].
        /// </summary>
        private static FrameworkElement[] SetFeWhenCreate(FrameworkElement fe, FrameworkElement fe_content, uiitem_base s)
        {
            fe_content.VerticalAlignment = (global::Windows.UI.Xaml.VerticalAlignment)s.verticalAlignment;
            fe_content.HorizontalAlignment = (global::Windows.UI.Xaml.HorizontalAlignment)s.horizontalAlignment;
            Windows.UI.Xaml.Controls.Canvas.SetLeft(fe_content, 0);
            Windows.UI.Xaml.Controls.Canvas.SetTop(fe_content, 0);
            if (is_need_UC_Viewbox_Corner_Visual_Uwp(s))
            {
                fe = new UC_Viewbox_Corner_Visual_Uwp(s);

                UwpEffectHelper.SetEffect(fe, s.effect_name);

                fe.DataContext = s;
                Windows.UI.Xaml.Controls.Canvas.SetLeft(fe, s.left);
                Windows.UI.Xaml.Controls.Canvas.SetTop(fe, s.top);
                fe.Width = s.width * s.scale_x;
                fe.Height = s.height * s.scale_y;

                // Alignment is applied to the wrapper here, except for non-Ellipse PureColor
                // items, whose Border already ran set_align in Get_View. Running it again would
                // add the offset a second time.
                if (s.enable_align_correct && !(s.layer_type == layertype.PureColor && s.ext_1 != "Ellipse"))
                {
                    set_align(fe, s);
                }
                fe_content.Visibility = Windows.UI.Xaml.Visibility.Visible;
                (fe as UC_Viewbox_Corner_Visual_Uwp).ContentEleSet = fe_content;
            }
            else
            {
                fe = fe_content;

                UwpEffectHelper.SetEffect(fe, s.effect_name);

                fe.DataContext = s;
                Windows.UI.Xaml.Controls.Canvas.SetLeft(fe, s.left);
                Windows.UI.Xaml.Controls.Canvas.SetTop(fe, s.top);
                fe.Width = s.width * s.scale_x;
                fe.Height = s.height * s.scale_y;
            }

            if (fe == null) return null;
            var s_fe = s;
            // The content/outer pair is recorded in both directions. Refresh_View_Uwp,
            // try_get_container and GetFeContent_Uwp depend on these entries.
            if (fe_content != null)
            {
                fe_content.DataContext = s_fe;
                ele_container_dict[fe_content] = fe;
                container_ele_dict[fe] = fe_content;
            }
            fe.DataContext = s_fe;
            // Ordinary clicks are handled on PointerReleased through Fe_PointerPressed.
            // Multi-click items are left out, so they respond only through BindMultiClick.
            if (StaticTool.ValStr(s.ext_1) != "enable-multi-click") fe.PointerReleased += Fe_PointerPressed;
            // ext_3 "watch-event-mouse-any" forwards every press, release and move to
            // Fe_PointerPressedWatch.
            if (StaticTool.ValStr(s.ext_3) == "watch-event-mouse-any")
            {
                fe.PointerPressed += Fe_PointerPressedWatch;
                fe.PointerReleased += Fe_PointerPressedWatch;
                fe.PointerMoved += Fe_PointerPressedWatch;
            }
            fe.Visibility = s_fe.visible ? Visibility.Visible : Visibility.Collapsed;
            fe.IsHitTestVisible = s.isHitTestVisible;
            fe.Opacity = s.opacity;

            fe.Width = s.width;
            fe.Height = s.height;
            Windows.UI.Xaml.Controls.Canvas.SetLeft(fe, s.left);
            Windows.UI.Xaml.Controls.Canvas.SetTop(fe, s.top);

            // Registers the element in all lookup maps. The uiid_fe_dict_cache entry is what makes
            // the next Get_View for this id refresh instead of rebuild.
            uiid_fe_dict_cache[s_fe.id] = fe;

            uielement_uiitem[fe] = s_fe;

            uielement_uiitem_uicode_item_set(s_fe.uicode, s_fe);
            uielement_uiitem_uicode_fe_set(s_fe.uicode, fe);
            uielement_uiitem_id_item[s_fe.id] = s_fe;
            uielement_uiitem_id_fe[s_fe.id] = fe;

            // The callbacks are attached to the outer element only. Visibility changes feed
            // code_visible_dict and the visible/hide rules, and size or Canvas position changes
            // are forwarded to UIFollow by uicode.
            fe.RegisterPropertyChangedCallback(UIElement.VisibilityProperty, OnVisibilityChanged);
            fe.RegisterPropertyChangedCallback(FrameworkElement.WidthProperty, OnFrameElePropertyChanged);
            fe.RegisterPropertyChangedCallback(FrameworkElement.HeightProperty, OnFrameElePropertyChanged);
            fe.RegisterPropertyChangedCallback(Canvas.LeftProperty, OnFrameElePropertyChanged);
            fe.RegisterPropertyChangedCallback(Canvas.TopProperty, OnFrameElePropertyChanged);

            return new FrameworkElement[] { fe, fe_content };
        }

        /// <summary>
        /// Forwards the changed width, height, left or top of an element to UIFollow under the
        /// item's uicode. Elements without a uiitem_base DataContext are ignored.
        /// </summary>
        private static void OnFrameElePropertyChanged(DependencyObject sender, DependencyProperty dp)
        {
            FrameworkElement fe = sender as FrameworkElement;
            if (fe == null) return;
            uiitem_base s = fe.DataContext as uiitem_base;
            if (s == null) return;
            if (dp == FrameworkElement.WidthProperty)
            {
                UIFollow.inst.follow_width(s.uicode, fe.Width);
            }
            else if (dp == FrameworkElement.HeightProperty)
            {
                UIFollow.inst.follow_height(s.uicode, fe.Height);
            }
            else if (dp == Canvas.LeftProperty)
            {
                UIFollow.inst.follow_left(s.uicode, Windows.UI.Xaml.Controls.Canvas.GetLeft(fe));
            }
            else if (dp == Canvas.TopProperty)
            {
                UIFollow.inst.follow_top(s.uicode, Windows.UI.Xaml.Controls.Canvas.GetTop(fe));
            }
        }

        /// <summary>
        /// Records the element's new visibility for its uicode, and when a container becomes
        /// visible, makes its wrapped content visible too. It then re-evaluates the visible-ref and
        /// hide-ref rules that depend on this uicode and notifies UIFollow.
        /// </summary>
        private static void OnVisibilityChanged(DependencyObject sender, DependencyProperty dp)
        {
            if (dp == UIElement.VisibilityProperty)
            {
                FrameworkElement fe = sender as FrameworkElement;
                if (fe != null)
                {
                    uiitem_base s = fe.DataContext as uiitem_base;
                    if (s == null) return;
                    code_visible_dict[s.uicode] = fe.Visibility == Visibility.Visible;
                    if (code_visible_dict[s.uicode])
                    {
                        if (fe is IViewContainer)
                        {
                            var fe_sub = (fe as IViewContainer).ContentEle as FrameworkElement;
                            if (fe_sub != null) fe_sub.Visibility = Visibility.Visible;
                        }
                    }
                    do_update_visible_by_ref(s.uicode);
                    UIFollow.inst.follow_visiblehide(s.uicode, code_visible_dict[s.uicode]);
                }
            }
        }
        /// <summary>
        /// Applies reference rules after the item with uicode itmUicode changed visibility. Each
        /// dependent listed under it carries a rule in its last "visible-ref:" or "hide-ref:"
        /// segment of ext_1. A rule containing "||" holds if any listed code matches; otherwise the
        /// codes joined by "&amp;&amp;" (or a single code) must all match. A code's state comes
        /// from code_visible_dict, or from the item's visible flag when nothing is recorded yet.
        /// Example: ext_1 "x;visible-ref:a||b" with b visible shows the dependent. Visible rules
        /// only show and hide rules only hide; a rule that does not hold changes nothing.
        /// </summary>
        internal static void do_update_visible_by_ref(string itmUicode)
        {
            try
            {
                if (MainWindow.solu_item_visible_ref_dict_effect.ContainsKey(itmUicode))
                {
                    var lst = MainWindow.solu_item_visible_ref_dict_effect[itmUicode];
                    foreach (var lst_item in lst)
                    {
                        var lst_itm = MainWindow.solu_code_item_dict[lst_item];
                        var visible_target_dst = StaticTool.ValStr(lst_itm.ext_1).Split(';')
                            .Last(a => a.StartsWith("visible-ref:")).Replace("visible-ref:", string.Empty);
                        if (visible_target_dst.Contains("||"))
                        {
                            var visible_targets = visible_target_dst.Replace("||", "$").Split('$')
                                .Where(a => !string.IsNullOrWhiteSpace(a)).ToArray();
                            var has_visible =
                                visible_targets.Any(a => (code_visible_dict.ContainsKey(a) && code_visible_dict[a] == true)
                                            || (!code_visible_dict.ContainsKey(a)
                                            &&
                                            MainWindow.solu_code_item_dict.ContainsKey(a) && MainWindow.solu_code_item_dict[a].visible));
                            if (has_visible)
                            {
                                lst_itm.visible = true;
                                if (uielement_uiitem_uicode_fe.ContainsKey(lst_itm.uicode))
                                {
                                    foreach (var fe in uielement_uiitem_uicode_fe[lst_itm.uicode])
                                    {
                                        // Setting Visibility here fires OnVisibilityChanged for
                                        // that element, so rules that depend on this dependent are
                                        // evaluated in turn.
                                        fe.Visibility = Visibility.Visible;
                                    }
                                }
                            }
                        }
                        else
                        {
                            var visible_targets = visible_target_dst.Replace("&&", "$").Split('$')
                                .Where(a => !string.IsNullOrWhiteSpace(a)).ToArray();
                            var has_visible =
                                visible_targets.All(a => (code_visible_dict.ContainsKey(a) && code_visible_dict[a] == true)
                                             || (!code_visible_dict.ContainsKey(a)
                                            &&
                                             MainWindow.solu_code_item_dict.ContainsKey(a) && MainWindow.solu_code_item_dict[a].visible));
                            if (has_visible)
                            {
                                lst_itm.visible = true;
                                if (uielement_uiitem_uicode_fe.ContainsKey(lst_itm.uicode))
                                {
                                    foreach (var fe in uielement_uiitem_uicode_fe[lst_itm.uicode])
                                    {
                                        fe.Visibility = Visibility.Visible;
                                    }
                                }
                            }
                        }

                    }
                }

                if (MainWindow.solu_item_hide_ref_dict_effect.ContainsKey(itmUicode))
                {
                    var lst = MainWindow.solu_item_hide_ref_dict_effect[itmUicode];
                    foreach (var lst_item in lst)
                    {
                        var lst_itm = MainWindow.solu_code_item_dict[lst_item];
                        var hide_target_dst = StaticTool.ValStr(lst_itm.ext_1).Split(';')
                            .Last(a => a.StartsWith("hide-ref:")).Replace("hide-ref:", string.Empty);
                        if (hide_target_dst.Contains("||"))
                        {
                            var hide_targets = hide_target_dst.Replace("||", "$").Split('$')
                                .Where(a => !string.IsNullOrWhiteSpace(a)).ToArray();
                            var has_hide =
                                hide_targets.Any(a => (code_visible_dict.ContainsKey(a) && code_visible_dict[a] == false)
                                            || (!code_visible_dict.ContainsKey(a)
                                            &&
                                            MainWindow.solu_code_item_dict.ContainsKey(a) && !MainWindow.solu_code_item_dict[a].visible));
                            if (has_hide)
                            {
                                lst_itm.visible = false;
                                if (uielement_uiitem_uicode_fe.ContainsKey(lst_itm.uicode))
                                {
                                    foreach (var fe in uielement_uiitem_uicode_fe[lst_itm.uicode])
                                    {
                                        fe.Visibility = Visibility.Collapsed;
                                    }
                                }
                            }
                        }
                        else
                        {
                            var hide_targets = hide_target_dst.Replace("&&", "$").Split('$')
                                .Where(a => !string.IsNullOrWhiteSpace(a)).ToArray();
                            var has_hide =
                                hide_targets.All(a => (code_visible_dict.ContainsKey(a) && code_visible_dict[a] == false)
                                             || (!code_visible_dict.ContainsKey(a)
                                            &&
                                             MainWindow.solu_code_item_dict.ContainsKey(a) && !MainWindow.solu_code_item_dict[a].visible));
                            if (has_hide)
                            {
                                lst_itm.visible = false;
                                if (uielement_uiitem_uicode_fe.ContainsKey(lst_itm.uicode))
                                {
                                    foreach (var fe in uielement_uiitem_uicode_fe[lst_itm.uicode])
                                    {
                                        fe.Visibility = Visibility.Collapsed;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                System.Loger.error(ex);
            }
        }

        /// <summary>
        /// Publishes an "event-mouse-any" message with the item's uicode and the pointer position
        /// relative to the element. Press, release and move are all reported the same way.
        /// </summary>
        private static void Fe_PointerPressedWatch(object sender, PointerRoutedEventArgs e)
        {
            try
            {
                var s = (sender as FrameworkElement).DataContext as uiitem_base;
                if (s == null) return;

                var pt = e.GetCurrentPoint(sender as FrameworkElement).Position;
                MsgManager.PublishMsgAsyn(PubMsgType.DoEventCommon, new object[] { "event-mouse-any", s.uicode, pt.X, pt.Y });
            }
            catch (System.Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Click handler attached to PointerReleased. On release, the IsLeftButtonPressed and
        /// IsRightButtonPressed flags are normally both false, so for a mouse the button is taken
        /// from PointerUpdateKind. Touch or pen input with neither flag set counts as a left click.
        /// A right click opens a design menu when the is-dev-mode-design key is "true"; a left
        /// click runs the item's events.
        /// </summary>
        private static void Fe_PointerPressed(object sender, PointerRoutedEventArgs e)
        {
            try
            {
                FrameworkElement fe = sender as FrameworkElement;
                bool is_right_btn = false;
                bool is_left_btn = false;

                // Failures while reading the pointer properties are swallowed. Both flags then
                // stay false, and the input is treated as a left click below.
                try
                {
                    var pointerpoint = e.GetCurrentPoint(fe).Properties;
                    is_right_btn = pointerpoint.IsRightButtonPressed;
                    is_left_btn = pointerpoint.IsLeftButtonPressed;
                    if (!is_right_btn && !is_left_btn)
                    {
                        var pointtype = e.GetCurrentPoint(fe).PointerDevice.PointerDeviceType;
                        if (pointtype == Windows.Devices.Input.PointerDeviceType.Mouse)
                        {
                            var upkind = e.GetCurrentPoint(fe).Properties.PointerUpdateKind;
                            is_right_btn = (upkind == Windows.UI.Input.PointerUpdateKind.RightButtonPressed || upkind == Windows.UI.Input.PointerUpdateKind.RightButtonReleased);
                            is_left_btn = (upkind == Windows.UI.Input.PointerUpdateKind.LeftButtonPressed || upkind == Windows.UI.Input.PointerUpdateKind.LeftButtonReleased);
                        }
                    }
                }
                catch (System.Exception)
                {
                }

                if (!is_left_btn && !is_right_btn)
                {
                    is_left_btn = true;
                }

                var s = fe.DataContext as uiitem_base;
                if (s == null) return;

                // A click on any item other than a Text item, while a text box was being focused,
                // clears the flag and hides the touch keyboard after 200 ms.
                if (s.layer_type != layertype.Text)
                {
                    if (Focus_TextBox_Going)
                    {
                        Focus_TextBox_Going = false;

                        StaticTool.do_thread_action(() =>
                        {
                            PhotoApp.Tool.TouchKeyBoardHelper.Hide();
                        }, 200);
                    }
                }

                // Right clicks are marked handled whether or not the design menu is shown.
                if (is_right_btn)
                {
                    if (GlobalInfo.key_val_dict.ContainsKey("is-dev-mode-design") && StaticTool.ValStr(GlobalInfo.key_val_dict["is-dev-mode-design"]).ToLower() == "true")
                    {
                        var pt = e.GetCurrentPoint(fe).Position;
                        MenuFlyout menu = new MenuFlyout();

                        var mi = new MenuFlyoutItem() { Text = PepeLang.trans("修改") };
                        mi.Click += (object s2, RoutedEventArgs args2) =>
                        {
                            Task.Run(() =>
                            {
                                PhotoApp.Tool.DesignHelper.AddToDesign_Modify(s);
                            });
                        };
                        menu.Items.Add(mi);

                        mi = new MenuFlyoutItem() { Text = PepeLang.trans("查看平台JSON") };
                        mi.Click += (object s2, RoutedEventArgs args2) =>
                        {
                            Task.Run(() =>
                            {
                                try
                                {
                                    // Searches the item's event tree for a keyvalue_changed event
                                    // that sets "curr-ai-style-param-name"; its value is the style
                                    // id looked up in DataCache.StyleId_JsonEle_Dict. The JSON is
                                    // reparsed, written indented with reference loops ignored to
                                    // cache\stylejson.txt under the app base directory (replacing
                                    // any older file), and opened with the shell.
                                    var doevinfo = StaticTool.SearchObjectsWithAttribute<do_event_info>(s).FirstOrDefault(a => a.do_event == eventtype.keyvalue_changed && a.do_event_param != null && a.do_event_param.key == "curr-ai-style-param-name");
                                    if (doevinfo != null)
                                    {
                                        string styleid = doevinfo.do_event_param.val;
                                        if (DataCache.StyleId_JsonEle_Dict.ContainsKey(styleid))
                                        {
                                            var data_ele = DataCache.StyleId_JsonEle_Dict[styleid];
                                            JsonSerializerSettings setting = new JsonSerializerSettings();
                                            setting.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;//忽略循环引用
                                            setting.Formatting = Formatting.Indented;
                                            var str = JsonConvert.SerializeObject(JsonConvert.DeserializeObject<dynamic>(data_ele.ToString()), setting);
                                            var json_path = AppDomain.CurrentDomain.BaseDirectory + @"cache\stylejson.txt";
                                            FileNameHelper.CheckDir(json_path);
                                            StaticTool.Try_Delete(json_path);
                                            File.WriteAllText(json_path, str);
                                            Process.Start(json_path);
                                        }
                                    }
                                }
                                catch (System.Exception ex)
                                {
                                    Loger.error(ex);
                                }
                            });
                        };
                        menu.Items.Add(mi);
                        menu.ShowAt(fe, pt);
                    }

                    e.Handled = true;
                }
                else if (is_left_btn)
                {
                    // Handled is set only when the item consumed the click; otherwise the event
                    // keeps routing to parent elements.
                    var ret = do_Uc_MouseLeftButtonDown(fe);
                    if (!ret)
                    {
                        e.Handled = false;
                        return;
                    }

                    e.Handled = true;
                }
            }
            catch (System.Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Runs a left click for the element's item. It returns false when the item is not
        /// clickable, has no events_after_click, or an exception occurs, and true once the events
        /// have run or been queued. With enable_btnstyle, the element gets a
        /// scale/skew/rotate/translate TransformGroup (an existing four-part group is kept) and the
        /// click animation, even when no events follow.
        /// </summary>
        internal static bool do_Uc_MouseLeftButtonDown(FrameworkElement fe)
        {
            try
            {
                var s = fe.DataContext as uiitem_base;
                if (s.enable_click)
                {
                    if (s.enable_btnstyle)
                    {
                        if (!(fe.RenderTransform is TransformGroup && (fe.RenderTransform as TransformGroup).Children.Count == 4))
                        {
                            fe.RenderTransform = new TransformGroup()
                            {
                                Children = new TransformCollection() {
                                                                    new ScaleTransform() { ScaleX = s.render_scale_y, ScaleY = s.render_scale_y },
                                                                    new SkewTransform(),
                                                                    new RotateTransform() { Angle = s.render_rotate_angle },
                                                                    new TranslateTransform()
                                                                }
                            };
                        }

                        fe.RenderTransformOrigin = new Windows.Foundation.Point(0.5, 0.5);

                        AnimationHelper_Uwp.Ani_When_Btn_Click(fe);
                    }

                    if (s.events_after_click == null) return false;

                    var evs = check_copy_click_events(s);
                    // For the "img-start-draw" item, when StopCheckerHelper requires a check
                    // before its events, the events wait for that check on a worker thread.
                    // CompareExchange lets only one check run at a time; clicks that arrive during
                    // it return true and are dropped. The events are queued to the UI only when
                    // the check passes, and the flag is reset in finally in every case. The method
                    // returns true before the events run.
                    if (s.uicode == "img-start-draw" && StopCheckerHelper.NeedWebViewAuthBeforeStartButtonEvents())
                    {
                        if (Interlocked.CompareExchange(ref startDrawAuthInProgress, 1, 0) != 0)
                        {
                            Loger.info("[AuthWebView] 开始创作鉴权正在进行，忽略重复点击。");
                            return true;
                        }

                        Loger.info("[AuthWebView] 已拦截开始创作原始事件链，先执行点击入口鉴权。");

                        Task.Run(delegate
                        {
                            try
                            {
                                if (!StopCheckerHelper.EnsureWebViewAuthBeforeStartButtonEvents())
                                {
                                    return;
                                }

                                StaticTool.begin_do_ui_directly_into_uwpqueue(delegate
                                {
                                    execute_click_events(s, evs);
                                }, 0);
                            }
                            catch (System.Exception ex)
                            {
                                Loger.error(ex);
                            }
                            finally
                            {
                                Interlocked.Exchange(ref startDrawAuthInProgress, 0);
                            }
                        });
                        return true;
                    }

                    execute_click_events(s, evs);
                }
                else return false;
                return true;
            }
            catch (System.Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }

        /// <summary>
        /// Records the click for diagnostics and in the auto-action log, runs the events through
        /// UI_INST.do_events with true as its second argument, and then logs the uicode.
        /// </summary>
        private static void execute_click_events(uiitem_base s, List<condition_event_info> evs)
        {
            PrintFlowDiagnostics.OnPrintButtonClickDispatch(s);
            AutoActionHelper.AddAction_Click(s);
            System.UI_INST.do_events(evs, true);

            System.Loger.info("点击了按钮：" + s.uicode);
        }

        /// <summary>
        /// Returns the events to run for a click. Unless ext_3 is "do_event_in_copy" (in any letter
        /// case), that is the item's own list. Otherwise, the do_event_info entries whose val_text
        /// is "prepare-do-before-event-copy" run first on the original objects, the list is
        /// deep-copied, and those same entries are disabled in the copy so they do not run a second
        /// time.
        /// </summary>
        private static List<condition_event_info> check_copy_click_events(uiitem_base s)
        {
            var evs = s.events_after_click;
            if (evs == null) return null;

            if (System.StaticTool.ValStr(s.ext_3).ToLower() == "do_event_in_copy")
            {
                var do_evs = evs.SelectMany(a => System.StaticTool.SearchObjectsWithAttribute<do_event_info>(a))
                        .Where(a => a.do_event_param != null
                        && System.StaticTool.ValStr(a.do_event_param.val_text) == "prepare-do-before-event-copy")
                        .ToList();


                if (do_evs.Any()) System.UI_INST.do_events(new List<condition_event_info>() {
                                    new condition_event_info()
                                    {
                                        events= do_evs
                                    }
                                }, false);

                //做对象副本的用意为，避免对带循环的事件添加通断判断，因此在这里会判断一下当前事件组中是否含有标记为@prepare-do-before-event-copy，如果有的话对应do。
                //如果后续执行的操作会影响到此事件，则应当使用副本帮助在目标uiitem_base上做操作。
                evs = System.StaticTool.DeepCopy(evs);
                if (do_evs.Any())
                {
                    do_evs = evs.SelectMany(a => System.StaticTool.SearchObjectsWithAttribute<do_event_info>(a))
                                    .Where(a => a.do_event_param != null
                                    && System.StaticTool.ValStr(a.do_event_param.val_text) == "prepare-do-before-event-copy")
                                    .ToList();
                    // Only the copies are disabled; the original entries keep their enable state
                    // for the next click.
                    foreach (var v in do_evs) v.enable = false;
                }
            }
            return evs;
        }
    }
}
