/*
 * Hosts one WPF WebView2 control that shows an authorization web page over the main window and
 * blocks a worker thread until the page reports confirm or cancel. CheckWebview2ForInsertPage must
 * run first: it stores the container grid and its transforms, creates the control, and registers a
 * document-created script plus a WebMessageReceived handler. The script posts a message when an
 * element with one of the two bridge ids is clicked, HandleWebView2PostMessage turns that message
 * into SetWebUserChoice, and WaitUserConfirm polls for that choice. Showing navigates while the
 * container is offscreen, slides it to X=0 and runs composition-refresh passes. Hiding moves it
 * back offscreen, then reloads the page and captures a PNG snapshot that the next Show can fade in
 * as a mask.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace PhotoApp.功能
{
    /// <summary>
    /// All state is static, so the class drives a single WebView2 for the whole process; calling
    /// CheckWebview2ForInsertPage again replaces the stored control and transforms.
    /// </summary>
    class WebView2Helper
    {
        /// <summary>X 偏移足够大，容器整体移出可见区（快捷拍照内页「关闭」后可见）。</summary>
        private const double OffScreenX = 100000;
        /// <summary>导航完成后再截屏与上一版一致。</summary>
        private const int SnapshotPostNavDelayMs = 600;

        /// <summary>
        /// 与 HistoryWindow「拔二维码并关闭后的刷新」同类：等布局/合成队列稳定再 <see cref="WebView2.CapturePreviewAsync"/>。
        /// 否则刚 Navigate 完成就截，易得白图或半截内容。
        /// </summary>
        private const int SnapshotCapturePrepDelayMs = 100;
        /// <summary>
        /// The snapshot mask fades from opacity 0 to 1 over this time, and only when that animation
        /// completes is the live WebView2 content moved back on screen.
        /// </summary>
        private const int MaskFadeDurationMs = 820;
        /// <summary>
        /// ReloadWebViewAfterHideAsync waits this long after Hide before it checks permission and
        /// reloads the page.
        /// </summary>
        private const int ReloadAfterHideDelayMs = 500;
        /// <summary>
        /// Limit for NavigationCompleted in NavigateAuthPageForShowAsync; PrepareAndShowAuthPage
        /// waits 50000 ms in total, which leaves about 5 s for the frame script and for showing the
        /// page.
        /// </summary>
        private const int AuthPagePrepareTimeoutMs = 45000;
        /// <summary>
        /// Longest wait for NotifyUnderlyingPagePresented before the overlay is hidden anyway.
        /// </summary>
        private const int AuthTransitionHideFallbackMs = 5000;
        /// <summary>
        /// Cancel element id; it must match the IDS array inside
        /// LorrovexHostBridgeDocumentCreatedScript, and OnWebViewPostMessageParsed maps this
        /// payload to false.
        /// </summary>
        internal const string LorrovexWebHostBridgeElementId = "id-backto-lorrovex";
        /// <summary>
        /// Confirm element id; OnWebViewPostMessageParsed maps this payload to true.
        /// </summary>
        internal const string LorrovexWebHostBridgeConfirmElementId = "id-confirmto-lorrovex";
        /// <summary>
        /// Each value is awaited one after another, so the passes run at about 0, 120, 400 and 850
        /// ms after the sequence starts (0, 0+120, 120+280, 400+450).
        /// </summary>
        private static readonly int[] FirstShowCompositionRefreshDelaysMs = new[] { 0, 120, 280, 450 };
        /// <summary>
        /// Set only after AddScriptToExecuteOnDocumentCreatedAsync succeeds, so a failed
        /// registration is tried again on the next call.
        /// </summary>
        private static bool _lorrovexHostBridgeScriptRegistered;
        /// <summary>
        /// While true, IsWebViewOperationAllowed passes even when Enable_Webview2Pages is false; it
        /// is set only for the length of one blocking call or one queued Hide.
        /// </summary>
        private static bool _webViewSessionBypassEnableCheck;
        /// <summary>
        /// Guards _pendingUnderlyingPagePresented and _pendingPageCodeBeforeAuth, which are written
        /// from the caller's thread and read from NotifyUnderlyingPagePresented.
        /// </summary>
        private static readonly object AuthTransitionSync = new object();
        /// <summary>
        /// Non-null only while a deferred hide is waiting for the next page to be presented.
        /// </summary>
        private static TaskCompletionSource<string> _pendingUnderlyingPagePresented;
        private static string _pendingPageCodeBeforeAuth;

        /// <summary>
        /// Action_ShowWeb is reached only after this subscription is made.
        /// </summary>
        internal static void InitEvent()
        {
            MsgManager.AddActionToSubscriber("show-webpage", Action_ShowWeb);
        }
        /// <summary>
        /// Expects a param_info whose val_text is the URL, blocks until the user answers, then
        /// writes "confirm" or "cancel" back into apiname so the sender reads the result from the
        /// same object. An empty array or a different first argument returns without touching
        /// apiname.
        /// </summary>
        private static void Action_ShowWeb(object[] ps)
        {
            if (ps == null || ps.Length == 0)
                return;

            param_info pam = ps[0] as param_info;
            if (pam == null)
                return;
            var rs = pam.val_text;
            var is_ok = Action_ShowWebPage(rs);
            pam.apiname = is_ok ? "confirm" : "cancel";
        }

        /// <summary>
        /// True only when customer info exists, enable_webpage returns true and the print auth type
        /// is 5; any other auth type disables every guarded operation.
        /// </summary>
        internal static bool Enable_Webview2Pages
        {
            get
            {
                if (ResourceGetter.customer_info == null)
                    return false;
                var ret = ResourceGetter.customer_info.enable_webpage()
                          && AuthHelper.get_printAuthType() == 5;
                return ret;
            }
        }

        private static bool IsWebViewOperationAllowed ()
        {
            return Enable_Webview2Pages || _webViewSessionBypassEnableCheck;
        }

        /// <summary>
        /// Must be called off the UI thread, since PrepareAndShowAuthPage refuses the UI thread and
        /// WaitUserConfirm blocks. With deferHideAfterConfirm true and a confirmed answer the
        /// overlay stays up; the caller then closes it through HideAfterUnderlyingPageChanged or
        /// HideAuthOverlay, which set the bypass themselves.
        /// </summary>
        internal static bool ShowWebPageAndWaitUserConfirm(string url, bool deferHideAfterConfirm = false)
        {
            if (string.IsNullOrWhiteSpace (url))
            {
                Loger.info ("[WebView2] ShowWebPageAndWaitUserConfirm: url 为空");
                return false;
            }

            if (webview2 == null)
            {
                Loger.error ("[WebView2] ShowWebPageAndWaitUserConfirm: WebView2 未初始化");
                return false;
            }

            try
            {
                // The bypass covers the synchronous Hide that Action_ShowWebPage invokes on the
                // dispatcher; the finally clears it even if showing throws.
                _webViewSessionBypassEnableCheck = true;
                return Action_ShowWebPage (url, deferHideAfterConfirm);
            }
            finally
            {
                _webViewSessionBypassEnableCheck = false;
            }
        }

        //显示鉴权网页
        internal static void Show()
        {
            if (!IsWebViewOperationAllowed ())
                return;
            if (webview2 == null)
                return;

            // Show does not navigate: it reveals whatever the control already holds. Other
            // canvases and the common popup are hidden first, then the window is shown, the
            // container is revealed 100 ms later, and activation follows at 200 ms.
            StaticTool.begin_do_ui(() =>
            {
                try
                {
                    var mw = MainWindow.winmain;
                    
                    mw.wb_cv_test_pho.Visibility = Visibility.Hidden;
                    mw.wb_cv_test_live.Visibility = Visibility.Hidden;
                    mw.grid_pop_common.Visibility = Visibility.Hidden;

                    mw.Show();
                    
                    //等鉴权元素全部显示成功后，打开鉴权窗口
                    StaticTool.begin_do_ui(()=>
                    {
                        mw.gridroot.Visibility = Visibility.Visible;
                        // Moving the transform from OffScreenX to 0 is what puts the container on
                        // screen; gridroot visibility alone is not enough.
                        webviewContainerTrans.X = 0;
                        // The mask fade runs before the composition refresh, so a ready snapshot
                        // covers the live control while the control repaints.
                        BeginShowWithMaskFadeIfReady();
                        OnWebViewContainerShown();
                    },SnapshotCapturePrepDelayMs);
                    StaticTool.begin_do_ui(()=>
                    {
                        mw.Activate();
                    },200);
                }
                catch (Exception ex)
                {
                    Loger.error (ex);
                }
            });
        }
        /// <summary>
        /// The first call goes to Action_ShowWebPage_First and later calls go to
        /// Action_ShowWebPage_Normal; firstshow is never set back to true.
        /// </summary>
        static bool firstshow = true;
        static bool Action_ShowWebPage(string url, bool deferHideAfterConfirm = false)
        {
            if (firstshow)
            {
                firstshow = false;
                return Action_ShowWebPage_First(url, deferHideAfterConfirm);
            }
            else
            {
                return Action_ShowWebPage_Normal(url, deferHideAfterConfirm);
            }
        }

        /// <summary>
        /// The answer is cleared before the page is shown, so an earlier answer is not reused and a
        /// click made right after the page appears is kept. If preparation fails, false is recorded
        /// in LastWebPageUserConfirmed as if the user cancelled.
        /// </summary>
        static bool Action_ShowWebPage_Normal(string url, bool deferHideAfterConfirm)
        {
            WaitUserConfirm_Ready();
            if (!PrepareAndShowAuthPage(url))
            {
                SetWebUserChoice(false);
                return false;
            }

            // Blocks with no timeout until a page message sets the choice.
            var ret = WaitUserConfirm();
            // Cancel always hides; confirm hides only when deferHideAfterConfirm is false. For
            // example, confirm with defer true returns true and leaves the overlay visible.
            if (!ret || !deferHideAfterConfirm)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Hide();
                });

            }
            return ret;
        }

        /// <summary>
        /// Runs the same sequence as Action_ShowWebPage_Normal: clear the answer, prepare and show,
        /// wait, then hide unless the hide is deferred.
        /// </summary>
        static bool Action_ShowWebPage_First(string url, bool deferHideAfterConfirm)
        {
            WaitUserConfirm_Ready();
            if (!PrepareAndShowAuthPage(url))
            {
                SetWebUserChoice(false);
                return false;
            }
            //等待用户在网页内确认或取消
            var ret = WaitUserConfirm();
            if (!ret || !deferHideAfterConfirm)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Hide();//隐藏页面
                });

            }
            return ret;
        }

        /// <summary>
        /// Runs on a worker thread, queues PrepareAndShowAuthPageOnUiAsync on the dispatcher and
        /// blocks for up to 50 s. Calling it from the UI thread would block the very dispatcher
        /// that has to run the preparation, so it returns false instead.
        /// </summary>
        private static bool PrepareAndShowAuthPage(string url)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
                return false;

            if (dispatcher.CheckAccess())
            {
                Loger.error("[WebView2] 鉴权阻塞等待被错误地从 UI 线程调用，已阻止以避免界面死锁");
                return false;
            }

            try
            {
                var prepareTask = dispatcher.InvokeAsync(() => PrepareAndShowAuthPageOnUiAsync(url));
                // InvokeAsync of an async lambda yields a task of a task; Unwrap gives the inner
                // Task<bool> that finishes when navigation and showing are done.
                var inner = prepareTask.Task.Unwrap();
                // On timeout false is returned, and the task queued on the UI side is not
                // cancelled here.
                if (!inner.Wait(50000))
                {
                    Loger.info("[WebView2] 鉴权页准备总超时，未显示旧页面");
                    return false;
                }

                // GetResult rethrows the original exception rather than an AggregateException, and
                // the catch below logs it; a UriFormatException for a relative URL arrives this
                // way.
                return inner.GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                Loger.error($"[WebView2] 鉴权页准备和显示失败: {ex}");
                return false;
            }
        }

        private static async Task<bool> PrepareAndShowAuthPageOnUiAsync(string url)
        {
            if (string.IsNullOrWhiteSpace(url) || webview2 == null)
                return false;

            var targetUri = new Uri(url, UriKind.Absolute);
            // Navigation runs while the container is still offscreen, so the page is already
            // loaded when ShowPreparedAuthPage moves it to X=0.
            var prepared = await NavigateAuthPageForShowAsync(targetUri);
            Loger.info($"[WebView2] 鉴权页离屏准备完成，prepared={prepared}");
            if (!prepared)
                return false;

            MainWindow.winmain?.SyncWebOverlayToActiveHost();
            ShowPreparedAuthPage();
            return true;
        }

        /// <summary>
        /// Returns true only when navigation succeeds within 45 s and the control's Source still
        /// equals the target ignoring case. The handler removes itself, and the finally removes it
        /// again on the timeout and exception paths, which is harmless for .NET events.
        /// RunContinuationsAsynchronously keeps the awaiting code from running inside the event
        /// callback.
        /// </summary>
        private static async Task<bool> NavigateAuthPageForShowAsync(Uri targetUri)
        {
            if (webview2?.CoreWebView2 == null || targetUri == null)
                return false;

            var navigationDone = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            EventHandler<CoreWebView2NavigationCompletedEventArgs> navigationCompleted = null;
            try
            {
                navigationCompleted = (_, args) =>
                {
                    webview2.CoreWebView2.NavigationCompleted -= navigationCompleted;
                    navigationDone.TrySetResult(args.IsSuccess);
                };
                webview2.CoreWebView2.NavigationCompleted += navigationCompleted;
                webview2.Source = targetUri;

                // If the delay wins, completed is the delay task and the method returns false; a
                // navigation with IsSuccess false also gives false.
                var completed = await Task.WhenAny(navigationDone.Task, Task.Delay(AuthPagePrepareTimeoutMs));
                if (ReferenceEquals(completed, navigationDone.Task) && await navigationDone.Task)
                {
                    // The script resolves a promise after two nested requestAnimationFrame
                    // callbacks.
                    await webview2.CoreWebView2.ExecuteScriptAsync(
                        "new Promise(function(resolve){requestAnimationFrame(function(){requestAnimationFrame(function(){resolve(true);});});});");
                    return UriEqualsUri(webview2.Source, targetUri);
                }
                Loger.info("[WebView2] 鉴权页导航未成功完成，交由显示兜底处理");
                return false;
            }
            catch (Exception ex)
            {
                Loger.error("[WebView2] 鉴权页导航准备失败: " + ex);
                return false;
            }
            finally
            {
                if (navigationCompleted != null && webview2?.CoreWebView2 != null)
                    webview2.CoreWebView2.NavigationCompleted -= navigationCompleted;
            }
        }

        /// <summary>
        /// Unlike Show there is no delay and no mask fade; ResetMaskLayerUi puts the mask offscreen
        /// and the content at 0, so the freshly navigated page appears at once.
        /// </summary>
        private static void ShowPreparedAuthPage()
        {
            try
            {
                var mw = MainWindow.winmain;
                if (mw == null || webview2 == null)
                    return;

                mw.wb_cv_test_pho.Visibility = Visibility.Hidden;
                mw.wb_cv_test_live.Visibility = Visibility.Hidden;
                mw.grid_pop_common.Visibility = Visibility.Hidden;

                mw.gridroot.Visibility = Visibility.Visible;
                ResetMaskLayerUi();
                webviewContainerTrans.X = 0;

                mw.Show();
                mw.Activate();
                OnWebViewContainerShown();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Records the page code shown before authorization and starts a wait that closes the
        /// overlay once a different page reports itself, or after 5 s. A new call replaces any
        /// pending completion; the replaced one can then only end by its own timeout, which also
        /// calls HideAuthOverlay.
        /// </summary>
        internal static void HideAfterUnderlyingPageChanged(string pageCodeBeforeAuth)
        {
            TaskCompletionSource<string> completion;
            lock (AuthTransitionSync)
            {
                _pendingPageCodeBeforeAuth = StaticTool.ValStr(pageCodeBeforeAuth);
                completion = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
                _pendingUnderlyingPagePresented = completion;
            }

            _ = HideAfterUnderlyingPagePresentedAsync(completion);
        }

        /// <summary>
        /// Ignored when nothing is pending or when the page code equals the pre-authorization one,
        /// compared case-insensitively. The completion is taken and cleared under the lock, so only
        /// the first qualifying call completes it, and TrySetResult runs outside the lock.
        /// </summary>
        internal static void NotifyUnderlyingPagePresented(string pageCode)
        {
            TaskCompletionSource<string> completion = null;
            lock (AuthTransitionSync)
            {
                if (_pendingUnderlyingPagePresented != null
                    && !string.Equals(StaticTool.ValStr(pageCode), _pendingPageCodeBeforeAuth, StringComparison.OrdinalIgnoreCase))
                {
                    completion = _pendingUnderlyingPagePresented;
                    _pendingUnderlyingPagePresented = null;
                }
            }

            completion?.TrySetResult(StaticTool.ValStr(pageCode));
        }

        /// <summary>
        /// Both outcomes end in HideAuthOverlay; the difference is only what gets logged and the
        /// cleanup of the pending field.
        /// </summary>
        private static async Task HideAfterUnderlyingPagePresentedAsync(TaskCompletionSource<string> completion)
        {
            var finished = await Task.WhenAny(completion.Task, Task.Delay(AuthTransitionHideFallbackMs));
            if (ReferenceEquals(finished, completion.Task))
            {
                var pageCode = await completion.Task;
                Loger.info($"[WebView2] 鉴权成功后下一页已完成首帧呈现，关闭鉴权层。after={pageCode}");
            }
            else
            {
                lock (AuthTransitionSync)
                {
                    // Clears the pending field only if it still holds this completion, so a newer
                    // request made in the meantime is not dropped.
                    if (ReferenceEquals(_pendingUnderlyingPagePresented, completion))
                        _pendingUnderlyingPagePresented = null;
                }
                Loger.info("[WebView2] 鉴权成功后等待下一页首帧超时，执行关闭鉴权层兜底");
            }

            HideAuthOverlay();
        }

        /// <summary>
        /// Queues Hide with the bypass set, so it works even when Enable_Webview2Pages is false.
        /// Hide is async void and checks IsWebViewOperationAllowed before its first await, so
        /// clearing the bypass right after Hide returns does not stop it. The later reload checks
        /// again after 500 ms, when the bypass is already false.
        /// </summary>
        internal static void HideAuthOverlay()
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null)
                return;

            dispatcher.BeginInvoke(new Action(() =>
            {
                _webViewSessionBypassEnableCheck = true;
                try
                {
                    Hide();
                }
                finally
                {
                    _webViewSessionBypassEnableCheck = false;
                }
            }));
        }
        
        /// <summary>
        /// The immediate refresh runs on every show until warm-up finishes; the timed pass sequence
        /// starts only when none is already running. Once a full sequence completes, later shows
        /// skip both.
        /// </summary>
        private static void OnWebViewContainerShown()
        {
            if (_webViewCompositionWarmedUp)
                return;

            ForceWebView2CompositionRefresh("first-container-shown");
            if (_compositionRefreshPassesRunning)
                return;

            _compositionRefreshPassesRunning = true;
            ScheduleFirstShowCompositionRefreshPasses();
        }

        private static void ScheduleFirstShowCompositionRefreshPasses()
        {
            _ = RunFirstShowCompositionRefreshPassesAsync();
        }

        /// <summary>
        /// Delays run off the dispatcher and each refresh runs on it. An early return leaves
        /// _webViewCompositionWarmedUp false, so a later show tries the warm-up again.
        /// </summary>
        private static async Task RunFirstShowCompositionRefreshPassesAsync()
        {
            var app = Application.Current;
            if (app?.Dispatcher == null)
                return;

            foreach (var delayMs in FirstShowCompositionRefreshDelaysMs)
            {
                if (delayMs > 0)
                    await Task.Delay(delayMs);

                if (!IsWebViewOperationAllowed ()
                    || webview2 == null)
                {
                    return;
                }

                // A container whose X is more than 1 away from 0 counts as hidden, for example
                // after Hide moved it to OffScreenX, so the remaining passes are dropped.
                if (webviewContainerTrans != null
                    && Math.Abs(webviewContainerTrans.X) > 1)
                {
                    return;
                }

                await app.Dispatcher.InvokeAsync(() =>
                {
                    ForceWebView2CompositionRefresh($"first-show-pass-{delayMs}ms");
                });
            }

            Loger.info("[WebView2] 首次显示合成刷新序列已完成");
            _webViewCompositionWarmedUp = true;
            _compositionRefreshPassesRunning = false;
        }

        /// <summary>
        /// WPF HwndHost（WebView2）在 Canvas 缩放动画里容器不刷新时，内部页面可能停在旧合成帧。
        /// </summary>
        private static void ForceWebView2CompositionRefresh(string reason)
        {
            if (webview2 == null)
                return;

            try
            {
                webviewContainer?.InvalidateMeasure();
                webviewContainer?.InvalidateArrange();
                webviewContainer?.UpdateLayout();

                webview2.InvalidateMeasure();
                webview2.InvalidateArrange();
                webview2.UpdateLayout();

                // After the WPF layout passes, the native host window is repositioned, the
                // controller is told its parent moved, the height is nudged by one pixel, the main
                // window is redrawn and the controller visibility is toggled, each step pushing a
                // repaint in a different way.
                TryInvokeHwndHostUpdateWindowPos(webview2);
                TryNotifyParentWindowPositionChanged();
                NudgeWebViewHostSizeOnePixel();

                var winmain = MainWindow.winmain;
                winmain?.InvalidateVisual();
                winmain?.UpdateLayout();

                TryToggleControllerVisibilityForRepaint();

                Loger.info($"[WebView2] 强制合成刷新: {reason}");
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Calls the non-public HwndHost.UpdateWindowPos by reflection; if the method is not found,
        /// m is null and nothing happens.
        /// </summary>
        private static void TryInvokeHwndHostUpdateWindowPos(WebView2 wv)
        {
            if (wv == null)
                return;
            try
            {
                var m = typeof(System.Windows.Interop.HwndHost).GetMethod(
                    "UpdateWindowPos",
                    BindingFlags.Instance | BindingFlags.NonPublic);
                m?.Invoke(wv, null);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Tries three non-public field names in order and then a CoreWebView2Controller property;
        /// the first CoreWebView2Controller found wins, and null is returned if none matches or
        /// reflection throws.
        /// </summary>
        private static CoreWebView2Controller TryGetCoreWebView2Controller()
        {
            if (webview2 == null)
                return null;
            try
            {
                var type = webview2.GetType();
                foreach (var fieldName in new[] { "_coreWebView2Controller", "_controller", "controller" })
                {
                    var field = type.GetField(fieldName,
                        BindingFlags.Instance | BindingFlags.NonPublic);
                    if (field?.GetValue(webview2) is CoreWebView2Controller c)
                        return c;
                }

                var prop = type.GetProperty("CoreWebView2Controller",
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                return prop?.GetValue(webview2) as CoreWebView2Controller;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return null;
            }
        }

        /// <summary>
        /// 主窗体动画后通知 WebView2 重算主机窗口位置（无 WinForms 亦可调 CoreWebView2Controller 公开 API）。
        /// </summary>
        private static void TryNotifyParentWindowPositionChanged()
        {
            try
            {
                TryGetCoreWebView2Controller()?.NotifyParentWindowPositionChanged();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// 仅差 1 像素布局变化，强制宿主窗口重算合成（公开 API 下的折中方案）。
        /// </summary>
        private static void NudgeWebViewHostSizeOnePixel()
        {
            if (webview2 == null)
                return;
            try
            {
                var h = webview2.ActualHeight;
                // Heights of 2 or less are skipped so the nudged height stays positive.
                if (h <= 2)
                    return;

                // NaN Height means no local value is set, so the restore below clears the property
                // instead of writing back NaN, and the height goes back to what the layout gives.
                bool hadLocalHeight = !double.IsNaN(webview2.Height);
                var originalHeight = webview2.Height;

                // Example: with ActualHeight 600, Height becomes 599, the host window is
                // repositioned, then the old value is restored and the window is repositioned
                // again.
                webview2.Height = h - 1;
                webview2.UpdateLayout();
                TryInvokeHwndHostUpdateWindowPos(webview2);

                if (hadLocalHeight)
                    webview2.Height = originalHeight;
                else
                    webview2.ClearValue(FrameworkElement.HeightProperty);

                webview2.UpdateLayout();
                TryInvokeHwndHostUpdateWindowPos(webview2);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// 主窗体位移后控制器可见性切换，强制 WebView2 立刻重绘（公开 API，无 BeginInvokeOnUI）。
        /// </summary>
        private static void TryToggleControllerVisibilityForRepaint()
        {
            try
            {
                var controller = TryGetCoreWebView2Controller();
                if (controller == null)
                    return;
                // Setting false then true back to back asks the controller to redraw without
                // changing what is finally visible.
                controller.IsVisible = false;
                controller.IsVisible = true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Returns the PNG bytes of the current page, or null when there is no CoreWebView2 or the
        /// capture throws.
        /// </summary>
        private static async Task<byte[]> CapturePreviewBytesAsync()
        {
            if (webview2?.CoreWebView2 == null)
                return null;
            try
            {
                using (var ms = new MemoryStream())
                {
                    // Wpf：须对具体 CoreWebView2 调用，CapturePreviewAsync 为独立参数
                    await webview2.CoreWebView2.CapturePreviewAsync(CoreWebView2CapturePreviewImageFormat.Png, ms);
                    return ms.ToArray();
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return null;
            }
        }

        private static void BeginShowWithMaskFadeIfReady()
        {
            if (webview2ContentTrans == null
                || webview2MaskTrans == null
                || webview2_img == null)
            {
                webview2ContentTrans.X = 0;
                return;
            }

            // Without a ready snapshot, the live content is shown at once and the mask is parked
            // offscreen, fully transparent and hidden.
            if (!_snapshotReady || webview2_img.Source == null)
            {
                webview2ContentTrans.X = 0;
                webview2MaskTrans.X = OffScreenX;
                // Removing the running animation first is required; otherwise the animated value
                // would override the local Opacity assignment.
                webview2_img.BeginAnimation(UIElement.OpacityProperty, null);
                webview2_img.Opacity = 0;
                webview2_img.Visibility = Visibility.Hidden;
                return;
            }

            // With a snapshot, the live control is moved offscreen while the image fades in over
            // it, so the control can repaint unseen.
            webview2ContentTrans.X = OffScreenX;
            webview2MaskTrans.X = 0;
            webview2_img.Opacity = 0;
            webview2_img.Visibility = Visibility.Visible;

            var fade = new DoubleAnimation(0, 1, TimeSpan.FromMilliseconds(MaskFadeDurationMs))
            {
                EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
            };
            // When the fade completes the roles swap back: live content returns to 0 and the mask
            // is cleared and parked offscreen.
            fade.Completed += (_, __) =>
            {
                webview2ContentTrans.X = 0;
                webview2_img.BeginAnimation(UIElement.OpacityProperty, null);
                webview2_img.Opacity = 0;
                webview2_img.Visibility = Visibility.Hidden;
                webview2MaskTrans.X = OffScreenX;
            };
            webview2_img.BeginAnimation(UIElement.OpacityProperty, fade);
        }

        //=============================================== 鉴权页面相关

        internal static void SetUrl(string url)
        {
            if (!IsWebViewOperationAllowed ())
                return;
            if (webview2 == null)
                return;
            if (string.IsNullOrWhiteSpace(url))
                return;
            // The Uri is built before the async call, so a relative or malformed string throws to
            // the caller of SetUrl.
            var targetUri = new Uri(url, UriKind.Absolute);
            
            //若要显示页面=> 鉴权网页URL不能为空
            //若无url => 内容不显示，保持上次网页的快照来避免花屏
            PreloadSnapshotForUrlAsync(targetUri);
        }

        /// <summary>
        /// 隐藏容器 + WebView2 快照遮罩，供鉴权完成/关闭等路径调用。
        /// </summary>
        internal static async void Hide()
        {
            // The permission check runs before the first await, which lets HideAuthOverlay reset
            // the bypass right after this method returns.
            if (!IsWebViewOperationAllowed ())
                return;
            if (webview2 == null)
                return;
            // Clearing this lets the next OnWebViewContainerShown start a new refresh sequence; a
            // sequence still running stops by itself once it sees the container offscreen.
            _compositionRefreshPassesRunning = false;

            await StaticTool.begin_do_ui(async () =>
            {
                try
                {
                    var winmain = MainWindow.winmain;
                    //正式隐藏鉴权容器
                    winmain.gridroot.Visibility = Visibility.Hidden;
                    // The container is hidden and moved offscreen first, and the main window
                    // itself is hidden 100 ms later.
                    webviewContainerTrans.X = OffScreenX;

                    //隐藏遮罩层
                    ResetMaskLayerUi();

                    await StaticTool.begin_do_ui(() =>
                    {
                        winmain.Visibility = Visibility.Hidden;
                        winmain.RestoreUnderlyingWindowAfterWebOverlay();
                    },SnapshotCapturePrepDelayMs);//0.1秒
                
                }
                catch (Exception ex1)
                {
                    Loger.error(ex1);
                }
            });
            // Runs after the hide sequence above has been awaited, so the reload happens only once
            // the overlay is gone.
            ScheduleReloadWebViewAfterHide();
        }

        /// <summary>
        /// 关闭走 opacity 淡出时：DWM 仍会挂载 HwndHost 表面，若此时再 <see cref="WebView2.Reload"/> 会二次 Navigate(ErrCode 12002) 且可能导致进程崩溃。
        /// 淡出结束后再刷新，仅更新快照位图，避免清空当前绘制的 WebView。
        /// </summary>
        private static void ScheduleReloadWebViewAfterHide()
        {
            _ = ReloadWebViewAfterHideAsync();
        }

        /// <summary>
        /// After 500 ms the snapshot cache is cleared and the page reloaded; once the reload
        /// succeeds and 600 ms pass, a new snapshot of the current Source is captured. The handler
        /// ignores failed navigations, so a failed reload ends only through the 45 s timeout and
        /// leaves no snapshot.
        /// </summary>
        private static async Task ReloadWebViewAfterHideAsync()
        {
            try
            {
                await Task.Delay(ReloadAfterHideDelayMs);

                if (!IsWebViewOperationAllowed())
                    return;

                var app = Application.Current;
                if (app?.Dispatcher == null)
                    return;

                var navDone = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
                EventHandler<CoreWebView2NavigationCompletedEventArgs> reloadNavHandler = null;

                await app.Dispatcher.InvokeAsync(() =>
                {
                    try
                    {
                        if (webview2?.CoreWebView2 == null)
                        {
                            navDone.TrySetResult(false);
                            return;
                        }

                        // With no Source there is nothing to reload; the cache is still cleared so
                        // the next Show does not reuse an old image.
                        if (webview2.Source == null)
                        {
                            InvalidateWebViewSnapshotCache();
                            navDone.TrySetResult(false);
                            return;
                        }

                        InvalidateWebViewSnapshotCache();

                        // Assigned inside the dispatcher call but declared outside, so the timeout
                        // path below can detach the same delegate.
                        reloadNavHandler = (sender, args) =>
                        {
                            if (!args.IsSuccess)
                                return;
                            webview2.CoreWebView2.NavigationCompleted -= reloadNavHandler;
                            navDone.TrySetResult(true);
                        };
                        webview2.CoreWebView2.NavigationCompleted += reloadNavHandler;
                        webview2.Reload();
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                        navDone.TrySetResult(false);
                    }
                });

                var completed = await Task.WhenAny(navDone.Task, Task.Delay(TimeSpan.FromSeconds(45)));
                if (!ReferenceEquals(completed, navDone.Task))
                {
                    // 与 PreloadSnapshotForUrlAsync 一致：超时后摘事件回调，避免导航后期仍触发
                    await app.Dispatcher.InvokeAsync(() =>
                    {
                        try
                        {
                            if (webview2?.CoreWebView2 != null && reloadNavHandler != null)
                                webview2.CoreWebView2.NavigationCompleted -= reloadNavHandler;
                        }
                        catch (Exception ex)
                        {
                            Loger.error(ex);
                        }
                    });
                    Loger.info("[WebView2] 关闭后 Reload 等待导航超时，未更新快照");
                    return;
                }

                // False when there was no CoreWebView2, no Source, or an exception while starting
                // the reload.
                if (!await navDone.Task)
                    return;

                await Task.Delay(SnapshotPostNavDelayMs);

                Uri captureUri = null;
                // Source is a WPF dependency property, so it is read on the dispatcher.
                await app.Dispatcher.InvokeAsync(() =>
                {
                    captureUri = webview2?.Source;
                });

                if (captureUri == null)
                    return;

                await CaptureSnapshotAsync(captureUri);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// 丢弃上一页快照，避免再显示 Show 时遮罩/淡入短暂露出旧网页截图。
        /// </summary>
        private static void InvalidateWebViewSnapshotCache()
        {
            // With _snapshotReady false, BeginShowWithMaskFadeIfReady shows live content directly.
            _snapshotReady = false;
            _lastCapturedUri = null;
            if (webview2_img != null)
                webview2_img.Source = null;
        }

        /// <summary>
        /// Set by CheckWebview2ForInsertPage; its layout is invalidated during composition refresh.
        /// </summary>
        static System.Windows.Controls.Grid webviewContainer = null;//显示webview的容器
        /// <summary>
        /// X is 0 when shown and OffScreenX when hidden; RunFirstShowCompositionRefreshPassesAsync
        /// treats an X more than 1 away from 0 as hidden.
        /// </summary>
        static System.Windows.Media.TranslateTransform webviewContainerTrans = null;//显示webview的容器，（在show/hide时，改变容器的X/点位）这种遮挡法：1.避免了窗口间显示效果的不连贯，2.避免了窗口显示高宽比改变后，显示的效果闪动

        /// <summary>
        /// Content at 0 with the mask at OffScreenX shows the live page; during a fade the two
        /// values are swapped.
        /// </summary>
        static System.Windows.Media.TranslateTransform webview2ContentTrans = null;//WebView2 真容器偏移
        static System.Windows.Media.TranslateTransform webview2MaskTrans = null;//快照遮罩偏移

        /// <summary>
        /// Null until CheckWebview2ForInsertPage runs, and most methods return early while it is
        /// null.
        /// </summary>
        internal static WebView2 webview2 = null;//显示网页的控件
        static System.Windows.Controls.Image webview2_img = null;//显示清除前的webview快照 //用于避免显示webview页面时，清除当前webview界面的操作看到显示。

        //=============================================== 网页回写

        static bool? web_user_confirm_done = null;

        /// <summary>
        /// 最近一次鉴权网页等待结果：由页面回调写入，在 UI 线程读取（避免后台线程读取组件状态）。
        /// </summary>
        internal static bool LastWebPageUserConfirmed { get; private set; }

        /// <summary>
        /// Runs in every new document. It listens for click, pointerup and touchend in capture
        /// phase on the document and also binds directly to elements with either id, searching open
        /// shadow roots up to depth 10. It posts channel, action and payload objects, with a 400 ms
        /// throttle per id, so one tap that fires several events sends one message. It rescans at
        /// start, on DOMContentLoaded, after DOM mutations debounced by 50 ms, and every 500 ms for
        /// 120 ticks (60 s); the '_j_' marker property prevents binding the same element twice.
        /// </summary>
        private static readonly string LorrovexHostBridgeDocumentCreatedScript =
            "(function(){" +
            "var IDS=['id-backto-lorrovex','id-confirmto-lorrovex'],T={};" +
            "function send(id){var n=Date.now();if(n-(T[id]||0)<400)return;T[id]=n;" +
            "try{if(window.chrome&&window.chrome.webview){window.chrome.webview.postMessage({channel:'lorrovex',action:'host_bridge_click',payload:id});}}catch(e){}}" +
            "function hit(e){var t=e.target;if(!t)return null;" +
            "for(var k=0;k<IDS.length;k++){var ID=IDS[k];" +
            "if(typeof t.closest==='function'){var a=t.closest('#'+ID);if(a)return ID;}" +
            "var p=e.composedPath?e.composedPath():null;" +
            "if(p){for(var i=0;i<p.length;i++){var o=p[i];if(o&&o.nodeType===1&&o.id===ID)return ID;}}" +
            "}" +
            "return null;}" +
            "function onDoc(e){var id=hit(e);if(id)send(id);}" +
            "document.addEventListener('click',onDoc,true);" +
            "document.addEventListener('pointerup',onDoc,{capture:true,passive:true});" +
            "document.addEventListener('touchend',onDoc,{capture:true,passive:true});" +
            "function dh(id){return function(){send(id);};}" +
            "function findDeep(R,d,id){if(!R||d>10)return null;try{var x=R.getElementById?R.getElementById(id):null;if(x)return x;}catch(z){}" +
            "var L=R.querySelectorAll?R.querySelectorAll('*'):[];" +
            "for(var i=0;i<L.length;i++){var n=L[i],sr=n.shadowRoot;if(sr){var f=findDeep(sr,d+1,id);if(f)return f;}}return null;}" +
            "function findEl(id){return document.getElementById(id)||findDeep(document,0,id);}" +
            "function bindEl(el,id){if(!el||el['_j_'+id])return;el['_j_'+id]=1;var h=dh(id);" +
            "el.addEventListener('click',h,true);el.addEventListener('pointerup',h,{capture:true,passive:true});}" +
            "function scan(){for(var j=0;j<IDS.length;j++){bindEl(findEl(IDS[j]),IDS[j]);}}" +
            "scan();" +
            "if(document.readyState==='loading'){document.addEventListener('DOMContentLoaded',scan);}" +
            "var rt=document.documentElement;" +
            "if(rt&&window.MutationObserver){" +
            "var sch=null;" +
            "function sc(){if(sch)return;sch=setTimeout(function(){sch=null;scan();},50);}" +
            "var mo=new MutationObserver(function(){sc();});" +
            "mo.observe(rt,{childList:true,subtree:true,attributes:true,attributeFilter:['id','class']});}" +
            "var c=0,iv=setInterval(function(){scan();c++;if(c>=120)clearInterval(iv);},500);" +
            "})();";

        /// <summary>由页面确认/取消按钮调用，写入布尔结果供 <see cref="WaitUserConfirm"/> 及 <see cref="ShowWebPageAndWaitUserConfirm"/>.</summary>
        private static void SetWebUserChoice(bool confirmed)
        {
            // Writing the nullable ends the WaitUserConfirm loop; LastWebPageUserConfirmed keeps
            // the value after WaitUserConfirm_Ready clears the nullable again.
            web_user_confirm_done = confirmed;
            LastWebPageUserConfirmed = confirmed;
        }

        /// <summary>
        /// Count 1 of 1 makes preloads run one at a time, so two quick SetUrl calls navigate one
        /// after the other.
        /// </summary>
        private static readonly SemaphoreSlim SnapshotPreloadLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Together with _snapshotReady and the image Source, lets PreloadSnapshotForUrlAsync skip
        /// a URL that is already captured.
        /// </summary>
        private static Uri _lastCapturedUri;
        private static bool _snapshotReady;
        /// <summary>
        /// Set once the full first-show refresh sequence completes, and never cleared.
        /// </summary>
        private static bool _webViewCompositionWarmedUp;
        private static bool _compositionRefreshPassesRunning;

        //================================================
        private static bool _webMessageHooked;

        /// <summary>
        /// Requires a grid whose child 0 is a Grid host and child 1 is the snapshot Image. The
        /// fields are stored before those casts are checked, so a failed cast leaves the transforms
        /// set but creates no control. Being async void, callers cannot wait for it, and
        /// CoreWebView2 stays null until EnsureCoreWebView2Async finishes; methods that check it
        /// return early until then.
        /// </summary>
        internal static async void CheckWebview2ForInsertPage(Grid grid, TranslateTransform outerTrans, TranslateTransform contentTrans, TranslateTransform maskTrans)
        {
            if (!Enable_Webview2Pages)
                return;

            // 确保页面已经设置容器
            if (grid.Children.Count < 2)//确保页面上有2个子控件
                return;

            webviewContainer = grid;
            webviewContainerTrans = outerTrans;
            webview2ContentTrans = contentTrans;
            webview2MaskTrans = maskTrans;
            // Child order matters: the host must come first and the snapshot image second.
            var webview2_host = grid.Children[0] as Grid; //webview2容器（除此控件外的控件都不能遮挡它）
            webview2_img = grid.Children[1] as Image; // 显示 webview 界面的快照
            if (webview2_host == null || webview2_img == null)
                return;

            webview2 = new WebView2();
            webview2_host.Children.Add(webview2); //添加webview显示控件

            try
            {
                // Any exception in this block is logged with the missing-runtime message, whatever
                // its real cause.
                await webview2.EnsureCoreWebView2Async();

                // 设置控件背景为透明，避免 WebView2 显示白色背景
                webview2.DefaultBackgroundColor = System.Drawing.Color.Transparent;

                // 禁用状态栏
                webview2.CoreWebView2.Settings.IsStatusBarEnabled = false;
                // 开启右键菜单
                webview2.CoreWebView2.Settings.AreDefaultContextMenusEnabled = true;

                // HTML 内按钮 → 宿主（JS：window.chrome.webview.postMessage({ channel: 'lorrovex', action: 'host_bridge_click', payload: 'id-backto-lorrovex' })）
                webview2.CoreWebView2.Settings.IsWebMessageEnabled = true;
                // The message handler is attached before the script is registered, so the first
                // message a page posts is not missed; the script applies to documents created
                // after registration.
                AttachWebMessageReceiverIfNeeded();
                await RegisterLorrovexHostBridgeScriptOnceAsync();
            }
            catch (Exception ex)
            {
                Loger.error("未检测到 WebView2 Runtime。\n请先安装 Microsoft Edge WebView2 Runtime。\n\n" + ex.Message);
            }
        }

        /// <summary>
        /// Registers LorrovexHostBridgeDocumentCreatedScript only once per process; on failure it
        /// only logs, so button clicks in pages then post nothing.
        /// </summary>
        private static async Task RegisterLorrovexHostBridgeScriptOnceAsync()
        {
            if (_lorrovexHostBridgeScriptRegistered || webview2?.CoreWebView2 == null)
                return;
            try
            {
                await webview2.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(LorrovexHostBridgeDocumentCreatedScript);
                _lorrovexHostBridgeScriptRegistered = true;
                Loger.info("[WebView2] 已注册宿主桥接脚本 document-created，固定元素 id=id-backto-lorrovex（取消）, id-confirmto-lorrovex（确认）");
            }
            catch (Exception ex)
            {
                Loger.error("[WebView2] 注册宿主桥接脚本失败: " + ex);
            }
        }

        #region 界面显示之前的 清理 与 快照加载

        /// <summary>
        /// Puts the mask layer into its idle state without clearing the image Source; only
        /// InvalidateWebViewSnapshotCache drops the snapshot.
        /// </summary>
        private static void ResetMaskLayerUi()
        {
            try
            {
                if (webview2_img != null)
                {
                    //停止动画
                    webview2_img.BeginAnimation(UIElement.OpacityProperty, null);
                    webview2_img.Opacity = 0;
                    webview2_img.Visibility = Visibility.Hidden;
                }

                if (webview2MaskTrans != null)
                    webview2MaskTrans.X = OffScreenX;

                if (webview2ContentTrans != null)
                    webview2ContentTrans.X = 0;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Navigates the control to the URL and captures a snapshot once loading is done. Setting
        /// _snapshotReady false before navigating makes any Show in the meantime skip the mask. The
        /// handler ignores failed navigations; after a 45 s timeout it is detached and the capture
        /// still runs after the post-navigation delay. The finally releases the lock on every path,
        /// including the early returns.
        /// </summary>
        private static async Task PreloadSnapshotForUrlAsync(Uri targetUri)
        {
            //使用锁，加载前先等着
            await SnapshotPreloadLock.WaitAsync();
            try
            {
                if (webview2?.CoreWebView2 == null)
                    return;

                // Example: a URL differing only in letter case from the last captured one counts
                // as the same page and is skipped.
                if (UriEqualsUri(_lastCapturedUri, targetUri) && _snapshotReady && webview2_img?.Source != null)
                    return;

                // 先锁定新地址下的等待态（避免上一页旧截图短暂露出）
                _snapshotReady = false;
                var navigationDone = new TaskCompletionSource<bool>();

                EventHandler<CoreWebView2NavigationCompletedEventArgs> navigationCompleted = null;
                navigationCompleted = (_, args) =>
                {
                    if (!args.IsSuccess)
                        return;
                    webview2.CoreWebView2.NavigationCompleted -= navigationCompleted;
                    navigationDone.TrySetResult(true);
                };
                webview2.CoreWebView2.NavigationCompleted += navigationCompleted;
                webview2.Source = targetUri;

                var navTask = navigationDone.Task;
                var completed = await Task.WhenAny(navTask, Task.Delay(TimeSpan.FromSeconds(45)));
                if (!ReferenceEquals(completed, navTask))
                {
                    webview2.CoreWebView2.NavigationCompleted -= navigationCompleted;
                }
                else
                {
                    await navTask;
                }

                await Task.Delay(SnapshotPostNavDelayMs);

                await CaptureSnapshotAsync(targetUri);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                _snapshotReady = false;
            }
            finally
            {
                SnapshotPreloadLock.Release();
            }
        }


        /// <summary>
        /// Yielding to the dispatcher at Loaded priority lets pending layout and render work
        /// finish, then 100 ms pass before the capture. An empty or failed capture clears
        /// _snapshotReady and leaves the old image Source in place.
        /// </summary>
        private static async Task CaptureSnapshotAsync(Uri forUri)
        {
            //快照截图片
            try
            {
                if (webview2?.CoreWebView2 == null)
                    return;

                // 与历史记录「拔二维码并关闭」后的快照流程一致：须在 UI 线程落稳后再截，否则可能得到白图/半帧。
                var app = Application.Current;
                if (app?.Dispatcher != null)
                {
                    await app.Dispatcher.InvokeAsync(() => { },
                        System.Windows.Threading.DispatcherPriority.Loaded);
                }

                await Task.Delay(SnapshotCapturePrepDelayMs);

                byte[] pngBytes = await CapturePreviewBytesAsync();
                if (pngBytes == null || pngBytes.Length == 0)
                {
                    _snapshotReady = false;
                    return;
                }

                BitmapSource bitmap;
                using (var stream = new MemoryStream(pngBytes))
                {
                    var bi = new BitmapImage();
                    bi.BeginInit();
                    // OnLoad reads all bytes during EndInit, so the stream can be disposed right
                    // after, and Freeze lets the bitmap be handed to the dispatcher from whichever
                    // thread decoded it.
                    bi.CacheOption = BitmapCacheOption.OnLoad;
                    bi.StreamSource = stream;
                    bi.EndInit();
                    bi.Freeze();
                    bitmap = bi;
                }

                if (app?.Dispatcher != null)
                {
                    // Source, _lastCapturedUri and _snapshotReady are set together on the
                    // dispatcher, so BeginShowWithMaskFadeIfReady never sees a ready flag without
                    // an image.
                    await app.Dispatcher.InvokeAsync(() =>
                    {
                        if (webview2_img != null)
                            webview2_img.Source = bitmap;
                        _lastCapturedUri = forUri;
                        _snapshotReady = true;
                    });
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                _snapshotReady = false;
            }
        }

        /// <summary>
        /// A null on either side gives false, so a cleared _lastCapturedUri never matches any
        /// target.
        /// </summary>
        private static bool UriEqualsUri(Uri a, Uri b)
        {
            if (a is null || b is null)
                return false;
            return string.Equals(a.AbsoluteUri, b.AbsoluteUri, StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region 网页恢复 用户 确认信息

        private static void AttachWebMessageReceiverIfNeeded()
        {
            if (_webMessageHooked || webview2?.CoreWebView2 == null)
                return;
            // The flag is set before subscribing, so the handler is attached once even if this is
            // called again.
            _webMessageHooked = true;
            webview2.CoreWebView2.Settings.IsWebMessageEnabled = true;
            webview2.CoreWebView2.WebMessageReceived += Webview2_WebMessageReceived;
        }

        private static void Webview2_WebMessageReceived(object sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            try
            {
                var json = e.WebMessageAsJson;
                if (string.IsNullOrWhiteSpace(json))
                    return;

                var app = Application.Current;
                if (app?.Dispatcher != null)
                {
                    // Handled asynchronously on the dispatcher so the WebView2 event returns
                    // promptly. This is also why WaitUserConfirm must not block the UI thread: the
                    // queued handler would never run.
                    _ = app.Dispatcher.BeginInvoke(new Action(() => HandleWebView2PostMessage(json)));
                }
                else
                {
                    HandleWebView2PostMessage(json);
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// 解析 HTML 调用 <c>window.chrome.webview.postMessage</c> 的 JSON 字符串。
        /// 宿主按钮约定（与 <see cref="LorrovexHostBridgeDocumentCreatedScript"/> 一致）：
        /// <list type="bullet">
        /// <item><description><c>channel</c> = <c>lorrovex</c></description></item>
        /// <item><description><c>action</c> = <c>host_bridge_click</c></description></item>
        /// <item><description><c>payload</c> = <c>id-confirmto-lorrovex</c> 或 <c>id-backto-lorrovex</c></description></item>
        /// </list>
        /// 兼容早期页面：<c>action</c> = <c>button_click</c> 视为确认。
        /// </summary>
        internal static void HandleWebView2PostMessage(string webMessageAsJson)
        {
            // Three outcomes: a JSON string literal is unescaped and only logged; an object with
            // at least one of channel, action or payload is dispatched; anything else is logged
            // raw. Example: postMessage("hi") arrives as "\"hi\"" and logs hi without setting a
            // choice.
            if (string.IsNullOrWhiteSpace(webMessageAsJson))
                return;

            try
            {
                if (webMessageAsJson.Length >= 2
                    && webMessageAsJson[0] == '"'
                    && webMessageAsJson[webMessageAsJson.Length - 1] == '"')
                {
                    var inner = webMessageAsJson.Substring(1, webMessageAsJson.Length - 2);
                    var unescaped = System.Text.RegularExpressions.Regex.Unescape(inner);
                    Loger.info("[WebView2 postMessage 字符串] " + unescaped);
                    return;
                }

                using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(webMessageAsJson)))
                {
                    // The member names in WebViewPostMessageDto decide which JSON keys are read;
                    // other keys are ignored.
                    var ser = new DataContractJsonSerializer(typeof(WebViewPostMessageDto));
                    if (ser.ReadObject(ms) is WebViewPostMessageDto dto
                        && (dto.Channel != null || dto.Action != null || dto.Payload != null))
                    {
                        Loger.info($"[WebView2 postMessage] channel={dto.Channel} action={dto.Action} payload={dto.Payload}");
                        OnWebViewPostMessageParsed(dto, webMessageAsJson);
                        return;
                    }
                }

                Loger.info("[WebView2 postMessage 原始] " + webMessageAsJson);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                Loger.info($"[WebView2 postMessage 解析失败] raw={webMessageAsJson}");
            }
        }

        /// <summary>
        /// The DataMember names are lowercase to match the keys the bridge script posts.
        /// </summary>
        [DataContract]
        private sealed class WebViewPostMessageDto
        {
            [DataMember(Name = "channel")]
            public string Channel { get; set; }

            [DataMember(Name = "action")]
            public string Action { get; set; }

            [DataMember(Name = "payload")]
            public string Payload { get; set; }
        }

        /// <summary>
        /// Action button_click confirms whatever the channel is; host_bridge_click confirms or
        /// cancels only on channel lorrovex and a known payload. An unknown payload or any other
        /// action is only logged, and WaitUserConfirm keeps waiting. All comparisons ignore case.
        /// </summary>
        private static void OnWebViewPostMessageParsed(WebViewPostMessageDto dto, string rawJson)
        {
            if (dto == null)
                return;

            var actionLc = dto.Action ?? string.Empty;

            if (string.Equals(actionLc, "button_click", StringComparison.OrdinalIgnoreCase))
            {
                Loger.info("[WebView2] button_click（兼容旧页，视为确认）: " + (dto.Payload ?? string.Empty));
                SetWebUserChoice(true);
            }
            else if (string.Equals(actionLc, "host_bridge_click", StringComparison.OrdinalIgnoreCase)
                     && string.Equals(dto.Channel, "lorrovex", StringComparison.OrdinalIgnoreCase))
            {
                var pid = dto.Payload ?? string.Empty;
                if (string.Equals(pid, LorrovexWebHostBridgeConfirmElementId, StringComparison.OrdinalIgnoreCase))
                {
                    Loger.info("[WebView2] host_bridge_click 确认: " + pid);
                    SetWebUserChoice(true);
                }
                else if (string.Equals(pid, LorrovexWebHostBridgeElementId, StringComparison.OrdinalIgnoreCase))
                {
                    Loger.info("[WebView2] host_bridge_click 取消: " + pid);
                    SetWebUserChoice(false);
                }
                else
                {
                    Loger.info("[WebView2] host_bridge_click 未知 payload: " + pid);
                }
            }
        }

        /// <summary>
        /// Polls every 20 ms with no timeout. The loop ends only after SetWebUserChoice runs, which
        /// happens on the dispatcher, so this must run on a worker thread.
        /// </summary>
        internal static bool WaitUserConfirm()
        {
            while (web_user_confirm_done is null)
            {
                Thread.Sleep(20);
            }
            return web_user_confirm_done.Value;
        }

        /// <summary>
        /// Must run before the page is shown; otherwise an earlier answer would end the next wait
        /// at once.
        /// </summary>
        internal static void WaitUserConfirm_Ready()
        {
            web_user_confirm_done = null;
        }
        #endregion
    }
}
