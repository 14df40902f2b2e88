/*
 * Drives a clothing and option selection step for the current AI style, from parsing its
 * configuration to blocking until the user finishes. A style's "typeParams" JSON is parsed into
 * Cat1Info categories, each holding option groups, prompt input fields or a paint configuration.
 * The result is cached in DataCache.ClothData and in the static cache_catlst, and pushed into the
 * V2 selection control. The V2 page is never removed to hide it: it is shifted 10000 px to the
 * side through Canvas.Left, a TranslateTransform and the composition visual offset, and a reset is
 * queued afterwards. A generation counter cancels that reset if the page is shown again first.
 * Worker threads block in polling loops on shared dictionaries until the UI writes a finish or
 * cancel flag, and selections, extended prompts and uploaded paint images are then handed on for
 * submission.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Lib.MultiInput.ClothChoose;
using Newtonsoft.Json.Linq;
using PhotoApp.Tool;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Media;
namespace PhotoApp.ModelsServer
{
    /// <summary>
    /// Stateless apart from its static fields, so every caller in the process shares one cache, one
    /// active wait key and one reset generation.
    /// </summary>
    internal class ChooseClothHelperV2
    {
        /// <summary>
        /// Guards _activeClothWaitKey between the polling thread in do_ext_stop_to_slt_cloth and
        /// any newer call of that method.
        /// </summary>
        private static readonly object _clothStopLocker = new object();
        /// <summary>
        /// Block key of the wait loop that currently owns the V1 selection. A newer call overwrites
        /// it, and an older loop that sees a different value returns false. Empty means no wait is
        /// active.
        /// </summary>
        private static string _activeClothWaitKey = string.Empty;
        /// <summary>
        /// uicode given as target_uicode when the loading overlay container is shown or hidden.
        /// </summary>
        internal const string ClothV2LoadingContainerUiCode = "clothv2-loading-container";
        /// <summary>
        /// uicode of the element inside the loading container that receives the "resume-loading"
        /// and "pause-loading" extension events.
        /// </summary>
        internal const string ClothV2LoadingUiCode = "clothv2-loading-bg";
        /// <summary>
        /// Horizontal offset, in pixels, used to park the V2 page outside the visible area. An
        /// offset of 0 means on screen.
        /// </summary>
        internal const int ClothV2OffScreenX = 10000;
        /// <summary>
        /// Delay passed when queuing the reset that follows a hide. A show within this window bumps
        /// _clothV2ResetGeneration, and the queued reset then does nothing.
        /// </summary>
        internal const int ClothV2ResetDelayAfterHideMs = 800;
        /// <summary>
        /// A zero delay is used for both the offscreen move and the cleanup queued after it.
        /// </summary>
        private const int ClothV2HideCleanupDelayMs = 0;
        /// <summary>
        /// Incremented on every show. A queued reset captures the value it saw and skips itself if
        /// they differ. For example, a hide queues a reset at generation 3, a show within 800 ms
        /// raises it to 4, and the reset compares 3 with 4 and returns.
        /// </summary>
        private static int _clothV2ResetGeneration = 0;
        /// <summary>
        /// Subscribes four message names to handlers. It has to run before those messages are
        /// posted, or the handlers here never see them.
        /// </summary>
        public static void InitEvent()
        {
            MsgManager.AddActionToSubscriber("click-code-back-aigc", OnClickBackAigc);
            MsgManager.AddActionToSubscriber("click-clothv2-next", OnClickClothV2Next);
            MsgManager.AddActionToSubscriber("click-clothv2-pre", OnClickClothV2Pre);
            MsgManager.AddActionToSubscriber("clothv2-page-hide-offscreen", OnClothV2PageHideOffscreen);
        }

        private static void OnClothV2PageHideOffscreen()
        {
            // Hides through the queued path, so the move and the cleanup run as UI work items and
            // not on the posting thread.
            QueueHideClothV2PageFast();
        }

        /// <summary>
        /// Queues two zero-delay items. The first moves the page root offscreen. The second only
        /// queues the cleanup, so the cleanup runs at least one queue pass after the move rather
        /// than in the same item.
        /// </summary>
        internal static void QueueHideClothV2PageFast()
        {
            StaticTool.begin_do_ui_directly_into_uwpqueue(() => ApplyClothV2PageOffScreenImmediate(), ClothV2HideCleanupDelayMs);
            StaticTool.begin_do_ui_directly_into_uwpqueue(() => ScheduleClothV2HideCleanupAfterOffscreen(), ClothV2HideCleanupDelayMs);
        }

        /// <summary>
        /// Shows the V2 page: cancel any pending reset, put the page model at left 0, add the page,
        /// then force every collected element to offset 0. Exceptions are logged and not rethrown,
        /// so a failed show leaves whatever state was reached.
        /// </summary>
        internal static void ShowClothV2PageOnUiThread()
        {
            try
            {
                // Bumped first so a reset queued by an earlier hide sees a newer generation and
                // skips. Without it, a quick hide and show could reset the page while it is being
                // used.
                _clothV2ResetGeneration++;
                string clothV2PageCode = PhotoApp.View.V_Page_Slt_ClothV2.page_code;
                System.GlobalInfoInst glbinfo = System.GlobalInfo.Instance;
                // The model item is moved back to 0 before add_page, because hiding left it at
                // ClothV2OffScreenX.
                UpdateClothV2PageItemPosition(0);

                // Without a main window the add_page event is skipped, but the on-screen offsets
                // are still applied to any elements that already exist.
                if (global::PhotoApp.MainWindow.winmain != null)
                {
                    do_event_info showPage = new do_event_info
                    {
                        do_event = eventtype.add_page,
                        do_event_param = new param_info { target_uicode = clothV2PageCode }
                    };
                    global::PhotoApp.MainWindow.winmain.EVENT_add_page(showPage, glbinfo);
                }

                // Needed even after add_page, because the cleanup after a hide put a 10000 px
                // offset into Canvas.Left, the transform and the visual of each element.
                ApplyClothV2PageOnScreen(true);
            }
            catch (Exception ex)
            {
                System.Loger.error(ex);
            }
        }

        private static void ScheduleClothV2ResetAfterHide()
        {
            // The captured value is compared when the queued item runs, not when it is queued.
            int generationAtSchedule = _clothV2ResetGeneration;
            StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
            {
                // A show between queuing and running changed the generation, so this reset belongs
                // to an older hide and is dropped.
                if (generationAtSchedule != _clothV2ResetGeneration) return;
                // Reloads the category list through get_clothv2_data (usually cache_catlst) and
                // clears the user's selections while the page is offscreen.
                ResetClothV2UiOnUiThread(reloadData: true);
            }, ClothV2ResetDelayAfterHideMs);
        }

        /// <summary>
        /// Stops media on the first element registered under "code-slt-cloth-v2". A missing key
        /// returns quietly, and an element of another type casts to null, so nothing is called.
        /// </summary>
        internal static void StopClothV2MediaOnUiThread()
        {
            try
            {
                if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey("code-slt-cloth-v2"))
                    return;

                var frameElements = UI_INST_Uwp.uielement_uiitem_uicode_fe["code-slt-cloth-v2"];
                var uc = frameElements.FirstOrDefault() as UC.UC_ChooseCloth_UwpV2;
                uc?.StopMedia();
            }
            catch (Exception ex)
            {
                System.Loger.error(ex);
            }
        }

        /// <summary>
        /// With reloadData the control is rebuilt from get_clothv2_data before OnResetAll. That
        /// method returns an empty list rather than null when no data exists, so InitUI then
        /// receives an empty list.
        /// </summary>
        internal static void ResetClothV2UiOnUiThread(bool reloadData = true)
        {
            try
            {
                if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey("code-slt-cloth-v2"))
                    return;

                var frameElements = UI_INST_Uwp.uielement_uiitem_uicode_fe["code-slt-cloth-v2"];
                var uc = frameElements.FirstOrDefault() as UC.UC_ChooseCloth_UwpV2;
                if (uc == null)
                    return;

                if (reloadData)
                {
                    var clothCatList = get_clothv2_data();
                    if (clothCatList != null)
                        uc.InitUI(clothCatList);
                }

                // Runs whether or not data was reloaded, so selections are always cleared once the
                // control exists.
                uc.OnResetAll();
            }
            catch (Exception ex)
            {
                System.Loger.error(ex);
            }
        }

        /// <summary>
        /// Synchronous form of QueueHideClothV2PageFast: the offscreen move runs on the calling
        /// thread at once, and only the cleanup is queued.
        /// </summary>
        internal static void HideClothV2PageOnUiThread()
        {
            try
            {
                ApplyClothV2PageOffScreenImmediate();
                ScheduleClothV2HideCleanupAfterOffscreen();
            }
            catch (Exception ex)
            {
                System.Loger.error(ex);
            }
        }

        /// <summary>
        /// Moves only the page root found by GetClothV2PageRootFrameworkElement. Canvas.Left,
        /// visibility and parent containers are left for the cleanup.
        /// </summary>
        internal static void ApplyClothV2PageOffScreenImmediate()
        {
            FrameworkElement pageRoot = GetClothV2PageRootFrameworkElement(PhotoApp.View.V_Page_Slt_ClothV2.page_code);
            if (pageRoot == null) return;
            ApplyClothV2OffsetFast(pageRoot, ClothV2OffScreenX);
        }

        private static void ScheduleClothV2HideCleanupAfterOffscreen()
        {
            // The cleanup itself goes through the UI queue, so callers may run this from any item
            // already on that queue.
            StaticTool.begin_do_ui_directly_into_uwpqueue(ClothV2HideCleanupOnUiThread, ClothV2HideCleanupDelayMs);
        }

        /// <summary>
        /// Order matters. Media stops first so nothing plays offscreen. The model's left is set so
        /// later layout agrees with the visuals. The page is sent to the back of the grid. Every
        /// element and container is then offset, and only then is the delayed reset queued.
        /// </summary>
        private static void ClothV2HideCleanupOnUiThread()
        {
            try
            {
                string pageCode = PhotoApp.View.V_Page_Slt_ClothV2.page_code;

                StopClothV2MediaOnUiThread();
                // Also sets visible true on the model, so the page stays "visible" and is hidden
                // only by its position.
                UpdateClothV2PageItemPosition(ClothV2OffScreenX);
                MoveClothV2PageToBack(pageCode);

                foreach (FrameworkElement fe in CollectClothV2PageFrameworkElements(pageCode))
                    ApplyClothV2OffsetToFrameworkElement(fe, ClothV2OffScreenX);

                // Captures the current generation. A show during the next 800 ms cancels the
                // reset.
                ScheduleClothV2ResetAfterHide();
            }
            catch (Exception ex)
            {
                System.Loger.error(ex);
            }
        }

        /// <summary>
        /// Prefers a direct child of the window grid whose DataContext is a uiitem_base with the
        /// matching uicode. It falls back to the first element registered under that code, and
        /// returns null if neither exists.
        /// </summary>
        private static FrameworkElement GetClothV2PageRootFrameworkElement(string pageCode)
        {
            var gridContainer = UI_INST_Uwp.curr_win_uwp?.gridContainer;
            if (gridContainer != null)
            {
                foreach (UIElement uie in gridContainer.Children)
                {
                    var fe = uie as FrameworkElement;
                    if (fe?.DataContext is System.uiitem_base uiItem && uiItem.uicode == pageCode)
                        return fe;
                }
            }

            if (UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(pageCode))
                return UI_INST_Uwp.uielement_uiitem_uicode_fe[pageCode].FirstOrDefault();

            return null;
        }

        /// <summary>
        /// Writes the offset into the existing transform where possible. For a TransformGroup it
        /// reuses its first TranslateTransform or appends one, so other transforms in the group
        /// survive. A lone TranslateTransform gets its X set. Any other transform, including none,
        /// is replaced with a new TranslateTransform.
        /// </summary>
        private static void ApplyClothV2OffsetFast(FrameworkElement fe, double offsetX)
        {
            if (fe.RenderTransform is TransformGroup tg)
            {
                var translate = tg.Children.OfType<TranslateTransform>().FirstOrDefault();
                if (translate == null)
                {
                    translate = new TranslateTransform();
                    tg.Children.Add(translate);
                }

                translate.X = offsetX;
            }
            else if (fe.RenderTransform is TranslateTransform tt)
            {
                tt.X = offsetX;
            }
            else
            {
                fe.RenderTransform = new TranslateTransform { X = offsetX };
            }

            try
            {
                // The composition visual offset is set to the same X as the transform. A failure
                // here is logged, and the transform change above stays in place.
                var visual = Windows.UI.Xaml.Hosting.ElementCompositionPreview.GetElementVisual(fe);
                if (visual != null)
                    visual.Offset = new System.Numerics.Vector3((float)offsetX, 0, 0);
            }
            catch (Exception ex)
            {
                System.Loger.error(ex);
            }
        }

        /// <summary>
        /// Writes the page position into the model item in MainWindow.solu_code_item_dict. left and
        /// left_init both receive the value, and visible is forced true on both show and hide. If
        /// the page code is not in the dictionary, nothing happens.
        /// </summary>
        private static void UpdateClothV2PageItemPosition(double left)
        {
            string pageCode = PhotoApp.View.V_Page_Slt_ClothV2.page_code;
            if (!MainWindow.solu_code_item_dict.ContainsKey(pageCode))
                return;

            var uiitem = MainWindow.solu_code_item_dict[pageCode];
            uiitem.visible = true;
            uiitem.left = left;
            uiitem.left_init = left;
        }

        private static void ApplyClothV2PageOnScreen(bool onScreen)
        {
            string pageCode = PhotoApp.View.V_Page_Slt_ClothV2.page_code;
            // True maps to 0 and false to ClothV2OffScreenX. The caller in this class passes true.
            double offsetX = onScreen ? 0 : ClothV2OffScreenX;

            foreach (FrameworkElement fe in CollectClothV2PageFrameworkElements(pageCode))
            {
                ApplyClothV2OffsetToFrameworkElement(fe, offsetX);
            }
        }

        /// <summary>
        /// Gathers every element that must move with the page. First come the registered elements
        /// and the chain of containers above each, then the matching grid children. Duplicates are
        /// dropped by reference through List.Contains, which is a linear scan for each element.
        /// </summary>
        private static List<FrameworkElement> CollectClothV2PageFrameworkElements(string pageCode)
        {
            var result = new List<FrameworkElement>();

            if (UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(pageCode))
            {
                foreach (FrameworkElement fe in UI_INST_Uwp.uielement_uiitem_uicode_fe[pageCode])
                    CollectClothV2PageFrameworkElement(fe, result);
            }

            var gridContainer = UI_INST_Uwp.curr_win_uwp?.gridContainer;
            if (gridContainer != null)
            {
                foreach (UIElement uie in gridContainer.Children)
                {
                    var fe = uie as FrameworkElement;
                    if (fe?.DataContext is System.uiitem_base uiItem
                        && uiItem.uicode == pageCode
                        && !result.Contains(fe))
                    {
                        result.Add(fe);
                    }
                }
            }

            return result;
        }

        private static void CollectClothV2PageFrameworkElement(FrameworkElement fe, List<FrameworkElement> result)
        {
            // Stops on null and on elements already collected, which also ends the walk if a
            // container chain loops back on itself.
            if (fe == null || result.Contains(fe))
                return;

            result.Add(fe);

            // The walk goes up one container at a time until try_get_container returns null or the
            // element itself.
            FrameworkElement parent = UI_INST_Uwp.try_get_container(fe);
            if (parent != null && parent != fe)
                CollectClothV2PageFrameworkElement(parent, result);
        }

        /// <summary>
        /// Fuller than ApplyClothV2OffsetFast: it also forces Visible, sets opacity to 1 and sets
        /// Canvas.Left. A lone TranslateTransform is replaced here rather than updated. For 10000
        /// this gives Canvas.Left 10000 and translate X 10000. For 0 both become 0.
        /// </summary>
        private static void ApplyClothV2OffsetToFrameworkElement(FrameworkElement fe, double offsetX)
        {
            // Hiding keeps elements visible and opaque, so showing later needs only the offset to
            // change.
            fe.Visibility = Visibility.Visible;
            fe.Opacity = 1;
            // Offsets of zero or below leave Canvas.Left at 0. Negative values still reach the
            // transform and the visual.
            Canvas.SetLeft(fe, offsetX > 0 ? offsetX : 0);

            if (fe.RenderTransform is TransformGroup tg)
            {
                var translate = tg.Children.OfType<TranslateTransform>().FirstOrDefault();
                if (translate == null)
                {
                    translate = new TranslateTransform();
                    tg.Children.Add(translate);
                }

                translate.X = offsetX;
            }
            else
            {
                fe.RenderTransform = new TranslateTransform { X = offsetX };
            }

            try
            {
                var visual = Windows.UI.Xaml.Hosting.ElementCompositionPreview.GetElementVisual(fe);
                if (visual != null)
                    visual.Offset = new System.Numerics.Vector3((float)offsetX, 0, 0);
            }
            catch (Exception ex)
            {
                System.Loger.error(ex);
            }
        }

        /// <summary>
        /// Moves each matching grid child to index 0, so the page is drawn beneath its later
        /// siblings. Several matches are handled in their original order, each inserted at 0, which
        /// leaves them reversed among themselves.
        /// </summary>
        private static void MoveClothV2PageToBack(string pageCode)
        {
            var grid = UI_INST_Uwp.curr_win_uwp?.gridContainer;
            if (grid == null) return;

            // Iterates over a snapshot from ToList, because removing and inserting on Children
            // while enumerating the live collection would throw.
            foreach (UIElement child in grid.Children.ToList())
            {
                var fe = child as FrameworkElement;
                if (fe?.DataContext is System.uiitem_base uiItem
                    && uiItem.uicode == pageCode
                    && grid.Children.Contains(fe))
                {
                    grid.Children.Remove(fe);
                    grid.Children.Insert(0, fe);
                }
            }
        }

        public static bool enable_clothv2()
        {
            // Only the exact setting value "1" enables V2. The fallback "" and any other value
            // disable it.
            bool enableClothV2 = PhotoApp.Tool.CfgHelper.GetCommonSetVal("enable-cloth-v2", "") == "1";
            return enableClothV2;
        }

        
        /// <summary>
        /// The key check runs on the calling thread. The lookup and the DoClickNext call run later
        /// inside the queued UI item, and an element that is not the V2 control makes it do
        /// nothing.
        /// </summary>
        public static void OnClickClothV2Next()
        {
            string uc_uicode = "code-slt-cloth-v2";
            if (UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(uc_uicode))
            {
                StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
                {
                    var uc = UI_INST_Uwp.uielement_uiitem_uicode_fe[uc_uicode].FirstOrDefault() as UC.UC_ChooseCloth_UwpV2;
                    uc?.DoClickNext();
                });
            }
        }

        /// <summary>
        /// Mirrors OnClickClothV2Next for the previous step and has the same null and type
        /// handling.
        /// </summary>
        public static void OnClickClothV2Pre()
        {
            string uc_uicode = "code-slt-cloth-v2";
            if (UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(uc_uicode))
            {
                StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
                {
                    var uc = UI_INST_Uwp.uielement_uiitem_uicode_fe[uc_uicode].FirstOrDefault() as UC.UC_ChooseCloth_UwpV2;
                    uc?.DoClickPre();
                });
            }
        }


        /// <summary>
        /// AIGC 选衣 V2 提交请求过程中的 loading 遮罩，避免用户看到阻塞并可反复点击提交。
        /// </summary>
        internal static void ShowClothV2SubmitLoading()
        {
            try
            {
                var glbinfo = System.GlobalInfo.Instance;
                // Without a main window no overlay is shown. The method returns before any event
                // is built.
                if (MainWindow.winmain == null) return;

                // 显示 loading 容器并恢复 loading 动效
                MainWindow.winmain.EVENT_visible_uwp(new do_event_info
                {
                    do_event = eventtype.visible,
                    is_asyn = false,
                    do_event_param = new param_info { target_uicode = ClothV2LoadingContainerUiCode }
                }, glbinfo);
                // The container is made visible first and the animation resumed second.
                // HideClothV2SubmitLoading reverses this order.
                MainWindow.winmain.EVENT_event_ext_uwp(new do_event_info
                {
                    do_event = eventtype.event_ext,
                    is_asyn = false,
                    event_ext_name = "resume-loading",
                    do_event_param = new param_info { target_uicode = ClothV2LoadingUiCode }
                }, glbinfo);

            }
            catch (Exception ex)
            {
                System.Loger.error(ex);
            }
        }

        /// <summary>
        /// AIGC 选衣 V2 提交请求结束后隐藏 loading 遮罩。
        /// </summary>
        internal static void HideClothV2SubmitLoading()
        {
            try
            {
                var glbinfo = System.GlobalInfo.Instance;
                if (MainWindow.winmain == null) return;

                // The animation is paused before the container is hidden, the reverse of the show
                // sequence.
                MainWindow.winmain.EVENT_event_ext_uwp(new do_event_info
                {
                    do_event = eventtype.event_ext,
                    is_asyn = false,
                    event_ext_name = "pause-loading",
                    do_event_param = new param_info { target_uicode = ClothV2LoadingUiCode }
                }, glbinfo);
                MainWindow.winmain.EVENT_hide_uwp(new do_event_info
                {
                    do_event = eventtype.hide,
                    is_asyn = false,
                    do_event_param = new param_info { target_uicode = ClothV2LoadingContainerUiCode }
                }, glbinfo);
            }
            catch (Exception ex)
            {
                System.Loger.error(ex);
            }
        }



        /// <summary>
        /// Only for styles whose "typeParamsEanble" property is "1": the bottom background element
        /// is shown again with its animation, queued with a 50 ms delay. It is the element hidden
        /// in do_ext_stop_to_slt_cloth.
        /// </summary>
        public static void OnClickBackAigc()
        {
            GlobalInfoInst glbinfo = null;
            if (glbinfo == null)
                glbinfo = GlobalInfo.Instance;

            string curr_ai_style_param_name = StaticTool.Get(glbinfo.key_val_dict, "curr-ai-style-param-name");
            bool enable_cloth = DataCache.get_style_property(curr_ai_style_param_name, "typeParamsEanble") == "1";
            if (!enable_cloth)
            {                
                return;
            }
            StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
            {
                var uc = UI_INST_Uwp.uielement_uiitem_uicode_fe["ui-pho-bg-bottom"].First();
                AnimationHelper_Uwp.Show_FromBottom_With_Opacity_Scale(uc, 0, 60);
            }, 50);

           
        }


        /// <summary>
        /// Attaches the extended prompts built from the user's marked options to each pending task.
        /// It does nothing if the URL list is null or empty, if no payload can be built, or if the
        /// array builder returns null. Exceptions, including a null task list, are logged.
        /// </summary>
        public static void CheckGcTask_Cloth_Ai_1(GlobalInfoInst glbinfo, List<string> lsts_url, List<GcTask> curr_gctasks_to_api)
        {
            try
            {
                if (lsts_url == null || lsts_url.Count == 0) return;

                // Prefers the selections saved for the current group uid by SaveTypeParamsSlt.
                string payloadSource = TypeParamsRawStore.LoadMarkedForSubmitJson(glbinfo.curr_group_uid);
                if (string.IsNullOrWhiteSpace(payloadSource))
                {
                    // With nothing saved, a payload is built from the current style using null
                    // option IDs, and that result is what goes to the task.
                    string curr_ai_style_param_name = StaticTool.Get(glbinfo.key_val_dict, "curr-ai-style-param-name");
                    var markedCopy = TypeParamsRawStore.BuildMarkedCopyByOptionIds(curr_ai_style_param_name, null);
                    payloadSource = TypeParamsRawStore.BuildExtPromptPayload(markedCopy);
                }
                if (string.IsNullOrWhiteSpace(payloadSource)) return;

                // The array is sized by the number of URLs. With 3 URLs, BuildExtPromptArray
                // receives the payload and 3.
                var extPromptArr = TypeParamsRawStore.BuildExtPromptArray(payloadSource, lsts_url.Count);
                if (extPromptArr == null)
                    return;
                // Every task in curr_gctasks_to_api receives the same extPromptArr result.
                foreach (var gctask in curr_gctasks_to_api)
                {
                    gctask.extPrompt = extPromptArr;
                }

            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Keeps only selections that have an Item with a non-blank option_id, and passes their IDs
        /// to SaveMarkedForSubmit along with the prompt field values and paint infos. A null
        /// selection list passes null rather than an empty sequence.
        /// </summary>
        internal static void SaveTypeParamsSlt(string groupUid, string styleid, List<Lib.MultiInput.ClothChoose.ClothUserSelection> selections, IDictionary<string, string> promptFieldInputValues = null, IList<ClothPaintSubmitInfo> paintSubmitInfos = null)
        {
            // The Where and Select are deferred, so the IDs are read only when SaveMarkedForSubmit
            // enumerates them, and changes made to selections before then are seen.
            var markedOptionIds = selections == null
                ? null
                : selections.Where(s => s?.Item != null && !string.IsNullOrWhiteSpace(s.Item.option_id))
                            .Select(s => s.Item.option_id);
            TypeParamsRawStore.SaveMarkedForSubmit(groupUid, styleid, markedOptionIds,
                promptFieldInputValues, paintSubmitInfos);
        }
        /// <summary>
        /// Prepares the V2 data for the current style. It requires the V2 setting and the style's
        /// "typeParamsEanble" flag. It reuses or parses the category list, stores it as
        /// cache_catlst and in ClothData, and pushes it into the control only when some option
        /// group has options.
        /// </summary>
        internal static void ready_cloth_data_for_style()
        {
            try
            {
                if (!enable_clothv2()) return;
                var glbinfo = System.GlobalInfo.Instance;
                string curr_ai_style_param_name = StaticTool.Get(glbinfo.key_val_dict, "curr-ai-style-param-name");
                bool enable_cloth = DataCache.get_style_property(curr_ai_style_param_name, "typeParamsEanble") == "1";
                if (!enable_cloth) return;

                // Cache key for each style. get_clothv2_data uses the same key format, so both
                // methods share entries.
                string key = "lst-style-cloth-v2-" + curr_ai_style_param_name;
                List<Cat1Info> catlst;
                if (DataCache.ClothData.ContainsKey(key))
                {
                    // Yields null if the cached value is some other type. cache_catlst then
                    // becomes null and hasValidData is false.
                    catlst = DataCache.ClothData[key] as List<Cat1Info>;
                }
                else
                {
                    string typeParamsJstr = DataCache.get_style_property(curr_ai_style_param_name, "typeParams");
                    TypeParamsRawStore.BindStyleRawJson(curr_ai_style_param_name, typeParamsJstr);
                    // A blank typeParams gives an empty list, which is still cached below, so
                    // later calls skip parsing.
                    catlst = string.IsNullOrWhiteSpace(typeParamsJstr) ? new List<Cat1Info>() : ParseTypeParamsToCat1List(typeParamsJstr);
                }
                // Called on both branches, because a cache hit skips the BindStyleRawJson call.
                TypeParamsRawStore.EnsureStyleRawBound(curr_ai_style_param_name);

                // The shared cache is switched to this style. get_clothv2_data returns it without
                // checking which style it came from.
                cache_catlst = catlst;
                DataCache.ClothData[key] = catlst;

                // True only if some second-level category holds a SelectGroup with at least one
                // option. A list with only prompt or paint categories is cached but never pushed
                // into the control here.
                bool hasValidData = catlst != null &&
                    catlst.Any(c => c.children != null && c.children.Any(c2 =>
                        c2.cat_content is SelectGroup sg && sg.ele_childs != null && sg.ele_childs.Any()));
                if (!hasValidData) return;

                // This lookup runs on the calling thread. A missing "code-slt-cloth-v2" key throws
                // and is logged by the catch below.
                var uc = UI_INST_Uwp.uielement_uiitem_uicode_fe["code-slt-cloth-v2"].FirstOrDefault() as PhotoApp.UC.UC_ChooseCloth_UwpV2;
                if (uc == null) return;
                // InitUI and OnResetAll run together in one UI item, so the control is never left
                // with new data and old selections.
                StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
                {
                    uc.InitUI(catlst);
                    uc.OnResetAll();
                });
            }
            catch (Exception ex)
            {
                System.Loger.error(ex);
            }
        }

        /// <summary>
        /// Turns selections into image items that are all marked selected, and skips entries
        /// without an Item. TitleImgType is the SubId if it is non-blank, otherwise Cat2Index as
        /// text. With SubId "" and Cat2Index 2 it becomes "2". IsImg is true for Img and Gif, and
        /// false for Media.
        /// </summary>
        internal static List<PhotoApp.UC.UC_ChooseCloth_Uwp.ImgItem> BuildImgItemsFromSelections(List<Lib.MultiInput.ClothChoose.ClothUserSelection> selections)
        {
            var imgItems = new List<PhotoApp.UC.UC_ChooseCloth_Uwp.ImgItem>();
            if (selections == null)
                return imgItems;

            foreach (var selection in selections)
            {
                var item = selection?.Item;
                if (item == null) continue;
                imgItems.Add(new UC.UC_ChooseCloth_Uwp.ImgItem
                {
                    TitleImgType = !string.IsNullOrWhiteSpace(selection.SubId) ? selection.SubId : selection.Cat2Index.ToString(),
                    TitleImgPathUrl = item.plat_img_url,
                    TitleImgPath = item.file_path,
                    EnablePromit = item.enable_promit,
                    PromitStr = item.prompt,
                    IsImg = item.layer_type == layertype.Img || item.layer_type == layertype.Gif,
                    IsSelected = true
                });
            }

            return imgItems;
        }


        /// <summary>
        /// 显示衣服选择框，并阻塞等待
        /// </summary>
        /// <returns></returns>
        internal static bool do_ext_stop_to_slt_cloth(do_event_info ev_info, GlobalInfoInst glbinfo = null)
        {
            Loger.info("do_ext_stop_to_slt_cloth in");
            // Key in DataCache.EventResult for this event. It is set true on every skip, on
            // completion and on an exception. It is not written when the wait is abandoned or
            // taken over.
            string result_code = "event-excute-result-" + ev_info.id;

            // Starts empty so the finally block cleans up only once a wait has been registered.
            string blockKey = "";

            try
            {
                if (glbinfo == null)
                    glbinfo = GlobalInfo.Instance;

                var styleid = StaticTool.Get(glbinfo.key_val_dict, "curr-ai-style-param-name");
                // A missing style ID counts as success, so the event chain continues without a
                // selection.
                if (string.IsNullOrWhiteSpace(styleid))
                {
                    Loger.error("选择衣服时逻辑中断，因为无法获取styleid！");
                    DataCache.EventResult[result_code] = true;
                    return true;
                }

                //是否启用衣服选择功能                
                bool enable_cloth = DataCache.get_style_property(styleid, "typeParamsEanble") == "1";

                // Styles without the flag also count as success.
                if (!enable_cloth)
                {
                    Loger.info("当前风格不需要选择衣服,跳过：" + styleid);
                    DataCache.EventResult[result_code] = true;
                    return true;
                }

                //检查ui元素code-slt-cloth是否存在
                var uc = UI_INST_Uwp.uielement_uiitem_uicode_fe["code-slt-cloth"].FirstOrDefault() as PhotoApp.UC.UC_ChooseCloth_Uwp;
                if (uc == null)
                {
                    Loger.info("当前风格不需要选择衣服,因为ui元素未找到,跳过：" + styleid);
                    DataCache.EventResult[result_code] = true;
                    return true;
                }


                //声明换装页
                UI_INST.do_events(new List<do_event_info>(){new do_event_info() {
                    do_event = eventtype.add_page,
                    do_event_param = new param_info{
                        target_uicode = "page-slt-cloth",
                    }
                }});

                StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
                {
                    var bottomBg = UI_INST_Uwp.uielement_uiitem_uicode_fe["ui-pho-bg-bottom"].First();
                    AnimationHelper_Uwp.Hide_ToBottom_With_Opacity_Scale(bottomBg, 300, 400, 1f, 0.95f);
                }, 50);


                Loger.info("准备显示衣服选择器");
                StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
                {
                    var clothPage = UI_INST_Uwp.uielement_uiitem_uicode_fe["page-slt-cloth"].First();
                    AnimationHelper_Uwp.Show_FromBottom_With_Opacity_Scale(clothPage, 100, 200, 0.95f, 1f);
                    Loger.info("成功显示衣服选择器");
                }, 300);

                StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
                {
                    uc.AlertFirstInvalidCategory(true);
                }, 1000);

                //等待用户完成选择衣服
                var finish_cloth_slt_key = GlobalInfo.Instance.curr_group_uid + "finish-clothchoose";
                // Reset to "false" so a "true" left by an earlier run for the same group does not
                // end this wait at once.
                GlobalInfo.key_val_dict[finish_cloth_slt_key] = "false";
                // Each call gets its own GUID-based key. The loop runs while ClothData holds "1"
                // under it, and any other value ends the loop as abandoned.
                blockKey = "choose-cloth-wait-" + Guid.NewGuid().ToString();
                DataCache.ClothData[blockKey] = "1";
                // Registering here takes ownership. A later call that overwrites the key makes
                // this loop return false on its next pass.
                lock (_clothStopLocker)
                {
                    _activeClothWaitKey = blockKey;
                }
                // Polls every 100 ms and blocks the calling thread. The UI items queued above have
                // to run elsewhere for the user to reach the finish step.
                while (StaticTool.ValStr(StaticTool.Get(DataCache.ClothData, blockKey)) == "1")
                {
                    lock (_clothStopLocker)
                    {
                        if (_activeClothWaitKey != blockKey)
                        {
                            Loger.info("衣服选择阻塞被新实例接管，当前实例退出：" + blockKey);
                            return false;
                        }
                    }
                    Thread.Sleep(100);
                    //如果用户点击完成了衣服选择了 
                    if (StaticTool.ValStr(StaticTool.Get(GlobalInfo.key_val_dict, finish_cloth_slt_key)).ToLower() == "true")
                    {
                        Loger.info("用户完成了衣服选择");

                        DataCache.EventResult[result_code] = true;

                        //隐藏换装页
                        UI_INST.do_events(new do_event_info()
                        {
                            do_event = eventtype.do_animation, do_event_delay = 200, do_event_param = new param_info()
                            {
                                target_uicode = "page-slt-cloth",
                                visible_after_event = false,
                                animation_type = ShaderEffectType.ShineImage2LAndImage1R,
                            }
                        });

                        return true;
                    }
                }


                // Reached when something other than this method changed or removed the block key.
                // EventResult is left untouched.
                Loger.info("用户放弃衣服选择");

                return false;

            }
            catch (Exception ex)
            {
                // An exception counts as success, so the event chain is not held up.
                DataCache.EventResult[result_code] = true;
                Loger.error(ex);
                return true;
            }
            finally
            {
                // Removes the block key, and clears the active key only if this call still owns
                // it, so a newer wait's registration is not erased.
                try
                {
                    if (!string.IsNullOrWhiteSpace(blockKey))
                    {
                        DataCache.ClothData.Remove(blockKey);
                        lock (_clothStopLocker)
                        {
                            if (_activeClothWaitKey == blockKey)
                                _activeClothWaitKey = string.Empty;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }
        }


        /// <summary>
        /// 显示换装V2选择页，并阻塞等待用户完成或取消选择
        /// </summary>
        /// <returns></returns>
        internal static bool wait_userinput(do_event_info ev_info, out string msg)
        {
            // msg stays empty on every path except success and exception.
            msg = "";

            try
            {
                // The event's val_text names the key in GlobalInfo.key_val_dict where the UI
                // writes "true" or "cancel".
                var finish_val_key = ev_info.do_event_param.val_text;
                string uc_uicode = "code-slt-cloth-v2";

                // The submit loading overlay is hidden and the page shown in one zero-delay item.
                // StartMedia is queued at 100 ms, after the page is back on screen.
                StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
                {
                    HideClothV2SubmitLoading();
                    ShowClothV2PageOnUiThread();
                }, 0);
                StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
                    {
                        UC.UC_ChooseCloth_UwpV2 uc = UI_INST_Uwp.uielement_uiitem_uicode_fe[uc_uicode].FirstOrDefault() as UC.UC_ChooseCloth_UwpV2;
                        uc?.StartMedia();
                    }, 100);
                

                string result_code = "event-excute-result-" + ev_info.id;

                //初始值为false
                GlobalInfo.key_val_dict[finish_val_key] = "false";

                // Unlike do_ext_stop_to_slt_cloth, this loop is not registered in
                // _activeClothWaitKey, so concurrent calls each keep waiting on their own keys.
                var blockKey = "auth-check-cloth-v2-wait-" + Guid.NewGuid().ToString();
                DataCache.ClothData[blockKey] = "1";
                while (StaticTool.ValStr(StaticTool.Get(DataCache.ClothData, blockKey)) == "1")
                {
                    Thread.Sleep(100);
                    //如果用户点击完成了衣服选择了 
                    if (StaticTool.ValStr(StaticTool.Get(GlobalInfo.key_val_dict, finish_val_key)).ToLower() == "true")
                    {
                        Loger.info("用户完成了换装V2选择");

                        DataCache.EventResult[result_code] = true;
                        msg = "换装V2选择成功！";

                        //隐藏当前页的衣服选择框
                        StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
                        {
                            QueueHideClothV2PageFast();
                        });

                        return true;
                    }

                    // "cancel", in any letter case, stores false in EventResult and hides the page
                    // the same way.
                    if (StaticTool.ValStr(StaticTool.Get(GlobalInfo.key_val_dict, finish_val_key)).ToLower() == "cancel")
                    {
                        Loger.info("用户放弃了换装V2选择");

                        DataCache.EventResult[result_code] = false;
                        msg = "";

                        //隐藏当前页的衣服选择框
                        StaticTool.begin_do_ui_directly_into_uwpqueue(() =>
                        {
                            QueueHideClothV2PageFast();
                        });

                        return false;
                    }
                }

                // Reached when the block key's value stops being "1". EventResult is not written.
                Loger.info("用户放弃换装V2选择");
                msg = "";
                return false;
            }
            catch (Exception ex)
            {
                // On an exception EventResult is not written, and msg carries the error text.
                Loger.error(ex);
                msg = "换装V2选择发生了异常！";
                return false;
            }
        }

        //缓存
        private static List<Cat1Info> cache_catlst = null;

        /// <summary>
        /// Lookup order: the shared cache, then the ClothData entry for the style, then a fresh
        /// parse of the style's "typeParams". It falls back to an empty list for a missing style,
        /// blank JSON or any exception.
        /// </summary>
        internal static List<Cat1Info> get_clothv2_data()
        {
            try
            {
                // Null-safe read of the current style name. It may still be blank and is replaced
                // below only when the cache is empty.
                string curr_ai_style_param_name = GlobalInfo.Instance?.key_val_dict == null
                    ? null : StaticTool.Get(GlobalInfo.Instance.key_val_dict, "curr-ai-style-param-name");
                if (cache_catlst != null)
                {
                    // A cache hit still makes sure the raw JSON store is bound for the style, even
                    // though it was parsed earlier.
                    TypeParamsRawStore.EnsureStyleRawBound(curr_ai_style_param_name);
                    return cache_catlst;
                }

                // With no current style, the first style key of StyleId_JsonEle_Dict is used.
                if (string.IsNullOrWhiteSpace(curr_ai_style_param_name))
                    curr_ai_style_param_name = DataCache.StyleId_JsonEle_Dict.Keys.FirstOrDefault();
                if (string.IsNullOrWhiteSpace(curr_ai_style_param_name))
                    return new List<Cat1Info>();

                string key = "lst-style-cloth-v2-" + curr_ai_style_param_name;
                if (DataCache.ClothData.ContainsKey(key) && DataCache.ClothData[key] is List<Cat1Info> cached)
                {
                    cache_catlst = cached;
                    TypeParamsRawStore.EnsureStyleRawBound(curr_ai_style_param_name);
                    return cache_catlst;
                }

                string typeParamsJstr = DataCache.get_style_property(curr_ai_style_param_name, "typeParams");
                TypeParamsRawStore.BindStyleRawJson(curr_ai_style_param_name, typeParamsJstr);
                // A blank style JSON returns an empty list that is not cached, so the next call
                // reads the property again.
                if (string.IsNullOrWhiteSpace(typeParamsJstr))
                    return new List<Cat1Info>();

                cache_catlst = ParseTypeParamsToCat1List(typeParamsJstr);
                DataCache.ClothData[key] = cache_catlst;
                return cache_catlst;
            }
            catch (Exception ex)
            {
                System.Loger.error(ex);
                return new List<Cat1Info>();
            }
        }

        /// <summary>
        /// Expects a top-level JSON array, with one Cat1Info for each element. A blank "kind" turns
        /// "subs" into option groups. "prompts" makes one form category and "paint" one drawing
        /// category. Any other kind leaves the category with no children. On a parse error the list
        /// built so far is returned: if the third element throws, the result holds the first two
        /// and a partly filled third.
        /// </summary>
        private static List<Cat1Info> ParseTypeParamsToCat1List(string typeParamsJstr)
        {
            var catlst = new List<Cat1Info>();
            try
            {
                JArray root = JArray.Parse(typeParamsJstr);
                foreach (var cat1 in root)
                {
                    var cat1info = new Cat1Info();
                    catlst.Add(cat1info);
                    cat1info.guid = cat1["id"]?.ToString();
                    cat1info.cat_name = cat1["name"]?.ToString();
                    string icon = cat1["icon"]?.ToString();
                    cat1info.ico_file = PhotoApp.Tool.ServerVersionHelper.url_plat_to_local_path(icon);
                    cat1info.children = new List<Cat2Info>();

                    // The kind is compared in lowercase, so "Prompts" and "PROMPTS" both match.
                    string kind = cat1["kind"]?.ToString()?.ValStr().ToLower();
                    if (string.IsNullOrWhiteSpace(kind))
                    {
                        var subs = cat1["subs"] as JArray;
                        if (subs != null)
                        {
                            for (int i = 0; i < subs.Count; i++)
                            {
                                JToken sub = subs[i];
                                string subIcon = sub["icon"]?.ToString();
                                var cat2info = new Cat2Info();
                                cat1info.children.Add(cat2info);
                                cat2info.guid = sub["id"]?.ToString();
                                cat2info.cat_name = sub["name"]?.ToString();
                                cat2info.ico_file = PhotoApp.Tool.ServerVersionHelper.url_plat_to_local_path(subIcon);
                                cat2info.cat_type = 0;

                                // These defaults are temporary. MinSltCount is always overwritten
                                // by the required check, and MaxSltCount stays 2 unless mode is
                                // "single" or "multi".
                                var group = new SelectGroup { MinSltCount = 1, MaxSltCount = 2 };
                                cat2info.cat_content = group;

                                // "long" gives 1 column by 3 rows, and "square" 3 by 4 with equal
                                // height and width. Any other value leaves the grid size unset.
                                string container = sub["container"]?.ToString()?.ToLower();
                                if (container == "long")
                                {
                                    group.ColCount = 1;
                                    group.RowCount = 3;
                                }
                                else if (container == "square")
                                {
                                    group.ColCount = 3;
                                    group.RowCount = 4;
                                    group.ForceHeightEqualWidth = true;
                                }

                                // Accepts a JSON boolean or the string "true" in any case. A
                                // number such as 1 does not count as required.
                                JToken requiredToken = sub["required"];
                                bool isRequired = requiredToken != null &&
                                    (requiredToken.Type == JTokenType.Boolean
                                        ? requiredToken.Value<bool>()
                                        : requiredToken.ToString().ToLower() == "true");
                                if (isRequired)
                                {
                                    // Required groups take a positive integer minSltCount, else 1.
                                    // Both "0" and "abc" give 1.
                                    int minSltCount = 1;
                                    JToken minSltToken = sub["minSltCount"];
                                    if (minSltToken != null && int.TryParse(minSltToken.ToString(), out int parsedMin) && parsedMin > 0)
                                        minSltCount = parsedMin;
                                    group.MinSltCount = minSltCount;
                                }
                                else
                                {
                                    // Optional groups may be left with nothing selected.
                                    group.MinSltCount = 0;
                                }

                                string mode = sub["mode"]?.ToString()?.ToLower();
                                if (mode == "single")
                                {
                                    group.MaxSltCount = 1;
                                }
                                else if (mode == "multi")
                                {
                                    // "multi" sets the limit to 100000.
                                    group.MaxSltCount = 100000;
                                }

                                var options = sub["options"] as JArray;
                                group.ele_childs = new List<SelectGroupItem>();
                                group.MediaDisplay = Lib.MultiInput.ClothChoose.MediaDisplayMode.ContainerFit;
                                if (options != null)
                                {
                                    foreach (JToken option in options)
                                    {
                                        var item = new SelectGroupItem();
                                        group.ele_childs.Add(item);
                                        string image = option["image"]?.ToString();
                                        item.plat_img_url = image;
                                        item.file_path = PhotoApp.Tool.ServerVersionHelper.url_plat_to_local_path(image);
                                        item.option_id = option["id"]?.ToString();
                                        item.prompt = option["prompt"]?.ToString();
                                        // The prompt is enabled only when its text is non-blank.
                                        item.enable_promit = !string.IsNullOrWhiteSpace(item.prompt);

                                        // A "video" mediaType always gives Media. Otherwise a
                                        // ".gif" ending in any case gives Gif, and everything
                                        // else, including an empty image, gives Img.
                                        string mediaType = option["mediaType"]?.ToString()?.ToLower();
                                        if (mediaType == "video") item.layer_type = layertype.Media;
                                        else
                                        {
                                            if (!string.IsNullOrWhiteSpace(image) &&
                                                image.ToLower().EndsWith(".gif"))
                                                item.layer_type = layertype.Gif;
                                            else
                                                item.layer_type = layertype.Img;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (kind == "prompts")
                    {
                        var cat2info = new Cat2Info();
                        // Form and paint categories both use cat_type 2 and get no guid, unlike
                        // option subcategories.
                        cat2info.cat_name = "表单";
                        cat2info.cat_type = 2;
                        cat1info.children.Add(cat2info);

                        // Limits for the whole form: no minimum, at most 200, shown in one column
                        // of 6 rows.
                        var inputGroup = new InputGroup { MinSltCount = 0, MaxSltCount = 200, RowCount = 6, ColCount = 1 };
                        cat2info.cat_content = inputGroup;

                        var fields = cat1["fields"] as JArray;
                        inputGroup.ele_childs = new List<InputGroupItem>();
                        if (fields != null)
                        {
                            foreach (JToken field in fields)
                            {
                                // Each field's label becomes the key and its placeholder the
                                // default value, and no field is marked required.
                                var item = new InputGroupItem
                                {
                                    field_id = field["id"]?.ToString(),
                                    layer_type = layertype.TextInput,
                                    key = field["label"]?.ToString(),
                                    val_default = field["placeholder"]?.ToString(),
                                    force_input = false,
                                    input_type = 0
                                };
                                // Takes the first of these four properties that exists. If
                                // "options" exists but is not an array, no quick options are read,
                                // even when "presets" is an array.
                                JToken quickOptionsToken = field["options"] ?? field["presets"] ?? field["quickOptions"] ?? field["choices"];
                                if (quickOptionsToken is JArray quickOptionsArr && quickOptionsArr.Count > 0)
                                {
                                    item.quick_options = new List<string>();
                                    foreach (JToken oneOptionToken in quickOptionsArr)
                                    {
                                        string oneOption = null;
                                        // Strings are used as they are. Objects use label, then
                                        // name, then value. Other token types such as numbers are
                                        // skipped. Each option is trimmed, and blank ones are
                                        // dropped.
                                        if (oneOptionToken.Type == JTokenType.String)
                                            oneOption = oneOptionToken.ToString();
                                        else if (oneOptionToken is JObject optionObj)
                                        {
                                            oneOption = optionObj["label"]?.ToString()
                                                ?? optionObj["name"]?.ToString()
                                                ?? optionObj["value"]?.ToString();
                                        }
                                        if (!string.IsNullOrWhiteSpace(oneOption))
                                            item.quick_options.Add(oneOption.Trim());
                                    }
                                }
                                inputGroup.ele_childs.Add(item);
                            }
                        }
                    }
                    else if (kind == "paint")
                    {
                        var cat2info = new Cat2Info();
                        cat2info.cat_name = "涂鸦";
                        cat2info.cat_type = 2;
                        cat1info.children.Add(cat2info);

                        // Parses a colour after trimming and stripping leading '#'. Six hex digits
                        // get an "FF" alpha prefix, and eight are read as alpha, red, green, blue.
                        // "#12AB34" becomes "FF12AB34", which gives alpha 255, red 18, green 171
                        // and blue 52. Any other length or bad hex returns Transparent, which
                        // callers treat as failure.
                        Func<string, System.Drawing.Color> parseColor = str =>
                        {
                            if (string.IsNullOrWhiteSpace(str))
                                return System.Drawing.Color.Transparent;
                            string hex = str.Trim().TrimStart('#');
                            if (hex.Length == 6) hex = "FF" + hex;
                            if (hex.Length != 8)
                                return System.Drawing.Color.Transparent;
                            try
                            {
                                return System.Drawing.Color.FromArgb(
                                    System.Convert.ToInt32(hex.Substring(0, 2), 16),
                                    System.Convert.ToInt32(hex.Substring(2, 2), 16),
                                    System.Convert.ToInt32(hex.Substring(4, 2), 16),
                                    System.Convert.ToInt32(hex.Substring(6, 2), 16));
                            }
                            catch
                            {
                                return System.Drawing.Color.Transparent;
                            }
                        };

                        var paintObj = cat1["paint"] as JObject ?? cat1["paint"] as JObject;
                        // Defaults apply when "paint" is missing: thickness from 10 to 80,
                        // starting at 20, in red. category_id ties the drawing to its first-level
                        // category.
                        var drawConfig = new DrawConfigInfo
                        {
                            category_id = cat1info.guid,
                            thicknessMin = 10,
                            thicknessMax = 80,
                            thicknessDefault = 20,
                            ColorDefault = System.Drawing.Color.Red
                        };

                        if (paintObj != null)
                        {
                            JToken brushSizeToken = paintObj["brushSize"];
                            if (brushSizeToken != null && int.TryParse(brushSizeToken.ToString(), out int brushSizeVal))
                            {
                                // The brush size is clamped to the range: 5 becomes 10, 120
                                // becomes 80 and 40 stays 40. A value like "20.5" fails TryParse
                                // and keeps 20.
                                drawConfig.thicknessDefault = System.Math.Max(10, System.Math.Min(80, brushSizeVal));
                            }

                            string brushColor = paintObj["brushColor"]?.ToString();
                            if (!string.IsNullOrWhiteSpace(brushColor))
                            {
                                var parsed = parseColor(brushColor);
                                // An unparsable brushColor leaves the red default in place.
                                if (parsed != System.Drawing.Color.Transparent) drawConfig.ColorDefault = parsed;
                            }

                            drawConfig.brushStyleDefault = paintObj["brushStyle"]?.ToString();

                            // Invalid palette entries are dropped. If none are valid, ColorList
                            // stays unset and the fixed palette below is used.
                            var paletteArr = paintObj["palette"] as JArray;
                            if (paletteArr != null && paletteArr.Count > 0)
                            {
                                var colorList = new System.Collections.Generic.List<System.Drawing.Color>();
                                foreach (JToken pt in paletteArr)
                                {
                                    var c = parseColor(pt != null ? pt.ToString() : null);
                                    if (c != System.Drawing.Color.Transparent) colorList.Add(c);
                                }
                                if (colorList.Count > 0) drawConfig.ColorList = colorList.ToArray();
                            }
                        }

                        // The fallback palette has eight entries, each written with six digits and
                        // so fully opaque.
                        if (drawConfig.ColorList == null || drawConfig.ColorList.Length == 0)
                        {
                            drawConfig.ColorList = new System.Drawing.Color[]
                            {
                                parseColor("FFFFFF"),
                                parseColor("000000"),
                                parseColor("D36239"),
                                parseColor("B600FF"),
                                parseColor("FF395E"),
                                parseColor("71C9CE"),
                                parseColor("22EAAA"),
                                parseColor("F3F169")
                            };
                        }
                        // The final default colour is whatever DrawConfigColorHelper returns for
                        // this palette and the chosen default. It can therefore differ from the
                        // brushColor value.
                        drawConfig.ColorDefault = DrawConfigColorHelper.ResolveDefaultForWhiteCanvas(drawConfig.ColorList, drawConfig.ColorDefault);

                        cat2info.cat_content = drawConfig;
                    }
                }
                return catlst;
            }
            catch (Exception ex)
            {
                System.Loger.error(ex);
                return catlst;
            }
        }


        /// <summary>
        /// Uploads local paint images and writes each returned URL into ImageUrl of the same info
        /// object. Entries with a null info or a blank CategoryId are skipped. Entries without an
        /// existing local file are still returned unchanged, and a failed upload keeps the previous
        /// ImageUrl.
        /// </summary>
        internal static List<ClothPaintSubmitInfo> UploadPaintSubmitInfos(IList<ClothPaintSubmitInfo> paintSubmitInfos)
        {
            var uploadedInfos = new List<ClothPaintSubmitInfo>();
            if (paintSubmitInfos == null || paintSubmitInfos.Count == 0)
                return uploadedInfos;

            foreach (var info in paintSubmitInfos)
            {
                if (info == null || string.IsNullOrWhiteSpace(info.CategoryId))
                    continue;

                if (!string.IsNullOrWhiteSpace(info.LocalImagePath) && File.Exists(info.LocalImagePath))
                {
                    string platformUrl = UploadPaintImageFile(info.CategoryId, info.LocalImagePath);
                    if (!string.IsNullOrWhiteSpace(platformUrl))
                        info.ImageUrl = platformUrl;
                }
                uploadedInfos.Add(info);
            }

            return uploadedInfos;
        }

        private static string UploadPaintImageFile(string categoryId, string localPath)
        {
            // The stored name is "PAINT-" plus the local file name. If the path has no file name
            // part, "PAINT-" plus the category ID plus ".png" is used.
            string saveImgName = "PAINT-" + Path.GetFileName(localPath);
            if (string.IsNullOrWhiteSpace(Path.GetFileName(localPath)))
                saveImgName = "PAINT-" + categoryId + ".png";

            // Passed as the PNG flag whenever the path ends in ".png", in any letter case.
            bool enpng = localPath.EndsWith(".png", StringComparison.OrdinalIgnoreCase);
            // Success needs both a true return and a non-blank URL. Otherwise the failure is
            // logged with both paths and null is returned.
            if (Loop_Upload_Helper.do_qiniu_upload(
                System.GlobalInfo.qiniu_a_key,
                System.GlobalInfo.qiniu_s_key,
                System.GlobalInfo.qiniu_bucket,
                System.GlobalInfo.qiniu_uploaddir,
                System.GlobalInfo.qiniu_url,
                localPath,
                saveImgName,
                enpng,
                false,
                1,
                1,
                100,
                out string platformUrl,
                out string localQiniuPath,
                false,
                true) && !string.IsNullOrWhiteSpace(platformUrl))
            {
                return platformUrl;
            }

            Loger.error("涂鸦图片上传七牛云失败: " + localPath + ", " + localQiniuPath);
            return null;
        }

        /// <summary>
        /// Marked obsolete in favour of UploadPaintSubmitInfos. Results are keyed by category ID,
        /// ignoring case, and failed uploads are left out. There is no file existence check here
        /// before uploading.
        /// </summary>
        [Obsolete("Use UploadPaintSubmitInfos for full paint submission data.")]
        internal static Dictionary<string, string> UploadPaintDrawImages(IDictionary<string, string> categoryIdToLocalPath)
        {
            var categoryIdToPlatUrl = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (categoryIdToLocalPath == null || categoryIdToLocalPath.Count == 0)
                return categoryIdToPlatUrl;

            foreach (var kv in categoryIdToLocalPath)
            {
                string platformUrl = UploadPaintImageFile(kv.Key, kv.Value);
                if (!string.IsNullOrWhiteSpace(platformUrl))
                    categoryIdToPlatUrl[kv.Key] = platformUrl;
            }

            return categoryIdToPlatUrl;
        }

    }

}
