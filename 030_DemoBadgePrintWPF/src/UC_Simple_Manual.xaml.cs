/*
 * Lets the user pick a template image, finds hole regions from its alpha mask, and builds a canvas
 * preview with one tile and one editor per hole. Each tile is a user photo given the template's
 * alpha inside that hole, with its edge outlined in black. Settings come from AppSettingsManager
 * under curr_cfg_id. Saved hole entries are matched to detected holes by their initial rectangles,
 * and edits are written back through SaveCurrentSettings, directly or after a delay. Most hole
 * edits rerun update_printimg, which merges a print file through Prt_Common_Manual and keeps its
 * path for the print test. The constructors start LoadAll on a worker thread; load_tmplt runs
 * under a lock and sends every control change through the Dispatcher.
 */
using Microsoft.Win32;
using RecChip;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Demo.BadgePrint.WPF.Pages;
using Demo.BadgePrint.WPF.Tool;
using Lib.Trans;
using Newtonsoft.Json.Linq;
using Image = System.Windows.Controls.Image;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.IO;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Data;
using System.Diagnostics;
using Color = System.Drawing.Color;
using System.Windows.Media;
using RecChip;
using System.Data;
using System.Timers;
using System.Windows.Threading;
using Demo;
using Demo.BadgePrint.WPF.Pages;
using Demo.BadgePrint.WPF.Tool;
using System.Linq;
namespace Demo.BadgePrint.WPF
{
    /// <summary>
    /// UC_Simple_Manual.xaml 的交互逻辑
    /// </summary>
    public partial class UC_Simple_Manual : Grid
    {
        /// <summary>
        /// Receives connection and print-test progress text. Every call uses ?.Invoke, so nothing
        /// happens while it is null.
        /// </summary>
        private Action<string> LogAction;

        /// <summary>
        /// Called by Button_Click_4. The large-view window built in Button_Click sets it to close
        /// that window.
        /// </summary>
        public Action CloseAction;
        /// <summary>
        /// Called with curr_cfg_id when the user clicks the UV checkbox while it is unchecked. A
        /// false result makes cb_enable_uv_PreviewMouseLeftButtonUp force the box back to
        /// unchecked.
        /// </summary>
        public Func<string, bool> ActionEnableChangedCanContinue;

        /// <summary>
        /// Key passed to AppSettingsManager.get_instance and prefix of the copied template file
        /// names, so instances with different ids keep separate settings and template copies.
        /// </summary>
        string curr_cfg_id = string.Empty;
      
