/*
 * Provides a WPF editor for a UV print template. The template image's non-transparent areas are
 * detected as holes, and each hole is drawn on a canvas with its own overlay, where the user can
 * move it, resize it, pick a channel and enable or disable it. The constructor starts LoadAll on a
 * background task. LoadAll reads stored settings, picks the template and photo files, and runs
 * load_tmplt under a lock. load_tmplt detects holes with RecHoles, masks the user photo into each
 * hole with get_img_part, restores matching saved hole settings and builds the overlays on the UI
 * thread. The UI_BadgeLocInfo objects kept in the canvas children's Tags are the live state. Every
 * edit writes to them, then runs update_printimg to build print files and SaveCurrentSettings to
 * persist them through AppSettingsManager under curr_cfg_id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using RecChip;
using System.IO;
using Demo.BadgePrint.WPF.Pages;
using System.Threading;
using Demo.BadgePrint.WPF.Tool;
using Bitmap = System.Drawing.Bitmap;
using Rectangle = System.Drawing.Rectangle;
using Point = System.Drawing.Point;
using Color = System.Drawing.Color;
using ImageLockMode = System.Drawing.Imaging.ImageLockMode;

namespace Demo.BadgePrint.WPF
{
    public partial class UC_Simple_Auto : Grid
    {
        /// <summary>
        /// Always invoked with ?. so messages are dropped while it is null; ConnectToService and
        /// Button_Click_3 write their progress here.
        /// </summary>
        Action<string> LogAction;
        /// <summary>
        /// Invoked by Button_Click_4; Button_Click sets it on the second instance it creates so
        /// that button closes the hosting window.
        /// </summary>
        public Action CloseAction;//关闭
        /// <summary>
        /// Asked with curr_cfg_id only when the UV check box is about to go from off to on; a false
        /// result makes cb_enable_uv_PreviewMouseLeftButtonUp force the box back off, and when the
        /// delegate is null the click proceeds unchecked.
        /// </summary>
        public Func<string, bool> ActionEnableChangedCanContinue;

        /// <summary>
        /// Key passed to AppSettingsManager.get_instance on every load and save and embedded in
        /// copied template file names, so two instances built with the same id read and write the
        /// same stored settings.
        /// </summary>
        private string curr_cfg_id = string.Empty;
        /// <summary>
        /// Template image whose alpha channel defines the holes; replaced by a stored path, a
        /// default path, or a cache copy made in Button_Click_1.
        /// </summary>
        private string file_templt = "";
        private string file_user = "";
        /// <summary>
        /// Hole settings from the last load or successful save; load_tmplt matches detected holes
        /// against their Init values to restore each hole's current position, size, channel and
        /// enable state.
        /// </summary>
        private List<BadgeLocationSettings> _savedBadgeLocations = new List<BadgeLocationSettings>();
        /// <summary>
        /// Filled only by a successful update_printimg, together with the image list below: entry i
        /// here belongs to image i there, and Button_Click_3 opens one test window per such pair.
        /// </summary>
        private List<Print_BadgeLocInfo> curr_split_hole_locimgs_loc = new List<Print_BadgeLocInfo>();
        private List<string> curr_split_hole_locimgs_imgs = new List<string>();
        /// <summary>
        /// Serializes load_tmplt, so a background load from the constructor and one started after
        /// choosing a new template cannot interleave clearing and filling the canvas.
        /// </summary>
        private readonly object load_tmplt_lock = new object();

        /// <summary>
        /// Fixes the config id to "default"; the heavy loading runs on a thread-pool task, so the
        /// constructor returns before any image is read, and every control access in that path goes
        /// through Dispatcher.Invoke.
        /// </summary>
        public UC_Simple_Auto()
        {
            curr_cfg_id = "default";//只固定一个配置
            InitializeComponent();
            this.trans();
            btn_prt_test.Visibility = Visibility.Collapsed;//测试打印按钮隐藏
            borderSaveNotification.Height = 0;//默认没有保存提示
            this.Loaded += MainWindow_Loaded;
            Task.Run(() =>
            {
                this.LoadAll(true);
            });
        }

        /// <summary>
        /// Same setup as the default constructor but with the caller's config id; Button_Click uses
        /// it to open a second editor bound to the same stored settings.
        /// </summary>
        public UC_Simple_Auto(string cfg_id)
        {
            curr_cfg_id = cfg_id;
            InitializeComponent();
            this.trans();
            btn_prt_test.Visibility = Visibility.Collapsed;//测试打印按钮隐藏
            borderSaveNotification.Height = 0;//默认没有保存提示
            this.Loaded += MainWindow_Loaded;
            Task.Run(() =>
            {
                this.LoadAll(true);
            });
        }

        /// <summary>
        /// 设置底部按钮区域的显示/隐藏
        /// </summary>
        /// <param name="visible"></param>
        public void SetBottomBtnsVisible(bool visible)
        {
            // True gives the layout used by the editor window Button_Click opens (bottom bar,
            // batch-set and reset shown; test print and large-view hidden); false flips each of
            // those five controls.
            if (visible)
            {
                //显示所有底部按钮
                sp_btn_bottom.Visibility = Visibility.Visible;
                btn_prt_test.Visibility = Visibility.Collapsed;
                btn_set_in_largeview.Visibility = Visibility.Collapsed;
                btn_batch_set.Visibility = Visibility.Visible;
                btn_resetall.Visibility = Visibility.Visible;
            }
            else
            {
                sp_btn_bottom.Visibility = Visibility.Collapsed;
                btn_prt_test.Visibility = Visibility.Visible;//打印测试
                btn_set_in_largeview.Visibility = Visibility.Visible;
                btn_batch_set.Visibility = Visibility.Collapsed;
                btn_resetall.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// 清理不用的图片缓存
        /// </summary>
        private void ClearImgCache()
        {
            // For each of the two prefixes, keeps only the newest matching file in cache-cfg by
            // creation time and deletes the rest. Example: uv.photo_A created after uv.photo_B
            // leaves A and deletes B. The default files uv.photo.png and uv.templt.png use a dot,
            // not an underscore, after the stem, so they never match either prefix.
            string dir_cfg = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cache-cfg");
            string[] keys_photo_templt = new string[] { "uv.templt_", "uv.photo_" };
            for (int i = 0; i < keys_photo_templt.Length; i++)
            {
                var key = keys_photo_templt[i];
                // This path only serves as the argument to StaticToolUv.CheckDirUv below, called
                // before the directory is listed.
                string tmp_file_templt = System.IO.Path.Combine(dir_cfg, key + Guid.NewGuid().ToString() + ".png");
                string tmp_file_user = System.IO.Path.Combine(dir_cfg, key + Guid.NewGuid().ToString() + ".png");
                StaticToolUv.CheckDirUv(tmp_file_templt);

                //查看目录下 指定前缀的文件的绝对路径,并按创建时间倒序排序,跳过前1个,
                List<string> lst_path_del = Directory.GetFiles(dir_cfg)
                    .Where(a => a.Split('\\').Last().StartsWith(key))
                    .OrderByDescending(a => new FileInfo(a).CreationTime)
                    .Skip(1).ToList();
                //循环删除这些文件
                foreach (string path_del in lst_path_del)
                {
                    // A failed delete is logged and the loop moves on to the next file;
                    // Try_DeleteUv receives 3 and 500 as its retry arguments.
                    try
                    {
                        StaticToolUv.Try_DeleteUv(path_del, 3, 500);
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
        /// 清理缓存,载入界面数据
        /// </summary>
        /// <param name="clearImgCache"></param>
        public void LoadAll(bool clearImgCache = true)
        {
            // Order matters: cache cleanup, then stored settings (which may set file_templt and
            // file_user), then defaults for missing files, then template display and hole loading.
            // Called off the UI thread by both constructors and by Button_Click.
            if (clearImgCache) ClearImgCache();
            // 首先加载保存的设置
            this.LoadSavedSettings();

            //file_user
            if (string.IsNullOrWhiteSpace(file_user) || !File.Exists(file_user))
            {
                // When neither a stored nor a current photo exists, the embedded resource is
                // written once to this path and reused on later loads.
                file_user = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\uv.photo.png";
                StaticToolUv.CheckDirUv(file_user);
                if (!File.Exists(file_user)) File.WriteAllBytes(file_user, Properties.Resources.uv_photo);
            }

            //file_templt
            if (string.IsNullOrWhiteSpace(file_templt) || !System.IO.File.Exists(file_templt))
            {
                // No resource exists for the template: if this default file is also absent,
                // nothing is displayed and load_tmplt is not started, so the canvas keeps whatever
                // it held.
                file_templt = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\uv.templt.png";
            }
            if (System.IO.File.Exists(file_templt))
            {
                // The image control and size label belong to the UI thread, hence Invoke; the
                // label shows pixel dimensions such as "600 × 400".
                this.Dispatcher.Invoke(() =>
                {
                    BitmapImage bm_templt = ImgHelperExtUv.BytesToBitmapImage(file_templt);
                    imgtmplt.Source = bm_templt;
                    tb_size_tmplt.Text = bm_templt.PixelWidth.ToString() + " × " + bm_templt.PixelHeight.ToString();
                });
                // Hole detection runs on yet another task, so LoadAll returns as soon as the
                // template is displayed.
                Task.Run(load_tmplt);
            }
        }

        /// <summary>
        /// 加载保存的设置并应用到UI控件
        /// </summary>
        private void LoadSavedSettings()
        {
            try
            {
                // Stored image paths are adopted only when the files still exist; otherwise the
                // fields keep their values and LoadAll supplies defaults.
                var settingManager = AppSettingsManager.get_instance(curr_cfg_id);
                var mainSettings = settingManager.GetMainWindowSettings();

                if (!string.IsNullOrWhiteSpace(mainSettings.TemplateImagePath) && System.IO.File.Exists(mainSettings.TemplateImagePath))
                {
                    file_templt = mainSettings.TemplateImagePath;
                }
                if (!string.IsNullOrWhiteSpace(mainSettings.UserImagePath) && System.IO.File.Exists(mainSettings.UserImagePath))
                {
                    file_user = mainSettings.UserImagePath;
                }

                // 更新UI控件（在UI线程）
                this.Dispatcher.Invoke(() =>
                {
                    // Assigning these values raises TextChanged and Checked/Unchecked on any
                    // handlers attached at that moment.
                    tb_hdlx.Text = mainSettings.ChannelType;
                    tb_all_wd.Text = mainSettings.MM_Wd;
                    tb_all_ht.Text = mainSettings.MM_Ht;
                    tb_hd.Text = mainSettings.Channel;
                    cb_white.IsChecked = mainSettings.PrintWhite;
                    cb_enable_uv.IsChecked = mainSettings.EnableUV;
                    txtPrinterIP.Text = mainSettings.PrintIP;
                    txtPrinterPort.Text = mainSettings.PrintPort;

                    //先去掉之前的 [设置监听] 再加回来,避免重复监听
                    txtPrinterIP.TextChanged -= TxtPrinterIP_TextChanged;
                    // Removing a handler that is not attached does nothing, so this pair is valid
                    // on the first load too and leaves exactly one subscription per event
                    // afterwards.
                    txtPrinterPort.TextChanged -= TxtPrinterIP_TextChanged;
                    tb_hdlx.TextChanged -= TxtPrinterIP_TextChanged;
                    tb_all_wd.TextChanged -= TxtPrinterIP_TextChanged;
                    tb_all_ht.TextChanged -= TxtPrinterIP_TextChanged;
                    cb_white.Checked -= Cb_white_Checked;
                    cb_white.Unchecked -= Cb_white_Checked;
                    cb_enable_uv.Checked -= Cb_white_Checked;
                    cb_enable_uv.Unchecked -= Cb_white_Checked;

                    txtPrinterIP.TextChanged += TxtPrinterIP_TextChanged;
                    txtPrinterPort.TextChanged += TxtPrinterIP_TextChanged;
                    tb_hdlx.TextChanged += TxtPrinterIP_TextChanged;
                    tb_all_wd.TextChanged += TxtPrinterIP_TextChanged;
                    tb_all_ht.TextChanged += TxtPrinterIP_TextChanged;
                    cb_white.Checked += Cb_white_Checked;
                    cb_white.Unchecked += Cb_white_Checked;
                    cb_enable_uv.Checked += Cb_white_Checked;
                    cb_enable_uv.Unchecked += Cb_white_Checked;

                    // 设置徽章位置设置
                    if (mainSettings.BadgeLocations != null && mainSettings.BadgeLocations.Length > 0)
                    {
                        // Only a non-empty stored array replaces the list; a null or empty array
                        // leaves the previous list in place for load_tmplt to match against.
                        _savedBadgeLocations = new List<BadgeLocationSettings>(mainSettings.BadgeLocations);
                    }
                });
            }
            catch (Exception ex)
            {
                // A failure here is only logged; LoadAll goes on with the current paths and
                // defaults.
                LogerUv.error(ex);
            }
        }

        public void DisableUv() 
        {
            // Does nothing when UV is already off. The Unchecked handler is detached around the
            // assignment so no delayed save with a notification is queued; an immediate save
            // follows with no notification and no connection check.
            if (cb_enable_uv.IsChecked.GetValueOrDefault())
            {
                cb_enable_uv.Unchecked -= Cb_white_Checked;
                cb_enable_uv.IsChecked = false;
                cb_enable_uv.Unchecked += Cb_white_Checked;
                SaveCurrentSettings(false, false, -1);
            }
        }



        /// <summary>
        /// Shared by the white and UV check boxes for both Checked and Unchecked; like
        /// TxtPrinterIP_TextChanged, it only schedules a save.
        /// </summary>
        private void Cb_white_Checked(object sender, RoutedEventArgs e)
        {
            TriggerDelaySave();
        }
        private void TxtPrinterIP_TextChanged(object sender, TextChangedEventArgs e)
        {
            TriggerDelaySave();
        }
        public void TriggerDelaySave(int upload_type = -1)
        {
            // Hands the save to MsgManagerUv.DelayToDoUtilQuite with a 1000 ms delay under the
            // fixed key "uv-cfg-change-to-save". The callback marshals to the UI thread because
            // SaveCurrentSettings reads controls, and upload_type -1 keeps the stored upload type.
            MsgManagerUv.DelayToDoUtilQuite(1000, "uv-cfg-change-to-save", () =>
            {
                this.Dispatcher.Invoke(() =>
                {
                    SaveCurrentSettings(true, true, upload_type);
                });
            });
        }


        /// <summary>
        /// 保存当前主窗口设置
        /// </summary>
        private void SaveCurrentSettings(bool tip = true, bool do_check_service = true, int upload_type = -1)
        {
            // Reads hole state from the canvas, captures the stored connection fields, writes
            // everything through SaveMainWindowSettings, then refreshes QueuePrintHelper_Auto. tip
            // controls the banner, do_check_service the delayed connection test, and any exception
            // is only logged.
            try
            {
                var settingManager = AppSettingsManager.get_instance(curr_cfg_id);

                List<BadgeLocationSettings> lst_location = new List<BadgeLocationSettings>();
                int idx = 0;
                // Only children built by load_tmplt carry a UI_BadgeLocInfo in Tag; any other
                // child is skipped.
                foreach (var ele in cvtmplt_content.Children)
                {
                    var frm_container = ele as FrameworkElement;
                    var loc = frm_container.Tag as UI_BadgeLocInfo;
                    if (loc != null)
                    {
                        lst_location.Add(new BadgeLocationSettings()
                        { 
                            InitX = loc.init_x, 
                            InitY = loc.init_y, 
                            InitWidth = loc.init_w, 
                            InitHeight = loc.init_h,
                            CurrentX = loc.curr_x,
                            CurrentY=loc.curr_y,
                            CurrentWidth=loc.curr_w,
                            CurrentHeight=loc.curr_h,
                            CurrentHD=loc.curr_hd,
                            IsEnabled=loc.curr_enable,
                        });
                    }
                    idx++;
                }

                // Captured before saving so the comparison after the save still sees the previous
                // IP, port and UV flag.
                string print_ip_pre = settingManager.Settings.MainWindow.PrintIP;
                string print_port_pre = settingManager.Settings.MainWindow.PrintPort;
                bool enable_uv_pre = settingManager.Settings.MainWindow.EnableUV;
                // A negative value means keep the stored upload type; TriggerDelaySave and most
                // callers pass -1.
                if (upload_type < 0)
                    upload_type = settingManager.Settings.MainWindow.UploadType;

                // An empty canvas (hole detection failed or has not finished) writes the stored
                // locations back unchanged rather than an empty array.
                BadgeLocationSettings[] user_set_loc = 
                    lst_location.Count == 0 ? settingManager.Settings.MainWindow.BadgeLocations : lst_location.ToArray();
                bool saveSuccess = settingManager.SaveMainWindowSettings(
                    file_templt,
                    file_user,
                    tb_hdlx.Text.Trim(),
                    tb_hd.Text.Trim(),
                    cb_white.IsChecked.GetValueOrDefault(),
                    user_set_loc,
                    txtPrinterIP.Text,
                    txtPrinterPort.Text,
                    cb_enable_uv.IsChecked.GetValueOrDefault(),
                    tb_all_wd.Text.Trim(),
                    tb_all_ht.Text.Trim(),
                    true,
                    upload_type);

                if (saveSuccess)
                {
                    // Only a non-empty list replaces the matching source, so the next load_tmplt
                    // restores from what was just saved.
                    if (lst_location.Count > 0) _savedBadgeLocations = lst_location;
                    QueuePrintHelper_Auto.Refresh_Config();
                    if (do_check_service)
                    {
                        // Trace: UV turned on with the same IP gives both flags true, and a
                        // connection check is scheduled 2000 ms later under its own key. Changing
                        // only the IP with UV unchanged gives ifChangeUv false and no check.
                        // Because ifChangeIpPort already includes the UV comparison, the combined
                        // condition holds exactly when the UV flag changed.
                        bool ifChangeUv = enable_uv_pre != cb_enable_uv.IsChecked.GetValueOrDefault();
                        bool ifChangeIpPort = (enable_uv_pre != cb_enable_uv.IsChecked.GetValueOrDefault() ||
                            print_ip_pre != txtPrinterIP.Text ) || print_port_pre != txtPrinterPort.Text;
                        if (ifChangeIpPort && ifChangeUv) 
                        {
                            MsgManagerUv.DelayToDoUtilQuite(2000, "uv-cfg-change-to-check", async() =>
                            {
                                //测试连接
                                await QueuePrintHelper_Auto.CheckService();
                            });
                        }
                    }
                    if (tip)
                    {
                        // Shows the text in the save banner built from borderSaveNotification and
                        // txtSaveNotification.
                        MessageHelperUv.ShowSaveNotification(borderSaveNotification,
                            txtSaveNotification, "已自动保存");
                    }
                }
            }
            catch (Exception ex)
            {
                // Save failures are only logged; the UI keeps its values, and the stored settings
                // and QueuePrintHelper_Auto configuration stay as they were.
                LogerUv.error(ex);
            }
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // Lets the user pick a template, refuses invalid images, copies the file into
            // cache-cfg\prtsolu-uv under an id-plus-Guid name, removes older copies, shows the new
            // one, rebuilds the holes and saves once that finishes.
            var dlg = new Microsoft.Win32.OpenFileDialog();
            bool? res = dlg.ShowDialog();
            if (!res.GetValueOrDefault()) return;
            // A file that does not load as an image is refused before old copies are deleted.
            var checkrst = ImgHelperB.IsFileValidImg(dlg.FileName);
            if (checkrst != ImgErrorType.Valid) { MessageBoxTrans.Show("模版图无效：{0}".trans_fmt(checkrst.GetEnumDescriptionUv())); return; }

            file_templt = dlg.FileName;

            //把之前的删除
            string dir = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\prtsolu-uv";
            // The list is built before the new copy exists, so the new file can never be among
            // those deleted; deletion runs on a background task with three attempts each.
            var lst_to_del = Directory.Exists(dir)
                ? Directory.GetFiles(dir).Where(a => a.EndsWith(".png") && a.Split('\\').Last().Contains(curr_cfg_id)).ToList()
                : new List<string>();
            Task.Run(() =>
            {
                foreach (var item in lst_to_del)
                {
                    StaticToolUv.Try_DeleteUv(item, 3, 500);
                }
            });
            //save to uv file path
            string file_templt_new = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\prtsolu-uv\\" + curr_cfg_id + "_" + Guid.NewGuid().ToString() + ".png";
            // From here on file_templt points at the cache copy, so the saved path refers to that
            // copy rather than to the user's chosen location.
            StaticToolUv.CheckDirUv(file_templt_new);
            File.Copy(file_templt, file_templt_new);
            file_templt = file_templt_new;

            // Shown right away on the UI thread; the hole overlays appear when load_tmplt
            // finishes, and only then does the continuation save the settings.
            BitmapImage bm_templt = ImgHelperExtUv.BytesToBitmapImage(file_templt);
            imgtmplt.Source = bm_templt;
            tb_size_tmplt.Text = Math.Round(bm_templt.Width) + " × " + Math.Round(bm_templt.Height);
            // 保存底图和底图设置
            Task.Run(load_tmplt).ContinueWith(t => this.Dispatcher.Invoke(() => SaveCurrentSettings(true, true)));

        }

        /// <summary>
        /// Rebuilds every hole overlay for file_templt: sizes the canvas, detects and orders holes,
        /// cuts the masked photo per hole, restores matching saved settings and wires each
        /// overlay's callbacks. Runs under load_tmplt_lock.
        /// </summary>
        public void load_tmplt()
        {
            // Captured by the four overlay callbacks below, which return early while it is true
            // because building the overlays raises their events; the finally block sets it to
            // false, and since the callbacks share this captured variable, they act on later user
            // changes.
            bool load_tmplt_going = true;//标识自动加载模版中,为了最开始的时候 关闭保存到配置


            // Entered before the try and released in finally, so an exception during loading still
            // frees the lock for the next load.
            Monitor.Enter(load_tmplt_lock);
            try
            {
                // Only the size is needed; the canvas takes the template's pixel size so hole
                // rectangles in pixel coordinates map 1:1 onto Canvas.Left and Canvas.Top.
                Bitmap img_templt = ImgHelperExtUv.ToImgFromFile(file_templt) as Bitmap;
                var imgsize = img_templt.Size;
                img_templt.Dispose();
                this.Dispatcher.Invoke(() =>
                {
                    cvtmplt.Width = imgsize.Width;
                    cvtmplt.Height = imgsize.Height;
                    cvtmplt_content.Children.Clear();
                });
                // RecHoles returns an empty list for a missing file or a failure. The holes are
                // then ordered by the distance of their centre from (0,0): a hole at (10,10,20,20)
                // has centre (20,20), distance 28.3, and comes before one at (100,0,20,20), centre
                // (110,10), distance 110.5. This order sets idx, and so which hole is enabled by
                // default.
                var lst_hole = RecHoles(file_templt);
                //按坐标点排序，从左上往右下，其它数据排序会有问题
                lst_hole = lst_hole.OrderBy(a => ptdist(new Point(), new Point(a.X + a.Width / 2, a.Y + a.Height / 2))).ToList();


                //切孔位图存储路径
                string dir_cache_folder = AppDomain.CurrentDomain.BaseDirectory + "cache";
                if (!Directory.Exists(dir_cache_folder)) Directory.CreateDirectory(dir_cache_folder);


                //孔位的最小宽高,用于设置孔位控件的尺寸
                int hole_w_min = lst_hole.Min(a => a.Width);
                int hole_h_min = lst_hole.Min(a => a.Height);

                // Counts holes in sorted order; when no saved setting matches, only idx 0 is
                // enabled. The set below records which saved entries have been claimed, so each
                // one restores at most one hole.
                int idx = 0;

                //创建一个已经恢复过得记录,防止之前的记录也与新的冲刷匹配
                HashSet<int> used_setting_indices = new HashSet<int>();

                // 确保有用户图片路径
                if (string.IsNullOrWhiteSpace(file_user) || !System.IO.File.Exists(file_user))
                {
                    // 如果没有保存的用户图片路径，重置为默认图片
                    file_user = AppDomain.CurrentDomain.BaseDirectory + "cache-cfg\\uv.photo.png";
                    // Repeated here because load_tmplt also runs from Button_Click_1 without going
                    // through LoadAll.
                    StaticToolUv.CheckDirUv(file_user);
                    if (!File.Exists(file_user)) File.WriteAllBytes(file_user, Properties.Resources.uv_photo);
                }

                foreach (var rect in lst_hole)
                {

                    // 切图 - 使用唯一的Guid避免文件名冲突
                    string tmp_file_part_save = System.IO.Path.Combine(dir_cache_folder, Guid.NewGuid().ToString() + ".png");
                    // A false result leaves the hole image without a source; the overlay is still
                    // created and can still be edited.
                    var partok = get_img_part(file_templt, file_user, rect, tmp_file_part_save);

                    // 查找匹配的保存设置
                    BadgeLocationSettings savedLocation = null;
                    int matchedSettingIndex = -1;  // 记录匹配的保存位置索引

                    // The first pass takes the first unused entry whose four Init values are each
                    // within 5 px of the hole. If none matches, a second pass takes the unused
                    // entry with the smallest Euclidean distance over the four differences, among
                    // entries within 20 px on each. Example: saved (100,50,40,40) against detected
                    // (108,52,40,41) fails the first pass because 8 > 5; the second accepts it
                    // with distance sqrt(64+4+0+1) ≈ 8.31.
                    if (_savedBadgeLocations != null && _savedBadgeLocations.Count > 0)
                    {
                        // 首先尝试找到与此孔匹配的保存设置
                        for (int i = 0; i < _savedBadgeLocations.Count; i++)
                        {
                            // 跳过已经使用过的设置
                            if (used_setting_indices.Contains(i))
                                continue;

                            var savedLoc = _savedBadgeLocations[i];

                            // 检查位置是否足够接近 (极小的容差)
                            if (Math.Abs(savedLoc.InitX - rect.X) <= 5 &&
                                Math.Abs(savedLoc.InitY - rect.Y) <= 5 &&
                                Math.Abs(savedLoc.InitWidth - rect.Width) <= 5 &&
                                Math.Abs(savedLoc.InitHeight - rect.Height) <= 5)
                            {
                                savedLocation = savedLoc;
                                matchedSettingIndex = i;
                                // Claiming the index keeps a saved entry from also restoring a
                                // neighbouring hole that lies within the same tolerance.
                                used_setting_indices.Add(i);  // 标记为已使用
                                break;
                            }
                        }

                        // 如果没有精确匹配，尝试找到最接近的未使用位置
                        if (savedLocation == null && used_setting_indices.Count < _savedBadgeLocations.Count)
                        {
                            double minDiff = double.MaxValue;
                            int closestIndex = -1;

                            for (int i = 0; i < _savedBadgeLocations.Count; i++)
                            {
                                if (used_setting_indices.Contains(i))
                                    continue;

                                var savedLoc = _savedBadgeLocations[i];

                                // 检查位置差异是否在可接受范围内 (容差20px)
                                if (Math.Abs(savedLoc.InitX - rect.X) <= 20 &&
                                    Math.Abs(savedLoc.InitY - rect.Y) <= 20 &&
                                    Math.Abs(savedLoc.InitWidth - rect.Width) <= 20 &&
                                    Math.Abs(savedLoc.InitHeight - rect.Height) <= 20)
                                {
                                    // 计算位置差异权重
                                    double diff = Math.Sqrt(
                                        Math.Pow(savedLoc.InitX - rect.X, 2) +
                                        Math.Pow(savedLoc.InitY - rect.Y, 2) +
                                        Math.Pow(savedLoc.InitWidth - rect.Width, 2) +
                                        Math.Pow(savedLoc.InitHeight - rect.Height, 2));

                                    if (diff < minDiff)
                                    {
                                        minDiff = diff;
                                        closestIndex = i;
                                    }
                                }
                            }

                            // Stays -1 when no unused entry is within 20 px on all four values;
                            // the hole then uses its detected rectangle, channel "1" and the
                            // default enable state.
                            if (closestIndex >= 0)
                            {
                                savedLocation = _savedBadgeLocations[closestIndex];
                                matchedSettingIndex = closestIndex;
                                used_setting_indices.Add(closestIndex);  // 标记为已使用
                            }
                        }
                    }

                    // 确保在UI线程上执行UI操作
                    this.Dispatcher.Invoke(() =>
                    {
                        // 设置初始化UI元素
                        UI_BadgeLocInfo set_init_info = new UI_BadgeLocInfo()
                        {
                            init_x = rect.X,
                            init_y = rect.Y,
                            init_w = rect.Width,
                            init_h = rect.Height,
                            init_hd = savedLocation != null ? savedLocation.CurrentHD : "1",
                            init_enable = idx == 0,  // 默认只有第一个选中

                            curr_x = savedLocation != null ? savedLocation.CurrentX : rect.X,
                            curr_y = savedLocation != null ? savedLocation.CurrentY : rect.Y,
                            curr_w = savedLocation != null ? savedLocation.CurrentWidth : rect.Width,
                            curr_h = savedLocation != null ? savedLocation.CurrentHeight : rect.Height,
                            curr_hd = savedLocation != null ? savedLocation.CurrentHD : "1",
                            curr_enable = savedLocation != null ? savedLocation.IsEnabled : (idx == 0),
                        };

                        // 孔图片
                        Grid grid_item_container=new Grid()
                        {
                            Width = rect.Width,
                            Height = rect.Height,
                            Tag = set_init_info,
                        };
                        // The container and the image carry the same UI_BadgeLocInfo: the
                        // container's Tag is read by every canvas loop (save, reset, batch,
                        // snapshot), and the image's Tag by the click handler.
                        Image img_1 = new Image()
                        {
                            Source = partok ? new BitmapImage(new Uri(tmp_file_part_save)) : null,
                            Tag = set_init_info,
                            Stretch = System.Windows.Media.Stretch.Fill,//控件的长宽定义了就不会变
                        };
                        //绑定显示控件
                        img_1.MouseLeftButtonDown += Hole_ui_MouseLeftButtonDown;
                        // The image fills the container, so resizing the container through
                        // update_locsize_ui stretches the masked photo with it.
                        grid_item_container.Children.Add(img_1);

                        Grid grid1 = new Grid()
                        {
                        };
                        // The indicator is built with the default enable state and the saved
                        // channel; update_locsize_ui at the end of this block then brings its
                        // check box to curr_enable.
                        UC_ItemLoc_Auto uc_indi = new UC_ItemLoc_Auto(
                            rect, set_init_info.init_enable,
                            set_init_info.init_hd)
                        {
                            HorizontalAlignment =  System.Windows.HorizontalAlignment.Center,
                            VerticalAlignment =  System.Windows.VerticalAlignment.Bottom,
                            Width = hole_h_min * 0.95,
                            Height = hole_w_min * 0.95,
                        };
                        // These references let set_img_enable restyle the hole and rewrite the
                        // indicator's boxes without searching the visual tree.
                        set_init_info.ui_des_auto = uc_indi;
                        set_init_info.ui_hole = img_1;
                        set_init_info.ui_check = uc_indi.cbCk;
                        grid1.Children.Add(uc_indi);
                        // All four callbacks follow one sequence: update the shared info object,
                        // refresh the visuals, rebuild print files on a background task, save,
                        // then publish "prt-holeset-changed" without waiting for subscribers.
                        uc_indi.HdChanged = (slt) =>
                        {
                            if (load_tmplt_going) return;
                            set_init_info.curr_hd = slt;
                            Task.Run(update_printimg);
                            // 在通道选项变更后自动保存设置
                            SaveCurrentSettings(true, true);
                            MsgManagerUv.PublishMsgToSubscriber_NoWait("prt-holeset-changed");
                        };

                        uc_indi.CheckChanged = (slt) =>
                        {
                            if (load_tmplt_going) return;
                            set_init_info.curr_enable = slt;
                            set_img_enable(set_init_info);
                            Task.Run(update_printimg);
                            // 在复选框选项变更后自动保存设置
                            SaveCurrentSettings(true, true);
                            MsgManagerUv.PublishMsgToSubscriber_NoWait("prt-holeset-changed");
                        };

                        // rt is the rectangle reported by the indicator; update_locsize_ui moves
                        // and resizes the container on the canvas to match.
                        uc_indi.LocSizeChanged = (rt) =>
                        {
                            if (load_tmplt_going) return;
                            set_init_info.curr_x = rt.X;
                            set_init_info.curr_y = rt.Y;
                            set_init_info.curr_w = rt.Width; set_init_info.curr_h = rt.Height;
                            update_locsize_ui(grid_item_container);
                            Task.Run(update_printimg);
                            // 在位置或尺寸变更后自动保存设置
                            SaveCurrentSettings(true, true);
                            MsgManagerUv.PublishMsgToSubscriber_NoWait("prt-holeset-changed");
                        };
                        // Restores position and size to the detected rectangle; channel and enable
                        // state stay as they are.
                        uc_indi.ResetAction = () =>
                        {
                            if (load_tmplt_going) return;
                            set_init_info.curr_x = set_init_info.init_x;
                            set_init_info.curr_y = set_init_info.init_y;
                            set_init_info.curr_w = set_init_info.init_w;
                            set_init_info.curr_h = set_init_info.init_h;
                            update_locsize_ui(grid_item_container);
                            Task.Run(update_printimg);
                            // 在重置位置后自动保存设置
                            SaveCurrentSettings();
                            MsgManagerUv.PublishMsgToSubscriber_NoWait("prt-holeset-changed");
                        };
                        grid_item_container.Children.Add(grid1);
                        // Places the container at its current values, which may be restored ones,
                        // and writes them into the indicator's text boxes with change events
                        // suppressed.
                        update_locsize_ui(grid_item_container);

                        cvtmplt_content.Children.Add(grid_item_container);
                    });

                    idx++;
                }

                // Produces the print files for the freshly built holes.
                Task.Run(update_printimg);
            }
            catch (Exception ex)
            {
                // Logged only; the canvas may hold just the holes added before the failure.
                LogerUv.error(ex);
            }
            finally
            {
                // From here on the overlay callbacks react to user changes.
                load_tmplt_going = false;
                // Runs on every exit path, including failures, so the print files follow whatever
                // holes the canvas now shows.
                Task.Run(update_printimg);
                Monitor.Exit(load_tmplt_lock);
            }
        }

        /// <summary>
        /// Toggles the clicked hole's enable state; set_img_enable then syncs its opacity and the
        /// indicator's check box with the new value.
        /// </summary>
        private void Hole_ui_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var img = sender as FrameworkElement;
            var locinfo = img.Tag as UI_BadgeLocInfo;
            locinfo.curr_enable = !locinfo.curr_enable;
            set_img_enable(locinfo);
        }

        /// <summary>
        /// Applies curr_x, curr_y, curr_w and curr_h from the container's Tag to its size and
        /// canvas position, then refreshes enable styling and text boxes.
        /// </summary>
        private void update_locsize_ui(FrameworkElement grid_item_container)
        {
            var loc = grid_item_container.Tag as UI_BadgeLocInfo;
            grid_item_container.Width = loc.curr_w;
            grid_item_container.Height = loc.curr_h;
            Canvas.SetLeft(grid_item_container, loc.curr_x);
            Canvas.SetTop(grid_item_container, loc.curr_y);
            set_img_enable(loc);
        }

        /// <summary>
        /// Plain Euclidean distance; for example (0,0) to (3,4) gives 5.
        /// </summary>
        private double ptdist(System.Drawing.Point pt1, System.Drawing.Point pt2)
        {
            double deltax = pt2.X - pt1.X;
            double deltay = pt2.Y - pt1.Y;
            return Math.Sqrt(deltax * deltax + deltay * deltay);
        }


        //启用变化影响ui
        private void set_img_enable(UI_BadgeLocInfo locinfo)
        {
            // An enabled hole is fully opaque; a disabled one drops to 0.2 for the image and 0.5
            // for the indicator, so it stays visible and clickable.
            bool enabled = locinfo.curr_enable;

            locinfo.ui_check.IsChecked = locinfo.curr_enable;
            if (enabled)
            {
                locinfo.ui_hole.Opacity = 1;
                locinfo.ui_des_auto.Opacity = 1;
            }
            else
            {
                locinfo.ui_hole.Opacity = 0.2;
                locinfo.ui_des_auto.Opacity = 0.5;
            }
            //设置宽高写太多出发了changed，通过标志处理一下
            locinfo.ui_des_auto.textchange_enable = false;

            locinfo.ui_des_auto.tb_x.Text = locinfo.curr_x.ToString();
            locinfo.ui_des_auto.tb_y.Text = locinfo.curr_y.ToString();
            locinfo.ui_des_auto.tb_w.Text = locinfo.curr_w.ToString();
            locinfo.ui_des_auto.tb_h.Text = locinfo.curr_h.ToString();

            // Turned back on right away so values the user later types into tb_x to tb_h are
            // reported again.
            locinfo.ui_des_auto.textchange_enable = true;

        }

        /// <summary>
        /// Produces a hole-shaped crop of the user photo and saves it to img_file_part_save. It is
        /// static and reads both files again on every call. Any exception is logged and returns
        /// false.
        /// </summary>
        private static bool get_img_part(string img_file, string img_user, Rectangle rect, string img_file_part_save)
        {
            try
            {
                Bitmap img_user_rs = ImgHelperExtUv.ToImgFromFile(img_user) as Bitmap;

                //setp 1: 把用户图片按比例拉出来,因为模版的孔位的首尾像素不一定是产品范围，可能模版比图片大，需要外延一点
                var img_user_size = img_user_rs.Size;
                // Passes the hole's width and height multiplied by 10000 as the second rectangle
                // (a 40×60 hole becomes 400000×600000); the rectangle returned is the region of
                // the photo cloned for this hole.
                var user_img_part_rect = ImgHelperB.GetScaledRectangle(new Rectangle(0, 0, img_user_size.Width, img_user_size.Height),
                    new Rectangle(0, 0, rect.Width * 10000, rect.Height * 10000));
                Bitmap userPart = img_user_rs.Clone(user_img_part_rect, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                //setp 2: 把模版按孔位分块
                Bitmap img_templt = ImgHelperExtUv.ToImgFromFile(img_file) as Bitmap;
                // rect is in template pixel coordinates; cloning as 32bpp ARGB keeps the
                // template's alpha for the masking loop.
                Bitmap templatePart = img_templt.Clone(rect, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                //setp 3: 设置pic的压缩尺寸,目的是让孔位模具凸出来一部分因为会出现切图问题
                Bitmap templatePartResized = ImgHelperB.ResizeImg(templatePart, userPart.Width);
                // templatePartResized is the template cut-out resized to userPart's width, and the alpha
                // loop below indexes both bitmaps with the same (w, h). If the resize does not
                // also produce userPart's height, the reads run past the shorter image.
                LockBitmap templateLock = new LockBitmap(templatePartResized);
                // Pixels are read and written through LockBitmap only between LockBits and
                // UnlockBits.
                templateLock.LockBits(ImageLockMode.ReadWrite);

                //setp 4: 将用户图片按模版风格裁剪
                LockBitmap userLock = new LockBitmap(userPart);
                userLock.LockBits(ImageLockMode.ReadWrite);
                // Each user pixel takes the template's alpha at the same (w, h) and keeps its own
                // colour, so the photo shows only where the template is opaque. Example: template
                // alpha 0 and user pixel (255,200,10,10) give (0,200,10,10).
                for (int h = 0; h < templateLock.Height; h++)
                {
                    for (int w = 0; w < templateLock.Width; w++)
                    {
                        byte alpha = templateLock.GetPixel(w, h).A;
                        var cr = userLock.GetPixel(w, h);
                        userLock.SetPixel(w, h, Color.FromArgb(alpha, cr.R, cr.G, cr.B));
                    }
                }
                //setp 5: 保留绘制+/-3格范围
                int inflated_min = 3;
                Color fill_col = Color.Black;//颜色不影响
                Rectangle rtall = new Rectangle(0, 0, userLock.Width, userLock.Height);
                Rectangle inflated = new Rectangle();
                // new Rectangle() is (0,0,0,0); Inflate(3,3) makes it (-3,-3,6,6), a box centred
                // on the origin, and GetPsInEllipse turns it into the neighbour offsets tested
                // below.
                inflated.Inflate(inflated_min, inflated_min);
                var lst_pt_ellipse = RecChip.ImgHelperExtUv.GetPsInEllipse(inflated);
                // Marks are collected in a first pass and applied in a second, so every decision
                // is based on the masked image before any pixel is painted.
                bool[,] isfill_matrix = new bool[userLock.Width, userLock.Height];

                for (int h = 0; h < userLock.Height; h++)
                {
                    for (int w = 0; w < userLock.Width; w++)
                    {
                        // An opaque pixel is marked when any offset lands inside the image on a
                        // transparent pixel; offsets falling outside the image are ignored through
                        // rtall.Contains. Example: (10,10) opaque, (8,10) transparent and offset
                        // (-2,0) in the list, so (10,10) is marked.
                        bool ispx_in = userLock.GetPixel(w, h).A > 0;
                        if (!ispx_in) continue;
                        //看这个区域内的到的确定点有多少个是没有的，如果不全有，说明这个点需要作为核心点
                        bool isfillrange = lst_pt_ellipse.Select(a =>
                        new Point(a.X + w, a.Y + h)).Any(a => rtall.Contains(a) && userLock.GetPixel(a.X, a.Y).A == 0);
                        isfill_matrix[w, h] = isfillrange;
                    }
                }


                //设置那些范围内的像素
                for (int h = 0; h < userLock.Height; h++)
                {
                    for (int w = 0; w < userLock.Width; w++)
                    {
                        if (isfill_matrix[w, h])
                        {
                            // Color.Black is fully opaque, so marked pixels stay inside the shape
                            // and form a band along its inner edge as wide as the offsets reach.
                            userLock.SetPixel(w, h, fill_col);
                        }
                    }
                }


                // Both bitmaps are unlocked before userPart is saved, so the saved file holds the
                // pixels written through userLock.
                userLock.UnlockBits();
                templateLock.UnlockBits();


                userPart.Save(img_file_part_save);
                // All five bitmaps are disposed only after the part has been written.
                img_templt.Dispose();
                templatePart.Dispose();
                userPart.Dispose();
                templatePartResized.Dispose();
                img_user_rs.Dispose();

                return true;
            }
            catch (Exception ex)
            {
                // The caller then shows an empty image for this hole.
                LogerUv.error(ex);
                return false;
            }
        }

        /// <summary>
        /// 使用优化后的图像处理方法识别孔位置
        /// </summary>
        /// <param name="img_file">图片文件路径</param>
        /// <returns>识别出的孔位矩形列表</returns>
        public static List<Rectangle> RecHoles(string img_file)
        {
            // A blank or missing path returns the empty list without touching any image.
            var retb = new List<Rectangle>();
            if (string.IsNullOrWhiteSpace(img_file) || !System.IO.File.Exists(img_file))
                return retb;

            try
            {
                Bitmap bm = ImgHelperExtUv.ToImgFromFile(img_file) as Bitmap;
                var lck = new LockBitmap(bm);
                lck.LockBits(System.Drawing.Imaging.ImageLockMode.ReadWrite);
                // Only interior pixels are tested; the outer one-pixel border stays false. For a
                // 100×80 image, rows 1 to 78 and columns 1 to 98 are read, so a shape touching the
                // edge is cut off at that edge.
                bool[,] ishave = new bool[lck.Width, lck.Height];
                for (int p = 1; p < lck.Height - 1; p++)
                {
                    for (int k = 1; k < lck.Width - 1; k++)
                    {
                        ishave[k, p] = lck.GetPixel(k, p).A > 0;
                    }
                }
                lck.UnlockBits();
                bm.Dispose();
                // ColorBlockLock2_4_2DArray groups the true cells; each group becomes a rectangle
                // through psToRect, and Distinct drops identical rectangles.
                var dots_zh = ImgHelperExtUv.ColorBlockLock2_4_2DArray(ishave);
                var rt1 = dots_zh.Select(a => ImgHelperExtUv.psToRect(a))
                    .Distinct().ToList();

                int ext = 3;

                // Each rectangle goes through InflateExt with 3 and 3; these are the rectangles
                // load_tmplt cuts and matches against, so saved Init values are stored in this
                // form.
                var rt2 = rt1.Select(a => ImgHelperExtUv.InflateExt(a, ext, ext)).ToList();
                return rt2;
            }
            catch (Exception ex)
            {
                // Logged and written to the console, then the empty list is returned.
                LogerUv.error(ex);
                Console.WriteLine("Error: " + ex.Message);
            }
            return retb;
        }


        /// <summary>
        /// Resets every hole, including its enable state, to the detected values, rebuilds the
        /// print files and saves without a second banner because one is already shown.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            foreach (var ele in cvtmplt_content.Children)
            {
                var frm_container = ele as FrameworkElement;
                var loc = frm_container.Tag as UI_BadgeLocInfo;
                if (loc == null) continue;
                loc.curr_x = loc.init_x;
                loc.curr_y = loc.init_y;
                loc.curr_w = loc.init_w;
                loc.curr_h = loc.init_h;
                loc.curr_enable = loc.init_enable;
                this.update_locsize_ui(frm_container);
            }
            Task.Run(update_printimg);
            MessageHelperUv.ShowSaveNotification(borderSaveNotification,
                            txtSaveNotification, "所有孔位已重置！".trans());
           SaveCurrentSettings(false);
        }

        /// <summary>
        /// Copies each hole's state into new Print_BadgeLocInfo objects so update_printimg can work
        /// on them off the UI thread; it reads canvas children, so it must run on the UI thread.
        /// </summary>
        private List<Print_BadgeLocInfo> get_all_setting()
        {
            List<Print_BadgeLocInfo> ret = new List<Print_BadgeLocInfo>();
            foreach (var ele in cvtmplt_content.Children)
            {
                var frm_container = ele as FrameworkElement;
                var loc = frm_container.Tag as UI_BadgeLocInfo;
                if (loc == null) continue;
                ret.Add(new Print_BadgeLocInfo()
                {
                    init_x = loc.init_x,
                    init_y = loc.init_y,
                    init_w = loc.init_w,
                    init_h = loc.init_h,

                    curr_x = loc.curr_x,
                    curr_y = loc.curr_y,
                    curr_w = loc.curr_w,
                    curr_h = loc.curr_h,
                    curr_enable = loc.curr_enable,
                    curr_hd = loc.curr_hd,
                });
            }
            return ret;
        }

        /// <summary>
        /// 根据当前设置值更新打印底图
        /// </summary>
        /// <returns></returns>
        private List<Print_BadgeLocInfo> update_printimg()
        {
            List<Print_BadgeLocInfo> setlst = new List<Print_BadgeLocInfo>();
            // The snapshot goes through Invoke, so update_printimg works from a task and from the
            // UI thread alike; called on the UI thread, Invoke runs the delegate directly.
            this.Dispatcher.Invoke(() =>
            {
                setlst = get_all_setting();
            });
            // Example: three holes with the first and third enabled give two items, and then two
            // output paths.
            setlst = setlst.Where(a => a.curr_enable).ToList();
            if (setlst.Count == 0)
            {
                // With no enabled hole, the method logs and returns null, and the stored pair
                // lists keep their previous values.
                LogerUv.error($"请启用最少一个孔位！请检查设置");
                return null;
            }

            // 确保使用正确的用户图片路径
            foreach (var item in setlst)
                item.file = file_user;

            // One fresh output path per enabled hole, in the same order as setlst; MakePrintFile
            // receives both lists.
            List<string> out_pic = new List<string>();
            foreach (var item in setlst)
            {
                string dir_cache = AppDomain.CurrentDomain.BaseDirectory + "cache";
                if (!Directory.Exists(dir_cache)) Directory.CreateDirectory(dir_cache);
                string tmp_file_part_save = AppDomain.CurrentDomain.BaseDirectory + "cache\\merge-" + Guid.NewGuid().ToString() + ".png";
                out_pic.Add(tmp_file_part_save);
            }

            string errmsg = "";
            Dictionary<Print_BadgeLocInfo, Rectangle> dic_hole_rect;
            // Builds the print files from file_templt and the enabled holes; on failure errmsg may
            // explain why.
            bool tmp_file_part_save_r = Prt_Common_Auto.MakePrintFile(file_templt, setlst, out_pic, out errmsg, out dic_hole_rect);

            if (!tmp_file_part_save_r)
            {
                if (string.IsNullOrEmpty(errmsg))
                    errmsg = "合成失败";
                // An empty error message is replaced by a default text before being shown.
                MessageBoxTrans.Show(errmsg);
                return null;
            }
            // Both lists are replaced together and only on success, so index i still pairs a
            // location with its image.
            curr_split_hole_locimgs_loc = setlst;
            curr_split_hole_locimgs_imgs = out_pic;
            return setlst;
        }

        /// <summary>
        /// The port must parse as an int: "9100" leads to a connect attempt, while "91a0" returns
        /// false without any message. The outcome is reported through LogAction.
        /// </summary>
        private async Task<bool> ConnectToService()
        {
            try
            {
                PrinterClientManager manager = PrinterClientManager.Instance;

                string serverIp = txtPrinterIP.Text;
                if (int.TryParse(txtPrinterPort.Text, out int port))
                {
                    //连接
                    bool success = await manager.ConnectAsync(serverIp, port);
                    if (!success)
                    {
                        LogAction?.Invoke("连接失败".trans());
                        return false;
                    }
                    else
                    {
                        LogAction?.Invoke("连接成功".trans());
                        return true;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                LogAction?.Invoke("连接异常: {0}".trans_fmt(ex.Message));
                return false;
            }
        }

        /// <summary>
        /// Requires UV enabled, makes sure the printer connection is up, rebuilds the print files
        /// from the current state, then opens one test window per enabled hole.
        /// </summary>
        private async void Button_Click_3(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!cb_enable_uv.IsChecked.GetValueOrDefault()) 
                {
                    MessageBoxTrans.Show("请先启用印章后再进行打印测试！".trans());
                    return;
                }

                PrinterClientManager manager = PrinterClientManager.Instance;
                // When not connected, the old connection is dropped first and a fresh one is made
                // from the IP and port boxes.
                if (!manager.IsConnected) 
                { 
                    manager.Disconnect();
                    bool ok = await this.ConnectToService();
                    if (!ok)
                    {
                        MessageBoxTrans.Show("连接到打印机失败！".trans());
                        return;
                    }
                }

                var btn = sender as Button;
                // Disabled until the finally block re-enables it, which also happens on every
                // early return below.
                if (btn != null) btn.IsEnabled = false;

                // 检查连接状态
                if (!manager.IsConnected)
                {
                    MessageBoxTrans.Show("未连接到打印机服务！\n\n请先在管理控制台（主窗口）建立连接。".trans(),
                        "连接未建立".trans(), MessageBoxButton.OK, MessageBoxImage.Warning);
                    LogAction?.Invoke("\r\n❌ 未连接到打印机服务\r\n".trans());
                    return;
                }


                LogAction?.Invoke("\r\n开始打印任务...\r\n".trans());

                // 导出图片保存到文件,打印前再导出一遍保证是最新的
                List<Print_BadgeLocInfo> setlst = update_printimg();
                // update_printimg runs synchronously here on the UI thread, so the test uses the
                // hole state as it is at this click.
                if (setlst == null || setlst.Count == 0)
                {
                    MessageBoxTrans.Show("当前没有可用的打印项！".trans());
                    return;
                }

                // Only the first image path is checked for existence before the windows open.
                if (this.curr_split_hole_locimgs_imgs == null || this.curr_split_hole_locimgs_imgs.Count == 0 || !File.Exists(this.curr_split_hole_locimgs_imgs[0]))
                {
                    MessageBoxTrans.Show("图片文件不存在，请先生成预览图片！".trans());
                    return;
                }


                // Windows open one after another in hole order; each ShowDialog blocks until its
                // window is closed.
                for (int i = 0; i < this.curr_split_hole_locimgs_imgs.Count; i++)
                {
                    Win_PrtTest_Auto win_PrtTest = new Win_PrtTest_Auto(
                    this.curr_split_hole_locimgs_imgs[i],
                    this.curr_split_hole_locimgs_loc[i]);
                    win_PrtTest.Owner = Application.Current.MainWindow;
                    win_PrtTest.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                LogAction?.Invoke("\r\n=== 按钮点击异常: {0} ===\r\n".trans_fmt(ex.Message));
            }
            finally
            {
                var btn = sender as Button;
                if (btn != null) btn.IsEnabled = true;
            }
        }

        /// <summary>
        /// Clicking the template image opens the same file picker as Button_Click_1; that handler
        /// does not use its arguments, so null is passed.
        /// </summary>
        private void imgtmplt_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Button_Click_1(null, null);
        }

        /// <summary>
        /// 打开模板图片文件
        /// </summary>
        private void MenuItem_OpenFile_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(file_templt) || !System.IO.File.Exists(file_templt))
                {
                    MessageBoxTrans.Show("文件路径无效或文件不存在！".trans(), "错误".trans(), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                // With UseShellExecute the template opens in whichever program the system
                // associates with its file type.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                {
                    FileName = file_templt,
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
        /// 另存为模板文件
        /// </summary>
        private void MenuItem_SaveAs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(file_templt) || !System.IO.File.Exists(file_templt))
                {
                    MessageBoxTrans.Show("文件路径无效或文件不存在！".trans(), "错误".trans(), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                var dlg = new Microsoft.Win32.SaveFileDialog();
                dlg.Filter = "图片文件|*.png;*.jpg;*.jpeg;*.bmp|所有文件|*.*".trans();
                dlg.FileName = System.IO.Path.GetFileName(file_templt);
                dlg.DefaultExt = System.IO.Path.GetExtension(file_templt);

                if (dlg.ShowDialog().GetValueOrDefault())
                {
                    // The third argument allows overwriting an existing file at the chosen path.
                    System.IO.File.Copy(file_templt, dlg.FileName, true);
                    MessageBoxTrans.Show("文件保存成功！".trans(), "提示".trans(), MessageBoxButton.OK, MessageBoxImage.Information);

                    // 打开文件所在文件夹
                    try
                    {
                        // explorer with /select opens the folder with the saved file highlighted;
                        // a failure here is only logged, because the copy has already succeeded.
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                        {
                            FileName = "explorer.exe",
                            Arguments = "/select,\"" + dlg.FileName + "\"",
                            UseShellExecute = true
                        });
                    }
                    catch (Exception ex)
                    {
                        LogerUv.error(ex);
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
        /// 复制文件路径
        /// </summary>
        private void MenuItem_CopyPath_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only emptiness is checked; the path is copied even if the file no longer exists.
                if (string.IsNullOrWhiteSpace(file_templt))
                {
                    MessageBoxTrans.Show("文件路径为空！".trans(), "错误".trans(), MessageBoxButton.OK, MessageBoxImage.Warning);
                    return;
                }

                System.Windows.Clipboard.SetText(file_templt);
                MessageBoxTrans.Show("文件路径已复制到剪贴板！".trans(), "提示".trans(), MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                MessageBoxTrans.Show("复制路径失败：{0}".trans_fmt(ex.Message), "错误".trans(), MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Popup state recorded when the button press began.
        /// </summary>
        bool batch_set_popup_open = false;
        private void btn_batch_set_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //预览时记录状态
            batch_set_popup_open = popupBatchSet.IsOpen;
        }

        private void btn_batch_set_Click(object sender, RoutedEventArgs e)
        {
            // Toggles against the state recorded in the preview event, which runs before Click.
            // Example: popup open at press time, so true is recorded and Click sets IsOpen to
            // false.
            popupBatchSet.IsOpen = !batch_set_popup_open;
            batch_set_popup_open = popupBatchSet.IsOpen;
        }

        private void popupBatchSet_Opened(object sender, EventArgs e)
        {
            try
            {
                // The popup's child is translated again each time the popup opens.
                var popup = this.popupBatchSet;
                if (popup?.Child is FrameworkElement child)
                {
                    System.UiTransExt.trans(child);
                }
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
            }
        }

        private void TestButton1_Click(object sender, RoutedEventArgs e)
        {
            // The Tag has the form "<axis>_<int>"; for example "x_-5" splits into "x" and "-5",
            // moving every enabled hole 5 px left. An axis other than x, y, w or h leaves every
            // change at zero and the tip empty.
            var arg = (sender as Button).Tag.ToString();
            var parms = arg.Split('_');
            string for_what = parms[0];
            int how_val = int.Parse(parms[1]);



            string tip = "";

            int tmp_x_change = 0;
            int tmp_y_change = 0;
            int tmp_w_change = 0;
            int tmp_h_change = 0;
            if (for_what == "x")
            {
                tmp_x_change = how_val;
                tip = "选中孔【横向】移动了：{0}".trans_fmt(how_val);
            }
            if (for_what == "y")
            {
                tmp_y_change = how_val;
                tip = "选中孔【纵向】移动了 ：{0}".trans_fmt(how_val);
            }
            if (for_what == "w")
            {
                tmp_w_change = how_val;
                tip = "选中孔【宽度】增加了：{0}".trans_fmt(how_val);
            }
            if (for_what == "h")
            {
                tmp_h_change = how_val;
                tip = "选中孔【高度】增加了：{0}".trans_fmt(how_val);
            }

            foreach (var ele in cvtmplt_content.Children)
            {
                var frm_container = ele as FrameworkElement;
                var loc = frm_container.Tag as UI_BadgeLocInfo;
                if (loc == null) continue;
                // Only enabled holes move or resize. Width and height are clamped at zero.
                if (!loc.curr_enable) continue;
                loc.curr_x = loc.curr_x + tmp_x_change;
                loc.curr_y = loc.curr_y + tmp_y_change;
                loc.curr_w = Math.Max(0, loc.curr_w + tmp_w_change);
                // Example: curr_w 8 with "w_-10" gives Math.Max(0, -2) = 0.
                loc.curr_h = Math.Max(0, loc.curr_h + tmp_h_change);
                this.update_locsize_ui(frm_container);
            }
            // Print files are rebuilt in the background while the banner shows the tip.
            Task.Run(update_printimg);
            MessageHelperUv.ShowSaveNotification(borderSaveNotification,
                                txtSaveNotification, tip);
           // 添加批量设置后自动保存设置（不显示提示信息）,因为这里也会提示
           SaveCurrentSettings(false);
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            // Lets the hosting window decide what closing means; Button_Click supplies a delegate
            // that closes its dialog.
            CloseAction?.Invoke();
        }

        private void MenuItem_ChangeFile_Click(object sender, RoutedEventArgs e)
        {
            // Changing the file from the menu follows the same path as clicking the template
            // image.
            this.imgtmplt_MouseLeftButtonDown(null, null);
        }

        private void cb_enable_uv_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            //当他要从 false 变为 true 时，需要判断是否需要提示
            var oldchecked = (sender as CheckBox).IsChecked.GetValueOrDefault();
            // In this preview event IsChecked still holds the old value, so true means the click
            // is turning UV off, which needs no approval.
            if (oldchecked) return;

            if (ActionEnableChangedCanContinue == null) return;
            // Example: the callback returns false for "default", and the box is forced back off
            // 200 ms later.
            bool ifcontinue = this.ActionEnableChangedCanContinue.Invoke(this.curr_cfg_id);
            if (!ifcontinue)
            {
                System.Threading.Tasks.Task.Run(new Action(() =>
                {
                    // The box is set explicitly after 200 ms on the UI thread; setting it raises
                    // Checked or Unchecked, which leads through Cb_white_Checked to a delayed
                    // save.
                    Thread.Sleep(200);
                    this.Dispatcher.Invoke(() =>
                    {
                        (sender as CheckBox).IsChecked = false;
                    });
                }));
            }
            else
                System.Threading.Tasks.Task.Run(new Action(() =>
                {
                    Thread.Sleep(200);
                    this.Dispatcher.Invoke(() =>
                    {
                        (sender as CheckBox).IsChecked = true;
                    });
                }));
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Opens a modal 1300×950 editor window that hosts a second instance of this control.
            Window win = new Window()
            {
                Width = 1300,
                Height = 950,
            };
            win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            win.Title = "设置UV模版".trans();
            // The second instance uses the same config id and so shares the stored settings; its
            // own constructor starts a separate LoadAll.
            var uc_set = new UC_Simple_Auto(this.curr_cfg_id)
            { 
                CloseAction = () =>
                {
                    win.Close();
                }
            };
            win.Content = uc_set;
            // In the dialog, the bottom bar, batch-set and reset buttons are shown, and the
            // test-print and large-view buttons are hidden.
            uc_set.SetBottomBtnsVisible(true);
            win.ShowDialog();
            // After the dialog closes, this instance reloads from stored settings, including cache
            // cleanup, so it picks up whatever the dialog saved.
            Task.Run(() =>
            {
                this.LoadAll(true);
            });
        }
    }
}
