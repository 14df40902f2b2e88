/*
 * Code-behind for a WPF Grid that shows the shared manual print queue from
 * QueuePrintHelper_Manual.instance in a DataGrid and lets the user add image tasks, cancel,
 * reprint, force merging or mark tasks complete. The helper's four events (error, info, state
 * change, printing-item change) are subscribed on construction and Loaded and dropped on Unloaded,
 * guarded by _eventsSubscribed so handlers are never attached twice. Because the grid is bound to
 * a plain List, every change is shown by setting ItemsSource to null and back, or by calling
 * Items.Refresh. Helper events and the per-item PropertyChangedChanged callback may come from
 * worker threads, so UI writes go through Dispatcher.Invoke. Image helpers build a dashed outline
 * of a picture's non-transparent shape into the cache folder.
 */
#pragma warning disable
using Demo.BadgePrint.WPF.Tool;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using RecChip;
using MessageBox = System.Windows.MessageBox;
using Image = System.Drawing.Image;
using Point = System.Drawing.Point;

namespace Demo.BadgePrint.WPF.Pages
{
    /// <summary>
    /// UC_PrtFast_Queue_Simple.xaml 的交互逻辑
    /// </summary>
    public partial class UC_PrtFast_Queue_Simple : Grid
    {
        /// <summary>
        /// The process-wide singleton queue. The task list and print state live there, so they
        /// outlive this control and are shared with any other view of the same helper.
        /// </summary>
        private QueuePrintHelper_Manual QueuePrintHelper = null;
        /// <summary>
        /// True while this control's four handlers are attached to the helper. The subscribe and
        /// unsubscribe methods read it so that the constructor and Loaded together still attach
        /// only once.
        /// </summary>
        private bool _eventsSubscribed = false;
        /// <summary>
        /// Ensures the grid scrolls to the printing item only the first time a non-null item is
        /// shown, so later updates do not keep yanking the user's scroll position.
        /// </summary>
        private bool first_show_print_item = true;
        internal bool PrtSettingChanged = false;

        public UC_PrtFast_Queue_Simple()
        {
            InitializeComponent();
            // The notification banner starts collapsed at zero height until
            // MessageHelperUv.ShowSaveNotification uses it.
            borderSaveNotification.Height = 0;
             
            // 添加加载和卸载事件处理器
            this.Loaded += UC_PrtFast_Queue_Loaded;
            // Loaded and Unloaded can fire repeatedly as the control enters and leaves the visual
            // tree. These handlers pair subscribe and unsubscribe so a detached page stops
            // receiving queue events.
            this.Unloaded += UC_PrtFast_Queue_Unloaded;
            
            QueuePrintHelper = QueuePrintHelper_Manual.instance;
            
            // 订阅事件
            SubscribeQueuePrintHelperEvents();
            
          
            // ItemsSource is cleared first so that a null helper leaves an empty grid rather than
            // a stale binding.
            dg_queue.ItemsSource = null;

            if (QueuePrintHelper != null)
            {
                dg_queue.ItemsSource = QueuePrintHelper.curr_import_prt_lst;

 
                if (QueuePrintHelper.curr_import_prt_lst != null)
                {
                    foreach (var ii in QueuePrintHelper.curr_import_prt_lst)
                    {
                        // Plain assignment replaces any callback set earlier, for example by
                        // another instance of this control. The items then report their changes to
                        // this view only.
                        ii.PropertyChangedChanged = Refresh_Queue_View;
                    }
                }

                // Waits one second on a pool thread, then shows whichever item is printing.
                // update_print_item_state marshals its own UI writes, so calling it off the UI
                // thread is fine.
                System.Threading.Tasks.Task.Run(new Action(() =>
                {
                    Thread.Sleep(1000);
                    update_print_item_state(QueuePrintHelper.curr_print_item);
                }));

            }



        }


 

        #region 事件处理方法