        /// <summary>
        /// Parameterless form: uses the "default" configuration id and otherwise matches the cfg_id
        /// constructor.
        /// </summary>
        public UC_Simple_Manual()
        {
            // Set before LoadAll starts, because LoadSavedSettings reads it on the worker thread.
            curr_cfg_id = "default";
            InitializeComponent();
            this.trans();
            btn_prt_test.Visibility = Visibility.Collapsed;
            borderSaveNotification.Height = 0;

            // 基本事件
            this.Loaded += MainWindow_Loaded;

            // LoadAll does file and bitmap work, so it runs on the thread pool.
            // InitializeComponent has already run, so the controls exist when LoadAll reaches them
            // through Dispatcher.Invoke.
            Task.Run(() =>
            {
                LoadAll();
            });
        }
        /// <summary>
        /// Used by Button_Click so the large-view window edits the same configuration as this
        /// instance.
        /// </summary>
        public UC_Simple_Manual(string cfg_id)
        {
            curr_cfg_id = cfg_id;
            InitializeComponent();
            this.trans();
            btn_prt_test.Visibility = Visibility.Collapsed;
            borderSaveNotification.Height = 0;

            // 基本事件
            this.Loaded += MainWindow_Loaded;

            Task.Run(() =>
            {
                LoadAll();
            });
        }
        /// <summary>
        /// Switches between two button layouts. true shows the bottom bar plus batch-set and
        /// reset-all and hides print-test and large-view; Button_Click uses this for the modal
        /// window. false gives the reverse.
        /// </summary>
        public void SetBottomBtnsVisible(bool visible)
        {
            if (visible)
            {
                this.sp_btn_bottom.Visibility = Visibility.Visible;
                this.btn_prt_test.Visibility = Visibility.Collapsed;
                this.btn_set_in_largeview.Visibility = Visibility.Collapsed;

                this.btn_batch_set.Visibility=Visibility.Visible;
                this.btn_resetall.Visibility=Visibility.Visible;
            }
            else
            {
                this.sp_btn_bottom.Visibility = Visibility.Collapsed;
                this.btn_prt_test.Visibility = Visibility.Visible;
                this.btn_set_in_largeview.Visibility = Visibility.Visible;
                this.btn_batch_set.Visibility = Visibility.Collapsed;
                this.btn_resetall.Visibility = Visibility.Collapsed;
            }
        }
        //////////////////////////////合成////////////////////////////////
        

        
        /// <summary>
        /// 启动时删除旧的印章与照片缓存（保留最新一个），避免缓存目录不断堆积。
        /// </summary>
        private void ClearImgCache()
        {
            // Folder scanned for the "uv.templt_" and "uv.photo_" cache files.
            var temp_path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cache-cfg");
            var cache_prefixes = new[] { "uv.templt_", "uv.photo_" };

            // Each prefix is handled on its own, so the newest file of each kind survives.
            foreach (var prefix in cache_prefixes)
            {
                var fn1 = System.IO.Path.Combine(temp_path, prefix + Guid.NewGuid().ToString() + ".png");
                var fn2 = System.IO.Path.Combine(temp_path, prefix + Guid.NewGuid().ToString() + ".png");
                // Gets a file path inside the cache folder before that folder is listed by
                // Directory.GetFiles below.
                StaticToolUv.CheckDirUv(fn1);

                // Matches the prefix against the file name after the last backslash, sorts by
                // creation time newest first, and skips one. For example, three "uv.photo_" files
                // leave only the newest and delete two.
                var delete_items = Directory.GetFiles(temp_path)
                    .Where(a => a.Split('\\').Last().StartsWith(prefix))
                    .OrderByDescending(a => new FileInfo(a).CreationTime)
                    .Skip(1)
                    .ToList();

                foreach (var item in delete_items)
                {
                    // A failed delete is logged and the loop goes on to the next file, so one
                    // locked file does not stop the cleanup.
                    try
                    {
                        StaticToolUv.Try_DeleteUv(item);
                    }
                    catch (Exception ex)
                    {
                        LogerUv.error(ex);
                    }
                }
            }
        }
        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
        }
        /// <summary>
        /// Order matters. The cache is cleared, then LoadSavedSettings fills file_templt, file_user
        /// and _savedBadgeLocations. Next the fallbacks apply, and only then is the template shown
        /// and load_tmplt started, so hole matching sees the saved list. Called on a worker thread
        /// from the constructors and after the large-view window closes.
        /// </summary>
        public void LoadAll(bool clearImgCache=true)
        {
            if( clearImgCache )
                ClearImgCache();

            // 首先加载保存的设置
            LoadSavedSettings();

            // With no usable saved photo, the embedded resource is written to a fixed cache path,
            // but only if that file is missing, so an existing copy is reused.
            if (string.IsNullOrWhiteSpace(file_user) || !System.IO.File.Exists(file_user))
            {
                file_user = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\uv.photo.png";
                StaticToolUv.CheckDirUv(file_user);
                if (!System.IO.File.Exists(file_user))
                {
                    System.IO.File.WriteAllBytes(file_user, global::Demo.BadgePrint.WPF.Properties.Resources.uv_photo);

                }
            }
            // The template fallback only sets the path. No file is written, so the preview and
            // hole load below are skipped when it does not exist.
            if (string.IsNullOrWhiteSpace(file_templt) || !System.IO.File.Exists(file_templt))
            {
                file_templt = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\uv.templt.png";
            }

            if (System.IO.File.Exists(file_templt))
            {
                // LoadAll runs off the UI thread, so the image control and size label are set
                // through Dispatcher.Invoke.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    var img = ImgHelperExtUv.BytesToBitmapImage(file_templt);
                    this.imgtmplt.Source = img;
                    // Shows the size in pixels, e.g. "600 × 400".
                    this.tb_size_tmplt.Text = img.PixelWidth + " × " + img.PixelHeight;
                }));
                // Started without waiting, so LoadAll returns before the hole tiles are built.
                Task.Run(load_tmplt);
            }

        }
        // 参数
        private string file_templt = "";
        /// <summary>
        /// Photo placed into every hole tile and given to each print item in update_printimg.
        /// </summary>
        private string file_user = "";
        /// <summary>
        /// Per-hole settings from storage. load_tmplt matches them to detected holes, and a
        /// successful save that collected at least one hole replaces them.
        /// </summary>
        private List<BadgeLocationSettings> _savedBadgeLocations = new List<BadgeLocationSettings>();
        /// <summary>
        /// Serialises load_tmplt runs. The constructor path, the template picker and the return
        /// from the large-view window can each start one.
        /// </summary>
        private readonly object load_tmplt_lock = new object();
        // 存储上次保存的设置
        private void LoadSavedSettings()
        {
            try
            {
                var settings = AppSettingsManager.get_instance(curr_cfg_id);
                var mainSettings = settings.GetMainWindowSettings();

                // 应用模版
                if (!string.IsNullOrWhiteSpace(mainSettings.TemplateImagePath) && System.IO.File.Exists(mainSettings.TemplateImagePath))
                {
                    this.file_templt = mainSettings.TemplateImagePath;
                }

                // 应用照片
                if (!string.IsNullOrWhiteSpace(mainSettings.UserImagePath) && System.IO.File.Exists(mainSettings.UserImagePath))
                {
                    this.file_user = mainSettings.UserImagePath;
                }

                // 使用 Dispatcher 延迟设置 UI 元素
                this.Dispatcher.Invoke(() =>
                {
                    // These writes come before the handlers are attached below. On the first call
                    // no auto-save handler is attached yet, so filling the controls does not
                    // schedule a save.
                    this.tb_hdlx.Text = mainSettings.ChannelType;
                    this.tb_hd.Text = mainSettings.Channel;
                    this.cb_white.IsChecked = mainSettings.PrintWhite;
                    this.cb_enable_uv.IsChecked = mainSettings.EnableUV;

                    txtPrinterIP.Text = mainSettings.PrintIP;
                    txtPrinterPort.Text = mainSettings.PrintPort;

                    // 先移除事件处理程序，避免重复订阅
                    txtPrinterIP.TextChanged -= TxtPrinterIP_TextChanged;
                    txtPrinterPort.TextChanged -= TxtPrinterIP_TextChanged;
                    tb_hdlx.TextChanged -= TxtPrinterIP_TextChanged;
                    tb_hd.TextChanged -= TxtPrinterIP_TextChanged;
                    cb_white.Checked -= Cb_white_Checked;
                    cb_white.Unchecked -= Cb_white_Checked;
                    cb_enable_uv.Checked -= Cb_white_Checked;
                    cb_enable_uv.Unchecked -= Cb_white_Checked;

                    txtPrinterIP.TextChanged += TxtPrinterIP_TextChanged;
                    txtPrinterPort.TextChanged += TxtPrinterIP_TextChanged;
                    tb_hdlx.TextChanged += TxtPrinterIP_TextChanged;
                    tb_hd.TextChanged +=  TxtPrinterIP_TextChanged;
                    cb_white.Checked += Cb_white_Checked;
                    cb_white.Unchecked += Cb_white_Checked;
                    cb_enable_uv.Checked += Cb_white_Checked;
                    cb_enable_uv.Unchecked += Cb_white_Checked;

                    // 保存孔位设置，待 LoadTemplate() 方法应用
                    if (mainSettings.BadgeLocations != null && mainSettings.BadgeLocations.Length > 0)
                    {
                        this._savedBadgeLocations = new List<BadgeLocationSettings>(mainSettings.BadgeLocations); ;
                    }

                });

            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
            }
            
        }
        /// <summary>
        /// Shared by the printer IP and port boxes and the two channel boxes. Any text change
        /// schedules a delayed save.
        /// </summary>
        private void TxtPrinterIP_TextChanged(object sender, TextChangedEventArgs e)
        {
            //自动保存打印机设置
            this.TriggerDelaySave();
        }
        /// <summary>
        /// 取消当前checkbox的勾选，不触发自动保存事件，直接静默保存。
        /// </summary>
        public void DisableUv()
        {
            if(cb_enable_uv.IsChecked.GetValueOrDefault())
            {
                this.cb_enable_uv.Unchecked -= Cb_white_Checked;
                cb_enable_uv.IsChecked = false;
                this.cb_enable_uv.Unchecked += Cb_white_Checked;

                SaveCurrentSettings(false, false);
            }
        }

        /// <summary>
        /// Shared by the white-print and UV checkboxes, for both checking and unchecking.
        /// </summary>
        private void Cb_white_Checked(object sender, RoutedEventArgs e)
        {
            //自动保存打印机设置
            this.TriggerDelaySave();
        }
        // 自动保存方法
        public void TriggerDelaySave(int upload_type=-1)
        {
            // Every auto-save source uses the same key "uv-cfg-change-to-save".
            MsgManagerUv.DelayToDoUtilQuite(1000, "uv-cfg-change-to-save", () =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    SaveCurrentSettings(true,true, upload_type);
                });
            });
        }
        // 保存当前设置
        private void SaveCurrentSettings(bool tip = true, bool do_check_service = true,int upload_type=-1)
        {
            try
            {
                var settings = AppSettingsManager.get_instance(curr_cfg_id);
            
                // 收集所有BadgeLocation设置
                var badgeLocations = new List<BadgeLocationSettings>();
                int iiii = 0;
                // Only canvas children whose Tag is a UI_BadgeLocInfo become hole entries, in
                // canvas order, which is load_tmplt's distance order.
                foreach (FrameworkElement item in cvtmplt_content.Children)
                {
                    UI_BadgeLocInfo uibgi = item.Tag as UI_BadgeLocInfo;
                    if (uibgi != null)
                    {
                        badgeLocations.Add(new BadgeLocationSettings
                        {
                            InitX = uibgi.init_x, 
                            InitY = uibgi.init_y, 
                            InitWidth =uibgi.init_w,
                            InitHeight = uibgi.init_h,
                            CurrentX = uibgi.curr_x,
                            CurrentY = uibgi.curr_y,
                            CurrentWidth = uibgi.curr_w,
                            CurrentHeight = uibgi.curr_h,
                            IsEnabled = uibgi.curr_enable,
                            NfcUsb = uibgi.nfc_usb
                        });
                    }
                    iiii++;
                }

                // The stored IP, port and UV flag are read before saving so they can be compared
                // with the new values afterwards.
                var print_ip = settings.Settings.MainWindow.PrintIP;
                var print_port = settings.Settings.MainWindow.PrintPort;
                var enable_uv = settings.Settings.MainWindow.EnableUV;
                // -1 (the default) means "keep what is stored".
                if(upload_type < 0)
                    upload_type = settings.Settings.MainWindow.UploadType;

                // When the canvas holds no holes, for example after a failed template load cleared
                // it, the stored hole list is saved again instead of an empty one.
                var can_set_badge_locations = badgeLocations.Count > 0 ? badgeLocations.ToArray() : settings.Settings.MainWindow.BadgeLocations;

                var succ = settings.SaveMainWindowSettings(
                    this.file_templt,
                    this.file_user,
                    this.tb_hdlx.Text.Trim(),
                    this.tb_hd.Text.Trim(),
                    this.cb_white.IsChecked.GetValueOrDefault(),
                    can_set_badge_locations,
                    txtPrinterIP.Text,
                    txtPrinterPort.Text, 
                    this.cb_enable_uv.IsChecked.GetValueOrDefault(),
                    "","",
                    false,
                    upload_type
                );

                // Everything below runs only when the settings store reports success.
                if (succ)
                {
                    // Only a non-empty collection replaces the in-memory list, matching the choice
                    // made for can_set_badge_locations.
                    if (badgeLocations.Count > 0) _savedBadgeLocations = badgeLocations;
                    QueuePrintHelper_Manual.Refresh_Config();

                    if (do_check_service)
                    {
                        
                        // changed_ip_port already includes changed_enable_uv, so the test below
                        // holds exactly when the UV flag changed. For example, a port change with
                        // UV unchanged schedules no service check.
                        bool changed_enable_uv = enable_uv != cb_enable_uv.IsChecked.GetValueOrDefault();
                        bool changed_ip_port = changed_enable_uv || print_ip != txtPrinterIP.Text || print_port != txtPrinterPort.Text;
                        if (changed_ip_port && changed_enable_uv)
                        {
                            // The check goes through DelayToDoUtilQuite with its own key and a
                            // 2000 value, apart from the save key.
                            MsgManagerUv.DelayToDoUtilQuite(2000, "uv-cfg-change-to-check", async () =>
                            {
                                await QueuePrintHelper_Manual.CheckService();
                            });
                        }
                    }

                    // Callers pass tip=false for silent saves: DisableUv, reset-all and batch
                    // moves, which show their own notice.
                    if (tip)
                    {
                        MessageHelperUv.ShowSaveNotification(borderSaveNotification,
                            txtSaveNotification, "已自动保存");
                    }
                }
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
            }
         }

        /// <summary>
        /// Picks a new template. The file is validated, copied into a per-config cache folder, and
        /// that copy becomes file_templt. Older copies for this config are removed, the preview is
        /// shown, the holes are rebuilt, and then the settings are saved.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            var dg = new OpenFileDialog();
            var result = dg.ShowDialog();
            // Cancel or closing the dialog leaves everything unchanged.
            if (result != true)
                return;
            // A file that does not load as an image is refused before old copies are deleted.
            var checkrst = ImgHelperB.IsFileValidImg(dg.FileName);
            if (checkrst != ImgErrorType.Valid) { MessageBoxTrans.Show("模版图无效：{0}".trans_fmt(checkrst.GetEnumDescriptionUv())); return; }

            // Briefly points at the picked file, then at its private copy once the copy is made
            // below.
            file_templt = dg.FileName;
            //复制到单独目录
            {
                var dir= AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\prtsolu-uv";
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
                //先删除旧的图片
                var lst_to_del = Directory.GetFiles(dir).Where(a => a.EndsWith(".png") && a.Split('\\').Last().Contains(this.curr_cfg_id)).ToList();
                Task.Run(() =>
                {
                    foreach (var item in lst_to_del)
                    {
                        StaticToolUv.Try_DeleteUv(item);
                    }
                });
                // Named "<cfg id>_<guid>.png" so it never collides with files the background task
                // is still deleting and is picked up by the next cleanup.
                var tmp_out_path = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\prtsolu-uv\\" + this.curr_cfg_id+"_"+ Guid.NewGuid().ToString() + ".png";
                StaticToolUv.CheckDirUv(tmp_out_path);
                System.IO.File.Copy(file_templt, tmp_out_path);
                // The copy, not the user's original, is what gets saved and used for hole
                // detection.
                file_templt = tmp_out_path;
            }

            var img = ImgHelperExtUv.BytesToBitmapImage(file_templt);
            this.imgtmplt.Source = img;
            // Uses Width and Height rounded in device-independent units, while LoadAll shows
            // PixelWidth and PixelHeight. The two agree for 96-DPI images.
            this.tb_size_tmplt.Text = Math.Round(img.Width) + " × " + Math.Round(img.Height);

            //保存当前设置
            Task.Run(load_tmplt).ContinueWith(t => this.Dispatcher.Invoke(() => SaveCurrentSettings()));
        }

        /// <summary>
        /// Rebuilds the canvas from file_templt. It reads the template size, detects holes, orders
        /// them, renders a tile per hole, matches saved settings, then creates controls and wires
        /// editor callbacks. Any failure clears the canvas and stops the run. Holds load_tmplt_lock
        /// for the whole run.
        /// </summary>
        public void load_tmplt()
        {
            // Local to this run and captured by the editor callbacks. While true they return at
            // once, so events raised as controls are built and filled do not save or render.
            // finally clears it.
            bool load_tmplt_going = true;
            // Set by every failure path. finally then skips the extra update_printimg.
            bool loadtmplt_error = false;
            // A second caller blocks here until the running load reaches Monitor.Exit in finally,
            // which every return path passes through.
            System.Threading.Monitor.Enter(load_tmplt_lock);
            try
            {
                // Only the size is needed, so the bitmap is disposed right away.
                var _imgsize0 = ImgHelperExtUv.ToImgFromFile(file_templt) as Bitmap;
                if (_imgsize0 == null)
                {
                    loadtmplt_error = true;
                    LogerUv.error("加载打印模板失败，已停止本次模板加载：" + file_templt);
                    // Clearing on failure keeps holes from a previous template off the canvas.
                    this.Dispatcher.Invoke(new Action(() => { cvtmplt_content.Children.Clear(); }));
                    return;
                }
                var imgsize = _imgsize0.Size;
                _imgsize0.Dispose();
                this.Dispatcher.Invoke(new Action(() =>
                {
                    // The canvas takes the template's pixel size, so hole rectangles can be used
                    // as canvas coordinates directly.
                    this.cvtmplt.Width = imgsize.Width;
                    this.cvtmplt.Height = imgsize.Height;
                    this.cvtmplt_content.Children.Clear();
                }));

                // Holes are found from the template file itself; no holes is treated as a failure
                // like a load error.
                var lstrects10 = RecHoles(file_templt);
                if (lstrects10 == null || lstrects10.Count == 0)
                {
                    loadtmplt_error = true;
                    LogerUv.error("打印模板未识别到有效孔位，已停止本次模板加载：" + file_templt);
                    this.Dispatcher.Invoke(new Action(() => { cvtmplt_content.Children.Clear(); }));
                    return;
                }

                // Sorts by distance of each hole centre from the top-left origin. Centres (10,10)
                // and (100,5) give about 14.1 and 100.1, so the first comes first. Index 0 becomes
                // the default-enabled hole.
                lstrects10 = lstrects10.OrderBy(a => ptdist(new Point(), new Point(a.X + a.Width / 2, a.Y + a.Height / 2)))
                    .ToList();

                // Tiles go here under GUID names. load_tmplt does not delete them.
                var cache_dir = AppDomain.CurrentDomain.BaseDirectory + "cache";
                if (!Directory.Exists(cache_dir)) Directory.CreateDirectory(cache_dir);

                // The smallest detected hole width and height size every editor control, so all
                // editors are the same size.
                var hole_w_min = lstrects10.Min(a => a.Width);
                var hole_h_min = lstrects10.Min(a => a.Height);

                int idx = 0;
                // Indices of saved entries already claimed, so one saved entry is applied to at
                // most one detected hole.
                var used_saved_location_indices = new HashSet<int>();

                //////创建图片
                if (string.IsNullOrWhiteSpace(file_user) || !System.IO.File.Exists(file_user))
                {
                    file_user = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\uv.photo.png";
                    StaticToolUv.CheckDirUv(file_user);
                    if (!System.IO.File.Exists(file_user))
                    {
                        System.IO.File.WriteAllBytes(file_user, global::Demo.BadgePrint.WPF.Properties.Resources.uv_photo );

                    }
                }

                foreach (var rect in lstrects10)
                {
                    var file_part_path = Path.Combine(cache_dir, Guid.NewGuid().ToString() + ".png");
                    // A tile that fails to render, or whose file is missing afterwards, stops the
                    // whole load. The canvas is cleared rather than left partly built.
                    if (!get_img_part(this.file_templt, file_user, rect, file_part_path) || !System.IO.File.Exists(file_part_path))
                    {
                        loadtmplt_error = true;
                        LogerUv.error("孔位临时图生成失败，已停止本次模板加载。模板："
                            + this.file_templt + "，用户图：" + this.file_user + "，孔位："
                            + rect + "，目标：" + file_part_path);
                        this.Dispatcher.Invoke(new Action(() => { cvtmplt_content.Children.Clear(); }));
                        return;
                    }
                    
                    //从保存的设置中查找对应的孔位配置
                    BadgeLocationSettings savedLocation = null;
                    // 按初始孔位位置匹配已保存的设置
                    int matchedSavedIndex = -1;

                    // Strict pass: the first unclaimed saved entry whose initial x, y, width and
                    // height each differ by at most 5 wins. For example, saved (100,50,40,40)
                    // matches detected (103,48,41,40).
                    if (_savedBadgeLocations != null && _savedBadgeLocations.Count > 0)
                    {
                        for (int i = 0; i < _savedBadgeLocations.Count; i++)
                        {
                            if (used_saved_location_indices.Contains(i))
                                continue;

                            var candidate = _savedBadgeLocations[i];
                            const int InitRectMatchTolerance = 5;
                            bool init_rect_match =
                                Math.Abs(candidate.InitX - rect.X) <= InitRectMatchTolerance &&
                                Math.Abs(candidate.InitY - rect.Y) <= InitRectMatchTolerance &&
                                Math.Abs(candidate.InitWidth - rect.Width) <= InitRectMatchTolerance &&
                                Math.Abs(candidate.InitHeight - rect.Height) <= InitRectMatchTolerance;

                            if (init_rect_match)
                            {
                                savedLocation = candidate;
                                matchedSavedIndex = i;
                                used_saved_location_indices.Add(i);
                                break;
                            }
                        }

                        // Loose pass, only when the strict pass failed and unclaimed entries
                        // remain. Each of the four values may differ by up to 20, and the smallest
                        // four-value Euclidean distance wins.
                        if (savedLocation == null && used_saved_location_indices.Count < _savedBadgeLocations.Count)
                        {
                            const int LooseInitRectMatchTolerance = 20;
                            double best_rect_distance = double.MaxValue;
                            int best_rect_index = -1;

                            for (int i = 0; i < _savedBadgeLocations.Count; i++)
                            {
                                if (used_saved_location_indices.Contains(i))
                                    continue;

                                var candidate = _savedBadgeLocations[i];
                                bool loose_init_rect_match =
                                    Math.Abs(candidate.InitX - rect.X) <= LooseInitRectMatchTolerance &&
                                    Math.Abs(candidate.InitY - rect.Y) <= LooseInitRectMatchTolerance &&
                                    Math.Abs(candidate.InitWidth - rect.Width) <= LooseInitRectMatchTolerance &&
                                    Math.Abs(candidate.InitHeight - rect.Height) <= LooseInitRectMatchTolerance;

                                if (!loose_init_rect_match)
                                    continue;

                                // Example: detected (100,50,40,40); candidate A (112,50,40,40)
                                // gives 12 and B (95,60,40,40) gives √125 ≈ 11.2, so B is chosen.
                                double distance = Math.Sqrt(
                                    Math.Pow(candidate.InitX - rect.X, 2) +
                                    Math.Pow(candidate.InitY - rect.Y, 2) +
                                    Math.Pow(candidate.InitWidth - rect.Width, 2) +
                                    Math.Pow(candidate.InitHeight - rect.Height, 2)
                                );
                                if( distance < best_rect_distance )
                                {
                                    best_rect_distance = distance;
                                    best_rect_index = i;
                                }
                            }

                            if( best_rect_index >= 0 )
                            {
                                savedLocation = _savedBadgeLocations[best_rect_index];
                                matchedSavedIndex = best_rect_index;
                                used_saved_location_indices.Add(best_rect_index);
                            }
                        }
                    }
                    
                    // Invoke is synchronous, so the lambda reads idx and savedLocation for this
                    // hole before idx++ runs.
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        //准备设置项
                        var set_init_info = new UI_BadgeLocInfo
                        {
                            init_x = rect.X,
                            init_y = rect.Y,
                            init_w = rect.Width,
                            init_h = rect.Height,
                            init_enable = (idx == 0),
                            curr_x = savedLocation != null ? savedLocation.CurrentX : rect.X,
                            curr_y = savedLocation != null ? savedLocation.CurrentY : rect.Y,
                            curr_w = savedLocation != null ? savedLocation.CurrentWidth : rect.Width,
                            curr_h = savedLocation != null ? savedLocation.CurrentHeight : rect.Height,
                            curr_enable = savedLocation != null ? savedLocation.IsEnabled : (idx == 0),
                            nfc_usb = savedLocation != null ? (savedLocation.NfcUsb ?? "") : ""
                        };
                        // The container's Tag is the one place the hole settings live. Saving,
                        // get_all_setting, reset-all and batch moves all find holes through it.
                        var grid_item_container = new Grid
                        {
                            Width = rect.Width,
                            Height = rect.Height,
                            Tag = set_init_info
                        };
                        // 图
                        var ui_hole = new Image
                        {
                            Source = new BitmapImage(new Uri(file_part_path)),
                            Tag = set_init_info,
                            Stretch = Stretch.Fill
                        };
                        ui_hole.MouseLeftButtonDown += Hole_ui_MouseLeftButtonDown;
                        grid_item_container.Children.Add(ui_hole);

                        //控制器
                        var grid_item_top = new Grid();


                        // The editor is built from the detected rectangle, the default enable flag
                        // and the USB value, and sized to 80% of the smallest hole dimensions.
                        var ui_des_manual = new UC_ItemLoc_Manual(rect,set_init_info.init_enable, set_init_info.nfc_usb)
                        {
                            HorizontalAlignment = HorizontalAlignment.Center,
                            VerticalAlignment = VerticalAlignment.Top,
                            Width = hole_h_min * 0.8,
                            Height = hole_w_min * 0.8
                        };
                        // set_img_enable goes through these references. They must be set before
                        // update_locsize_ui runs below, since that calls set_img_enable.
                        set_init_info.ui_des_manual = ui_des_manual;
                        set_init_info.ui_hole = ui_hole;
                        set_init_info.ui_check = ui_des_manual.cbCk;

                        grid_item_top.Children.Add(ui_des_manual);

                        // A checkbox change on the editor updates the state and visuals, renders
                        // in the background, saves with a notice at once, and publishes
                        // "prt-holeset-changed".
                        ui_des_manual.CheckChanged = (slt) =>
                        {
                            if (load_tmplt_going)
                                return;

                            set_init_info.curr_enable = slt;
                            set_img_enable(set_init_info);
                            Task.Run(update_printimg);
                            SaveCurrentSettings();
                            MsgManagerUv.PublishMsgToSubscriber_NoWait("prt-holeset-changed");
                        };
                        // A new rectangle from the editor is applied to the canvas, rendered,
                        // saved and announced the same way.
                        ui_des_manual.LocSizeChanged = (rt) =>
                        {
                            if (load_tmplt_going)
                                return;

                            set_init_info.curr_x = rt.X;
                            set_init_info.curr_y = rt.Y;
                            set_init_info.curr_w = rt.Width;
                            set_init_info.curr_h = rt.Height;

                            update_locsize_ui(grid_item_container);
                            Task.Run(update_printimg);
                            SaveCurrentSettings();
                            MsgManagerUv.PublishMsgToSubscriber_NoWait("prt-holeset-changed");
                        };
                        // A USB selection change is only saved. It does not rerender or publish.
                        ui_des_manual.NfcUsbChanged = (nfcUsb) =>
                        {
                            if (load_tmplt_going)
                                return;

                            set_init_info.nfc_usb = nfcUsb;
                            SaveCurrentSettings();
                        };
                        // Puts the rectangle back to the detected one but keeps the enabled state,
                        // unlike reset-all in Button_Click_2.
                        ui_des_manual.ResetAction = () =>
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
                            MsgManagerUv.PublishMsgToSubscriber_NoWait("prt-holeset-changed");
                        };

                        grid_item_container.Children.Add(grid_item_top);

                        // Places the container on the canvas and fills the editor fields before
                        // the container is added.
                        update_locsize_ui(grid_item_container);
                        this.cvtmplt_content.Children.Add(grid_item_container);
                    }));

                    idx++;
                }

                // On success, finally queues one more update_printimg after this one.
                Task.Run(update_printimg);
            }
            catch (Exception ex)
            {
                loadtmplt_error = true;
                LogerUv.error("加载打印模板流程失败，已停止本次模板加载。模板："
                    + this.file_templt + "，用户图：" + this.file_user);
                LogerUv.error(ex);
                this.Dispatcher.Invoke(new Action(() => { cvtmplt_content.Children.Clear(); }));
            }
            finally
            {
                // Runs on every path, early returns included. It enables the callbacks, renders
                // only after a clean load, and releases the lock last.
                load_tmplt_going = false;
                if (!loadtmplt_error)
                    Task.Run(update_printimg);
                System.Threading.Monitor.Exit(load_tmplt_lock);
            }
        }

        /// <summary>
        /// Toggles the hole and its visuals only. Unlike the editor checkbox path, it does not save
        /// or rerender.
        /// </summary>
        private void Hole_ui_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var item = (sender as FrameworkElement).Tag as UI_BadgeLocInfo;
            item.curr_enable = !item.curr_enable;
            set_img_enable(item);
        }

        /// <summary>
        /// Applies curr_* to the container's size and canvas position, then refreshes opacity and
        /// the editor fields.
        /// </summary>
        private void update_locsize_ui(FrameworkElement grid_item_container)
        {
            var item = (grid_item_container.Tag as UI_BadgeLocInfo);

            grid_item_container.Width = item.curr_w;
            grid_item_container.Height = item.curr_h;
            Canvas.SetLeft(grid_item_container, item.curr_x);
            Canvas.SetTop(grid_item_container, item.curr_y);

            set_img_enable(item);
        }

        /// <summary>
        /// Straight-line distance, e.g. (0,0) to (3,4) gives 5.
        /// </summary>
        private double ptdist(System.Drawing.Point pt1, System.Drawing.Point pt2)
        {
            double distanceX = pt2.X - pt1.X;
            double distanceY = pt2.Y - pt1.Y;
            var distanceSquared = distanceX * distanceX + distanceY * distanceY;
            var distance = Math.Sqrt(distanceSquared);
            return distance;
        }

        /// <summary>
        /// 同步各个控件的状态到最新状态
        /// </summary>
        /// <param name="locinfo"></param>
        private void set_img_enable(UI_BadgeLocInfo locinfo)
        {
            bool ena = locinfo.curr_enable;
            locinfo.ui_check.IsChecked = locinfo.curr_enable;
            if (ena)
            {
                locinfo.ui_hole.Opacity = 1;
                locinfo.ui_des_manual.Opacity = 1;
            }
            else
            {
                locinfo.ui_hole.Opacity = 0.2;
                locinfo.ui_des_manual.Opacity = 0.5;
            }
            //设置文本框数值
            locinfo.ui_des_manual.textchange_enable = false;
            locinfo.ui_des_manual.tb_x.Text = locinfo.curr_x + "";
            locinfo.ui_des_manual.tb_y.Text = locinfo.curr_y + "";
            locinfo.ui_des_manual.tb_w.Text = locinfo.curr_w + "";
            locinfo.ui_des_manual.tb_h.Text = locinfo.curr_h + "";

            // A USB value not found in NfcUsbOptions, null included, selects the first option.
            int nfc_usb_index = Array.IndexOf(UC_ItemLoc_Manual.NfcUsbOptions, locinfo.nfc_usb ?? "");
            locinfo.ui_des_manual.tb_nfc_usb.SelectedIndex = nfc_usb_index >= 0 ? nfc_usb_index : 0;

            locinfo.ui_des_manual.textchange_enable = true;
        }


        /// <summary>
        /// 创建孔位图片
        /// </summary>
        /// <param name="img_file"></param>
        /// <param name="img_user"></param>
        /// <param name="rect"></param>
        /// <returns></returns>
        private static bool get_img_part(string img_file, string img_user, Rectangle rect, string img_file_part_save)
        {
            Bitmap image_clone01 = null;
            Bitmap image_clone01_cphoto = null;
            Bitmap image_clone02 = null;
            Bitmap image_clone02_hole = null;
            Bitmap image_clone02_hole_resize = null;
            LockBitmap lb1 = null;
            LockBitmap lb2 = null;

            try
            {
                // Missing inputs throw so the catch logs the full context and returns false.
                if (string.IsNullOrWhiteSpace(img_user) || !File.Exists(img_user))
                    throw new FileNotFoundException("用户图片不存在", img_user);
                if (string.IsNullOrWhiteSpace(img_file) || !File.Exists(img_file))
                    throw new FileNotFoundException("打印模板不存在", img_file);

                image_clone01 = ImgHelperExtUv.ToImgFromFile(img_user) as Bitmap;
                if (image_clone01 == null)
                    throw new InvalidDataException("用户图片加载结果为空：" + img_user);
                var user_img_size = image_clone01.Size;

                //先合成照片
                var rt_true = Demo.BadgePrint.WPF.Pages.ImgHelperB.GetScaledRectangle(
                        new Rectangle(0, 0, user_img_size.Width, user_img_size.Height),
                        new Rectangle(0, 0, rect.Width * 10000, rect.Height * 10000)
                    );
                image_clone01_cphoto = image_clone01.Clone(rt_true, PixelFormat.Format32bppArgb);


                image_clone02 = ImgHelperExtUv.ToImgFromFile(img_file) as Bitmap;
                if (image_clone02 == null)
                    throw new InvalidDataException("打印模板加载结果为空：" + img_file);
                image_clone02_hole = image_clone02.Clone(rect, PixelFormat.Format32bppArgb);
                // The template's hole cut-out is resized to the photo crop's width so both bitmaps
                // can be read with the same coordinates.
                image_clone02_hole_resize = ImgHelperB.ResizeImg(image_clone02_hole, image_clone01_cphoto.Width);
                lb1 = new LockBitmap(image_clone02_hole_resize);
                lb1.LockBits();
                lb2 = new LockBitmap(image_clone01_cphoto);
                lb2.LockBits();
                if (lb1.Pixels == null || lb2.Pixels == null)
                    throw new InvalidOperationException("孔位图片像素读取失败");

                // Each photo pixel keeps its colour but takes the alpha of the template pixel at
                // the same position, so only the hole area stays visible.
                for (int i = 0; i < lb1.Height; i++)
                {
                    for (int j = 0; j < lb1.Width; j++)
                    {
                        var alpha = lb1.GetPixel(j, i).A;
                        var p2 = lb2.GetPixel(j, i);
                        lb2.SetPixel(j, i, Color.FromArgb(alpha, p2.R, p2.G, p2.B));
                    }
                }

                int clr_ext = 3;
                Color clr_r = Color.Black;
                var rtall = new Rectangle(0, 0, lb2.Width, lb2.Height);
                Rectangle rt1 = new Rectangle();
                // An empty rectangle inflated by 3 becomes (-3,-3,6,6), centred on the origin. The
                // points from GetPsInEllipse are used as offsets added to each pixel.
                rt1.Inflate(clr_ext, clr_ext);
                var oldpsin = ImgHelperExtUv.GetPsInEllipse(rt1);
                // Pixels are marked first and painted afterwards. Painting during the scan would
                // turn newly opaque black pixels into inputs for their neighbours' tests.
                bool[,] dtinfo = new bool[lb2.Width, lb2.Height];
                for (int i = 0; i < lb2.Height; i++)
                {
                    for (int j = 0; j < lb2.Width; j++)
                    {
                        // Fully transparent pixels are never outlined. Offset points outside the
                        // bitmap are ignored by the rtall.Contains test.
                        if (lb2.GetPixel(j, i).A <= 0) continue;

                        // 检查邻域内是否有透明像素（即位于孔位边缘）
                        bool in_ellipse = oldpsin
                            .Select(a => new Point(a.X + j, a.Y + i))
                            .Any(a => rtall.Contains(a) && lb2.GetPixel(a.X, a.Y).A == 0);
                        dtinfo[j, i] = in_ellipse;
                    }
                }
                for (int i = 0; i < lb2.Height; i++)
                {
                    for (int j = 0; j < lb2.Width; j++)
                    {
                        if (dtinfo[j, i])
                        {
                            lb2.SetPixel(j, i, clr_r);
                        }
                    }
                }

                // Unlocked and nulled before saving, so the pixel changes reach the bitmap, and
                // finally's ?. calls skip locks already released.
                lb2.UnlockBits(); lb2 = null;
                lb1.UnlockBits(); lb1 = null;
                // Written as the tile file that load_tmplt loads into the hole image.
                image_clone01_cphoto.Save(img_file_part_save);
                return true;
            }
            catch (Exception ex)
            {
                LogerUv.error("生成孔位临时图失败。模板：" + img_file + "，用户图：" + img_user
                    + "，孔位：" + rect + "，目标：" + img_file_part_save);
                LogerUv.error(ex);
                return false;
            }
            finally
            {
                lb2?.UnlockBits();
                lb1?.UnlockBits();
                image_clone02_hole_resize?.Dispose();
                image_clone02_hole?.Dispose();
                image_clone02?.Dispose();
                image_clone01_cphoto?.Dispose();
                image_clone01?.Dispose();
            }
        }

        /// <summary>
        /// 对导入的模版图片进行孔识别
        /// </summary>
        /// <param name="img_file"></param>
        /// <returns></returns>
        public static List<Rectangle> RecHoles(string img_file)
        {
            List<Rectangle> ret1 = new List<Rectangle>();
            if (string.IsNullOrWhiteSpace(img_file) || !File.Exists(img_file)) return ret1;

            try
            {
                Bitmap templateImage = ImgHelperExtUv.ToImgFromFile(img_file) as Bitmap;
                var templateLock = new LockBitmap(templateImage);
                templateLock.LockBits();
                var materialMask = new bool[templateLock.Width, templateLock.Height];
                // Starts at 1 and stops one short of each edge, so the outer one-pixel frame stays
                // false in the mask.
                for (int y = 1; y < templateLock.Height - 1; y++)
                    for (int x = 1; x < templateLock.Width - 1; x++)
                        materialMask[x, y] = templateLock.GetPixel(x, y).A > 0;
                templateLock.UnlockBits();
                templateImage.Dispose();
                var holeBlocks = ImgHelperExtUv.ColorBlockLock2_4_2DArray(materialMask);
                // Distinct removes rectangles that are identical in all four values.
                var holeRects = holeBlocks.Select(a => ImgHelperExtUv.psToRect(a)).Distinct().ToList();
                int ext = 3;
                List<Rectangle> rectslstmove = new List<Rectangle>();
                var ret2 = holeRects.Select(a => ImgHelperExtUv.InflateExt(a, ext, ext))
                    .ToList();
                return ret2;
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                Console.WriteLine("Error: " + ex.Message);
            }

            return ret1;
        }

        /// <summary>
        /// Resets every hole to its detected rectangle and default enable state, so only the first
        /// hole in distance order ends up enabled. Then it renders, shows a notice and saves
        /// without a second one.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            foreach (var item in this.cvtmplt_content.Children)
            {
                var init_info = (item as FrameworkElement).Tag as UI_BadgeLocInfo;
                if (init_info == null)
                    continue;
                init_info.curr_x = init_info.init_x;
                init_info.curr_y = init_info.init_y;
                init_info.curr_w = init_info.init_w;
                init_info.curr_h = init_info.init_h;
                init_info.curr_enable = init_info.init_enable;

                update_locsize_ui(item as Grid);
            }
            Task.Run(update_printimg);
            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, "所有孔位已重置！".trans());
            SaveCurrentSettings(false);
        }


        /// <summary>
        /// Reads canvas children, so it must run on the UI thread; update_printimg reaches it
        /// through Dispatcher.Invoke.
        /// </summary>
        private List<Print_BadgeLocInfo> get_all_setting()
        {
            var lst = new List<Print_BadgeLocInfo>();
            foreach (var item in this.cvtmplt_content.Children)
            {
                var curr_info = (item as FrameworkElement).Tag as UI_BadgeLocInfo;
                if (curr_info == null)
                    continue;
                lst.Add(new Print_BadgeLocInfo
                {
                    init_x = curr_info.init_x,
                    init_y = curr_info.init_y,
                    init_w = curr_info.init_w,
                    init_h = curr_info.init_h,

                    curr_x = curr_info.curr_x,
                    curr_y = curr_info.curr_y,
                    curr_w = curr_info.curr_w,
                    curr_h = curr_info.curr_h,
                    curr_enable = curr_info.curr_enable,
                    usb = curr_info.nfc_usb
                });
            }

            return lst;
        }

        /// <summary>
        /// Path of the last merged print file that succeeded. Button_Click_3 reads it after calling
        /// update_printimg.
        /// </summary>
        private string tb_print_file_text = "";
        /// <summary>
        /// Collects the enabled holes, gives each the user photo, and merges them with the template
        /// into a new GUID-named file under "cache". On success it stores the path and returns the
        /// list. Returns null when no hole is enabled or the merge fails.
        /// </summary>
        private List<Print_BadgeLocInfo> update_printimg()
        {
            var setlst = new List<Print_BadgeLocInfo>();
            // From a worker thread this waits for the UI thread; from the UI thread Invoke runs
            // the lambda directly.
            this.Dispatcher.Invoke(new Action(() => { setlst = get_all_setting(); }));
            setlst = setlst.Where(a=>a.curr_enable).ToList();
            // With no enabled hole nothing is merged and the previous tb_print_file_text stays.
            if (setlst.Count == 0)
            {
                LogerUv.error("请启用最少一个孔位！请检查设置");
                return null;
            }
            foreach (var item in setlst)
                item.file = this.file_user;

            {
                var cache_dir = AppDomain.CurrentDomain.BaseDirectory + "cache";
                if (!System.IO.Directory.Exists(cache_dir)) System.IO.Directory.CreateDirectory(cache_dir);
                // The file extension comes from Prt_Common_Manual, so the merge output format is
                // decided there.
                cache_dir = AppDomain.CurrentDomain.BaseDirectory + "cache\\merge-" + Guid.NewGuid().ToString() + Prt_Common_Manual.GetMergeOutputExtension();
                string errmsg = "";
                double used_ms;
                bool bl = Prt_Common_Manual.MakePrintFile(this.file_templt, setlst, cache_dir, out errmsg, out used_ms);
                if (!bl)
                {
                    //合成失败
                    if (string.IsNullOrEmpty(errmsg)) errmsg = "合成失败";
                    MessageBoxTrans.Show(errmsg);
                    return null;
                }
                else
                {
                    tb_print_file_text = cache_dir;
                    return setlst;
                }
            }
        }

        /// <summary>
        /// Connects PrinterClientManager.Instance to the IP and port in the text boxes. A port that
        /// does not parse as int returns false without trying or logging. Exceptions are logged and
        /// also return false.
        /// </summary>
        private async Task<bool> ConnectToService()
        {
            try
            {
                var manager = PrinterClientManager.Instance;
                string server_ip = this.txtPrinterIP.Text;
                if (int.TryParse(this.txtPrinterPort.Text, out var port))
                {
                    var succ = await manager.ConnectAsync(server_ip, port);
                    if (!succ)
                    {
                        LogAction?.Invoke("连接失败".trans());
                        return false;
                    }
                    else
                    {
                        LogAction?.Invoke("连接成功".trans());
                    }

                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                LogAction?.Invoke("连接异常: {0}".trans_fmt(ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Print test. UV must be enabled and a connection present, reconnecting once if needed.
        /// The print file is then rebuilt synchronously and opened in Win_PrtTest_Manual. finally
        /// re-enables the button on every path.
        /// </summary>
        private async void Button_Click_3(object sender, RoutedEventArgs e)
        {
            try
            {

                if( this.cb_enable_uv.IsChecked.GetValueOrDefault() == false)
                {
                    MessageBoxTrans.Show("请先启用印章后再进行打印测试！".trans());
                    return;
                }


                var manager = PrinterClientManager.Instance;
                if (!manager.IsConnected)
                {
                    // Disconnect runs before reconnecting so ConnectAsync starts from a closed
                    // state.
                    manager.Disconnect();
                    bool ok = await ConnectToService();
                    if (!ok)
                    {
                        MessageBoxTrans.Show("连接到打印机失败！".trans());
                        return;
                    }
                }

                var btn_sender = sender as Button;
                if (btn_sender != null)
                    btn_sender.IsEnabled = false;
                if (!manager.IsConnected)
                {
                    MessageBoxTrans.Show("未连接到打印机服务！\n\n请先在管理控制台（主窗口）建立连接。".trans(),
                        "连接未建立".trans(),
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    LogAction?.Invoke("\r\n❌ 未连接到打印机服务\r\n".trans());
                    return;
                }

                LogAction?.Invoke("\r\n开始打印任务...\r\n".trans());
                // Called directly on the UI thread so the test uses a file rendered from the
                // current settings.
                var setlst = update_printimg();
                if(setlst==null || setlst.Count==0)
                {
                    MessageBoxTrans.Show("当前没有可用的打印项！".trans());
                    return;
                }

                // update_printimg set this path just before on success, so a missing file here
                // means the merge output was not found.
                string imgfilerst = this.tb_print_file_text;

                if (string.IsNullOrWhiteSpace(imgfilerst) || !File.Exists(imgfilerst))
                {
                    MessageBoxTrans.Show("图片文件不存在，请先生成预览图片！".trans());
                    return;
                }
                
                var win = new Win_PrtTest_Manual(imgfilerst);
                win.Owner = Application.Current.MainWindow;
                // Non-modal, owned by the main window.
                win.Show();

            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                LogAction?.Invoke("\r\n=== 按钮点击异常: {0} ===\r\n".trans_fmt(ex.Message));
            }
            finally
            {
                var btn_sender = sender as Button;
                if (btn_sender != null)
                    btn_sender.IsEnabled = true;
            }
        }
        /// <summary>
        /// Clicking the template preview opens the picker; Button_Click_1 does not read its
        /// arguments, so nulls are passed.
        /// </summary>
        private void imgtmplt_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Button_Click_1(null, null);
        }

        // 右键菜单事件处理
        private void MenuItem_OpenFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(this.file_templt) || !File.Exists(this.file_templt))
                {
                    MessageBoxTrans.Show("文件路径无效或文件不存在！".trans(), "错误".trans(), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                Process.Start(new ProcessStartInfo
                {
                    FileName = this.file_templt,
                    UseShellExecute = true
                });
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                MessageBoxTrans.Show("打开文件失败：{0}".trans_fmt(ex.Message), "错误".trans(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Copies the current template to a chosen path, overwriting any existing file, then tries
        /// to select it in Explorer. Failure to open Explorer is only logged, since the copy
        /// already succeeded.
        /// </summary>
        private void MenuItem_SaveAs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(this.file_templt) || !File.Exists(this.file_templt))
                {
                    MessageBoxTrans.Show("文件路径无效或文件不存在！".trans(), "错误".trans(), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                var saveDialog = new SaveFileDialog
                {
                    Filter = "图片文件|*.png;*.jpg;*.jpeg;*.bmp|所有文件|*.*".trans(),
                    FileName = Path.GetFileName(this.file_templt),
                    DefaultExt = Path.GetExtension(this.file_templt)
                };

                if (saveDialog.ShowDialog() == true)
                {
                    File.Copy(this.file_templt, saveDialog.FileName, true);
                    MessageBoxTrans.Show("文件保存成功！".trans(), "提示".trans(), MessageBoxButton.OK, MessageBoxImage.Information);

                    // 打开保存文件所在目录
                    try
                    {
                        Process.Start(new ProcessStartInfo
                        {
                            FileName = "explorer.exe",
                            Arguments = $"/select,\"{saveDialog.FileName}\"",
                            UseShellExecute = true
                        });
                    }
                    catch (Exception ex2)
                    {
                        LogerUv.error(ex2);
                    }
                }
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                MessageBoxTrans.Show("保存文件失败：{0}".trans_fmt(ex.Message), "错误".trans(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Copies the template path to the clipboard. Only an empty path is refused; the file does
        /// not have to exist.
        /// </summary>
        private void MenuItem_CopyPath_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(this.file_templt))
                {
                    MessageBoxTrans.Show("文件路径为空！".trans(), "错误".trans(), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                Clipboard.SetText(this.file_templt);
                MessageBoxTrans.Show("文件路径已复制到剪贴板！".trans(), "提示".trans(), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                MessageBoxTrans.Show("复制路径失败：{0}".trans_fmt(ex.Message), "错误".trans(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Whether the batch popup was open when the button was pressed, recorded before Click
        /// runs.
        /// </summary>
        private bool batch_set_popup_open = false;

        private void btn_batch_set_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Records the state in the Preview handler so the Click handler toggles from what the
            // user saw, not from IsOpen as it stands when Click runs.
            this.batch_set_popup_open = this.popupBatchSet.IsOpen;
        }

        private void btn_batch_set_Click(object sender, RoutedEventArgs e)
        {
            this.popupBatchSet.IsOpen = !this.batch_set_popup_open;
            this.batch_set_popup_open = this.popupBatchSet.IsOpen;
        }

        /// <summary>
        /// Translates the popup's content each time it opens.
        /// </summary>
        private void popupBatchSet_Opened(object sender, EventArgs e)
        {
            try
            {
                if (this.popupBatchSet?.Child is FrameworkElement childElement)
                {
                    childElement.trans();
                }
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
            }
        }

        /// <summary>
        /// Batch move. The button Tag reads "&lt;axis&gt;_&lt;amount&gt;"; for example "x_-5" moves
        /// every enabled hole 5 left and "w_2" widens each by 2. Disabled holes are skipped. Width
        /// and height never go below 0. An unknown axis changes nothing and leaves the notice title
        /// empty.
        /// </summary>
        private void TestButton1_Click(object sender, RoutedEventArgs e)
        {
            // int.Parse throws on a Tag without a numeric second part; nothing here catches it.
            var ls = (sender as Button).Tag.ToString().Split('_');
            var tag = ls[0];
            var val = int.Parse(ls[1]);
            string title = "";
            int valx = 0;
            int valy = 0;
            int valw = 0;
            int valh = 0;
            if (tag == "x")
            {
                valx = val;
                title = "选中孔【横向】移动了：{0}".trans_fmt(val);
            }
            if (tag == "y")
            {
                valy = val;
                title = "选中孔【纵向】移动了 ：{0}".trans_fmt(val);
            }
            if (tag == "w")
            {
                valw = val;
                title = "选中孔【宽度】增加了：{0}".trans_fmt(val);
            }
            if (tag == "h")
            {
                valh = val;
                title = "选中孔【高度】增加了：{0}".trans_fmt(val);
            }
            foreach (var item in this.cvtmplt_content.Children)
            {
                var curr_info = (item as FrameworkElement).Tag as UI_BadgeLocInfo;
                if (curr_info == null)
                    continue;
                if (!curr_info.curr_enable)
                {
                    continue;
                }
                curr_info.curr_x += valx;
                curr_info.curr_y += valy;
                curr_info.curr_w = Math.Max(0, curr_info.curr_w + valw);
                curr_info.curr_h = Math.Max(0, curr_info.curr_h + valh);

                update_locsize_ui(item as Grid);
            }
            Task.Run(update_printimg);
            MessageHelperUv.ShowSaveNotification(borderSaveNotification, txtSaveNotification, title);
            // Saved without the standard notice because the move-specific title was just shown.
            SaveCurrentSettings(false);
        }
        /// <summary>
        /// Leaves the choice of what to close to whoever set CloseAction.
        /// </summary>
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            CloseAction?.Invoke();
        }

        private void MenuItem_ChangeFile_Click(object sender, RoutedEventArgs e)
        {
            imgtmplt_MouseLeftButtonDown(null, null);
        }

        /// <summary>
        /// PreviewMouseLeftButtonUp runs before the click toggles the box. If it was checked, the
        /// user is unchecking and the normal toggle goes ahead. Otherwise the delegate decides, and
        /// after 200 ms, when WPF's own toggle has happened, the box is forced to the delegate's
        /// answer. A false answer leaves it unchecked even though the click checked it.
        /// </summary>
        private void cb_enable_uv_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            bool is_check1 = (sender as CheckBox).IsChecked.GetValueOrDefault();
            if (is_check1 == true)
                return;

            if(ActionEnableChangedCanContinue == null)
                return;

            bool bl = ActionEnableChangedCanContinue(curr_cfg_id);
            if (!bl)
            {
                System.Threading.Tasks.Task.Run(new Action(() =>
                {
                    // The delay runs on a worker thread so the UI thread can finish the click
                    // before the override is applied.
                    System.Threading.Thread.Sleep(200);
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        (sender as CheckBox).IsChecked = false;
                    }));
                }));
                 
            }
            else
                System.Threading.Tasks.Task.Run(new Action(() =>
                {
                    System.Threading.Thread.Sleep(200);
                    this.Dispatcher.Invoke(new Action(() =>
                    {
                        (sender as CheckBox).IsChecked = true;
                    }));
                }));
        }

        /// <summary>
        /// Opens a modal large-view editor on the same configuration id with the bottom buttons
        /// shown. Its CloseAction closes that window.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Window win = new Window()
            {
                Width = 1300,
                Height = 950,
            };
            win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            win.Title = "设置UV模版".trans();
            var uc = new UC_Simple_Manual(this.curr_cfg_id)
            {
                CloseAction = () =>
                {
                    win.Close();
                }
            };
            win.Content = uc;
            uc.SetBottomBtnsVisible(true);
            win.ShowDialog();

            //位置和大小可能改变，重新刷新一下
            Task.Run(() =>
            {
                LoadAll();
            });

        }

  
    }
}
