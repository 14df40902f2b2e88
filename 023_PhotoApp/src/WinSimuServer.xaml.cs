/*
 * A floating simulation window whose buttons drive the running app from the side. They write flags
 * into shared static state such as GlobalInfo, Loger, SimulateHelper and GlobalInfo.key_val_dict,
 * publish simulated payment, AIGC, error and photo events, and open inspection windows. The
 * constructor pins the window to the right edge and keeps re-asserting Topmost for about ten
 * seconds. The Loaded handler starts an endless polling loop that mirrors the current photo index.
 * Two overlay buttons place a fixed 1080x1920 test surface over the UWP host window, and
 * RemoveSimuClothV2Overlay clears whatever tagged overlay was there before. Button_Click_29
 * captures a UWP element by UI code, and CaptureAndBlurUwpElement_Fast renders, optionally
 * shrinks, blurs and JPEG-encodes it.
 */
using Lib.Model;
using Lib.Trans;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PhotoApp.Enums;
using PhotoApp.Modules;
using PhotoApp.Pages;
using PhotoApp.Tool;
using PhotoApp.UC;
using PhotoApp.V3_X64_Uwp;
using PhotoApp.V3_X64_Uwp.ModelsServer;
using Shazzam.Shaders;
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Net.Mime;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Xml.Linq;

namespace PhotoApp
{
    /// <summary>
    /// WinSimuServer.xaml 的交互逻辑
    /// </summary>
    public partial class WinSimuServer : Window
    {
        /// <summary>
        /// Tag set on every overlay Viewbox added by the two overlay buttons.
        /// RemoveSimuClothV2Overlay removes children by matching this exact string, so either
        /// button replaces any overlay that either of them added earlier.
        /// </summary>
        private const string SimuClothV2OverlayTag = "simu-cloth-v2-debug";

        /// <summary>
        /// Cloth-choose page created by the latest Button_Click_37. It is kept so that its media
        /// can be started after a delay and stopped when the overlay is replaced;
        /// RemoveSimuClothV2Overlay resets it to null.
        /// </summary>
        private Lib.MultiInput.ClothChoose.UC_ClothChoose_PageMul _simuClothPageMul;
        /// <summary>
        /// Raster-brush control created by the latest Button_Click_372. It is read by the reset
        /// button and disposed by Button_Click_7 before the window closes; both calls are
        /// null-conditional, so they do nothing until an overlay has been created.
        /// </summary>
        private Lib.MultiInput.ClothChoose.Verify.UC_RasterBrushVerify_Uwp _rasterBrushVerify;

        /// <summary>
        /// Win32 SetParent import, which moves a window handle under a new parent window.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);
        public WinSimuServer()
        {
            InitializeComponent();
            // Topmost is set here and again by the loop below, so the window stays above the
            // full-screen app windows.
            this.Topmost = true;
            // Aligns the window's right edge with the right edge of App.curr_scrren.
            this.Left = App.curr_scrren.Right - this.Width;
            // Centres the window vertically on y = 540; for example, a Height of 600 gives a Top
            // of 240.
            this.Top = 540.0 - this.Height / 2.0;

            // The background thread sleeps one second per pass and re-applies Topmost through
            // begin_do_ui, because WPF window properties must be changed on the UI thread. The
            // count runs 1..10 for ten passes and returns at 11, so Topmost is re-asserted for
            // about ten seconds.
            StaticTool.do_thread_action(() =>
            {
                int count = 0;
                while (true)
                {
                    count++;
                    if (count > 10)
                    {
                        return;
                    }
                    System.Threading.Thread.Sleep(1000);
                    StaticTool.begin_do_ui(this, () =>
                    {
                        this.Topmost = true;
                    });
                }
            });

            // Polling is deferred to Loaded so that tbtimer exists before the loop first writes to
            // it.
            this.Loaded += WinSimuServer_Loaded;
        }

        private void Button_Click_RasterVerifyReset(object sender, RoutedEventArgs e)
        {
            // Does nothing until Button_Click_372 has created the raster-brush overlay.
            _rasterBrushVerify?.ResetAll();
        }


        private void WinSimuServer_Loaded(object sender, RoutedEventArgs e)
        {
            // This loop has no exit condition; it polls every 30 ms for as long as the thread
            // runs.
            StaticTool.do_thread_action(this, () =>
            {
                while (true)
                {

                    System.Threading.Thread.Sleep(30);
                    try
                    {
                        // Dispatcher.Invoke is synchronous, so each pass waits for the UI update
                        // to finish. The inner catch hides formatting errors, and the outer catch
                        // hides Invoke failures, so neither one ends the loop.
                        this.Dispatcher.Invoke(() =>
                        {
                            try
                            {
                                {
                                    tbtimer.Text = GlobalInfo.curr_pho_idx.ValStr();
                                }
                            }
                            catch (Exception ex)
                            {

                            }
                        });
                    }
                    catch (Exception ex)
                    {

                    }
                }
            });
        }

