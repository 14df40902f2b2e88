/*
 * Runs a WPF page for an automatic print queue held by the shared QueuePrintHelper_Auto instance.
 * The constructor binds the DataGrid to the helper's task list and hooks each task's change
 * callback. It also subscribes to the helper's error, info, state and current-item events, starts
 * the helper's services, and after one second shows the current print item. Loaded and Unloaded
 * add and remove those handlers through a flag. Button and menu handlers add, delete, requeue,
 * clear or complete tasks, then rebind the grid; callbacks from other threads reach the controls
 * through Dispatcher.Invoke.
 */
using Demo.BadgePrint.WPF.Tool;
using Lib.Trans;
using Microsoft.Win32;
using RecChip;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static System.UiTransExt;

namespace Demo.BadgePrint.WPF.Pages
{
    public partial class UC_PrtFast_Queue : Grid
    {
        // 存储当前选中/最新打印的图像路径
        private static string curr_slt_userfile = "";

        // 打印助手的队列任务管理

        private Tool.QueuePrintHelper_Auto QueuePrintHelper = null;
        
        // 事件订阅状态标记
        private bool _eventsSubscribed = false;

        /// <summary>
        /// Builds the page and starts the queue. It subscribes to the helper's events right away,
        /// so updates arrive even before the first Loaded event.
        /// </summary>
        public UC_PrtFast_Queue()
        {
            InitializeComponent();
            UiTransExt.trans(this);
            // A height of zero keeps the notification strip collapsed until
            // MessageHelperUv.ShowSaveNotification uses it.
            borderSaveNotification.Height = 0;
            
            // 注册控件的Loaded/Unloaded事件，用于管理页面切换时的事件订阅
            this.Loaded += UC_PrtFast_Queue_Loaded;
            this.Unloaded += UC_PrtFast_Queue_Unloaded;

            // Takes the shared helper instance. The list, events and services used below all
            // belong to it, not to this page.
            QueuePrintHelper = Tool.QueuePrintHelper_Auto.instance;
            SubscribeQueuePrintHelperEvents();
            // Clearing ItemsSource first makes the grid rebuild its rows. A List gives no change
            // notice, and setting the same reference again would not refresh the rows. The same
            // null-then-set pattern is used throughout this class.
            dg_queue.ItemsSource = null;
            dg_queue.ItemsSource = QueuePrintHelper.curr_import_prt_lst;

            // Each task already in the list gets Refresh_Queue_View as its change callback, so
            // property changes on that task rebind the grid.
            if (QueuePrintHelper.curr_import_prt_lst != null)
            {
                foreach (ImportPrtTaskInfo qprt in QueuePrintHelper.curr_import_prt_lst)
                {
                    qprt.PropertyChangedChanged = Refresh_Queue_View;
                }
            }

            //启动打印列表
            QueuePrintHelper.Service_StartAll();

            // Runs on a pool thread and waits one second before showing the current item.
            // update_print_item_state marshals its work to the UI thread through the Dispatcher.
            System.Threading.Tasks.Task.Run(new Action(() =>
            {
                System.Threading.Thread.Sleep(1000);
                update_print_item_state(QueuePrintHelper.curr_print_item, "");
            }));

        }
        /// <summary>
        /// Attaches the four helper handlers. It does nothing when there is no helper, or when the
        /// flag shows they are already attached.
        /// </summary>
        private void SubscribeQueuePrintHelperEvents()
        {
            // The constructor sets the flag, so the first Loaded event returns here without
            // attaching the handlers a second time.
            if (QueuePrintHelper == null || _eventsSubscribed) return;
            
            // 先取消可能存在的旧订阅
            QueuePrintHelper.ActionWhenMsgError -= QueuePrintHelper_ActionWhenMsgError;
            QueuePrintHelper.ActionWhenMsgInfo -= QueuePrintHelper_ActionWhenMsgInfo;
            QueuePrintHelper.ActionWhenStateChange -= QueuePrintHelper_ActionWhenStateChange;
            QueuePrintHelper.ActionWhenPrintItemChange -= QueuePrintHelper_ActionWhenPrintItemChange;
            
            // 订阅事件
            QueuePrintHelper.ActionWhenMsgError += QueuePrintHelper_ActionWhenMsgError;
            QueuePrintHelper.ActionWhenMsgInfo += QueuePrintHelper_ActionWhenMsgInfo;
            QueuePrintHelper.ActionWhenStateChange += QueuePrintHelper_ActionWhenStateChange;
            QueuePrintHelper.ActionWhenPrintItemChange += QueuePrintHelper_ActionWhenPrintItemChange;
            
            // Unloaded clears this flag, and the next Loaded attaches the handlers again, so a
            // page that is hidden and shown keeps exactly one set.
            _eventsSubscribed = true;
        }
        