        /// <summary>
        /// Idempotent: it returns if already subscribed. It also removes each handler before adding
        /// it, so a delegate is never attached twice, even if the flag and the real subscriptions
        /// ever disagree.
        /// </summary>
        private void SubscribeQueuePrintHelperEvents()
        {
            if (QueuePrintHelper == null || _eventsSubscribed) return;

            // 取消之前可能的订阅
            QueuePrintHelper.ActionWhenMsgError -= QueuePrintHelper_ActionWhenMsgError;
            QueuePrintHelper.ActionWhenMsgInfo -= QueuePrintHelper_ActionWhenMsgInfo;
            QueuePrintHelper.ActionWhenStateChange -= QueuePrintHelper_ActionWhenStateChange;
            QueuePrintHelper.ActionWhenPrintItemChange -= QueuePrintHelper_ActionWhenPrintItemChange;

            // 重新订阅
            QueuePrintHelper.ActionWhenMsgError += QueuePrintHelper_ActionWhenMsgError;
            QueuePrintHelper.ActionWhenMsgInfo += QueuePrintHelper_ActionWhenMsgInfo;
            QueuePrintHelper.ActionWhenStateChange += QueuePrintHelper_ActionWhenStateChange;
            QueuePrintHelper.ActionWhenPrintItemChange += QueuePrintHelper_ActionWhenPrintItemChange;
            
            _eventsSubscribed = true;
        }

        /// <summary>
        /// Runs only when the flag says handlers are attached. It clears the flag so a later Loaded
        /// can subscribe again.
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
        /// Runs every time the control is loaded. It re-reads printer settings and the UV switch,
        /// so changes made elsewhere show up when the page is shown again.
        /// </summary>
        private void UC_PrtFast_Queue_Loaded(object sender, RoutedEventArgs e)
        {
            // 控件加载完成后订阅事件
            SubscribeQueuePrintHelperEvents();
            UC_PrtFast_SelectImg_Loaded();
            
            // 检查UV功能是否启用，更新蒙蔽层状态
            var appSettingsManager = AppSettingsManager.Instance;
            var mainWindowSettings = appSettingsManager.GetMainWindowSettings();
            // When UV is disabled the overlay appears and the main content is dimmed to 40%
            // opacity. IsHitTestVisible=false stops all mouse input to it, so no queue action can
            // be started.
            if (!mainWindowSettings.EnableUV)
            {
                bdUvDisabledOverlay.Visibility = Visibility.Visible;
                bdMainContent.Opacity = 0.4;
                bdMainContent.IsHitTestVisible = false;
            }
            else
            {
                bdUvDisabledOverlay.Visibility = Visibility.Collapsed;
                bdMainContent.Opacity = 1.0;
                bdMainContent.IsHitTestVisible = true;
            }
        }

        private void UC_PrtFast_Queue_Unloaded(object sender, RoutedEventArgs e)
        {
            // 控件卸载时退订事件
            UnsubscribeQueuePrintHelperEvents();
        }

