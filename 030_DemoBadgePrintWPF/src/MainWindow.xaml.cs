/*
 * Builds printable badge images from a template image and a user image, and sends them to a
 * printer service. On load, LoadSavedSettings restores the paths, print options and saved hole
 * layouts, then load_tmplt runs on a background thread to detect regions in the template. For each
 * region it writes a cropped, masked and outlined preview of the user image and adds an editable
 * item to the canvas. Each item's state lives in a UI_BadgeLocInfo held in the item's Tag, which
 * SaveCurrentSettings and get_all_setting read back. Any edit reruns update_printimg, which merges
 * the enabled regions into a cache PNG via Prt_Common.MakePrintFile. The print button uploads that
 * PNG and hands its URL to PrintHelper.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using Brush = System.Windows.Media.Brush;
using Color = System.Windows.Media.Color;
using Path = System.IO.Path;
using Point = System.Windows.Point;
using File = System.IO.File;
using Newtonsoft.Json;
using Image = System.Windows.Controls.Image;
using Size = System.Windows.Size;
using Demo.BadgePrint.WPF.Pages;
using System.Net.Sockets;
using System.Xml.Linq;
using System.Data.SQLite;

namespace Demo.BadgePrint.WPF
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Template image path. It is empty until a file is picked or a saved path that still
        /// exists is restored, and load_tmplt reads it from a background thread.
        /// </summary>
        private string file_templt = "";
        /// <summary>
        /// User image path. It is cropped into every hole preview and is attached as `file` to
        /// every print item in update_printimg.
        /// </summary>
        private string file_user = "";
        /// <summary>
        /// Hole layouts read once at startup. Each load_tmplt call matches detected regions against
        /// this same startup list, because nothing else assigns it.
        /// </summary>
        private List<BadgeLocationSettings> _savedBadgeLocations = new List<BadgeLocationSettings>();

        public MainWindow()
        {
            // The control fields used in the rest of the constructor and in the handlers exist
            // only after InitializeComponent has run.
            InitializeComponent();

            // 确保保存通知初始高度为0（不显示）
            borderSaveNotification.Height = 0;

            // Restoring is done in Loaded rather than here, so that LoadSavedSettings fills
            // _savedBadgeLocations before load_tmplt needs them for matching.
            this.Loaded += new RoutedEventHandler(MainWindow_Loaded);
            this.Closed += new EventHandler(MainWindow_Closed);
        }

        /// <summary>
        /// 窗口加载完成时加载保存的设置
        /// </summary>
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // 加载保存的设置
            LoadSavedSettings();

            // 如果找到保存的路径，自动加载图片
            if (File.Exists(file_user))
            {
                // The preview shows the user image as a whole. Its hole crops are produced later
                // by load_tmplt, which also reads file_user.
                BitmapImage bim = new BitmapImage(new Uri(file_user));
                imguser.Source = bim;
                tb_size_user.Text = bim.PixelWidth + " × " + bim.PixelHeight;
                tb_des_user.Text = file_user;
            }

            if (File.Exists(file_templt))
            {
                BitmapImage bim = new BitmapImage(new Uri(file_templt));
                imgtmplt.Source = bim;
                tb_size_tmplt.Text = bim.PixelWidth + " × " + bim.PixelHeight;
                tb_des_tmplt.Text = file_templt;

                // load_tmplt runs on a thread-pool thread because it does per-pixel work on both
                // images. It marshals every control change back through Dispatcher.Invoke.
                Task.Run(() =>
                {
                    load_tmplt();
                });
            }
        }

        /// <summary>
        /// 窗口关闭时保存当前设置
        /// </summary>
        private void MainWindow_Closed(object sender, EventArgs e)
        {
            SaveCurrentSettings();
        }

        /// <summary>
        /// Picks the user image. If ImgHelperB.IsFileValidImg rejects the file, a message with the
        /// enum description is shown and file_user and the previews stay as they were.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            if (dlg.ShowDialog() == true)
            {
                var checkrst = ImgHelperB.IsFileValidImg(dlg.FileName);
                if (checkrst != ImgErrorType.Valid) { MessageBox.Show("用户图无效：" + checkrst.GetEnumDescriptionUv()); return; }
                this.file_user = dlg.FileName;
                BitmapImage bim = new BitmapImage(new Uri(this.file_user));
                imguser.Source = bim;
                tb_size_user.Text = bim.PixelWidth + " × " + bim.PixelHeight;
                tb_des_user.Text = this.file_user;

                // All hole previews embed crops of the user image, so the whole template is
                // reprocessed. The settings are saved only after that, and then subscribers are
                // told that the hole set changed.
                Task.Run(() =>
                {
                    load_tmplt();
                    // SaveCurrentSettings reads canvas children and text boxes. These belong to
                    // the UI thread, so the call is marshalled there from the worker.
                    this.Dispatcher.Invoke(() => SaveCurrentSettings());

                    // 发布打印孔位改变事件
                    MsgManagerUv.PublishMsgToSubscriber_NoWait("prt-holeset-changed");

                });
            }

        }

        /// <summary>
        /// 加载保存的设置
        /// </summary>
        private void LoadSavedSettings()
        {
            // Any exception skips every later step, including hooking the auto-save handlers
            // below, and leaves the fields at their defaults.
            try
            {
                var settings = AppSettingsManager.Instance;
                var mainWindowSettings = settings.GetMainWindowSettings();

                // 加载模板路径
                if (!string.IsNullOrWhiteSpace(mainWindowSettings.TemplateImagePath) &&
                    File.Exists(mainWindowSettings.TemplateImagePath))
                {
                    // A stored path is accepted only if the file still exists. Otherwise the field
                    // stays empty and MainWindow_Loaded shows nothing for it.
                    this.file_templt = mainWindowSettings.TemplateImagePath;
                }

                // 加载用户图片路径
                if (!string.IsNullOrWhiteSpace(mainWindowSettings.UserImagePath) &&
                    File.Exists(mainWindowSettings.UserImagePath))
                {
                    this.file_user = mainWindowSettings.UserImagePath;
                }

                // 加载打印设置
                tb_hdlx.Text = mainWindowSettings.ChannelType;
                tb_hd.Text = mainWindowSettings.Channel;
                cb_white.IsChecked = mainWindowSettings.PrintWhite;

                // 为设置控件添加文本改变事件，自动保存
                tb_hdlx.TextChanged += (s, e) => SaveCurrentSettings();
                tb_hd.TextChanged += (s, e) => SaveCurrentSettings();
                cb_white.Checked += (s, e) => SaveCurrentSettings();
                cb_white.Unchecked += (s, e) => SaveCurrentSettings();

                // 加载孔位配置
                if (mainWindowSettings.BadgeLocations != null && mainWindowSettings.BadgeLocations.Length > 0)
                {
                    // The array is copied into a new list. It is consumed later by load_tmplt's
                    // matching and is never cleared here.
                    _savedBadgeLocations = new List<BadgeLocationSettings>(mainWindowSettings.BadgeLocations);
                    // 孔位配置已加载，将在加载图片时应用
                }
            }
            catch (Exception)
            {
                //加载保存的设置失败
            }
        }

        /// <summary>
        /// 保存当前设置
        /// </summary>
        private void SaveCurrentSettings(bool tip = true)
        {
            // Must run on the UI thread, because it enumerates cvtmplt_content.Children. All
            // errors are swallowed, so a failed save only shows up as a missing notice.
            try
            {
                var settings = AppSettingsManager.Instance;

                // 收集当前孔位配置
                var badgeLocations = new List<BadgeLocationSettings>();
                // Children whose Tag is not a UI_BadgeLocInfo are skipped. The saved order is the
                // canvas order, which load_tmplt builds sorted by distance from the origin.
                foreach (FrameworkElement item in cvtmplt_content.Children)
                {
                    if (item.Tag is UI_BadgeLocInfo locinfo)
                    {
                        badgeLocations.Add(new BadgeLocationSettings
                        {
                            InitX = locinfo.init_x,
                            InitY = locinfo.init_y,
                            InitWidth = locinfo.init_w,
                            InitHeight = locinfo.init_h,
                            CurrentX = locinfo.curr_x,
                            CurrentY = locinfo.curr_y,
                            CurrentWidth = locinfo.curr_w,
                            CurrentHeight = locinfo.curr_h,
                            IsEnabled = locinfo.curr_enable
                        });

                    }
                }

                // Both the initial geometry and the current geometry are stored. load_tmplt later
                // uses the Init values to recognise a hole and the Current values to restore the
                // user's edits.
                var ret = settings.SaveMainWindowSettings(
                    file_templt,
                    file_user,
                    tb_hdlx.Text.Trim(),
                    tb_hd.Text.Trim(),
                    cb_white.IsChecked == true,
                    badgeLocations.ToArray()
                );

                if (ret)
                {
                    // Callers that already show their own message, such as reset and batch moves,
                    // pass false so that only one notice appears.
                    if (tip)
                    {
                        MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, "✓ 已自动保存");
                    }
                }

            }
            catch (Exception)
            {
                // 静默处理保存错误，不影响用户体验
            }
        }

        /// <summary>
        /// Picks the template image. It validates the file the same way as the user image, then
        /// rebuilds all holes in the background and saves on the UI thread.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            if (dlg.ShowDialog() == true)
            {
                var checkrst = ImgHelperB.IsFileValidImg(dlg.FileName);
                if (checkrst != ImgErrorType.Valid) { MessageBox.Show("模版图无效：" + checkrst.GetEnumDescriptionUv()); return; }
                this.file_templt = dlg.FileName;
                BitmapImage bim = new BitmapImage(new Uri(this.file_templt));
                imgtmplt.Source = bim;
                tb_size_tmplt.Text = bim.Width + " × " + bim.Height;
                tb_des_tmplt.Text = file_templt;

                Task.Run(() =>
                {
                    load_tmplt();
                    this.Dispatcher.Invoke(() => SaveCurrentSettings());
                });
            }
        }

        /// <summary>
        /// Rebuilds the hole items from file_templt and file_user. The pipeline sizes the canvas,
        /// detects the regions and sorts them, then for each region crops a preview, matches a
        /// saved layout, builds the UI and wires its callbacks. It finally regenerates the merged
        /// print image.
        /// </summary>
        private void load_tmplt()
        {
            // This local is captured by the callbacks created below. While it is true, they return
            // at once, so events raised while an item is being built are ignored. The finally
            // block clears it, so each load gates only its own items.
            bool load_tmplt_going = true;
            try
            {
                var imgfile = this.file_templt;

                //获取原始大小的图片
                var img1 = System.Drawing.Image.FromFile(imgfile) as Bitmap;
                System.Drawing.Size imgsize = img1.Size;
                img1.Dispose();

                //更新UI
                this.Dispatcher.Invoke(() =>
                {
                    // The canvas uses the template's pixel size, so the detected pixel rectangles
                    // map one to one onto canvas coordinates.
                    cvtmplt.Width = imgsize.Width;
                    cvtmplt.Height = imgsize.Height;
                    // Old items are discarded before the new ones are added. Otherwise the saves
                    // that follow would collect holes from both images.
                    cvtmplt_content.Children.Clear();
                });

                //获取空洞位置
                var lst_rts = RecHoles(imgfile);

                //按照与 0,0 的距离做排序
                lst_rts = lst_rts.OrderBy(a => ptdist(new System.Drawing.Point(), new System.Drawing.Point(a.X + a.Width / 2, a.Y + a.Height / 2))).ToList();

                // Every preview is written under a new Guid name, so each reload adds new files to
                // this folder instead of overwriting the old ones.
                string imgpath = AppDomain.CurrentDomain.BaseDirectory + "cache";
                if (!System.IO.Directory.Exists(imgpath))
                {
                    System.IO.Directory.CreateDirectory(imgpath);
                } 

                // 计算所有孔中最小的宽度和高度，用于设置 UC_ItemLoc 的尺寸
                var hole_w_min = lst_rts.Min(a => a.Width);
                var hole_h_min = lst_rts.Min(a => a.Height);

                // Counts the sorted position. Without a saved match, only the region at index 0
                // starts enabled.
                int index = 0;

                // 创建一个列表来跟踪已应用的配置（避免重复应用）
                var appliedIndices = new HashSet<int>();
                
                foreach (var rt in lst_rts)
                {
                    var filepart = Path.Combine(imgpath, Guid.NewGuid().ToString() + ".png");

                    //截取选择区为 所有
                    var partok = get_img_part(imgfile, file_user, rt, filepart);

                    // 尝试匹配保存的配置
                    BadgeLocationSettings matchedSaved = null;
                    
                    // Matching runs in two passes. A strict pass takes the first unused entry in
                    // list order, and a looser pass takes the nearest unused entry.
                    if (_savedBadgeLocations != null && _savedBadgeLocations.Count > 0)
                    {
                        // 首先按顺序尝试匹配
                        for (int i = 0; i < _savedBadgeLocations.Count; i++)
                        {
                            if (appliedIndices.Contains(i))
                                continue;
                                
                            var saved = _savedBadgeLocations[i];
                            // 比较初始位置和大小（允许一定的误差）
                            var xDiff = Math.Abs(saved.InitX - rt.X);
                            var yDiff = Math.Abs(saved.InitY - rt.Y);
                            var wDiff = Math.Abs(saved.InitWidth - rt.Width);
                            var hDiff = Math.Abs(saved.InitHeight - rt.Height);
                            
                            // 允许5像素的误差
                            if (xDiff <= 5 && yDiff <= 5 && wDiff <= 5 && hDiff <= 5)
                            {
                                matchedSaved = saved;
                                appliedIndices.Add(i);
                                break;
                            }
                        }
                        
                        // 如果按顺序匹配失败，尝试找最接近的未匹配配置
                        if (matchedSaved == null && appliedIndices.Count < _savedBadgeLocations.Count)
                        {
                            double minDistance = double.MaxValue;
                            int bestMatchIndex = -1;
                            
                            for (int i = 0; i < _savedBadgeLocations.Count; i++)
                            {
                                if (appliedIndices.Contains(i))
                                    continue;
                                    
                                var saved = _savedBadgeLocations[i];
                                // 计算初始位置和大小的差异
                                var xDiff = Math.Abs(saved.InitX - rt.X);
                                var yDiff = Math.Abs(saved.InitY - rt.Y);
                                var wDiff = Math.Abs(saved.InitWidth - rt.Width);
                                var hDiff = Math.Abs(saved.InitHeight - rt.Height);
                                
                                // 如果差异在合理范围内（20像素以内），认为它是匹配的
                                if (xDiff <= 20 && yDiff <= 20 && wDiff <= 20 && hDiff <= 20)
                                {
                                    var distance = Math.Sqrt(
                                        Math.Pow(saved.InitX - rt.X, 2) + 
                                        Math.Pow(saved.InitY - rt.Y, 2) + 
                                        Math.Pow(saved.InitWidth - rt.Width, 2) + 
                                        Math.Pow(saved.InitHeight - rt.Height, 2)
                                    );
                                    if (distance < minDistance)
                                    {
                                        minDistance = distance;
                                        bestMatchIndex = i;
                                    }
                                }
                            }
                            
                            if (bestMatchIndex >= 0)
                            {
                                matchedSaved = _savedBadgeLocations[bestMatchIndex];
                                appliedIndices.Add(bestMatchIndex);
                            }
                        }
                    }

                    // The init values always come from detection, so a reset returns to the
                    // detected geometry. The curr values come from the matched saved entry when
                    // there is one.
                    var set_init_info = new UI_BadgeLocInfo
                    {
                        init_x = rt.X,
                        init_y = rt.Y,
                        init_w = rt.Width,
                        init_h = rt.Height,
                        init_enable = index == 0,
                        // 应用保存的配置
                        curr_x = matchedSaved != null ? matchedSaved.CurrentX : rt.X,
                        curr_y = matchedSaved != null ? matchedSaved.CurrentY : rt.Y,
                        curr_w = matchedSaved != null ? matchedSaved.CurrentWidth : rt.Width,
                        curr_h = matchedSaved != null ? matchedSaved.CurrentHeight : rt.Height,
                        curr_enable = matchedSaved != null ? matchedSaved.IsEnabled : (index == 0)
                    };

                    //displ ui to the canvas
                    this.Dispatcher.Invoke(() =>
                    {
                        // The Tag holds the same UI_BadgeLocInfo instance that the image and the
                        // callbacks use. SaveCurrentSettings, get_all_setting, the reset handler
                        // and the batch handler all find a hole's state through this Tag.
                        var grid_item_container = new Grid
                        {
                            Width = rt.Width,
                            Height = rt.Height,
                            Tag = set_init_info
                        };
                        //置入 hole-img
                        var img_hole = new Image
                        {
                            Source = partok ? new BitmapImage(new Uri(filepart)) : null,
                            Tag = set_init_info,
                            Stretch = System.Windows.Media.Stretch.Fill
                        };
                        // A click on the preview toggles the hole's enabled state through
                        // Hole_ui_MouseLeftButtonDown.
                        img_hole.MouseLeftButtonDown += Hole_ui_MouseLeftButtonDown;
                        grid_item_container.Children.Add(img_hole);
                        var griduc = new Grid();

                        var uc = new UC_ItemLoc(rt, set_init_info.init_enable)
                        {
                            HorizontalAlignment = HorizontalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Top,
                            Width = hole_h_min * 0.8,// 80%
                            Height = hole_w_min * 0.8
                        };
                        // These references let set_img_enable update the checkbox, the opacities
                        // and the four text boxes from curr values alone.
                        set_init_info.ui_des = uc;
                        set_init_info.ui_hole = img_hole;
                        set_init_info.ui_check = uc.cbCk;
                        griduc.Children.Add(uc);

                        // Called with the new check state. It updates the model, restyles the
                        // item, regenerates the print image off the UI thread, saves, and notifies
                        // subscribers.
                        uc.CheckChanged = (slt) =>
                        {
                            if (load_tmplt_going)
                                return;

                            //赋值操作
                            set_init_info.curr_enable = slt;

                            // set_img_enable updates the checkbox, the opacities and the editor's
                            // text boxes from the values just assigned.
                            set_img_enable(set_init_info);

                            // Runs on a worker so the composition does not block the UI.
                            // SaveCurrentSettings is called directly because this callback runs on
                            // the UI thread.
                            Task.Run(update_printimg);
                            SaveCurrentSettings();
                            
                            // 发布打印孔位改变事件
                            MsgManagerUv.PublishMsgToSubscriber_NoWait("prt-holeset-changed");
                        };
                        // Receives the rectangle edited in the UC_ItemLoc. The values are copied
                        // into curr, and the container is then moved and resized to match.
                        uc.LocSizeChanged = (loc_rt) =>
                        {
                            if (load_tmplt_going)
                                return;

                            set_init_info.curr_x = loc_rt.X;
                            set_init_info.curr_y = loc_rt.Y;
                            set_init_info.curr_w = loc_rt.Width;
                            set_init_info.curr_h = loc_rt.Height;
                            update_locsize_ui(grid_item_container);

                            Task.Run(update_printimg);
                            SaveCurrentSettings();
                            
                            // 发布打印孔位改变事件
                            MsgManagerUv.PublishMsgToSubscriber_NoWait("prt-holeset-changed");
                        };
                        // Restores only the position and size. The enabled state is kept, unlike
                        // the global reset in Button_Click_2, which also restores init_enable.
                        uc.ResetAction = () =>
                        {
                            if (load_tmplt_going)
                                return;

                            set_init_info.curr_x = set_init_info.init_x;
                            set_init_info.curr_y = set_init_info.init_y;
                            set_init_info.curr_w = set_init_info.init_w;
                            set_init_info.curr_h = set_init_info.init_h;

                            update_locsize_ui(grid_item_container);

                            Task.Run(update_printimg);
                            SaveCurrentSettings();
                            
                            // 发布打印孔位改变事件
                            MsgManagerUv.PublishMsgToSubscriber_NoWait("prt-holeset-changed");

                        };

                        grid_item_container.Children.Add(griduc);

                        //设置初始大小和位置
                        update_locsize_ui(grid_item_container);

                        cvtmplt_content.Children.Add(grid_item_container);
                    });

                    index++;
                }

                Task.Run(update_printimg);

            }
            catch (Exception)
            {
                //加载图片错误或失败
            }
            finally
            {
                load_tmplt_going = false;
                // This call runs after both success and failure, after the flag is cleared. On
                // success it follows the call above, so the print image is generated twice.
                Task.Run(update_printimg);
            }
        }

        /// <summary>
        /// Toggles the enabled flag of the hole whose image was clicked and refreshes its styling.
        /// The sender's Tag must be a UI_BadgeLocInfo.
        /// </summary>
        private void Hole_ui_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var locinfo = (sender as FrameworkElement).Tag as UI_BadgeLocInfo;
            locinfo.curr_enable = !locinfo.curr_enable;

            set_img_enable(locinfo);
        }

        /// <summary>
        /// Applies curr_w and curr_h as the container size and curr_x and curr_y as its Canvas
        /// position. It then refreshes the checkbox, the opacity and the editor text.
        /// </summary>
        private void update_locsize_ui(FrameworkElement grid_item_container)
        {
            var locinfo = grid_item_container.Tag as UI_BadgeLocInfo;

            grid_item_container.Width = locinfo.curr_w;
            grid_item_container.Height = locinfo.curr_h;
            Canvas.SetLeft(grid_item_container, locinfo.curr_x);
            Canvas.SetTop(grid_item_container, locinfo.curr_y);

            set_img_enable(locinfo);
        }

        /// <summary>
        /// Euclidean distance. For example, (0,0) to (3,4) gives sqrt(9+16) = 5.
        /// </summary>
        private double ptdist(System.Drawing.Point pt1, System.Drawing.Point pt2)
        {
            // 计算两点在 X 和 Y 方向上的差值
            double deltaX = pt2.X - pt1.X;
            double deltaY = pt2.Y - pt1.Y;

            return Math.Sqrt(deltaX * deltaX + deltaY * deltaY);
        }

        /// <summary>
        /// Shows the enabled state. An enabled hole is fully opaque. A disabled hole's image drops
        /// to 0.2 and its editor to 0.5.
        /// </summary>
        void set_img_enable(UI_BadgeLocInfo locinfo)
        {
            var slt = locinfo.curr_enable;
            locinfo.ui_check.IsChecked = locinfo.curr_enable;
            if (slt)
            {
                locinfo.ui_hole.Opacity = 1;
                locinfo.ui_des.Opacity = 1;
            }
            else
            {
                locinfo.ui_hole.Opacity = 0.2;
                locinfo.ui_des.Opacity = 0.5;
            }

            //更新UC_ItemLoc 的各个值
            locinfo.ui_des.textchange_enable = false;//事件锁关闭
            locinfo.ui_des.tb_x.Text = locinfo.curr_x.ToString();
            locinfo.ui_des.tb_y.Text = locinfo.curr_y.ToString();
            locinfo.ui_des.tb_w.Text = locinfo.curr_w.ToString();
            locinfo.ui_des.tb_h.Text = locinfo.curr_h.ToString();
            locinfo.ui_des.textchange_enable = true;//事件锁开启
        }

        /// <summary>
        /// Builds one hole preview and saves it to img_file_part_save. A crop of the user image
        /// takes its alpha from the matching region of the template and gets a black outline. It
        /// returns false on any exception.
        /// </summary>
        static bool get_img_part(string img_file, string img_user, Rectangle rect, string img_file_part_save)
        {
            try
            {
                //找到最大的放大倍数，然后缩小到目标大小
                //让img_user 的图片，按rect 的大小剪裁一张图片，结果为 img_part.png

                var check_img = System.Drawing.Image.FromFile(img_user) as Bitmap;
                var check_img_size = check_img.Size;
                // The target is the hole size times 10000. It keeps the hole's aspect ratio and is
                // far larger than any real image, so the source rectangle is fitted by
                // ImgHelperB.GetScaledRectangle. For example, a 40×20 hole becomes 400000×200000,
                // a 2:1 ratio.
                var check_img_part_rt = ImgHelperB.GetScaledRectangle(new Rectangle(0, 0, check_img_size.Width, check_img_size.Height), new System.Drawing.Rectangle(0, 0, rect.Width * 10000, rect.Height * 10000));
                // The crop is cloned as 32bpp ARGB so that an alpha value can be written per
                // pixel.
                var check_img_part = check_img.Clone(check_img_part_rt, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                var img1 = System.Drawing.Image.FromFile(img_file) as Bitmap;
                var img_part = img1.Clone(rect, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                // The template crop is resized to the user crop's width. The loop below reads both
                // bitmaps at the same coordinates, so it relies on the two ending up the same
                // size.
                var img_part_show = ImgHelperB.ResizeImg(img_part, check_img_part.Width);

                //修改
                var lck1 = new LockBitmap(img_part_show);
                lck1.LockBits();

                var lck2 = new LockBitmap(check_img_part);
                lck2.LockBits();

                {
                    // Copies each template pixel's alpha onto the user pixel and keeps its RGB.
                    // Wherever the template crop is transparent, the preview becomes transparent
                    // too.
                    for (int x = 0; x < lck1.Height; x++)
                    {
                        for (int y = 0; y < lck1.Width; y++)
                        {
                            var alpha = lck1.GetPixel(y, x).A;
                            var clr = lck2.GetPixel(y, x);

                            lck2.SetPixel(y, x, System.Drawing.Color.FromArgb(alpha, clr.R, clr.G, clr.B));
                        }
                    }
                }

                //图形处理：自动加描边 2023.10
                {
                    var ext = 3;
                    var outlinecolor = System.Drawing.Color.Black;
                    var rtall = new Rectangle(0, 0, lck2.Width, lck2.Height);
                    var rtlocal = new Rectangle();
                    // Inflating an empty rectangle at the origin by 3 gives (-3,-3,6,6).
                    // RecChip.ImgHelperExtUv.GetPsInEllipse turns it into the neighbourhood
                    // offsets that are checked around each pixel.
                    rtlocal.Inflate(ext, ext);
                    var lstpt = RecChip.ImgHelperExtUv.GetPsInEllipse(rtlocal);
                    // Outline pixels are first marked in a separate array and only painted
                    // afterwards. Painting while scanning would change the alpha values that later
                    // neighbours are tested against.
                    var flggetw = new bool[lck2.Width, lck2.Height];
                    for (int y = 0; y < lck2.Height; y++)
                        for (int x = 0; x < lck2.Width; x++)
                        {
                            var flg_haspixel = lck2.GetPixel(x, y).A > 0;
                            if (!flg_haspixel) continue;

                            // A visible pixel is outlined when any in-bounds offset point is fully
                            // transparent. Offsets that fall outside the image are ignored, so the
                            // image edge by itself does not produce an outline.
                            var flg_has_blankpixel_around = lstpt.Select(a => new System.Drawing.Point(a.X + x, a.Y + y)).Any(a => rtall.Contains(a) && lck2.GetPixel(a.X, a.Y).A == 0);
                            flggetw[x, y] = flg_has_blankpixel_around;
                        }
                    for (int y = 0; y < lck2.Height; y++)
                        for (int x = 0; x < lck2.Width; x++)
                        {
                            if (!flggetw[x, y]) continue;
                            lck2.SetPixel(x, y, outlinecolor);
                        }
                }

                lck2.UnlockBits();

                lck1.UnlockBits();

                check_img_part.Save(img_file_part_save);

                img1.Dispose();
                img_part.Dispose();
                check_img_part.Dispose();
                img_part_show.Dispose();
                check_img.Dispose();

                return true;
            }
            catch (Exception)
            {
                //出错
            }
            // Reached only through the catch. The caller then creates the hole item without an
            // image.
            return false;
        }


        /// <summary>
        /// 获取原图的空洞
        /// </summary>
        /// <param name="img_file"></param>
        /// <returns></returns>
        public static List<System.Drawing.Rectangle> RecHoles(string img_file)
        {
            // An empty result is returned for a blank or missing path and after any exception.
            // Callers must handle an empty list.
            var lstrt = new List<System.Drawing.Rectangle>();
            if (string.IsNullOrWhiteSpace(img_file) || !File.Exists(img_file))
                return lstrt;

            try
            {
                var img = System.Drawing.Image.FromFile(img_file) as System.Drawing.Bitmap;
                var lck = new LockBitmap(img);
                lck.LockBits();
                var flg = new bool[lck.Width, lck.Height];
                // The loops skip the outermost row and column on every side, so border pixels stay
                // false whatever their alpha is.
                for (int y = 1; y < lck.Height - 1; y++)
                    for (int x = 1; x < lck.Width - 1; x++)
                    {
                        flg[x, y] = lck.GetPixel(x, y).A > 0; //只要有像素，就是1
                    }

                lck.UnlockBits();

                img.Dispose();

                //图像处理， 找出 各个孔位置
                var lstps = RecChip.ImgHelperExtUv.ColorBlockLock2_4_2DArray(flg);

                //得到所有的像素边框
                var lst_rt = lstps.Select(a => RecChip.ImgHelperExtUv.psToRect(a)).Distinct().ToList();

                //这里为了避免切图后有与mark 相交的现象，就向外扩大几个像素，做一个缓冲
                var ext = 3;

                {
                    return lst_rt.Select(a => RecChip.ImgHelperExtUv.InflateExt(a, ext, ext)).ToList();// 
                }
            }
            catch (Exception ex)
            {
                System.Console.WriteLine("Error: " + ex.Message);
            }
            return lstrt;
        }

        /// <summary>
        /// Resets every hole to its detected geometry and its default enabled state, where only the
        /// first sorted hole is on. It then regenerates the print image and saves without a second
        /// notice.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {

            foreach (FrameworkElement item in cvtmplt_content.Children)
            {
                var locinfo = item.Tag as UI_BadgeLocInfo;
                if (locinfo == null)
                    continue;

                locinfo.curr_x = locinfo.init_x;
                locinfo.curr_y = locinfo.init_y;
                locinfo.curr_w = locinfo.init_w;
                locinfo.curr_h = locinfo.init_h;
                locinfo.curr_enable = locinfo.init_enable;

                update_locsize_ui(item);
            }

            Task.Run(update_printimg);

            // 显示保存提示
            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, "所有孔位已重置！");
            SaveCurrentSettings(false);
        }

        /// <summary>
        /// Copies each hole's state into a new Print_BadgeLocInfo in canvas order. It reads
        /// Children, so it must run on the UI thread.
        /// </summary>
        List<Print_BadgeLocInfo> get_all_setting()
        {
            var setlst = new List<Print_BadgeLocInfo>();
            foreach (FrameworkElement item in cvtmplt_content.Children)
            {
                var locinfo = item.Tag as UI_BadgeLocInfo;
                if (locinfo == null)
                    continue;

                setlst.Add(new Print_BadgeLocInfo
                {
                    init_x = locinfo.init_x,
                    init_y = locinfo.init_y,
                    init_w = locinfo.init_w,
                    init_h = locinfo.init_h,
                    curr_x = locinfo.curr_x,
                    curr_y = locinfo.curr_y,
                    curr_w = locinfo.curr_w,
                    curr_h = locinfo.curr_h,
                    curr_enable = locinfo.curr_enable
                });
            }
            return setlst;
        }

        /// <summary>
        /// 更新打印图片预览和生成
        /// </summary>
        /// <returns>打印项列表，失败时返回 null</returns>
        List<Print_BadgeLocInfo> update_printimg()
        {
            var setlst = new List<Print_BadgeLocInfo>();

            this.Dispatcher.Invoke(() =>
            {
                setlst = get_all_setting();
            });
            // Only enabled holes are printed. The disabled ones are dropped before MakePrintFile
            // is called.
            setlst = setlst.Where(a => a.curr_enable).ToList();
            if (setlst.Count == 0)
            {
                LogerUv.error("请启用最少一个孔位！请检查设置");
                return null;
            }

            // Every print item points at the same user image.
            foreach (var st in setlst)
                st.file = this.file_user;

            //create path
            var imgfilerst = AppDomain.CurrentDomain.BaseDirectory + "cache";
            if (!System.IO.Directory.Exists(imgfilerst))
            {
                System.IO.Directory.CreateDirectory(imgfilerst);
            }

            //生成的图片路径
            imgfilerst = AppDomain.CurrentDomain.BaseDirectory + "cache" + "\\" + "merge-" + Guid.NewGuid().ToString() + ".png";

            //生成要打印的图片
            string errmsg = "";
            // Composes the template and the enabled items into imgfilerst. If the call fails
            // without a message, the generic text is shown instead.
            bool flgok = Prt_Common.MakePrintFile(file_templt, setlst, imgfilerst, out errmsg);
            if (!flgok)
            {
                if (string.IsNullOrEmpty(errmsg)) errmsg = "合成失败";
                MessageBox.Show(errmsg);
                return null;
            }

            //浏览图片, 更新标题
            img_send.Dispatcher.Invoke(() =>
            {
                // tb_print_file.Text records the latest merge file. Button_Click_3 reads it back
                // after calling this method.
                tb_print_file.Text = imgfilerst;
                img_send.Source = new BitmapImage(new Uri(imgfilerst));
            });
            return setlst;
        }

        /// <summary>
        /// 开始打印菜单 click
        /// </summary>
        private async void Button_Click_3(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button != null) button.IsEnabled = false; //防呆

            try
            {

                // 首先检查打印机连接管理器是否已连接
                var manager = PrinterClientManager.Instance;
                // The connection is checked first, so nothing is generated or uploaded while the
                // service is unavailable.
                if (!manager.IsConnected)
                {
                    MessageBox.Show(
                        "未连接到打印机服务！\n\n请先在管理控制台（主窗口）建立连接。",
                        "连接未建立",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);

                    // 显示连接状态提示
                    tb_cmd_send.AppendText("\r\n❌ 未连接到打印机服务\r\n");
                    return;
                }

                tb_cmd_send.AppendText("\r\n*********************");
                tb_cmd_send.AppendText("\r\n开始打印任务...\r\n");

                //更新打印使用的图片
                var setlst = update_printimg();
                if (setlst == null || setlst.Count == 0)
                {
                    MessageBox.Show("当前没有可用的打印项！");
                    return;
                }

                var imgfilerst = tb_print_file.Text;
                if (string.IsNullOrWhiteSpace(imgfilerst) || !File.Exists(imgfilerst))
                {
                    MessageBox.Show("图片文件不存在，请先生成预览图片！");
                    return;
                }

                // 先上传到七牛云
                string apimsg = "";
                // An empty URL means the upload failed. apimsg carries the detail that is shown to
                // the user.
                var imgfilerst_url = FileUploadBadge.QiniuUpload(imgfilerst, out apimsg);

                if (string.IsNullOrWhiteSpace(imgfilerst_url))
                {
                    MessageBox.Show("文件上传失败！" + apimsg);
                    return;
                }

                tb_cmd_send.AppendText("\r\n文件上传成功：" + imgfilerst_url + "\r\n");

                // 构建打印信息
                PrintInfo printInfo = new PrintInfo
                {
                    OrderId = DateTime.Now.ToString("TyyyyMMddHHmmss"),
                    OrderName = "测试银币",
                    ImgFile = imgfilerst_url,
                    IP = "",
                    Port = "",
                    PrintWhite = cb_white.IsChecked == true,
                    ChannelType = tb_hdlx.Text,
                    Channel = tb_hd.Text
                };

                // Awaiting the worker keeps the finally block, and with it re-enabling the button,
                // until printing has finished or thrown.
                await Task.Run(async () =>
                {
                    try
                    {
                        PrintHelper printHelper = new PrintHelper();
                        var printResult = await printHelper.print(printInfo, msg =>
                        {
                            // Progress callbacks arrive off the UI thread. Each message is
                            // marshalled back, prefixed with a millisecond timestamp, and followed
                            // by a scroll to the end.
                            this.Dispatcher.Invoke(() =>
                            {
                                try
                                {
                                    tb_cmd_send.AppendText($"{DateTime.Now:HH:mm:ss.fff} {msg}\r\n");
                                    tb_cmd_send.ScrollToEnd();
                                }
                                catch
                                {
                                    // 忽略界面更新错误，不影响打印流程
                                }
                            });
                        });
                    }
                    catch (Exception ex)
                    {
                        this.Dispatcher.Invoke(() =>
                        {
                            try
                            {
                                tb_cmd_send.AppendText($"\r\n=== 打印任务异常: {ex.Message} ===\r\n");
                                tb_cmd_send.ScrollToEnd();
                            }
                            catch
                            {
                                // 完全忽略所有异常
                            }
                        });
                    }
                });
            }
            catch (Exception ex)
            {
                tb_cmd_send.AppendText($"\r\n=== 按钮点击异常: {ex.Message} ===\r\n");
                tb_cmd_send.ScrollToEnd();
            }
            finally
            {
                if (button != null) button.IsEnabled = true;
            }
        }

        /// <summary>
        /// 打印记录显示框，点击清理那个
        /// </summary>
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            tb_cmd_send.Text = "";
        }

        /// <summary>
        /// Clicking a preview opens the same file dialog as the button. The called handler uses
        /// neither argument, so nulls are passed.
        /// </summary>
        private void imgtmplt_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Button_Click_1(null, null);
        }
        private void imguser_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Button_Click(null, null);
        }

        /// <summary>
        /// Opens the latest merged print image, whose path is the text of the clicked block.
        /// </summary>
        private void tb_print_file_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var file = (sender as TextBlock).Text;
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
        /// Opens the file with the shell's default viewer. A blank path and a missing file get the
        /// same message, and a launch failure gets its own.
        /// </summary>
        private void ShowImg(string file)
        {
            if (string.IsNullOrWhiteSpace(file))
            {
                MessageBox.Show("图片内容不存在，无法查看");
                return;
            }

            if (!File.Exists(file))
            {
                MessageBox.Show("图片内容不存在，无法查看");
                return;
            }

            try
            {
                Process.Start(new ProcessStartInfo(file) { UseShellExecute = true });
            }
            catch (Exception)
            {
                MessageBox.Show("图片内容错误或不存在，无法查看");
            }
        }

        #region 任务创建功能
        
        /// <summary>
        /// 创建打印任务按钮点击事件
        /// </summary>
        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            try
            {
                var manager = PrinterClientManager.Instance;
                if (!manager.IsConnected)
                {
                    MessageBox.Show(
                        "请先打开管理控制台并连接到打印机服务！\n\n管理控制台是主窗口，负责连接管理。",
                        "连接未建立",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return;
                }

                MessageBox.Show(
                    "任务创建功能正在开发中...\n\n" +
                    "当前已连接到打印机服务，可以开始创建任务。",
                    "创建打印任务",
                    MessageBoxButton.OK,
                    MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"创建打印任务失败: {ex.Message}");
            }
        }
        
        #endregion
        #region 按钮

        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            var tag = (sender as FrameworkElement).Tag.ToString();
        }

        #endregion

        /// <summary>
        /// 打开或关闭 Popup 批量操作设置窗口
        /// </summary>
        private void btn_batch_set_Click(object sender, RoutedEventArgs e)
        {
            if (popupBatchSet.IsOpen)
            {
                popupBatchSet.IsOpen = false;
            }
            else
            {
                popupBatchSet.IsOpen = true;
            }
        }
        
        /// <summary>
        /// The Tag is "&lt;axis&gt;_&lt;int&gt;". For example, "x_-5" moves every hole 5 px left,
        /// and "w_10" widens every hole by 10. int.Parse throws on a non-integer part.
        /// </summary>
        private void TestButton1_Click(object sender, RoutedEventArgs e)
        {
            var str_x_y = (sender as Button).Tag.ToString();
            var xindex = str_x_y.Split('_');
            var tag = xindex[0];
            var sty = int.Parse(xindex[1]);

            string tip = "";
            int mov_h = 0, mov_v = 0, inc_w = 0, inc_h = 0;
            if (tag == "x")
            {
                mov_h = sty;
                tip = "所有孔【横向】移动了：" + sty;
            }
            if (tag == "y")
            {
                mov_v = sty;
                tip = "所有孔【纵向】移动了 ：" + sty;
            }
            if (tag == "w")
            {
                inc_w = sty;
                tip = "所有孔【宽度】增加了：" + sty;
            }
            if (tag == "h")
            {
                inc_h = sty;
                tip = "所有孔【高度】增加了：" + sty;
            }


            foreach (FrameworkElement item in cvtmplt_content.Children)
            {
                var locinfo = item.Tag as UI_BadgeLocInfo;
                if (locinfo == null)
                    continue;

                locinfo.curr_x += mov_h;
                locinfo.curr_y += mov_v;
                // Sizes are clamped at zero. For example, a width of 3 with "w_-5" becomes 0, not
                // -2. Positions are not clamped and can go negative.
                locinfo.curr_w = Math.Max(0, locinfo.curr_w + inc_w);
                locinfo.curr_h = Math.Max(0, locinfo.curr_h + inc_h);
                update_locsize_ui(item);
            }

            // The whole layout is regenerated once after all holes move. The settings are then
            // saved without the standard notice, because the batch tip is shown instead.
            Task.Run(update_printimg);

            // 显示保存提示
            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, tip);
            SaveCurrentSettings(false);
        }

        private void TestButton2_Click(object sender, RoutedEventArgs e)
        {
            MessageBox.Show("测试按钮2被点击了！", "提示", MessageBoxButton.OK, MessageBoxImage.Information);
            // 测试结束后自动关闭Popup
            popupBatchSet.IsOpen = false;
        }

        /// <summary>
        /// TabControl 选项卡切换事件
        /// </summary>
        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var tabControl = sender as TabControl;
            if (tabControl.SelectedIndex == 0)
            {
            }
        }
    }
}