        /// <summary>
        /// 取消订阅QueuePrintHelper的事件
        /// </summary>
        private void UnsubscribeQueuePrintHelperEvents()
        {
            // Returns at once if nothing is attached, so calling it twice does no harm.
            if (QueuePrintHelper == null || !_eventsSubscribed) return;
            
            // 取消订阅事件
            QueuePrintHelper.ActionWhenMsgError -= QueuePrintHelper_ActionWhenMsgError;
            QueuePrintHelper.ActionWhenMsgInfo -= QueuePrintHelper_ActionWhenMsgInfo;
            QueuePrintHelper.ActionWhenStateChange -= QueuePrintHelper_ActionWhenStateChange;
            QueuePrintHelper.ActionWhenPrintItemChange -= QueuePrintHelper_ActionWhenPrintItemChange;
            
            _eventsSubscribed = false;
        }
        /// <summary>
        /// 页面Loaded事件处理，每次页面显示时重新订阅事件并加载设置
        /// </summary>
        private void UC_PrtFast_Queue_Loaded(object sender, RoutedEventArgs e)
        {


            // 重新订阅事件（确保没有重复订阅）
            SubscribeQueuePrintHelperEvents();
            
            // 调用原有的加载逻辑
            UC_PrtFast_SelectImg_Loaded();
        }

        /// <summary>
        /// 页面Unloaded事件处理，取消事件订阅
        /// </summary>
        private void UC_PrtFast_Queue_Unloaded(object sender, RoutedEventArgs e)
        {
            // 取消订阅事件
            UnsubscribeQueuePrintHelperEvents();
        }
        /// <summary>
        /// Starts true. The grid scrolls to the current print item only the first time this
        /// instance shows one.
        /// </summary>
        bool first_show_print_item = true;

