/*
 * Builds a window that detects opaque regions ("holes") in a template image, fills each with a cut
 * of the user's image, and sends one print job per enabled hole to a printer service. RecHoles
 * finds the rectangles, load_tmplt turns each one into a canvas tile whose Tag is a
 * UI_BadgeLocInfo, and the tile's control callbacks edit that object's curr_* values.
 * update_printimg reads those Tags from the canvas, has Prt_Common_Auto.MakePrintFile write one
 * merge file per enabled hole, and keeps the results in two parallel lists that the send button
 * reads. Settings are read through AppSettingsManager before the first template load, so saved
 * hole settings can be matched to the detected rectangles. They are written back after edits and
 * when the window closes. load_tmplt_lock keeps two template loads from rebuilding the canvas at
 * the same time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using RecChip;
using Demo.BadgePrint.WPF.Pages;
using Demo.BadgePrint.WPF.Tool;
using Color = System.Drawing.Color;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Image = System.Windows.Controls.Image;
using Brushes = System.Windows.Media.Brushes;

namespace Demo.BadgePrint.WPF
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindowV_Auto : Window
    {
        /// <summary>
        /// Full paths of the chosen template and user images; both start empty and are filled from
        /// saved settings or the two file pickers, and every image step reads them.
        /// </summary>
        string file_templt = "";
        string file_user = "";
     

        // 保存读取到的板位设置信息
        private List<BadgeLocationSettings> _savedBadgeLocations = new List<BadgeLocationSettings>();
        /// <summary>
        /// Held for the whole of load_tmplt, so a load started by Loaded and one started by a
        /// picker run one after the other instead of interleaving canvas clears and tile adds.
        /// </summary>
        private readonly object load_tmplt_lock = new object();
        /// <summary>
        /// Only wires events here; reading settings and building tiles wait for Loaded, because
        /// they need the named controls to exist.
        /// </summary>
        public MainWindowV_Auto()
        {
            InitializeComponent();
            this.trans();

            // 初始化保存通知（隐藏状态）
            borderSaveNotification.Height = 0;

            // 窗口加载完成后自动读取上次保存的路径
            this.Loaded += MainWindow_Loaded;
            // Closing the window writes the current layout once more, so edits whose save failed
            // or never ran are still kept.
            Closed += MainWindow_Closed;
        }

        /// <summary>
        /// 窗口加载完成后的初始化
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // 先加载保存的设置到 _savedBadgeLocations，这样 load_tmplt 时可以匹配
            LoadSavedSettings();

            // 自动加载用户图片并激活设计器
            if (File.Exists(file_user))
            {
                // The user image is shown on the UI thread straight from its path; only the tile
                // building below goes to a background thread.
                var user_image = new BitmapImage(new Uri(file_user));
                imguser.Source = user_image;
                tb_size_user.Text = user_image.PixelWidth + " × " + user_image.PixelHeight;
                tb_des_user.Text = file_user;
            }

            // 自动加载模板图片和原始卡片图片并激活设计器
            if (File.Exists(file_templt))
            {
                // Both paths were set by LoadSavedSettings just above and only if the files
                // existed, so on a first run with no settings neither branch runs.
                var templt_image = new BitmapImage(new Uri(file_templt));
                imgtmplt.Source = templt_image;
                tb_size_tmplt.Text = templt_image.PixelWidth + " × " + templt_image.PixelHeight;
                tb_des_tmplt.Text = file_templt;
                // 在后台线程执行耗时操作（load_tmplt 会调用 RecHoles）
                Task.Run(() => load_tmplt());
            }
        }

        /// <summary>
        /// 窗口关闭时保存设置到JSON配置文件
        /// </summary>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            // Uses the default tip value, so closing also triggers the save notification when the
            // save succeeds.
            SaveCurrentSettings();
        }
        /// <summary>
        /// User image picker: rejects files that ImgHelperB.IsFileValidImg does not report as
        /// Valid, then rebuilds the tiles, because each tile shows a cut of the user image.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var app = new Microsoft.Win32.OpenFileDialog();
            if (app.ShowDialog() != true) return;
            // The error text shows the enum value's description, so the message states which check
            // the file failed.
            var checkrst = ImgHelperB.IsFileValidImg(app.FileName);
            if (checkrst != ImgErrorType.Valid) { MessageBoxTrans.Show(UiTransExt.trans_fmt("用户图无效：{0}", checkrst.GetEnumDescriptionUv())); return; }

            // file_user is changed only after validation, so a rejected pick leaves the previous
            // image and tiles in place.
            file_user = app.FileName;
            var tmpltimg = new BitmapImage(new Uri(file_user));
            imguser.Source = tmpltimg;
            tb_size_user.Text = tmpltimg.PixelWidth + " × " + tmpltimg.PixelHeight;
            tb_des_user.Text = file_user;
            // 在后台线程执行耗时操作
            Task.Run(() =>
            {
                // Rebuilds every tile with the new user image; saved hole settings are matched
                // again inside load_tmplt, so adjusted positions carry over to the new picture.
                load_tmplt();
                // Saving after load_tmplt writes the rebuilt tile list together with the new user
                // path.
                SaveCurrentSettings();
                // 通知在原图模式下会厅卡片信息修改
                MsgManagerUv.PublishMsgToSubscriber_NoWait("prt-holeset-changed");
            });
        }

        /// <summary>
        /// 从配置管理器加载保存的设置
        /// </summary>
        private void LoadSavedSettings()
        {
            // Any failure here is only logged; the window then starts with empty paths and
            // whatever the XAML defaults are.
            try
            {
                // Settings come from the shared AppSettingsManager instance, the same one
                // SaveCurrentSettings writes to.
                var _settingsManager = AppSettingsManager.Instance;
                var settings = _settingsManager.GetMainWindowSettings();

                // 应用保存的路径设置（如果文件存在）
                if (!string.IsNullOrWhiteSpace(settings.TemplateImagePath) && File.Exists(settings.TemplateImagePath))
                {
                    // A stored path is restored only when the file still exists, so a deleted
                    // image leaves the field empty and MainWindow_Loaded skips it.
                    file_templt = settings.TemplateImagePath;
                }
                // Same existence check for the user image path.
                if (!string.IsNullOrWhiteSpace(settings.UserImagePath) && File.Exists(settings.UserImagePath))
                {
                    file_user = settings.UserImagePath;
                }

                // 应用其他设置
                tb_hdlx.Text = settings.ChannelType;
                // The text boxes are filled before the TextChanged handlers below are attached, so
                // restoring values does not trigger a save of a half-restored state.
                tb_all_wd.Text = settings.MM_Wd;
                tb_all_ht.Text = settings.MM_Ht;
                tb_hd.Text = settings.Channel;
                cb_white.IsChecked = settings.PrintWhite;

                // 监听UI控件变化，自动保存
                tb_hdlx.TextChanged += (s, e) => SaveCurrentSettings();
                // Each edit of these fields saves immediately, which also shows the "已自动保存"
                // notification because tip defaults to true.
                tb_all_wd.TextChanged += (s, e) => SaveCurrentSettings();
                tb_all_ht.TextChanged += (s, e) => SaveCurrentSettings();
                cb_white.Checked += (s, e) => SaveCurrentSettings();
                cb_white.Unchecked += (s, e) => SaveCurrentSettings();

                // 读取板位设置信息
                if (settings.BadgeLocations != null && settings.BadgeLocations.Length > 0)
                {
                    // Copied into a new list; load_tmplt reads it to give detected holes their
                    // saved positions, channel and enable state.
                    _savedBadgeLocations = new List<BadgeLocationSettings>(settings.BadgeLocations);
                }
            }
            catch (Exception ex)
            {
                // 加载失败不影响程序运行，只是无法恢复之前的设置
                LogerUv.error(ex);
            }
        }

        /// <summary>
        /// 保存当前设置到配置文件
        /// </summary>
        private void SaveCurrentSettings(bool tip = true)
        {
            // Errors are logged and swallowed, so a failed save never interrupts the caller or the
            // UI event that triggered it.
            try
            {
                AppSettingsManager _settingsManager = AppSettingsManager.Instance;
                // 收集板位设置信息
                var badgeLocationsList = new List<BadgeLocationSettings>();
                // Only canvas children whose Tag is a UI_BadgeLocInfo count as holes; anything
                // else on the canvas is skipped.
                foreach (FrameworkElement child in cvtmplt_content.Children)
                {
                    // Both the detected rectangle (init_*) and the user-adjusted one (curr_*) are
                    // stored, because matching on the next load compares against Init* while
                    // restoring uses Current*.
                    if (child.Tag is UI_BadgeLocInfo locationInfo)
                    {
                        var locationSettings = new BadgeLocationSettings
                        {
                            InitX = locationInfo.init_x,
                            InitY = locationInfo.init_y,
                            InitWidth = locationInfo.init_w,
                            InitHeight = locationInfo.init_h,
                            CurrentX = locationInfo.curr_x,
                            CurrentY = locationInfo.curr_y,
                            CurrentWidth = locationInfo.curr_w,
                            CurrentHeight = locationInfo.curr_h,
                            CurrentHD = locationInfo.curr_hd,
                            IsEnabled = locationInfo.curr_enable
                        };
                        badgeLocationsList.Add(locationSettings);
                    }
                }
                // The argument order must follow SaveMainWindowSettings' parameters; the last two
                // are passed as fixed values, not read from the UI.
                bool success = _settingsManager.SaveMainWindowSettings(
                    file_templt,
                    file_user,
                    tb_hdlx.Text.Trim(),
                    tb_hd.Text.Trim(),
                    cb_white.IsChecked ?? false,
                    badgeLocationsList.ToArray(),
                    tb_all_wd.Text.Trim(),
                    tb_all_ht.Text.Trim(),
                    false,
                    0
                );

                // On a failed save neither _savedBadgeLocations nor the notification changes.
                if (success)
                {
                    // Keeps the in-memory match list equal to what was just written, so a later
                    // template or user reload matches against the latest layout.
                    _savedBadgeLocations = badgeLocationsList;
                    // tip is false for the bulk actions, which show their own message in the same
                    // notification area.
                    if (tip) MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, "已自动保存");

                }
            }
            catch (Exception ex)
            {
                // 保存失败不影响程序运行
                LogerUv.error(ex);
            }
        }

        /// <summary>
        /// Template picker: same validation as the user picker; a new template means new hole
        /// rectangles, so the tiles are rebuilt and the layout is saved.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            var app = new Microsoft.Win32.OpenFileDialog();
            if (app.ShowDialog() != true) return;
            var checkrst = ImgHelperB.IsFileValidImg(app.FileName);
            if (checkrst != ImgErrorType.Valid) { MessageBoxTrans.Show(UiTransExt.trans_fmt("模版图无效：{0}", checkrst.GetEnumDescriptionUv())); return; }

            file_templt = app.FileName;
            var tmpltimg = new BitmapImage(new Uri(file_templt));
            imgtmplt.Source = tmpltimg;
            tb_size_tmplt.Text = tmpltimg.PixelWidth + " × " + tmpltimg.PixelHeight;
            tb_des_tmplt.Text = file_templt;
            // 在后台线程执行耗时操作
            Task.Run(() =>
            {
                load_tmplt();
                SaveCurrentSettings();
            });
        }

        /// <summary>
        /// Rebuilds the hole tiles from file_templt and file_user: sizes the canvas, detects and
        /// sorts holes, makes a masked cut of the user image for each, matches saved settings, then
        /// adds a tile with its control and callbacks. Runs on a background thread and goes through
        /// the Dispatcher for every UI change.
        /// </summary>
        private void load_tmplt()
        {
            // A local captured by every tile callback below; while it is true the callbacks return
            // at once, so events raised while tiles are built cannot save or refresh half-built
            // state. The finally block clears it.
            bool load_tmplt_going = true; // 加载模板图片的过程中，配置修改事件暂时不生效
            System.Threading.Monitor.Enter(load_tmplt_lock);
            try
            {


                // Only the template's pixel size is needed here, so the bitmap is disposed right
                // away.
                var ing = ImgHelperExtUv.ToImgFromFile(file_templt) as Bitmap;
                Size imgsize = ing.Size;
                ing.Dispose();
                // The canvas takes the template's pixel size, so hole rectangles in image pixels
                // can be used directly as canvas coordinates.
                this.Dispatcher.Invoke(() =>
                {
                    cvtmplt.Width = imgsize.Width;
                    cvtmplt.Height = imgsize.Height;
                    cvtmplt_content.Children.Clear();
                });

                // Holes come back in detection order and are then sorted by the distance of each
                // centre from the top-left corner; for example a hole at (10,10,20,20) has centre
                // (20,20) at about 28.3 and goes before one at (100,0,20,20) whose centre (110,10)
                // is about 110.5.
                List<Rectangle> rects = RecHoles(file_templt);

                // 按照和左上角的距离排序
                rects = rects.OrderBy(a => ptdist(new Point(0, 0), new Point(a.X + a.Width / 2, a.Y + a.Height / 2))).ToList();

                // 临时目录
                string curr_d = AppDomain.CurrentDomain.BaseDirectory + "cache";
                // Tile images go into a cache folder under the app directory; every file gets a
                // new GUID name, so repeated loads never overwrite earlier tiles.
                if (!Directory.Exists(curr_d)) Directory.CreateDirectory(curr_d);

                // 计算最小宽度和最小高度，用于统一图片大小

                int hole_w_min = rects.Min(a => a.Width);
                // Min throws on an empty list, so a template with no opaque regions ends in the
                // catch block with an empty canvas.
                int hole_h_min = rects.Min(a => a.Height);
                // Position in the sorted order; only the first hole (nearest the top-left) is
                // enabled by default.
                int index = 0;

                // 跟踪已使用的配置项，避免重复使用
                var usedIndices = new HashSet<int>();

                // usedIndices lets each saved entry be used by at most one hole, so two nearby
                // holes cannot both take the same saved settings.
                foreach (var rt in rects)
                {
                    string imgfile = Path.Combine(curr_d, Guid.NewGuid().ToString() + ".png");
                    // If the cut fails, part_ok is false and the tile is still added, just with no
                    // image source.
                    bool part_ok = get_img_part(file_templt, file_user, rt, imgfile);

                    // 确定这个矩形应该使用哪个配置项设置
                    BadgeLocationSettings matchedConfig = null;

                    // 从 _savedBadgeLocations 中查找匹配的配置（位置和大小完全一致）
                    if (_savedBadgeLocations != null)
                    {
                        // 首先尝试精确匹配（位置和大小都匹配）
                        for (int i = 0; i < _savedBadgeLocations.Count; i++)
                        {
                            // Exact pass: the first unused saved entry whose Init X, Y, width and
                            // height are each within 5 pixels of the detected rectangle is taken.
                            if (usedIndices.Contains(i)) continue; // 跳过已使用的配置项

                            // Init values are compared, not Current ones, because detection always
                            // yields the init rectangle while Current holds the user's edits.
                            var config = _savedBadgeLocations[i];
                            // 比较初始位置和初始大小（使用一定的容差，避免浮点数比较问题）
                            if (Math.Abs(config.InitX - rt.X) <= 5 && 
                                Math.Abs(config.InitY - rt.Y) <= 5 &&
                                Math.Abs(config.InitWidth - rt.Width) <= 5 && 
                                Math.Abs(config.InitHeight - rt.Height) <= 5)
                            {
                                // Claiming the index here keeps the loose pass below and later
                                // holes from reusing it.
                                matchedConfig = config;
                                usedIndices.Add(i);
                                break;
                            }
                        }

                        // 如果精确匹配失败，尝试宽松匹配
                        if (matchedConfig == null && usedIndices.Count < _savedBadgeLocations.Count)
                        {
                            // 先尝试按位置匹配（允许一定误差）
                            double minPositionDist = double.MaxValue;
                            // Loose pass, only run when the exact pass failed and unused entries
                            // remain: entries within 20 pixels on all four values qualify, and the
                            // one with the smallest combined distance wins.
                            int bestPositionMatchIndex = -1;
                            for (int i = 0; i < _savedBadgeLocations.Count; i++)
                            {
                                if (usedIndices.Contains(i)) continue;

                                var config = _savedBadgeLocations[i];
                                // 如果位置非常接近（误差在20像素内），则认为匹配
                                if (Math.Abs(config.InitX - rt.X) <= 20 &&
                                    Math.Abs(config.InitY - rt.Y) <= 20 &&
                                    Math.Abs(config.InitWidth - rt.Width) <= 20 &&
                                    Math.Abs(config.InitHeight - rt.Height) <= 20)
                                {
                                    // Euclidean distance over the four deltas; for example deltas
                                    // of 8, 3, 0 and 0 give sqrt(64+9) ≈ 8.5, which beats an entry
                                    // with deltas 10, 10, 0, 0 at about 14.1.
                                    double dist = Math.Sqrt(
                                        Math.Pow(config.InitX - rt.X, 2) + Math.Pow(config.InitY - rt.Y, 2) +
                                        Math.Pow(config.InitWidth - rt.Width, 2) + Math.Pow(config.InitHeight - rt.Height, 2));
                                    if (dist < minPositionDist)
                                    {
                                        minPositionDist = dist;
                                        bestPositionMatchIndex = i;
                                    }
                                }
                            }
                            // With no candidate within 20 pixels the hole stays unmatched and uses
                            // the detected rectangle with default settings.
                            if (bestPositionMatchIndex >= 0)
                            {
                                matchedConfig = _savedBadgeLocations[bestPositionMatchIndex];
                                usedIndices.Add(bestPositionMatchIndex);
                            }
                        }
                    }

                    // 只有在找到匹配的配置时才应用保存的配置

                    UI_BadgeLocInfo set_init_info = new UI_BadgeLocInfo
                    {
                        init_x = rt.X,
                        init_y = rt.Y,
                        init_w = rt.Width,
                        init_h = rt.Height,
                        init_hd = matchedConfig != null ? matchedConfig.CurrentHD : "1",
                        init_enable = index == 0,

                        // 当前值
                        curr_x = matchedConfig != null ? matchedConfig.CurrentX : rt.X,
                        curr_y = matchedConfig != null ? matchedConfig.CurrentY : rt.Y,
                        curr_w = matchedConfig != null ? matchedConfig.CurrentWidth : rt.Width,
                        curr_h = matchedConfig != null ? matchedConfig.CurrentHeight : rt.Height,
                        curr_hd = matchedConfig != null ? matchedConfig.CurrentHD : "1",
                        curr_enable = matchedConfig != null ? matchedConfig.IsEnabled : (index == 0)
                    };




                    // set_init_info, built just above, takes the saved Current* values, channel
                    // and enable state when a match was found, and otherwise the detected
                    // rectangle, channel "1" and enabled only for index 0. init_enable is always
                    // index == 0, which is what "reset all" restores.
                    this.Dispatcher.Invoke(() =>
                    {
                        // The container Grid carries the same UI_BadgeLocInfo in its Tag;
                        // SaveCurrentSettings, get_all_setting and the bulk buttons find holes
                        // through this Tag.
                        Grid grid_item_container = new Grid()
                        {
                            Width = rt.Width,
                            Height = rt.Height,
                            Tag = set_init_info
                        };

                        // The image is stretched to fill the container, so resizing the hole
                        // through curr_w/curr_h stretches the preview with it.
                        Image img = new Image
                        {
                            Source = part_ok ? new BitmapImage(new Uri(imgfile)) : null,
                            Tag = set_init_info,
                            Stretch = Stretch.Fill
                        };
                        // Clicking the tile image toggles the hole's enabled state through
                        // Hole_ui_MouseLeftButtonDown.
                        img.MouseLeftButtonDown += Hole_ui_MouseLeftButtonDown;

                        grid_item_container.Children.Add(img);

                        Grid grid_hint = new Grid();

                        // The location control receives the detected rectangle and the initial
                        // enable state and channel; its size comes from the smallest detected
                        // hole, so all tiles get controls of the same size.
                        UC_ItemLoc_Auto tbb = new UC_ItemLoc_Auto(rt, set_init_info.init_enable, set_init_info.init_hd)
                        {
                            HorizontalAlignment = HorizontalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Top,
                            Width = hole_h_min * 0.95,
                            Height = hole_w_min * 0.95
                        };
                        // These back-references let set_img_enable change opacity, the check box
                        // and the four text boxes from the UI_BadgeLocInfo alone.
                        set_init_info.ui_des_auto = tbb;
                        set_init_info.ui_hole = img;
                        set_init_info.ui_check = tbb.cbCk;
                        grid_hint.Children.Add(tbb);
                        // Channel change: stores the new channel, refreshes the print files in the
                        // background, saves, and tells subscribers through "prt-holeset-changed".
                        tbb.HdChanged = (slt) =>
                        {
                            if (load_tmplt_going) return;// 加载模板图片的过程中，配置修改事件暂时不生效
                            set_init_info.curr_hd = slt;

                            // Started with Task.Run because update_printimg blocks on
                            // Dispatcher.Invoke, which from inside this UI-thread callback would
                            // wait on the thread that is running it.
                            _ = Task.Run(update_printimg);


                            SaveCurrentSettings();
                            // 通知其它相关窗口，已经改动了，如果有关联的窗口
                            MsgManagerUv.PublishMsgToSubscriber_NoWait("prt-holeset-changed");
                        };
                        // Enable change: same sequence as a channel change, plus set_img_enable to
                        // update opacity and the text boxes.
                        tbb.CheckChanged = (slt) =>
                        {
                            if (load_tmplt_going) return;// 加载模板图片的过程中，配置修改事件暂时不生效
                            set_init_info.curr_enable = slt;
                            set_img_enable(set_init_info);
                            // 必须是异步Task.Run(update_printimg);
                            _ = Task.Run(update_printimg);


                            SaveCurrentSettings();

                            // 通知其它相关窗口，已经改动了，如果有关联的窗口
                            MsgManagerUv.PublishMsgToSubscriber_NoWait("prt-holeset-changed");
                        };
                        // Position or size typed in the control: copies the rectangle into curr_*,
                        // moves and resizes the tile, then refreshes, saves and notifies.
                        tbb.LocSizeChanged = (rt) =>
                        {
                            if (load_tmplt_going) return;// 加载模板图片的过程中，配置修改事件暂时不生效
                            set_init_info.curr_x = rt.X;
                            set_init_info.curr_y = rt.Y;
                            set_init_info.curr_w = rt.Width;
                            set_init_info.curr_h = rt.Height;
                            // update_locsize_ui writes the curr values back into the text boxes
                            // with textchange_enable off, so this does not fire LocSizeChanged
                            // again.
                            update_locsize_ui(grid_item_container);

                            // 必须是异步Task.Run(update_printimg);
                            _ = Task.Run(update_printimg);


                            SaveCurrentSettings();

                            // 通知其它相关窗口，已经改动了，如果有关联的窗口
                            MsgManagerUv.PublishMsgToSubscriber_NoWait("prt-holeset-changed");
                        };
                        // Per-hole reset: returns position and size to the detected rectangle but
                        // leaves channel and enable state unchanged.
                        tbb.ResetAction = () =>
                        {
                            if (load_tmplt_going) return;// 加载模板图片的过程中，配置修改事件暂时不生效
                            set_init_info.curr_x = set_init_info.init_x;
                            set_init_info.curr_y = set_init_info.init_y;
                            set_init_info.curr_w = set_init_info.init_w;
                            set_init_info.curr_h = set_init_info.init_h;
                            update_locsize_ui(grid_item_container);
                            // 必须是异步Task.Run(update_printimg);
                            _ = Task.Run(update_printimg);


                            SaveCurrentSettings();

                            // 通知其它相关窗口，已经改动了，如果有关联的窗口
                            MsgManagerUv.PublishMsgToSubscriber_NoWait("prt-holeset-changed");
                        };

                        // The control sits in its own Grid above the image, aligned to the top
                        // centre of the tile.
                        grid_item_container.Children.Add(grid_hint);
                        // Places the new tile at its curr position and syncs the control before it
                        // is added to the canvas.
                        update_locsize_ui(grid_item_container);
                        // Tiles are added in sorted order, so canvas order, saved order and print
                        // order all follow the distance-from-top-left sort.
                        cvtmplt_content.Children.Add(grid_item_container);
                    });
                    // Counted outside the Dispatcher call, so each tile sees the index of its own
                    // rectangle.
                    index++;
                }

                // 加载完所有图片后，更新打印图片分布
                _ = Task.Run(update_printimg);
            }
            catch (Exception ex)
            {
                // Any failure, including one on an empty hole list or a missing image, ends the
                // load with the tiles added so far.
                LogerUv.error(ex);
            }
            finally
            {
                // From here on the tile callbacks take effect; the captured local is seen by every
                // lambda created above.
                load_tmplt_going = false;
                // Queues a refresh that also runs when loading failed; after a successful load
                // this is a second refresh next to the one in the try block.
                _ = Task.Run(update_printimg);
                // Released in finally, so an exception cannot leave later loads blocked forever.
                System.Threading.Monitor.Exit(load_tmplt_lock);
            }
        }

        /// <summary>
        /// Flips only the in-memory enabled flag and its visuals; no refresh or save is started
        /// here.
        /// </summary>
        private void Hole_ui_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var p = (sender as FrameworkElement).Tag as UI_BadgeLocInfo;
            // The Tag is the same UI_BadgeLocInfo object the container and control use, so all
            // three see the change.
            p.curr_enable = !p.curr_enable;
            set_img_enable(p);
        }

        /// <summary>
        /// 手动更新位置和大小 - UI专用
        /// </summary>
        private void update_locsize_ui(FrameworkElement grid_item_container)
        {
            // The container's Tag must be a UI_BadgeLocInfo; every caller passes a canvas child
            // built by load_tmplt.
            var p = grid_item_container.Tag as UI_BadgeLocInfo;
            grid_item_container.Width = p.curr_w;
            grid_item_container.Height = p.curr_h;
            // Canvas.SetLeft/SetTop take curr_x/curr_y in template pixels, which match canvas
            // units because the canvas was sized to the template.
            Canvas.SetLeft(grid_item_container, p.curr_x);
            Canvas.SetTop(grid_item_container, p.curr_y);
            set_img_enable(p);
        }
        /// <summary>
        /// Plain Euclidean distance between two points, used only for sorting holes.
        /// </summary>
        private double ptdist(System.Drawing.Point pt1, System.Drawing.Point pt2)
        {
            double dx = pt2.X - pt1.X;
            double dy = pt2.Y - pt1.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Syncs one hole's visuals with its data: check box, opacity (1 when enabled, 0.2 for the
        /// image and 0.5 for the control when disabled), and the four position/size text boxes.
        /// </summary>
        private void set_img_enable(UI_BadgeLocInfo locinfo)
        {
            bool enable = locinfo.curr_enable;

            // Setting IsChecked from code keeps the check box in step when the change came from a
            // tile click or a bulk reset.
            locinfo.ui_check.IsChecked = locinfo.curr_enable;
            if (enable)
            {
                locinfo.ui_hole.Opacity = 1;
                locinfo.ui_des_auto.Opacity = 1.0;
            }
            else
            {
                locinfo.ui_hole.Opacity = 0.2;
                locinfo.ui_des_auto.Opacity = 0.5;
            }

            // 是否注册文本改动监听事件，如果是代码改动，不需要通知
            locinfo.ui_des_auto.textchange_enable = false;
            // 更新输入框里的信息
            locinfo.ui_des_auto.tb_x.Text = locinfo.curr_x.ToString();
            // Values are written with ToString in the current culture, the same text a user would
            // type.
            locinfo.ui_des_auto.tb_y.Text = locinfo.curr_y.ToString();
            locinfo.ui_des_auto.tb_w.Text = locinfo.curr_w.ToString();
            locinfo.ui_des_auto.tb_h.Text = locinfo.curr_h.ToString();
            // 恢复监听事件
            locinfo.ui_des_auto.textchange_enable = true;
        }

        /// <summary>
        /// Makes one tile image: crops the user image to a rectangle from
        /// ImgHelperB.GetScaledRectangle, gives it the template hole's alpha, paints a black band
        /// just inside the shape's edge, and saves it as PNG. Returns false, after logging, on any
        /// failure.
        /// </summary>
        static bool get_img_part(string img_file, string img_user, Rectangle rect, string img_file_part_save)
        {
            try
            {
                // img_user is the user image; img_file is the template.
                var ing = ImgHelperExtUv.ToImgFromFile(img_user) as Bitmap;
                // The full user image size is the source rectangle passed to GetScaledRectangle
                // below.
                var imgsize = ing.Size;


                // 用户 缩放图片 到指定尺寸
                var rt_u = ImgHelperB.GetScaledRectangle(new Rectangle(0, 0, imgsize.Width, imgsize.Height), new Rectangle(0, 0, rect.Width * 10000, rect.Height * 10000));
                // The crop is cloned as 32-bit ARGB so each pixel has an alpha channel to
                // overwrite.
                var extuser = ing.Clone(rt_u, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                // 模板
                var imgtmplt = ImgHelperExtUv.ToImgFromFile(img_file) as Bitmap;
                // The hole's rectangle is cut from the template at its detected pixel size, before
                // any scaling.
                var templt1 = imgtmplt.Clone(rect, System.Drawing.Imaging.PixelFormat.Format32bppArgb);


                // 缩放模板图片
                var resizedUserImage = ImgHelperB.ResizeImg(templt1, extuser.Width);


                // The names are crossed: lockUser wraps the resized template cut and lockTemplt3
                // wraps the user crop.
                LockBitmap lockUser = new LockBitmap(resizedUserImage);
                // Both bitmaps are locked for the two pixel passes and unlocked only after the
                // edge pass.
                lockUser.LockBits(ImageLockMode.ReadWrite);

                LockBitmap lockTemplt3 = new LockBitmap(extuser);
                lockTemplt3.LockBits(ImageLockMode.ReadWrite);
                // Walks the resized template's dimensions and indexes the user crop with the same
                // x, y, so both bitmaps are expected to share one size after the resize to
                // extuser.Width.
                for (int y = 0; y < lockUser.Height; y++)
                {
                    for (int x = 0; x < lockUser.Width; x++)
                    {
                        // Each user pixel keeps its RGB but takes the template's alpha, so
                        // transparent template areas become transparent in the tile and the tile
                        // takes the hole's shape.
                        byte a = lockUser.GetPixel(x, y).A;
                        var curclr = lockTemplt3.GetPixel(x, y);
                        lockTemplt3.SetPixel(x, y, Color.FromArgb(a, curclr.R, curclr.G, curclr.B));
                    }
                }






                // 清理模板的中心区域，排除不干净的区域（留下干净的，倒入用户层）

                int extpx = 3;
                // Pixels found near a transparent area are painted in this colour.
                Color currclr = Color.Black;
                // Neighbour points outside this rectangle are ignored, so the image border is not
                // treated as transparency.
                Rectangle rtall = new Rectangle(0, 0, lockTemplt3.Width, lockTemplt3.Height);
                // An empty rectangle at (0,0) inflated by 3 becomes (-3,-3,6,6), so the points
                // returned below are offsets around a pixel, not positions in the image.
                Rectangle rt_outter = new Rectangle();
                rt_outter.Inflate(extpx, extpx);

                // Neighbourhood used for the edge test; its points are shifted onto each pixel in
                // the loop below.
                List<Point> pss = ImgHelperExtUv.GetPsInEllipse(rt_outter);


                // Results go into a separate array first, so pixels painted black in this pass
                // cannot affect the test for their neighbours.
                bool[,] resPixels = new bool[lockTemplt3.Width, lockTemplt3.Height];

                // Neighbour alpha is read from lockTemplt3, the user crop that now has the
                // template alpha.
                for (int y = 0; y < lockTemplt3.Height; y++)
                {
                    for (int x = 0; x < lockTemplt3.Width; x++)
                    {
                        // Only opaque pixels can be marked; transparent ones stay false.
                        bool isClear = lockTemplt3.GetPixel(x, y).A > 0; // 不透明

                        if (!isClear) continue;

                        // True when any offset point inside the image is fully transparent, that
                        // is, when the pixel lies within the neighbourhood radius of the shape's
                        // edge.
                        var res = pss.Select(a => new Point(a.X + x, a.Y + y)).Any(a => rtall.Contains(a) && lockTemplt3.GetPixel(a.X, a.Y).A == 0); // 具有 透明的元素

                        resPixels[x, y] = res;
                    }
                }

                // Second pass: paint every marked pixel with currclr.
                for (int y = 0; y < lockTemplt3.Height; y++)
                {
                    for (int x = 0; x < lockTemplt3.Width; x++)
                    {
                        if (resPixels[x, y])
                            lockTemplt3.SetPixel(x, y, currclr);
                    }
                }

                // Bits are unlocked before Save, so the saved file contains the changed pixels.
                lockTemplt3.UnlockBits();
                lockUser.UnlockBits();


                // 保存
                extuser.Save(img_file_part_save);

                // All bitmaps are disposed only on success; the catch path returns false without
                // this cleanup.
                imgtmplt.Dispose();
                templt1.Dispose();
                extuser.Dispose();
                resizedUserImage.Dispose();
                ing.Dispose();
                // The caller loads the saved file by path when this returns true.
                return true;
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                return false;
            }
        }

        /// <summary>
        /// Finds the bounding rectangles of opaque regions in an image and grows each by 3 pixels
        /// per side. Returns an empty list for a blank or missing path and after any exception.
        /// </summary>
        public static List<Rectangle> RecHoles(string img_file)
        {
            var lst = new List<Rectangle>();
            // Checking here means a missing template gives an empty list instead of an exception
            // from the loader.
            if (string.IsNullOrWhiteSpace(img_file) || !File.Exists(img_file)) return lst;
            try
            {
                // 找到所有的颜色块
                // Create a new bitmap.
                var ing = ImgHelperExtUv.ToImgFromFile(img_file) as Bitmap;

                // Only the alpha channel is read; colour does not affect detection.
                LockBitmap locktemplt2 = new LockBitmap(ing);
                locktemplt2.LockBits(ImageLockMode.ReadWrite);
                // Border pixels are never set and stay false, so no region reaches the outer edge
                // before the later inflate.
                bool[,] resPixels = new bool[locktemplt2.Width, locktemplt2.Height];

                // 因为边缘的元素，做扩展的话，容易扩到边外
                for (int y = 1; y < locktemplt2.Height - 1; y++)
                {
                    for (int x = 1; x < locktemplt2.Width - 1; x++)
                    {
                        var clr = locktemplt2.GetPixel(x, y);
                        // Any pixel with alpha above zero counts as part of a hole, even if it is
                        // almost transparent.
                        resPixels[x, y] = clr.A > 0;
                    }
                }
                // 解锁
                locktemplt2.UnlockBits();
                // The bitmap is released before the slower region grouping, which works only on
                // the bool array.
                ing.Dispose();





                // The grouping is done by ImgHelperExtUv; its result is a set of point groups,
                // each turned into one rectangle next.
                var res2 = ImgHelperExtUv.ColorBlockLock2_4_2DArray(resPixels);


                // Distinct removes rectangles with identical values, so two groups with the same
                // bounds yield one hole.
                var rects2 = res2.Select(a => ImgHelperExtUv.psToRect(a)).Distinct().ToList();
                int ext = 3;
                // Each rectangle is expanded by 3 pixels per side to keep some pixels along the
                // edge; for example (10,10,20,20) becomes (7,7,26,26).
                return rects2.Select(a => ImgHelperExtUv.InflateExt(a, ext, ext)).ToList();// 在四周边界 121 中级的元素，保留多一些
            }
            catch (Exception exc)
            {
                // If the file is not found, catch the exception and display it.
                LogerUv.error(exc);
                // Besides the log, the message also goes to the console.
                Console.WriteLine("Error: " + exc.Message);
            }

            // Reached only after an exception; the list is still empty.
            return lst;
        }



        /// <summary>
        /// Reset-all: returns every hole to its detected rectangle and its load-time default enable
        /// state (only the first hole enabled), then refreshes, notifies and saves without the
        /// auto-save tip.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // 遍历所有的图层
            foreach (FrameworkElement fe in cvtmplt_content.Children)
            {
                // Non-hole canvas children are skipped by the same Tag test used everywhere else.
                if (fe.Tag is not UI_BadgeLocInfo proSet) continue;
                proSet.curr_x = proSet.init_x;
                proSet.curr_y = proSet.init_y;
                proSet.curr_w = proSet.init_w;
                proSet.curr_h = proSet.init_h;
                // Channels are not reset; only position, size and enable state.
                proSet.curr_enable = proSet.init_enable;

                // Pushes the reset values into the tile and its text boxes with change events off.
                update_locsize_ui(fe);
            }
            // Refresh runs on the thread pool because update_printimg waits on the Dispatcher.
            _ = Task.Run(update_printimg);
            // The notification shows the reset message, so the save below passes false to avoid
            // replacing it.
            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, UiTransExt.trans("所有孔位已重置！"));
            SaveCurrentSettings(false);
        }

        /// <summary>
		/// 获取所有的配置
		/// </summary>
		/// <returns></returns>
		private List<Print_BadgeLocInfo> get_all_setting()
        {

            // Snapshots every hole into new Print_BadgeLocInfo objects in canvas order; must run
            // on the UI thread, since it reads the canvas, and update_printimg calls it through
            // Dispatcher.Invoke.
            var setlst = new List<Print_BadgeLocInfo>();
            foreach (FrameworkElement fe in cvtmplt_content.Children)
            {
                // Children without a UI_BadgeLocInfo Tag are ignored, so the list holds holes
                // only.
                if (fe.Tag is not UI_BadgeLocInfo prtloc) continue;

                // The copy has no link to the UI objects, so background work on it never touches
                // controls.
                setlst.Add(new Print_BadgeLocInfo()
                {
                    init_x = prtloc.init_x,
                    init_y = prtloc.init_y,
                    init_w = prtloc.init_w,
                    init_h = prtloc.init_h,
                    curr_x = prtloc.curr_x,
                    curr_y = prtloc.curr_y,
                    curr_w = prtloc.curr_w,
                    curr_h = prtloc.curr_h,
                    curr_enable = prtloc.curr_enable,
                    curr_hd = prtloc.curr_hd,
                });
        
            }
            // Includes disabled holes; update_printimg filters them.
            return setlst;
        }

		/// <summary>
		/// Parallel lists from the last successful update_printimg: entry i of the locations
		/// matches file i of the images. Both are replaced together and read by the preview and
		/// send paths.
		/// </summary>
		private List<Print_BadgeLocInfo> curr_split_hole_locimgs_loc = new List<Print_BadgeLocInfo>();
        private List<string> curr_split_hole_locimgs_imgs = new List<string>();


        /// <summary>
        /// Rebuilds the print files: snapshots hole settings on the UI thread, keeps enabled holes,
        /// assigns a new merge path to each, and calls Prt_Common_Auto.MakePrintFile. Returns the
        /// enabled list on success and null when no hole is enabled or merging fails.
        /// </summary>
        private List<Print_BadgeLocInfo> update_printimg()
        {
            // Must not be called from a thread that blocks the Dispatcher; callers on the UI
            // thread either call it directly, where Invoke runs inline, or start it with Task.Run.
            List<Print_BadgeLocInfo> setlst = new List<Print_BadgeLocInfo>();
            // The snapshot is taken synchronously, so setlst holds the canvas state as of this
            // moment.
            this.Dispatcher.Invoke(() =>
            {
                setlst = get_all_setting();

            });

            // 只启用的元素，将其拆分
            setlst = setlst.Where(a => a.curr_enable).ToList();

            // With no enabled hole only a log entry is written, and the previous preview and file
            // lists stay as they were.
            if (setlst.Count == 0)
            {
                LogerUv.error("请启用最少一个孔位！请检查设置");
                return null;
            }

            // Every hole is printed from the same user image.
            foreach (var its in setlst) its.file = file_user;// 使用用户选择的文件

            #region 拼接所有的img，批量打印（利用合卡服务）

            // One output path per enabled hole, in the same order as setlst; MakePrintFile
            // receives both lists together.
            var imgfiles = new List<string>();
            foreach (var its in setlst)
            {
                // The cache folder is created on demand in case it was removed since the tile
                // images were made.
                string curr_d = AppDomain.CurrentDomain.BaseDirectory + "cache";
                if (!Directory.Exists(curr_d)) Directory.CreateDirectory(curr_d);

                // GUID names keep each refresh from overwriting files an earlier print job may
                // still be using.
                string merge_file = AppDomain.CurrentDomain.BaseDirectory + "cache\\merge-" + Guid.NewGuid().ToString() + ".png";
                imgfiles.Add(merge_file);// 加入到合并图片列表
            }


            # endregion

            // On success the files in imgfiles are expected to exist; msg carries the failure
            // reason otherwise.
            var mergeret = Prt_Common_Auto.MakePrintFile(file_templt, setlst, imgfiles, out string msg, 
                out Dictionary<Print_BadgeLocInfo, System.Drawing.Rectangle> split_img_to_imgs);
            // On failure the stored lists are left as they were, so the send button still sees the
            // last good result.
            if (!mergeret)
            {
                // 合卡失败
                // 显示部分图片
                if (string.IsNullOrEmpty(msg)) msg = "合成失败";
                // An empty message is replaced with "合成失败" so the box is never blank.
                MessageBoxTrans.Show(UiTransExt.trans(msg));
                return null;
            }
            else
            {
                #region 将合并好的图像，解析出来显示在预览里
                // 显示部分图片

                // 记录全部的图片信息
                curr_split_hole_locimgs_loc = setlst;
                // Both lists are assigned together so their indexes stay aligned for
                // load_imgparts_to_ui and the send button.
                curr_split_hole_locimgs_imgs = imgfiles;



                // 加载到界面中的预览图
                this.Dispatcher.Invoke(() =>
                {
                    // The preview is rebuilt on the UI thread because it creates controls.
                    load_imgparts_to_ui();
                 
                });
                // The same list just stored in curr_split_hole_locimgs_loc is returned.
                return setlst;
                #endregion
            }
        }

        /// <summary>
		/// 将已经计算完成的图片，显示每个通道的信息到界面
		/// </summary>
		private void load_imgparts_to_ui()
        {
            // Rebuilds the preview strip from the stored lists, one bordered panel per print file
            // with its channel label.
            send_img_items_container.Children.Clear();

            // Indexes both lists with the same counter; they were filled together in
            // update_printimg.
            for (int itt = 0; itt < curr_split_hole_locimgs_loc.Count; itt++)
            {
                Print_BadgeLocInfo itt_setinfo = curr_split_hole_locimgs_loc[itt];
                string itt_file = curr_split_hole_locimgs_imgs[itt];
                string curr_hd = itt_setinfo.curr_hd;

                StackPanel sp = new StackPanel { Margin = new Thickness(10) };
                sp.Children.Add(new TextBlock { Text = "通道" + curr_hd + "：", TextAlignment = TextAlignment.Left });


                // The file is opened only to read its size and is then disposed; the preview loads
                // it again through BitmapImage.
                var curr_img = ImgHelperExtUv.ToImgFromFile(itt_file);
                var curr_size = curr_img.Size;
                curr_img.Dispose();
                // 计算缩放比率
                double zoom = 50 / (double)(curr_size.Width);

                // Each preview is scaled to 50 units wide keeping its aspect ratio; for example a
                // 400×300 file gives zoom 0.125 and a 50×37.5 image.
                sp.Children.Add(new Image { Width = curr_size.Width * zoom, Height = curr_size.Height * zoom, Source = new BitmapImage(new Uri(itt_file)) });


                // Each channel's panel gets a thin black border with spacing between panels.
                Border bd = new Border { BorderBrush = Brushes.Black, BorderThickness = new Thickness(1), Margin = new Thickness(5) };
                bd.Child = sp;

                send_img_items_container.Children.Add(bd);
            }
        }


        /// <summary>
        /// Cuts a large image into one PNG per hole, using the rectangle given for each
        /// Print_BadgeLocInfo key, and returns the path for each key.
        /// </summary>
        private Dictionary<Print_BadgeLocInfo, string> split_img_to_imgs(string file, Dictionary<Print_BadgeLocInfo, Rectangle> partlocs)
        {
            // 临时目录
            string curr_d = AppDomain.CurrentDomain.BaseDirectory + "cache";
            // Files go into a "uv" subfolder of the cache, created on demand.
            if (!Directory.Exists(curr_d)) Directory.CreateDirectory(curr_d);

            // 临时目录中加一个文件夹用于放置拆分后的图片
            curr_d = Path.Combine(curr_d, "uv");
            // Keeping them in a subfolder separates these cut files from the tile and merge files
            // in cache.
            if (!Directory.Exists(curr_d)) Directory.CreateDirectory(curr_d);


            // The source is loaded once and cut for every entry.
            var bitmappmp = ImgHelperExtUv.ToImgFromFile(file) as Bitmap;
            Dictionary<Print_BadgeLocInfo, string> fileParts = new Dictionary<Print_BadgeLocInfo, string>();

            // Each rectangle must lie inside the source image; Clone throws otherwise and the
            // exception leaves this method.
            foreach (var a in partlocs)
            {
                // 克隆指定元素
                Bitmap bmpClone = bitmappmp.Clone(a.Value, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                // The name starts with the hole's channel in brackets followed by a GUID, so files
                // of the same channel never collide.
                string fileaPart = Path.Combine(curr_d, "[channel-" + a.Key.curr_hd + "]" + Guid.NewGuid().ToString() + ".png");
                bmpClone.Save(fileaPart);
                bmpClone.Dispose();

                // Key is the Print_BadgeLocInfo object, so callers look files up by the same
                // instances they passed in.
                fileParts[a.Key] = fileaPart;
            }
            // Returns only the paths; the loaded source bitmap is not disposed here.
            return fileParts;
        }

        /// <summary>
        /// 直接将模板图片拆成一行一行进行发送
        /// </summary>
        private async void Button_Click_3(object sender, RoutedEventArgs e)
        {
            // Sends one print job per enabled hole: refreshes the print files, converts each
            // hole's pixel rectangle to millimetres using the entered card width, and awaits each
            // job in turn.
            try
            {
                // 禁用发送按钮防止重复点击
                if (sender is Button button)
                {
                    // The button stays disabled until every job has been awaited, and finally
                    // re-enables it on every exit path, including the early returns.
                    button.IsEnabled = false;
                }

                // 检查连接状态
                var clientManager = PrinterClientManager.Instance;
                // Without a connection nothing is generated; the warning goes to a message box and
                // the log text box.
                if (!clientManager.IsConnected)
                {
                    MessageBoxTrans.Show(UiTransExt.trans("未连接到打印机服务！\n\n请先在管理控制台（主窗口）建立连接。"),
                        UiTransExt.trans("连接未建立"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    tb_cmd_send.AppendText($"\r\n{UiTransExt.trans("未连接到打印机服务")}\r\n");
                    return;
                }

                tb_cmd_send.AppendText("\r\n*********************");
                tb_cmd_send.AppendText($"\r\n{UiTransExt.trans("开始打印任务...")}\r\n");

                // Called on the UI thread, where Dispatcher.Invoke inside it runs inline; this
                // call also refreshes the preview and the stored lists the loop reads.
                List<Print_BadgeLocInfo> setlst = update_printimg();
                // null covers both "no hole enabled" and a failed merge; the merge failure already
                // showed its own message.
                if (setlst == null || setlst.Count == 0)
                {
                    MessageBoxTrans.Show(UiTransExt.trans("当前没有可用的打印项！"));
                    return;
                }


                // 列出所有的图片文件
                var imgfilersts = curr_split_hole_locimgs_loc;
                // After a successful refresh this list equals setlst, so this check guards the
                // case where both are empty.
                if (imgfilersts == null || imgfilersts.Count == 0)
                {
                    MessageBoxTrans.Show(UiTransExt.trans("图片文件不存在，请先生成预览图片！"));
                    return;
                }

                // Walks the stored parallel lists; entry i's file and channel go into the same
                // job.
                for (int i = 0; i < curr_split_hole_locimgs_loc.Count; i++)
                {
                    // The merge file for this hole, made in update_printimg.
                    var imgfilerst = curr_split_hole_locimgs_imgs[i];
                    var curr_hd = curr_split_hole_locimgs_loc[i].curr_hd;


                    // Backslashes, doubled or single, become forward slashes, giving the path in
                    // URL form for the job.
                    var imgfilerst_url = imgfilerst.Replace("\\\\", "/").Replace("\\", "/");
                    tb_cmd_send.AppendText(UiTransExt.trans_fmt("\r\n文件：{0}\r\n", imgfilerst_url ));

                    // The template size is read again for each hole; only its width is used, for
                    // the scale.
                    var tmpltimg = ImgHelperExtUv.ToImgFromFile(file_templt);
                    var tmpltimgsize = tmpltimg.Size;
                    tmpltimg.Dispose();

                    // 需要将截图上的 坐标与尺寸，转成毫米值
                    double scltmp = double.Parse(tb_all_wd.Text) / tmpltimgsize.Width;

                    // Scale is card width in mm divided by template width in pixels and is used
                    // for both axes; for example 85.6 mm over 856 px gives 0.1, so curr_x 120
                    // becomes 12.0 mm. Non-numeric width text throws and ends in the outer catch.
                    double loc_mm_x = scltmp * curr_split_hole_locimgs_loc[i].curr_x;
                    double loc_mm_y = scltmp * curr_split_hole_locimgs_loc[i].curr_y;
                    double loc_mm_w = scltmp * curr_split_hole_locimgs_loc[i].curr_w;
                    double loc_mm_h = scltmp * curr_split_hole_locimgs_loc[i].curr_h;

                    // 向打印机发送生成指令
                    var pinfo = new PrintInfo()
                    {
                        OrderId = DateTime.Now.ToString("TyyyyMMddHHmmss"),
                        OrderName = "测试银币",
                        ImgFile = imgfilerst_url,
                        IP = "",
                        Port = "",
                        PrintWhite = cb_white.IsChecked ?? false,

                        ChannelType = tb_hdlx.Text,
                        Channel = curr_hd,
                        MM_Left = loc_mm_x.ToString("0.0"),
                        MM_Top = loc_mm_y.ToString("0.0"),
                        MM_Wd = loc_mm_w.ToString("0.0"),
                        MM_Ht = loc_mm_h.ToString("0.0"),

                        TemplateFile = file_templt
                    };
                    // Each job is awaited before the next starts, so holes print in canvas order;
                    // the OrderId format prefixes the timestamp with a literal T.
                    await Task.Run(async () =>
                    {
                        try
                        {
                            // A new helper per job; its progress messages come back on a worker
                            // thread.
                            PrintHelper_Auto printHelper = new PrintHelper_Auto();

                            // 调用打印方法，传入pinfo和回调函数
                            var result = await printHelper.print(
                                pinfo,
                                (msg) => {
                                    // 在UI线程更新消息框
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        // Progress text is appended on the UI thread with a
                                        // millisecond timestamp and scrolled into view.
                                        try
                                        {
                                            tb_cmd_send.AppendText($"{DateTime.Now:HH:mm:ss.fff} {msg}\r\n");
                                            tb_cmd_send.ScrollToEnd();
                                        }
                                        catch (Exception ex)
                                        {
                                            LogerUv.error(ex);
                                        }
                                    });
                                });
                        }
                        catch (Exception ex)
                        {
                            // A failed job is logged and shown in the log box, and the loop goes
                            // on with the next hole.
                            LogerUv.error(ex);
                            // 在UI线程显示错误
                            this.Dispatcher.Invoke(() =>
                            {
                                try
                                {
                                    tb_cmd_send.AppendText(UiTransExt.trans_fmt("\r\n=== 打印任务异常: {0} ===\r\n", ex.Message));
                                    tb_cmd_send.ScrollToEnd();
                                }
                                catch (Exception ex2) { LogerUv.error(ex2); }
                            });
                        }
                    });
                }

              

            }
            catch (Exception ex)
            {
                // Catches failures outside the jobs, such as the millimetre parse or the refresh,
                // and shows them in the log box.
                LogerUv.error(ex);
                tb_cmd_send.AppendText(UiTransExt.trans_fmt("\r\n=== 按钮点击异常: {0} ===\r\n", ex.Message));
                tb_cmd_send.ScrollToEnd();
            }
            finally
            {
                // 重新启用发送按钮
                if (sender is Button button)
                {
                    // Same type test as at the start, so only a Button sender is re-enabled.
                    button.IsEnabled = true;
                }
            }
        }

        /// <summary>
        /// Clears the send log.
        /// </summary>
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            // Only the text box is cleared; no state elsewhere depends on it.
            tb_cmd_send.Text = "";
        }

        /// <summary>
        /// Clicking the template preview opens the template picker; null is passed because
        /// Button_Click_1 uses neither argument.
        /// </summary>
        private void imgtmplt_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same path as the button: validation, tile rebuild and save.
            Button_Click_1(null, null);
        }

        /// <summary>
        /// Clicking the user preview opens the user image picker the same way.
        /// </summary>
        private void imguser_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Button_Click(null, null);
        }

        /// <summary>
        /// The clicked TextBlock's text is used as a file path to open.
        /// </summary>
        private void tb_print_file_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Cast without a check; the handler is only meant for TextBlock senders.
            string file = (sender as TextBlock).Text;
            ShowImg(file);
        }

        /// <summary>
        /// Opens the current template file.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ShowImg(file_templt);
        }

        /// <summary>
        /// Opens the current user image file.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown2(object sender, MouseButtonEventArgs e)
        {
            ShowImg(file_user);
        }

        /// <summary>
        /// Opens a file with the system's default program after checking that the path is non-blank
        /// and exists.
        /// </summary>
        private void ShowImg(string file)
        {
            // Blank and missing paths show the same message.
            if (string.IsNullOrWhiteSpace(file))
            {
                MessageBoxTrans.Show(UiTransExt.trans("图片内容不存在，无法查看"));
                return;
            }
            if (!File.Exists(file))
            {
                MessageBoxTrans.Show(UiTransExt.trans("图片内容不存在，无法查看"));
                return;
            }
            try
            {
                // UseShellExecute = true is needed to open a data file by its association; under
                // .NET Core the default is false, which would try to run the file itself.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(file) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                MessageBoxTrans.Show(UiTransExt.trans("图片内容错误或不存在，无法查看"));
            }
        }

        /// <summary>
        /// Checks the printer connection and reports the result; no task is created here.
        /// </summary>
        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            // 检查连接状态
            try
            {
                // Uses the shared client manager, the same instance the send buttons check.
                var clientManager = PrinterClientManager.Instance;
                if (!clientManager.IsConnected)
                {
                    MessageBoxTrans.Show(UiTransExt.trans("请先打开管理控制台并连接到打印机服务！\n\n管理控制台是主窗口，负责连接管理。"),
                        UiTransExt.trans("连接未建立"), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // With a connection present this only shows an information box.
                MessageBoxTrans.Show(UiTransExt.trans("任务创建功能正在开发中...\n\n当前已连接到打印机服务，可以开始创建任务。"), UiTransExt.trans("创建打印任务"),
                    MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                MessageBoxTrans.Show(UiTransExt.trans_fmt("创建打印任务失败: {0}", ex.Message));
            }
        }

        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            string url = (sender as FrameworkElement).Tag.ToString();
        }

        /// <summary>
        /// Toggles the batch-adjust popup open or closed.
        /// </summary>
        private void btn_batch_set_Click(object sender, RoutedEventArgs e)
        {
            if (popupBatchSet.IsOpen)
            {
                popupBatchSet.IsOpen = false;
                return;
            }
            popupBatchSet.IsOpen = true;
        }

        /// <summary>
        /// Applies trans to the popup's content every time it opens.
        /// </summary>
        private void popupBatchSet_Opened(object sender, EventArgs e)
        {
            try
            {
                // 如果 Popup 的 Child 是 FrameworkElement，则执行翻译
                if (popupBatchSet?.Child is FrameworkElement fe)
                {
                    // Only runs when the Child is a FrameworkElement; other content is left as is.
                    fe.trans();
                }
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
            }
        }

        /// <summary>
        /// Bulk adjust: the button Tag is "code_value", such as "x_5" or "w_-2", and shifts or
        /// resizes every checked hole by that amount before refreshing and saving.
        /// </summary>
        private void TestButton1_Click(object sender, RoutedEventArgs e)
        {
            // A Tag without an underscore or a non-integer value throws here, since this handler
            // has no try block.
            string[] stp = (sender as Button).Tag.ToString().Split('_');
            string code = stp[0];
            // Negative values move left or up, or shrink.
            int psval = int.Parse(stp[1]);

            // Stays empty for an unknown code, and then no hole changes.
            string msg = "";

            // 为 各个迭代参数 赋值
            int dx = 0;
            // Only the delta named by the code becomes non-zero; the others stay 0.
            int dy = 0;
            int dw = 0;
            int dh = 0;
            // The four codes are checked separately; each sets one delta and its notification
            // text.
            if (code == "x")
            {
                dx = psval;
                msg = UiTransExt.trans_fmt("所有孔【横向】移动了：{0}", psval);
            }
            if (code == "y")
            {
                dy = psval;
                msg = UiTransExt.trans_fmt("所有孔【纵向】移动了 ：{0}", psval);
            }
            if (code == "w")
            {
                dw = psval;
                msg = UiTransExt.trans_fmt("所有孔【宽度】增加了：{0}", psval);
            }
            if (code == "h")
            {
                dh = psval;
                msg = UiTransExt.trans_fmt("所有孔【高度】增加了：{0}", psval);
            }

            // 遍历所有的图层
            foreach (FrameworkElement fe in cvtmplt_content.Children)
            {
                // Skips non-hole children.
                if (fe.Tag is not UI_BadgeLocInfo proSet) continue;


                // 是打勾状态再做改变
                if (!(proSet.ui_check.IsChecked ?? false)) continue;

                // Positions may go negative; only width and height are clamped.
                proSet.curr_x += dx;
                proSet.curr_y += dy;
                // Width and height never go below 0; for example curr_w 3 with dw -5 gives 0, not
                // -2.
                proSet.curr_w = Math.Max(0, proSet.curr_w + dw);
                proSet.curr_h = Math.Max(0, proSet.curr_h + dh);



                // Moves the tile and updates its text boxes with change events off.
                update_locsize_ui(fe);



            }
            // One refresh for all changed holes, on the thread pool.
            _ = Task.Run(update_printimg);
            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, msg);
            // false keeps the bulk message from being replaced by the auto-save tip.
            SaveCurrentSettings(false);
        }

        /// <summary>
        /// Shows a message box and then closes the batch popup.
        /// </summary>
        private void TestButton2_Click(object sender, RoutedEventArgs e)
        {
            MessageBoxTrans.Show(UiTransExt.trans("测试按钮2被点击了！"), UiTransExt.trans("提示"), MessageBoxButton.OK, MessageBoxImage.Information);

            // 测试完成后关闭Popup
            popupBatchSet.IsOpen = false;
        }


        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// 打开 单个 send 指令配置窗口
        /// </summary>   
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            // Opens the single-command dialog; nothing is sent unless it returns true.
            var winsend = new WinSingleSend();
            // ShowDialog returns a nullable bool, so a null result counts as cancel.
            if (winsend.ShowDialog() ?? false)
            {
                // The raw text from the dialog is what gets sent; it is not rebuilt from the
                // parsed object.
                string cmd = winsend.tbcmd.Text;
                // Deserializing into PrintInfo is only a format check; the result is discarded and
                // a parse error stops before any connection check.
                try
                {
                    // 转换格式
                    var cmdobj1 = Newtonsoft.Json.JsonConvert.DeserializeObject<PrintInfo>(cmd);
                }
                catch (Exception ex)
                {
                    // Bad JSON is logged and reported, and nothing is sent.
                    LogerUv.error(ex);
                    MessageBoxTrans.Show(UiTransExt.trans("格式错误，请检查"));
                    return;
                }

                try
                {
                    // 禁用发送按钮防止重复点击
                    if (sender is Button button)
                    {
                        button.IsEnabled = false;
                    }

                    // 检查连接状态
                    var clientManager = PrinterClientManager.Instance;
                    // Same connection check as the main send button.
                    if (!clientManager.IsConnected)
                    {
                        MessageBoxTrans.Show(UiTransExt.trans("未连接到打印机服务！\n\n请先在管理控制台（主窗口）建立连接。"),
                            UiTransExt.trans("连接未建立"), MessageBoxButton.OK, MessageBoxImage.Warning);
                        tb_cmd_send.AppendText($"\r\n{UiTransExt.trans("未连接到打印机服务")}\r\n");
                        return;
                    }

                    tb_cmd_send.AppendText("\r\n*********************");
                    tb_cmd_send.AppendText($"\r\n{UiTransExt.trans("开始打印任务...")}\r\n");

                    tb_cmd_send.AppendText(UiTransExt.trans_fmt("\r\n发送命令：{0}\r\n", cmd));


                    // Not awaited: the send runs on the thread pool and finally re-enables the
                    // button at once, before the job finishes.
                    _ = Task.Run(async () =>
                    {
                        try
                        {
                            // Progress and errors come back on a worker thread and are written to
                            // the log box through the Dispatcher, as in the main send path.
                            PrintHelper_Auto printHelper = new PrintHelper_Auto();

                            // 调用打印方法，传入cmdmsg和回调函数
                            var result = await printHelper.print_cmd(
                                cmd,
                                (msg) => {
                                    // 在UI线程更新消息框
                                    this.Dispatcher.Invoke(() =>
                                    {
                                        try
                                        {
                                            tb_cmd_send.AppendText($"{DateTime.Now:HH:mm:ss.fff} {msg}\r\n");
                                            tb_cmd_send.ScrollToEnd();
                                        }
                                        catch (Exception ex)
                                        {
                                            LogerUv.error(ex);
                                        }
                                    });
                                });
                        }
                        catch (Exception ex)
                        {
                            LogerUv.error(ex);
                            // 在UI线程显示错误
                            this.Dispatcher.Invoke(() =>
                            {
                                try
                                {
                                    tb_cmd_send.AppendText(UiTransExt.trans_fmt("\r\n=== 打印任务异常: {0} ===\r\n", ex.Message));
                                    tb_cmd_send.ScrollToEnd();
                                }
                                catch (Exception ex2) { LogerUv.error(ex2); }
                            });
                        }
                    });
                }
                catch (Exception ex)
                {
                    LogerUv.error(ex);
                    tb_cmd_send.AppendText(UiTransExt.trans_fmt("\r\n=== 按钮点击异常: {0} ===\r\n", ex.Message));
                    tb_cmd_send.ScrollToEnd();
                }
                finally
                {
                    // 重新启用发送按钮
                    if (sender is Button button)
                    {
                        button.IsEnabled = true;
                    }
                }
            }
        }
    }
}
