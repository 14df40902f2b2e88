/*
 * A WPF grid page that shows and manages the manual print queue kept by the shared
 * QueuePrintHelper_Manual instance. The helper's list is mirrored into an ObservableCollection
 * bound to dg_queue. Helper events and user actions do not touch the grid directly: they set
 * _refreshAll or add tasks to _changedTasks under _viewLock. A 100 ms background DispatcherTimer
 * then replays those changes on the UI thread through ApplyQueueUpdates. Loaded and Unloaded
 * subscribe and unsubscribe the helper events, start and stop that timer, and set and clear the
 * static instance. Other handlers import images, cancel, reprint, force-complete or fast-track
 * tasks, and open image previews.
 */
using Demo.BadgePrint.WPF.Tool;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using RecChip;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Color = System.Drawing.Color;
using Image = System.Windows.Controls.Image;
using MessageBox = Demo.BadgePrint.WPF.Tool.MessageBoxTrans;
using MessageBoxButton = System.Windows.MessageBoxButton;
using MessageBoxResult = System.Windows.MessageBoxResult;
using MouseButtonEventArgs = System.Windows.Input.MouseButtonEventArgs;
using Point = System.Drawing.Point;

namespace Demo.BadgePrint.WPF.Pages;

public partial class UC_PrtFast_Queue_Simple_Manual : Grid
{
    /// <summary>
    /// Static handle to the live page, set in the constructor and in Loaded, and cleared in
    /// Unloaded only when it still points to this object, so another page that replaced it is left
    /// alone.
    /// </summary>
    internal static UC_PrtFast_Queue_Simple_Manual instance = null;
    private static string curr_slt_userfile = "";
    /// <summary>
    /// Runs ApplyQueueUpdates on the UI dispatcher. It ticks only between Loaded and Unloaded.
    /// </summary>
    private readonly DispatcherTimer _viewTimer;
    QueuePrintHelper_Manual QueuePrintHelper = null;
    private bool _eventsSubscribed = false;
    /// <summary>
    /// The grid's ItemsSource. It is changed only on the UI thread, inside ApplyQueueUpdates, so
    /// its order follows the helper's list.
    /// </summary>
    private readonly ObservableCollection<ImportPrtTaskInfo> _visibleTasks = new ObservableCollection<ImportPrtTaskInfo>();
    private readonly object _viewLock = new object();
    /// <summary>
    /// Tasks whose rows need a NotifyViewChanged call on the next tick. Any thread may write to it,
    /// so every access takes _viewLock; being a set, a task reported twice is refreshed once.
    /// </summary>
    private readonly HashSet<ImportPrtTaskInfo> _changedTasks = new HashSet<ImportPrtTaskInfo>();
    /// <summary>
    /// Starts true so the first ApplyQueueUpdates call refreshes every row, not only changed ones.
    /// </summary>
    private bool _refreshAll = true;
    private bool first_show_print_item = true;