        /// <summary>
        /// Shows the item now printing, or an idle state when the item is null. All control changes
        /// run inside Dispatcher.Invoke, so callers may be on any thread.
        /// </summary>
        private void update_print_item_state(ImportPrtTaskInfo item_prt_going, string msg = "")
        {


            if (item_prt_going == null)
            {
                // The idle state sets both labels to "--", hides the warning and the image
                // background, drops the image and its Tag, and shows the no-task tip.
                this.Dispatcher.Invoke(() =>
                {
                    //界面刷新代码
                    tb_prt_order_no_time.Text = "--";
                    tb_prt_order_no.Text = "--";
                    //隐藏打印警示
                    bd_printing_warntip.Visibility = Visibility.Collapsed;
                    img_fastslt_imgrst_bg.Visibility = Visibility.Collapsed;
                    //清空选择的文件
                    img_fastslt_imgrst.Source = null;
                    // The Tag has to be cleared here, because the branch below compares it with
                    // the item's path to decide whether to reload the image.
                    img_fastslt_imgrst.Tag = null;

                    //提示暂无任务
                    Update_Prt_Tip(trans("暂无打印任务！"));
                });
            }
            if (item_prt_going != null)
            {

                // The elapsed label is the time since first_print_time, rounded to whole seconds.
                // For example, a first print 42.6 s ago shows as 43 followed by the translated
                // seconds suffix.
                this.Dispatcher.Invoke(() =>
                {
                    //界面刷新代码
                    tb_prt_order_no_time.Text = trans_fmt("{0}{1}", Math.Round((DateTime.Now - item_prt_going.first_print_time.Value).TotalSeconds), trans(" 秒"));
                    // The order id is shown, with the remark added in parentheses when the remark
                    // is not blank.
                    tb_prt_order_no.Text = item_prt_going.device_order_id;
                    if(!string.IsNullOrWhiteSpace(item_prt_going.remark))
                    {
                        //展示打印备注信息
                        tb_prt_order_no.Text += $" ({item_prt_going.remark})";
                    }
                    // The Tag holds the path of the image on display. Image, warning and message
                    // are reset only when the printing item's image path changes, not on every
                    // update.
                    if (img_fastslt_imgrst.Tag?.ToString() != item_prt_going.imgpath_prt)
                    {
                        // If the file is missing, the previous image stays on display. The Tag
                        // still takes the new path, so the missing file is not checked again on
                        // later updates.
                        if (System.IO.File.Exists(item_prt_going.imgpath_prt)) img_fastslt_imgrst.Source = new BitmapImage(new Uri(item_prt_going.imgpath_prt));
                        img_fastslt_imgrst.Tag = item_prt_going.imgpath_prt;
                        bd_printing_warntip.Visibility = Visibility.Visible;
                        img_fastslt_imgrst_bg.Visibility = Visibility.Visible;
                        //清空错误信息展示区
                        tb_prt_going_msg.Text = "";
                        Update_Prt_Tip("");
                    }
                    // This happens once per page instance, so later item changes do not scroll the
                    // grid away from where the user left it.
                    if (first_show_print_item)
                    {
                        first_show_print_item = false;
                        dg_queue.ScrollIntoView(item_prt_going);
                    }
                });
            }
        }
        /// <summary>
        /// Helper error messages go to the print-tip text block, where they replace any earlier
        /// tip.
        /// </summary>
        private void QueuePrintHelper_ActionWhenMsgError(string msg)
        {
            Update_Prt_Tip(msg);
        }
        /// <summary>
        /// Info messages are translated and shown in the notification strip; a null message becomes
        /// an empty string.
        /// </summary>
        private void QueuePrintHelper_ActionWhenMsgInfo(string msg)
        {
            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification,  trans(msg ?? string.Empty));
        }
        /// <summary>
        /// State changes show only the translated message, in the same notification strip.
        /// </summary>
        private void QueuePrintHelper_ActionWhenStateChange(float sta, string msg)
        {
            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, trans(msg ?? string.Empty));
        }
        //------------------------
        private void QueuePrintHelper_ActionWhenPrintItemChange(Tool.ImportPrtTaskInfo item_prt_going, string msg)
        {
            update_print_item_state(item_prt_going, msg);
        }

        //------------------------
        internal bool PrtSettingChanged = false;

        /// <summary>
        /// Fills the header from the main window settings: the printer address and port joined by a
        /// colon, the channel fields, and whether white ink is printed.
        /// </summary>
        private void UC_PrtFast_SelectImg_Loaded()
        {
            try
            {
                var settingsManager = AppSettingsManager.Instance;
                var settings = settingsManager.GetMainWindowSettings();

                var MackClient = settings;
                // The address and port are joined as-is, with no check for empty values.
                tb_ipport.Text = MackClient.PrintIP + ":" + MackClient.PrintPort;
                string whitestr = MackClient.PrintWhite ? trans("打印白墨") : trans("不打印白墨");
                // The white-ink flag chooses between the two translated phrases before the channel
                // line is formatted.
                tb_channelinfo.Text = trans_fmt("货道类型：{0}，货道：{1}，{2}", MackClient.Channel, MackClient.ChannelType, whitestr);

                // 加载需加载的模板图片等设置项
                if (System.IO.File.Exists(MackClient.TemplateImagePath)) imgtmplt.Source = new BitmapImage(new Uri(MackClient.TemplateImagePath));
            }
            catch (Exception ex)
            {
                // Any failure is logged only, leaving the header fields that were set before the
                // failure.
                LogerUv.error(ex);
            }
        }



        // 虚线边框生成 制作 - 验证是否可行
        void make_dash_outter(string imgfile, string outputfile = null, int lineWidth = 2, int dashLength = 10, int gapLength = 5)
        {
            // Writes a PNG that keeps only a dashed red line along the edges of the image's opaque
            // area; every other pixel becomes transparent. Every exception, a missing input
            // included, is caught and logged, and no output file is written.
            try
            {
                // 检查输入文件是否存在
                if (!System.IO.File.Exists(imgfile))
                {
                    throw new System.IO.FileNotFoundException("输入图像文件不存在", imgfile);
                }

                // 如果没有指定输出路径，自动生成
                if (string.IsNullOrEmpty(outputfile))
                {
                    // 获取当前应用程序的实际运行目录
                    string cacheDir = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cache");
                    if (!System.IO.Directory.Exists(cacheDir))
                        System.IO.Directory.CreateDirectory(cacheDir);

                    // Without an output path, the file goes into a cache folder under the
                    // application directory with a GUID name, so each call makes a new file.
                    outputfile = System.IO.Path.Combine(cacheDir, $"dash_border_{Guid.NewGuid()}.png");
                }

                // 加载原图
                System.Drawing.Bitmap myBitmap = ImgHelperExtUv.ToImgFromFile(imgfile) as System.Drawing.Bitmap;
                if (myBitmap == null)
                {
                    throw new InvalidOperationException("无法加载图像文件");
                }

                // 使用LockBitmap获得最快速度处理
                LockBitmap lb = new LockBitmap(myBitmap);
                // Pixels are read and written through LockBitmap while the bits are locked.
                // UnlockBits must run before the Save call.
                lb.LockBits(System.Drawing.Imaging.ImageLockMode.ReadWrite);

                int width = lb.Width;
                int height = lb.Height;



                {

                    // 先收集所有边缘点，再统一绘制，避免绘制过程中影响边缘判断
                    var rtall = new System.Drawing.Rectangle(0, 0, width, height);
                    // An empty rectangle inflated by lineWidth spans -lineWidth to +lineWidth on
                    // both axes, centred on the origin. The points it yields are used as neighbour
                    // offsets.
                    System.Drawing.Rectangle rt = new System.Drawing.Rectangle(); rt.Inflate(lineWidth, lineWidth);
                    // These offsets are added to each pixel's position to test its neighbourhood,
                    // so lineWidth sets how far the edge test looks.
                    var rtposs = ImgHelperExtUv.GetPsInEllipse(rt);
                    // Entries start false, so transparent pixels and the pixels skipped below stay
                    // non-edge.
                    bool[,] needledgetf = new bool[width, height];
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            // Fully transparent pixels are never edges.
                            if (lb.GetPixel(x, y).A == 0) continue;
                            // An opaque pixel is an edge if any offset point inside the image is
                            // fully transparent. For example, with lineWidth 2, an opaque pixel
                            // two steps from a transparent one can count. Points outside the image
                            // are ignored, so the image's own border is not an edge unless it
                            // touches transparency.
                            var isedge = rtposs.Select(a => new System.Drawing.Point(a.X + x, a.Y + y)).Any(a => rtall.Contains(a) && lb.GetPixel(a.X, a.Y).A == 0);
                            needledgetf[x, y] = isedge;
                        }
                    }

                    // 基于原图非透明像素边缘绘制虚线
                    System.Drawing.Color dashColor = System.Drawing.Color.Red;
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            bool isedge = needledgetf[x, y];
                            if (isedge)
                            {
                                // 应用虚线模式
                                var offset = (x + y) % (dashLength + gapLength);
                                // The dash pattern runs along diagonals. With the defaults 10 and
                                // 5 the period is 15: x+y = 27 gives offset 12, which is a gap,
                                // and x+y = 31 gives offset 1, which is red.
                                if (offset < dashLength)
                                {
                                    lb.SetPixel(x, y, dashColor);
                                }
                                else
                                {
                                    lb.SetPixel(x, y, System.Drawing.Color.Transparent); // 间隙部分透明
                                }
                            }
                            else
                            {
                                // Clearing every non-edge pixel removes the original content, so
                                // the output holds only the dashed outline.
                                lb.SetPixel(x, y, System.Drawing.Color.Transparent);
                            }
                        }
                    }

                    // 解锁并保存图像
                    lb.UnlockBits();
                    // The result goes only to outputfile; the input file is not written.
                    myBitmap.Save(outputfile, System.Drawing.Imaging.ImageFormat.Png);
                    myBitmap.Dispose();
                    LogerUv.info("虚线边框图像已保存到: " + outputfile);
                }
            }
            catch (Exception ex)
            {
                LogerUv.error("生成虚线边框失败: " + ex.Message + ex.ToString());
            }
        }

        /// <summary>
        /// 更新提示消息
        /// </summary>
        /// <param name="str">消息内容</param>
        private void Update_Prt_Tip(string str)
        {
            // Runs synchronously on the UI thread, so callers on worker threads wait until the
            // text is set.
            this.Dispatcher.Invoke(() =>
            {
                tb_prt_going_msg.Text = str;
            });
        }
        void Refresh_Data_Source()
        {

            // Rebinds the grid to the helper's current list through the property below, from any
            // thread.
            this.Dispatcher.Invoke(() =>
            {
                dg_queue.ItemsSource = null;
                dg_queue.ItemsSource = curr_import_prt_lst;
            });
        }
        void Refresh_Queue_View(ImportPrtTaskInfo info)
        {
            
            // Calls from other threads go back through the Dispatcher and re-enter this method, so
            // the code below always runs on the UI thread.
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(() => Refresh_Queue_View(info));
                return;
            }

            // Both branches rebind the whole list; the info argument only chooses which path does
            // it.
            if (info == null)
            {
                Refresh_Data_Source();
            }
            else
            {
                // 直接刷新整个DataGrid是最安全的方式
                // 通过设置ItemsSource为null然后重新设置来强制刷新
                dg_queue.ItemsSource = null;
                dg_queue.ItemsSource = QueuePrintHelper.curr_import_prt_lst;
            }
        }

        //add one task
        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            // Adds one queue task for each file the user picks. Each new task is hooked for
            // refresh and announced.
            try
            {
                // 创建打开文件对话框
                OpenFileDialog openFileDialog = new OpenFileDialog();
                openFileDialog.Multiselect = true;
                // 显示对话框并获取结果
                bool? dialogResult = openFileDialog.ShowDialog();

                // 检查用户是否选择了文件
                if (dialogResult == true)
                {
                    // The task ID is a new GUID and the two remaining arguments are empty strings.
                    // A null result counts as failure.
                    if (openFileDialog.FileNames.Length == 0) return;// 不选择

                    foreach (string filename in openFileDialog.FileNames)
                    {
                        try
                        {
                            ImportPrtTaskInfo nwinfo = QueuePrintHelper.Add_One_Img_Task(filename, Guid.NewGuid().ToString(), "","");

                            if (nwinfo == null)
                            {
                                MessageBoxTrans.Show(trans_fmt("新增失败：{0}", filename));
                                // The first failure, null or exception, stops the loop. Files
                                // already added stay in the queue and later files are skipped.
                                return;
                            }
                            // The new task gets the same change callback as the tasks hooked in
                            // the constructor, so its updates rebind the grid.
                            nwinfo.PropertyChangedChanged = Refresh_Queue_View;
                            Refresh_Data_Source();
                            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification,  trans("任务已加入队列！"));
                        }
                        catch (Exception ex)
                        {
                            LogerUv.error(ex);
                            MessageBoxTrans.Show(trans_fmt("新增失败：{0}:{1}", filename, ex.Message));
                            return;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The outer catch covers dialog failures, which are only logged.
                LogerUv.error(ex);
            }
        }

        /// <summary>
        /// Reads the helper's list on each access instead of keeping a copy, so it follows whatever
        /// list the helper holds at that moment.
        /// </summary>
        List<ImportPrtTaskInfo> curr_import_prt_lst { get { return QueuePrintHelper.curr_import_prt_lst; } }

        private void LogToUI(TextBox tb, string msg)
        {
            // Adds a timestamped, translated line such as "14:03:07.125 text" and scrolls to the
            // end. Errors are logged rather than thrown.
            this.Dispatcher.Invoke(() =>
            {
                try
                {
                    var logstr = trans(msg ?? string.Empty);
                    tb.AppendText($"{DateTime.Now:HH:mm:ss.fff} {logstr}\r\n");
                    tb.ScrollToEnd();
                }
                catch (Exception ex)
                {
                    LogerUv.error(ex);
                }
            });
        }



        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // The clicked row's task is marked deleted together with every other task that has the
            // same non-blank image path.
            ImportPrtTaskInfo iminfo = (sender as FrameworkElement).DataContext as ImportPrtTaskInfo;
            if (iminfo == null) return;
            //批量操作
            List<ImportPrtTaskInfo> infos = new List<ImportPrtTaskInfo>();
            infos.Add(iminfo);
            if (!string.IsNullOrWhiteSpace(iminfo.imgpath_prt))
            {
                // The clicked task is left out here because it is already in the list, so it is
                // not added twice.
                var sameimginfos = curr_import_prt_lst.Where(a => a.imgpath_prt == iminfo.imgpath_prt && a != iminfo).ToList();
                if (sameimginfos.Any())
                {
                    infos.AddRange(sameimginfos);//同图片任务，一同停止；
                }
            }
            // 记录删除前是否处于打印中(0.6)
            bool wasPrinting = iminfo.status == 0.6f;
            // wasPrinting is read before this loop because the loop overwrites status with the
            // delete value.
            foreach (var info in infos)
            {
                info.status = 3;//del flg
            }

            // All marked tasks go to the helper in one call.
            QueuePrintHelper_Auto.instance.update_device_data(infos);

            // 如果任务状态是打印中(0.6)，直接调用设备的取消打印命令
            if (wasPrinting)
            {
                // Only the clicked task's printing state decides whether a cancel is sent, and
                // only its device_task_id is cancelled. The call runs on a pool thread so the
                // click handler returns at once.
                System.Threading.Tasks.Task.Run(new Action(async () =>
                {
                    try
                    {
                        // 调用设备层的取消打印方法
                        var manager = PrinterClientManager.Instance;
                        // A false result shows a failure dialog; an exception is only logged.
                        bool result = await manager.CancelPrintTaskAsync(iminfo.device_task_id);
                        
                        if (result)
                        {
                            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, trans_fmt("成功发送了取消命令：{0}", iminfo.device_task_id));
                        }
                        else
                        {
                            MessageBoxTrans.Show(trans_fmt("发送取消命令失败：{0}", iminfo.device_task_id));
                        }
                    }
                    catch (Exception ex)
                    {
                        LogerUv.error(ex);
                    }
                }));
            }
        }

        /// <summary>
        /// 处理失败任务重新加入队列的按钮点击事件
        /// </summary>
        private void Button_Click_Reprint(object sender, RoutedEventArgs e)
        {
            // Returns the task to the waiting state. The old order id and device status are
            // cleared and a new update time is stamped.
            ImportPrtTaskInfo iminfo = (sender as FrameworkElement).DataContext as ImportPrtTaskInfo;
            if (iminfo == null) return;

            iminfo.status = 0;//重新加入队列
            iminfo.remark = trans("等待重新打印");
            //清空原订单
            iminfo.device_order_id = null;
            
            iminfo.device_status = null;
            iminfo.status_update_time = DateTime.Now;

            // The grid is rebound so the changed status and remark show at once.
            Refresh_Data_Source();
            
            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, trans("任务已重新加入打印队列！"));
        }

        /// <summary>
        /// 导入模式描述窗口
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Shows a translated description in a dialog with the given title.
            MessageBoxTrans.Show(trans("对新入队的照片"), trans("打印处理规律"));

        }

        /// <summary>
        /// 清空队列数据
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // A missing or empty list returns before asking, so no confirmation appears when there
            // is nothing to clear.
            var imports = curr_import_prt_lst;
            if (imports == null) return;
            if (imports.Count == 0) return;

            if (MessageBoxTrans.Show(trans("数据清空后将不可恢复，是否继续？"), trans("清空提醒"), MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;

            // Runs only after the user answers Yes; other answers return above.
            QueuePrintHelper.clear_data();
            // 清空后刷新
            dg_queue.ItemsSource = null;
            // Rebinds through the helper each time, so the grid shows the list as it stands after
            // clearing.
            dg_queue.ItemsSource = QueuePrintHelper.curr_import_prt_lst;
                
            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, trans("操作完成"));
        }

        //刷新队列
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // Manual refresh: rebind, then confirm in the notification strip.
            dg_queue.ItemsSource = null;
            dg_queue.ItemsSource = QueuePrintHelper.curr_import_prt_lst;

            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification,  trans("已刷新！"));
        }

        /// <summary>
        /// 右键菜单打开时的处理
        /// </summary>
        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            try
            {
                ImportPrtTaskInfo selectedItem = this.dg_queue.SelectedItem as ImportPrtTaskInfo;

                // 只有当选中的项目状态为"打印中"(1.0)时，才启用菜单项
                // status == 0.6f 也是打印中的一种状态
                if (selectedItem != null && (selectedItem.status == 1.0f || selectedItem.status == 0.6f))
                {
                    // The item is enabled only for status 1.0 or 0.6. When disabled, the header
                    // says why: either nothing is selected, or the current status is given.
                    menuItemMarkCompleted.IsEnabled = true;
                    menuItemMarkCompleted.Header = trans("手动标记为打印完成");
                }
                else
                {
                    menuItemMarkCompleted.IsEnabled = false;
                    if (selectedItem == null)
                    {
                        menuItemMarkCompleted.Header = trans("手动标记为打印完成（请先选择任务）");
                    }
                    else
                    {
                        menuItemMarkCompleted.Header = trans_fmt("手动标记为打印完成（仅打印中状态可用，当前：{0}）", selectedItem.ui_status);
                    }
                }
            }
            catch (Exception ex)
            {
                LogerUv.error("右键菜单打开事件处理失败：" + ex.Message + ex.ToString());
            }
        }

        /// <summary>
        /// 手动标记为打印完成
        /// </summary>
        private void MenuItem_MarkAsCompleted_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Marks the selected printing task completed after the user confirms.
                ImportPrtTaskInfo selectedItem = this.dg_queue.SelectedItem as ImportPrtTaskInfo;

                if (selectedItem == null)
                {
                    MessageBoxTrans.Show(trans("请先选择要标记的任务！"), trans("提示"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // 检查任务状态，只有"打印中"状态才能标记为完成
                // status == 0.6f 也是打印中的一种状态
                if (selectedItem.status != 1.0f && selectedItem.status != 0.6f)
                {
                    // The status check runs again here, so the rule still holds if the item
                    // changed after the menu opened.
                    MessageBoxTrans.Show(
                        trans_fmt("只有\"打印中\"状态的任务才能手动标记为完成！\n\n当前状态：{0}", selectedItem.ui_status),
                        trans("提示"),
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning
                    );
                    return;
                }

                // 确认操作
                string confirmMsg = trans_fmt("确定要将任务标记为打印完成吗？\n\n序号：{0}\n当前状态：{1}\n订单号：{2}",
                    selectedItem.shownumber, selectedItem.ui_status, selectedItem.device_order_id);
                // The confirmation shows the task's number, status and order id; any answer but
                // Yes cancels.
                MessageBoxResult result = MessageBoxTrans.Show(confirmMsg, trans("确认标记"), MessageBoxButton.YesNo, MessageBoxImage.Question);

                if (result != MessageBoxResult.Yes)
                {
                    return;
                }

                // 调用助手类方法标记任务为完成
                bool success = QueuePrintHelper.MarkTaskAsCompleted(selectedItem.guid);

                // On success the grid's view is refreshed over the same source, the user is
                // notified and the action is logged by GUID and order id.
                if (success)
                {
                    // 刷新界面
                    dg_queue.Items.Refresh();

                    // 显示成功提示
                    MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, trans("已成功标记为打印完成！"));

                    // 记录操作日志
                    LogerUv.info($"手动标记任务 {selectedItem.guid} 为打印完成，订单号：{selectedItem.device_order_id}");
                }
                else
                {
                    // 显示失败提示
                    MessageBoxTrans.Show(trans("标记失败，请查看日志了解详情。"), trans("错误"), MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {
                // 记录错误日志
                LogerUv.error("手动标记为打印完成失败：" + ex.Message + ex.ToString());
                // Exceptions are logged with their full text and shown as a short error dialog.
                MessageBoxTrans.Show(trans_fmt("操作失败：{0}", ex.Message), trans("错误"), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}
