/*
 * Implements the About page as a user control. It fills a language picker, draws the translated
 * slogan one piece at a time, shows the current version with a new-version marker, and opens the
 * version-history dialog. It also launches the external upgrader and uploads logs, then shows the
 * upload URL as a QR code. The marker is driven by the shared GlobalInfo.exists_new_version flag:
 * it is read on Loaded and again whenever a DoEventCommon message named exists_new_version
 * arrives, and the background version check sets that flag and publishes that message.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PhotoApp.Enums;
using PhotoApp.Tool;
using Tool.Upgrade3;

namespace PhotoApp.Pages
{
    /// <summary>
    /// Page_About.xaml 的交互逻辑
    /// </summary>
    public partial class Page_About : UserControl, IClose
    {
        /// <summary>
        /// The grid is translated before the combo and slogan are filled. The message subscription
        /// is made here, so the marker can be refreshed even before Loaded runs.
        /// </summary>
        public Page_About()
        {
            InitializeComponent();
            PepeLang.trans(gridroot);
            load_lan_lst();
            load_slogo();
            MsgManager.SubscribeAdd(PubMsgType.DoEventCommon, OnMsgCommon);
            Loaded += Page_About_Loaded;
        }

        void load_slogo()
        {
            string text = PepeLang.trans("让活动充满无限可能");
            var char_arr = PepeLang.SplitTextByLanguage(text);
            StaticTool.begin_do_ui(this, () =>
            {
                sp_slogo_container.Children.Clear();
                foreach (var c in char_arr)
                {
                    // Each piece from the split gets its own TextBlock with a 3-unit right margin,
                    // using text that was already translated above.
                    sp_slogo_container.Children.Add(new TextBlock { Tag = "trans-not", Text = c.ToString(), Margin = new Thickness(0, 0, 3, 0) });
                }
            });
        }

        void load_lan_lst()
        {
            // The handler is detached while ItemsSource and SelectedItem are reassigned. Otherwise
            // the programmatic selection would raise Cb_lan_SelectionChanged, which calls this
            // method again.
            cb_lan.SelectionChanged -= Cb_lan_SelectionChanged;
            cb_lan.SelectedValuePath = "Key";
            cb_lan.DisplayMemberPath = "Value";
            cb_lan.ItemsSource = PepeLang.lan_code_name_dict.Select(a => new LanguageItem<string, string>(a.Key, a.Value)).ToList();
            // The items are LanguageItem objects matched by Key against the current default code.
            // If nothing matches, the combo is left with no selection.
            var cur_obj = cb_lan.Items.Cast<dynamic>().FirstOrDefault(x => x.Key == PepeLang.defaultLangCode);
            if (cur_obj != null)
            {
                cb_lan.SelectedItem = cur_obj;
            }
            cb_lan.SelectionChanged += Cb_lan_SelectionChanged;
        }

        private void Cb_lan_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            StaticTool.begin_do_ui(this, () =>
            {
                // After switching, everything is retranslated and the list is rebuilt, so the
                // entries and the selection follow the new language.
                string lang = cb_lan.SelectedValue as string;
                PepeLang.ChangeLanguage(lang);
                PepeLang.trans_all_force_again();
                load_lan_lst();

            }, 100);
        }


        /// <summary>
        /// Shows the marker when a newer version is already known and prefixes the device version
        /// with V.
        /// </summary>
        private void Page_About_Loaded(object sender, RoutedEventArgs e)
        {
            if (GlobalInfo.exists_new_version)
            {
                ell_versionnew.Visibility = Visibility.Visible;
            }
            else
            {
                ell_versionnew.Visibility = Visibility.Collapsed;
            }
            tb_version.Text = "V" + GlobalInfo.deviceVer;
        }

        /// <summary>
        /// Messages with a null or empty payload are ignored. Only the first element's string value
        /// chooses the action.
        /// </summary>
        void OnMsgCommon(object[] ps)
        {
            //exists_new_version
            if (ps != null && ps.Length > 0 && StaticTool.ValStr(ps[0]) == "exists_new_version")
            {
                StaticTool.begin_do_ui(this, () =>
                {
                    // The UI is updated through begin_do_ui because the message may be published
                    // from a background task.
                    if (GlobalInfo.exists_new_version)
                    {
                        ell_versionnew.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        ell_versionnew.Visibility = Visibility.Collapsed;
                    }
                });
            }
            else if (ps != null && ps.Length > 0 && StaticTool.ValStr(ps[0]) == "LanguagesChanged")
            {
                load_slogo();

            }
        }


        public Action action_close { get; set; }

        private void TextBlock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The upgrader must sit in the application base directory. If it is missing, the user
            // is told and neither the launch nor the version check happens.
            string fd_upgrade = AppDomain.CurrentDomain.BaseDirectory + "upgrade.exe";
            if (!File.Exists(fd_upgrade))
            {
                MessageBoxExt.Show(PepeLang.trans("检测组件缺失，无法检查更新！"));
                return;
            }
            //run update
            try
            {
                System.Diagnostics.Process.Start(fd_upgrade, "fromphotoapp");
            }
            catch (Exception ex)
            {
                // A failed launch is only logged, and the version check below still runs.
                Loger.error(ex);
            }
            //async task relative version
            Task.Run(async () =>
            {
                // The flag is only ever set to true here, and only when a version was returned and
                // it is newer. Publishing the message lets every subscribed page refresh its
                // marker.
                await Task.Delay(500);
                var vnew = await UpgradeHelper.GetNewVersion();
                if (vnew != null)
                {
                    if (UpgradeHelper.isVersionNewer(vnew))
                    {
                        GlobalInfo.exists_new_version = true;
                        MsgManager.PublishMsgAsyn(PubMsgType.DoEventCommon, "exists_new_version");
                    }
                }

            });
        }

        private void tb_versionhistory_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                WinVersionHistory win = new WinVersionHistory();
                // Setting the owner to the hosting window keeps the modal dialog tied to it.
                win.Owner = Window.GetWindow(this);
                win.ShowDialog();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// This flag is static, so it is shared by all instances of the page. While it is true,
        /// another upload request is refused with a message.
        /// </summary>
        internal static bool log_upload_going = false;
        static string file_logupload_time = AppDomain.CurrentDomain.BaseDirectory + "cache\\log.upld.time";

        private void TextBlock_PreviewMouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            if (log_upload_going)
            {
                MessageBoxExt.Show(PepeLang.trans("日志已经在上传中，请耐心等待处理。"));
                return;
            }

            WinLogDateRange win = new WinLogDateRange();
            // A cancelled or null dialog result aborts before the flag is set.
            if (!(win.ShowDialog() ?? false)) return;
            var upload_time_type_idx = win.upload_time_type_idx;

            log_upload_going = true;
            Task.Run(() =>
            {
                string url = "";
                // The upload returns success and the URL through the out parameter. On failure the
                // user is told and no QR is made.
                bool rb = do_upload_log(upload_time_type_idx, out url, false);
                if (!rb)
                {
                    MessageBoxExt.Show(PepeLang.trans("上报日志失败，请稍后重试！"));
                    return;
                }
                string logimg_tmp = AppDomain.CurrentDomain.BaseDirectory + "cache\\log.rpt.png";
                FileNameHelper.CheckDir(logimg_tmp);
                // The URL is written as a QR image into the cache folder, and CheckDir runs first
                // for that path. A failure here is only logged.
                rb = QR.ToQrImg(url, logimg_tmp, 540, 20, "255,255,255,255", "255,0,0,0");
                if (!rb)
                {
                    Loger.error("上报日志后生成二维码失败！");
                    return;
                }
                // The task runs on a thread-pool thread, so the result window is created through
                // the Dispatcher. It receives the chosen range index, the current time as MM-dd
                // HH:mm, the image path and the URL.
                this.Dispatcher.Invoke(() =>
                {
                    WinLogReportQr win = new WinLogReportQr(upload_time_type_idx, DateTime.Now.ToString("MM-dd HH:mm"), logimg_tmp, url);
                    win.ShowDialog();
                });
            });
        }

    }
}
