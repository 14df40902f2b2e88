/*
 * Builds, caches and positions the WPF elements for layout items (uiitem_base), resolves and
 * decodes their images, and runs condition-gated event lists. Refresh_View_Wpf reuses an element
 * cached by item id, or falls through to Get_View. Get_View first corrects the item's geometry
 * (restore, cut-area fit, image-aspect fit, relative anchors), then picks a content control by
 * layer_type. SetFeWhenCreate optionally wraps that control and registers both in the shared
 * static dictionaries. GetItem, GetFe, the relative anchors and the visibility conditions read
 * those dictionaries later. do_events checks conditions with ConditionMatch, then publishes each
 * enabled event at once or from a one-shot timer tracked by event id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Data;
using System.Timers;
using Timer = System.Timers.Timer;
using System.Windows.Shapes;
using System.Reflection;
using PhotoApp;
using PhotoApp.UC;
using System.Threading.Tasks;
using System.Runtime.InteropServices;
using System.Windows.Interop;


namespace System
{
    public static partial class UI_INST
    {
        // ---- Members PhotoApp (023) uses that this older copy lacked ----

        /// <summary>Layout items by type group ("animation_grp", "sound_grp", ...).</summary>
        public static Dictionary<string, List<uiitem_base>> types = new Dictionary<string, List<uiitem_base>>();

        /// <summary>The second-screen (800x480) window, its UWP twin, and the history window of photo.hist.</summary>
        public static MainWindow800 win_screen2 = null;
        public static WinUwp800 curr_win_uwp_800 = null;
        public static WinUwpHist curr_win_uwp_hist = null;

        /// <summary>The WPF control of the page shown in its own view (GlobalInfo.WinViewLocationDict).</summary>
        public static UserControl wpfUserControl = null;

        /// <summary>Running GIF players by item id.</summary>
        public static Dictionary<string, GifToXamlAnimation.GifMagicHelper_Cache_Uwp> itemid_gifmagic_dict = new Dictionary<string, GifToXamlAnimation.GifMagicHelper_Cache_Uwp>();

        /// <summary>Print-step items whose free-point path is off after a payment succeeded.</summary>
        public static List<string> PaySuccess_FreePoint_Disabled = new List<string>();

        /// <summary>Per group code, the ids of the items clicked while their condition was satisfied.</summary>
        public static Dictionary<string, List<string>> group_code_clicked_itemid_when_conditionsatisfied_dict = new Dictionary<string, List<string>>();




        /// <summary>
        /// Outer element to its item. Get_View and Refresh_View_Wpf overwrite the entry on a cache
        /// hit, so a reused element points at the latest item object passed in.
        /// </summary>
        public static Dictionary<FrameworkElement, uiitem_base> uielement_uiitem = new Dictionary<FrameworkElement, uiitem_base>();
        /// <summary>
        /// Item id to item, written only by SetFeWhenCreate when an element is first built.
        /// </summary>
        public static Dictionary<String, uiitem_base> uielement_uiitem_id_item = new Dictionary<String, uiitem_base>();
        /// <summary>
        /// Item id to outer element. GetFe and GetFeContent fall back to this map when their key is
        /// not a registered uicode.
        /// </summary>
        public static Dictionary<String, FrameworkElement> uielement_uiitem_id_fe = new Dictionary<String, FrameworkElement>();

        /// <summary>
        /// Ids of items that can move, rotate or scale. Get_View appends on every call, including
        /// cache hits, and never checks for an existing entry.
        /// </summary>
        public static List<String> itemid_can_operate_movescalerotate = new List<String>();

        /// <summary>
        /// Decode width in pixels, keyed by absolute image path. ToBitmapImg_Static_Bytes applies
        /// it only when the entry is above 0; otherwise the image decodes at full size.
        /// </summary>
        public static Dictionary<string, int> ImgDecodeWidthDict = new Dictionary<string, int>();

        /// <summary>
        /// Items by uicode. Several items can share one uicode, and lookups such as GetItem and the
        /// relative anchors take the first one registered.
        /// </summary>
        public static Dictionary<string, List<uiitem_base>> uielement_uiitem_uicode_item = new Dictionary<string, List<uiitem_base>>();
        /// <summary>
        /// Outer elements by uicode. GetFe returns this live list itself, not a copy.
        /// </summary>
        public static Dictionary<string, List<FrameworkElement>> uielement_uiitem_uicode_fe = new Dictionary<string, List<FrameworkElement>>();
        /// <summary>
        /// Creates the list for a new code, then adds the item only if the list does not already
        /// contain it, so repeated registration of the same item adds no duplicates.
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
        /// Same pattern as the item setter, for elements: the list is created on first use and an
        /// element already present is not added again.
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
        public static Dictionary<uiitem_base, FrameworkElement> item_loading_dict = new Dictionary<uiitem_base, FrameworkElement>();
        public static Dictionary<string, IntPtr> pagecat_process = new Dictionary<string, IntPtr>();
        public static Dictionary<string, string> id_pagecat_dict = new Dictionary<string, string>();
        public static Dictionary<string, string> code_pagecat_dict = new Dictionary<string, string>();

        /// <summary>
        /// Set elsewhere. Uc_MouseLeftButtonDown clears it when a click lands on any non-Text item.
        /// </summary>
        internal static bool Focus_TextBox_Going = false;

        /// <summary>
        /// One SoundPlayer per .wav audio item. Get_View checks the uicodes already present, so a
        /// second item with the same uicode gets no player.
        /// </summary>
        public static Dictionary<SoundPlayer, uiitem_base> audios_uiitem = new Dictionary<SoundPlayer, uiitem_base>();
        /// <summary>
        /// Pending delayed-event timer by event id; each id holds at most one timer, because
        /// do_events kills the old one before adding a new one.
        /// </summary>
        public static Dictionary<string, Timer> doevent_timer = new Dictionary<string, Timer>();
        /// <summary>
        /// Expected fire time for each pending timer, kept in step with doevent_timer: both are
        /// added and removed together.
        /// </summary>
        public static Dictionary<string, DateTime> doevent_timer_time = new Dictionary<string, DateTime>();
        /// <summary>
        /// Guards doevent_timer and doevent_timer_time, which timer callbacks on pool threads and
        /// do_events touch concurrently.
        /// </summary>
        private static object doevent_timer_locker = new object();
        /// <summary>
        /// Parent item by child id. set_align, the fit-to-parent step of correct_relative_location
        /// and correct_fe_update_to_itemval do nothing without an entry here.
        /// </summary>
        public static Dictionary<string, uiitem_base> item_parent_dict = new Dictionary<string, uiitem_base>();


        /// <summary>
        /// Image or Border content element to its item, recorded for image layers and save_child_fe
        /// captures.
        /// </summary>
        public static Dictionary<FrameworkElement, uiitem_base> img_item_dict = new Dictionary<FrameworkElement, uiitem_base>();


        /// <summary>
        /// Content element to its outer element. When no wrapper is created the two are the same
        /// object, so the entry maps an element to itself.
        /// </summary>
        public static Dictionary<FrameworkElement, FrameworkElement> ele_container_dict = new Dictionary<FrameworkElement, FrameworkElement>();//正常场景下是包含视角选择的，print是内容
        /// <summary>
        /// Outer element to its content, the reverse of ele_container_dict. The cache-hit paths
        /// index it directly and need every cached element to be registered here.
        /// </summary>
        public static Dictionary<FrameworkElement, FrameworkElement> container_ele_dict = new Dictionary<FrameworkElement, FrameworkElement>();

        /// <summary>
        /// Outer element by item id. Presence of an id here is what makes Get_View and
        /// Refresh_View_Wpf reuse an element instead of building one.
        /// </summary>
        public static Dictionary<string, UIElement> uiid_fe_dict_cache = new Dictionary<string, UIElement>();

        public static List<UIElement> eles_remove_stillincache = new List<UIElement>();

        /// <summary>
        /// Weak references to decoded bitmaps by absolute path, so an image no element holds any
        /// more can be collected and is decoded again on next use.
        /// </summary>
        internal static Dictionary<string, WeakReference<BitmapSource>> bitmap_img_dict_cache = new Dictionary<string, WeakReference<BitmapSource>>();
        internal static Dictionary<string, BitmapSource> bitmap_img_dict_cache_strong = new Dictionary<string, BitmapSource>();
        private static Dictionary<FrameworkElement, bool> fe_load_done_dict = new Dictionary<FrameworkElement, bool>();


        /// <summary>
        /// 事件id对应是否在event lst内通过
        /// </summary>
        public static List<string> EventIdUnvalid = new List<string>();

        /// <summary>
        /// Serialises Event_Enable_False and Event_Enable_True, which may run from event threads.
        /// </summary>
        private static Object EventIdUnvalidLocker = new Object();



        static layertype[] type_no_corner_arr = new layertype[] { layertype.TextInput };
        static layertype[] type_no_viewbox_arr = new layertype[] { layertype.TextInput };




        public static bool Test_ShowView = false;
        public static string Test_ShowView_TargetUICode = "text-ready";
        public static string curr_page_cat = "";
        /// <summary>
        /// Last known visibility per uicode, kept by Fe_IsVisibleChanged and read by ConditionMatch
        /// for CustomEle visible conditions.
        /// </summary>
        internal static Dictionary<String, bool> code_visible_dict = new Dictionary<string, bool>();

        /// <summary>
        /// Method-entry tracing, written only when Loger.log_logmethod is on. Nearly every method
        /// here calls it first.
        /// </summary>
        private static void LogMethodCall(System.Reflection.MethodBase mb)
        {
            if (Loger.log_logmethod)
            {
                Loger.info("进入方法：" + mb.DeclaringType.ToString() + "." + mb.Name);
            }
        }

        /// <summary>
        /// 生成视图，用伪线程执行
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static UIElement Refresh_View_Wpf(uiitem_base s)               //勿轻信相关代码的word
        {
            // Any exception, including a cached element missing from container_ele_dict, makes
            // this return null without logging.
            try
            {
                LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());



                FrameworkElement fe = null;
                {
                    // Cache hit: the image-aspect fit is redone and the existing element is
                    // refreshed from the item. No content is rebuilt.
                    if (uiid_fe_dict_cache.ContainsKey(s.id))
                    {
                        s.correct_img_scale();

                        fe = (uiid_fe_dict_cache[s.id] as FrameworkElement);
                        var container = container_ele_dict[(uiid_fe_dict_cache[s.id] as FrameworkElement)];//一定含通用图层
                        {
                            fe.DataContext = s;
                            uielement_uiitem[fe] = s;

                            fe.Visibility = s.visible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
                            fe.Opacity = s.opacity;
                            fe.Width = s.width;
                            fe.Height = s.height;
                            // With alignment correction on, the canvas position was already
                            // computed by set_align, so only uncorrected items take left/top
                            // straight from the item here.
                            if (!s.enable_align_correct)
                            {
                                var left = s.left;
                                Canvas.SetLeft(fe, s.left);
                                Canvas.SetTop(fe, s.top);
                            }
                            return fe;
                        }
                    }
                    // Cache miss: the full build path.
                    return Get_View(s);
                }
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        public static System.Windows.UIElement Get_View(uiitem_base s)               //勿轻信相关代码的word
        {
            // No element is made for items not marked need_load, in UWP mode (isUwp reads the
            // global flag and ignores the item), or for second-screen items while that screen is
            // disabled.
            if (!s.need_load) return null;
            if (s.isUwp()) return null;
            if (s.isScreen2()) if (!GlobalInfo.enable_screen2) return null;

            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());



            try
            {

                FrameworkElement fe = null;
                FrameworkElement fe_content = null;

                // Recorded before the cache check, so every call for such an item appends its id
                // again.
                if (s.can_move || s.can_rotate || s.can_scale)
                {
                    itemid_can_operate_movescalerotate.Add(s.id);
                }

                // Reuse path: only the relative anchors are reapplied before the cached outer
                // element is rebound and returned.
                if (uiid_fe_dict_cache.ContainsKey(s.id))
                {
                    s.correct_relative_location();

                    fe = uiid_fe_dict_cache[s.id] as FrameworkElement;

                    fe_content = container_ele_dict[(uiid_fe_dict_cache[s.id] as FrameworkElement)];//一定含通用图层
                    fe.DataContext = s;
                    uielement_uiitem[fe] = s;
                    return fe;//不应再使用 fe_content  缓存
                }

                // Order matters. Init geometry is restored first so corrections do not compound
                // over repeated builds. Then the rect is fitted to the cut-area aspect and then to
                // the image aspect. Relative anchors run last, so they see the fitted size. Each
                // step snapshots init geometry on first use through left_init == -1.
                s.reset_loc_size();
                s.correct_cut_type_container();
                s.correct_img_scale();
                s.correct_relative_location();

                #region content    

                // A GIF is shown as a still image. Its first frame is written to a GUID-named PNG
                // under cache-gif, and the item itself is switched to an Img layer with that path,
                // so later calls take the image route.
                if (StaticTool.ValStr(s.file_path).ToLower().EndsWith(".gif"))
                {
                    var cache_gif_dir = AppDomain.CurrentDomain.BaseDirectory + "cache-gif";
                    FileNameHelper.CheckDir(cache_gif_dir);
                    StaticTool.Try_Delete(cache_gif_dir);
                    var gifpath = System.IO.Path.Combine(cache_gif_dir, Guid.NewGuid().ToString() + ".png");
                    ImgHelper.get_gif_frame0(s.file_path, gifpath);
                    s.layer_type = layertype.Img;
                    s.file_path = gifpath;
                }
                // re_sum_size selects the ViewBox background. Otherwise an ext_1 containing
                // "UC_BG_Scroll" selects the scrolling background, and anything else gets the
                // plain UC_BG.
                if (s.layer_type == layertype.BG_Container)
                {
                    if (!s.re_sum_size)
                    {
                        if (StaticTool.ValStr(s.ext_1).Contains("UC_BG_Scroll"))
                        {
                            fe_content = new UC_BG_Scroll(s);
                        }
                        else
                        {
                            fe_content = new UC_BG(s);
                        }
                    }
                    else
                    {
                        fe_content = new UC_BG_ViewBox(s);
                    }
                }
                else if (s.layer_type == layertype.PrintCountValue)
                {
                    fe_content = new UC_PrintCountValue(s);
                }
                else if (s.layer_type == layertype.Text)
                {
                    // ext_3 must equal the control's class name to pick a split or stroked text;
                    // any other value gets UC_Text.
                    if (s.ext_3 == nameof(UC_Text_Split))
                    {
                        fe_content = new UC_Text_Split(s);

                    }
                    else if (s.ext_3 == nameof(UC_Text_Stroke))
                    {
                        fe_content = new UC_Text_Stroke(s);
                    }
                    else
                    {
                        fe_content = new UC_Text(s);
                    }
                }
                else if (s.layer_type == layertype.TextInput)//输入框TextInput
                {
                    fe_content = new UC_TextInput(s);
                }
                else if (s.layer_type == layertype.TextSelect)//选择框TextSelect
                {
                    fe_content = new UC_TextSelect(s);
                }
                else if (s.layer_type == layertype.PageCountDown)
                {
                    fe_content = new UC_PageCountDown(s);
                }
                else if (s.layer_type == layertype.PageCountDownNum)
                {
                    fe_content = new UC_PageCountDownNum(s);
                }
                else if (s.layer_type == layertype.PageCountDownPath)
                {
                    fe_content = new UC_PageCountDownPath(s);
                }
                else if (s.layer_type == layertype.Ext)
                {
                    // Only these two ext_1 values build a control. Any other value leaves
                    // fe_content null, so Get_View returns null and nothing is registered.
                    if (s.ext_1 == nameof(UC_BG_List))
                    {
                        fe_content = new UC_BG_List(s);
                    }
                    else if (s.ext_1 == "TransTextBox")
                    {
                        fe_content = new UC_TransTextBox(s);
                    }

                }
                else if (s.layer_type == layertype.Path)
                {
                    // The item's text holds path markup that Geometry.Parse reads. Empty border or
                    // background colours become transparent. A parse or colour error is logged and
                    // an empty path is still returned.
                    System.Windows.Shapes.Path path = new System.Windows.Shapes.Path(); //XAML PathGeometry in Bindable TextBlock
                    if (!StaticTool.isempty(s.text))
                    {
                        try
                        {
                            path.Stroke = StaticTool.isempty(s.border_color) ? Brushes.Transparent : StaticTool.ToBrush(s.border_color);
                            path.StrokeThickness = StaticTool.ValInt(s.border_thickness);
                            path.Fill = StaticTool.isempty(s.bg_color) ? Brushes.Transparent : StaticTool.ToBrush(s.bg_color);
                            path.Data = Geometry.Parse(s.text);
                            ;
                        }
                        catch (Exception ex)
                        {
                            Loger.error(ex);
                        }

                    }
                    // Only the height is set here; width, position and registration come from
                    // SetFeWhenCreate.
                    fe_content = path;
                    fe_content.Height = s.height;
                }
                else if (s.layer_type == layertype.PureColor)
                {
                    // InnerShadow, Ellipse and Border are exclusive choices; any other value gets
                    // a Border.
                    if (s.ext_1 == "InnerShadow")//内阴影
                    {
                        fe_content = new UC_InnerShadow(s);
                    }

                    else if (s.ext_1 == nameof(Ellipse))
                    {
                        fe_content = new Ellipse()
                        {
                            Fill = StaticTool.ToBrush(s.bg_color),
                            Stroke = StaticTool.ToBrush(s.border_color),
                            StrokeThickness = StaticTool.ToThickness(s.border_thickness).Left
                        };
                    }
                    else
                    {
                        // A whitespace-only or empty bg_color leaves Background null, which makes
                        // the border's interior hit-test transparent in WPF.
                        Brush bs = null;
                        if (!string.IsNullOrWhiteSpace(s.bg_color))
                        {
                            bs = StaticTool.ToBrush(s.bg_color);
                        }
                        fe_content = new Border
                        {
                            BorderThickness = StaticTool.ToThickness(s.border_thickness),
                            BorderBrush = StaticTool.ToBrush(s.border_color),
                            Background = bs,
                            CornerRadius = new CornerRadius(s.corner_topLeft, s.corner_topRight, s.corner_bottomRight, s.corner_bottomLeft),
                        };
                        // This Border positions and aligns itself. SetFeWhenCreate skips set_align
                        // for plain PureColor, because set_align adds its offset to s.left and a
                        // second call would shift the item twice.
                        fe_content.DataContext = s;
                        Canvas.SetLeft(fe_content, s.left);
                        Canvas.SetTop(fe_content, s.top);
                        fe_content.Width = s.width;
                        fe_content.Height = s.height;
                        if (s.enable_align_correct)
                        {
                            set_align(fe_content, s);
                        }
                    }
                }
                else if (s.layer_type == layertype.Img)
                {
                    // .mp4 paths skip this branch and are built as video further down.
                    if (string.IsNullOrWhiteSpace(s.file_path) || !s.file_path.ToLower().EndsWith(".mp4"))
                    {
                        var bgimg = s.GetBgImg();
                        // "img-uniform-to-fill" paints the bitmap as an UniformToFill ImageBrush
                        // on a Border. Other values give an Image whose Stretch is the item's
                        // stretch value cast by number. Negative sizes are clamped to 0.
                        if (s.ext_3 == "img-uniform-to-fill")
                        {
                            fe_content = new Border
                            {
                                Width = Math.Max(0, s.width),
                                Height = Math.Max(0, s.height),
                                Background = new ImageBrush
                                {
                                    ImageSource = bgimg,
                                    Stretch = System.Windows.Media.Stretch.UniformToFill,
                                },
                            };
                            img_item_dict[fe_content] = s;
                        }
                        else
                        {
                            fe_content = new Image
                            {
                                Width = Math.Max(0, s.width),
                                Height = Math.Max(0, s.height),
                                Stretch = (System.Windows.Media.Stretch)s.stretch,
                                Source = bgimg
                            };
                            img_item_dict[fe_content] = s;
                        }
                    }
                }
                // A separate if, not part of the chain above, so it is tested after the layer
                // chain. The Image has no Source here; one is assigned later.
                if (s.layer_type == layertype.save_child_fe)//截图
                {
                    fe_content = new Image
                    {
                        Width = Math.Max(0, s.width),
                        Height = Math.Max(0, s.height),
                        Stretch = (System.Windows.Media.Stretch)s.stretch,
                    };
                    img_item_dict[fe_content] = s;
                }
                else if (s.layer_type == layertype.Media || (s.layer_type == layertype.Img && !StaticTool.isempty(s.file_path) && s.file_path.ToLower().EndsWith(".mp4")))//视频
                {
                    MediaElement media = new MediaElement()
                    {
                        Stretch = (System.Windows.Media.Stretch)s.stretch,
                        Source = new Uri(s.file_path, UriKind.RelativeOrAbsolute),
                    };

                    // Looping is done by restarting in UI_INST_MediaEnded rather than by a repeat
                    // setting.
                    if (s.is_media_loop)
                        media.MediaEnded += UI_INST_MediaEnded;
                    // Audio on means volume 1, off means 0; no intermediate level is used.
                    if (s.is_audio_enable)
                        media.Volume = 1;
                    else
                        media.Volume = 0;
                    if (s.is_auto_play)
                    {
                        media.LoadedBehavior = MediaState.Play;
                    }
                    else
                    {
                        media.LoadedBehavior = MediaState.Manual;
                    }
                    media.SpeedRatio = s.media_speed_radio;
                    fe_content = media;
                }
                else if (s.layer_type == layertype.Audio)//音频
                {
                    // A .wav file plays through a SoundPlayer loaded from an in-memory copy.
                    // fe_content stays null in this case, so Get_View returns null and the item
                    // has no visual element. Other non-empty paths get a collapsed MediaElement
                    // instead.
                    if (!string.IsNullOrWhiteSpace(s.file_path) && s.file_path.ToLower().EndsWith(".wav"))
                    {
                        if (!audios_uiitem.Any(a => a.Value.uicode == s.uicode))
                        {
                            string tryreadpath = FileNameHelper.absolutePath(s.file_path);
                            if (File.Exists(tryreadpath))
                            {
                                byte[] bt = null;
                                lock (GlobalInfo.FileOperateCommonLock)
                                {
                                    bt = File.ReadAllBytes(tryreadpath);
                                }
                                // The bytes are read under the shared file lock and wrapped in a
                                // MemoryStream, so the player holds no handle on the file.
                                SoundPlayer p = new SoundPlayer(new MemoryStream(bt));
                                // LoadAsync loads the stream without blocking the UI thread; the
                                // player is looked up later through audios_uiitem by its item.
                                p.LoadAsync();
                                audios_uiitem.Add(p, s);
                            }
                        }
                    }
                    else if (!string.IsNullOrWhiteSpace(s.file_path))
                    {
                        // Hidden MediaElement used purely for sound; its volume is fixed at 1.
                        var media = new MediaElement
                        {
                            Source = new Uri(s.file_path, UriKind.RelativeOrAbsolute),
                            Visibility = System.Windows.Visibility.Collapsed,
                            Volume = 1,
                        };
                        if (s.is_media_loop)
                            media.MediaEnded += UI_INST_MediaEnded;
                        if (s.is_auto_play)
                        {
                            media.LoadedBehavior = MediaState.Play;
                        }
                        else
                        {
                            media.LoadedBehavior = MediaState.Manual;
                        }
                        media.SpeedRatio = s.media_speed_radio;
                        fe_content = media;
                    }
                }

                #endregion

                // Unknown or unsupported layer types end here with no registration in any map.
                if (fe_content == null) return null;
                // Multi-click items get BindMultiClick's handler, and SetFeWhenCreate then skips
                // the default click handler for them.
                if (StaticTool.ValStr(s.ext_1) == "enable-multi-click")
                {
                    BindMultiClick(fe_content, s);
                }
                // SetFeWhenCreate returns { outer, content }; only the outer element is kept and
                // returned.
                fe = SetFeWhenCreate(fe, fe_content, s)[0];
                // Pushes the item's final values into the new element tree, including wrappers and
                // image sources.
                s.correct_fe_update_to_itemval(fe);
                // Centres render rotations and scales on the element.
                fe.RenderTransformOrigin = new Point(0.5, 0.5);
                GlobalInfo.last_new_create_uicode = s.uicode;

                return fe;

            }
            catch (Exception ex)
            {
                // Any failure while building is logged, and no element is produced.
                Loger.error(ex);
                return null;
            }
        }

        /// <summary>
        /// ext_2 holds the click count needed; 0, negative or unparsable values bind nothing.
        /// </summary>
        private static void BindMultiClick(FrameworkElement fe_content, uiitem_base s)
        {
            if (StaticTool.ValStr(s.ext_1) == "enable-multi-click")
            {
                var clickcount = StaticTool.ValInt(StaticTool.ValStr(s.ext_2));
                if (clickcount > 0)
                {
                    // Each element gets its own click log, captured by the handler closure, so
                    // separate elements count clicks independently.
                    var time_lastuse_dict = new Dictionary<DateTime, int>();

                    fe_content.MouseLeftButtonDown += (a, b) =>
                    {
                        // The first click of a burst only records its time and returns.
                        if (time_lastuse_dict.Count == 0)
                        {
                            time_lastuse_dict[DateTime.Now] = 0;
                            return;
                        }
                        else
                        {
                            // Gap in milliseconds since the most recent recorded click.
                            var intval = StaticTool.RoundInt((DateTime.Now - time_lastuse_dict.Last().Key).TotalMilliseconds);
                            // A gap over 500 ms restarts the burst with this click as its first.
                            if (intval > 500)
                            {
                                time_lastuse_dict.Clear();
                                time_lastuse_dict[DateTime.Now] = 0;
                            }
                            else
                            {
                                time_lastuse_dict[DateTime.Now] = intval;
                            }
                        }
                        // Example with ext_2 "3": clicks at 0, 200 and 400 ms log three entries,
                        // and the third meets the count. The log is then cleared and
                        // events_after_click runs through do_events.
                        if (time_lastuse_dict.Count >= clickcount)
                        {
                            time_lastuse_dict.Clear();
                            do_events(s.events_after_click);
                        }
                    };

                }
            }
        }

        /// <summary>
        /// Returns the outer element and the content element. The content becomes the outer element
        /// itself unless a wrapper is needed.
        /// </summary>
        private static FrameworkElement[] SetFeWhenCreate(FrameworkElement fe, FrameworkElement fe_content, uiitem_base s)
        {
            // A cut area wraps the content in UC_CutArea, clipped to the item-local rect from
            // Get_Cut_Rect.
            if (s.cut_area_type != cut_area_type.none)
            {
                fe_content = new UC_CutArea(fe_content, s, Get_Cut_Rect(s));
            }

            // The alignment enums are cast by number from the item's values. The content sits at
            // 0,0 inside whatever holds it.
            fe_content.VerticalAlignment = (System.Windows.VerticalAlignment)s.verticalAlignment;
            fe_content.HorizontalAlignment = (System.Windows.HorizontalAlignment)s.horizontalAlignment;
            Canvas.SetLeft(fe_content, 0);
            Canvas.SetTop(fe_content, 0);
            // A UC_Viewbox_Corner_Visual wrapper is used when corners are enabled, when the item
            // is interactive (move, rotate, scale), or when it has a fixed rotation or a scale
            // other than 1.
            if (s.enable_viewbox_corner || s.can_move || s.can_rotate || s.can_scale || s.render_rotate_angle != 0 || s.render_scale != 1)
            {
                fe = new UC_Viewbox_Corner_Visual(s);
                fe.DataContext = s;
                var left = s.left;
                Canvas.SetLeft(fe, s.left);
                Canvas.SetTop(fe, s.top);
                fe.Width = s.width * s.scale_x;
                fe.Height = s.height * s.scale_y;
                // Plain PureColor borders already ran set_align on their own Border, so they are
                // excluded here; InnerShadow and Ellipse variants are aligned on the wrapper.
                if (s.enable_align_correct && !(s.layer_type == layertype.PureColor && s.ext_1 != "InnerShadow" && s.ext_1 != nameof(Ellipse)))
                {
                    set_align(fe, s);
                }
                (fe as UC_Viewbox_Corner_Visual).ContentEleSet = fe_content;
            }
            else
            {
                fe = fe_content;
                fe.DataContext = s;
                var left = s.left;
                Canvas.SetLeft(fe, s.left);
                Canvas.SetTop(fe, s.top);
                fe.Width = s.width * s.scale_x;
                fe.Height = s.height * s.scale_y;
            }
            if (fe == null) return null;

            uiitem_base param_s = s;

            if (fe_content != null)
            {
                fe_content.DataContext = param_s;
                // Both directions are recorded, so try_get_container can go from content to outer
                // element and GetFeContent from outer element to content.
                ele_container_dict[fe_content] = fe;//正常场景下是包含视角选择的，print是内容
                container_ele_dict[fe] = fe_content;
                // An enum's GetHashCode returns its underlying value, so this converts
                // bitmap_caling_mode to BitmapScalingMode by number.
                RenderOptions.SetBitmapScalingMode(fe_content, (BitmapScalingMode)s.bitmap_caling_mode.GetHashCode());
            }

            fe.DataContext = param_s;
            // Multi-click items were bound in BindMultiClick and must not get this handler, which
            // marks every click handled.
            if ((StaticTool.ValStr(s.ext_1)) != "enable-multi-click")
                fe.MouseLeftButtonDown += Uc_MouseLeftButtonDown;
            // Final visual state comes from the item. Width, height and position are set again
            // from the unscaled item values.
            fe.Visibility = param_s.visible ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            fe.IsHitTestVisible = s.isHitTestVisible;
            fe.Opacity = s.opacity;
            fe.Width = s.width;
            fe.Height = s.height;
            Canvas.SetLeft(fe, s.left);
            Canvas.SetTop(fe, s.top);

            //添加缓存
            uiid_fe_dict_cache[s.id] = fe;

            // Registers the element under the element, the uicode and the id, and stores it on the
            // item, so GetItem, GetFe and the relative anchors can find it.
            uielement_uiitem[fe] = param_s;
            uielement_uiitem_uicode_item_set(param_s.uicode, param_s);
            uielement_uiitem_uicode_fe_set(param_s.uicode, fe);
            uielement_uiitem_id_item[param_s.id] = param_s;
            uielement_uiitem_id_fe[param_s.id] = fe;
            // The item keeps a direct reference to its outer element.
            param_s.ElementUI = fe;


            {
                // Unsubscribing before subscribing keeps exactly one handler on the element, even
                // if it passes through here more than once.
                fe.IsVisibleChanged -= Fe_IsVisibleChanged;
                fe.IsVisibleChanged += Fe_IsVisibleChanged;
            }

            return new FrameworkElement[] { fe, fe_content };
        }

        /// <summary>
        /// Stores the element's Visibility value, not IsVisible, under the item's uicode. With
        /// several elements per uicode, the last change wins.
        /// </summary>
        private static void Fe_IsVisibleChanged(object sender, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            var fe = sender as FrameworkElement;
            if (fe != null)
            {
                var io = fe.DataContext as uiitem_base;
                if (io == null) return;
                // A non-item DataContext is ignored, so only registered elements update
                // code_visible_dict.
                code_visible_dict[io.uicode] = fe.Visibility == Visibility.Visible;
            }
        }

        /// <summary>
        /// Offsets an item inside its parent's box according to its own alignment. It writes the
        /// result back to s.left/s.top and to the canvas. Because the shift is added to the current
        /// s.left, running it twice doubles the shift.
        /// </summary>
        static void set_align(FrameworkElement fe, uiitem_base s)
        {
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            // Items with no registered parent keep their position.
            if (!item_parent_dict.ContainsKey(s.id))
            {
                return;
            }

            double newLeft = s.left;
            double width = s.width;
            double newTop = s.top;
            double height = s.height;

            // Example: parent width 1080, item width 200, left 0. Center gives left 440, Right
            // gives 880, and Left or Stretch leave it at 0.
            var parent_item = item_parent_dict[s.id];
            #region Horizontal alignment
            switch (s.horizontalAlignment)
            {
                case HorizontalAlignment.Center:
                    newLeft += (parent_item.width - s.width) / 2;
                    break;
                case HorizontalAlignment.Right:
                    newLeft += parent_item.width - s.width;
                    break;
                case HorizontalAlignment.Stretch:
                    var parentWidth = parent_item.width;
                    break;
                case HorizontalAlignment.Left:
                    break;
            }
            #endregion

            #region Vertical alignment
            // Example: parent height 1920, item height 400, top 0. Center gives top 760, Bottom
            // gives 1520, and Top or Stretch leave it at 0.
            switch (s.verticalAlignment)
            {
                case VerticalAlignment.Center:
                    newTop += (parent_item.height - s.height) / 2;
                    break;
                case VerticalAlignment.Bottom:
                    newTop += parent_item.height - s.height;
                    break;
                case VerticalAlignment.Stretch:
                    var parentHeight = parent_item.height;
                    break;
                case VerticalAlignment.Top:
                    break;
            }
            #endregion

            // The pre-alignment geometry is snapshotted before overwriting, if it has not been
            // captured yet.
            s.cache_loc_size();
            s.left = newLeft;
            s.top = newTop;
            Canvas.SetLeft(fe, newLeft);
            Canvas.SetTop(fe, newTop);
        }
        /// <summary>
        /// Applies anchors in a fixed order: left, right, centre horizontal, centre vertical, top,
        /// bottom, width, height, then fit to parent. A later anchor overrides an earlier one on
        /// the same axis. Position anchors use the size from before the width and height anchors
        /// run. Each reference is the first item registered under its uicode, so referenced items
        /// must be built first.
        /// </summary>
        internal static void correct_relative_location(this uiitem_base s)
        {
            var uicode_item = uielement_uiitem_uicode_item;
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());

            {
                // Init geometry is captured once; reset_loc_size later restores it before each
                // rebuild.
                if (s.left_init == -1) s.left_init = s.left;
                if (s.top_init == -1) s.top_init = s.top;
                if (s.width_init == -1) s.width_init = s.width;
                if (s.height_init == -1) s.height_init = s.height;
            }


            // Only right is derived from these locals and then used; the others are local copies.
            var left = s.left;
            var width = s.width;
            var right = left + width;
            var top = s.top;
            var height = s.height;
            var bottom = top + height;

            // Left anchor: left = ref.left + rela_val, or ref.left + ref.width + rela_val when
            // rela_type is right. Example: ref 100/300, rela_val 20, type right gives left 420.
            if (s.relative_info_left != null && !string.IsNullOrWhiteSpace(s.relative_info_left.ref_uicode))
            {
                // Missing references leave the item where it is.
                var ref_item = uicode_item.Get(s.relative_info_left.ref_uicode).FirstOrDefault();
                if (ref_item != null)
                {
                    left = ref_item.left + s.relative_info_left.rela_val;
                    if (s.relative_info_left.rela_type == relative_type.right)
                    {
                        left = ref_item.left + ref_item.width + s.relative_info_left.rela_val;
                    }
                    s.left = left;
                }
            }
            // Right anchor: aligns the item's right edge using its init width. Example: ref
            // 100/300, rela_val -10, default type gives right 390; with width_init 150, left
            // becomes 240.
            if (s.relative_info_right != null && !string.IsNullOrWhiteSpace(s.relative_info_right.ref_uicode))
            {
                var ref_item = uicode_item.Get(s.relative_info_right.ref_uicode).FirstOrDefault();
                if (ref_item != null)
                {
                    right = ref_item.left + ref_item.width + s.relative_info_right.rela_val;
                    if (s.relative_info_right.rela_type == relative_type.left)
                    {
                        right = ref_item.left + s.relative_info_right.rela_val;
                    }
                    s.left = right - s.width_init;
                }
            }
            // Centre-horizontal anchor: the item's centre goes to the ref's left edge, right edge
            // or centre plus rela_val. Example: ref 100/300, centerH, rela_val 0, item width 200
            // gives left 150.
            if (s.relative_info_centerH != null && !string.IsNullOrWhiteSpace(s.relative_info_centerH.ref_uicode))
            {
                var ref_item = uicode_item.Get(s.relative_info_centerH.ref_uicode).FirstOrDefault();
                if (ref_item != null)
                {
                    var val = 0d;
                    if (s.relative_info_centerH.rela_type == relative_type.left)
                    {
                        val = ref_item.left + s.relative_info_centerH.rela_val;
                    }
                    if (s.relative_info_centerH.rela_type == relative_type.right)
                    {
                        val = ref_item.left + ref_item.width + s.relative_info_centerH.rela_val;
                    }
                    if (s.relative_info_centerH.rela_type == relative_type.centerH)
                    {
                        val = ref_item.left + ref_item.width / 2 + s.relative_info_centerH.rela_val;
                    }

                    // An unmatched rela_type leaves val at 0, centring the item on x = 0.
                    s.left = val - s.width / 2;
                }
            }
            // Centre-vertical anchor: same as the horizontal case, using top, bottom or the
            // vertical centre of the ref.
            if (s.relative_info_centerV != null && !string.IsNullOrWhiteSpace(s.relative_info_centerV.ref_uicode))
            {
                var ref_item = uicode_item.Get(s.relative_info_centerV.ref_uicode).FirstOrDefault();
                if (ref_item != null)
                {
                    var val = 0d;
                    if (s.relative_info_centerV.rela_type == relative_type.top)
                    {
                        val = ref_item.top + s.relative_info_centerV.rela_val;
                    }
                    if (s.relative_info_centerV.rela_type == relative_type.bottom)
                    {
                        val = ref_item.top + ref_item.height + s.relative_info_centerV.rela_val;
                    }
                    if (s.relative_info_centerV.rela_type == relative_type.centerV)
                    {
                        val = ref_item.top + ref_item.height / 2 + s.relative_info_centerV.rela_val;
                    }

                    s.top = val - s.height / 2;
                }
            }
            // Top anchor: top = ref.top + rela_val, or ref.top + ref.height + rela_val when
            // rela_type is bottom.
            if (s.relative_info_top != null && !string.IsNullOrWhiteSpace(s.relative_info_top.ref_uicode))
            {
                var ref_item = uicode_item.Get(s.relative_info_top.ref_uicode).FirstOrDefault();
                if (ref_item != null)
                {
                    var res = ref_item.top + s.relative_info_top.rela_val;
                    if (s.relative_info_top.rela_type == relative_type.bottom)
                    {
                        res = ref_item.top + ref_item.height + s.relative_info_top.rela_val;
                    }

                    s.top = res;
                }
            }
            // The bottom anchor places the item so that its bottom edge sits at the computed
            // position.
            if (s.relative_info_bottom != null && !string.IsNullOrWhiteSpace(s.relative_info_bottom.ref_uicode))
            {
                var ref_item = uicode_item.Get(s.relative_info_bottom.ref_uicode).FirstOrDefault();
                if (ref_item != null)
                {
                    var res = ref_item.top + ref_item.height + s.relative_info_bottom.rela_val;
                    if (s.relative_info_bottom.rela_type == relative_type.top)
                    {
                        res = ref_item.top + s.relative_info_bottom.rela_val;
                    }
                    s.top = res - s.height;
                }
            }
            //需注意：宽自动低 
            if (s.relative_info_width != null && !string.IsNullOrWhiteSpace(s.relative_info_width.ref_uicode))
            {
                // Width anchor: ref width plus rela_val, or ref height plus rela_val when
                // rela_type is height.
                var ref_item = uicode_item.Get(s.relative_info_width.ref_uicode).FirstOrDefault();
                if (ref_item != null)
                {
                    s.width = ref_item.width + s.relative_info_width.rela_val;
                    if (s.relative_info_width.rela_type == relative_type.height)
                    {
                        s.width = ref_item.height + s.relative_info_width.rela_val;
                    }
                }
            }
            //需注意：高自动宽
            if (s.relative_info_height != null && !string.IsNullOrWhiteSpace(s.relative_info_height.ref_uicode))
            {
                // Height anchor: ref height plus rela_val, or ref width plus rela_val when
                // rela_type is width.
                var ref_item = uicode_item.Get(s.relative_info_height.ref_uicode).FirstOrDefault();
                if (ref_item != null)
                {
                    s.height = ref_item.height + s.relative_info_height.rela_val;
                    if (s.relative_info_height.rela_type == relative_type.width)
                    {
                        s.height = ref_item.width + s.relative_info_height.rela_val;
                    }
                }
            }
            //添加适配父窗体功能
            if (s.fit_to_parent_scl)
            {
                // Fits the item inside its registered parent minus four margins. Example: parent
                // 0,0,1080x1920 with all margins 40 gives left 40, top 40, width 1000, height
                // 1840.
                if (item_parent_dict.ContainsKey(s.id))
                {
                    s.cache_loc_size();
                    var par = item_parent_dict[s.id];
                    par.cache_loc_size();
                    s.left = par.left + s.fit_to_parent_scl_left;
                    s.top = par.top + s.fit_to_parent_scl_top;
                    s.width = par.width - s.fit_to_parent_scl_left - s.fit_to_parent_scl_right;
                    s.height = par.height - s.fit_to_parent_scl_top - s.fit_to_parent_scl_bottom;
                }
            }
        }

        /// <summary>
        /// Restores init geometry only when it has been captured and the item opts in with
        /// enable_back_to_init, so later corrections start from the original rect.
        /// </summary>
        public static void reset_loc_size(this uiitem_base s)
        {
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            if (s.left_init != -1 && s.enable_back_to_init)
            {
                if (s.left_init == -1) s.left_init = s.left;
                if (s.top_init == -1) s.top_init = s.top;
                if (s.width_init == -1) s.width_init = s.width;
                if (s.height_init == -1) s.height_init = s.height;
                s.left = s.left_init;
                s.top = s.top_init;
                s.width = s.width_init;
                s.height = s.height_init;
            }
        }
        /// <summary>
        /// Snapshots position and size only once; any later call is a no-op while left_init is set.
        /// Null is ignored.
        /// </summary>
        public static void cache_loc_size(this uiitem_base s)
        {
            if (s == null) return;
            if (s.left_init == -1)
            {
                s.left_init = s.left;
                s.top_init = s.top;
                s.width_init = s.width;
                s.height_init = s.height;
            }
        }

        /// <summary>
        /// Shrinks the item's rect to the largest centred rect with the cut area's aspect ratio,
        /// using GetScaledRectangle.
        /// </summary>
        internal static void correct_cut_type_container(this uiitem_base s)
        {
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            if (s.cut_area_type != cut_area_type.none)
            {
                // Item rect in whole units, because System.Drawing.Rectangle holds integers.
                var currrt = new System.Drawing.Rectangle(StaticTool.RoundInt(s.left), StaticTool.RoundInt(s.top), StaticTool.RoundInt(s.width), StaticTool.RoundInt(s.height));

                System.Drawing.Rectangle cutrt = new System.Drawing.Rectangle();
                System.Drawing.Rectangle rest = new System.Drawing.Rectangle();
                // fix uses the item's own cut_area_rt; live uses the configured live-camera crop.
                if (s.cut_area_type == cut_area_type.fix)
                {
                    cutrt = new System.Drawing.Rectangle(StaticTool.RoundInt(s.cut_area_rt.X), StaticTool.RoundInt(s.cut_area_rt.Y), StaticTool.RoundInt(s.cut_area_rt.Width), StaticTool.RoundInt(s.cut_area_rt.Height));
                    rest = GetScaledRectangle(currrt, cutrt);
                }
                else if (s.cut_area_type == cut_area_type.sys_pho_live)
                {
                    cutrt = new System.Drawing.Rectangle(StaticTool.RoundInt(GlobalInfo.curr_localcfg.Camera_Live_Cut_Left), StaticTool.RoundInt(GlobalInfo.curr_localcfg.Camera_Live_Cut_Top), StaticTool.RoundInt(GlobalInfo.curr_localcfg.Camera_Live_Cut_Width), StaticTool.RoundInt(GlobalInfo.curr_localcfg.Camera_Live_Cut_Height));
                    rest = GetScaledRectangle(currrt, cutrt);


                }
                else if (s.cut_area_type.ToString().StartsWith(cut_area_type.sys_pho_one.ToString()))
                {
                    // Only the aspect ratio of this rect reaches GetScaledRectangle, and
                    // multiplying both sides by the same factor leaves that ratio unchanged.
                    cutrt = new System.Drawing.Rectangle(0, 0, StaticTool.RoundInt(GlobalInfo.curr_localcfg.Camera_Pho_Cut_Width) * 100000, StaticTool.RoundInt(GlobalInfo.curr_localcfg.Camera_Pho_Cut_Height) * 100000);
                    rest = GetScaledRectangle(currrt, cutrt);
                }

                {
                    // Original geometry is kept before the fitted rect replaces it.
                    if (s.left_init == -1)
                    {
                        s.left_init = s.left;
                        s.top_init = s.top;
                        s.width_init = s.width;
                        s.height_init = s.height;
                    }
                }

                // The fitted rect becomes the item's position and size.
                s.left = rest.Left;
                s.top = rest.Top;
                s.width = rest.Width;
                s.height = rest.Height;


            }
        }
        /// <summary>
        /// 设置依据图片尺寸进行操作
        /// </summary>
        /// <param name="s"></param>
        internal static void correct_img_scale(this uiitem_base s)
        {
            // Fits the item rect to the aspect ratio of its resolved background image, then
            // refreshes an existing wrapper and cut area to match.
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());

            // Applies only to Img layers with fit_to_img_scl, and only when the resolved file
            // exists.
            if (s.layer_type != layertype.Img) return;
            if (!s.fit_to_img_scl) return;

            var bgpath = s.GetBgImgPath();
            if (string.IsNullOrWhiteSpace(bgpath)) return;
            if (!File.Exists(bgpath)) return;

            // The image is opened with System.Drawing just to read its pixel size, then disposed.
            var img = System.Drawing.Image.FromFile(bgpath);
            var size = img.Size;
            img.Dispose();

            var currrt = new System.Drawing.Rectangle(StaticTool.RoundInt(s.left), StaticTool.RoundInt(s.top), StaticTool.RoundInt(s.width), StaticTool.RoundInt(s.height));

            var cutrt = new System.Drawing.Rectangle(0, 0, StaticTool.RoundInt(size.Width), StaticTool.RoundInt(size.Height));
            // Example: item 0,0,1000x1000 with a 1920x1080 image gives about 0,219,999x562 (traced
            // in GetScaledRectangle).
            var rest = GetScaledRectangle(currrt, cutrt);

            if (s.left_init == -1)
            {
                s.left_init = s.left;
                s.top_init = s.top;
                s.width_init = s.width;
                s.height_init = s.height;
            }
            s.left = rest.Left;
            s.top = rest.Top;
            s.width = rest.Width;
            s.height = rest.Height;

            // A cached corner wrapper is reset to the new geometry, and its cut area, if any, gets
            // a fresh rect.
            UIElement eleold = null;
            uiid_fe_dict_cache.TryGetValue(s.id, out eleold);
            if (eleold is UC_Viewbox_Corner_Visual)
            {
                (eleold as UC_Viewbox_Corner_Visual).reset_operate(s);
                var content = (eleold as UC_Viewbox_Corner_Visual).ContentEle;
                if (content is UC_CutArea)
                {
                    (content as UC_CutArea).update_area(s.Get_Cut_Rect());
                }
            }
        }
        /// <summary>
        /// Pushes the item's values into an element tree. IReset elements copy item values
        /// themselves. IViewContainer wrappers recurse into their content. Every level then gets
        /// the item's size and canvas position.
        /// </summary>
        internal static void correct_fe_update_to_itemval(this uiitem_base s, FrameworkElement fe)
        {
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());

            if (fe == null) return;

            // IReset elements copy item values themselves before the generic size and position
            // below.
            if (fe is IReset)
            {
                (fe as IReset).UpdateToItemVal(s);
            }
            // The recursion runs before this element's own size and position are set.
            if (fe is IViewContainer)
            {
                var content = (fe as IViewContainer).ContentEle as FrameworkElement;
                correct_fe_update_to_itemval(s, content);
            }

            // Plain size and position first; fit-to-parent below overrides them.
            fe.Width = s.width;
            fe.Height = s.height;
            var left = s.left;
            Canvas.SetLeft(fe, s.left);
            Canvas.SetTop(fe, s.top);
            // With a registered parent, the element is inset by the four margins as in
            // correct_relative_location, but values are rounded to whole units here.
            if (s.fit_to_parent_scl)
            {
                if (item_parent_dict.ContainsKey(s.id))
                {
                    s.cache_loc_size();
                    var par = item_parent_dict[s.id];
                    par.cache_loc_size();
                    Canvas.SetLeft(fe, StaticTool.RoundInt(par.left + s.fit_to_parent_scl_left));
                    Canvas.SetTop(fe, StaticTool.RoundInt(par.top + s.fit_to_parent_scl_top));
                    fe.Width = StaticTool.RoundInt(par.width - s.fit_to_parent_scl_left - s.fit_to_parent_scl_right);
                    fe.Height = StaticTool.RoundInt(par.height - s.fit_to_parent_scl_top - s.fit_to_parent_scl_bottom);
                }
            }

            // Image elements reload their source from the item through
            // StaticTool.do_update_imgsource; the error message is discarded.
            if (fe is Image)
            {
                var errmsg = "";
                StaticTool.do_update_imgsource(s, out errmsg);
            }
        }

        /// <summary>
        /// 计算在指定容器里，按等比缩放content的大小，寻找最大的能操作的放置
        /// </summary>
        /// <param name="container"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public static System.Drawing.Rectangle GetScaledRectangle(System.Drawing.Rectangle container, System.Drawing.Rectangle content)
        {
            // Returns the largest rect with content's aspect ratio that fits inside container,
            // centred in it. Example: container 0,0,1000x1000 and content 1920x1080 take the width
            // branch. Height is floor(1000 x 0.5625) = 562, width is 562 x 1.7778 ≈ 999.1, giving
            // x 0, y 219, size 999x562.
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            // scale the image proportional to that changing factor
            double containerRatio = (double)container.Width / container.Height;
            double contentRatio = (double)content.Width / content.Height;
            double contentToContainerResolutionRatio = (double)content.Height / content.Width;

            double scaledWidth;
            double scaledHeight;

            // A container no wider in ratio than the content means width is the limit; otherwise
            // height is.
            if (containerRatio <= contentRatio)
            {
                scaledWidth = container.Width;
                scaledHeight = StaticTool.RoundInt(Math.Floor(scaledWidth * contentToContainerResolutionRatio));
                scaledWidth = scaledHeight * contentRatio;
            }
            else
            {
                scaledHeight = container.Height;
                scaledWidth = StaticTool.RoundInt(Math.Floor(scaledHeight * contentRatio));
                scaledHeight = scaledWidth * contentToContainerResolutionRatio;
            }

            // Offsets centre the scaled rect inside the container and keep the container's own
            // origin.
            return new System.Drawing.Rectangle((container.Left + StaticTool.RoundInt((container.Width - scaledWidth) / 2)), container.Top + StaticTool.RoundInt((container.Height - scaledHeight) / 2), StaticTool.RoundInt(scaledWidth), StaticTool.RoundInt(scaledHeight));
        }

        /// <summary>
        /// Returns the visible area in item-local coordinates, used by UC_CutArea. An empty result
        /// falls back to the whole item.
        /// </summary>
        public static Rect Get_Cut_Rect(this uiitem_base s)
        {
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            Rect rest = new Rect();
            try
            {
                // No cut area gives the whole item.
                if (s.cut_area_type == cut_area_type.none)
                {
                    rest = new Rect(0, 0, s.width, s.height);
                }
                else if (s.cut_area_type == cut_area_type.fix)
                {
                    // fix uses the stored rect rounded to whole units.
                    rest = new Rect(StaticTool.RoundInt(s.cut_area_rt.X), StaticTool.RoundInt(s.cut_area_rt.Y), StaticTool.RoundInt(s.cut_area_rt.Width), StaticTool.RoundInt(s.cut_area_rt.Height));
                }
                else if (s.cut_area_type == cut_area_type.sys_pho_one
                    || s.cut_area_type == cut_area_type.sys_pho_one_small
                    || s.cut_area_type == cut_area_type.sys_pho_one_p
                    || s.cut_area_type == cut_area_type.sys_pho_one_p_small
                    )
                {
                    // Photo cut types project the configured photo size onto the item, using the
                    // item's stretch and alignment.
                    var phosize = GlobalInfo.curr_localcfg.Camera_Pho_Size.RotateFlipSizePho();
                    if (phosize.Width > 0)
                    {
                        var indexx = 0;
                        var indexy = 0;
                        var tmpcountx = 1;
                        var tmpcounty = 1;
                        // Only the p_small type spans several cells. A count of 0 or less takes
                        // GlobalInfo.currItem.mul_pho_count.
                        if (s.cut_area_type == cut_area_type.sys_pho_one_p_small)
                        {
                            tmpcountx = s.cut_area_unit_multi_count_x <= 0 ? GlobalInfo.currItem.mul_pho_count : s.cut_area_unit_multi_count_x;
                            tmpcounty = s.cut_area_unit_multi_count_y <= 0 ? GlobalInfo.currItem.mul_pho_count : s.cut_area_unit_multi_count_y;
                        }
                        // Where the photo lands inside the item box.
                        var orirest = CalculateControlRect(new System.Windows.Size(s.width, s.height), new System.Windows.Size(phosize.Width, phosize.Height), s.stretch, s.horizontalAlignment, s.verticalAlignment);
                        rest = new Rect(orirest.X + orirest.Width * indexx, orirest.Y + orirest.Height * indexy, orirest.Width * tmpcountx, orirest.Height * tmpcounty);
                        // Clipped to the item bounds, so an UniformToFill overflow does not extend
                        // the area.
                        rest.Intersect(new Rect(0, 0, s.width, s.height));
                    }
                }
                else if (s.cut_area_type == cut_area_type.sys_pho_live)
                {
                    // Live cut: the configured crop as fractions of the live frame, mapped onto
                    // where that frame lands in the item.
                    var livesize = GlobalInfo.curr_localcfg.Camera_Live_Size_Init.RotateFlipSizeLive();
                    if (livesize.Width > 0)
                    {
                        // Example: live 1920x1080 with crop left 240 and width 1440 gives
                        // fractions 0.125 and 0.75. A 960x540 Uniform item then yields x 120 and
                        // width 720.
                        var left_frac = (double)GlobalInfo.curr_localcfg.Camera_Live_Cut_Left / livesize.Width;
                        var top_frac = (double)GlobalInfo.curr_localcfg.Camera_Live_Cut_Top / livesize.Height;
                        var width_frac = (double)GlobalInfo.curr_localcfg.Camera_Live_Cut_Width / livesize.Width;
                        var height_frac = (double)GlobalInfo.curr_localcfg.Camera_Live_Cut_Height / livesize.Height;

                        var orirest = CalculateControlRect(new System.Windows.Size(s.width, s.height), new System.Windows.Size(livesize.Width, livesize.Height), s.stretch, s.horizontalAlignment, s.verticalAlignment);
                        rest = new Rect(orirest.X + orirest.Width * left_frac, orirest.Y + orirest.Height * top_frac, orirest.Width * width_frac, orirest.Height * height_frac);
                        rest.Intersect(new Rect(0, 0, s.width, s.height));
                    }
                }

                // An empty intersection or zero size falls back to the whole item.
                if (rest.Width == 0 || rest.Height == 0)
                {
                    rest = new Rect(0, 0, s.width, s.height);
                }

                return rest;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                // On error the rect uses the item's canvas left/top, not 0,0.
                return new Rect(s.left, s.top, s.width, s.height);
            }
        }
        /// <summary>
        /// 静态方法，返回计算后面板应以怎样的方式显示，即控件位置大小
        /// </summary>
        /// <param name="containerSize">容器大小</param>
        /// <param name="controlSize">控件大小</param>
        /// <param name="stretch">控件填充方式</param>
        /// <param name="alignmentHor">水平摆放</param>
        /// <param name="alignmentVer">垂直摆放</param>
        /// <returns>控件应有的大小和位置</returns>
        public static Rect CalculateControlRect(System.Windows.Size containerSize, System.Windows.Size controlSize, Stretch stretch, HorizontalAlignment alignmentHor, VerticalAlignment alignmentVer)
        {
            // Computes where controlSize lands in containerSize for a stretch mode and alignment.
            // Example: a 1920x1080 control in 1000x1000 gives ratios 0.5208 and 0.9259. Uniform
            // uses the smaller one: 1000x562.5 at y 218.75 when centred. UniformToFill uses the
            // larger one: 1777.8x1000 at x -388.9.
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            // calculate zoom ratio in both dimensions
            double containerRatio = containerSize.Width / controlSize.Width;
            double heightRatio = containerSize.Height / controlSize.Height;

            // calculate the necessary zoom ration
            // based on Stretch type
            double ratio = Math.Min(containerRatio, heightRatio);
            // The larger ratio covers the container on both axes; the smaller fits inside it.
            double maxRatio = Math.Max(containerRatio, heightRatio);
            double zoomX = 1;
            double zoomY = 1;

            // Fill scales each axis separately. Any other mode, such as None, keeps zoom 1.
            switch (stretch)
            {
                case Stretch.Fill:    // fill container
                    zoomX = containerRatio;
                    zoomY = heightRatio;
                    break;

                case Stretch.Uniform:    // fit to container
                    zoomX = ratio;
                    zoomY = ratio;
                    break;

                case Stretch.UniformToFill:    // fit by size
                    zoomX = maxRatio;
                    zoomY = maxRatio;
                    break;
            }

            // calculate control position inside the container
            double offsetX = 0;
            double offsetY = 0;

            // Stretch alignment is treated as centre when positioning.
            switch (alignmentHor)
            {
                case HorizontalAlignment.Left:
                    offsetX = 0;
                    break;
                case HorizontalAlignment.Center:
                case HorizontalAlignment.Stretch:
                    offsetX = (containerSize.Width - controlSize.Width * zoomX) / 2;
                    break;
                case HorizontalAlignment.Right:
                    offsetX = containerSize.Width - controlSize.Width * zoomX;
                    break;
            }

            // The vertical offset follows the same rule as the horizontal one.
            switch (alignmentVer)
            {
                case VerticalAlignment.Top:
                    offsetY = 0;
                    break;
                case VerticalAlignment.Center:
                case VerticalAlignment.Stretch:
                    offsetY = (containerSize.Height - controlSize.Height * zoomY) / 2;
                    break;
                case VerticalAlignment.Bottom:
                    offsetY = containerSize.Height - controlSize.Height * zoomY;
                    break;
            }


            // Offsets can be negative when the scaled control overflows the container.
            return new Rect(offsetX, offsetY, controlSize.Width * zoomX, controlSize.Height * zoomY);
        }


        /// <summary>
        /// Resolves an item's image path from its source type, path, key and photo index.
        /// </summary>
        public static string GetBgImgPath(this uiitem_base s, GlobalInfoInst ginfo = null)
        {
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            return GetImgPathFromType(s.bg_img_file_type, s.file_path, s.bg_img_file_key, s.takepho_idx, ginfo);
        }
        /// <summary>
        /// Same resolution for a SourceFileInfo, using the global instance for formatting.
        /// </summary>
        public static string GetBgImgPath(this SourceFileInfo s)
        {
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            return GetImgPathFromType(s.val_img_source_type, s.val_img_path, s.val_img_source_key, s.param_pho_idx, null);
        }
        /// <summary>
        /// file_path_normal uses s_filepath as given. Other types take the path from global state.
        /// When a keyed lookup misses, s_filepath stays as the fallback. Any non-blank result then
        /// goes through name formatting and is made absolute.
        /// </summary>
        public static string GetImgPathFromType(bg_img_file_type bgtype, string s_filepath = "", string s_bg_img_file_key = "", int s_takepho_idx = -1, GlobalInfoInst ginfo = null)
        {
            // A null ginfo means the global instance is used for formatting names.
            if (ginfo == null)
            {
                ginfo = GlobalInfo.Instance;
            }
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            var rest = s_filepath;
            // Any type not matched below also keeps s_filepath.
            if (bgtype != bg_img_file_type.file_path_normal)
            {
                // Keyed lookups replace the path only when the key exists.
                if (bgtype == bg_img_file_type.file_key_from_eleimg)
                {
                    if (GlobalInfo.CurrEleImgDict.ContainsKey(s_bg_img_file_key))
                    {
                        rest = GlobalInfo.CurrEleImgDict[s_bg_img_file_key];
                    }
                }
                else if (bgtype == bg_img_file_type.file_from_keyval_dict)
                {
                    if (GlobalInfo.key_val_dict.ContainsKey(s_bg_img_file_key))
                    {
                        rest = GlobalInfo.key_val_dict[s_bg_img_file_key];
                    }
                }
                else if (bgtype == bg_img_file_type.file_from_pho_large)
                {
                    if (GlobalInfo.CurrPhoGroupDict_Large.ContainsKey(s_takepho_idx))
                    {
                        rest = GlobalInfo.CurrPhoGroupDict_Large[s_takepho_idx];
                    }
                }
                else if (bgtype == bg_img_file_type.file_merge_rst)
                {
                    // The merge result falls back to the formatted merge file name while no merge
                    // file is set.
                    rest = GlobalInfo.curr_pho_merge_file;
                    if (string.IsNullOrWhiteSpace(rest))
                    {
                        rest = GlobalInfo.pho_group_set_filename.file_fullname_merge_fmt;
                    }
                }
                else if (bgtype == bg_img_file_type.file_qr)
                {
                    // The QR image lives under the cache directory's merge folder, named after the
                    // merge.
                    rest = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(@"{cache-dir-name}\merge\{mergename}-QR.PNG", "", ginfo)); //file_fullname_merge_qr
                }
                else if (bgtype == bg_img_file_type.file_pho_done)
                {
                    rest = GlobalInfo.Curr_ImgPath_PhoHistOne;
                }
                else if (bgtype == bg_img_file_type.file_qr)
                {


                    rest = GlobalInfo.file_last_sign;
                }
                else if (bgtype == bg_img_file_type.watch_file_last)
                {
                    rest = GlobalInfo.watch_file_last;
                }
                else if (bgtype == bg_img_file_type.capture_pho_last)
                {
                    rest = GlobalInfo.capture_pho_last;
                }
                else if (bgtype == bg_img_file_type.capture_pho_last_small)
                {
                    rest = GlobalInfo.capture_pho_last_small;
                }
                else if (bgtype == bg_img_file_type.file_from_pho_large)
                {
                    var phoidx = s_takepho_idx;
                    if (GlobalInfo.CurrPhoGroupDict_Large.ContainsKey(phoidx))
                    {
                        rest = GlobalInfo.CurrPhoGroupDict_Large[phoidx];
                    }
                }
                else if (bgtype == bg_img_file_type.capture_pho_last_small)
                {
                    var phoidx = s_takepho_idx;
                    if (GlobalInfo.CurrPhoGroupDict_Small.ContainsKey(phoidx))
                    {
                        rest = GlobalInfo.CurrPhoGroupDict_Small[phoidx];
                    }
                }
                else if (bgtype == bg_img_file_type.takepho_largeBeauty_by_pageidx_param)
                {
                    var phoidx = s_takepho_idx;
                    if (GlobalInfo.CurrPhoGroupDict_Beauty_Large.ContainsKey(phoidx))
                    {
                        rest = GlobalInfo.CurrPhoGroupDict_Beauty_Large[phoidx];
                    }
                }
                else if (bgtype == bg_img_file_type.takepho_smallBeauty_by_pageidx_param)
                {
                    var phoidx = s_takepho_idx;
                    if (GlobalInfo.CurrPhoGroupDict_Beauty_Small.ContainsKey(phoidx))
                    {
                        rest = GlobalInfo.CurrPhoGroupDict_Beauty_Small[phoidx];
                    }
                }
            }
            // Blank results are returned as they are, without formatting.
            if (string.IsNullOrWhiteSpace(rest))
            {
                return rest;
            }
            // Placeholders are expanded first, then the path is made absolute.
            rest = FileNameHelper.GetFmtName(rest, "", ginfo);
            rest = FileNameHelper.absolutePath(rest);
            return rest;
        }

        /// <summary>
        /// Decodes the item's resolved image through the shared weak cache. The optional Image gets
        /// it as its Source. The decode width passed is width x img_decode_scl when
        /// enable_img_decode_scl is set, else -1.
        /// </summary>
        public static BitmapSource GetBgImg(this uiitem_base s, Image img = null)
        {
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());

            var file_path = GetBgImgPath(s);
            BitmapSource b = null;
            // Both branches make the same call.
            if (!s.is_dynamic)
                b = ToBitmapImg_Static(file_path, s.enable_img_decode_scl ? s.width * GlobalInfo.img_decode_scl : -1, s.is_dynamic);
            else
                b = ToBitmapImg_Static(file_path, s.enable_img_decode_scl ? s.width * GlobalInfo.img_decode_scl : -1, s.is_dynamic);
            // Callers may pass no Image and use only the returned bitmap.
            if (img != null)
            {
                img.Source = b;
            }

            return b;
        }
        /// <summary>
        /// Unlike GetBgImg, this assigns img.Source without a null check, so callers pass an Image.
        /// </summary>
        public static BitmapSource GetBgImgDynamic(this uiitem_base s, Image img = null)
        {
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());

            var file_path = GetBgImgPath(s);
            BitmapSource b = null;
            b = ToBitmapImg_Static(file_path, s.enable_img_decode_scl ? s.width * GlobalInfo.img_decode_scl : -1, s.is_dynamic);
            img.Source = b;
            return b;
        }

        /// <summary>
        /// Same as GetBgImgDynamic; the img argument must be supplied.
        /// </summary>
        public static BitmapSource GetBgImgStatic(this uiitem_base s, Image img = null)
        {
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());

            var file_path = GetBgImgPath(s);
            BitmapSource b = null;
            b = ToBitmapImg_Static(file_path, s.enable_img_decode_scl ? s.width * GlobalInfo.img_decode_scl : -1, s.is_dynamic);
            img.Source = b;
            return b;
        }

        /// <summary>
        /// Uses item.file_path directly rather than GetBgImgPath, so keyed source types are not
        /// resolved here.
        /// </summary>
        public static BitmapSource ToBitmapImg(this uiitem_base item, double decode_wd = -1)//-1未设置
        {
            bool isDynamic = item.is_dynamic; //是否动态或静态
            return ToBitmapImg_Static(item.file_path, decode_wd, isDynamic);
        }
        static List<string> filelst = new List<string>();
        private static Dictionary<string, System.Drawing.Size> imgpath_size_dict = new Dictionary<string, System.Drawing.Size>();
        /// <summary>
        /// Returns the cached size when one is stored, else reads it from the file; a blank path
        /// gives 0x0.
        /// </summary>
        private static System.Drawing.Size get_img_size_ifcache(string imgpath)
        {
            if (string.IsNullOrWhiteSpace(imgpath)) return new System.Drawing.Size();
            if (imgpath_size_dict.ContainsKey(imgpath))
            {
                return imgpath_size_dict[imgpath];
            }
            return get_img_size(imgpath);
        }
        /// <summary>
        /// Reads only the image header; validateImageData false avoids a full decode. A missing or
        /// unreadable file gives 0x0.
        /// </summary>
        private static System.Drawing.Size get_img_size(string imgpath)
        {
            System.Drawing.Size rest = new System.Drawing.Size();
            if (!File.Exists(imgpath))
            {
                return new System.Drawing.Size();
            }
            try
            {
                var fs = System.IO.File.OpenRead(imgpath);

                using (System.Drawing.Image pic_old = System.Drawing.Image.FromStream(fs, false, false))
                {
                    rest = pic_old.Size;
                }

                fs.Dispose();
                return rest;
            }
            catch (Exception ex)
            {
                return rest;
            }
        }

        static object locker_ToBitmapImg_Static = new object();
        static int byteslenSum = 0;
        /// <summary>
        /// One lock serialises all decodes. A weak-cache hit returns the same frozen bitmap. A miss
        /// decodes and caches the result weakly. Null comes back for a blank, missing or
        /// undecodable path.
        /// </summary>
        public static BitmapSource ToBitmapImg_Static(this string imgpath, double decode_wd = -1, bool isWeakFeference = false)//-1未设置
        {
            try
            {
                // The cache check and insertion happen under one lock, so two callers cannot
                // decode the same path at once.
                lock (locker_ToBitmapImg_Static)
                {
                    LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
                    imgpath = FileNameHelper.absolutePath(imgpath);
                    if (string.IsNullOrWhiteSpace(imgpath)) return null;
                    if (!File.Exists(imgpath)) return null;
                    BitmapSource src;
                    // The cached bitmap may already have been collected; TryGetTarget then fails
                    // and the file is decoded again.
                    if (bitmap_img_dict_cache.ContainsKey(imgpath) && bitmap_img_dict_cache[imgpath].TryGetTarget(out src))
                    {
                        return src;
                    }
                    // Decoding is delegated to the bytes-based decoder below.
                    var bmp = ToBitmapImg_Static_Bytes(imgpath, decode_wd);
                    if (bmp != null)
                    {
                        // Failed decodes are not cached, so each later call retries.
                        bitmap_img_dict_cache[imgpath] = new WeakReference<BitmapSource>(bmp);
                    }
                    return bmp;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return null;
            }

        }

        /// <summary>
        /// Decodes a file into a frozen BitmapImage from an in-memory copy, applying a decode width
        /// only from ImgDecodeWidthDict.
        /// </summary>
        public static BitmapSource ToBitmapImg_Static_Bytes(this string imgpath, double decode_wd = -1)//-1未设置
        {
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            imgpath = FileNameHelper.absolutePath(imgpath);
            if (string.IsNullOrWhiteSpace(imgpath)) return null;
            if (!File.Exists(imgpath)) return null;
            // GIF and .db files are refused and logged rather than decoded.
            if (StaticTool.ValStr(imgpath).ToLower().EndsWith(".gif"))
            {
                Loger.info("img.dec", "不对图像进行gif解码：" + imgpath);
                return null;
            }
            if (StaticTool.ValStr(imgpath).ToLower().EndsWith(".db"))
            {
                Loger.info("img.dec", "不对.db解码：" + imgpath);
                return null;
            }
            try
            {
                // Reading all bytes under the shared file lock means the file is not held open
                // while WPF decodes.
                byte[] bt = null;
                lock (GlobalInfo.FileOperateCommonLock)
                {
                    bt = File.ReadAllBytes(imgpath);
                }
                var bitmap = new BitmapImage();

                bitmap.BeginInit();
                // OnLoad decodes all pixels during EndInit, which is what allows the stream to be
                // closed right after.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                // Only a positive stored width limits decoding; the aspect ratio is kept by WPF.
                if (ImgDecodeWidthDict.ContainsKey(imgpath) && ImgDecodeWidthDict[imgpath] > 0)
                {
                    bitmap.DecodePixelWidth = ImgDecodeWidthDict[imgpath];
                }

                var stream = new MemoryStream(bt);
                bitmap.StreamSource = stream;
                bitmap.EndInit();
                // Freezing makes the bitmap read-only, so it can be shared across threads and
                // through the cache.
                bitmap.Freeze();

                stream.Close();
                stream.Dispose();

                return bitmap;

            }
            catch (Exception ex)
            {
                // The failing file is copied under the cache error folder with a GUID name. A
                // failed copy is ignored, and the decode returns null.
                var errdir = AppDomain.CurrentDomain.BaseDirectory + FileNameHelper.GetFmtName(@"{cache-dir-name}\error\图像解码失败-") + Guid.NewGuid().ToString() + ".jpg";
                try
                {
                    FileNameHelper.CheckDir(errdir);
                    File.Copy(imgpath, errdir, true);
                }
                catch (Exception ex1)
                {

                }

                // The log names the copy and the source path for later inspection.
                Loger.error("图像解码失败：" + ex + "，请检查文件：" + errdir + "，源路径：" + imgpath);


                return null;
            }
        }


        /// <summary>
        /// Copies the raw pixel buffer, including stride padding. A null bitmap throws
        /// ArgumentNullException.
        /// </summary>
        public static byte[] BitmapToByteArray(System.Drawing.Bitmap bitmap)
        {

            //准备

            if (bitmap == null)

                throw new ArgumentNullException("bitmap");

            // Locks the whole bitmap read-only in its own pixel format.
            System.Drawing.Imaging.BitmapData bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, bitmap.Width, bitmap.Height),

            System.Drawing.Imaging.ImageLockMode.ReadOnly, bitmap.PixelFormat);

            // Length is |stride| x height. Example: a 10x2 24-bit bitmap has a stride of 32, so 64
            // bytes.
            int bytesLength = Math.Abs(bitmapData.Stride) * bitmap.Height;

            byte[] bytes = new byte[bytesLength];

            // lock存储

            Marshal.Copy(bitmapData.Scan0, bytes, 0, bytesLength);

            // 完成

            bitmap.UnlockBits(bitmapData);

            return bytes;

        }
        /// <summary>
        /// Encodes one frame as PNG and returns the file bytes.
        /// </summary>
        public static byte[] Encoder_ToByteArray(this BitmapSource bitmap)
        {
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));

            using (MemoryStream ms = new MemoryStream())
            {
                encoder.Save(ms);
                return ms.ToArray();
            }
        }

        static System.Drawing.Rectangle valid_display_rect_inscreen = new System.Drawing.Rectangle();



        /// <summary>
        /// Maps a content element to its outer element. An element not registered as content is
        /// returned unchanged.
        /// </summary>
        public static FrameworkElement try_get_container(this FrameworkElement fe)
        {
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            if (ele_container_dict.ContainsKey(fe))
            {
                return ele_container_dict[fe];
            }
            return fe;
        }



        /// <summary>
        /// 设置事件是否有效，根据Event_Enable_True，Event_Enable_False的调用
        /// </summary>
        /// <param name="evid"></param>
        /// <returns></returns>
        public static void Event_Enable_False(this string evid)
        {
            // Adds the id to EventIdUnvalid. The list allows duplicates, so two calls need two
            // Event_Enable_True calls to clear it.
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            lock (EventIdUnvalidLocker)
            {
                EventIdUnvalid.Add(evid);
            }
        }
        /// <summary>
        /// Removes one occurrence of the id from EventIdUnvalid.
        /// </summary>
        public static void Event_Enable_True(this string evid)
        {
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            lock (EventIdUnvalidLocker)
            {
                EventIdUnvalid.Remove(evid);
            }
        }

        /// <summary>
        /// UIElement overload of the content-to-container lookup; the argument is cast to
        /// FrameworkElement first.
        /// </summary>
        public static FrameworkElement try_get_container(this UIElement fe)
        {
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            var framework_ele = fe as FrameworkElement;
            if (ele_container_dict.ContainsKey(framework_ele))
            {
                return ele_container_dict[framework_ele];
            }
            return framework_ele;
        }

        /// <summary>
        /// Restarts a looping video or sound from the start on the UI thread.
        /// </summary>
        private static void UI_INST_MediaEnded(object sender, RoutedEventArgs e)
        {

            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());

            var media = sender as MediaElement;
            media.begin_do_ui(() =>
            {
                // Play and Position only take effect on a MediaElement whose LoadedBehavior is
                // Manual, so it is switched first.
                media.LoadedBehavior = MediaState.Manual;
                media.Position = TimeSpan.Zero;
                media.Play();
            });

        }


        /// <summary>
        /// Closes the WinForms form that hosts the clicked PictureBox.
        /// </summary>
        private static void Pb_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            ((sender as System.Windows.Forms.PictureBox).Parent as System.Windows.Forms.Form).Close();
        }

        /// <summary>
        /// Default click handler for items. Clicks on anything but a Text item clear the text-focus
        /// flag. Every click is marked handled so it does not bubble to parent elements.
        /// </summary>
        internal static void Uc_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());

            {
                // The sender's DataContext must be an item; SetFeWhenCreate sets it on every
                // element it builds.
                if (((sender as FrameworkElement).DataContext as uiitem_base).layer_type != layertype.Text
                    )
                {
                    if (Focus_TextBox_Going)
                    {
                        Focus_TextBox_Going = false;
                    }
                }
            }

            e.Handled = true;
        }


        /// <summary>
        /// A one-argument call binds to this overload, since overload resolution prefers it over
        /// the one with an optional parameter. It returns on null or empty, then dispatches with
        /// is_action true.
        /// </summary>
        public static void do_events(List<condition_event_info> ces)
        {
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            if (ces == null || ces.Count == 0) return;

            do_events(ces, true);
        }
        /// <summary>
        /// Runs one event as an unconditional group through the same path.
        /// </summary>
        public static void do_events(do_event_info ev)
        {
            do_events(new List<condition_event_info> { new condition_event_info { events = new List<do_event_info> { ev } } });
        }

        /// <summary>
        /// Judges every group's conditions before running any group. Events started by an earlier
        /// group therefore cannot change which later groups match. With is_action each matching
        /// group runs on a pool thread; otherwise it runs on the caller's thread.
        /// </summary>
        public static void do_events(List<condition_event_info> ces, bool is_action = true)
        {
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            if (ces == null) return;
            // Keyed by group object, so a group listed twice is judged once but runs twice.
            Dictionary<condition_event_info, bool> condition_result_dict = new Dictionary<condition_event_info, bool>();
            foreach (var condition_event_info in ces)
            {
                condition_result_dict[condition_event_info] = condition_event_info.conditions.ConditionMatch();
            }
            foreach (var ev in ces)
            {
                if (condition_result_dict[ev] == false)
                {
                    continue;
                }
                if (ev.events == null) continue;
                if (ev.events.Count == 0) continue;
                // A snapshot of the list, so changes to ev.events after dispatch do not affect
                // this run.
                var cur_event_list = ev.events.ToList();
                if (cur_event_list.Count == 0) continue;
                if (is_action)
                {
                    StaticTool.do_thread_from_pool(() =>
                    {
                        do_events(null, cur_event_list);
                    });
                }
                else
                {
                    do_events(null, cur_event_list, is_action);
                }

            }
        }
        /// <summary>
        /// Runs the events when the extra conditions are absent or all match; errors are logged,
        /// not thrown.
        /// </summary>
        private static void do_events(List<do_event_conditon> conditions, List<do_event_info> events, bool isAction = true)
        {
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            if (conditions == null || conditions.Count == 0 || conditions.All(a => a.ConditionMatch()))
            {
                try
                {
                    do_events(events, isAction);
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }
        }

        /// <summary>
        /// Walks the events in order and skips disabled ones. Immediate events publish right away.
        /// Delayed ones each get a one-shot timer. Created timers start together at the next
        /// immediate synchronous event or at the end of the list.
        /// </summary>
        internal static void do_events(List<do_event_info> events, bool isAction = true)
        {
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            if (events == null) return;
            if (events.Count == 0) return;
            // Timers created but not yet started, with their events.
            Dictionary<Timer, do_event_info> dict_time_ev = new Dictionary<Timer, do_event_info>();
            foreach (do_event_info ev in events)
            {
                if (ev.enable == false) continue;
                // Events with a delay of 0 or less run at once, through MainWindow.OnDoEventCommon;
                // a synchronous one is first a flush point for the pending delayed timers.
                if (ev.do_event_delay <= 0)
                {
                    // Example: for [A delayed, B immediate and synchronous, C delayed], A's timer
                    // starts just before B is published. C's timer starts only after the loop
                    // ends.
                    if (!ev.is_asyn)
                        if (dict_time_ev != null)
                        {
                            foreach (var time_io in dict_time_ev)
                            {
                                try
                                {
                                    time_io.Key.Start();
                                }
                                catch (Exception ex)
                                {

                                }
                            }
                            dict_time_ev.Clear();
                        }
                    // A blocking "do-not-continue-if-not-success" step: PublishMsg runs its handler on
                    // this thread, and a false verdict it stores drops the rest of this list.
                    bool stop_if_refused = !ev.is_asyn && ev.do_event_param != null && ev.do_event_param.val == "do-not-continue-if-not-success";
                    if (stop_if_refused) DataCache.EventResult.Remove("event-excute-result-" + ev.id);
                    MsgManager.PublishMsg(PhotoApp.Enums.PubMsgType.DoEventCommon, ev);
                    if (stop_if_refused && DataCache.EventResult.TryGetValue("event-excute-result-" + ev.id, out bool ev_ok) && !ev_ok) break;
                    continue;
                }

                // Only positive delays reach here, so delay becomes do_event_delay in
                // milliseconds.
                var delay = 1;
                if (ev.do_event_delay > 0)
                {
                    delay = ev.do_event_delay;
                }
                var ratio = -1f;
                if (ratio == -1)
                {
                    // A line "timer-delay-scale:<n>" in Loger.lns_all scales every delay. Example:
                    // "timer-delay-scale:0.5" turns 2000 ms into 1000 ms. No line, or a value that
                    // does not parse, gives a scale of 1.
                    var str = Loger.lns_all.FirstOrDefault(a => a.StartsWith("timer-delay-scale:"));
                    if (string.IsNullOrWhiteSpace(str))
                    {
                        ratio = 1;
                    }
                    else
                    {
                        float res = 0;
                        if (float.TryParse(str.Replace("timer-delay-scale:", ""), out res))
                        {
                            ratio = res;
                        }
                        else
                        {
                            ratio = 1;
                        }
                    }
                }
                // The scaled delay is rounded to whole milliseconds.
                delay = StaticTool.RoundInt(delay * ratio);

                // System.Timers.Timer fires on a thread-pool thread, so the callback publishes off
                // the UI thread.
                Timer t = new Timer(delay);
                // AutoReset false makes the timer fire once.
                t.AutoReset = false;
                // A one-shot timer: when it fires it disposes itself, drops its id entry and runs
                // the event through MainWindow.OnDoEventCommon.
                t.Elapsed += (a, b) =>
                {
                    (a as Timer).Stop();
                    (a as Timer).Close();
                    (a as Timer).Dispose();

                    // The fired timer removes its own id entry under the shared lock.
                    lock (doevent_timer_locker)
                    {
                        doevent_timer.Remove(ev.id);
                        doevent_timer_time.Remove(ev.id);
                    }
                    MsgManager.PublishMsg(PhotoApp.Enums.PubMsgType.DoEventCommon, ev);
                };


                dict_time_ev.Add(t, ev);//创建，到下一个有延迟的再启动
                // A new timer for an id already pending kills the old one first, so only the
                // latest delayed run of an event survives.
                lock (doevent_timer_locker)
                {
                    // Kill takes the same lock again, which is allowed because a C# lock can be
                    // re-entered by its owning thread.
                    if (doevent_timer.ContainsKey(ev.id))
                    {
                        Kill(doevent_timer[ev.id]);
                        doevent_timer.Remove(ev.id);
                        doevent_timer_time.Remove(ev.id);
                    }

                    doevent_timer.Add(ev.id, t);
                    // Expected fire time from creation, not from when the timer actually starts.
                    doevent_timer_time.Add(ev.id, DateTime.Now.AddMilliseconds(t.Interval));
                }
            }
            // Starts whatever timers are left after the last synchronous event.
            foreach (var time_io in dict_time_ev)
            {
                try
                {
                    time_io.Key.Start();
                }
                catch (Exception ex)
                {

                }
            }
            dict_time_ev.Clear();
            dict_time_ev = null;
        }

        /// <summary>
        /// 停止计时
        /// </summary>
        /// <param name="t"></param>
        public static void Kill(this System.Timers.Timer t)
        {
            // Stops and disposes the timer, then removes whatever id maps to it. A null timer, or
            // one not in the map, is only stopped or ignored.
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            if (t == null)
            {
                return;
            }
            t.Stop();
            t.Close();
            t.Dispose();
            lock (doevent_timer_locker)
            {
                // The lookup is by timer value, since the caller may not know the event id.
                if (!doevent_timer.Any(a => a.Value == t))
                {
                    return;
                }
                var id = doevent_timer.First(a => a.Value == t).Key;
                doevent_timer.Remove(id);
                doevent_timer_time.Remove(id);
            }
        }
        /// <summary>
        /// 查找事件与计时器的关联
        /// </summary>
        /// <param name="do_event_info_id"></param>
        /// <returns></returns>
        public static System.Timers.Timer GetTimer(this string do_event_info_id)
        {
            // Returns the pending timer for an event id, or null; the read is done without the
            // timer lock.
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            if (doevent_timer.ContainsKey(do_event_info_id))
            {
                return doevent_timer[do_event_info_id];
            }
            return null;
        }
        /// <summary>
        /// 查找事件与计时器的关联
        /// </summary>
        /// <param name="do_event_info"></param>
        /// <returns></returns>
        public static System.Timers.Timer GetTimer(this do_event_info do_event_info)
        {
            // A null event yields null.
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            if (do_event_info == null)
            {
                return null;
            }
            return do_event_info.id.GetTimer();
        }




        /// <summary>
        /// Parallel to compare_type_arr_sign: the index of a compare type here picks its operator
        /// there, so both lists must keep the same order.
        /// </summary>
        static List<comppare_type> compare_type_arr = new List<comppare_type>()
        {
            comppare_type.Same, comppare_type.SameNot, comppare_type.Larger,comppare_type.LargerSame,comppare_type.Smaller, comppare_type.SmallerSame
        };
        /// <summary>
        /// Operators in the expression syntax of DataTable.Compute.
        /// </summary>
        static List<string> compare_type_arr_sign = new List<string>()
        {
            "=", "<>", ">",">=","<","<="
        };

        /// <summary>
        /// Shared DataTable used only as an expression evaluator for "left op right" strings.
        /// </summary>
        static DataTable dt_calc = new DataTable();
        /// <summary>
        /// Compares the current photo index with one value. Example: index 2, Larger, "1" evaluates
        /// "2&gt;1"; the boolean result prints as "True", which lowercases to "true". Errors from
        /// Compute propagate to the caller.
        /// </summary>
        private static bool do_calc_phoidx(do_event_conditon uiitem, string val_str)
        {
            var strcalc = $"{GlobalInfo.curr_pho_idx}{compare_type_arr_sign[compare_type_arr.IndexOf(uiitem.compare_type)]}{val_str}";
            Loger.ev(uiitem.id + " 条件计算：" + strcalc);
            return val_str != null && StaticTool.ValStr(dt_calc.Compute(strcalc, "")).ToLower() == "true";
        }
        /// <summary>
        /// Compares a counter value with one value; a Compute error is logged and counts as no
        /// match.
        /// </summary>
        private static bool do_calc_counteradd(do_event_conditon uiitem, string val_str, int dict_v)
        {
            var strcalc = $"{dict_v}{compare_type_arr_sign[compare_type_arr.IndexOf(uiitem.compare_type)]}{val_str}";
            Loger.ev(uiitem.id + " 条件计算：" + strcalc);

            try
            {
                return StaticTool.ValStr(dt_calc.Compute(strcalc, "")).ToLower() == "true";
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }
        /// <summary>
        /// Compares a dictionary value with a target. Numbers are compared as numbers when both
        /// sides parse; otherwise the comparison falls back to strings.
        /// </summary>
        private static bool do_calc_keyvaluedict(do_event_conditon uiitem, string val_str, string valstr)
        {
            var rest = false;
            var isstrcompare = true;
            try
            {
                double parsed = 0;
                // Example: "10" against "9" is numeric, so 10 > 9. As strings, "10" would sort
                // before "9".
                if (double.TryParse(valstr, out parsed) && double.TryParse(val_str, out parsed))
                {
                    var strcalc = $"{valstr}{compare_type_arr_sign[compare_type_arr.IndexOf(uiitem.compare_type)]}{val_str}";
                    Loger.ev(uiitem.id + " 条件计算：" + strcalc);
                    rest = StaticTool.ValStr(dt_calc.Compute(strcalc, "")).ToLower() == "true";
                    isstrcompare = false;
                }
            }
            catch (Exception ex)
            {

            }

            if (isstrcompare)
            {
                Loger.ev($"条件重新计算string.Compare：" + valstr + compare_type_arr_sign[compare_type_arr.IndexOf(uiitem.compare_type)] + val_str);
                // string.Compare here is culture-sensitive and case-sensitive.
                var res = string.Compare(valstr, val_str);
                switch (uiitem.compare_type)
                {
                    case comppare_type.Same:
                        rest = res == 0;
                        if (!rest)
                        {
                            // Same also matches two existing files whose absolute full paths are
                            // equal, even when the strings differ.
                            rest = System.IO.File.Exists(StaticTool.ValStr(valstr)) && System.IO.File.Exists(StaticTool.ValStr(val_str)) && (new System.IO.FileInfo(FileNameHelper.absolutePath(valstr)).FullName) == (new System.IO.FileInfo(FileNameHelper.absolutePath(val_str)).FullName);
                        }
                        break;
                    case comppare_type.SameNot:
                        rest = res != 0;
                        break;
                    case comppare_type.Larger:
                        rest = res > 0;
                        break;
                    case comppare_type.LargerSame:
                        rest = res >= 0;
                        break;
                    case comppare_type.Smaller:
                        rest = res < 0;
                        break;
                    case comppare_type.SmallerSame:
                        rest = res <= 0;
                        break;
                }
            }
            return rest;
        }


        /// <summary>
        /// Evaluates one condition. A null condition passes. The target value is formatted first. A
        /// value containing "||" matches if any part matches; otherwise it is split on "&amp;&amp;"
        /// and every part must match.
        /// </summary>
        public static bool ConditionMatch(this do_event_conditon uiitem)//判断uiitem是否被可见
        {
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            if (uiitem == null) return true;

            // Placeholders in the target value are expanded before splitting.
            var valfmt = FileNameHelper.GetFmtName(StaticTool.ValStr(uiitem.target_val));
            if (uiitem.target_cat == condition_target_cat.SysVar)
            {
                switch (uiitem.target_sysvar)
                {
                    case condition_target_sysvar.CurrPhoIdx:
                        // Example: target "1||3" with Same and current index 3 tries "3=1", which
                        // is false, then "3=3", which is true, so the condition matches.
                        if (valfmt.Contains("||"))
                        {
                            var valstrs = System.Text.RegularExpressions.Regex.Split(valfmt, @"\|\|");
                            foreach (var valstr in valstrs)
                            {
                                if (do_calc_phoidx(uiitem, valstr))
                                {
                                    return true;
                                }
                            }
                            return false;
                        }
                        else
                        {
                            // Without "&&" the split gives the whole value as the only part.
                            var valstrs = System.Text.RegularExpressions.Regex.Split(valfmt, @"\&\&");
                            foreach (var valstr in valstrs)
                            {
                                if (!do_calc_phoidx(uiitem, valstr))
                                {
                                    return false;
                                }
                            }
                            return true;
                        }
                    case condition_target_sysvar.CounterAdd:
                        // The counter name comes from target_sysvar_param.
                        var valnmc = StaticTool.ValStr(uiitem.target_sysvar_param);
                        // A counter not yet in the dictionary counts as 0.
                        var dict_v = 0;
                        if (GlobalInfo.counter_add_val_dict.ContainsKey(valnmc))
                        {
                            dict_v = GlobalInfo.counter_add_val_dict[valnmc];
                        }

                        if (valfmt.Contains("||"))
                        {
                            var valstrs = System.Text.RegularExpressions.Regex.Split(valfmt, @"\|\|");

                            foreach (var valstr in valstrs)
                            {

                                if (do_calc_counteradd(uiitem, valstr, dict_v))
                                {
                                    return true;
                                }
                            }
                            return false;
                        }
                        else
                        {
                            var valstrs = System.Text.RegularExpressions.Regex.Split(valfmt, @"\&\&");
                            foreach (var valstr in valstrs)
                            {

                                if (!do_calc_counteradd(uiitem, valstr, dict_v))
                                {
                                    return false;
                                }
                            }
                            return true;
                        }
                    case condition_target_sysvar.KeyValueDict:
                        // A key not in the dictionary compares as an empty string.
                        var valnmd = StaticTool.ValStr(uiitem.target_sysvar_param);
                        var valstrd = "";
                        if (GlobalInfo.key_val_dict.ContainsKey(valnmd))
                        {
                            valstrd = FileNameHelper.GetFmtName(StaticTool.ValStr(GlobalInfo.key_val_dict[valnmd]));
                        }
                        // File-existence checks use the formatted value and ignore the target
                        // value.
                        if (uiitem.compare_type == comppare_type.FileExists)
                        {
                            return !string.IsNullOrWhiteSpace(valstrd) && System.IO.File.Exists(valstrd);
                        }
                        else if (uiitem.compare_type == comppare_type.FileExistsNot)
                        {
                            return string.IsNullOrWhiteSpace(valstrd) || (!System.IO.File.Exists(valstrd));
                        }
                        // Any-of and all-of splitting, as for the other system variables.
                        if (valfmt.Contains("||"))
                        {
                            var valstrs = System.Text.RegularExpressions.Regex.Split(valfmt, @"\|\|");
                            foreach (var valstr in valstrs)
                            {
                                if (do_calc_keyvaluedict(uiitem, valstr, valstrd))
                                {
                                    return true;
                                }
                            }
                            return false;
                        }
                        else
                        {
                            var valstrs = System.Text.RegularExpressions.Regex.Split(valfmt, @"\&\&");
                            foreach (var valstr in valstrs)
                            {
                                if (!do_calc_keyvaluedict(uiitem, valstr, valstrd))
                                {
                                    return false;
                                }
                            }
                            return true;
                        }
                    // An unknown system variable never matches.
                    default:
                        return false;
                }
            }
            else if (uiitem.target_cat == condition_target_cat.CustomEle)
            {
                // Element conditions test only visibility. For other properties the loops test
                // nothing, so the "||" form gives false and the plain or "&&" form gives true.
                if (StaticTool.ValStr(uiitem.target_uicode).Contains("||"))
                {
                    var valstrs = System.Text.RegularExpressions.Regex.Split(StaticTool.ValStr(uiitem.target_uicode), @"\|\|");
                    foreach (var valstr in valstrs)
                    {
                        if (uiitem.target_property == ele_property_type.visible)
                        {
                            var rest = false;
                            // In UWP mode, or for a uicode with no element, visibility reads as
                            // false.
                            if (!GlobalInfo.IsUwp && uielement_uiitem_uicode_fe.Get(valstr).FirstOrDefault() != null)
                            {
                                if (code_visible_dict.ContainsKey(valstr))
                                {
                                    rest = code_visible_dict[valstr];
                                }
                            }
                            if (uiitem.target_val != null && rest.ToString().ToLower() == StaticTool.ValStr(uiitem.target_val).ToLower())
                            {
                                return true;
                            }
                        }
                    }
                    // No listed element has the wanted visibility.
                    return false;
                }
                else
                {
                    // Every listed uicode must have the wanted visibility.
                    var valstrs = System.Text.RegularExpressions.Regex.Split(StaticTool.ValStr(uiitem.target_uicode), @"\&\&");
                    foreach (var valstr in valstrs)
                    {
                        if (uiitem.target_property == ele_property_type.visible)
                        {
                            var rest = false;
                            if (!GlobalInfo.IsUwp && uielement_uiitem_uicode_fe.Get(valstr).FirstOrDefault() != null)
                            {
                                if (code_visible_dict.ContainsKey(valstr))
                                {
                                    rest = code_visible_dict[valstr];
                                }
                            }
                            if (!(uiitem.target_val != null && rest.ToString().ToLower() == StaticTool.ValStr(uiitem.target_val).ToLower()))
                            {
                                return false;
                            }
                        }
                    }
                    // All listed elements have the wanted visibility.
                    return true;
                }
            }
            // Any other target category passes.
            return true;
        }



        /// <summary>
        /// 判断一组条件是否都满足，即与关系（调整人员需要让程序支持ConditionAny）
        /// </summary>
        /// <param name="uiitem"></param>
        /// <returns></returns>
        public static bool ConditionMatch(this condition_event_info uiitem)
        {
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            // Null, missing or empty conditions pass; otherwise every condition must match.
            if (uiitem == null) return true;
            if (uiitem.conditions == null) return true;
            if (uiitem.conditions.Count == 0) return true;
            return uiitem.conditions.All(a => a.ConditionMatch());
        }
        /// <summary>
        /// Reports only whether the list has entries; no condition is evaluated.
        /// </summary>
        public static bool ConditionAny(this List<do_event_conditon> evs)
        {
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            if (evs == null) return false;
            return evs.Any();
        }
        /// <summary>
        /// Every condition in the list must match; null or empty passes.
        /// </summary>
        public static bool ConditionMatch(this List<do_event_conditon> evs)
        {
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            if (evs == null) return true;
            if (evs.Count == 0) return true;
            return evs.All(a => a.ConditionMatch());
        }


        /// <summary>
        /// Looks the key up among registered uicodes only and returns the first item built under
        /// it, or null. Ids are not consulted.
        /// </summary>
        public static uiitem_base GetItem(this string idOrCode)
        {
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            var dict = uielement_uiitem_uicode_item;
            if (!GlobalInfo.IsUwp)
            {
                if (dict.ContainsKey(idOrCode))
                {
                    return dict[idOrCode].FirstOrDefault();
                }
                else
                {
                    return null;
                }
            }
            if (dict.ContainsKey(idOrCode))
            {
                return dict[idOrCode].FirstOrDefault();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Uicode first, then item id. The uicode case returns the registry's live list; an unknown
        /// key gives a new empty list.
        /// </summary>
        public static List<FrameworkElement> GetFe(this string idOrCode)
        {
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            if (uielement_uiitem_uicode_fe.ContainsKey(idOrCode))
            {
                return uielement_uiitem_uicode_fe[idOrCode];
            }
            else if (uielement_uiitem_id_fe.ContainsKey(idOrCode))
            {
                return new List<FrameworkElement>() { uielement_uiitem_id_fe[idOrCode] };
            }
            else return new List<FrameworkElement>();
        }
        /// <summary>
        /// Same lookup as GetFe, mapped to content elements. Elements with no content entry are
        /// dropped.
        /// </summary>
        public static List<FrameworkElement> GetFeContent(this string idOrCode)
        {
            LogMethodCall(System.Reflection.MethodBase.GetCurrentMethod());
            if (uielement_uiitem_uicode_fe.ContainsKey(idOrCode))
            {
                return uielement_uiitem_uicode_fe[idOrCode].Select(a =>
                {
                    if (container_ele_dict.ContainsKey(a))
                    {
                        return container_ele_dict[a];
                    }
                    return null;

                }).Where(a => a != null).ToList();
            }
            else if (uielement_uiitem_id_fe.ContainsKey(idOrCode))
            {
                var fe = uielement_uiitem_id_fe[idOrCode];
                if (container_ele_dict.ContainsKey(fe))
                {
                    return new List<FrameworkElement>() { container_ele_dict[fe] };
                }
                else
                {
                    return new List<FrameworkElement>();
                }
            }
            else return new List<FrameworkElement>();
        }

        /// <summary>
        /// Reads the global UWP flag; the item is ignored.
        /// </summary>
        public static bool isUwp(this uiitem_base p)
        {
            return GlobalInfo.IsUwp;
        }
        /// <summary>
        /// An item with a non-empty space_name belongs to the second screen; null is not.
        /// </summary>
        public static bool isScreen2(this uiitem_base p)
        {
            if (p == null) return false;
            return StaticTool.ValStr(p.space_name) != "";
        }

        /// <summary>
        /// For re_sum_size items, computes a size from their fixed background children,
        /// recursively. Other items, or items whose qualifying child list is empty, get their own
        /// rounded size.
        /// </summary>
        public static System.Drawing.Size GetResumSize(this uiitem_base curr_uiitem)
        {
            if (curr_uiitem.ele_childs != null && curr_uiitem.ele_childs.Any() && curr_uiitem.re_sum_size)
            {
                try
                {
                    // Only BG_Container children that cannot move, rotate or scale count.
                    var lst = curr_uiitem.ele_childs.Where(a => !a.can_move && !a.can_rotate && !a.can_scale && a.layer_type == layertype.BG_Container).ToList();
                    if (lst.Any())
                    {
                        // Example: children with lefts 10 and 50 and right edges 110 and 250 give
                        // xl 10 and xr 250 + 10 = 260. The height is computed the same way.
                        var xl = lst.Min(a => a.left);
                        var xr = lst.Max(a => a.left + a.GetResumSize().Width) + xl;
                        var yt = lst.Min(a => a.top);
                        var yb = lst.Max(a => a.top + a.GetResumSize().Height) + yt;
                        return new System.Drawing.Size(StaticTool.RoundInt(xr), StaticTool.RoundInt(yb));


                    }
                    else
                    {
                        return new System.Drawing.Size(StaticTool.RoundInt(curr_uiitem.width), StaticTool.RoundInt(curr_uiitem.height));
                    }
                }
                catch (Exception ex)
                {
                    // Errors fall back to the item's own rounded size.
                    Loger.error(ex);
                    return new System.Drawing.Size(StaticTool.RoundInt(curr_uiitem.width), StaticTool.RoundInt(curr_uiitem.height));
                }
            }
            else
            {
                return new System.Drawing.Size(StaticTool.RoundInt(curr_uiitem.width), StaticTool.RoundInt(curr_uiitem.height));
            }
        }






        #region 5.3.0.3维护的文件内容
        #region 前台可操作提示

        /// <summary>
        /// Visuals that have been enabled, each mapped to the HwndSource their hook was added to.
        /// </summary>
        static Dictionary<Visual, HwndSource> touch_hook_fe_dict = new Dictionary<Visual, HwndSource>();
        /// <summary>
        /// The hook delegate stored per HwndSource, used by the enable and disable calls.
        /// </summary>
        static Dictionary<HwndSource, HwndSourceHook> touch_hook_dict = new Dictionary<HwndSource, HwndSourceHook>();
        /// <summary>
        /// Adds the window-message hook for a visual. A visual seen before just gets its stored
        /// hook re-added. Otherwise the hook goes on the main window's HwndSource, resolved once
        /// and kept in hWnd and hWnds.
        /// </summary>
        public async static Task EnableTouchEvent(this Visual v)
        {

            // Re-enabling uses the recorded source and delegate.
            if (touch_hook_fe_dict.ContainsKey(v))
            {
                touch_hook_fe_dict[v].AddHook(touch_hook_dict[touch_hook_fe_dict[v]]);
            }
            else
            {
                HwndSource source = null;
                // PresentationSource must be queried on the UI thread; off it, the query is
                // marshalled through the dispatcher and awaited.
                if (Application.Current.CheckAccess())
                {
                    try
                    {
                        source = (HwndSource)PresentationSource.FromVisual(v);
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }

                }
                else
                {
                    await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        try
                        {
                            source = (System.Windows.Interop.HwndSource)PresentationSource.FromVisual(v);
                        }
                        catch (Exception ex)
                        {
                            Loger.error(ex);
                        }
                    }));
                }
                // The main window handle is resolved on first use and cached in hWnd and hWnds.
                if (hWnd == IntPtr.Zero)
                {
                    WindowInteropHelper helper = new WindowInteropHelper(Application.Current.MainWindow);
                    hWnd = helper.Handle;
                    hWnds = HwndSource.FromHwnd(hWnd);
                }
                // Without a main-window source, nothing is hooked or recorded.
                if (hWnds != null)
                {
                    {
                        hWnds.AddHook(new HwndSourceHook(Hook));
                        touch_hook_dict[hWnds] = new HwndSourceHook(Hook);
                        touch_hook_fe_dict[v] = hWnds;
                    }
                }
            }
        }



        /// <summary>
        /// Re-adds the stored hook for every recorded visual.
        /// </summary>
        public static void EnsableTouchEventAll()
        {
            foreach (var v in touch_hook_fe_dict.Keys)
            {
                touch_hook_fe_dict[v].AddHook(touch_hook_dict[touch_hook_fe_dict[v]]);
            }
        }
        /// <summary>
        /// Removes every recorded hook.
        /// </summary>
        public async static Task DisableTouchEventAll()
        {
            foreach (var v in touch_hook_fe_dict.Keys)
            {
                touch_hook_fe_dict[v].RemoveHook(touch_hook_dict[touch_hook_fe_dict[v]]);
            }
            // Off the UI thread, an empty dispatcher action is awaited, so work already queued on
            // the UI thread runs before this returns.
            if (!Application.Current.CheckAccess())
            {

                await Application.Current.Dispatcher.BeginInvoke(new Action(() => { }));
            }
        }
        /// <summary>
        /// The visual must have gone through EnableTouchEvent, because the dictionary lookups throw
        /// for unknown keys.
        /// </summary>
        public static void DisableTouchEvent(this Visual v)
        {
            touch_hook_fe_dict[v].RemoveHook(touch_hook_dict[touch_hook_fe_dict[v]]);
        }


        /// <summary>
        /// Main window handle, resolved once by EnableTouchEvent.
        /// </summary>
        static IntPtr hWnd = IntPtr.Zero;
        /// <summary>
        /// Returns zero and leaves handled false, so WPF goes on processing every message it sees.
        /// </summary>
        static IntPtr Hook(IntPtr hwnd, int msg, IntPtr wParam,
                            IntPtr lParam, ref bool handled)
        {
            var mainWindow = Application.Current.MainWindow;
            return IntPtr.Zero;
        }
        /// <summary>
        /// HwndSource of the main window, shared by all recorded visuals.
        /// </summary>
        static HwndSource hWnds = null;

        /// <summary>
        /// Removes every tablet device from WPF's stylus handling. It calls the non-public
        /// OnTabletRemoved with index 0 until TabletDevices is empty. It relies on non-public
        /// members, so InvokeMember throws on a runtime that lacks them.
        /// </summary>
        public static void DisableWPFTabletSupport()
        {

            // Get a collection of all the tablet devices.

            TabletDeviceCollection devices = Tablet.TabletDevices;

            // With no tablet devices attached, nothing is done.
            if (devices.Count > 0)
            {

                // Get the Type of InputManager.

                Type inputManagerType = typeof(InputManager);

                // Call the StylusLogic method on the InputManager.Current instance.

                object stylusLogic = inputManagerType.InvokeMember("StylusLogic",

                BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetProperty,
                null, InputManager.Current, null);

                // The loop ends only once each removal shrinks the devices collection.
                if (stylusLogic != null)
                {

                    //  Get the type of the value returned by the StyusLogic property.

                    Type stylusLogicType = stylusLogic.GetType();

                    // Loop until there are no more attached tablet devices.

                    while (devices.Count > 0)
                    {

                        // Invoke the OnTabletRemoved method to remvoe a tablet device. The
                        // Argument is the index into the Devices collection.


                        stylusLogicType.InvokeMember("OnTabletRemoved",

                        BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.InvokeMethod,

                        null, stylusLogic, new object[] { (uint)0 });
                    }
                }
            }
        }
        #endregion
        #region 6位字母逆时针之字形
        /// <summary>
        /// Scales a rect by 96 divided by the horizontal resolution of a 1x1 System.Drawing bitmap.
        /// Example: at 144 DPI the scale is about 0.667, so a 300x150 rect becomes 200x100.
        /// </summary>
        public static System.Drawing.Rectangle CvtByDpi(this System.Drawing.Rectangle rect)
        {
            // The probe bitmap is created on first use and kept.
            if (mapDpi == null)
            {
                mapDpi = new System.Drawing.Bitmap(1, 1);
            }
            var dpixold = mapDpi.HorizontalResolution;
            var scl = 96f / dpixold;

            return new System.Drawing.Rectangle(StaticTool.RoundInt(rect.X * scl), StaticTool.RoundInt(rect.Y * scl), StaticTool.RoundInt(rect.Width * scl), StaticTool.RoundInt(rect.Height * scl));
        }
        /// <summary>
        /// Cached probe bitmap read for its resolution by CvtByDpi.
        /// </summary>
        static System.Drawing.Bitmap mapDpi = null;
        #endregion 
        #endregion 5.3.0.3维护的文件内容
    }
}