    /// <summary>
    /// The helper events are subscribed here as well as in Loaded. The _eventsSubscribed flag keeps
    /// the second call from adding the handlers twice.
    /// </summary>
    public UC_PrtFast_Queue_Simple_Manual()
    {
        InitializeComponent();
        this.trans();
        UC_PrtFast_Queue_Simple_Manual.instance = this;
        borderSaveNotification.Height = 0;
        Loaded += UC_PrtFast_Queue_Loaded;
        Unloaded += UC_PrtFast_Queue_Unloaded;
        //检查服务
        QueuePrintHelper = QueuePrintHelper_Manual.instance;

        // 订阅事件
        SubscribeQueuePrintHelperEvents();
        dg_queue.ItemsSource = _visibleTasks;
        // This DispatcherTimer constructor starts the timer at once. The next line stops it so it
        // only runs after Loaded, and the direct ApplyQueueUpdates call fills the grid once at
        // construction.
        _viewTimer = new DispatcherTimer(
            TimeSpan.FromMilliseconds(100),
            DispatcherPriority.Background,
            (sender, args) => ApplyQueueUpdates(),
            Dispatcher);
        _viewTimer.Stop();
        ApplyQueueUpdates();
    }
    /// <summary>
    /// Removing each handler before adding it means that even if the flag and the real subscription
    /// disagree, each handler ends up attached exactly once.
    /// </summary>
    private void SubscribeQueuePrintHelperEvents()
    {
        // Does nothing when there is no helper instance. Button_Click_7 re-reads the instance
        // later, but that path does not subscribe.
        if (QueuePrintHelper == null || _eventsSubscribed) return;
        // 先移除再加，防止重复订阅（如果之前已订阅，此时也可以正确绑定）
        QueuePrintHelper.ActionWhenMsgError -= QueuePrintHelper_ActionWhenMsgError;
        QueuePrintHelper.ActionWhenMsgInfo -= QueuePrintHelper_ActionWhenMsgInfo;
        QueuePrintHelper.ActionWhenStateChange -= QueuePrintHelper_ActionWhenStateChange;
        QueuePrintHelper.ActionWhenPrintItemChange -= QueuePrintHelper_ActionWhenPrintItemChange;
        QueuePrintHelper.ActionWhenMsgError += QueuePrintHelper_ActionWhenMsgError;
        QueuePrintHelper.ActionWhenMsgInfo += QueuePrintHelper_ActionWhenMsgInfo;
        QueuePrintHelper.ActionWhenStateChange += QueuePrintHelper_ActionWhenStateChange;
        QueuePrintHelper.ActionWhenPrintItemChange += QueuePrintHelper_ActionWhenPrintItemChange;

        _eventsSubscribed = true;
    }
    /// <summary>
    /// Mirrors SubscribeQueuePrintHelperEvents. The flag makes a second Unloaded, or an Unloaded
    /// before any subscription, a no-op.
    /// </summary>
    private void UnsubscribeQueuePrintHelperEvents()
    {
        if (QueuePrintHelper == null || !_eventsSubscribed) return;

        QueuePrintHelper.ActionWhenMsgError -= QueuePrintHelper_ActionWhenMsgError;
        QueuePrintHelper.ActionWhenMsgInfo -= QueuePrintHelper_ActionWhenMsgInfo;
        QueuePrintHelper.ActionWhenStateChange -= QueuePrintHelper_ActionWhenStateChange;
        QueuePrintHelper.ActionWhenPrintItemChange -= QueuePrintHelper_ActionWhenPrintItemChange;

        _eventsSubscribed = false;
    }
    /// <summary>
    /// When set_enable(false) was called, the page loads with no event subscription, no data
    /// refresh, no timer and no settings display.
    /// </summary>
    private void UC_PrtFast_Queue_Loaded(object sender, RoutedEventArgs e)
    {
        if (!curr_enable)
        {
            //取消生产
            return;
        }
        // 每次加载时强制重新订阅（防止重复或丢失）
        SubscribeQueuePrintHelperEvents();
        UC_PrtFast_Queue_Simple_Manual.instance = this;

        //刷新数据
        this.Refresh_Data_Source();
        // Started after Refresh_Data_Source has set _refreshAll, so the first tick rebuilds and
        // refreshes the whole grid.
        _viewTimer.Start();

        UC_PrtFast_SelectImg_Loaded();

        //检查UV开关
        var aset = AppSettingsManager.Instance;
        var mset = aset.GetMainWindowSettings();
        // With UV disabled, the main content is dimmed to 40% opacity and made hit-test invisible,
        // so clicks go nowhere, and the overlay explains why.
        if (!mset.EnableUV)
        {
            bdUvDisabledOverlay.Visibility = Visibility.Visible;
            this.bdMainContent.Opacity = 0.4; // 半透明
            this.bdMainContent.IsHitTestVisible = false; // 禁用交互
        }
        else
        {
            bdUvDisabledOverlay.Visibility = Visibility.Hidden;
            this.bdMainContent.Opacity = 1.0;
            this.bdMainContent.IsHitTestVisible = true;
        }

    }
    /// <summary>
    /// Clears pending row changes, because the timer is stopped and they would be stale by the next
    /// Loaded, which sets _refreshAll anyway.
    /// </summary>
    private void UC_PrtFast_Queue_Unloaded(object sender, RoutedEventArgs e)
    {
        UnsubscribeQueuePrintHelperEvents();
        _viewTimer.Stop();
        lock (_viewLock) { _changedTasks.Clear(); }
        // ReferenceEquals keeps a newer page that already took the static slot from being cleared
        // by an older page unloading.
        if (ReferenceEquals(UC_PrtFast_Queue_Simple_Manual.instance, this)) UC_PrtFast_Queue_Simple_Manual.instance = null;
    }