        /// <summary>
        /// Publishes the style-payment-success message with an empty payload and does not wait for
        /// subscribers; Button_Click_4 sends the same message after pushing a real payment request.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            MsgManager.PublishMsgToSubscriber_NoWait("pay-sltstyles-success", "");
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Sets PlatHelper.simu_valid to true.
            PlatHelper.simu_valid = true;
        }

        /// <summary>
        /// Simulates an AIGC server response and feeds it straight into
        /// ServerVersionHelper.do_ext_aigc_server_success, so the result handling runs without a
        /// real server call. Any exception along the way is swallowed.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {

            try
            {
                // Needs at least one queued gc task; with a null or empty list nothing happens.
                if (ServerVersionHelper.curr_gctasks_to_api == null || ServerVersionHelper.curr_gctasks_to_api.Count == 0)
                {
                    return;
                }
                var aiStyle = FileNameHelper.GetFmtName(@"{key:curr-ai-style-param-name}");

                var curr_sub_style = GlobalInfo.curr_print_style_lst[""].FirstOrDefault(style => style.aistyle_id == aiStyle);


                var idx = 0;
                // Indexing imgUrl[0] throws if the first task has no image URLs, and the catch
                // below then ends the handler silently. The value is overwritten twice just after,
                // so the GIF URL is the one that gets used.
                var imgUrl = ServerVersionHelper.curr_gctasks_to_api.First().imgUrl[0];

                imgUrl = "https://photo-cdn.example/AI/sample_init.jpg";
                imgUrl = "https://photo-cdn.example/logimg/sample.gif";

                var info = GlobalInfo.Instance;
                {
                    // Targets the most recent context still in the AigcDoing state, in the
                    // dictionary's enumeration order. If none is in that state, it falls back to
                    // GlobalInfo.Instance.
                    info = GlobalInfo.mergename_global_dict.Values.LastOrDefault(inst => inst.ContextProcessState == ContextProcessState.AigcDoing);
                    if (info == null)
                    {
                        info = GlobalInfo.Instance;
                    }
                }
                // The first queue entry is split on '_'. Parts 1 and 2 become LstIdx and EleIdx;
                // for example, "g_3_7" gives LstIdx 3 and EleIdx 7. An empty queue, or fewer than
                // three parts, throws and is swallowed.
                var lst = info.gc_task_ele_queue_dict.First().Split('_');

                // The result carries one image with Audit = 1 and IsSimulate = true.
                GcResult result = new GcResult()
                { Images = new List<GcResultItem>() { new GcResultItem() { Audit = 1, ImageUrl = imgUrl } }, ImgUrl = imgUrl, LstIdx = lst[1].ValInt(), EleIdx = lst[2].ValInt(), IsSimulate = true };

                var eventInfo = new do_event_info();
                eventInfo.do_event = eventtype.event_ext;
                eventInfo.event_ext_name = "aigc-server-success";
                // Three payload items are passed: the result, a flag that is true when the clicked
                // button's caption contains 成功 ("success"), and the context. This lets buttons
                // with different captions share one handler to simulate success or failure.
                eventInfo.subscriber_data = new object[] { result, (sender as Button).Content.ValStr().Contains("成功"), info };

                ServerVersionHelper.do_ext_aigc_server_success(eventInfo, info);
            }
            catch (Exception ex)
            {
                ;
            }
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            // Publishes asynchronously a common event that asks the app to update its resources
            // from the platform.
            MsgManager.PublishMsgAsyn(PubMsgType.DoEventCommon, new do_event_info() { do_event = eventtype.event_ext, event_ext_name = "update_resource_from_plat" });
        }

        private void Label_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the window be dragged by its label.
            DragMove();
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            // The query transaction number is the MD5 of a fresh GUID. The name is "T" plus a GUID
            // with its hyphens removed, 33 characters in all.
            string trans_no_query = (FileNameHelper.ToMd5(Guid.NewGuid().ToString()));

            string pay_trans_no_ex = null;
            PayInfo paytransinfo = null;
            string picBase64Str;
            string qrStr;
            string name = "T" + Guid.NewGuid().ToString().Replace("-", String.Empty);
            // Pushes a style-selection payment of 1900 with a description listing two standard
            // packages. Every out value is discarded, and the success message below is published
            // whatever this call returned.
            PlatHelper.DevicePayPush(FileNameHelper.GetFmtName("{mergename}", inst: GlobalInfo.Instance), GlobalInfo.curr_group_uid, DevicePayType.SltStyle, trans_no_query, name, 1900, "标准套餐1，标准套餐2", out pay_trans_no_ex, out paytransinfo, out picBase64Str, out qrStr);

            MsgManager.PublishMsgToSubscriber_NoWait("pay-sltstyles-success", "");
        }

        private void Button_Click_5(object sender, RoutedEventArgs e)
        {

        }

        private void Button_Click_22(object sender, RoutedEventArgs e)
        {

        }

        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            // Publishes a UI error log message reading 请求合成失败 ("synthesis request failed").
            MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, "请求合成失败");
        }

        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            // Disposes the raster brush before closing, because the overlay control lives in the
            // UWP window and outlasts this one.
            _rasterBrushVerify?.DisposeBrush();
            Close();
        }

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Copies the checkbox state into GlobalInfo.sim_live; an indeterminate state (null)
            // counts as false.
            StaticTool.do_ui(this, () =>
            {
                GlobalInfo.sim_live = (sender as CheckBox).IsChecked.GetValueOrDefault();
            }, 50);
        }

        private void CheckBox_Click_1(object sender, RoutedEventArgs e)
        {
            StaticTool.do_ui(this, () =>
            {
                // Same pattern as above, for GlobalInfo.add_time_live.
                GlobalInfo.add_time_live = (sender as CheckBox).IsChecked.GetValueOrDefault();
            }, 50);
        }

        private void Button_Click_61(object sender, RoutedEventArgs e)
        {
            // Queues an AIGC background task.
            BackgroundTaskManager.AddTaskToQueue_Aigc();
        }

        private void Button_Click_8(object sender, RoutedEventArgs e)
        {
            // Turns logging off; Button_Click_82 turns it back on.
            Loger.enable = false;
        }

        private void Button_Click_82(object sender, RoutedEventArgs e)
        {
            Loger.enable = true;
        }

        private void Button_Click_9(object sender, RoutedEventArgs e)
        {
            // Enters design mode. It sets the dev-mode flag and a fresh user solution with an
            // empty modification list, deep-copies the default solution so that edits do not touch
            // GlobalInfo.DefaultSolution, and then opens the designer.
            GlobalInfo.key_val_dict["is-dev-mode-design"] = "true";

            GlobalInfo.UserDesignSolu = new Lib.Model.USoluInfo();
            GlobalInfo.UserDesignSolu.modify_lst = new Dictionary<string, DateTime>();

            DesignHelper.SoluItem = GlobalInfo.DefaultSolution.solu.DeepCopy();

            // Every uiitem_base found in the copied solution is indexed by id. If two items share
            // an id, the later one wins.
            var items = StaticTool.SearchObjectsWithAttribute<uiitem_base>(DesignHelper.SoluItem);
            DesignHelper.AllItemsInitDict = new Dictionary<string, uiitem_base>();
            foreach (var item in items)
            {
                DesignHelper.AllItemsInitDict[item.id] = item;
            }

            WinDesignItem.Design(null, 0);
        }

        private void Button_Click_10(object sender, RoutedEventArgs e)
        {

        }

        private void Button_Click_11(object sender, RoutedEventArgs e)
        {
            try
            {
                // Looks up the element registered under "real_1_next" and makes its inner UWP
                // content visible. A missing key, or a container whose content is not a
                // FrameworkElement, throws and is swallowed.
                var p = UI_INST_Uwp.uielement_uiitem_uicode_item["real_1_next"].First();
                var ele = UI_INST_Uwp.uielement_uiitem_uicode_fe["real_1_next"].First();
                var real = (ele as IViewContainer).ContentEle as Windows.UI.Xaml.FrameworkElement;
                real.Visibility = Windows.UI.Xaml.Visibility.Visible;
            }
            catch (Exception ex)
            {

            }
        }

        private void Button_Click_12(object sender, RoutedEventArgs e)
        {
            // Turns on the simulated live stream, the simulated-photo log and the "sim_live" entry
            // in Loger.lns_all; Button_Click_122 turns all three off.
            GlobalInfo.sim_live = true;
            Loger.log_sim_pho = true;
            Loger.lns_all.Add("sim_live");
        }

        private void Button_Click_122(object sender, RoutedEventArgs e)
        {
            GlobalInfo.sim_live = false;
            Loger.log_sim_pho = false;
            Loger.lns_all.Remove("sim_live");
        }

        private void Button_Click_13(object sender, RoutedEventArgs e)
        {
            try
            {
                // Serializes the first authorized solution to JSON and writes it to a fixed file
                // path. If there is no solution, First throws and the catch hides it.
                var s = ImgHelper.ToJsonStr(GlobalInfo.Instance.AuthDeviceInfo_Init._SolusAllAuth.First().solu);
                System.IO.File.WriteAllText(@"d:\1.txt", s);
                MessageBoxExt.ShowAutoClose("done");
            }
            catch (Exception ex)
            {

            }
        }

        private void Button_Click_14(object sender, RoutedEventArgs e)
        {
            try
            {
                // Opens a control-tree window for the first element registered under the typed UI
                // code. An unknown code throws KeyNotFoundException, which is swallowed.
                var uicode = tbDebugUIcode.Text;
                var ele = UI_INST_Uwp.uielement_uiitem_uicode_fe[uicode].First();
                var win = new PhotoApp.Pages.WinUwpDevTree();
                win.RefreshControlTree(ele);
                win.Show();
            }
            catch (Exception ex)
            {

            }
        }

        private void Button_Click_15(object sender, RoutedEventArgs e)
        {
            var win = new PhotoApp.Pages.WinUwpDataTree();
            win.Show();
        }

        private void Button_Click_16(object sender, RoutedEventArgs e)
        {
            // The count callback is marshalled to the UI thread through Dispatcher.Invoke before
            // it touches tb_recordcount.
            AutoActionHelper.StartCorrect((countnew) =>
            {
                Dispatcher.Invoke(() =>
                {
                    tb_recordcount.Text = countnew.ToString();
                });
            });
        }

        private void Button_Click_17(object sender, RoutedEventArgs e)
        {
            AutoActionHelper.StopCorrect();
        }

        private void Button_Click_18(object sender, RoutedEventArgs e)
        {
            AutoActionHelper.StartAutoAction();
        }

        private void Button_Click_19(object sender, RoutedEventArgs e)
        {
            AutoActionHelper.StopAutoAction();
        }

        private void Button_Click_20(object sender, RoutedEventArgs e)
        {
            var w = new Win_TaskWatch();
            w.Show();
        }

        private void Button_Click_21(object sender, RoutedEventArgs e)
        {
            // Copies the two text boxes into the simulated upload delay bounds; the values are
            // stored as parsed, with no ordering check.
            var from = tb_sim_up_ms_from.Text.ValInt();
            var to = tb_sim_up_ms_to.Text.ValInt();
            SimulateHelper.Simulate_Delay_Up_Min = from;
            SimulateHelper.Simulate_Delay_Up_Max = to;
        }

        private void Button_Click_24(object sender, RoutedEventArgs e)
        {
            // Same pattern as Button_Click_21, for the download delay bounds.
            var from = tb_sim_dn_ms_from.Text.ValInt();
            var to = tb_sim_dn_ms_to.Text.ValInt();
            SimulateHelper.Simulate_Delay_Dn_Min = from;
            SimulateHelper.Simulate_Delay_Dn_Max = to;
        }

        private void Button_Click_23(object sender, RoutedEventArgs e)
        {
            // Drops any earlier timer-delay-scale line first, so lns_all holds at most one. For
            // example, the text 1.5 leaves a single "timer-delay-scale:1.5" entry.
            Loger.lns_all = Loger.lns_all.Where(line => !line.Contains("timer-delay-scale:")).ToList();
            Loger.lns_all.Add("timer-delay-scale:" + tb_sim_delay_scal.Text.ValFlt());
        }

        private void Button_Click_25(object sender, RoutedEventArgs e)
        {
            // Sets the flag that disables log upload.
            GlobalInfo.key_val_dict["disable-log-upload"] = "true";
        }

        private void Button_Click_26(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Returns the display scale factor for the window.
        /// </summary>
        private double GetDpiScale(Window win)
        {
            try
            {
                PresentationSource source = PresentationSource.FromVisual(win);
                if (source != null && source.CompositionTarget != null)
                {
                    // M11 is the horizontal device scale; at 144 DPI it is 1.5.
                    Matrix m = source.CompositionTarget.TransformToDevice;
                    return m.M11;
                }
                else
                {
                    // With no presentation source yet, it reads the desktop DPI through GDI
                    // instead; 120 DPI gives 120 / 96 = 1.25. Any exception returns 1.0, meaning
                    // no scaling.
                    using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                    {
                        return g.DpiX / 96.0;
                    }
                }
            }
            catch
            {
                return 1.0;
            }
        }

        private void Button_Click_27(object sender, RoutedEventArgs e)
        {
            try
            {
                // Estimates the memory size of all per-merge contexts and shows it in a readable
                // format.
                var s = MemoryManageHelper.GetObjectMemorySize(GlobalInfo.mergename_global_dict);

                var formatted = MemoryManageHelper.FormatMemorySize(s);

                MessageBox.Show(formatted.ToString());
            }
            catch (Exception ex)
            {

            }
        }

        private void Button_Click_28(object sender, RoutedEventArgs e)
        {
            try
            {
                // 上报一条模拟的错误消息
                PhotoApp.ModelsServer.Step_Watch._add_error_record_common(@"测试错误上报功能 - 这是一条模拟的测试消息，用于验证日志上报组件是否工作正常。错误时间：" + DateTime.Now.ToString(@"yyyy-MM-dd HH:mm:ss"), V3_X64_Uwp.ModelsServer.ApiModels.ErrorSeverity.Warning, true);

                // 显示成功提示
                MessageBoxExt.ShowAutoClose(@"模拟错误已上报，请检查日志系统", 2000);
            }
            catch (Exception ex)
            {
                // A failed report is both logged and shown, unlike most handlers here, which
                // swallow their errors.
                Loger.error(@"模拟错误上报失败：" + ex.Message);
                MessageBoxExt.Show(@"模拟错误上报失败：" + ex.Message);
            }
        }
        /// <summary>
        /// This async void handler catches everything inside its try, so exceptions from the await
        /// do not escape to the dispatcher.
        /// </summary>
        private async void Button_Click_29(object sender, RoutedEventArgs e)
        {
            try
            {
                // 获取 UICode
                string uicode = tbDebugUIcode.Text;

                // The UI code must be non-blank and registered; otherwise the user is told why,
                // and nothing is captured.
                if (string.IsNullOrWhiteSpace(uicode))
                {
                    MessageBoxExt.Show("请先输入 UICode");
                    return;
                }

                if (!UI_INST_Uwp.uielement_uiitem_uicode_fe.ContainsKey(uicode))
                {
                    MessageBoxExt.Show("未找到指定的 UICode: " + uicode);
                    return;
                }

                // 获取元素
                var targetElement = UI_INST_Uwp.uielement_uiitem_uicode_fe[uicode].First();

                // 异步截图并应用高斯模糊（快速版本：RenderTargetBitmap + 缩放）
                byte[] blurredImageBytes = await CaptureAndBlurUwpElement_Fast(targetElement, blurRadius: 2, scaleDownWidth: 0);

                if (blurredImageBytes != null && blurredImageBytes.Length > 0)
                {
                    // 保存为文件到指定路径
                    string savePath = @"d:\uwp_blur_capture.jpg";
                    // The write is done under GlobalInfo.FileOperateCommonLock, so it cannot
                    // overlap other file writes that take the same lock.
                    lock (GlobalInfo.FileOperateCommonLock)
                    {
                        System.IO.File.WriteAllBytes(savePath, blurredImageBytes);
                    }

                    // 显示成功提示
                    MessageBoxExt.ShowAutoClose($"截图并应用高斯模糊成功！\n已保存到：{savePath}\n图片大小：{blurredImageBytes.Length} 字节", 3000);
                }
                else
                {
                    MessageBoxExt.Show("截图失败");
                }
            }
            catch (Exception ex)
            {
                Loger.error("Button_Click_29 截图失败" + ex?.ToString());
                MessageBoxExt.Show("截图失败：" + ex.Message);
            }
        }

        /// <summary>
        /// 快速捕获并应用高斯模糊效果（使用 RenderTargetBitmap + 缩放优化）
        /// </summary>
        /// <param name="element">要捕获的 UWP 元素</param>
        /// <param name="blurRadius">高斯模糊半径（建议 1-3，数值越小越快）</param>
        /// <param name="scaleDownWidth">缩放目标宽度（设为 0 表示不缩放，建议 320-640）</param>
        /// <returns>应用模糊效果后的 JPEG 图片数据</returns>
        private async Task<byte[]> CaptureAndBlurUwpElement_Fast(Windows.UI.Xaml.FrameworkElement element, int blurRadius = 2, int scaleDownWidth = 0)
        {
            try
            {
                // Returns null, rather than throwing, on a null element or any failure;
                // Button_Click_29 treats null as a failed capture.
                if (element == null)
                {
                    Loger.error("CaptureAndBlurUwpElement_Fast: element is null");
                    return null;
                }

                // 1. 使用 RenderTargetBitmap 捕获 UWP 元素
                var renderTargetBitmap = new Windows.UI.Xaml.Media.Imaging.RenderTargetBitmap();
                // RenderAsync must finish before the pixels and PixelWidth/PixelHeight are read.
                // The pixels come back as BGRA8, which matches the four-channel Mat built below.
                await renderTargetBitmap.RenderAsync(element);

                // 2. 获取像素数据
                Windows.Storage.Streams.IBuffer pixelBuffer = await renderTargetBitmap.GetPixelsAsync();
                // ToArray copies the WinRT buffer into a managed array that the worker task can
                // use.
                byte[] pixels = pixelBuffer.ToArray();

                // These are rendered pixel sizes, which can differ from the element's layout size
                // when the display is scaled.
                int width = renderTargetBitmap.PixelWidth;
                int height = renderTargetBitmap.PixelHeight;

                // 3. 使用 OpenCvSharp 直接处理像素数据（零磁盘 IO，非常快）
                byte[] blurredBytes = await Task.Run(() =>
                {
                    // The OpenCV work runs on the thread pool so that the UI thread is not blocked
                    // while it blurs and encodes.
                    try
                    {
                        // 直接从像素数组创建 Mat（BGRA 格式）
                        using (var mat = OpenCvSharp.Mat.FromPixelData(height, width, OpenCvSharp.MatType.CV_8UC4, pixels))
                        {
                            // 处理流程：先缩放后模糊（比先模糊后缩放更快）
                            OpenCvSharp.Mat workingMat = mat;

                            // 第一步：缩放（如果需要）- 单独的 Mat 对象
                            if (scaleDownWidth > 0 && scaleDownWidth < width)
                            {
                                // It only shrinks, never enlarges, and it keeps the aspect ratio.
                                // For example, a 1080x1920 capture with scaleDownWidth 540 gives a
                                // ratio of 0.5 and a height of 960, truncated toward zero.
                                double scaleRatio = (double)scaleDownWidth / width;
                                int newHeight = (int)(height * scaleRatio);

                                var scaledMat = new OpenCvSharp.Mat();
                                OpenCvSharp.Cv2.Resize(mat, scaledMat,
                                    new OpenCvSharp.Size(scaleDownWidth, newHeight),
                                    0, 0, OpenCvSharp.InterpolationFlags.Linear);

                                // From here on workingMat points either at the original Mat or at
                                // the scaled copy; the comparison below uses this to decide what
                                // to dispose.
                                workingMat = scaledMat;
                                width = scaleDownWidth;
                                height = newHeight;
                            }

                            // 第二步：高斯模糊 - 输出到单独的 Mat 对象
                            using (var blurredMat = new OpenCvSharp.Mat())
                            {
                                if (blurRadius > 0)
                                {
                                    // A kernel of 2r+1 is always odd, as GaussianBlur requires; r
                                    // = 2 gives 5x5. A sigma of 0 lets OpenCV derive sigma from
                                    // the kernel size, and Reflect101 mirrors edge pixels.
                                    int kernelSize = blurRadius * 2 + 1;
                                    OpenCvSharp.Cv2.GaussianBlur(workingMat, blurredMat,
                                        new OpenCvSharp.Size(kernelSize, kernelSize), 0, 0,
                                        OpenCvSharp.BorderTypes.Reflect101);
                                }
                                else
                                {
                                    // A radius of zero or less passes the image through unblurred,
                                    // so only scaling and encoding apply.
                                    workingMat.CopyTo(blurredMat);
                                }

                                // 第三步：编码为 JPEG
                                OpenCvSharp.Cv2.ImEncode(".jpg", blurredMat, out byte[] jpegBytes);

                                // 释放中间Mat对象（如果有缩放）
                                if (workingMat != mat) workingMat.Dispose();

                                return jpegBytes;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors inside the worker are logged and turned into null; the outer
                        // catch covers failures in rendering and pixel reading.
                        Loger.error("OpenCV 处理失败：" + ex?.ToString());
                        return null;
                    }
                });

                return blurredBytes;
            }
            catch (Exception ex)
            {
                Loger.error("CaptureAndBlurUwpElement_Fast 失败" + ex?.ToString());
                return null;
            }
        }

        private void Button_Click_291(object sender, RoutedEventArgs e)
        {
            // Simulates a passed authorization by marking the current group as allowed to print
            // and setting the flag that reports success.
            AuthApiHelper.groupid_canprint_dict[GlobalInfo.Instance.curr_group_uid] = true;
            GlobalInfo.key_val_dict["simulate-auth-check-success"] = "1";
        }

        private void Button_Click_30(object sender, RoutedEventArgs e)
        {
            // Fails the last context in the dictionary's enumeration order, using the reason 模拟错误
            // ("simulated error"). It only does so when at least one context exists.
            if (GlobalInfo.mergename_global_dict != null && GlobalInfo.mergename_global_dict.Any())
            {
                ModelsServer.Step_Watch.Failed__Group_Common(FileNameHelper.GetFmtName("{mergename}", inst: GlobalInfo.mergename_global_dict.Values.Last()), "模拟错误");
            }
            else
            {
                MessageBox.Show("没有检测到任何的处理中任务");
            }
        }

        private void Button_Click_31(object sender, RoutedEventArgs e)
        {
            // Only the boolean result is shown; the message returned from the face service is
            // ignored.
            var success = AuthFaceHelper.clear_face_db(out string msg);

            MessageBox.Show(success.ToString());
        }

        private void Button_Click_32(object sender, RoutedEventArgs e)
        {
            // Same pattern as Button_Click_31: only the boolean result of reading the face
            // threshold is shown.
            var success = AuthFaceHelper.get_face_thereshold(out string msg);
            MessageBox.Show(success.ToString());
        }

        private void Button_Click_33(object sender, RoutedEventArgs e)
        {
            // The threshold text is passed as typed, and only the boolean result is shown.
            var success = AuthFaceHelper.set_face_thereshold(tb_face_threshhold.Text, out string msg);
            MessageBox.Show(success.ToString());
        }

        private void RadioButton_Click(object sender, RoutedEventArgs e)
        {
            // An empty enableold.txt file under api\vmerge acts as a switch; this radio button
            // creates it, and RadioButton_Click_1 deletes it. FileNameHelper.CheckDir is called
            // with the file path before the file is written.
            string file = AppDomain.CurrentDomain.BaseDirectory + @"api\vmerge\enableold.txt";
            FileNameHelper.CheckDir(file);
            System.IO.File.WriteAllText(file, string.Empty);
        }

        private void RadioButton_Click_1(object sender, RoutedEventArgs e)
        {
            string file = AppDomain.CurrentDomain.BaseDirectory + @"api\vmerge\enableold.txt";
            // Deletes the file only if it exists, so clicking twice does no harm.
            if (System.IO.File.Exists(file))
            {
                System.IO.File.Delete(file);
            }
        }

        private void Button_Click_34(object sender, RoutedEventArgs e)
        {
            // Feeds a randomly simulated photo through the same receive path that a device trigger
            // uses.
            PhoTriggerByDevice.simulate_receive_one_pho(PhoTriggerByDevice.simulate_random_pho());
        }

        private void Button_Click_35(object sender, RoutedEventArgs e)
        {
        }

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the window be dragged from its background grid.
            DragMove();
        }

        private void Button_Click_36(object sender, RoutedEventArgs e)
        {
            {
                GlobalInfo.key_val_dict["page-timeout-simulate"] = "true";
                // The timeout value is stored as the text of its parsed integer, so it goes
                // through ValInt before being saved as a string.
                GlobalInfo.key_val_dict["page-timeout-simulate-value"] = tb_pagetimeout.Text.ValInt().ToString();
            }
        }

        private void Button_Click_37(object sender, RoutedEventArgs e)
        {
            // Needs the UWP host window's container; if the window is not ready, it logs and does
            // nothing.
            Windows.UI.Xaml.Controls.Grid gridContainer = UI_INST_Uwp.curr_win_uwp?.gridContainer;
            if (gridContainer == null)
            {
                Loger.error(@"Button_Click_37: UWP 窗口未就绪");
                return;
            }

            // The UWP elements are built and added inside begin_do_ui on the container, so the
            // work runs on that element's UI context.
            StaticTool.begin_do_ui(gridContainer, () =>
            {
                try
                {
                    // Clears any earlier tagged overlay and stops its media first, so that only
                    // one overlay is present at a time.
                    RemoveSimuClothV2Overlay(gridContainer);

                    var grid = new Windows.UI.Xaml.Controls.Grid()
                    {
                        Width = 1080,
                        Height = 1920,
                        Background = new Windows.UI.Xaml.Media.SolidColorBrush(Windows.UI.Colors.Gray)
                    };

                    // The page fills the width, is 1630 tall and sits 290 from the top; 290 + 1630
                    // = 1920, so it ends exactly at the grid's bottom edge.
                    var uc = new Lib.MultiInput.ClothChoose.UC_ClothChoose_PageMul(UC.UC_ChooseCloth_UwpV2.simulate_data())
                    {
                        HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Stretch,
                        VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Top,
                        Height = 1630,
                        Margin = new Windows.UI.Xaml.Thickness(0, 290, 0, 0)
                    };

                    grid.Children.Add(uc);
                    _simuClothPageMul = uc;

                    // The Viewbox with Uniform stretch scales the fixed 1080x1920 design to fit
                    // the container while keeping its aspect ratio.
                    var containingGrid = new Windows.UI.Xaml.Controls.Viewbox()
                    {
                        Tag = SimuClothV2OverlayTag,
                        HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Stretch,
                        VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Stretch,
                        Stretch = Windows.UI.Xaml.Media.Stretch.Uniform,
                        Child = grid
                    };

                    gridContainer.Children.Add(containingGrid);

                    StaticTool.begin_do_ui(uc, () =>
                    {
                        // Reads the field rather than uc, so if the overlay has been replaced
                        // during the delay, this acts on the current page or on none.
                        _simuClothPageMul?.StartMedia();
                    }, 500);

                    // Brings the UWP window up if it is not active, so that the overlay can be
                    // seen.
                    if (!UI_INST_Uwp.curr_win_uwp.IsActive)
                    {
                        UI_INST_Uwp.curr_win_uwp.Show();
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            });
        }

        private void RemoveSimuClothV2Overlay(Windows.UI.Xaml.Controls.Grid gridContainer)
        {
            // Stops media before the reference is dropped; once the field is null, the page can no
            // longer be reached from here.
            _simuClothPageMul?.StopMedia();
            _simuClothPageMul = null;

            // Walks backwards so that RemoveAt does not shift children that are still to be
            // visited. Only Viewboxes whose tag equals the overlay string are removed; other
            // children stay.
            for (int i = gridContainer.Children.Count - 1; i >= 0; i--)
            {
                if (gridContainer.Children[i] is Windows.UI.Xaml.Controls.Viewbox viewbox
                    && SimuClothV2OverlayTag.Equals(viewbox.Tag as string))
                {
                    gridContainer.Children.RemoveAt(i);
                }
            }
        }

        private void Button_Click_38(object sender, RoutedEventArgs e)
        {
            // Raises an add_page event with fixed event and parameter ids that targets the
            // "page-pay" page.
            UI_INST.do_events(new do_event_info() { id = "6086c18d-8f9b-4988-985f-2a6000f26cec", do_event = eventtype.add_page, do_event_param = new param_info() { id = "c498aabd-22d3-4c11-95f7-164eec714a2c", target_uicode = "page-pay" } });
        }

        /// <summary>
        /// Works like Button_Click_37 but hosts the raster-brush control, and it starts no media.
        /// It also calls RemoveSimuClothV2Overlay first, so it replaces a cloth-choose overlay as
        /// well.
        /// </summary>
        private void Button_Click_372(object sender, RoutedEventArgs e)
        {
            Windows.UI.Xaml.Controls.Grid gridContainer = UI_INST_Uwp.curr_win_uwp?.gridContainer;
            if (gridContainer == null)
            {
                Loger.error(@"Button_Click_37: UWP 窗口未就绪");
                return;
            }

            StaticTool.begin_do_ui(gridContainer, () =>
            {
                try
                {
                    RemoveSimuClothV2Overlay(gridContainer);

                    var grid = new Windows.UI.Xaml.Controls.Grid()
                    {
                        Width = 1080,
                        Height = 1920,
                        Background = new Windows.UI.Xaml.Media.SolidColorBrush(Windows.UI.Colors.Gray)
                    };

                    var uc = new Lib.MultiInput.ClothChoose.Verify.UC_RasterBrushVerify_Uwp

                    {

                        HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Stretch,
                        VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Top,
                        Height = 1630,
                        Margin = new Windows.UI.Xaml.Thickness(0, 290, 0, 0)
                    };

                    grid.Children.Add(uc);
                    // Stored so that the reset and close buttons can reach this control later.
                    _rasterBrushVerify = uc;

                    var containingGrid = new Windows.UI.Xaml.Controls.Viewbox()
                    {
                        Tag = SimuClothV2OverlayTag,
                        HorizontalAlignment = Windows.UI.Xaml.HorizontalAlignment.Stretch,
                        VerticalAlignment = Windows.UI.Xaml.VerticalAlignment.Stretch,
                        Stretch = Windows.UI.Xaml.Media.Stretch.Uniform,
                        Child = grid
                    };

                    gridContainer.Children.Add(containingGrid);

                    if (!UI_INST_Uwp.curr_win_uwp.IsActive)
                    {
                        UI_INST_Uwp.curr_win_uwp.Show();
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            });
        }
    }
}