       /// <summary>
       /// Shows the task now printing. Null means idle: the order and time fields reset to "--",
       /// the warning tip hides, and the tip text says no task is running. Otherwise it shows the
       /// seconds since first_print_time and the order id, with the remark in brackets when
       /// present. msg is accepted but not used here. Both branches use Dispatcher.Invoke, which
       /// blocks the calling thread until the UI thread has applied the change.
       /// </summary>
       private void update_print_item_state(ImportPrtTaskInfo item_prt_going, string msg = "")
        {
           


            if (item_prt_going == null)
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    tb_prt_order_no_time.Text = "--";
                    tb_prt_order_no.Text = "--";
                    bd_printing_warntip.Visibility = Visibility.Collapsed;
                    Update_Prt_Tip("暂无打印任务！");
                }));
                return;
            }

            this.Dispatcher.Invoke(new Action(() =>
            {
                // Elapsed whole seconds, rounded with Math.Round's default banker's rounding. For
                // example, 12.6 s shows "13 秒", while 12.5 s shows "12 秒".
                tb_prt_order_no_time.Text = Math.Round((DateTime.Now - item_prt_going.first_print_time.Value).TotalSeconds).ToString() + " 秒";
                tb_prt_order_no.Text = item_prt_going.device_order_id;
                if (!string.IsNullOrWhiteSpace(item_prt_going.remark))
                    tb_prt_order_no.Text += $" ({item_prt_going.remark})";

                //如果是第一次显示，那么需要滚动到可视区内-------------
                if (first_show_print_item)
                {
                    first_show_print_item = false;
                    // Brings the printing row into view once per control instance. This relies on
                    // the item being the same object held in the bound list.
                    dg_queue.ScrollIntoView(item_prt_going);
                }
            }));
        }

        #endregion
        /// <summary>
        /// QueuePrintHelper Message 事件处理程序
        /// </summary>
        private void QueuePrintHelper_ActionWhenMsgError(string msg)
        {
            // Helper errors are not shown as a popup. They replace the status tip text under the
            // current-task area.
            Update_Prt_Tip(msg);
        }

        /// <summary>
        /// QueuePrintHelper Message 事件处理程序
        /// </summary>
        private void QueuePrintHelper_ActionWhenMsgInfo(string msg)
        {
            // Info messages from the helper use the same transient banner as the page's own
            // confirmations.
            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, msg);
        }

        /// <summary>
        /// QueuePrintHelper Message 事件处理程序
        /// </summary>
        private void QueuePrintHelper_ActionWhenStateChange(float sta, string msg)
        {
            // The numeric state is ignored; only the message text is shown in the banner.
            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, msg);
        }

        /// <summary>
        /// QueuePrintHelper Message 事件处理程序
        /// </summary>
        private void QueuePrintHelper_ActionWhenPrintItemChange(ImportPrtTaskInfo item_prt_going, string msg)
        {
            update_print_item_state( item_prt_going, msg);
        }
  

        /// <summary>
        /// Fills the printer summary: "IP:port", channel fields and whether white ink is printed.
        /// It loads the template preview only when that file exists. Any failure, such as a bad
        /// URI, is swallowed, so the fields keep their previous text.
        /// </summary>
        private void UC_PrtFast_SelectImg_Loaded()
        {
            //打印机的一些参数
            try
            {
                var appSettingsManager = AppSettingsManager.Instance;
                var settings = appSettingsManager.GetMainWindowSettings();
                tb_ipport.Text = settings.PrintIP + ":" + settings.PrintPort;
                tb_channelinfo.Text = "货道类型：" + settings.Channel + "，货道：" + settings.ChannelType + "，" +
                                      (settings.PrintWhite == true ? "打印白墨" : "不打印白墨");
                if (File.Exists(settings.TemplateImagePath))
                    imgtmplt.Source = new BitmapImage(new Uri(settings.TemplateImagePath));
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Replaces the image with a dashed outline of its opaque shape and writes it as PNG. When
        /// no output path is given, it writes a GUID-named file under the app's cache folder. A
        /// missing input or any drawing error is logged instead of thrown, so callers get no signal
        /// of failure.
        /// </summary>
        private void make_dash_outter(string imgfile, string outputfile = null, int lineWidth = 2,
            int dashLength = 10, int gapLength = 5)
        {
            try
            {
                if (!File.Exists(imgfile)) throw new FileNotFoundException("输入图像文件不存在", imgfile);

                // 如果没有指定输出文件，则自动生成一个
                if (string.IsNullOrEmpty(outputfile))
                {
                    var cachesaveDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cache");
                    if (!Directory.Exists(cachesaveDir))
                        Directory.CreateDirectory(cachesaveDir);
                    outputfile = Path.Combine(cachesaveDir, $"dash_border_{Guid.NewGuid()}.png");
                }

                // 加载图像
                using (var srcImage = Image.FromFile(imgfile) as Bitmap)
                {
                    if (srcImage == null) throw new InvalidOperationException("无法加载图像文件");

                    var lb = new LockBitmap(srcImage);
                    lb.LockBits(System.Drawing.Imaging.ImageLockMode.ReadWrite);

                    var width = lb.Width;
                    var height = lb.Height;

                    var rtall = new Rectangle(0, 0, srcImage.Width, srcImage.Height);
                    //计算出要查看的区域
                    var rt = new Rectangle();
                    // Inflating an empty rectangle at the origin centres it on (0,0). lineWidth 2
                    // gives X=-2, Y=-2, width 4, height 4. The points GetPsInEllipse returns for
                    // it are then used as neighbour offsets around each pixel.
                    rt.Inflate(lineWidth, lineWidth);
                    var pois = ImgHelperExtUv.GetPsInEllipse(rt);
                    // 第一步：扫描图像，找出边缘
                    var borderPixels = new bool[width, height];

                    // First pass: a pixel is a border pixel when it has alpha above zero and at
                    // least one offset neighbour inside the image is fully transparent (alpha 0).
                    // Neighbours outside the bitmap are skipped by rtall.Contains, so an opaque
                    // pixel at the picture edge is not border unless it also touches transparency.
                    for (var y = 0; y < height; y++)
                    for (var x = 0; x < width; x++)
                    {
                        //先判断源本是不是有色的
                        var isss = lb.GetPixel(x, y).A > 0;
                        if (!isss) continue;


                        //判断周围是否有透明像素
                        var t = pois.Select(a => new Point(a.X + x, a.Y + y))
                            .Any(a => rtall.Contains(a) && lb.GetPixel(a.X, a.Y).A == 0);
                        borderPixels[x, y] = t;
                    }

                    // 设置虚线颜色
                    var lineColor = Color.Red;
                    // 第二步：根据边缘创建虚线效果
                    for (var y = 0; y < height; y++)
                    for (var x = 0; x < width; x++)
                        if (borderPixels[x, y])
                        {
                            // 判断是否在虚线段上
                            var patternIndex = (x + y) % (dashLength + gapLength);
                            if (patternIndex < dashLength)
                                // 在虚线段上，绘制虚线颜色
                                lb.SetPixel(x, y, lineColor);
                            else
                                // 在虚线间隔中，设置为透明
                                lb.SetPixel(x, y, Color.Transparent);
                        }
                        else
                        {
                            // Every non-border pixel is cleared as well, so the saved image
                            // contains only the red dashes on a transparent background.
                            lb.SetPixel(x, y, Color.Transparent);
                        }

                    // 解锁位图
                    lb.UnlockBits();

                    // 保存结果
                    srcImage.Save(outputfile, System.Drawing.Imaging.ImageFormat.Png);
                    srcImage.Dispose();
                    LogerUv.info($@"虚线边框图像已保存到: {outputfile}");
                }
            }
            catch (Exception ex)
            {
                LogerUv.error($@"生成虚线边框失败: {ex.Message}{ex}");
            }
        }

        /// <summary>
        /// Builds a 500×500 black PNG in the cache folder and passes it to
        /// Prt_Common.MakePrintFile_FromSavedConfig. The resulting file is then outlined with
        /// 5-pixel dashes of 10 on and 20 off. Errors are caught and ignored.
        /// </summary>
        private void Make_bg_hole()
        {
            try
            {
                var cachesaveDir = AppDomain.CurrentDomain.BaseDirectory + "cache";
                if (!Directory.Exists(cachesaveDir)) Directory.CreateDirectory(cachesaveDir);
                // cachesaveDir is reused here to hold the full path of the merged output file,
                // which later becomes the input of make_dash_outter.
                cachesaveDir = AppDomain.CurrentDomain.BaseDirectory + "cache" + @"\merge-" + Guid.NewGuid() + ".png";
                var outpath = "";
                var pat1 = AppDomain.CurrentDomain.BaseDirectory + "cache" + @"\merge-" + Guid.NewGuid() + ".png";

                //创建图片对象
                var pic = new Bitmap(500, 500);
                // The bitmap is saved and then disposed along with its Graphics. Only the file on
                // disk is passed on.
                var g = Graphics.FromImage(pic);
                g.Clear(Color.Black);
                pic.Save(pat1);
                pic.Dispose();
                g.Dispose();

                var pbool = Prt_Common.MakePrintFile_FromSavedConfig(pat1, cachesaveDir, out outpath);

                //合成后的文件
                var pathdstout = AppDomain.CurrentDomain.BaseDirectory + "cache" + @"\merge-" + Guid.NewGuid() +
                                 ".png";
                make_dash_outter(cachesaveDir, pathdstout, 5, 10, 20);
            }
            catch (Exception ex)
            {
            }
        }

        static string curr_slt_userfile = "";
        
        /// <summary>
        /// Safe to call from any thread: the text write is marshalled onto the UI thread and waits
        /// for it.
        /// </summary>
        private void Update_Prt_Tip(string str)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                tb_prt_going_msg.Text = str;
            }));
        }

        /// <summary>
        /// 更新数据源，一般用于重新排序那些项目和突然插入数据
        /// </summary>
        private void Refresh_Data_Source()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                dg_queue.ItemsSource = null;
                dg_queue.ItemsSource = curr_import_prt_lst;
            }));
        }

        /// <summary>
        /// Callback given to each task item. Calls from other threads re-enter through
        /// Dispatcher.Invoke. Both branches end up rebinding the grid to the same helper list,
        /// whether or not an item is passed.
        /// </summary>
        private void Refresh_Queue_View(ImportPrtTaskInfo info)
        {
            // 确保在UI线程执行
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(new Action(() => Refresh_Queue_View(info)));
                return;
            }

            if (info == null)
            {
                Refresh_Data_Source();
            }
            else
            {
                dg_queue.ItemsSource = null;
                dg_queue.ItemsSource = QueuePrintHelper.curr_import_prt_lst;
            }

        }


        /// <summary>
        /// Adds each file chosen in a multi-select dialog as its own task with a fresh GUID. On the
        /// first failure, whether a null result or an exception, it shows the file name and stops.
        /// Files added before that stay queued, and later ones are not tried.
        /// </summary>
        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            try
            {
                var dlg = new OpenFileDialog();
                dlg.Multiselect = true;
                var res = dlg.ShowDialog();
                if (!(res ?? false)) return;
                if (dlg.FileNames.Length == 0) return;
                if (this.QueuePrintHelper == null) return;
               
                // 逐个添加任务
                foreach (var filePath in dlg.FileNames)
                {
                    try
                    {
                        var prtinfo = QueuePrintHelper.Add_One_Img_Task(filePath, Guid.NewGuid().ToString());
                        
                        if (prtinfo == null) // 添加失败（文件不存在或分辨率过大）
                        {
                            MessageBox.Show($"新增失败：{filePath}");
                            break;
                        }
                        else
                        {
                            // New tasks get the same refresh callback as the items wired in the
                            // constructor, so their later changes update this grid.
                            prtinfo.PropertyChangedChanged = Refresh_Queue_View;
                            Refresh_Data_Source();
                            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, "任务已加入队列！");
                        }
                    }
                    catch (Exception exx)
                    {
                        MessageBox.Show($"新增失败：{filePath}:{exx.Message}");
                        break;
                    }
                } 
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
            }
        }

        #region 256位专用

        /// <summary>
        /// Shortcut to the helper's live list. It returns the same object the grid is bound to, so
        /// it throws if the helper is null.
        /// </summary>
        private List<ImportPrtTaskInfo> curr_import_prt_lst
        {
            get
            {
                return this.QueuePrintHelper.curr_import_prt_lst;
            }
        }
        #endregion

        /// <summary>
        /// Appends a line stamped HH:mm:ss.fff to a TextBox and scrolls to the end. It is
        /// marshalled to the UI thread, and any error while writing is ignored.
        /// </summary>
        private void LogToUI(TextBox tb, string msg)
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                try
                {
                    tb.AppendText($"{DateTime.Now:HH:mm:ss.fff} {msg}\r\n");
                    tb.ScrollToEnd();
                }
                catch (Exception)
                {
                }
            }));
        }



        /// <summary>
        /// Cancels the row's task after confirmation. Status 3 is set on the task and on every
        /// other task sharing its imgpath_prt, meaning tasks merged into the same print image. The
        /// whole set is then passed to update_device_data.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            var iminfo = (sender as FrameworkElement).DataContext as ImportPrtTaskInfo;
            if (iminfo == null) return;
 
            string txt = $"是否确认取消该任务？（该操作不会删除数据）";
            var result = MessageBox.Show(txt, "确认", MessageBoxButton.YesNo);
            if (result != MessageBoxResult.Yes) return;

            // Must be read before the status is overwritten with 3 below. Only tasks at 0.6 also
            // get a cancel request sent to the printer.
            bool isInHardware = (iminfo.status == 0.6f);

            var listprintend = new List<ImportPrtTaskInfo>();
            listprintend.Add(iminfo);

            if (!string.IsNullOrWhiteSpace(iminfo.imgpath_prt))
            {
                var idlist = curr_import_prt_lst.Where(a => a.imgpath_prt == iminfo.imgpath_prt && a != iminfo)
                    .ToList();
                if (idlist.Any())
                {
                    listprintend.AddRange(idlist);
                }
            }
            // 批量设置状态
            foreach (var item in listprintend)
            {
                item.status = 3f;
            }

             
            QueuePrintHelper_Manual.instance.update_device_data(listprintend);

            if (isInHardware)
            {
                // The printer call runs on a pool thread and cancels only the clicked task's
                // device_task_id. A failed request shows a message box, and exceptions from the
                // call are swallowed.
                System.Threading.Tasks.Task.Run(new Action(async () =>
                {
                    try
                    {
                        var manager = PrinterClientManager.Instance;
                        var cancelled = await manager.CancelPrintTaskAsync(iminfo.device_task_id);
                        
                        if (cancelled)
                        {
                            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, "成功发送了取消命令：" + iminfo.device_task_id);
                             
                        }
                        else
                        {
                            MessageBox.Show("发送取消命令失败：" + iminfo.device_task_id);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }));

            }
        }

        /// <summary>
        /// 重新打印按钮点击事件
        /// </summary>
        private void Button_Click_Reprint(object sender, RoutedEventArgs e)
        {
            // Puts the task back to status 0, the state the other handlers treat as queued. It
            // clears its device order and status so it is picked up again, then only refreshes the
            // grid; nothing is sent to the helper here.
            var iminfo = (sender as FrameworkElement).DataContext as ImportPrtTaskInfo;
            if (iminfo == null) return;

            // 重置状态为排队中
            iminfo.status = 0f;
            iminfo.remark = "等待重新打印";
            iminfo.device_order_id = null;
            iminfo.device_status = null;
            iminfo.status_update_time = DateTime.Now;

            // 刷新UI
            Refresh_Data_Source();

            // 显示成功提示
            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, "任务已重新加入打印队列！");
        }
 
 

        /// <summary>
        /// Shows a fixed help text describing when a queued photo is merged, uploaded and sent to
        /// the printer.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            string str = @"
