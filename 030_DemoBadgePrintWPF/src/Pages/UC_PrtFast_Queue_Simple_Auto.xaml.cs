/*
 * Shows the print-task queue of the shared QueuePrintHelper_Auto service in a DataGrid, together
 * with the current print item, a summary of printer settings and a template image. It lets the
 * user add image files as tasks, cancel, reprint, force direct composition, mark a task completed,
 * clear the queue and preview images. The helper's four callbacks are attached in the constructor
 * and on Loaded, and detached on Unloaded. Each callback, and the refresh callback given to each
 * task, returns early while curr_enable is false; set_enable switches that flag. UI changes from
 * callbacks go through Dispatcher.Invoke, because the constructor and a cancel step run work on
 * thread-pool threads.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using RecChip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Demo.BadgePrint.WPF.Tool;

namespace Demo.BadgePrint.WPF.Pages
{
    /// <summary>
    /// UC_PrtFast_Queue_Simple_Auto.xaml 的交互逻辑
    /// </summary>
    public partial class UC_PrtFast_Queue_Simple_Auto : Grid
    {
        /// <summary>
        /// Taken from QueuePrintHelper_Auto.instance in the constructor and read again when files
        /// are added. It may be null, in which case curr_import_prt_lst also yields null.
        /// </summary>
        private QueuePrintHelper_Auto QueuePrintHelper = null;
        /// <summary>
        /// Keeps each helper callback attached at most once, even though Loaded can fire more than
        /// once for the same control.
        /// </summary>
        private bool _eventsSubscribed = false;
        /// <summary>
        /// Cleared after the first non-null print item is shown, so only that first update scrolls
        /// the grid to the item.
        /// </summary>
        private bool first_show_print_item = true;
        internal bool PrtSettingChanged = false;
        /// <summary>
        /// When false, Loaded, the helper callbacks, Refresh_Queue_View and the settings refresh
        /// all do nothing. It does not detach any callback.
        /// </summary>
        private bool curr_enable = true;
        
        public UC_PrtFast_Queue_Simple_Auto()
        {
            // trans() runs after InitializeComponent because the named elements must already exist
            // before their texts are translated.
            this.InitializeComponent();
            this.trans();
            // The static instance always points at the most recently constructed control.
            instance = this;

            // 初始化提示背景为不可见，用于首次动画
            this.borderSaveNotification.Height = 0;

            // 添加页面加载事件处理
            this.Loaded += UC_PrtFast_Queue_Loaded;
            // Unloaded detaches the helper callbacks and Loaded attaches them again, so a control
            // that is removed and shown again still receives updates.
            this.Unloaded += UC_PrtFast_Queue_Unloaded;

            // 先从QueuePrintHelper获取实例
            QueuePrintHelper = QueuePrintHelper_Auto.instance;
            
            // 订阅QueuePrintHelper事件
            SubscribeQueuePrintHelperEvents();

            // 初始化队列数据（在事件订阅后）
            dg_queue.ItemsSource = null; // 默认先清空, 后面再绑定数据

            // With no helper the grid stays unbound, and no background refresh is started.
            if (QueuePrintHelper != null)
            {
                // The grid is bound to the helper's own List<T>. Because a List<T> raises no
                // change notifications, later additions only appear when ItemsSource is reset, as
                // Refresh_Data_Source does.
                dg_queue.ItemsSource = QueuePrintHelper.curr_import_prt_lst;
                if (QueuePrintHelper.curr_import_prt_lst != null)
                {
                    foreach (var item in QueuePrintHelper.curr_import_prt_lst)
                    {
                        // This is a plain delegate assignment, so it replaces any callback a task
                        // already had. Tasks added later get the same assignment in
                        // Button_Click_7.
                        item.PropertyChangedChanged = Refresh_Queue_View;
                    }
                }

                // The current print item is shown after a one-second wait on a thread-pool thread.
                // This works because update_print_item_state marshals its UI work through
                // Dispatcher.Invoke.
                System.Threading.Tasks.Task.Run(new Action(() =>
                {
                    System.Threading.Thread.Sleep(1000);
                    update_print_item_state(QueuePrintHelper.curr_print_item);
                }));
            }
        }
        
        // 订阅QueuePrintHelper事件
        private void SubscribeQueuePrintHelperEvents()
        {
            // Returns early when there is no helper or the callbacks are already attached.
            if (QueuePrintHelper == null || _eventsSubscribed) return;
            
            // 先取消可能存在的订阅
            QueuePrintHelper.ActionWhenMsgError -= QueuePrintHelper_ActionWhenMsgError;
            // Removing a handler that is not attached has no effect, so doing the removal before
            // the additions keeps each handler attached at most once, even if the flag is out of
            // step.
            QueuePrintHelper.ActionWhenMsgInfo -= QueuePrintHelper_ActionWhenMsgInfo;
            QueuePrintHelper.ActionWhenStateChange -= QueuePrintHelper_ActionWhenStateChange;
            QueuePrintHelper.ActionWhenPrintItemChange -= QueuePrintHelper_ActionWhenPrintItemChange;
            
            // 重新订阅事件
            QueuePrintHelper.ActionWhenMsgError += QueuePrintHelper_ActionWhenMsgError;
            QueuePrintHelper.ActionWhenMsgInfo += QueuePrintHelper_ActionWhenMsgInfo;
            QueuePrintHelper.ActionWhenStateChange += QueuePrintHelper_ActionWhenStateChange;
            QueuePrintHelper.ActionWhenPrintItemChange += QueuePrintHelper_ActionWhenPrintItemChange;
            
            // Set only after all four callbacks are attached; UnsubscribeQueuePrintHelperEvents
            // relies on it.
            _eventsSubscribed = true;
        }
        
        // 取消订阅QueuePrintHelper事件
        private void UnsubscribeQueuePrintHelperEvents()
        {
            // This mirrors the guard in SubscribeQueuePrintHelperEvents: with no helper or nothing
            // attached, there is nothing to remove.
            if (QueuePrintHelper == null || !_eventsSubscribed) return;
            
            QueuePrintHelper.ActionWhenMsgError -= QueuePrintHelper_ActionWhenMsgError;
            QueuePrintHelper.ActionWhenMsgInfo -= QueuePrintHelper_ActionWhenMsgInfo;
            QueuePrintHelper.ActionWhenStateChange -= QueuePrintHelper_ActionWhenStateChange;
            QueuePrintHelper.ActionWhenPrintItemChange -= QueuePrintHelper_ActionWhenPrintItemChange;
            
            _eventsSubscribed = false;
        }

        // 页面加载完成事件处理
        private void UC_PrtFast_Queue_Loaded(object sender, RoutedEventArgs e)
        {
            // 如果不是当前激活页面则不处理
            if (!curr_enable) return;

            // 确保事件已订阅
            SubscribeQueuePrintHelperEvents();
            
            // 刷新所有相关数据
            UC_PrtFast_SelectImg_Loaded();
            
            // 检查UV功能是否启用
            var settingsManager = AppSettingsManager.Instance;
            // The settings are read again on every Loaded, so a change to EnableUV takes effect
            // the next time the page is loaded.
            var s = settingsManager.GetMainWindowSettings();
            if (!s.EnableUV)
            {
                // UV功能已禁用，显示遮罩并禁用交互
                bdUvDisabledOverlay.Visibility = Visibility.Visible;
                // The content is dimmed to 40% and stops receiving mouse input while the overlay
                // is visible. The else branch restores both.
                bdMainContent.Opacity = 0.4; // 半透明效果
                bdMainContent.IsHitTestVisible = false; // 禁用交互
            }
            else
            {
                // UV功能已启用，隐藏遮罩并启用交互
                bdUvDisabledOverlay.Visibility = Visibility.Collapsed;
                bdMainContent.Opacity = 1.0; // 完全不透明
                bdMainContent.IsHitTestVisible = true; // 启用交互
            }
        }
        
        // 页面卸载事件处理
        private void UC_PrtFast_Queue_Unloaded(object sender, RoutedEventArgs e)
        {
            // 取消事件订阅，防止在页面未加载完成时处理事件
            UnsubscribeQueuePrintHelperEvents();
        }

        #region 事件处理

        /// <summary>
        /// Must be called with a null item to clear the display. A non-null item must have
        /// first_print_time set, because .Value on an empty Nullable throws
        /// InvalidOperationException. Both branches run synchronously on the UI thread through
        /// Dispatcher.Invoke, so a worker thread calling this waits until the UI update is done.
        /// </summary>
        void update_print_item_state(ImportPrtTaskInfo item_prt_going, string msg = "")
        {
            if (item_prt_going == null)
            {
                this.Dispatcher.Invoke(new Action(delegate
                {
                    // With no active task, both fields show "--", the warning is hidden, and the
                    // status line shows the no-task message.
                    this.tb_prt_order_no_time.Text = "--";
                    this.tb_prt_order_no.Text = "--";
                    bd_printing_warntip.Visibility = System.Windows.Visibility.Collapsed;
                    Update_Prt_Tip(UiTransExt.trans("暂无打印任务！"));
                }));
            }
            else
            {
                this.Dispatcher.Invoke(new Action(delegate
                {
                    // The elapsed time is rounded to whole seconds with Math.Round, which rounds
                    // midpoints to even. For example, 6.5 s shows as 6 and 7.5 s shows as 8.
                    this.tb_prt_order_no_time.Text = UiTransExt.trans_fmt("{0}{1}", new object[] { Math.Round((DateTime.Now - item_prt_going.first_print_time.Value).TotalSeconds), UiTransExt.trans(" 秒") });
                    this.tb_prt_order_no.Text = item_prt_going.device_order_id;
                    if (!string.IsNullOrWhiteSpace(item_prt_going.remark))
                    {
                        // A remark is appended in parentheses. For example, order id A1 with
                        // remark X shows as "A1 (X)".
                        this.tb_prt_order_no.Text += " (" + item_prt_going.remark + ")";
                    }

                    // 首次状态更新
                    if (first_show_print_item)
                    {
                        first_show_print_item = false;
                        // Scrolling happens only when the item is in the bound list; otherwise
                        // ScrollIntoView has nothing to bring into view.
                        this.dg_queue.ScrollIntoView(item_prt_going);
                    }
                }));
            }

        }


        // 使用QueueUi新的状态跟新函数
        private void QueuePrintHelper_ActionWhenMsgError(string msg)
        {
            // Error messages go to the status line, not to the pop-up notification used by the
            // info and state callbacks.
            if (!curr_enable) return;

            Update_Prt_Tip(msg);
        }

        // 使用QueueUi新的状态跟新函数
        private void QueuePrintHelper_ActionWhenMsgInfo(string msg)
        {
            if (!curr_enable) return;
            
            // A null message is turned into an empty string before translation, so the
            // notification is still shown, with no text.
            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, UiTransExt.trans(msg ?? string.Empty));
        }
        
        // 订阅QueuePrintHelper的状态改变事件
        private void QueuePrintHelper_ActionWhenStateChange(float sta, string msg)
        {
            // The state value sta is not used here; only the message is shown.
            if (!curr_enable) return;
            
            // 显示状态变更信息
            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, UiTransExt.trans(msg ?? string.Empty));
        }

        // 订阅QueuePrintHelper的打印任务变更事件
        private void QueuePrintHelper_ActionWhenPrintItemChange(ImportPrtTaskInfo item_prt_going, string msg)
        {
            // The msg argument is passed on to update_print_item_state.
            if (!curr_enable) return;
            
            update_print_item_state(item_prt_going, msg);
        }

        #endregion

        #region 打印页面选择

        /// <summary>
        /// Fills in the printer address as IP:port, the channel summary and the template preview
        /// from the current settings. Any exception is logged and the remaining fields keep their
        /// old values.
        /// </summary>
        void UC_PrtFast_SelectImg_Loaded()
        {
            try
            {
                if (!curr_enable) return;

                var settingsManager = AppSettingsManager.Instance;
                var s = settingsManager.GetMainWindowSettings();

                // 使用新的设置管理 API 获取配置
                this.tb_ipport.Text = s.PrintIP + ":" + s.PrintPort;
                // The white-ink setting only chooses which translated phrase goes into the channel
                // summary.
                string white_info = s.PrintWhite ? UiTransExt.trans("打印白墨") : UiTransExt.trans("不打印白墨");
                this.tb_channelinfo.Text = UiTransExt.trans_fmt("货道类型：{0}，货道：{1}，{2}", new object[] { s.Channel, s.ChannelType, white_info });
                // The template image is replaced only when the file exists; otherwise the previous
                // image stays.
                if (System.IO.File.Exists(s.TemplateImagePath)) this.imgtmplt.Source = new BitmapImage(new Uri(s.TemplateImagePath));
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
            }
        }



        /// <summary>
        /// 生成虚线边框图像并保存为指定路径的 PNG
        /// </summary>
        private void make_dash_outter(string imgfile, string outputfile = null, int lineWidth = 2, int dashLength = 10, int gapLength = 5)
        {
            // Every failure, including the explicit throws below, ends in the catch and is only
            // logged, so callers never see an exception.
            try
            {
                if (!File.Exists(imgfile))
                {
                    throw new FileNotFoundException("输入图像文件不存在", imgfile);
                }

                // Without an output path, the result goes into a cache folder under the
                // application base directory, with a new GUID in the file name so that calls never
                // overwrite each other.
                if (string.IsNullOrEmpty(outputfile))
                {
                    string cacheDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cache");
                    if (!Directory.Exists(cacheDir)) Directory.CreateDirectory(cacheDir);
                    outputfile = Path.Combine(cacheDir, $"dash_border_{Guid.NewGuid()}.png");
                }

                // The as-cast yields null when the loaded image is not a Bitmap, which leads to
                // the exception below.
                System.Drawing.Bitmap imgsrc = RecChip.ImgHelperExtUv.ToImgFromFile(imgfile) as System.Drawing.Bitmap;
                if (imgsrc == null)
                {
                    throw new InvalidOperationException("无法加载图像文件");
                }

                // All pixel reads and writes below go through the locked buffer.
                LockBitmap lb = new LockBitmap(imgsrc);
                lb.LockBits(System.Drawing.Imaging.ImageLockMode.ReadWrite);
                int width = lb.Width;
                int height = lb.Height;
                var rtall = new System.Drawing.Rectangle(0, 0, width, height);

                // 获取轮廓点
                var rt = new System.Drawing.Rectangle();
                // The Rectangle starts empty at 0,0. Inflate moves its corner by -lineWidth and
                // grows each side by 2*lineWidth. With lineWidth 2 this gives x=-2, y=-2, width 4,
                // height 4, a box centred on the origin.
                rt.Inflate(lineWidth, lineWidth);
                // The returned points are used as offsets: each one is added to a pixel's
                // coordinates to find the neighbours checked below.
                var offservers_circle = RecChip.ImgHelperExtUv.GetPsInEllipse(rt);

                // 识别轮廓相对于四周
                var bs = new bool[width, height];
                // The first pass only classifies pixels and writes nothing. This keeps the outline
                // test from seeing pixels already recoloured by the second pass.
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        var isnotempty = lb.GetPixel(x, y).A > 0;
                        // Fully transparent pixels are never part of the outline and stay false in
                        // bs.
                        if (!isnotempty) continue;

                        // A visible pixel is on the outline if any offset neighbour lies inside
                        // the image and is fully transparent. Neighbours outside the image are
                        // ignored, so a visible pixel at the image edge counts only when a
                        // transparent neighbour lies inside the image.
                        var isOutline = offservers_circle.Select(a => new System.Drawing.Point(a.X + x, a.Y + y)).Any(a => rtall.Contains(a) && (lb.GetPixel(a.X, a.Y).A == 0));
                        bs[x, y] = isOutline;
                    }
                }

                // 获取虚线
                var drawcolor = System.Drawing.Color.Red;
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        if (bs[x, y])
                        {
                            // The pattern runs along diagonals, by x+y. With the defaults the
                            // period is 15: values 0 to 9 are drawn red and 10 to 14 are gaps. For
                            // example, x=7, y=5 gives 12, which is a gap.
                            int dash = (x + y) % (dashLength + gapLength);
                            if (dash < dashLength)
                            {
                                lb.SetPixel(x, y, drawcolor);
                            }
                            else
                            {
                                lb.SetPixel(x, y, System.Drawing.Color.Transparent);
                            }
                        }
                        else
                        {
                            // Every pixel that is not on the outline is cleared, so the saved PNG
                            // holds only the dashed outline on a transparent background.
                            lb.SetPixel(x, y, System.Drawing.Color.Transparent);
                        }
                    }
                }

                // 保存图像
                lb.UnlockBits();
                // The buffer is unlocked before saving, because the edits were made through the
                // locked buffer.
                imgsrc.Save(outputfile, System.Drawing.Imaging.ImageFormat.Png);
                imgsrc.Dispose();

                LogerUv.info($"虚线边框图像已保存到: {outputfile}");
            }
            catch (Exception ex)
            {
                LogerUv.error("生成虚线边框失败: " + ex.Message + ex);
            }
        }

       

        #endregion

        void Update_Prt_Tip(string str)
        {
            // Runs synchronously on the UI thread, so it can be called from any thread.
            this.Dispatcher.Invoke(new Action(delegate
            {
                this.tb_prt_going_msg.Text = str;
            }));

        }

        // 更新数据队列
        public void Refresh_Data_Source()
        {
            this.Dispatcher.Invoke(new Action(delegate
            {
                // Setting ItemsSource to null first and then assigning the same list forces the
                // grid to rebuild its rows, because the List<T> does not report changes.
                dg_queue.ItemsSource = null;
                dg_queue.ItemsSource = curr_import_prt_lst;
            }));
        }

        // 新界面的刷新请求处理
        void Refresh_Queue_View(ImportPrtTaskInfo info)
        {
            // Tasks call this through PropertyChangedChanged, possibly from a non-UI thread.
            if (!curr_enable) return;

            // 线程安全刷新界面：如果不在 UI 线程上则通过 Dispatcher.Invoke 切换
            if (!this.Dispatcher.CheckAccess())
            {
                // The method calls itself again on the UI thread. The curr_enable check runs again
                // there, and then CheckAccess passes.
                this.Dispatcher.Invoke(new Action(() => Refresh_Queue_View(info)));
                return;
            }
            
            // Both branches end with the grid re-bound to the helper's list. The null case goes
            // through Refresh_Data_Source, which wraps the same reset in Dispatcher.Invoke.
            if (info == null)
            {
                Refresh_Data_Source();
            }
            else
            {
                // 强制刷新DataGrid项，解决大量任务导入后状态更新延迟问题
                dg_queue.ItemsSource = null;
                dg_queue.ItemsSource = QueuePrintHelper.curr_import_prt_lst;
            }

        }

        // 选择文件
        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            try
            {
                // 允许多选文件，用户一次选择多张印章图片
                OpenFileDialog ofd = new OpenFileDialog();
                // Several files can be chosen at once, and each becomes its own task.
                ofd.Multiselect = true;
                // 通过弹窗选择要添加的文件列表
                if (ofd.ShowDialog() != true) return;
                // Nothing is queued if the dialog is cancelled or no file is selected.
                if (ofd.FileNames.Length == 0) return;

                // 确保QueuePrintHelper实例存在
                QueuePrintHelper = QueuePrintHelper_Auto.instance;
                if (QueuePrintHelper == null)
                {
                    MessageBoxTrans.Show(UiTransExt.trans("未检测到有效的印章服务！"));
                    return;
                }

                // 逐个将每个文件作为单独任务加入队列（绑定一个唯一的 imgid）
                foreach (var file in ofd.FileNames)
                {
                    try
                    {
                        // Each file gets a new GUID string as its second argument, and empty
                        // strings for the last two.
                        var iminfo = QueuePrintHelper.Add_One_Img_Task(file, Guid.NewGuid().ToString(), "", "");
                        if (iminfo == null)
                        {
                            MessageBoxTrans.Show(UiTransExt.trans_fmt("新增失败：{0}", new object[] { file }));
                            // A null result stops the loop. Files queued before the failure stay
                            // in the queue, and the remaining files are skipped.
                            break;
                        }

                        // 订阅单个任务的变化事件，任务状态改变时刷新界面
                        iminfo.PropertyChangedChanged = Refresh_Queue_View;

                        // The grid is re-bound after every file, so each new task appears as soon
                        // as it is added.
                        Refresh_Data_Source();

                        MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, UiTransExt.trans("任务已加入队列！"));
                    }
                    catch (Exception ex)
                    {
                        LogerUv.error(ex);
                        MessageBoxTrans.Show(UiTransExt.trans_fmt("新增失败：{0}:{1}", new object[] { file, ex.Message }));
                        // An exception on one file is logged and shown, and it also stops the loop
                        // for the remaining files.
                        break;
                    }

                }
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
            }
        }

        /// <summary>
        /// Always reads through the current helper, so it follows any replacement of
        /// QueuePrintHelper in Button_Click_7.
        /// </summary>
        List<ImportPrtTaskInfo> curr_import_prt_lst{ get{ return QueuePrintHelper==null?null: QueuePrintHelper.curr_import_prt_lst; } }

        // 取消任务执行
        //取消打印
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // The clicked button's DataContext is the task on that grid row.
            var iminfo = (sender as FrameworkElement).DataContext as ImportPrtTaskInfo;
            if (iminfo == null) return;

            string msg = UiTransExt.trans("是否确认取消该任务？（该操作不会删除数据）");
            var mse = MessageBoxTrans.Show(msg, UiTransExt.trans("确认"), MessageBoxButton.YesNo);
            // Nothing changes unless the user confirms.
            if (mse != MessageBoxResult.Yes) return;

            // 存储任务当前状态，用于判断是否需要发送取消命令
            var isPrinting = iminfo.status == 0.6f;

            // 确定需要取消的任务列表
            var tasksToCancel = new List<ImportPrtTaskInfo>();

            // 添加当前勾选的任务
            tasksToCancel.Add(iminfo);

            // 查找该任务中所有共用的任务（使用相同imgpath_prt的任务）
            if (!string.IsNullOrWhiteSpace(iminfo.imgpath_prt))
            {
                // 查找使用相同印章图片的其他任务
                var sameSealTasks = curr_import_prt_lst
                    .Where(a => a.imgpath_prt == iminfo.imgpath_prt && a != iminfo)
                    .ToList();

                // 如果找到这些任务，也将其涵盖到取消范围
                if (sameSealTasks.Any())
                {
                    // Every other task with the same imgpath_prt is cancelled along with the
                    // clicked one. Tasks are compared by reference, so the clicked task is not
                    // added twice.
                    tasksToCancel.AddRange(sameSealTasks);
                }
            }

            // 将任务状态修改为取消
            foreach (var task in tasksToCancel)
            {
                // Only the local status is set here; the change is passed to the service through
                // update_device_data.
                task.status = 3f; // 取消状态
            }

            // The whole cancel list goes to the service in one call.
            QueuePrintHelper_Auto.instance.update_device_data(tasksToCancel);

            // 如果任务正在打印中，则发送取消命令
            if (isPrinting)
            {
                // 异步发送取消打印命令
                System.Threading.Tasks.Task.Run(new Action(async () =>
                {
                    try
                    {
                        // 获取打印机客户端管理器实例
                        var printerManager = PrinterClientManager.Instance;
                        
                        // 发送取消打印命令
                        var result = await printerManager.CancelPrintTaskAsync(iminfo.device_task_id);

                        if (result)
                        {
                            // 更新界面提示
                            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, UiTransExt.trans_fmt("成功发送了取消命令：{0}", new object[] { iminfo.device_task_id }));
                        }
                        else
                        {
                            // 更新界面提示失败
                            MessageBoxTrans.Show(UiTransExt.trans_fmt("发送取消命令失败：{0}", new object[] { iminfo.device_task_id }));
                        }
                    }
                    catch (Exception ex)
                    {
                        // 记录异常日志
                        LogerUv.error(ex);
                    }
                }));
            }
        }

        // 重新打印任务
        private void Button_Click_Reprint(object sender, RoutedEventArgs e)
        {
            // No confirmation is asked before re-queuing.
            var iminfo = (sender as FrameworkElement).DataContext as ImportPrtTaskInfo;
            if (iminfo == null) return;

            // 将状态重置为排队中（0），清除设备信息
            iminfo.status = 0; // 排队中
            iminfo.remark = UiTransExt.trans("等待重新打印"); // 设置备注
            // The device order id and device status are cleared so that the task is treated as new
            // when it is queued again.
            iminfo.device_order_id = null;
            iminfo.device_status = null;
            // The update time is reset to now; first_print_time is left unchanged.
            iminfo.status_update_time = DateTime.Now; // 重置更新时间

            // 刷新界面
            Refresh_Data_Source();

            // 显示成功提示
            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, UiTransExt.trans("任务已重新加入打印队列！"));
        }

        // 打印处理规律说明
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Shows a fixed, translated text explaining how new photos are handled.
            MessageBoxTrans.Show(UiTransExt.trans("对新入队的照片"), UiTransExt.trans("打印处理规律"));
        }


        // 清空数据
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var imlist = curr_import_prt_lst;
            if (imlist == null) return;
            // A missing or empty queue returns before the confirmation dialog is shown.
            if (imlist.Count == 0) return;

            string msg = UiTransExt.trans("数据清空后将不可恢复，是否继续？");
            var mse = MessageBoxTrans.Show(msg, UiTransExt.trans("清空提醒"), MessageBoxButton.YesNo);
            if (mse != MessageBoxResult.Yes) return;

            // The clear is done by the service; the grid is then re-bound to whatever list the
            // service now holds.
            QueuePrintHelper.clear_data();

            dg_queue.ItemsSource = null;
            dg_queue.ItemsSource = curr_import_prt_lst;

            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, UiTransExt.trans("操作完成"));
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // A manual refresh re-binds the grid in the same way as Refresh_Data_Source.
            dg_queue.ItemsSource = null;
            dg_queue.ItemsSource = QueuePrintHelper.curr_import_prt_lst;

            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, UiTransExt.trans("已刷新！"));
        }

        // 右键菜单打开事件
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            try
            {
                // Each time the menu opens, both items are enabled or disabled according to the
                // selected task's status.
                var selectedItem = dg_queue.SelectedItem as ImportPrtTaskInfo;
                
                // 控制"手动标记为打印完成"菜单项
                if (selectedItem != null && (selectedItem.status == 1f || selectedItem.status == 0.6f))
                {
                    // Marking as completed is allowed only for status 1 or 0.6, the same check
                    // MenuItem_MarkAsCompleted_Click makes.
                    menuItemMarkCompleted.IsEnabled = true;
                    menuItemMarkCompleted.Opacity = 1.0;
                    menuItemMarkCompleted.Header = UiTransExt.trans("手动标记为 \"打印完成\"");
                }
                else
                {
                    menuItemMarkCompleted.IsEnabled = false;
                    // Disabled items are also dimmed, and their header asks the user to select a
                    // task when nothing is selected.
                    menuItemMarkCompleted.Opacity = 0.5;
                    // 如果没有选中任务，修改菜单文本提示
                    if (selectedItem == null)
                    {
                        menuItemMarkCompleted.Header = UiTransExt.trans("手动标记为\"打印完成\"（请先选择任务）");
                    }
                    else
                    {
                        menuItemMarkCompleted.Header = UiTransExt.trans("手动标记为\"打印完成\"");
                    }
                }

                // 控制"直接合成，不再等待"菜单项
                if (selectedItem != null && selectedItem.status == 0f)
                {
                    // Direct composition is allowed only for status 0, the same check
                    // MenuItem_MarkAsCompleted_Click2 makes.
                    menuItemMarkNotWait.IsEnabled = true;
                    menuItemMarkNotWait.Opacity = 1.0;
                    menuItemMarkNotWait.Header = UiTransExt.trans("直接合成，不再等待");
                }
                else
                {
                    menuItemMarkNotWait.IsEnabled = false;
                    menuItemMarkNotWait.Opacity = 0.5;
                    // 如果没有选中任务，修改菜单文本提示
                    if (selectedItem == null)
                    {
                        menuItemMarkNotWait.Header = UiTransExt.trans("直接合成，不再等待（请先选择任务）");
                    }
                    else
                    {
                        menuItemMarkNotWait.Header = UiTransExt.trans("直接合成，不再等待");
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure here is only logged, and the menu still opens.
                LogerUv.error($"右键菜单打开事件处理失败：{ex.Message}{ex}");
            }
        }

        // 直接合成，不再等待（直接在右键菜单绑定中处理）
        private void MenuItem_MarkAsCompleted_Click2(object sender, RoutedEventArgs e)
        {
            try
            {
                // The handler checks the selection and status again, because both may have changed
                // since the menu was opened.
                var selectedItem = dg_queue.SelectedItem as ImportPrtTaskInfo;
                if (selectedItem == null)
                {
                    MessageBoxTrans.Show(UiTransExt.trans("请先选择要处理的任务！"), UiTransExt.trans("提示"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // 检查任务状态是否为排队中
                if (selectedItem.status != 0f)
                {
                    MessageBoxTrans.Show(UiTransExt.trans_fmt("只有\"排队中\"状态的任务才能进行该操作！\n\n当前状态：{0}", new object[] { selectedItem.ui_status }), 
                        UiTransExt.trans("提示"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // 确认操作
                var confirmMessage = UiTransExt.trans_fmt("确定要将该任务直接合成吗？\n\n序号：{0}\n当前状态：{1}", new object[] { selectedItem.shownumber, selectedItem.ui_status });
                var confirmResult = MessageBoxTrans.Show(confirmMessage, UiTransExt.trans("直接合成"), 
                    MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (confirmResult != MessageBoxResult.Yes)
                {
                    return;
                }

                // 执行操作：设置"不再等待组合单"为 true
                selectedItem.not_wait_in_queue = true;
                var success = true;

                if (success)
                {
                    // 刷新数据表格
                    dg_queue.Items.Refresh();

                    MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, UiTransExt.trans("操作成功，请等待合成！"));
                    // The log entry records the task guid and device order id.
                    LogerUv.info($"手动确认直接合成任务 {selectedItem.guid} ，不再等待组，订单号：{selectedItem.device_order_id}");
                }
                else
                {
                    MessageBoxTrans.Show(UiTransExt.trans("手动确认直接合成任务，请查看日志了解详情。"), UiTransExt.trans("错误"), 
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                LogerUv.error($"手动确认直接合成任务失败：{ex.Message}{ex}");
                MessageBoxTrans.Show(UiTransExt.trans_fmt("操作失败：{0}", new object[] { ex.Message }), UiTransExt.trans("错误"), 
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }        
        // 标记为打印完成（直接在右键菜单绑定中处理）
        private void MenuItem_MarkAsCompleted_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The selection and status are checked again here, as in
                // MenuItem_MarkAsCompleted_Click2.
                var selectedItem = dg_queue.SelectedItem as ImportPrtTaskInfo;
                if (selectedItem == null)
                {
                    MessageBoxTrans.Show(UiTransExt.trans("请先选择要标记的任务！"), UiTransExt.trans("提示"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // 检查任务状态是否为打印中
                if (selectedItem.status != 1f && selectedItem.status != 0.6f)
                {
                    MessageBoxTrans.Show(UiTransExt.trans_fmt("只有\"打印中\"状态的任务才能手动标记为完成！\n\n当前状态：{0}", new object[] { selectedItem.ui_status }), 
                        UiTransExt.trans("提示"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // 确认操作
                var confirmMessage = UiTransExt.trans_fmt("确定要将任务标记为打印完成吗？\n\n序号：{0}\n当前状态：{1}\n订单号：{2}", new object[] { selectedItem.shownumber, selectedItem.ui_status, selectedItem.device_order_id });
                var confirmResult = MessageBoxTrans.Show(confirmMessage, UiTransExt.trans("确认标记"), 
                    MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (confirmResult != MessageBoxResult.Yes)
                {
                    return;
                }

                // 执行标记操作
                var success = QueuePrintHelper.MarkTaskAsCompleted(selectedItem.guid);

                if (success)
                {
                    // 刷新数据表格
                    dg_queue.Items.Refresh();

                    MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, UiTransExt.trans("已成功标记为打印完成！"));
                    LogerUv.info($"手动标记任务 {selectedItem.guid} 为打印完成，订单号：{selectedItem.device_order_id}");
                }
                else
                {
                    MessageBoxTrans.Show(UiTransExt.trans("标记失败，请查看日志了解详情。"), UiTransExt.trans("错误"), 
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                LogerUv.error($"手动标记为打印完成失败：{ex.Message}{ex}");
                MessageBoxTrans.Show(UiTransExt.trans_fmt("操作失败：{0}", new object[] { ex.Message }), UiTransExt.trans("错误"), 
                    MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }        /// <summary>
        /// 图片预览事件处理
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The task is taken from the DataContext of the clicked image's row.
                var item = (sender as FrameworkElement).DataContext as ImportPrtTaskInfo;
                if (item == null) return;
                // This opens the task's source image (imgpath); Image_MouseLeftButtonDownSta opens
                // imgpath_prt the same way.
                var imgpath = item.imgpath;
                if (string.IsNullOrEmpty(imgpath))
                {
                    MessageBoxTrans.Show(UiTransExt.trans("未发现相关文件！"), "", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (!System.IO.File.Exists(imgpath))
                {
                    MessageBoxTrans.Show(UiTransExt.trans_fmt("未发现相关文件：{0}", new object[] { imgpath }), "", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // The overlay opens only after the path has been checked for being empty and for
                // existing.
                imgshow.Source = new BitmapImage(new Uri(imgpath));
                imgshow.Visibility = Visibility.Visible;
                meshowContainer.Visibility = Visibility.Visible;
                // A null order id shows as an empty title.
                tb_show_title.Text = item.device_order_id??"";

            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
            }
        }

        private void Image_MouseLeftButtonDownSta(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var item = (sender as FrameworkElement).DataContext as ImportPrtTaskInfo;
                if (item == null) return;
                // This is the same as Image_MouseLeftButtonDown, except that it previews the print
                // image path.
                var imgpath = item.imgpath_prt;
                if (string.IsNullOrEmpty(imgpath))
                {
                    MessageBoxTrans.Show(UiTransExt.trans("未发现相关文件！"), "", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (!System.IO.File.Exists(imgpath))
                {
                    MessageBoxTrans.Show(UiTransExt.trans_fmt("未发现相关文件：{0}", new object[] { imgpath }), "", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                imgshow.Source = new BitmapImage(new Uri(imgpath));
                imgshow.Visibility = Visibility.Visible;
                meshowContainer.Visibility = Visibility.Visible;
                tb_show_title.Text = item.device_order_id ?? "";

            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
            }
        }

        /// <summary>
        /// 关闭图片预览
        /// </summary>
        private void Button_Click_ClosePreview(object sender, RoutedEventArgs e)
        {
            try
            {
                meshowContainer.Visibility = Visibility.Collapsed;
                imgshow.Visibility = Visibility.Collapsed;
                // Clearing Source lets the preview image be released once the overlay is hidden.
                imgshow.Source = null;
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
            }
        }

        /// <summary>
        /// Clicking the preview container does nothing; the overlay closes only through
        /// Button_Click_ClosePreview.
        /// </summary>
        private void meshowContainer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        internal static UC_PrtFast_Queue_Simple_Auto instance = null;
        private static string curr_slt_userfile = "";
        /// <summary>
        /// Only the flag changes. The callbacks stay attached and are simply ignored while the flag
        /// is false.
        /// </summary>
        public void set_enable(bool v) { curr_enable = v; }

        /// <summary>
        /// Translates each TextBlock that uses this handler every time it is loaded.
        /// </summary>
        void TextBlock_Loaded(Object sender, RoutedEventArgs e)
        {
            (sender as FrameworkElement).trans();
        }

    }
}
