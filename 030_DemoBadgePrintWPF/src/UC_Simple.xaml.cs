/*
 * A WPF panel that detects the holes of a badge template from its alpha channel, lays one
 * adjustable overlay per hole on a canvas, previews the user photo inside each hole, and builds a
 * merged print file from the enabled holes. On Loaded it trims the image cache, restores saved
 * settings, then runs load_tmplt on a worker thread; load_tmplt calls RecHoles and get_img_part
 * and builds every overlay through Dispatcher.Invoke. Each overlay carries its UI_BadgeLocInfo in
 * Tag, and that object is the shared state read back by the save, reset, batch-move and print
 * paths. Every edit updates the overlay, regenerates the print file with update_printimg on the
 * thread pool, and saves settings. LoadSavedSettings must run before load_tmplt so that saved hole
 * positions are there to be matched.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Windows.Media;
using System.Windows.Media.Imaging;
using Demo.BadgePrint.WPF.Pages;
using Demo.BadgePrint.WPF.Tool;
using Color = System.Drawing.Color;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;

namespace Demo.BadgePrint.WPF
{
    /// <summary>
    /// UC_Simple
    /// </summary>
    public partial class UC_Simple : Grid
    {
        /// <summary>
        /// Receives status text from the connection and print paths; it is always called with ?.,
        /// so nothing happens while it is null.
        /// </summary>
        private Action<string> LogAction;
        /// <summary>
        /// Raised by Button_Click_4 so the host can close or remove this panel.
        /// </summary>
        public Action CloseAction;
        public UC_Simple()
        {
            InitializeComponent();

            // 初始化保存通知为隐藏状态，避免未保存时遮挡界面
            borderSaveNotification.Height = 0;

            // All startup work (cache trimming, settings, template loading) waits for Loaded, when
            // the named child controls exist.
            this.Loaded += MainWindow_Loaded;
        }

        /// <summary>
        /// For each of the two prefixes, keeps only the newest matching file in cache-cfg and
        /// deletes all older ones.
        /// </summary>
        void ClearImgCache()
        {
            var cache_dir = Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, $"cache-cfg");
            var pre_s = new[] { "uv.templt_", "uv.photo_" };
            foreach (var pre in pre_s)
            {
                // Only pa is used below: it is handed to StaticToolUv.CheckDirUv before
                // Directory.GetFiles lists cache-cfg.
                var pa = Path.Combine(cache_dir, $"{pre}{Guid.NewGuid().ToString()}.png");
                var pb = Path.Combine(cache_dir, $"{pre}{Guid.NewGuid().ToString()}.png");

                StaticToolUv.CheckDirUv(pa);
                // The name is taken after the last backslash, files are sorted newest first by
                // creation time, and Skip(1) spares the newest; e.g. three uv.photo_ files leave
                // one and delete two.
                List<string> files1 = Directory.GetFiles(cache_dir)
                            .Where(a => a.Split('\\').Last().StartsWith(pre))
                            .OrderByDescending(a => new FileInfo(a).CreationTime)
                            .Skip(1).ToList();
                foreach (string file in files1)
                {
                    // A file that cannot be deleted is skipped silently so the remaining files are
                    // still tried.
                    try
                    {
                        StaticToolUv.Try_DeleteUv(file, 3, 500);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// async void because it is an event handler; exceptions thrown outside the try blocks here
        /// would not reach any caller.
        /// </summary>
        async void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // 清理缓存
            ClearImgCache();

            // 读取上次保存的设置
            LoadSavedSettings();

            // 模板图片 用户图片 默认
            if (string.IsNullOrWhiteSpace(file_user) || !File.Exists(file_user))
            {
                // Saved paths from LoadSavedSettings take priority; these fixed cache-cfg images
                // are the fallbacks when nothing valid was saved.
                file_user = AppDomain.CurrentDomain.BaseDirectory + $@"cache-cfg\uv.photo.png";
            }

            if (string.IsNullOrWhiteSpace(file_templt) || !File.Exists(file_templt))
            {
                file_templt = AppDomain.CurrentDomain.BaseDirectory + $@"cache-cfg\uv.templt.png";
            }

            // Without a template file nothing is drawn and no holes are built.
            if (File.Exists(file_templt))
            {
                var bimg = new BitmapImage(new Uri(file_templt));
                imgtmplt.Source = bimg;
                // PixelWidth and PixelHeight give the real pixel size, which matches the
                // coordinates RecHoles works in.
                tb_size_tmplt.Text = bimg.PixelWidth.ToString() + " × " + bimg.PixelHeight.ToString() + "";
                // Awaiting keeps the cache folder deletion below from starting before the hole
                // previews are built.
                await Task.Run(load_tmplt);
            }

            var dd = AppDomain.CurrentDomain.BaseDirectory;
            string imgfilerst = dd + $@"cache";
            try
            {
                // Deletion errors, such as a file still held open, are ignored so startup
                // continues.
                if (Directory.Exists(imgfilerst)) Directory.Delete(imgfilerst, true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 加载保存的设置
        /// </summary>
        private void LoadSavedSettings()
        {
            // Any failure leaves fields and controls at their current values; nothing is reported.
            try
            {
                var settingsManager = AppSettingsManager.Instance;

                // 加载主窗口设置
                var mainSettings = settingsManager.GetMainWindowSettings();

                // 加载模板图片路径
                if (!string.IsNullOrWhiteSpace(mainSettings.TemplateImagePath) &&
                    File.Exists(mainSettings.TemplateImagePath))
                {
                    // A saved path replaces the field only when that file still exists, so a moved
                    // image falls back to the defaults chosen in MainWindow_Loaded.
                    file_templt = mainSettings.TemplateImagePath;
                }

                // 加载用户图片路径
                if (!string.IsNullOrWhiteSpace(mainSettings.UserImagePath) &&
                    File.Exists(mainSettings.UserImagePath))
                {
                    file_user = mainSettings.UserImagePath;
                }

                // 加载通道类型
                tb_hdlx.Text = mainSettings.ChannelType;

                // 加载通道
                tb_hd.Text = mainSettings.Channel;

                // 加载是否打印白色
                cb_white.IsChecked = mainSettings.PrintWhite;

                // 加载uv打印联动基础服务开关
                cb_enable_uv.IsChecked = mainSettings.EnableUV;

                txtPrinterIP.Text = mainSettings.PrintIP;
                txtPrinterPort.Text = mainSettings.PrintPort;

                // 注册改变事件，改变时自动保存
                txtPrinterIP.TextChanged += (s, e) => SaveCurrentSettings();
                txtPrinterPort.TextChanged += (s, e) => SaveCurrentSettings();
                // 绑定通道和白色选项的改变事件来自动保存
                tb_hdlx.TextChanged += (s, e) => SaveCurrentSettings();
                tb_hd.TextChanged += (s, e) => SaveCurrentSettings();
                cb_white.Checked += (s, e) => SaveCurrentSettings();
                cb_white.Unchecked += (s, e) => SaveCurrentSettings();
                cb_enable_uv.Checked += (s, e) => SaveCurrentSettings();
                cb_enable_uv.Unchecked += (s, e) => SaveCurrentSettings();

                // 加载孔位设置
                if (mainSettings.BadgeLocations != null && mainSettings.BadgeLocations.Length > 0)
                {
                    _savedBadgeLocations = new List<BadgeLocationSettings>(mainSettings.BadgeLocations);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 保存当前设置
        /// </summary>
        private async void SaveCurrentSettings(bool tip = true)
        {
            // Failures while collecting or saving are swallowed, so a failed save shows no
            // notification.
            try
            {
                var settingsManager = AppSettingsManager.Instance;

                // 收集当前的孔位设置
                var badgeLocations = new List<BadgeLocationSettings>();
                // Only children whose Tag is a UI_BadgeLocInfo, the overlays built in load_tmplt,
                // are saved.
                foreach (var child in cvtmplt_content.Children)
                {
                    if (child is FrameworkElement fe && fe.Tag is UI_BadgeLocInfo locInfo)
                    {
                        var locSettings = new BadgeLocationSettings
                        {
                            InitX = locInfo.init_x,
                            InitY = locInfo.init_y,
                            InitWidth = locInfo.init_w,
                            InitHeight = locInfo.init_h,
                            CurrentX = locInfo.curr_x,
                            CurrentY = locInfo.curr_y,
                            CurrentWidth = locInfo.curr_w,
                            CurrentHeight = locInfo.curr_h,
                            IsEnabled = locInfo.curr_enable
                        };
                        badgeLocations.Add(locSettings);
                    }
                }

                // 记录旧的服务配置，用于判断是否需要重新检查服务
                var old_ip = settingsManager.Settings.MainWindow.PrintIP;
                var old_port = settingsManager.Settings.MainWindow.PrintPort;
                var old_uvenable = settingsManager.Settings.MainWindow.EnableUV;

                // MM_Wd and MM_Ht are passed back unchanged from the current settings; this panel
                // never edits them.
                bool success = settingsManager.SaveMainWindowSettings(
                    templateImagePath: file_templt,
                    userImagePath: file_user,
                    channelType: tb_hdlx.Text.Trim(),
                    channel: tb_hd.Text.Trim(),
                    printWhite: cb_white.IsChecked == true,
                    badgeLocations: badgeLocations.ToArray(),
                    ip: txtPrinterIP.Text,
                    port: txtPrinterPort.Text, cb_enable_uv.IsChecked==true,
                    settingsManager.Settings.MainWindow.MM_Wd, settingsManager.Settings.MainWindow.MM_Ht
                );

                if (success)
                {
                    QueuePrintHelper_Manual.Refresh_Config();
                    // The service is checked again only when the UV switch, IP text or port text
                    // differs from the saved value; other edits only refresh the print
                    // configuration.
                    var needcheckservice = old_uvenable != (cb_enable_uv.IsChecked == true) || old_ip != txtPrinterIP.Text || old_port != txtPrinterPort.Text;
                    if (needcheckservice)
                    {
                        // The check is handed to MsgManagerUv.DelayToDoUtilQuite under a fixed key
                        // with the value 2000 rather than awaited here.
                        MsgManagerUv.DelayToDoUtilQuite(2000, "uv-cfg-change-to-check", async () =>
                        {
                            await QueuePrintHelper.CheckService();
                        });
                    }

                    // 显示保存成功通知
                    if (tip)
                    {
                        MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, "✓ 已自动保存");
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Also reached from imgtmplt_MouseLeftButtonDown with null arguments; neither argument is
        /// read.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog();

            if (dialog.ShowDialog() != true)
            {
                return;
            }

            // A file that does not load as an image is refused before the template path changes.
            var checkrst = ImgHelperB.IsFileValidImg(dialog.FileName);
            if (checkrst != ImgErrorType.Valid) { MessageBox.Show("模版图无效：" + checkrst.GetEnumDescriptionUv()); return; }
            // The template path changes only after the check above, so a rejected file leaves the
            // current template in place.
            file_templt = dialog.FileName;

            var bimg = new BitmapImage(new Uri(file_templt));
            imgtmplt.Source = bimg;
            // The image is shown before holes are detected, so the user sees it while load_tmplt
            // runs.
            tb_size_tmplt.Text = bimg.Width.ToString() + " × " + bimg.Height.ToString() + "";

            // 保存模板图片路径
            Task.Run(load_tmplt).ContinueWith(t => this.Dispatcher.Invoke(() => SaveCurrentSettings()));
        }

        /// <summary>
        /// Both paths are written on the UI thread and read by load_tmplt and update_printimg on
        /// worker threads.
        /// </summary>
        string file_templt = "";
        string file_user = "";

        /// <summary>
        /// Saved hole settings loaded at startup; load_tmplt only reads them when matching detected
        /// holes to earlier adjustments.
        /// </summary>
        private List<BadgeLocationSettings> _savedBadgeLocations = new List<BadgeLocationSettings>();


        /// <summary>
        /// Runs on a worker thread, so every control access goes through Dispatcher.Invoke; loading
        /// is captured by the overlay callbacks and makes them return at once until the finally
        /// block clears it.
        /// </summary>
        void load_tmplt()
        {
            bool loading = true;
            try
            {
                // The bitmap is opened only to read its size and is disposed at once.
                var img = System.Drawing.Image.FromFile(file_templt) as Bitmap;
                var imgsize = img.Size;
                img.Dispose();


                this.Dispatcher.Invoke(() =>
                {
                    cvtmplt.Width = imgsize.Width;
                    cvtmplt.Height = imgsize.Height;
                    // Overlays from a previous template are removed before new ones are added.
                    cvtmplt_content.Children.Clear();  // 清空旧内容
                });

                List<Rectangle> rects = RecHoles(file_templt);

                // 排序
                rects = rects.OrderBy(a => ptdist(new Point(), new Point(a.X + a.Width / 2, a.Y + a.Height / 2))).ToList();

                string imgfilerst = AppDomain.CurrentDomain.BaseDirectory + $@"cache";
                if (!Directory.Exists(imgfilerst)) Directory.CreateDirectory(imgfilerst);

                // 计算孔口大小
                int hole_w_min = rects.Min(a => a.Width);
                int hole_h_min = rects.Min(a => a.Height);

                int index = 0;
                // 已匹配的孔索引集合
                HashSet<int> used_savedBadgeLocations_ind = new HashSet<int>();

                // Same fallback photo as in MainWindow_Loaded, needed when this runs before that
                // default has been applied.
                if (string.IsNullOrWhiteSpace(file_user) || !File.Exists(file_user))
                {
                    file_user = AppDomain.CurrentDomain.BaseDirectory + $@"cache-cfg\uv.photo.png";
                }


                foreach (var rr in rects)
                {
                    // 截取孔位对应的图片
                    var filepart = Path.Combine(imgfilerst, Guid.NewGuid().ToString() + ".png");
                    // Each hole gets its own preview file with a new GUID name; when partok is
                    // false the overlay is built without an image.
                    var partok = get_img_part(file_templt, file_user, rr, filepart);

                    // 优先尝试根据孔位置匹配已保存的设置
                    BadgeLocationSettings savedLocation = null;

                    // 整个位置和大小都匹配
                    if (_savedBadgeLocations != null && _savedBadgeLocations.Count > 0)
                    {
                        for (int i = 0; i < _savedBadgeLocations.Count; i++)
                        {
                            // 如果已经被使用过，跳过
                            if (used_savedBadgeLocations_ind.Contains(i)) continue;

                            var cr = _savedBadgeLocations[i];
                            // E.g. a detected hole (100,50,40,40) matches saved initial values
                            // (103,48,40,41) here, since every difference is at most 5.
                            if (Math.Abs(cr.InitX - rr.X) <= 5 &&
                                Math.Abs(cr.InitY - rr.Y) <= 5 &&
                                Math.Abs(cr.InitWidth - rr.Width) <= 5 &&
                                Math.Abs(cr.InitHeight - rr.Height) <= 5)
                            {
                                savedLocation = cr;
                                used_savedBadgeLocations_ind.Add(i);
                                break;
                            }
                        }

                        // 如果上面的精确匹配不成功，使用最近的位置匹配（允许一定范围的误差）
                        if (savedLocation == null && used_savedBadgeLocations_ind.Count < _savedBadgeLocations.Count)
                        {
                            double minDistance = double.MaxValue;
                            int indBest = -1;
                            for (int i = 0; i < _savedBadgeLocations.Count; i++)
                            {
                                // 如果是已经完整匹配了，就跳过
                                if (used_savedBadgeLocations_ind.Contains(i))
                                    continue;

                                var cr = _savedBadgeLocations[i];
                                // 允许20像素的误差
                                if (Math.Abs(cr.InitX - rr.X) <= 20 &&
                                    Math.Abs(cr.InitY - rr.Y) <= 20 &&
                                    Math.Abs(cr.InitWidth - rr.Width) <= 20 &&
                                    Math.Abs(cr.InitHeight - rr.Height) <= 20)
                                {
                                    // 计算配置文件和现在孔位的差异
                                    double distance = Math.Sqrt(
                                        Math.Pow(cr.InitX - rr.X, 2) +
                                        Math.Pow(cr.InitY - rr.Y, 2) +
                                        Math.Pow(cr.InitWidth - rr.Width, 2) +
                                        Math.Pow(cr.InitHeight - rr.Height, 2));

                                    if (distance < minDistance)
                                    {
                                        minDistance = distance;
                                        indBest = i;
                                    }
                                }
                            }

                            if (indBest >= 0)
                            {
                                savedLocation = _savedBadgeLocations[indBest];
                                used_savedBadgeLocations_ind.Add(indBest);
                            }
                        }
                    }


                    this.Dispatcher.Invoke(() =>
                    {
                        // init_* always keep the detected rectangle so a reset can return to it;
                        // curr_* and the enabled state come from the matched saved entry when
                        // there is one.
                        UI_BadgeLocInfo set_init_info = new UI_BadgeLocInfo
                        {
                            init_x = rr.X,
                            init_y = rr.Y,
                            init_w = rr.Width,
                            init_h = rr.Height,
                            init_enable = index == 0,
                            curr_x = savedLocation != null ? savedLocation.CurrentX : rr.X,
                            curr_y = savedLocation != null ? savedLocation.CurrentY : rr.Y,
                            curr_w = savedLocation != null ? savedLocation.CurrentWidth : rr.Width,
                            curr_h = savedLocation != null ? savedLocation.CurrentHeight : rr.Height,
                            curr_enable = savedLocation != null ? savedLocation.IsEnabled : (index == 0)
                        };

                        // The container starts at the detected size; update_locsize_ui below moves
                        // and resizes it to the curr_* values.
                        Grid grid_item_container = new Grid
                        {
                            Width = rr.Width,
                            Height = rr.Height,
                            Tag = set_init_info
                        };


                        System.Windows.Controls.Image img_part = new System.Windows.Controls.Image
                        {
                            Source = partok ? new BitmapImage(new Uri(filepart)) : null,
                            Tag = set_init_info,
                            Stretch = Stretch.Fill
                        };
                        img_part.MouseLeftButtonDown += Hole_ui_MouseLeftButtonDown;
                        grid_item_container.Children.Add(img_part);

                        Grid img_des = new Grid();
                        // Width is based on the smallest hole height and Height on the smallest
                        // hole width, each times 0.8; e.g. a smallest height of 50 gives Width 40.
                        UC_ItemLoc des = new UC_ItemLoc(

                            rr, set_init_info.init_enable)
                        {
                            HorizontalAlignment = HorizontalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Top,

                            Width = hole_h_min * 0.8,
                            Height = hole_w_min * 0.8,
                        };

                        // These references let set_img_enable update opacity, checkbox and text
                        // boxes later.
                        set_init_info.ui_des = des;
                        set_init_info.ui_hole = img_part;
                        set_init_info.ui_check = des.cbCk;
                        img_des.Children.Add(des);
                        // After a checkbox change the hole state is updated, the print file is
                        // regenerated in the background, settings are saved and other subscribers
                        // are told the hole setup changed.
                        des.CheckChanged = (slt) =>
                        {
                            if (loading) return;
                            set_init_info.curr_enable = slt;
                            set_img_enable(set_init_info);

                            Task.Run(update_printimg);


                            SaveCurrentSettings();
                            MsgManagerUv.PublishMsgToSubscriber_NoWait("prt-holeset-changed");
                        };

                        // Edited position and size from the control are stored, the container is
                        // moved to match, and the same regenerate, save and notify steps run.
                        des.LocSizeChanged = (Rectangle rec) =>
                        {
                            if (loading) return;

                            set_init_info.curr_x = rec.X;
                            set_init_info.curr_y = rec.Y;
                            set_init_info.curr_w = rec.Width;
                            set_init_info.curr_h = rec.Height;
                            update_locsize_ui(grid_item_container);
                            Task.Run(update_printimg);


                            SaveCurrentSettings();
                            MsgManagerUv.PublishMsgToSubscriber_NoWait("prt-holeset-changed");

                        };
                        // Only position and size go back to the detected values; the enabled state
                        // is kept.
                        des.ResetAction = () =>
                        {
                            if (loading) return;

                            // 重置当前孔位的设置到初始值
                            set_init_info.curr_x = set_init_info.init_x;
                            set_init_info.curr_y = set_init_info.init_y;
                            set_init_info.curr_w = set_init_info.init_w;
                            set_init_info.curr_h = set_init_info.init_h;
                            update_locsize_ui(grid_item_container);
                            Task.Run(update_printimg);

                            SaveCurrentSettings();
                            MsgManagerUv.PublishMsgToSubscriber_NoWait("prt-holeset-changed");

                        };

                        grid_item_container.Children.Add(img_des);

                        // Places the container on the canvas at the curr_* position, which may
                        // differ from the detected one when a saved entry matched.
                        update_locsize_ui(grid_item_container);

                        cvtmplt_content.Children.Add(grid_item_container);
                    });
                    // Dispatcher.Invoke is synchronous, so the closure above has already read
                    // index before this increment.
                    index++;
                }

                Task.Run(update_printimg);
            }
            catch (Exception)
            {
            }
            finally
            {
                loading = false;
                // Clearing loading here lets later user edits run their handlers, and the print
                // file is regenerated even when an error ended the loop early.
                Task.Run(update_printimg);
            }
        }

        /// <summary>
        /// Clicking a hole preview flips its enabled state and refreshes the visuals through
        /// set_img_enable.
        /// </summary>
        private void Hole_ui_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var o = sender as FrameworkElement;
            var hole = o.Tag as UI_BadgeLocInfo;
            hole.curr_enable = !hole.curr_enable;

            set_img_enable(hole);
        }

        /// <summary>
        /// Applies the Tag's curr_* size and canvas position to the container, then refreshes
        /// opacity and the value boxes.
        /// </summary>
        private void update_locsize_ui(FrameworkElement grid_item_container)
        {
            var hole = grid_item_container.Tag as UI_BadgeLocInfo;

            grid_item_container.Width = hole.curr_w;
            grid_item_container.Height = hole.curr_h;

            Canvas.SetLeft(grid_item_container, hole.curr_x);
            Canvas.SetTop(grid_item_container, hole.curr_y);

            set_img_enable(hole);
        }

        /// <summary>
        /// Straight-line distance between two points, used by load_tmplt to order holes.
        /// </summary>
        private double ptdist(Point pt1, Point pt2)
        {
            double xDiff = pt2.X - pt1.X;
            double yDiff = pt2.Y - pt1.Y;
            return Math.Sqrt((double)(xDiff * xDiff + yDiff * yDiff));
        }

        /// <summary>
        /// Reflects curr_enable in the checkbox and opacity (hole 0.2 and control 0.5 when
        /// disabled) and copies curr_* into the four value boxes.
        /// </summary>
        private void set_img_enable(UI_BadgeLocInfo locinfo)
        {
            bool isChecked = locinfo.curr_enable;

            locinfo.ui_check.IsChecked = locinfo.curr_enable;
            if (isChecked)
            {
                locinfo.ui_hole.Opacity = 1.0;
                // 选中的控制件恢复正常
                locinfo.ui_des.Opacity = 1.0;  // 恢复正常不透明度
            }
            else
            {
                locinfo.ui_hole.Opacity = 0.2;
                // 未选中的控制件设置为半透明
                locinfo.ui_des.Opacity = 0.5;  // 设置半透明
            }

            // textchange_enable is off while the boxes are filled from curr_* and on again
            // afterwards, bracketing these programmatic writes.
            locinfo.ui_des.textchange_enable = false;

            locinfo.ui_des.tb_x.Text = locinfo.curr_x.ToString();
            locinfo.ui_des.tb_y.Text = locinfo.curr_y.ToString();
            locinfo.ui_des.tb_w.Text = locinfo.curr_w.ToString();
            locinfo.ui_des.tb_h.Text = locinfo.curr_h.ToString();

            locinfo.ui_des.textchange_enable = true;
        }

        /// <summary>
        /// Builds a hole preview: the photo is cropped through ImgHelperB.GetScaledRectangle to the
        /// hole's proportions, receives the alpha of the template's hole region, and gets a black
        /// band where opaque pixels meet transparent ones. Returns false on any exception.
        /// </summary>
        private static bool get_img_part(string img_file, string img_user, Rectangle rect, string img_file_part_save)
        {
            try
            {
                var bg_user = System.Drawing.Image.FromFile(img_user) as Bitmap;

                var nwsize = bg_user.Size;

                // 获取等比例的rect坐标
                var rect_user = ImgHelperB.GetScaledRectangle(new Rectangle(0, 0, nwsize.Width, nwsize.Height), new Rectangle(0, 0, rect.Width * 10000, rect.Height * 10000));

                //等比截取（根据外框）
                var cloneBitmapUserImg = bg_user.Clone(rect_user, PixelFormat.Format32bppArgb);

                var bg = System.Drawing.Image.FromFile(img_file) as Bitmap;
                var cloneBitmapImg = bg.Clone(rect, PixelFormat.Format32bppArgb);
                // The template crop is resized to the cropped photo's width so the alpha copy
                // below can walk both bitmaps with the same coordinates.
                var img = ImgHelperB.ResizeImg(cloneBitmapImg, cloneBitmapUserImg.Width,
                        System.Drawing.Drawing2D.InterpolationMode.Default);

                // 1. 将模板孔位的透明度通道复制到用户图片
                LockBitmap lockImg = new LockBitmap(img);
                lockImg.LockBits(ImageLockMode.ReadWrite);

                LockBitmap lockCloneBitmap = new LockBitmap(cloneBitmapUserImg);
                lockCloneBitmap.LockBits(ImageLockMode.ReadWrite);

                // Only the alpha channel comes from the template; the colour channels stay those
                // of the photo.
                for (int yy = 0; yy < lockImg.Height; ++yy)
                {
                    for (int xx = 0; xx < lockImg.Width; ++xx)
                    {
                        var cc = lockImg.GetPixel(xx, yy).A;
                        var ccc = lockCloneBitmap.GetPixel(xx, yy);
                        lockCloneBitmap.SetPixel(xx, yy, Color.FromArgb(cc, ccc.R, ccc.G, ccc.B));
                    }
                }

                int dilationRadius = 3;
                Color maskColor = Color.Black;

                // 2. 标记靠近透明区域的边缘像素（3像素范围）
                Rectangle rtall = new Rectangle(0, 0, lockCloneBitmap.Width, lockCloneBitmap.Height);
                Rectangle rtUv = new Rectangle();
                // An empty rectangle inflated by 3 becomes (-3,-3,6,6), so GetPsInEllipse returns
                // offsets from -3 to 2 on each axis with x²+y² at most 9; e.g. (2,2) is included
                // and (2,-3) is not.
                rtUv.Inflate(dilationRadius, dilationRadius);
                var psUv = GetPsInEllipse(rtUv);
                bool[,] expandedMask = new bool[lockCloneBitmap.Width, lockCloneBitmap.Height];
                for (int y = 0; y < lockCloneBitmap.Height; y++)
                {
                    for (int x = 0; x < lockCloneBitmap.Width; x++)
                    {
                        bool c_mask = lockCloneBitmap.GetPixel(x, y).A > 0;
                        if (!c_mask) continue;

                        // An opaque pixel is marked when any offset lands inside the image on a
                        // fully transparent pixel; offsets outside the image are ignored, so the
                        // image border alone does not mark a pixel.
                        bool c_need_extend = psUv.Select(a => new Point(a.X + x, a.Y + y)).Any(a => rtall.Contains(a) && lockCloneBitmap.GetPixel(a.X, a.Y).A == 0);
                        expandedMask[x, y] = c_need_extend;
                    }
                }

                // 3. 扩展覆盖范围并设置完全不透明的黑色
                for (int y = 0; y < cloneBitmapUserImg.Height; y++)
                {
                    for (int x = 0; x < cloneBitmapUserImg.Width; x++)
                    {
                        // Marking finishes before painting starts, so pixels painted black do not
                        // change which neighbours count as edge pixels.
                        if (expandedMask[x, y])
                        {
                            // 设置完全不透明的黑色
                            lockCloneBitmap.SetPixel(x, y, maskColor);
                        }
                    }
                }

                lockCloneBitmap.UnlockBits();
                lockImg.UnlockBits();

                // 4. 保存处理后的图片
                cloneBitmapUserImg.Save(img_file_part_save);
                bg.Dispose();
                bg_user.Dispose();
                cloneBitmapUserImg.Dispose();
                cloneBitmapImg.Dispose();
                img.Dispose();

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns every integer point of the rectangle that lies inside its inscribed ellipse; the
        /// Right and Bottom edges are excluded by the &lt; bounds.
        /// </summary>
        public static List<Point> GetPsInEllipse(Rectangle rect)
        {
            List<Point> ps = new List<Point>();

            double cx = rect.Left + rect.Width / 2.0;
            double cy = rect.Top + rect.Height / 2.0;

            double a = rect.Width / 2.0;
            double b = rect.Height / 2.0;
            for (int y = rect.Top; y < rect.Bottom; y++)
            {
                for (int x = rect.Left; x < rect.Right; x++)
                {
                    double nx = (x - cx) / a;
                    double ny = (y - cy) / b;
                    if (nx * nx + ny * ny <= 1.0)
                    {
                        ps.Add(new Point(x, y));
                    }
                }
            }

            return ps;
        }


        /// <summary>
        /// Builds a mask of pixels with alpha above zero, groups it with ColorBlockLock2_4_2DArray,
        /// turns each group into a bounding rectangle, and grows each with InflateExt by 3. Returns
        /// an empty list for a blank or missing path or on error.
        /// </summary>
        public static List<Rectangle> RecHoles(string img_file)
        {
            List<Rectangle> xs = new List<Rectangle>();
            try
            {
                if (String.IsNullOrWhiteSpace(img_file) || !File.Exists(img_file)) return xs;

                Bitmap bitmap = (Bitmap)System.Drawing.Image.FromFile(img_file);
                LockBitmap lockBitmap = new LockBitmap(bitmap);
                lockBitmap.LockBits(ImageLockMode.ReadWrite);
                bool[,] mask = new bool[lockBitmap.Width, lockBitmap.Height];
                // The outermost row and column on every side are never read and stay false in the
                // mask.
                for (int y = 1; y < lockBitmap.Height - 1; y++)
                {
                    for (int x = 1; x < lockBitmap.Width - 1; x++)
                    {
                        mask[x, y] = lockBitmap.GetPixel(x, y).A > 0;
                    }
                }
                lockBitmap.UnlockBits();
                bitmap.Dispose();

                var pindex = RecChip.ImgHelperExtUv.ColorBlockLock2_4_2DArray(mask);

                // Distinct removes groups that produce identical rectangles.
                var rects = pindex.Select(a => RecChip.ImgHelperExtUv.psToRect(a)).Distinct().ToList();

                int ext = 3;
                xs = rects.Select(a => RecChip.ImgHelperExtUv.InflateExt(a, ext, ext)).ToList();
            }
            catch (Exception e)
            {
                // xs is assigned only at the end of the try block, so an error anywhere returns an
                // empty list.
                Console.WriteLine("Error: " + e.Message);
                return xs;
            }

            return xs;
        }


        /// <summary>
        /// Unlike a single hole's reset, this restores the enabled state as well, so only the first
        /// hole in detection order stays enabled.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            foreach (var child in cvtmplt_content.Children)
            {
                if (!(child is FrameworkElement fe && fe.Tag is UI_BadgeLocInfo hole))
                {
                    continue;
                }

                hole.curr_x = hole.init_x;
                hole.curr_y = hole.init_y;
                hole.curr_w = hole.init_w;
                hole.curr_h = hole.init_h;
                hole.curr_enable = hole.init_enable;
                update_locsize_ui(fe);
            }

            Task.Run(update_printimg);

            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, "所有孔位已重置！");

            // 保存设置
            SaveCurrentSettings(false);
        }

        /// <summary>
        /// Copies each overlay's state into new Print_BadgeLocInfo objects so worker threads do not
        /// touch the UI objects; must run on the UI thread because it walks
        /// cvtmplt_content.Children.
        /// </summary>
        private List<Print_BadgeLocInfo> get_all_setting()
        {
            var dic_set = new List<Print_BadgeLocInfo>();
            foreach (var child in cvtmplt_content.Children)
            {
                if (!((child is FrameworkElement fe) && (fe.Tag is UI_BadgeLocInfo locstc)))
                {
                    continue;
                }

                var add = new Print_BadgeLocInfo
                {
                    init_x = locstc.init_x,
                    init_y = locstc.init_y,
                    init_w = locstc.init_w,
                    init_h = locstc.init_h,
                    curr_x = locstc.curr_x,
                    curr_y = locstc.curr_y,
                    curr_w = locstc.curr_w,
                    curr_h = locstc.curr_h,
                    curr_enable = locstc.curr_enable,
                };
                dic_set.Add(add);
            }

            return dic_set;
        }

        /// <summary>
        /// Path of the last merged print file; written by update_printimg, possibly on a worker
        /// thread, and read by Button_Click_3.
        /// </summary>
        string tb_print_file_text = "";

        /// <summary>
        /// Returns the enabled holes used for the merge, or null when none are enabled or the merge
        /// fails. Called both from worker threads and from the UI thread; on the UI thread
        /// Dispatcher.Invoke runs the delegate directly.
        /// </summary>
        private List<Print_BadgeLocInfo> update_printimg()
        {
            //ui
            var setlst = new List<Print_BadgeLocInfo>();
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

            // Every enabled hole is filled from the same user photo.
            foreach (var x in setlst) x.file = file_user;

            //img file.
            var imgfilesave = AppDomain.CurrentDomain.BaseDirectory + $@"cache";
            if (!Directory.Exists(imgfilesave))
                Directory.CreateDirectory(imgfilesave);


            // 生成图片
            string imgfilerst = AppDomain.CurrentDomain.BaseDirectory + $@"cache\merge-{Guid.NewGuid().ToString()}.png";
            var error_msg = "";
            bool makeimgret = Prt_Common.MakePrintFile(file_templt, setlst, imgfilerst, out error_msg);
            if (!makeimgret)
            {
                if (String.IsNullOrEmpty(error_msg)) error_msg = "合成失败";
                MessageBox.Show(error_msg);
                return null;
            }

            // 记录生成的打印文件
            tb_print_file_text = imgfilerst;

            return setlst;
        }



        private async Task<bool> ConnectToService()
        {
            try
            {
                var printerManager = PrinterClientManager.Instance;
                var serverIp = txtPrinterIP.Text;
                // A port text that is not an integer returns false without any log message.
                if (int.TryParse(txtPrinterPort.Text, out var port))
                {
                    var success = await printerManager.ConnectAsync(serverIp, port);
                    if (!success)
                    {
                        LogAction?.Invoke($@"连接失败");
                        return false;
                    }

                    LogAction?.Invoke($@"连接成功");
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                LogAction?.Invoke($@"连接异常: {ex.Message}");
                return false;
            }
        }


        /// <summary>
        /// Reconnects when needed, regenerates the print file on the UI thread, and opens
        /// Win_PrtTest with it.
        /// </summary>
        private async void Button_Click_3(object sender, RoutedEventArgs e)
        {
            try
            {
                var client = PrinterClientManager.Instance;
                if (!client.IsConnected)
                {
                    // The client is disconnected before a new connection attempt so the retry
                    // starts from a fresh state.
                    client.Disconnect();
                    var success = await ConnectToService();
                    if (!success)
                    {
                        MessageBox.Show("连接到打印机失败！");
                        return;
                    }
                }

                var sndr = sender as Button;
                if (sndr != null)
                {
                    // The button stays disabled while printing is prepared; the finally block
                    // re-enables it on every path, including the early returns.
                    sndr.IsEnabled = false;
                }

                var printerClient = PrinterClientManager.Instance;
                if (!printerClient.IsConnected)
                {
                    MessageBox.Show("未连接到打印机服务！\n\n" +
                                    "请先在管理控制台（主窗口）建立连接。",
                        "连接未建立", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    LogAction?.Invoke($@"
❌ 未连接到打印机服务
");
                    return;
                }

                LogAction?.Invoke($@"
开始打印任务...
");

                // 加载打印数据
                var setlst = update_printimg();
                if (setlst == null || setlst.Count == 0)
                {
                    MessageBox.Show("当前没有可用的打印项！");
                    return;
                }


                // 使用生成好的匹配文件
                var imgfilerst = tb_print_file_text;
                if (string.IsNullOrWhiteSpace(imgfilerst) || !File.Exists(imgfilerst))
                {
                    MessageBox.Show("图片文件不存在，请先生成预览图片！");
                    return;
                }

                // The test window is owned by the main window and shown modeless, so this handler
                // returns right away.
                var win = new Win_PrtTest(imgfilerst);
                win.Owner = Application.Current.MainWindow;
                win.Show();
            }
            catch (Exception ex)
            {
                LogAction?.Invoke($@"
=== 按钮点击异常: {ex.Message} ===
");
            }
            finally
            {
                var sndr = sender as Button;
                if (sndr != null)
                {
                    sndr.IsEnabled = true;
                }
            }
        }


        /// <summary>
        /// Clicking the template image opens the same file dialog as the template button.
        /// </summary>
        private void imgtmplt_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Button_Click_1(null, null);
        }

        /// <summary>
        /// Records whether the popup was open at the moment of the press, before the click is
        /// handled.
        /// </summary>
        private void btn_batch_set_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            batch_set_popup_open = popupBatchSet.IsOpen;
        }

        bool batch_set_popup_open = false;

        /// <summary>
        /// The toggle uses the state recorded on press rather than the current IsOpen.
        /// </summary>
        private void btn_batch_set_Click(object sender, RoutedEventArgs e)
        {
            popupBatchSet.IsOpen = !batch_set_popup_open;
            batch_set_popup_open = popupBatchSet.IsOpen;
        }

        /// <summary>
        /// The button Tag has the form "&lt;opt&gt;_&lt;int&gt;", e.g. "x_-5" moves every enabled
        /// hole 5 px left and "w_2" widens each by 2; an unknown opt changes nothing but still
        /// regenerates, saves and shows an empty message.
        /// </summary>
        private void TestButton1_Click(object sender, RoutedEventArgs e)
        {
            var tags = ((Button)sender).Tag.ToString().Split('_');
            var opt = tags[0];
            // A Tag without an underscore, or with a non-integer value, makes this line throw.
            var val = int.Parse(tags[1]);

            var tip_msg = "";
            var movexval = 0;
            var movevalx = 0;
            var movexely = 0;
            var movexexes = 0;
            if (opt == "x")
            {
                movexval = val;
                tip_msg = "选中孔【横向】移动了：" + val.ToString();
            }

            if (opt == "y")
            {
                movevalx = val;
                tip_msg = "选中孔【纵向】移动了 ：" + val.ToString();
            }

            if (opt == "w")
            {
                movexely = val;
                tip_msg = "选中孔【宽度】增加了：" + val.ToString();
            }

            if (opt == "h")
            {
                movexexes = val;
                tip_msg = "选中孔【高度】增加了：" + val.ToString();
            }
            // 遍历所有打印/孔位元素
            foreach (var child in cvtmplt_content.Children)
            {
                if (!(child is FrameworkElement fe && fe.Tag is UI_BadgeLocInfo hole))
                {
                    continue;
                }

                // Only enabled holes are moved or resized, so disabled holes keep their place.
                if (!hole.curr_enable)
                {
                    // 跳过未启用的孔位，不进行调整
                    continue;
                }

                hole.curr_x += movexval;
                hole.curr_y += movevalx;
                // Width and height change by the delta, clamped at zero.
                hole.curr_w = Math.Max(0, hole.curr_w + movexely);
                // E.g. curr_h 10 with "h_-15" gives 0 instead of -5.
                hole.curr_h = Math.Max(0, hole.curr_h + movexexes);
                update_locsize_ui(fe);
            }

            // 更新打印图片
            Task.Run(update_printimg);

            // 显示通知
            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, tip_msg);

            // 保存设置
            SaveCurrentSettings(false);
        }

        /// <summary>
        /// Leaves closing to the host through CloseAction; nothing happens when it is null.
        /// </summary>
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            CloseAction?.Invoke();
        }
    }
}