对新入队的照片A，是否开始合成打印图，遵循以下原则：
1，如果A与客户端“排队中”的其他照片，凑够了有效孔位数，则A进入合成
2，如果此时的打印机，没有打印中的订单，也没有等候中的订单，并且在A之后5秒内都没有等待新的照片来，则A进入合成
3，如果此时的打印机，有打印中的订单，或有等候中的订单，并且A与客户端“排队中”的其他照片无法凑够有效孔位数，则A始终不合成

全局其他规则：
1，只要合成好的照片，就立即上传七牛云；
2，只要成功上传到七牛云的照片，就立即发送到打印机；
";
            MessageBox.Show(str, "打印处理规律");
        }

        /// <summary>
        /// Clears all queue data through the helper after a confirmation, then rebinds the grid. It
        /// returns early if the list is null or empty.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var lst = curr_import_prt_lst;
            if (lst == null) return;
            if (lst.Count == 0) return;
            var result = MessageBox.Show($"数据清空后将不可恢复，是否继续？", "清空提醒", MessageBoxButton.YesNo);
            if (result != MessageBoxResult.Yes) return;
            QueuePrintHelper.clear_data();
            dg_queue.ItemsSource = null;
            dg_queue.ItemsSource = this.QueuePrintHelper.curr_import_prt_lst;
            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, "操作完成");
        }

        /// <summary>
        /// Manual refresh: rebinds the grid so the current contents of the helper's list are
        /// redrawn.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            dg_queue.ItemsSource = null;
            dg_queue.ItemsSource = this.QueuePrintHelper.curr_import_prt_lst;

            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, "已刷新！");
        }

        /// <summary>
        /// 右键菜单打开事件 - 动态启用/禁用菜单项
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            try
            {
                var selectedItem = dg_queue.SelectedItem as ImportPrtTaskInfo;

                // 打印中的任务才可手动标记为完成
                if (selectedItem != null && (selectedItem.status == 1f || selectedItem.status == 0.6f))
                {
                    menuItemMarkCompleted.IsEnabled = true;
                    menuItemMarkCompleted.Opacity = 1.0;
                    menuItemMarkCompleted.Header = "手动标记为 \"打印完成\"";
                }
                else
                {
                    menuItemMarkCompleted.IsEnabled = false;
                    menuItemMarkCompleted.Opacity = 0.5;
                    if (selectedItem == null)
                    {
                        menuItemMarkCompleted.Header = "手动标记为\"打印完成\"（请先选择任务）";
                    }
                    else
                    {
                        menuItemMarkCompleted.Header = "手动标记为\"打印完成\"";
                    }
                }

                // 直接合成菜单项
                // 仅当状态为排队中时可用
                if (selectedItem != null && selectedItem.status == 0f)
                {
                    menuItemMarkNotWait.IsEnabled = true;
                    menuItemMarkNotWait.Opacity = 1.0;
                    menuItemMarkNotWait.Header = "直接合成，不再等待";
                }
                else
                {
                    menuItemMarkNotWait.IsEnabled = false;
                    menuItemMarkNotWait.Opacity = 0.5;
                    if (selectedItem == null)
                    {
                        menuItemMarkNotWait.Header = "直接合成，不再等待（请先选择任务）";
                    }
                    else
                    {
                        menuItemMarkNotWait.Header = "直接合成，不再等待";
                    }
                }
            }
            catch (Exception ex)
            {
                LogerUv.error("右键菜单打开事件处理失败：" + ex.Message + ex);
            }
        }

        /// <summary>
        /// 直接合成，不再等待
        /// </summary>
        private void MenuItem_MarkAsCompleted_Click2(object sender, RoutedEventArgs e)
        {
            try
            {
                var selectedItem = dg_queue.SelectedItem as ImportPrtTaskInfo;

                if (selectedItem == null)
                {
                    MessageBox.Show("请先选择要处理的任务！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                if (selectedItem.status != 0f)
                {
                    MessageBox.Show("只有\"排队中\"状态的任务才能进行该操作！\n\n当前状态：" + selectedItem.ui_status,
                        "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                string confirmMsg = $"确定要将该任务直接合成吗？\n\n序号：{selectedItem.shownumber}\n当前状态：{selectedItem.ui_status}";
                if (MessageBox.Show(confirmMsg, "直接合成", MessageBoxButton.YesNo, MessageBoxImage.Question) !=
                    MessageBoxResult.Yes)
                {
                    return;
                }

                // 设置不再等待标志（绕过等待机制，直接合成）
                selectedItem.not_wait_in_queue = true;
                bool success = true;

                if (success)
                {
                    // Items.Refresh re-reads the existing rows without rebinding, so the changed
                    // flag shows up in the grid.
                    dg_queue.Items.Refresh();
                    MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification,
                        "操作成功，请等待合成！");
                    LogerUv.info("手动确认直接合成任务 " + selectedItem.guid + " ，不再等待组，订单号：" + selectedItem.device_order_id);
                }
                else
                {
                    MessageBox.Show("手动确认直接合成任务，请查看日志了解详情。", "错误", MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                LogerUv.error("手动确认直接合成任务失败：" + ex.Message + ex);
                MessageBox.Show("操作失败：" + ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Marks the selected task as printed after checking it is at status 1 or 0.6 and
        /// confirming. The helper looks the task up by guid. A false result shows an error box, and
        /// exceptions are logged and shown.
        /// </summary>
        private void MenuItem_MarkAsCompleted_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var selectedItem = dg_queue.SelectedItem as ImportPrtTaskInfo;

                if (selectedItem == null)
                {
                    MessageBox.Show("请先选择要标记的任务！", "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // 状态检查：只有状态为 1 和 0.6 的任务可以标记为完成
                if (selectedItem.status != 1f && selectedItem.status != 0.6f)
                {
                    MessageBox.Show("只有\"打印中\"状态的任务才能手动标记为完成！\n\n当前状态：" + selectedItem.ui_status, 
                        "提示", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                string confirmMsg = $"确定要将任务标记为打印完成吗？\n\n序号：{selectedItem.shownumber}\n当前状态：{selectedItem.ui_status}\n订单号：{selectedItem.device_order_id}";
            if (MessageBox.Show(confirmMsg, "确认标记", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
            {
                return;
            }

                // 调用 QueuePrintHelper 的标记方法
                bool success = QueuePrintHelper.MarkTaskAsCompleted(selectedItem.guid);

                if (success)
            {
                // 刷新 DataGrid
                dg_queue.Items.Refresh();
                MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, "已成功标记为打印完成！");
                LogerUv.info("手动标记任务 " + selectedItem.guid + " 为打印完成，订单号：" + selectedItem.device_order_id);
                }
                else
                {
                    MessageBox.Show("标记失败，请查看日志了解详情。", "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
            }
            catch (Exception ex)
            {
                LogerUv.error("手动标记为打印完成失败：" + ex.Message + ex);
                MessageBox.Show("操作失败：" + ex.Message, "错误", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        #region 预览功能

        /// <summary>
        /// Opens the preview overlay with the task's source image (imgpath) and titles it with the
        /// order id, or an empty title when there is none. A missing path or file shows an error
        /// instead.
        /// </summary>
        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var iminfo = (sender as FrameworkElement).DataContext as ImportPrtTaskInfo;
                if (iminfo == null) return;
                var path = iminfo.imgpath;
                if (string.IsNullOrEmpty(path))
                {
                    MessageBox.Show($"未发现相关文件！", "", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (!File.Exists(path))
                {
                    MessageBox.Show($"未发现相关文件：" + path, "", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                imgshow.Source = new BitmapImage(new Uri(path));
                imgshow.Visibility = Visibility.Visible;
                meshowContainer.Visibility = Visibility.Visible;
                tb_show_title.Text = iminfo.device_order_id ?? "";
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
            }
        }
        
        /// <summary>
        /// Same as the source preview but shows imgpath_prt, the image path the cancel handler uses
        /// to find tasks sharing one print image.
        /// </summary>
        private void Image_MouseLeftButtonDownSta(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var iminfo = (sender as FrameworkElement).DataContext as ImportPrtTaskInfo;
                if (iminfo == null) return;
                var path = iminfo.imgpath_prt;
                if (string.IsNullOrEmpty(path))
                {
                    MessageBox.Show($"未发现相关文件！", "", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                if (!File.Exists(path))
                {
                    MessageBox.Show($"未发现相关文件：" + path, "", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                imgshow.Source = new BitmapImage(new Uri(path));
                imgshow.Visibility = Visibility.Visible;
                meshowContainer.Visibility = Visibility.Visible;
                tb_show_title.Text = iminfo.device_order_id ?? "";

            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
            }
        }

        /// <summary>
        /// Hides the overlay and clears imgshow.Source so the image object is no longer referenced
        /// by the control.
        /// </summary>
        private void Button_Click_ClosePreview(object sender, RoutedEventArgs e)
        {
            try
            {
                meshowContainer.Visibility = Visibility.Collapsed;
                imgshow.Visibility = Visibility.Collapsed;
                imgshow.Source = null;
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
            }
        }

        private void meshowContainer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        #endregion
    }
 
}