    //弹出提示
    private void update_print_item_state(ImportPrtTaskInfo item_prt_going, string msg = "")
    {
        // Helper events can arrive on other threads. The call is re-posted to the UI thread
        // without waiting, then runs again through the same checks.
        if (!this.Dispatcher.CheckAccess())
        {
            this.Dispatcher.BeginInvoke(() => update_print_item_state(item_prt_going, msg));
            return;
        }

        // A null item means there is no task printing: the order number and elapsed time show
        // "--", the warning border is hidden and a "no print task" tip is shown.
        if (item_prt_going == null)
        {
            this.Dispatcher.Invoke(() =>
            {
                this.tb_prt_order_no_time.Text = "--";
                this.tb_prt_order_no.Text = "--";
                this.bd_printing_warntip.Visibility = Visibility.Hidden;
                this.Update_Prt_Tip("暂无打印任务！".trans());
            });
            return;
        }

        this.Dispatcher.Invoke(() =>
        {
            // Shows seconds since the first print attempt, rounded. For example 12.6 s shows as
            // 13. first_print_time must have a value here, or .Value throws.
            tb_prt_order_no_time.Text = "{0}{1}".trans_fmt(Math.Round((DateTime.Now - item_prt_going.first_print_time.Value).TotalSeconds), " 秒".trans());
            tb_prt_order_no.Text = item_prt_going.device_order_id;
            if (!string.IsNullOrWhiteSpace(item_prt_going.remark))
            {
                tb_prt_order_no.Text += " (" + item_prt_going.remark + ")";
            }
            // The grid scrolls to the printing item only the first time one is reported during
            // this page's lifetime. Later changes leave the user's scroll position alone.
            if (this.first_show_print_item)
            {
                this.first_show_print_item = false;
                this.dg_queue.ScrollIntoView(item_prt_going);
            }
        });
    }
    private void QueuePrintHelper_ActionWhenMsgError(string msg)
    {
        if (!curr_enable) return;
        this.Update_Prt_Tip(msg);
    }
    /// <summary>
    /// Info and state-change messages both use the same transient notification banner. Null
    /// messages become an empty string before translation.
    /// </summary>
    private void QueuePrintHelper_ActionWhenMsgInfo(string msg)
    {
        if (!curr_enable) return;
        MessageHelperUv.ShowSaveNotification(this.borderSaveNotification, this.txtSaveNotification, (msg??"").trans());
    }
    private void QueuePrintHelper_ActionWhenStateChange(float sta, string msg)
    {
        if (!curr_enable) return;
        MessageHelperUv.ShowSaveNotification(this.borderSaveNotification, this.txtSaveNotification, (msg??"").trans());
    }
    /// <summary>
    /// Like the other helper handlers, it is ignored while the page is disabled through set_enable.
    /// </summary>
    private void QueuePrintHelper_ActionWhenPrintItemChange(ImportPrtTaskInfo item_prt_going, string msg)
    {
        if (!curr_enable) return;
        update_print_item_state(item_prt_going, msg);
    }
    /// <summary>
    /// Fills the printer address, channel line and template preview from the main window settings.
    /// Any exception is only logged, so a bad setting leaves the old text in place.
    /// </summary>
    private void UC_PrtFast_SelectImg_Loaded()
    {
        try
        {
            if (!curr_enable) return;
            var aset = AppSettingsManager.Instance;
            var mset = aset.GetMainWindowSettings();
            var xx = mset;
            this.tb_ipport.Text = xx.PrintIP + ":" + xx.PrintPort;
            string prtw = xx.PrintWhite ? "打印白墨".trans() : "不打印白墨".trans();
            this.tb_channelinfo.Text = "货道类型：{0}，货道：{1}，{2}".trans_fmt(xx.Channel, xx.ChannelType, prtw);
            // The template image is loaded only if the file exists. Otherwise the previous Source
            // is kept.
            if (File.Exists(xx.TemplateImagePath)) this.imgtmplt.Source = new BitmapImage(new Uri(xx.TemplateImagePath));
        }
        catch (Exception ex)
        {
            LogerUv.error(ex);
        }
    }
    /// <summary>
    /// Builds a transparent PNG that keeps only a dashed red outline around the non-transparent
    /// shape of imgfile. Each opaque pixel that has a transparent pixel within the probe offsets is
    /// marked as edge. All other pixels, including the shape's interior, are cleared. Failures,
    /// including a missing input, are only logged.
    /// </summary>
    private void make_dash_outter(string imgfile, string outputfile = null, int lineWidth = 2, int dashLength = 10, int gapLength = 5)
    {
        try
        {
            // 验证输入参数
            if (!File.Exists(imgfile))
            {
                throw new FileNotFoundException("输入图像文件不存在", imgfile);
            }

            // 生成输出文件路径（如果未指定）
            if (string.IsNullOrEmpty(outputfile))
            {
                var dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cache");
                if (!Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
                // With no output path given, a unique file is written under the application's
                // cache folder, so repeated calls never overwrite each other.
                outputfile = Path.Combine(dir, $"dash_border_{Guid.NewGuid()}.png");
            }

            // 加载图像
            var bmp = ImgHelperExtUv.ToImgFromFile(imgfile) as Bitmap;
            if (bmp == null)
            {
                throw new InvalidOperationException("无法加载图像文件");
            }

            // 高速图像访问
            var lb = new LockBitmap(bmp);
            lb.LockBits(ImageLockMode.ReadWrite);

            // 图像尺寸
            var w = lb.Width;
            var h = lb.Height;
            var rtall = new Rectangle(0, 0, w, h);

            // 定义膨胀
            var rt1 = new Rectangle();
            // An empty rectangle inflated by lineWidth spans -lineWidth to +lineWidth on both
            // axes. With lineWidth 2 it is (-2,-2) with size 4x4. The points GetPsInEllipse yields
            // for it are used as offsets around each pixel.
            rt1.Inflate(lineWidth, lineWidth);
            // 计算轮廓
            var pslis = ImgHelperExtUv.GetPsInEllipse(rt1);
            // 外边框
            var tmpsouter = new bool[w, h];

            // 遍历提取像素
            for (int hi = 0; hi < h; ++hi)
            {
                for (int wi = 0; wi < w; ++wi)
                {
                    // Only pixels with nonzero alpha can become outline pixels. Fully transparent
                    // ones stay false in tmpsouter.
                    var hasPix = lb.GetPixel(wi, hi).A > 0;
                    if (!hasPix) { continue; }
                    // 逐个判断元素
                    var isAyOut = (from a in pslis select new Point(a.X+wi,a.Y+hi)).Any(a => rtall.Contains(a) && lb.GetPixel(a.X, a.Y).A == 0);
                    tmpsouter[wi, hi] = isAyOut;
                }
            }

            // 定义虚线颜色
            var clr = Color.Red;

            // 生成虚线边框
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    if (tmpsouter[x, y])
                    {
                        // 检查是否应该是虚线的一部分
                        int dashPattern = (x + y) % (dashLength + gapLength);
                        if (dashPattern < dashLength)
                        {
                            // 设置虚线边框像素为指定颜色
                            lb.SetPixel(x, y, clr);
                        }
                        else
                        {
                            // 设置为透明（虚线间隔）
                            lb.SetPixel(x, y, Color.Transparent);
                        }
                    }
                    else
                    {
                        // 设置原始图像区域为透明
                        lb.SetPixel(x, y, Color.Transparent);
                    }
                }
            }

            // 解锁并保存图像
            lb.UnlockBits();
            // The bits are unlocked before saving so the Bitmap holds the edited pixels when it is
            // written out.
            bmp.Save(outputfile, ImageFormat.Png);
            bmp.Dispose();
            LogerUv.info("虚线边框图像已保存到: " + outputfile);
        }
        catch (Exception e)
        {
            LogerUv.error("生成虚线边框失败: " + e.Message + e);
        }
    }

    private void Update_Prt_Tip(string str)
    {
        // A call from another thread is posted to the UI thread. On the UI thread,
        // Dispatcher.Invoke runs the delegate inline.
        if (!this.Dispatcher.CheckAccess())
        {
            this.Dispatcher.BeginInvoke(() => Update_Prt_Tip(str));
        }
        else
            this.Dispatcher.Invoke(() =>
            {
                this.tb_prt_going_msg.Text = str;
            });
    }
    /// <summary>
    /// Only sets a flag. The actual rebuild happens on the next timer tick, so many calls in a
    /// burst cost a single refresh.
    /// </summary>
    public void Refresh_Data_Source()
    {
        lock (_viewLock) { _refreshAll = true; }
    }

    /// <summary>
    /// Marks one task for a row refresh on the next tick. It is safe to call from any thread,
    /// because the set is guarded by _viewLock.
    /// </summary>
    internal void QueueItemChanged(ImportPrtTaskInfo item)
    {
        lock (_viewLock) { _changedTasks.Add(item); }
    }

    /// <summary>
    /// Called on the UI thread by the timer. It reconciles _visibleTasks with the helper's current
    /// list, then tells the affected tasks to raise their view changes.
    /// </summary>
    private void ApplyQueueUpdates()
    {
        bool refreshAll; HashSet<ImportPrtTaskInfo> changedTasks;
        lock (_viewLock)
        {
            // Returns early when nothing is pending, so idle ticks do no work.
            if (!_refreshAll && _changedTasks.Count == 0) return;
            refreshAll = _refreshAll;
            _refreshAll = false;
            // Pending changes are copied and cleared inside the lock, so changes reported while
            // the grid updates are kept for the next tick rather than lost.
            changedTasks = new HashSet<ImportPrtTaskInfo>(_changedTasks);
            _changedTasks.Clear();
        }

        // With no helper the target list is empty, so every visible row gets removed.
        var curr = QueuePrintHelper?.curr_import_prt_lst ?? new List<ImportPrtTaskInfo>();
        var currSet = new HashSet<ImportPrtTaskInfo>(curr);
        // Walks backwards so RemoveAt does not shift indexes still to be visited.
        for (int i = _visibleTasks.Count - 1; i >= 0; i--) if (!currSet.Contains(_visibleTasks[i])) _visibleTasks.RemoveAt(i);
        for (int i = 0; i < curr.Count; i++)
        {
            var t = curr[i];
            // Each position is made to match the helper's order by reference. Example: visible
            // [A,B,C] and current [C,A]. B is removed, giving [A,C]. At index 0, C is found at 1
            // and moved to 0, giving [C,A]. Index 1 already matches.
            if (i >= _visibleTasks.Count || !ReferenceEquals(_visibleTasks[i], t))
            {
                int old = _visibleTasks.IndexOf(t);
                if (old >= 0) _visibleTasks.Move(old, i); else _visibleTasks.Insert(i, t);
            }
            // The task itself raises the view change, so only changed rows re-render, except on a
            // full refresh.
            if (refreshAll || changedTasks.Contains(t)) t.NotifyViewChanged();
        }
    }

    /// <summary>
    /// Wired as each imported task's PropertyChangedChanged callback. A null argument asks for a
    /// full refresh; a task asks for that row only.
    /// </summary>
    private void Refresh_Queue_View(ImportPrtTaskInfo info)
    {
        if (info == null) this.Refresh_Data_Source();
        else this.QueueItemChanged(info);
    }
    /// <summary>
    /// 上传关键素材
    /// </summary>
    private void Button_Click_7(object sender, RoutedEventArgs e)
    {
        // Selected files are queued one by one with a new GUID each. The first failure, whether a
        // null result or an exception, shows a message and stops the loop, so the remaining files
        // are not queued.
        try
        {
            var ofd = new OpenFileDialog();
            ofd.Multiselect = true;
            var dic = ofd.ShowDialog();
            if (!dic.GetValueOrDefault()) return;
            if(ofd.FileNames.Length==0) return;
            // The helper instance is re-read here in case it was not available when the page was
            // built.
            this.QueuePrintHelper = QueuePrintHelper_Manual.instance;
            if (QueuePrintHelper == null)
            {
                MessageBoxTrans.Show("未检测到有效的印章服务！".trans());
                return;
            }
            foreach (var str in ofd.FileNames)
            {
                try
                {
                    // 添加任务
                    var info = QueuePrintHelper.Add_One_Img_Task(str, Guid.NewGuid().ToString(), "", "");
                    if (info == null)
                    {
                        MessageBoxTrans.Show("新增失败：{0}".trans_fmt(str));
                        break;
                    }

                    // Hooks the task's change callback so later property changes reach the grid
                    // through the timer.
                    info.PropertyChangedChanged = this.Refresh_Queue_View;
                    // 刷新显示
                    this.Refresh_Data_Source();

                    MessageHelperUv.ShowSaveNotification(this.borderSaveNotification, this.txtSaveNotification, "任务已加入队列！".trans());
                }
                catch (Exception ex)
                {
                    LogerUv.error(ex);
                    MessageBoxTrans.Show("新增失败：{0}:{1}".trans_fmt(str, ex.Message));
                    break;
                }
            }
        }
        catch (Exception ex)
        {
            LogerUv.error(ex);
        }
    }
    private List<ImportPrtTaskInfo> curr_import_prt_lst
    {
        get
        {
            if(this.QueuePrintHelper == null) return null;
            return QueuePrintHelper.curr_import_prt_lst;
        }
    }
    /// <summary>
    /// Cancels a queued task, together with every other listed task that shares its non-blank
    /// imgpath_prt. Tasks with status 2 or above are left alone. Without a device order the tasks
    /// are set to status 3 locally. With one, they only get a "cancel requested" remark and the
    /// printer is asked to cancel.
    /// </summary>
    private async void Button_Click_1(object sender, RoutedEventArgs e)
    {
        var iminfo = (sender as FrameworkElement).DataContext as ImportPrtTaskInfo;
        if (iminfo == null || iminfo.status >= 2f) return;
        if (MessageBoxTrans.Show("是否确认取消该任务？（该操作不会删除数据）".trans(), "确认".trans(), MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;

        var todo = new List<ImportPrtTaskInfo> { iminfo };
        if (!string.IsNullOrWhiteSpace(iminfo.imgpath_prt))
        {
            todo.AddRange(curr_import_prt_lst.Where(a => !ReferenceEquals(a,iminfo)&&a.imgpath_prt == iminfo.imgpath_prt));
        }

        bool sendCancel;
        string taskId;
        // QueueSync is held while reading device ids and changing statuses, so the queue worker
        // cannot change the same tasks midway through.
        lock (Demo.BadgePrint.WPF.Tool.QueuePrintHelper.QueueSync)
        {
            sendCancel = !string.IsNullOrWhiteSpace(iminfo.device_order_id);
            taskId = iminfo.device_task_id;
            // A device order with no task id yet, or the id "0", cannot be cancelled on the
            // printer. Only the clicked task gets a retry remark, and the method returns before
            // anything is saved or sent.
            if (sendCancel && (string.IsNullOrWhiteSpace(taskId) || taskId == "0"))
            {
                iminfo.remark = "等待建单回执，暂无法确认取消，请稍后重试";
                return;
            }
            foreach (var task in todo.Where(t => t.status < 2f))
            {
                if (sendCancel) task.remark = "正在请求取消，等待打印机确认"; else task.status = 3f;
            }
        }
        // Saves the changed tasks before the await, so the local state is stored even if the
        // network call fails or throws.
        QueuePrintHelper.update_device_data(todo);
        if (!sendCancel) return;
        try
        {
            // A false result rewrites the remarks of tasks still below status 2 and saves them
            // again. An exception is only logged, leaving the "cancel requested" remark in place.
            bool sent = await PrinterClientManager.Instance.CancelPrintTaskAsync(taskId);
            if (!sent)
            {
                lock (Demo.BadgePrint.WPF.Tool.QueuePrintHelper.QueueSync)
                {
                    foreach (var task in todo.Where(t => t.status < 2f))
                        task.remark = "取消命令发送失败，请检查连接后重试";
                }
                QueuePrintHelper.update_device_data(todo);
                MessageBoxTrans.Show("发送取消命令失败：{0}".trans_fmt(taskId));
            }
        }
        catch (Exception ex) { LogerUv.error(ex); }
    }

    // ====== 新增重新打印按钮事件 ======
    private void Button_Click_Reprint(object sender, RoutedEventArgs e)
    {
        var iminfo = (sender as FrameworkElement).DataContext as ImportPrtTaskInfo;
        if (iminfo == null) return;

        // 重置为等待打印状态
        iminfo.status = 0f;
        iminfo.remark = "等待重新打印".trans();
        // The device ids are cleared so the task is treated as never sent, and status 0 puts it
        // back in the waiting state.
        iminfo.device_order_id = null;
        iminfo.device_status = null;
        iminfo.device_task_id = null;
        iminfo.status_update_time = DateTime.Now;

        this.Refresh_Data_Source();
        MessageHelperUv.ShowSaveNotification(this.borderSaveNotification, this.txtSaveNotification, "任务已重新加入打印队列！".trans());
    }
    private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        MessageBoxTrans.Show("对新入队的照片".trans(), "打印处理规律".trans());
    }

    /// <summary>
    /// Does nothing when the list is missing or empty. Otherwise, after confirmation, the helper
    /// clears all queue data and the grid is rebuilt on the next tick.
    /// </summary>
    private void Button_Click(object sender, RoutedEventArgs e)
    {
        var lst = curr_import_prt_lst;
        if (lst == null) return;
        if (lst.Count == 0) return;
        if (MessageBoxTrans.Show("数据清空后将不可恢复，是否继续？".trans(), "清空提醒".trans(), MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;
        this.QueuePrintHelper.clear_data();
        this.Refresh_Data_Source();
        MessageHelperUv.ShowSaveNotification(this.borderSaveNotification, this.txtSaveNotification, "操作完成".trans());
    }

    private void Button_Click_2(object sender, RoutedEventArgs e)
    {
        this.Refresh_Data_Source();
        MessageHelperUv.ShowSaveNotification(this.borderSaveNotification, this.txtSaveNotification, "已刷新！".trans());
    }

    // 右键菜单打开时更新菜单项状态
    private void ContextMenu_Opened(object sender, RoutedEventArgs e)
    {
        // Enables "mark completed" only for status 1 or 0.6, the same check
        // MenuItem_MarkAsCompleted_Click repeats. Enables "compose now" only for status 0.
        // Disabled items are dimmed, and their header changes when no task is selected.
        try
        {
            // 获取当前选中的任务
            var selectedTask = dg_queue.SelectedItem as ImportPrtTaskInfo;

            // 更新"手动标记为打印完成"菜单项状态
            if (selectedTask != null && (selectedTask.status == 1f || selectedTask.status == 0.6f))
            {
                // 只有"打印中"状态的任务可以标记完成
                menuItemMarkCompleted.IsEnabled = true;
                menuItemMarkCompleted.Opacity = 1.0;
                menuItemMarkCompleted.Header = "手动标记为 \"打印完成\"".trans();
            }
            else
            {
                // 禁用菜单项
                menuItemMarkCompleted.IsEnabled = false;
                menuItemMarkCompleted.Opacity = 0.5;

                // 根据不同情况显示不同的禁用提示
                if (selectedTask == null)
                {
                    menuItemMarkCompleted.Header = "手动标记为\"打印完成\"（请先选择任务）".trans();
                }
                else 
                {
                    menuItemMarkCompleted.Header = "手动标记为\"打印完成\"".trans();
                }
            }
            // 更新"直接合成，不再等待"菜单项状态
            if (selectedTask != null && selectedTask.status == 0f)
            {
                // 只有"排队中"状态的任务可以直接合成
                menuItemMarkNotWait.IsEnabled = true;
                menuItemMarkNotWait.Opacity = 1.0;
                menuItemMarkNotWait.Header = "直接合成，不再等待".trans();
            }
            else
            {
                // 禁用菜单项
                menuItemMarkNotWait.IsEnabled = false;
                menuItemMarkNotWait.Opacity = 0.5;

                // 根据不同情况显示不同的禁用提示
                if (selectedTask == null)
                {
                    menuItemMarkNotWait.Header = "直接合成，不再等待（请先选择任务）".trans();
                }
                else
                {
                    menuItemMarkNotWait.Header = "直接合成，不再等待".trans();
                }
            }
        }
        catch (Exception ex)
        {
            LogerUv.error("右键菜单打开事件处理失败：" + ex.Message + ex);
        }
    }

    /// <summary>
    /// Lets a status-0 task skip the wait for its group by setting not_wait_in_queue. The state
    /// check and confirmation repeat what the context menu enforces, because the handler can still
    /// be reached with a different selection.
    /// </summary>
    private  void  MenuItem_MarkAsCompleted_Click2(object sender, RoutedEventArgs e)
    {
          try
        {
            // 验证选择
            var selectedTask = dg_queue.SelectedItem as ImportPrtTaskInfo;
            if (selectedTask == null)
            {
                MessageBoxTrans.Show("请先选择要处理的任务！".trans(), "提示".trans(), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // 检查状态是否为"排队中"
            if (selectedTask.status != 0f)
            {
                MessageBoxTrans.Show(("只有\"排队中\"状态的任务才能进行该操作！\n\n当前状态：{0}".trans_fmt(selectedTask.ui_status)), "提示".trans(), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // 二次确认对话框
            var confirmMsg = ("确定要将该任务直接合成吗？\n\n序号：{0}\n当前状态：{1}".trans_fmt(
                selectedTask.shownumber, selectedTask.ui_status));
            // Only the flag is set here, with no save call. The queue helper reads it, and the
            // page just schedules a full grid refresh.
            if (MessageBoxTrans.Show(confirmMsg, "直接合成".trans(), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }
            // 标记为不再等待
            selectedTask.not_wait_in_queue = true;

            // 强制刷新列表显示
            this.Refresh_Data_Source();

            // 显示成功提示
            MessageHelperUv.ShowSaveNotification(this.borderSaveNotification, this.txtSaveNotification, "操作成功，请等待合成！".trans());
            LogerUv.info("手动确认直接合成任务 " + selectedTask.guid + " ，不再等待组，订单号：" + selectedTask.device_order_id);
        }
        catch (Exception ex)
        {
            LogerUv.error("手动确认直接合成任务失败：" + ex.Message + ex.ToString());
            MessageBoxTrans.Show("操作失败：{0}".trans_fmt(ex.Message), "错误".trans(), MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    // 手动标记为完成操作
    private void MenuItem_MarkAsCompleted_Click(object sender, RoutedEventArgs e)
    {
        // Force-completes a task through the helper by guid. It uses dg_queue.Items.Refresh rather
        // than the timer path, so the grid re-reads its rows at once.
        try
        {
            // 验证选择
            var selectedTask = dg_queue.SelectedItem as ImportPrtTaskInfo;
            if (selectedTask == null)
            {
                MessageBoxTrans.Show("请先选择要标记的任务！".trans(), "提示".trans(), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // 检查状态是否为"打印中"
            if (selectedTask.status != 1f && selectedTask.status != 0.6f)
            {
                // Statuses 1 and 0.6 are both accepted, matching the context menu rule. Any other
                // status is refused with its display text.
                MessageBoxTrans.Show("只有\"打印中\"状态的任务才能手动标记为完成！\n\n当前状态：{0}".trans_fmt(selectedTask.ui_status), "提示".trans(), MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            // 二次确认对话框
            var confirmMsg = ("确定要将任务标记为打印完成吗？\n\n序号：{0}\n当前状态：{1}\n订单号：{2}".trans_fmt(
                selectedTask.shownumber, selectedTask.ui_status, selectedTask.device_order_id));
            if (MessageBoxTrans.Show(confirmMsg, "确认标记".trans(), MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }
            // 手动标记为完成
            bool result = QueuePrintHelper.MarkTaskAsCompleted(selectedTask.guid);
            if (result)
            {
                // 强制刷新列表显示
                dg_queue.Items.Refresh();

                // 显示成功提示
                MessageHelperUv.ShowSaveNotification(this.borderSaveNotification, this.txtSaveNotification, "已成功标记为打印完成！".trans());
                LogerUv.info("手动标记任务 " + selectedTask.guid + " 为打印完成，订单号：" + selectedTask.device_order_id);
            }
            else
            {
                MessageBoxTrans.Show("标记失败，请查看日志了解详情。".trans(), "错误".trans(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        catch (Exception ex)
        {
            LogerUv.error("手动标记为打印完成失败：" + ex.Message + ex.ToString());
            MessageBoxTrans.Show("操作失败：{0}".trans_fmt(ex.Message), "错误".trans(), MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
    private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        try
        {
            // Shows the source image, imgpath, in the preview overlay.
            // Image_MouseLeftButtonDownSta does the same for imgpath_prt.
            var task = (sender as FrameworkElement)?.DataContext as ImportPrtTaskInfo;
            if (task == null) return;
            var imgFile = task.imgpath;
            if (string.IsNullOrEmpty(imgFile))
            {
                MessageBoxTrans.Show("未发现相关文件！".trans(), "", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if (!File.Exists(imgFile))
            {
                MessageBoxTrans.Show("未发现相关文件：{0}".trans_fmt(imgFile), "", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            imgshow.Source = new BitmapImage(new Uri(imgFile));
            imgshow.Visibility = Visibility.Visible;
            meshowContainer.Visibility = Visibility.Visible;
            // The title shows the order id and the file size in MB to two decimals. For example,
            // 3,145,728 bytes shows as 3.00M.
            tb_show_title.Text = task.device_order_id + "（" + (new FileInfo(imgFile).Length / 1024.0 / 1024.0).ToString("F2") + "M）";
            tb_show_title.Tag = imgFile;
            tb_show_title.TextDecorations = System.Windows.TextDecorations.Underline;
            tb_show_title.Cursor = Cursors.Hand;
            // Removing before adding keeps repeated previews from stacking handlers, which would
            // open several Explorer windows per click.
            tb_show_title.MouseLeftButtonDown -= Tb_show_title_MouseLeftButtonDown;
            tb_show_title.MouseLeftButtonDown += Tb_show_title_MouseLeftButtonDown;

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
            var task = (sender as FrameworkElement)?.DataContext as ImportPrtTaskInfo;
            if (task == null) return;
            var imgFile = task.imgpath_prt;
            if (string.IsNullOrEmpty(imgFile))
            {
                MessageBoxTrans.Show("未发现相关文件！".trans(), "", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if (!File.Exists(imgFile))
            {
                MessageBoxTrans.Show("未发现相关文件：{0}".trans_fmt(imgFile), "", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            imgshow.Source = new BitmapImage(new Uri(imgFile));
            imgshow.Visibility = Visibility.Visible;
            meshowContainer.Visibility = Visibility.Visible;
            tb_show_title.Text = task.device_order_id + "（" + (new FileInfo(imgFile).Length / 1024.0 / 1024.0).ToString("F2") + "M）";
            tb_show_title.Tag = imgFile;
            tb_show_title.TextDecorations = System.Windows.TextDecorations.Underline;
            tb_show_title.Cursor = Cursors.Hand;
            tb_show_title.MouseLeftButtonDown -= Tb_show_title_MouseLeftButtonDown;
            tb_show_title.MouseLeftButtonDown += Tb_show_title_MouseLeftButtonDown;

        }
        catch (Exception ex)
        {
            LogerUv.error(ex);
        }
    }
    // 点击标题打开当前预览文件所在目录
    private void Tb_show_title_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
        try
        {
            // Marked handled so the click does not also reach handlers further up the tree, such
            // as the preview container.
            e.Handled = true;
            var path = (sender as FrameworkElement)?.Tag as string;
            if (string.IsNullOrWhiteSpace(path))
            {
                // If the title has no stored path, the path of the currently shown image is used
                // instead.
                var bmp = imgshow?.Source as System.Windows.Media.Imaging.BitmapImage;
                if (bmp != null && bmp.UriSource != null) path = bmp.UriSource.LocalPath;
            }
            if (string.IsNullOrWhiteSpace(path) || !File.Exists(path))
            {
                MessageBoxTrans.Show("未发现相关文件！".trans(), "", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            path = Path.GetFullPath(path);
            // Opens Explorer with the file selected. The full path is quoted so spaces do not
            // split the argument.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                FileName = "explorer.exe",
                Arguments = $"/select,\"{path}\"",
                UseShellExecute = true
            });
        }
        catch (Exception ex)
        {
            LogerUv.error(ex);
            MessageBoxTrans.Show("打开文件目录失败：{0}".trans_fmt(ex.Message), "", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
    private void Button_Click_ClosePreview(object sender, RoutedEventArgs e)
    {
        try
        {
            // Clears the Source and the title's path, and detaches the click handler, so a closed
            // preview leaves no clickable title behind.
            this.meshowContainer.Visibility = Visibility.Hidden;
            this.imgshow.Visibility = Visibility.Hidden;
            this.imgshow.Source = null;
            tb_show_title.Tag = null;
            tb_show_title.TextDecorations = null;
            tb_show_title.Cursor = Cursors.Arrow;
            tb_show_title.MouseLeftButtonDown -= Tb_show_title_MouseLeftButtonDown;
        }
        catch (Exception ex)
        {
            LogerUv.error(ex);
        }
    }
    private void meshowContainer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
    {
      
    }

    /// <summary>
    /// When false, Loaded returns early and all helper event handlers ignore their messages. It is
    /// changed only through set_enable.
    /// </summary>
    private bool curr_enable = true;
    public void set_enable(bool v)
    {
        this.curr_enable = v;
    }

    internal bool PrtSettingChanged = false;

    /// <summary>
    /// Translates each TextBlock's text as it loads, using the same trans extension the constructor
    /// applies to the page.
    /// </summary>
    private void TextBlock_Loaded(object sender, RoutedEventArgs e)
    {
        (sender as FrameworkElement)!.trans();
    }
}
