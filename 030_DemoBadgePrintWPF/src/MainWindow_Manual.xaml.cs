/*
 * Lets the user pick a template image and a photo, finds the opaque regions of the template as
 * holes, and crops the photo into each hole for a preview on a canvas. Each hole's state is kept
 * in a UI_BadgeLocInfo stored in the Tag of its container Grid and its Image, and the hole can be
 * enabled, moved or resized on its own or in bulk. Image paths, channel fields, the white-print
 * flag and hole rectangles are restored from AppSettingsManager on load and written back on close
 * and after most edits. load_tmplt runs on a worker task under a lock and marshals every control
 * change through the Dispatcher. update_printimg merges the enabled holes into a cache PNG, and
 * the print button uploads that file and streams PrintHelper_Manual progress into the log box.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Demo.BadgePrint.WPF.Pages;
using Demo.BadgePrint.WPF.Pages.WPF;
using Demo.BadgePrint.WPF.Tool;
using RecChip;

namespace Demo.BadgePrint.WPF
{
    /// <summary>
    /// MainWindow_Manual.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow_Manual : Window
    {
        /// <summary>
        /// Path of the template image. It stays empty until a file is picked or a stored path that
        /// still exists is restored, and every load is guarded by File.Exists.
        /// </summary>
        string file_templt = "";
        string file_user = "";

        // 保存的孔位配置
        private List<BadgeLocationSettings> _savedBadgeLocations = new List<BadgeLocationSettings>();
        /// <summary>
        /// Serialises load_tmplt, which can be started from Loaded and from both file pickers. This
        /// keeps one background run from clearing the canvas while another is still adding hole
        /// controls.
        /// </summary>
        private readonly object load_tmplt_lock = new object();

        public MainWindow_Manual()
        {
            InitializeComponent();

            // Runs after InitializeComponent because it works on the controls built from XAML.
            this.trans();

            // 初始化保存通知
            borderSaveNotification.Height = 0;

            // 绑定事件
            this.Loaded += MainWindow_Loaded;
            // Settings are restored in Loaded rather than here, and a final save is made when the
            // window closes.
            this.Closed += MainWindow_Closed;
        }

        /// <summary>
        /// Restores the stored paths first so the checks below see them. The user image is only
        /// displayed here, while an existing template also starts hole detection, which crops from
        /// the user photo.
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // 加载保存的设置
            LoadSavedSettings();

            if (File.Exists(file_user))
            {
                // Built from a file Uri; PixelWidth and PixelHeight give the size shown, for
                // example "800 × 600".
                System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(file_user));
                imguser.Source = bitmapImage;
                tb_size_user.Text = bitmapImage.PixelWidth + " × " + bitmapImage.PixelHeight;
                tb_des_user.Text = file_user;
            }
            if (File.Exists(file_templt))
            {
                System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(file_templt));
                imgtmplt.Source = bitmapImage;
                tb_size_tmplt.Text = bitmapImage.PixelWidth + " × " + bitmapImage.PixelHeight;
                tb_des_tmplt.Text = file_templt;
                // Runs off the UI thread, and load_tmplt uses Dispatcher.Invoke for every control
                // change.
                Task.Run(load_tmplt);
            }
        }

        private void MainWindow_Closed(object sender, EventArgs e)
        {
            // 关闭事件中保存设置
            SaveCurrentSettings();
        }


        /// <summary>
        /// Picks the user photo. An invalid file shows the reason and leaves file_user unchanged.
        /// Otherwise the holes are rebuilt, because every hole preview is cropped from this photo.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            if (openFileDialog.ShowDialog() == true)
            {
                var checkrst = ImgHelperB.IsFileValidImg(openFileDialog.FileName);
                if (checkrst != ImgErrorType.Valid) { MessageBoxTrans.Show("用户图无效：{0}".trans_fmt(checkrst.GetEnumDescriptionUv())); return; }
                file_user = openFileDialog.FileName;
                System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(file_user));
                imguser.Source = bitmapImage;
                tb_size_user.Text = bitmapImage.PixelWidth + " × " + bitmapImage.PixelHeight;
                tb_des_user.Text = file_user;

                Task.Run(() =>
                {
                    load_tmplt();
                    // SaveCurrentSettings reads controls, so it must run on the UI thread. It runs
                    // after load_tmplt so the rebuilt hole set is what gets stored.
                    this.Dispatcher.Invoke(() => SaveCurrentSettings());

                    // Sent only after the reload and save, so subscribers see the stored hole set.
                    MsgManagerUv.PublishMsgToSubscriber_NoWait("prt-holeset-changed");
                });
            }
        }

        /// <summary>
        /// Stored image paths are kept only if the file still exists; otherwise the fields stay
        /// empty and Loaded shows nothing.
        /// </summary>
        private void LoadSavedSettings()
        {
            try
            {
                var settingsManager = AppSettingsManager.Instance;
                var mainWindowSettings = settingsManager.GetMainWindowSettings();

                // 恢复图片路径
                if (!string.IsNullOrWhiteSpace(mainWindowSettings.TemplateImagePath) && File.Exists(mainWindowSettings.TemplateImagePath))
                {
                    file_templt = mainWindowSettings.TemplateImagePath;
                }

                if (!string.IsNullOrWhiteSpace(mainWindowSettings.UserImagePath) && File.Exists(mainWindowSettings.UserImagePath))
                {
                    file_user = mainWindowSettings.UserImagePath;
                }

                // 恢复基本设置
                tb_hdlx.Text = mainWindowSettings.ChannelType;

                // Restored here but not wired to autosave below; these values are written whenever
                // any other save runs.
                tb_all_wd.Text = mainWindowSettings.MM_Wd;
                tb_all_ht.Text = mainWindowSettings.MM_Ht;

                tb_hd.Text = mainWindowSettings.Channel;
                cb_white.IsChecked = mainWindowSettings.PrintWhite;


                // 绑定最后修改事件（在加载完基础设置后）
                tb_hdlx.TextChanged += (s, e) => SaveCurrentSettings();
                // Handlers are attached only after the values above are assigned, so restoring
                // them does not fire saves. Only tb_hdlx, tb_hd and cb_white get them.
                tb_hd.TextChanged += (s, e) => SaveCurrentSettings();
                cb_white.Checked += (s, e) => SaveCurrentSettings();
                cb_white.Unchecked += (s, e) => SaveCurrentSettings();

                // 恢复孔位配置
                if (mainWindowSettings.BadgeLocations != null && mainWindowSettings.BadgeLocations.Length > 0)
                {
                    // A null or empty stored array leaves the list empty, which makes load_tmplt
                    // skip matching and use the detected rectangles as they are.
                    _savedBadgeLocations = new List<BadgeLocationSettings>(mainWindowSettings.BadgeLocations);
                }
            }
            catch (Exception ex)
            {
                // On failure, whatever fields were set before the exception keep their values, and
                // the window continues with the rest as defaults.
                LogerUv.error(ex);
            }
        }

        /// <summary>
        /// Builds one BadgeLocationSettings from the UI_BadgeLocInfo in each canvas child's Tag,
        /// skipping children without one, and hands everything to AppSettingsManager. It reads
        /// controls, so callers on worker threads go through the Dispatcher. Pass tip false when
        /// the caller already shows its own notification.
        /// </summary>
        private void SaveCurrentSettings(bool tip=true)
        {
            try
            {
                // 收集当前孔位配置
                var currentLocations = new List<BadgeLocationSettings>();
                foreach (FrameworkElement ui in cvtmplt_content.Children)
                {
                    UI_BadgeLocInfo badgeInfo = ui.Tag as UI_BadgeLocInfo;
                    if (badgeInfo != null)
                    {
                        currentLocations.Add(new BadgeLocationSettings
                        {
                            InitX = badgeInfo.init_x,
                            InitY = badgeInfo.init_y,
                            InitWidth = badgeInfo.init_w,
                            InitHeight = badgeInfo.init_h,
                            CurrentX = badgeInfo.curr_x,
                            CurrentY = badgeInfo.curr_y,
                            CurrentWidth = badgeInfo.curr_w,
                            CurrentHeight = badgeInfo.curr_h,
                            CurrentHD = badgeInfo.curr_hd,
                            IsEnabled = badgeInfo.curr_enable
                        });
                    }
                }

                // 保存设置
                var settingsManager = AppSettingsManager.Instance;
                // The last two arguments are fixed at false and 0. Text values are trimmed, and a
                // null checkbox state is stored as false.
                bool saved = settingsManager.SaveMainWindowSettings(
                          file_templt, file_user,
                          tb_hdlx.Text.Trim(), tb_hd.Text.Trim(),
                          cb_white.IsChecked ?? false,
                          currentLocations.ToArray(),tb_all_wd.Text.Trim(), tb_all_ht.Text.Trim()
                          ,false,0
                      );

                if (saved)
                {
                    // Replacing the in-memory list means a later load_tmplt matches holes against
                    // what was just stored, not against what was read at startup.
                    _savedBadgeLocations = currentLocations;
                    if (tip) { MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, "已自动保存"); }

                }
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
            }
        }

        /// <summary>
        /// Picks the template image with the same validate, show, reload and save steps as the
        /// photo picker, but it publishes no prt-holeset-changed message.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
            if (openFileDialog.ShowDialog() == true)
            {
                var checkrst = ImgHelperB.IsFileValidImg(openFileDialog.FileName);
                if (checkrst != ImgErrorType.Valid) { MessageBoxTrans.Show("模版图无效：{0}".trans_fmt(checkrst.GetEnumDescriptionUv())); return; }
                file_templt = openFileDialog.FileName;
                System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(file_templt));
                imgtmplt.Source = bitmapImage;
                tb_size_tmplt.Text = bitmapImage.PixelWidth + " × " + bitmapImage.PixelHeight;
                tb_des_tmplt.Text = file_templt;

                Task.Run(() =>
                {
                    load_tmplt();
                    this.Dispatcher.Invoke(() => SaveCurrentSettings());
                });
            }
        }

        /// <summary>
        /// load_tmplt_going is captured by every hole callback built below. While it is true, those
        /// callbacks return at once; the finally block clears it. The lock is taken before the try
        /// and released in the finally, so an exception never leaves it held.
        /// </summary>
        private void load_tmplt()
        {
            bool load_tmplt_going = true;
            System.Threading.Monitor.Enter(load_tmplt_lock);
            try
            {
 
                // The template is opened only to read its size. The canvas gets exactly those
                // pixel dimensions, so hole rectangles in template pixels map one to one onto
                // canvas units.
                var img_tmplt = ImgHelperExtUv.ToImgFromFile(file_templt) as Bitmap;
                System.Drawing.Size imgsize = img_tmplt.Size;
                img_tmplt.Dispose();

                this.Dispatcher.Invoke(() =>
                {
                    cvtmplt.Width = imgsize.Width;
                    cvtmplt.Height = imgsize.Height;
                    // Old hole controls are removed before new ones are added.
                    cvtmplt_content.Children.Clear();
                });
                var holerects = RecHoles(file_templt);

                // Sorts holes by the distance of their centre from the top-left corner. Example: a
                // hole at (10,10) sized 20×20 has its centre at (20,20), about 28.3 away, so it
                // comes before one at (100,0) sized 20×20, whose centre (110,10) is about 110.5
                // away.
                holerects = holerects.OrderBy(a => ptdist(new System.Drawing.Point(0, 0), new System.Drawing.Point(a.X + a.Width / 2, a.Y + a.Height / 2))).ToList();

                string dir_cache = AppDomain.CurrentDomain.BaseDirectory + "cache";
                if (!Directory.Exists(dir_cache)) Directory.CreateDirectory(dir_cache);

                // With no holes detected, Min throws on the empty list; the catch logs it and the
                // canvas stays empty. The smallest hole size fixes the size of every adjustment
                // control.
                int hole_w_min = holerects.Min(a => a.Width);
                int hole_h_min = holerects.Min(a => a.Height);
                int seqindex = 0;

                // 孔位匹配：优先匹配保存的配置
                HashSet<int> matchedIndices = new HashSet<int>();

                foreach (var itm in holerects)
                {
                    // Each crop gets a new GUID-named PNG in the cache folder, so previews from
                    // earlier loads are never overwritten.
                    string filepart = Path.Combine(dir_cache, Guid.NewGuid().ToString() + ".png");
                    // A failed crop yields false and the hole is shown with no image source, but
                    // it is still created and can be configured.
                    var partok = get_img_part(file_templt, file_user, itm, filepart);



                    // 尝试匹配保存的配置
                    BadgeLocationSettings matchedSetting = null;
                    int matchedIndex = -1;

                    // 优先完全匹配（坐标、大小都相同）
                    if (_savedBadgeLocations != null && _savedBadgeLocations.Count > 0)
                    {
                        // 步骤1：优先查找完全匹配的配置
                        for (int j = 0; j < _savedBadgeLocations.Count; j++)
                        {
                            // Step 1 takes the first unused stored entry whose initial X, Y, width
                            // and height are each within 5 pixels of the detected hole.
                            if (matchedIndices.Contains(j)) continue; // 跳过已匹配的配置

                            var setting = _savedBadgeLocations[j];
                            // 大幅放宽匹配条件：允许5像素误差（考虑到不同机器解析度可能存在微小差异）
                            bool initXMatch = Math.Abs(setting.InitX - itm.X) <= 5;
                            bool initYMatch = Math.Abs(setting.InitY - itm.Y) <= 5;
                            bool initWidthMatch = Math.Abs(setting.InitWidth - itm.Width) <= 5;
                            bool initHeightMatch = Math.Abs(setting.InitHeight - itm.Height) <= 5;

                            if (initXMatch && initYMatch && initWidthMatch && initHeightMatch)
                            {
                                matchedSetting = setting;
                                matchedIndex = j;
                                matchedIndices.Add(j);
                                break;
                            }
                        }

                        // 步骤2：如果没有完全匹配，查找最相似的配置（大幅放宽匹配条件）
                        if (matchedSetting == null && matchedIndices.Count < _savedBadgeLocations.Count)
                        {
                            // Step 2 allows 20 pixels per value and keeps the closest candidate by
                            // Euclidean distance over the four values. Example: stored
                            // (100,50,40,40) against detected (108,47,42,40) fails step 1 on X (8
                            // > 5), passes here, and scores sqrt(64+9+4+0), about 8.77.
                            double minDiff = double.MaxValue;
                            int bestMatchIndex = -1;

                            for (int j = 0; j < _savedBadgeLocations.Count; j++)
                            {
                                if (matchedIndices.Contains(j)) continue; // 跳过已匹配的配置

                                var setting = _savedBadgeLocations[j];
                                // 大幅放宽匹配条件：允许20像素误差（考虑到不同机器解析度存在显著差异）
                                bool initXMatch = Math.Abs(setting.InitX - itm.X) <= 20;
                                bool initYMatch = Math.Abs(setting.InitY - itm.Y) <= 20;
                                bool initWidthMatch = Math.Abs(setting.InitWidth - itm.Width) <= 20;
                                bool initHeightMatch = Math.Abs(setting.InitHeight - itm.Height) <= 20;

                                // 四个参数均在误差范围内才使用此配置
                                if (initXMatch && initYMatch && initWidthMatch && initHeightMatch)
                                {
                                    // 计算差异值
                                    double diff = Math.Sqrt(
                                        Math.Pow(setting.InitX - itm.X, 2) +
                                        Math.Pow(setting.InitY - itm.Y, 2) +
                                        Math.Pow(setting.InitWidth - itm.Width, 2) +
                                        Math.Pow(setting.InitHeight - itm.Height, 2)
                                    );

                                    if (diff < minDiff)
                                    {
                                        minDiff = diff;
                                        bestMatchIndex = j;
                                    }
                                }
                            }

                            if (bestMatchIndex >= 0)
                            {
                                matchedSetting = _savedBadgeLocations[bestMatchIndex];
                                matchedIndex = bestMatchIndex;
                                matchedIndices.Add(bestMatchIndex);
                            }
                        }
                    }

                    // Initial values always come from detection, so Reset returns to the detected
                    // rectangle. Current values and channel come from the matched stored entry, or
                    // from detection with channel "1". Without a match, only the first hole in
                    // sorted order (seqindex 0) starts enabled.
                    UI_BadgeLocInfo set_init_info = new UI_BadgeLocInfo()
                    {
                        init_x = itm.X,
                        init_y = itm.Y,
                        init_w = itm.Width,
                        init_h = itm.Height,
                        init_hd = matchedSetting != null ? matchedSetting.CurrentHD : "1",
                        init_enable = seqindex == 0,

                        curr_x = matchedSetting != null ? matchedSetting.CurrentX : itm.X,
                        curr_y = matchedSetting != null ? matchedSetting.CurrentY : itm.Y,
                        curr_w = matchedSetting != null ? matchedSetting.CurrentWidth : itm.Width,
                        curr_h = matchedSetting != null ? matchedSetting.CurrentHeight : itm.Height,
                        curr_hd = matchedSetting != null ? matchedSetting.CurrentHD : "1",
                        curr_enable = matchedSetting != null ? matchedSetting.IsEnabled : (seqindex == 0)
                    };



                    // Controls can be created only on the UI thread, and this method runs on a
                    // worker task.
                    this.Dispatcher.Invoke(() =>
                    {
                        // The container and the image share one UI_BadgeLocInfo through Tag.
                        // Clicks, saves and print generation all read and write that same object.
                        Grid grid_item_container = new Grid()
                        {
                            Width = itm.Width,
                            Height = itm.Height,
                            Tag = set_init_info,
                        };

                        System.Windows.Controls.Image img = new System.Windows.Controls.Image()
                        {
                            Source = partok ? new BitmapImage(new Uri(filepart)) : null,
                            Tag = set_init_info,
                            Stretch = System.Windows.Media.Stretch.Fill,
                        };

                        // A click on the preview toggles the hole's enabled state.
                        img.MouseLeftButtonDown += Hole_ui_MouseLeftButtonDown;
                        grid_item_container.Children.Add(img);


                        // grid_item_container 包含 Image
                        // grid_des 包含全部控件
                        // grid_des 层级在 grid_item_container 之上      
                        Grid grid_des = new Grid();

                        // 孔位坐标手动调整区
                        UC_ItemLoc_Manual ucctrlman = new UC_ItemLoc_Manual(itm, set_init_info.init_enable,"")
                        {
                            HorizontalAlignment = HorizontalAlignment.Center,
                            
                            VerticalAlignment = VerticalAlignment.Top,
                            
                            Width = hole_h_min * 0.8,
                            Height = hole_w_min * 0.8,
                        };
                        // These back-references let set_img_enable update opacity, the checkbox
                        // and the text boxes from the state object alone.
                        set_init_info.ui_des_manual = ucctrlman;
                        set_init_info.ui_hole = img;
                        set_init_info.ui_check = ucctrlman.cbCk;

                        grid_des.Children.Add(ucctrlman);

                        // When the checkbox changes, the state is updated and the visuals
                        // refreshed, the print image is rebuilt in the background, settings are
                        // saved and subscribers are notified.
                        ucctrlman.CheckChanged = (slt) =>
                        {
                            // Any callback raised while this load is still running is ignored, so
                            // the values written into the control during construction do not
                            // trigger saves or rebuilds.
                            if (load_tmplt_going) return;

                            set_init_info.curr_enable = slt;
                            set_img_enable(set_init_info);
                            Task.Run(update_printimg);
                            SaveCurrentSettings();

                            // 孔位启用状态改变时同步到开屏机
                            MsgManagerUv.PublishMsgToSubscriber_NoWait("prt-holeset-changed");
                        };

                        // Copies the edited rectangle into the current values, then repositions
                        // and resizes the container before rebuilding and saving.
                        ucctrlman.LocSizeChanged = (rt) =>
                        {
                            if (load_tmplt_going) return;

                            set_init_info.curr_x = rt.X;
                            set_init_info.curr_y = rt.Y;
                            set_init_info.curr_w = rt.Width;
                            set_init_info.curr_h = rt.Height;
                            update_locsize_ui(grid_item_container);
                            Task.Run(update_printimg);
                            SaveCurrentSettings();

                            // 孔位位置/大小改变时同步到开屏机
                            MsgManagerUv.PublishMsgToSubscriber_NoWait("prt-holeset-changed");
                        };

                        // Restores only the position and size to the detected values; the enabled
                        // state is left as it is.
                        ucctrlman.ResetAction = () =>
                        {
                            if (load_tmplt_going) return;

                            set_init_info.curr_x = set_init_info.init_x;
                            set_init_info.curr_y = set_init_info.init_y;
                            set_init_info.curr_w = set_init_info.init_w;
                            set_init_info.curr_h = set_init_info.init_h;
                            update_locsize_ui(grid_item_container);
                            Task.Run(update_printimg);
                            SaveCurrentSettings();

                            // 重置孔位时同步到开屏机
                            MsgManagerUv.PublishMsgToSubscriber_NoWait("prt-holeset-changed");
                        };


                        grid_item_container.Children.Add(grid_des);
                        // Places the container at its current position and size before it joins
                        // the canvas, so stored offsets show right away.
                        update_locsize_ui(grid_item_container);
                        cvtmplt_content.Children.Add(grid_item_container);

                    });
                    seqindex++;
                }

                // The finally block queues another rebuild as well, so a rebuild also happens when
                // loading stops partway.
                Task.Run(update_printimg);
            }
            catch (Exception exp)
            {
                LogerUv.error(exp);
            }
            finally { load_tmplt_going = false; Task.Run(update_printimg); System.Threading.Monitor.Exit(load_tmplt_lock); }

        }
        /// <summary>
        /// Toggles the enabled state of the clicked hole and refreshes its visuals. Unlike the
        /// checkbox callback, it does not save or rebuild the print image itself.
        /// </summary>
        private void Hole_ui_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            UI_BadgeLocInfo loc = ((FrameworkElement)sender).Tag as UI_BadgeLocInfo;

            loc.curr_enable = !loc.curr_enable;
            set_img_enable(loc);
        }

        /// <summary>
        /// Applies the current size to the container and the current X and Y as Canvas.Left and
        /// Canvas.Top, then syncs opacity, the checkbox and the text boxes.
        /// </summary>
        private void update_locsize_ui(FrameworkElement grid_item_container)
        {
            UI_BadgeLocInfo loc = grid_item_container.Tag as UI_BadgeLocInfo;
            grid_item_container.Width = loc.curr_w;
            grid_item_container.Height = loc.curr_h;

            Canvas.SetLeft(grid_item_container, loc.curr_x);
            Canvas.SetTop(grid_item_container, loc.curr_y);

            set_img_enable(loc);
        }


        /// <summary>
        /// Plain Euclidean distance; for example, (0,0) to (3,4) gives 5.
        /// </summary>
        private double ptdist(System.Drawing.Point pt1, System.Drawing.Point pt2)
        {
            double dx = pt2.X - pt1.X;
            double dy = pt2.Y - pt1.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        /// <summary>
        /// Keeps the checkbox equal to curr_enable. That matters because bulk moves select holes by
        /// the checkbox. Disabled holes are dimmed: the preview to 0.2 and the control to 0.5.
        /// </summary>
        private void set_img_enable(UI_BadgeLocInfo locinfo)
        {
            bool enable = locinfo.curr_enable;

            locinfo.ui_check.IsChecked = locinfo.curr_enable;
            if (enable)
            {

                locinfo.ui_hole.Opacity = 1;
                locinfo.ui_des_manual.Opacity = 1;
            }
            else
            {
                locinfo.ui_hole.Opacity = 0.2;
                locinfo.ui_des_manual.Opacity = 0.5;

            }

            // The four text writes are bracketed by textchange_enable false and then true; the
            // flag is left true afterwards whatever its earlier value.
            locinfo.ui_des_manual.textchange_enable = false;
            locinfo.ui_des_manual.tb_x.Text = locinfo.curr_x.ToString();
            locinfo.ui_des_manual.tb_y.Text = locinfo.curr_y.ToString();
            locinfo.ui_des_manual.tb_w.Text = locinfo.curr_w.ToString();
            locinfo.ui_des_manual.tb_h.Text = locinfo.curr_h.ToString();
            locinfo.ui_des_manual.textchange_enable = true;
        }


        /// <summary>
        /// 按模板孔位截取用户照片，并勾画孔位轮廓
        /// img_file：模板图片
        /// img_user：用户照片
        /// rect：模板图片上的坐标
        /// img_file_part_save：截取部分保存地址
        /// </summary>
        private static bool get_img_part(string img_file, string img_user, System.Drawing.Rectangle rect, string img_file_part_save)
        {
            // The hole's pixels are cut from the template and resized to the width of a region
            // taken from the user photo. The photo region then takes the template alpha pixel by
            // pixel, so only the hole's shape stays visible. A black rim is then drawn along the
            // shape's edge.
            try
            {
                var img_file_user_o = ImgHelperExtUv.ToImgFromFile(img_user) as Bitmap;
                var img_file_user_o_size = img_file_user_o.Size;
                // The target box uses the hole's own width and height, each multiplied by 10000,
                // so its proportions match the hole. The result rectangle is cut from the photo
                // bounds.
                var user_rect = ImgHelperB.GetScaledRectangle(
                    new System.Drawing.Rectangle(0, 0, img_file_user_o_size.Width, img_file_user_o_size.Height),
                    new System.Drawing.Rectangle(0, 0,
                        rect.Width * 10000,
                        rect.Height * 10000));

                var img_file_user_o_clone = img_file_user_o.Clone(user_rect, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                Bitmap img_file_o = ImgHelperExtUv.ToImgFromFile(img_file) as Bitmap;

                var img_file_clone = img_file_o.Clone(rect, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                var img_file_clone_rs = ImgHelperB.ResizeImg(img_file_clone, img_file_user_o_clone.Width, System.Drawing.Drawing2D.InterpolationMode.Default);

                LockBitmap lbtmplt = new LockBitmap(img_file_clone_rs);
                lbtmplt.LockBits(System.Drawing.Imaging.ImageLockMode.ReadWrite);

                LockBitmap lbuser = new LockBitmap(img_file_user_o_clone);
                lbuser.LockBits(System.Drawing.Imaging.ImageLockMode.ReadWrite);

                // The loop bounds come from the resized template piece, so the photo region must
                // be at least that large in both directions for GetPixel to stay in range.
                for (int j = 0; j < lbtmplt.Height; j++)
                {
                    for (int i = 0; i < lbtmplt.Width; i++)
                    {
                        byte alfa = lbtmplt.GetPixel(i, j).A;
                        var pt_usr = lbuser.GetPixel(i, j);

                        lbuser.SetPixel(i, j, System.Drawing.Color.FromArgb(alfa, pt_usr.R, pt_usr.G, pt_usr.B));
                    }
                }


                int deflateX = 3;
                var pen_clr = System.Drawing.Color.Black;

                Rectangle rtall = new Rectangle(0, 0, lbuser.Width, lbuser.Height);

                var rt_color_up_ori = new System.Drawing.Rectangle();
                // An empty rectangle inflated by 3 becomes (-3,-3,6,6), centred on the origin. The
                // points GetPsInEllipse returns for it are used as neighbour offsets.
                rt_color_up_ori.Inflate(deflateX, deflateX);
                var rt_color_up_all_ps_rel = ImgHelperExtUv.GetPsInEllipse(rt_color_up_ori);


                // Edges are marked in a separate pass before painting. If pixels were painted
                // during the scan, they would change the alpha values their neighbours are tested
                // against.
                bool[,] blmap_user = new bool[lbuser.Width, lbuser.Height];

                for (int y = 0; y < lbuser.Height; y++)
                {
                    for (int x = 0; x < lbuser.Width; x++)
                    {
                        // A visible pixel is marked as outline when some offset neighbour inside
                        // the image is fully transparent.
                        bool hsval = lbuser.GetPixel(x, y).A > 0;

                        if (hsval)
                        {
                            // 判断四周是否有透明像素
                            bool hd_has_near = rt_color_up_all_ps_rel.Select(a => new System.Drawing.Point(a.X + x, a.Y + y)).Any(a => rtall.Contains(a) && lbuser.GetPixel(a.X, a.Y).A == 0);

                            blmap_user[x, y] = hd_has_near;
                        }
                    }
                }


                for (int y = 0; y < lbuser.Height; y++)
                {
                    for (int x = 0; x < lbuser.Width; x++)
                    {
                        //勾画轮廓
                        if (blmap_user[x, y])
                        {
                            lbuser.SetPixel(x, y, pen_clr);

                        }
                    }
                }

                // Pixels are written back before Save so the file holds the masked and outlined
                // result.
                lbuser.UnlockBits();
                lbtmplt.UnlockBits();

                img_file_user_o_clone.Save(img_file_part_save);

                img_file_o.Dispose();
                img_file_clone.Dispose();

                img_file_user_o_clone.Dispose();
                img_file_clone_rs.Dispose();

                img_file_user_o.Dispose();

                return true;
            }
            catch (Exception exp)
            {
                LogerUv.error(exp);
                // Any failure is logged and reported as false; the caller then shows that hole
                // without a preview.
                return false;
            }
        }


        /// <summary>
        ///  识别打印模板中的孔位
        /// </summary>
        /// <param name="img_file"> 打印模板文件</param>
        /// <returns></returns>
        public static List<Rectangle> RecHoles(string img_file)
        {
            // A blank or missing path returns an empty list without touching the file.
            List<Rectangle> rects = new List<Rectangle>();
            if (string.IsNullOrWhiteSpace(img_file) || !System.IO.File.Exists(img_file))
            {
                return rects;
            }

            try
            {
                Bitmap img_file_o = ImgHelperExtUv.ToImgFromFile(img_file) as Bitmap;
                LockBitmap lbtmplt = new LockBitmap(img_file_o);
                lbtmplt.LockBits(System.Drawing.Imaging.ImageLockMode.ReadWrite);

                bool[,] blmap = new bool[lbtmplt.Width, lbtmplt.Height];


                // The outermost one-pixel frame is never filled and stays false. Regions touching
                // the image border therefore lose that row or column.
                for (int y = 1; y < lbtmplt.Height - 1; y++)
                {
                    for (int x = 1; x < lbtmplt.Width - 1; x++)
                    {
                        // Any alpha above zero counts as part of a hole.
                        blmap[x, y] = lbtmplt.GetPixel(x, y).A > 0;
                    }
                }

                lbtmplt.UnlockBits();
                img_file_o.Dispose();


                //获取连通的不透明区域
                try
                {
                    var clrbts = ImgHelperExtUv.ColorBlockLock2_4_2DArray(blmap);

                    // Each connected block becomes its bounding rectangle. Distinct drops
                    // identical rectangles, and each one is widened with a margin of 3 on both
                    // axes.
                    var rctsolts = clrbts.Select(a => ImgHelperExtUv.psToRect(a)).Distinct().ToList();
                    int ext = 3;
                    rects = rctsolts.Select(a => ImgHelperExtUv.InflateExt(a, ext, ext)).ToList();
                }
                catch(Exception exp)
                {
                    LogerUv.error(exp);
                    Console.WriteLine($"Error: {exp.Message}");
                }

            }
            catch (Exception exp)
            {
                LogerUv.error(exp);
                Console.WriteLine($"Error: {exp.Message}");
            }

            // If either try fails, the list returned is whatever was assigned before the failure,
            // usually empty.
            return rects;
        }

        /// <summary>
        /// Resets every hole to its detected rectangle and initial enabled state, then rebuilds the
        /// print image. It saves with tip false because its own notification is already shown.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            foreach (FrameworkElement ui in cvtmplt_content.Children)
            {
                UI_BadgeLocInfo loc = ui.Tag as UI_BadgeLocInfo;
                if (loc == null) continue;

                loc.curr_x = loc.init_x;
                loc.curr_y = loc.init_y;
                loc.curr_w = loc.init_w;
                loc.curr_h = loc.init_h;
                loc.curr_enable = loc.init_enable;
                update_locsize_ui(ui);
            }
            Task.Run(update_printimg);

            // 使用信息图标风格的详细通知
            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, "所有孔位已重置！".trans());

            SaveCurrentSettings(false);
        }

        /// <summary>
        /// 获取当前界面全部设置值
        /// </summary>
        /// <returns></returns>
        private List<Print_BadgeLocInfo> get_all_setting()
        {
            // Must run on the UI thread because it walks canvas children. It returns initial and
            // current geometry plus the enabled flag for each hole, without the channel value.
            List<Print_BadgeLocInfo> setlst = new List<Print_BadgeLocInfo>();
            foreach (FrameworkElement ui in cvtmplt_content.Children)
            {
                UI_BadgeLocInfo loc = ui.Tag as UI_BadgeLocInfo;

                if (loc == null) continue;

                setlst.Add(new Print_BadgeLocInfo()
                {
                    // 获取原始
                    init_x = loc.init_x,
                    init_y = loc.init_y,
                    init_w = loc.init_w,
                    init_h = loc.init_h,

                    // 获取当前
                    curr_x = loc.curr_x,
                    curr_y = loc.curr_y,
                    curr_w = loc.curr_w,
                    curr_h = loc.curr_h,
                    curr_enable = loc.curr_enable,
                });
            }
            return setlst;
        }

        /// <summary>
        /// 生成用于的打印文件
        /// 保存打印文件
        /// </summary>
        /// <returns></returns>
        private List<Print_BadgeLocInfo> update_printimg()
        {
            // Reads the hole list through Dispatcher.Invoke, which runs inline when called from
            // the UI thread, so both worker tasks and Button_Click_3 can use this. It keeps only
            // enabled holes and returns null when there are none or when merging fails. Otherwise
            // it returns those holes after showing the new file.
            List<Print_BadgeLocInfo> setlst = new List<Print_BadgeLocInfo>();
            this.Dispatcher.Invoke(() =>
            {
                setlst = get_all_setting();
            });

            setlst = setlst.Where(a => a.curr_enable).ToList();

            if (setlst.Count == 0)
            {
                LogerUv.error("请启用最少一个孔位！请检查设置");
                return null;
            }

            string msg;

            // Every enabled hole is filled from the same user photo.
            foreach (var itm in setlst) itm.file = file_user;

            string imgfilerst = AppDomain.CurrentDomain.BaseDirectory + "cache";
            if (!Directory.Exists(imgfilerst)) Directory.CreateDirectory(imgfilerst);


            // Each call writes a new GUID-named merge file, so the preview never points at a file
            // being overwritten.
            imgfilerst = AppDomain.CurrentDomain.BaseDirectory + "cache\\" + "merge-" + Guid.NewGuid().ToString() + ".png";



            var rst = Prt_Common_Manual.MakePrintFile(file_templt, setlst, imgfilerst, out msg, out double wd_hd_rt);

            if (!rst)
            {
                if (string.IsNullOrEmpty(msg)) msg = "合成失败";
                MessageBoxTrans.Show(msg.trans());

                return null;
            }

            // The result path and preview are set on the UI thread; the print button later reads
            // the path back from tb_print_file.
            img_send.Dispatcher.Invoke(() =>
            {
                tb_print_file.Text = imgfilerst;
                img_send.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(imgfilerst));
            });


            return setlst;
        }

        /// <summary>
        /// The button is disabled for the whole run and re-enabled in finally, including early
        /// returns. The steps are: check the connection, rebuild the print image synchronously,
        /// confirm the file exists, upload it, then await the print on the thread pool.
        /// </summary>
        private async void Button_Click_3(object sender, RoutedEventArgs e)
        {
            try
            {
                var button = sender as System.Windows.Controls.Button;
                if (button != null) button.IsEnabled = false;

                var manager = PrinterClientManager.Instance;
                if (!manager.IsConnected)
                {
                    MessageBoxTrans.Show("未连接到打印机服务！\n\n请先在管理控制台（主窗口）建立连接。".trans(), "连接未建立".trans(), MessageBoxButton.OK, MessageBoxImage.Warning);
                    tb_cmd_send.AppendText($"\r\n" + "未连接到打印机服务".trans() + $"\r\n");
                    return;
                }

                tb_cmd_send.AppendText($"\r\n*********************");
                tb_cmd_send.AppendText($"\r\n" + "开始打印任务...".trans() + $"\r\n");

                // 更新打印图片
                var setlst = update_printimg();

                if (setlst == null || setlst.Count == 0)
                {
                    MessageBoxTrans.Show("当前没有可用的打印项！".trans());
                    return;
                }

                string imgfilerst = tb_print_file.Text;
                // The path comes from the text block set by update_printimg, so the file sent is
                // the one just generated.
                if (string.IsNullOrWhiteSpace(imgfilerst) || !System.IO.File.Exists(imgfilerst))
                {
                    MessageBoxTrans.Show("图片文件不存在，请先生成预览图片！".trans());
                    return;
                }

                // 上传文件
                string apimsg = "";
                string imgfilerst_url = FileUploadBadge.QiniuUpload(imgfilerst, out apimsg);
                // A blank URL counts as failure, and apimsg carries the reason into the message.
                if (string.IsNullOrWhiteSpace(imgfilerst_url))
                {
                    MessageBoxTrans.Show("文件上传失败！{0}".trans_fmt(apimsg));
                    return;
                }

                tb_cmd_send.AppendText("\r\n文件上传成功：{0}\r\n".trans_fmt(imgfilerst_url));

                // 构建打印信息
                var pinfo = new PrintInfo()
                {
                    OrderId = DateTime.Now.ToString("TyyyyMMddHHmmss"),
                    OrderName = "测试银币",
                    ImgFile = imgfilerst_url,
                    IP = "",
                    Port = "",
                    PrintWhite = cb_white.IsChecked ?? false,
                    ChannelType = tb_hdlx.Text,
                    Channel = tb_hd.Text,
                };

                // 启动异步打印任务
                await Task.Run(async () =>
                {
                    try
                    {
                        var printHelper = new PrintHelper_Manual();

                        var result = await printHelper.print(pinfo, (msg) =>
                        {
                            // Progress messages arrive on the worker thread and are marshalled to
                            // the UI with a millisecond timestamp. Display errors are logged so
                            // they cannot break the print.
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
                        // Exceptions from the print task are logged and echoed into the log box on
                        // the UI thread; the outer catch sees only failures before the await.
                        this.Dispatcher.Invoke(() =>
                        {
                            try
                            {
                                tb_cmd_send.AppendText("\r\n=== 打印任务异常: {0} ===\r\n".trans_fmt(ex.Message));
                                tb_cmd_send.ScrollToEnd();
                            }
                            catch (Exception e1)
                            {
                                LogerUv.error(e1);
                            }
                        });
                    }
                });
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                tb_cmd_send.AppendText("\r\n=== 按钮点击异常: {0} ===\r\n".trans_fmt(ex.Message));
                tb_cmd_send.ScrollToEnd();
            }
            finally
            {
                var button = sender as System.Windows.Controls.Button;
                if (button != null) button.IsEnabled = true;
            }
        }

        /// <summary>
        /// 清空日志
        /// </summary>
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            tb_cmd_send.Text = "";
        }

        /// <summary>
        /// 模板image
        /// </summary>
        private void imgtmplt_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Null sender and args are passed because the picker handler uses neither.
            this.Button_Click_1(null, null);
        }

        /// <summary>
        /// 用户image
        /// </summary>
        private void imguser_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.Button_Click(null, null);
        }

        /// <summary>
        /// 预览图片文件路径
        /// </summary>
        private void tb_print_file_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Assumes the sender is a TextBlock; its text is the merge file path.
            string file = (sender as TextBlock).Text;
            ShowImg(file);
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ShowImg(file_templt);
        }
        private void TextBlock_MouseLeftButtonDown2(object sender, MouseButtonEventArgs e)
        {
            ShowImg(file_user);
        }
        /// <summary>
        /// 使用照片查看工具查看图片
        /// </summary>
        private void ShowImg(string file)
        {
            // Blank and missing paths show the same message; an existing file is opened with the
            // shell's default viewer through UseShellExecute.
            if (string.IsNullOrWhiteSpace(file))
            {
                MessageBoxTrans.Show("图片内容不存在，无法查看".trans());
            }
            else if (!File.Exists(file))
            {
                MessageBoxTrans.Show("图片内容不存在，无法查看".trans());
            }
            else
            {
                try
                {
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(file) { UseShellExecute = true });
                }
                catch (Exception exp)
                {
                    LogerUv.error(exp);
                    MessageBoxTrans.Show("图片内容错误或不存在，无法查看".trans());
                }
            }
        }

        /// <summary>
        /// 创建打印任务按钮事件
        /// </summary>
        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            try
            {
                // 检查是否已连接到打印机服务
                var manager = PrinterClientManager.Instance;
                // Nothing is created here: it checks the connection and reports the result in a
                // message box.
                if (!manager.IsConnected)
                {
                    MessageBoxTrans.Show("请先打开管理控制台并连接到打印机服务！\n\n管理控制台是主窗口，负责连接管理。".trans(), "连接未建立".trans(), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                MessageBoxTrans.Show("任务创建功能正在开发中...\n\n当前已连接到打印机服务，可以开始创建任务。".trans(), "创建打印任务".trans(), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                MessageBoxTrans.Show("创建打印任务失败: {0}".trans_fmt(ex.Message));
            }
        }

        /// <summary>
        /// 上下左右按钮
        /// </summary>
        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            string btname = (sender as FrameworkElement).Tag.ToString();

        }

        /// <summary>
        /// 批量设置（下拉菜单按钮）
        /// </summary>
        private void btn_batch_set_Click(object sender, RoutedEventArgs e)
        {
            // Each click flips the popup between open and closed.
            if(popupBatchSet.IsOpen)
            {
                popupBatchSet.IsOpen = false;
            }else
            {
                popupBatchSet.IsOpen = true;
            }
        }



        /// <summary>
        /// 批量设置 Popup打开时
        /// </summary>
        private void popupBatchSet_Opened(object sender, EventArgs e)
        {
            try
            {
                // The popup's content is translated again each time it opens.
                if (popupBatchSet?.Child is FrameworkElement popupContent)
                {
                    // 递归处理所有子元素，逐个翻译
                    popupContent.trans();
                }
            }
            catch (Exception exp)
            {
                LogerUv.error(exp);
            }
        }

  

        private void TestButton1_Click(object sender, RoutedEventArgs e)
        {
            
            // The Tag must be "axis_value", for example "x_-5", which splits into "x" and -5 and
            // moves checked holes 5 pixels left. A Tag without '_' or with a non-integer value
            // throws here.
            string[] btntag = (sender as System.Windows.Controls.Button).Tag.ToString().Split(new char[] {'_'});
            string btn_tag = btntag[0];
            int btn_val = int.Parse(btntag[1]);

            string moveinfo = "";
            int mv_x = 0;
            int mv_y = 0;
            int mv_w = 0;
            int mv_h = 0;
            // Only one of the four deltas is set. An unknown axis moves nothing and leaves the
            // notification text empty.
            if (btn_tag == "x") { mv_x = btn_val;moveinfo = "所有孔【横向】移动了：{0}".trans_fmt(btn_val); }
            if (btn_tag == "y") { mv_y = btn_val; moveinfo = "所有孔【纵向】移动了 ：{0}".trans_fmt(btn_val); }
            if (btn_tag == "w") { mv_w = btn_val; moveinfo = "所有孔【宽度】增加了：{0}".trans_fmt(btn_val); }
            if (btn_tag == "h") { mv_h = btn_val; moveinfo = "所有孔【高度】增加了：{0}".trans_fmt(btn_val); }

            foreach (FrameworkElement ui in cvtmplt_content.Children)
            {
                UI_BadgeLocInfo loc = ui.Tag as UI_BadgeLocInfo;
                if (loc == null) continue;


                // Bulk edits apply only to holes whose checkbox is ticked; set_img_enable keeps
                // that in step with curr_enable.
                if(!loc.ui_check.IsChecked.GetValueOrDefault())
                {
                    continue;
                }

                loc.curr_x += mv_x;
                loc.curr_y += mv_y;
                // Width and height are clamped at zero. Example: a width of 3 with "w_-5" gives
                // Math.Max(0,-2), which is 0.
                loc.curr_w = Math.Max(0, loc.curr_w + mv_w);
                loc.curr_h = Math.Max(0, loc.curr_h + mv_h);


                update_locsize_ui(ui);
            }
            Task.Run(update_printimg);

            // 使用信息图标风格的详细通知
            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, moveinfo);

            // Saved with tip false because the move description is already shown as the
            // notification.
            SaveCurrentSettings(false);
        }


        /// <summary>
        /// Shows an informational message and then closes the batch popup.
        /// </summary>
        private void TestButton2_Click(object sender, RoutedEventArgs e)
        {
            // 测试按钮2点击事件
            MessageBoxTrans.Show("测试按钮2被点击了！".trans(), "提示".trans(), MessageBoxButton.OK, MessageBoxImage.Information);

            // 关闭 Popup
            popupBatchSet.IsOpen = false;
        }



        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
