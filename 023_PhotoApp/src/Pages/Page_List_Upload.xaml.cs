/*
 * Shows upload tasks in a grid and lets the user inspect, retry, cancel, clear or re-run them.
 * load builds the rows from two sources: entries in GlobalInfo.mergename_global_dict still in
 * AigcDoing state, and queued groups in Loop_Upload_Helper.curr_tasklst_upload_group that no
 * first-pass row already covers. Every shown group goes into groupno_info_dict under
 * groupno_info_lock, and each file's status callback is wired so calc_sumcount recounts finished
 * groups. Reloads come from Loaded, the "refresh_taskstatus" message, the upload helper's
 * item-added hook, and the actions that change tasks. Row handlers act on the clicked row's
 * PhoContextInfo, and context-menu handlers act on curr_slt_item.
 */
using PhotoApp.Enums;
using PhotoApp.Models;
using PhotoApp.ModelsServer;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace PhotoApp.Pages
{
    /// <summary>
    /// Page_List_Upload.xaml 的交互逻辑
    /// </summary>
    public partial class Page_List_Upload : UserControl, IClose
    {
        /// <summary>
        /// The single video preview window this page tracks; CloseVideoPreview and the window's own
        /// Closed handler are the only places that clear it.
        /// </summary>
        private TaskVideoPreviewWindow videoPreview;

        public Page_List_Upload()
        {
            InitializeComponent();
            // Closing the preview on unload keeps an owned preview window from staying open after
            // the page is gone.
            this.Unloaded += (_, __) => CloseVideoPreview();
            System.PepeLang.trans(this.gridroot);
            // Brushes are looked up once here; calc_sumcount swaps the done-group border between
            // them, and it starts red until the first count runs.
            brush_green = this.FindResource("brush_green") as Brush;
            brush_red = this.FindResource("brush_red") as Brush;

            border_donegroup.Background = brush_red;
            this.Loaded += Page_List_Upload_Loaded;
            // Any publisher of "refresh_taskstatus" makes this page rebuild its list through
            // OnRefreshUploadList.
            MsgManager.AddActionToSubscriber("refresh_taskstatus", OnRefreshUploadList);
        }


        /// <summary>
        /// The field is cleared before Close so that the Closed handler's ReferenceEquals check,
        /// and any nested call, find no window left to act on.
        /// </summary>
        void CloseVideoPreview()
        {
            var win = videoPreview;
            videoPreview = null;
            win?.Close();
        }

        private void Page_List_Upload_Loaded(object sender, RoutedEventArgs e)
        {
            // The first build is scheduled through do_thread_action with 100 as its delay
            // argument, and load reaches controls only through do_ui.
            this.do_thread_action(() =>
            {
                load();
            },
            100);

            // This is a single static hook, so the most recently loaded page is the one notified
            // when the upload helper adds a group.
            Loop_Upload_Helper.curr_tasklst_upload_group_itemadd_action = onUploadItemAdded;
        }

        private void OnRefreshUploadList()
        {
            this.do_thread_action(() => load(), 50);
        }
        /// <summary>
        /// The added group is ignored and the whole list is rebuilt, synchronously on the caller's
        /// thread.
        /// </summary>
        private void onUploadItemAdded(UploadTaskInfoGroup upinfo)
        {
            load();
        }
        /// <summary>
        /// Maps group name to group for every row currently shown; calc_sumcount and
        /// Button_Click_22 count over it, and load, file status callbacks and clicks may touch it
        /// from different threads, hence the lock.
        /// </summary>
        Dictionary<string, UploadTaskInfoGroup> groupno_info_dict = new Dictionary<string, UploadTaskInfoGroup>();
        private readonly object groupno_info_lock = new object();
        private Brush brush_green = null;
        private Brush brush_red = null;

        /// <summary>
        /// Rebuilds all rows and, when slt_groupuid is given, reselects and scrolls to the row
        /// whose group_uid matches. Returns true on success and false after logging an exception;
        /// the finally block refreshes the done counter either way.
        /// </summary>
        bool load(string slt_groupuid = "")
        {
            try
            {
                // Clearing first means groups that vanished from both sources stop counting toward
                // the done/total figures.
                lock (groupno_info_lock)
                    groupno_info_dict.Clear();
                // The radio buttons are resynced from the saved setting on every reload, so they
                // reflect changes made elsewhere.
                this.do_ui(() => {
                    rbUploadAuto.IsChecked = !GlobalInfo.pho_group_set_upload.sp_upload_manual;
                    rbUploadManual.IsChecked = GlobalInfo.pho_group_set_upload.sp_upload_manual;
                });

                var cachedir_thumb_path = System.IO.Path.Combine(FileNameHelper.GetFmtName("{cache-dir-path}"),"thumb");
                // Makes sure the thumbnail cache folder exists before any row is built.
                if (!System.IO.Directory.Exists(cachedir_thumb_path))
                    System.IO.Directory.CreateDirectory(cachedir_thumb_path);
                var pho_context_lst = new List<PhoContextInfo>();

                #region 初始化MergeName、ProcName
                var keys = GlobalInfo.mergename_global_dict.Keys;
                foreach (var k in keys)
                {
                    var ginfo = GlobalInfo.mergename_global_dict[k];
                    // The first pass only takes contexts still in AigcDoing; contexts in other
                    // states appear only if their upload group is queued.
                    if (ginfo.ContextProcessState != ContextProcessState.AigcDoing) continue;
                    var item = new PhoContextInfo();
                    string mergename = FileNameHelper.GetFmtName("{mergename}", "", ginfo);
                    // The init image path is formatted from the context, and by its placeholders
                    // it points to the init folder as "<mergename>-1.jpg".
                    string initFilePath = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(@"{cache-dir-name}\init\{mergename}-1.jpg", "", ginfo));
                    string initPhotoname = System.IO.Path.GetFileName(initFilePath);
                    string cache_thumb_path = System.IO.Path.Combine(cachedir_thumb_path, "thumb_init_" + initPhotoname);
                    UploadTaskInfoGroup upinfo = null;
                    // True when the dictionary key itself is listed in the context's
                    // SecondAIGroupIDBackList; such entries never reuse a queued group and get a
                    // fresh one marked is_ai_2.
                    var understraw_db_has_record = ginfo.SecondAIGroupIDBackList != null && ginfo.SecondAIGroupIDBackList.Contains(k);
                    // A queued upload group is reused only when it is keyed by the same formatted
                    // merge name.
                    if (!understraw_db_has_record && Loop_Upload_Helper.curr_tasklst_upload_group.ContainsKey(mergename))
                    {
                        upinfo = Loop_Upload_Helper.curr_tasklst_upload_group[mergename];
                        if (upinfo != null)
                        {
                            foreach (var ainfo in upinfo.UploadBaseFiles)
                            {
                                // Assigning, not adding, the callback replaces whatever an earlier
                                // load set, so repeated reloads do not stack handlers; each status
                                // change recounts this group's finished files and then the page
                                // totals on the UI thread.
                                ainfo.upload_status_change_action = (ainfo) =>
                                {
                                    upinfo.count_upload_done_update();
                                    this.do_ui(() =>
                                    {
                                        calc_sumcount(upinfo);
                                    });
                                };
                            }
                        }

                        // added_to_upload marks rows backed by a real queued group, as opposed to
                        // the placeholder built below.
                        item.added_to_upload = true;
                    }
                    else
                    {
                        // A placeholder group that has only a name, so the row can show the AI
                        // task before any upload exists.
                        upinfo = new UploadTaskInfoGroup();
                        upinfo.group_name = mergename;
                        item.is_ai_2 = understraw_db_has_record;
                    }

                    // Reached only when the queue dictionary holds a null value under this merge
                    // name; the context is logged and skipped.
                    if (upinfo == null)
                    {
                        Loger.info("upinfo为空，未找到任务" + mergename);
                        continue;
                    }

                    upinfo.file_init = initFilePath;
                    lock (groupno_info_lock)
                        groupno_info_dict[upinfo.group_name] = upinfo;
                    // The group-level status callback also routes to calc_sumcount, so the page
                    // total updates whichever callback fires.
                    upinfo.ar_upload_status_changed_action = calc_sumcount;

                    item.ginfo = ginfo;
                    item.uploadInfo = upinfo;
                    pho_context_lst.Add(item);
                }
                #endregion

                #region 扩展初始化MergeName、ProcName
                // The second pass adds queued groups that no first-pass row covers; this
                // dictionary serves as a name set for that check.
                Dictionary<string, string> groupnames_exists_dict = new();
                foreach (var groupname in pho_context_lst.Select(a => a.uploadInfo.group_name).Distinct())
                    groupnames_exists_dict[groupname] = groupname;
                var group_lst_short = Loop_Upload_Helper.curr_tasklst_upload_group.Values.Where(a => !groupnames_exists_dict.ContainsKey(a.group_name)).ToList();
                foreach (var upinfo in group_lst_short)
                {
                    // file_init is derived from file_merge by swapping the merge folder for the
                    // init folder and inserting "-1" before the last dot, e.g. C:\d\merge\A001.jpg
                    // becomes C:\d\init\A001-1.jpg; with no dot the suffix is skipped.
                    upinfo.file_init = upinfo.file_merge.Replace("\\merge\\", "\\init\\");
                    var init_find_index = upinfo.file_init.LastIndexOf(".");
                    if (init_find_index != -1)
                        upinfo.file_init = upinfo.file_init.Insert(init_find_index, "-1");
                    upinfo.ar_upload_status_changed_action = calc_sumcount;
                    var key = upinfo.group_name;
                    lock (groupno_info_lock)
                        groupno_info_dict[key] = upinfo;
                    foreach (var ainfo in upinfo.UploadBaseFiles)
                    {
                        // Same wiring as the first pass; the foreach variable is fresh per
                        // iteration, so each callback updates its own group.
                        ainfo.upload_status_change_action = (ainfo) =>
                        {
                            upinfo.count_upload_done_update();
                            this.do_ui(() =>
                            {
                                calc_sumcount(upinfo);
                            });
                        };
                    }
                    // Second-pass rows carry no ginfo, so the error-state helper looks the context
                    // up by merge name instead.
                    var item = new PhoContextInfo()
                    {
                        uploadInfo = upinfo,
                        added_to_upload = true
                    };
                    pho_context_lst.Add(item);
                }
                #endregion
                // Rows are ordered by group name in descending string order, so later-named groups
                // come first.
                pho_context_lst = pho_context_lst.OrderByDescending(a => a.uploadInfo.group_name).ToList();
                var pho_context_lst_order = pho_context_lst;
                int count = 1;
                foreach (var obj in pho_context_lst_order)
                {
                    // Numbering counts down: with three rows the top gets NO 3, then 2, then 1, so
                    // the bottom row is always 1.
                    obj.NO = pho_context_lst_order.Count - count++ + 1;
                    // Error and paid-amount texts are filled on the loading thread before the list
                    // is bound, so binding sees final values.
                    apply_upload_row_error_state(obj);
                    apply_upload_row_pay_display(obj);
                }

                PhoContextInfo sltitem = null;
                // Without a uid the selection stays null, so the grid's previous selection is
                // cleared on rebind.
                if (!string.IsNullOrWhiteSpace(slt_groupuid))
                {
                    sltitem = pho_context_lst_order.FirstOrDefault(a => a.uploadInfo != null && a.uploadInfo.group_uid == slt_groupuid);
                }
                this.do_ui(() => {
                    // A new list is built on every load, so assigning ItemsSource replaces all
                    // rows instead of editing the old ones.
                    this.dg1.ItemsSource = pho_context_lst_order;
                    this.dg1.SelectedItem = sltitem;
                    if (sltitem != null)
                    {
                        this.dg1.ScrollIntoView(sltitem);
                    }
                });

                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
            finally { calc_sumcount(null); }
            return false;
        }

        /// <summary>
        /// Chooses the row's error badge by precedence: context ErrorType 2 first, then ErrorType
        /// 1, then a Step_Watch upload-list alert for the merge name, otherwise 0 with an empty
        /// message. The context comes from the row or, for second-pass rows, from a lookup by merge
        /// name.
        /// </summary>
        private static void apply_upload_row_error_state(PhoContextInfo item)
        {
            if (item == null) return;
            string mergeName = item.uploadInfo?.group_name;
            var ginfo = item.ginfo ?? Step_Watch.FindGinfoByMergeName(mergeName);
            if (ginfo != null && ginfo.ErrorType == 2)
            {
                item.UploadUiErrorType = 2;
                item.UploadUiErrorMsg = ginfo.ErrorMsg ?? "";
                return;
            }
            if (ginfo != null && ginfo.ErrorType == 1)
            {
                item.UploadUiErrorType = 1;
                item.UploadUiErrorMsg = ginfo.ErrorMsg ?? "";
                return;
            }
            if (!string.IsNullOrWhiteSpace(mergeName)
                && Step_Watch.TryGetUploadListWatchAlert(mergeName, out var alertType, out var alertMsg))
            {
                item.UploadUiErrorType = alertType;
                item.UploadUiErrorMsg = alertMsg ?? "";
                return;
            }
            item.UploadUiErrorType = 0;
            item.UploadUiErrorMsg = "";
        }

        private void UploadWatchError_Marker_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Clicks on rows without an error, or on elements whose DataContext is not a row,
                // do nothing.
                if ((sender as FrameworkElement)?.DataContext is not PhoContextInfo item
                    || item.UploadUiErrorType == 0)
                    return;
                var msg = item.UploadUiErrorMsg;
                if (string.IsNullOrWhiteSpace(msg))
                    return;
                // Type 2 shows a warning icon and any other non-zero type shows an error icon;
                // Handled is set only once a box was shown, so other clicks keep routing.
                MessageBoxExt.Show(msg, PepeLang.trans("任务异常"), MessageBoxButton.OK,
                    item.UploadUiErrorType == 2 ? MessageBoxImage.Warning : MessageBoxImage.Error);
                e.Handled = true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Sets the paid-amount text from the stored step-watch task for the merge name, or to
        /// empty when the name is blank or no task is stored; a row without uploadInfo is left as
        /// it was.
        /// </summary>
        private static void apply_upload_row_pay_display(PhoContextInfo item)
        {
            if (item?.uploadInfo == null) return;
            var mergeName = item.uploadInfo.group_name;
            if (string.IsNullOrWhiteSpace(mergeName))
            {
                item.PaidAmountDisplay = "";
                return;
            }
            var task = Step_Watch_DataHelper.LoadTaskByMergeName(mergeName, out _);
            item.PaidAmountDisplay = task != null
                ? Step_Watch.FormatPaidAmountDisplay(task.PaidAmountYuan)
                : "";
        }

        /// <summary>
        /// 计算相关数量
        /// </summary>
        /// <param name="g"></param>
        private void calc_sumcount(UploadTaskInfoGroup g)
        {
            try
            {
                // The parameter is ignored; all shown groups are counted. A group is done when
                // count_upload_done equals count_upload_task, e.g. 3 of 5 done shows "3" on red
                // and 5 of 5 turns green. An empty dictionary gives 0 >= 0, so it shows "0" on
                // green.
                int donegroup, totalgroup;
                lock (groupno_info_lock)
                {
                    donegroup = groupno_info_dict.Count(b => b.Value.count_upload_done == b.Value.count_upload_task);
                    totalgroup = groupno_info_dict.Count;
                }
                // Counts are taken under the lock and written to the controls after it is
                // released, through do_ui, since callers run on worker threads.
                this.do_ui(() =>
                {
                    this.run_group_done.Text = donegroup.ToString();
                    if (donegroup >= totalgroup)
                        this.border_donegroup.Background = this.brush_green;
                    else
                        this.border_donegroup.Background = this.brush_red;
                });
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Set by the hosting view; Button_Click_1 invokes it to close this page.
        /// </summary>
        public Action action_close { get; set; }

        /// <summary>
        /// The row under the last mouse press, recorded by RowPreviewMouseDown and read by the
        /// context-menu handlers.
        /// </summary>
        private PhoContextInfo curr_slt_item = null;
        #region 事件

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            this.action_close?.Invoke();
        }

        /// <summary>
        /// Retries one row: groups with no files are skipped silently, otherwise ContinueProcess
        /// runs through do_thread_action. A missing row context throws and only its message is
        /// logged.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var context = (sender as FrameworkElement).DataContext as PhoContextInfo;
                var uploadInfo = context.uploadInfo;
                if (uploadInfo.UploadBaseFiles == null || uploadInfo.UploadBaseFiles.Count == 0)
                    return; //失败的任务，无法重试了
                this.do_thread_action(uploadInfo.ContinueProcess);
            }
            catch (Exception ex)
            {
                Loger.error(ex.Message);
            }
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //查看进度
            try
            {
                var context = (sender as FrameworkElement).DataContext as PhoContextInfo;
                var uploadInfo = context.uploadInfo;
                if (uploadInfo == null)
                    return;
                if (uploadInfo.UploadBaseFiles == null || uploadInfo.UploadBaseFiles.Count == 0)
                {
                    MessageBoxExt.Show(PepeLang.trans("未发现相关文件") + "！", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return; //失败的任务，无法重试了
                }

                // Files are listed by last_try_status in descending enum order, one
                // "name：description" line each.
                var lst = uploadInfo.UploadBaseFiles.OrderByDescending(a => a.last_try_status)
                    .Select(a => a.name_local + "：" + a.last_try_status.GetEnumDescription());
                var content = String.Join("\r\n", lst);

                MessageBoxExt.Show(content);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Opens Explorer with the group's first upload file selected, after checking that the file
        /// exists.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var context = (sender as FrameworkElement).DataContext as PhoContextInfo;
                var uploadInfo = context.uploadInfo;
                if (uploadInfo == null)
                    return;
                if (uploadInfo.UploadBaseFiles == null || uploadInfo.UploadBaseFiles.Count == 0)
                {
                    MessageBoxExt.Show(PepeLang.trans("未发现相关文件") + "！", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return; //失败的任务，无法重试了
                }

                var localPath = uploadInfo.UploadBaseFiles.First().path_local;
                if (!File.Exists(localPath))
                {
                    MessageBoxExt.Show(PepeLang.trans("未发现相关文件") + "！", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return; //失败的任务，无法重试了
                }
                // The quoted path after "/select," makes Explorer open the folder with that file
                // highlighted, and it keeps paths with spaces intact.
                System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + localPath + "\"");
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Previews the merged image of the row in the in-page overlay, closing any open video
        /// window first.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var context = (sender as FrameworkElement).DataContext as PhoContextInfo;
                var uploadInfo = context.uploadInfo;
                if (uploadInfo == null)
                    return;

                var localPath = uploadInfo.file_merge;
                if (!File.Exists(localPath))
                {
                    MessageBoxExt.Show(PepeLang.trans("未发现相关文件") + "！" + localPath, "", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return; //失败的任务，无法重试了
                }
                CloseVideoPreview();
                meshowContainer.Visibility = System.Windows.Visibility.Visible;
                this.imgshow.Visibility = System.Windows.Visibility.Visible;
                // The image goes through UploadDataCache with 1000 as the size argument rather
                // than being loaded directly from the file.
                imgshow.Source = UploadDataCache.ToBitmapImg_Static_Upload_Detail(localPath, 1000);
                this.tb_show_title.Text = uploadInfo.group_name;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Writes the upload settings (GlobalInfo.pho_group_set_upload) to their local file,
        /// encrypted like LocalCfgGetter.Save, which GetCfg_Upload reads back.
        /// </summary>
        bool save() => Page_Set_Upload.save(GlobalInfo.pho_group_set_upload);

        /// <summary>
        /// Returns early when already in auto mode so no redundant save runs; the in-memory flag
        /// flips at once and the save runs later in the background.
        /// </summary>
        private void rbUploadAuto_Click(object sender, RoutedEventArgs e)
        {
            if (!GlobalInfo.pho_group_set_upload.sp_upload_manual)
                return;
            GlobalInfo.pho_group_set_upload.sp_upload_manual = false;
            this.do_thread_action(() =>
            {
                save();
            },
            100);
        }

        /// <summary>
        /// Mirror of rbUploadAuto_Click for manual mode, with a delay argument of 50.
        /// </summary>
        private void rbUploadManual_Click(object sender, RoutedEventArgs e)
        {
            if (GlobalInfo.pho_group_set_upload.sp_upload_manual)
                return;
            GlobalInfo.pho_group_set_upload.sp_upload_manual = true;
            this.do_thread_action(() =>
            {
                save();
            },
            50);
        }

        /// <summary>
        /// Clears all upload records and AI contexts but no photo files; the confirmation text
        /// gains an extra clause when any row is still in AigcDoing.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            var tasklist = dg1.ItemsSource as List<PhoContextInfo>;
            if (tasklist == null || tasklist.Count == 0)
            {
                MessageBoxExt.ShowAutoClose(PepeLang.trans("当前没有需要清理的数据！"));
                return;
            }

            var aigc_tip = "";
            if (tasklist.Any(a => a.ginfo != null && a.ginfo.ContextProcessState == ContextProcessState.AigcDoing))
                aigc_tip = PepeLang.trans("（包括正在合成中的任务）");
            if (MessageBoxExt.Show(PepeLang.trans("该操作将清空上传记录") + aigc_tip + "，" + PepeLang.trans("但是不删除任何照片数据，是否继续？"), "", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;
            try
            {
                if (Loop_Upload_Helper.curr_tasklst_upload != null)
                    Loop_Upload_Helper.curr_tasklst_upload.Clear();
                if (Loop_Upload_Helper.curr_tasklst_upload_group != null)
                    Loop_Upload_Helper.curr_tasklst_upload_group.Clear();
                // The emptied group list is saved through a delayed call keyed
                // "UploadDataListChanged" with 200 as the delay argument.
                MsgManager.DelayToDoUtilQuite(200, "UploadDataListChanged", Loop_Upload_Helper.curr_tasklst_upload_group_save);
                GlobalInfo.mergename_global_dict.Clear();
                PlatHelper.save_aigc_task();
                // Asks the "hist-lst" view to run its "reload_hist_data" event so the history list
                // drops the cleared tasks too.
                UI_INST.do_events(new do_event_info
                {
                    do_event = eventtype.event_ext,
                    do_event_delay = 50,
                    do_event_param = new param_info
                    {
                        target_uicode = "hist-lst"
                    },
                    event_ext_name = "reload_hist_data"
                });
                load();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                MessageBoxExt.Show(PepeLang.trans("操作发生了错误，请稍后重试！"));
            }
        }

        private void rbDetail_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            this.do_ui(() =>
            {
                // The detail panel follows the checkbox state; an unset (null) state counts as
                // unchecked and collapses it.
                this.bd_detailmode_show.Visibility = (sender as System.Windows.Controls.CheckBox).IsChecked.GetValueOrDefault() ?
                    System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            }, 50);
        }

        private void RowPreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The row is captured on the preview (tunnelling) press, so it is set before a
            // right-click context menu opens; a non-row DataContext leaves it null.
            if (sender is FrameworkElement)
                this.curr_slt_item = (sender as FrameworkElement).DataContext as PhoContextInfo;
        }

        private void MenuItem_Click_1(object sender, System.Windows.RoutedEventArgs e)
        {
            if (this.curr_slt_item != null)
            {
                try
                {
                    // Shows the group name and task uid of the captured row; a row without
                    // uploadInfo throws and the error is logged.
                    MessageBoxExt.Show(PepeLang.trans("编号：") + curr_slt_item.uploadInfo.group_name + "\r\n" + PepeLang.trans("任务ID：") + curr_slt_item.uploadInfo.group_uid);
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }
        }

        private void btntop_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            set_topmost(sender, true);
        }

        private void btntop_cancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            set_topmost(sender, false);
        }

        /// <summary>
        /// Pins or unpins a group: topmost_time is now when pinning and DateTime.MinValue when
        /// unpinning. The save, history refresh and reload run on a pool thread, and the reload
        /// reselects the same group by uid so it stays in view.
        /// </summary>
        private void set_topmost(object sender, bool topmost)
        {
            try
            {
                var context = (sender as FrameworkElement).DataContext as PhoContextInfo;
                var task = context.uploadInfo;
                if (task == null)
                    return;
                task.topmost = topmost;
                if (topmost)
                    task.topmost_time = DateTime.Now;
                else
                    task.topmost_time = DateTime.MinValue;

                _ = System.Threading.Tasks.Task.Run(() =>
                {
                    PlatHelper.save_aigc_task();
                    UI_INST.do_events(new do_event_info
                    {
                        do_event = eventtype.event_ext,
                        do_event_delay = 50,
                        do_event_param = new param_info
                        {
                            target_uicode = "hist-lst"
                        },
                        event_ext_name = "reload_hist_data"
                    });
                    load(task.group_uid);
                });
            }
            catch (Exception ex)
            {
                Loger.error(ex.Message);
            }
        }

        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
        }

        private void Button_Click_22(object sender, RoutedEventArgs e)
        {
            // The unfinished count uses the shown groups, e.g. 5 rows with 2 done gives 3 in the
            // prompt.
            int totalTaskNotFinish;
            lock (groupno_info_lock)
                totalTaskNotFinish = groupno_info_dict.Count - groupno_info_dict.Count(b => b.Value.count_upload_done == b.Value.count_upload_task);
            if (totalTaskNotFinish == 0)
            {
                MessageBoxExt.ShowAutoClose(PepeLang.trans("当前没有需要重传的数据") + "！");
                return;
            }

            if (MessageBoxExt.Show(PepeLang.trans_fmt("当前有{0}组数据可重传，是否确认重传？",totalTaskNotFinish), "", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;
            // After confirmation ContinueProcess is called on every queued group, finished or not,
            // not only on the counted ones.
            foreach (var pair in Loop_Upload_Helper.curr_tasklst_upload_group)
                pair.Value.ContinueProcess();
            MessageBoxExt.Show(PepeLang.trans("所有失败任务的已重新启动上传") + "！");
        }

        /// <summary>
        /// Calls CancelProcess on every queued group; the list is not reloaded here, and rows
        /// update through their status callbacks.
        /// </summary>
        private void Button_Click_23(object sender, RoutedEventArgs e)
        {
            if (Loop_Upload_Helper.curr_tasklst_upload_group == null || Loop_Upload_Helper.curr_tasklst_upload_group.Count == 0)
            {
                MessageBoxExt.ShowAutoClose(PepeLang.trans("当前没有上传中的任务")+ "！");
                return;
            }
            foreach (var pair in Loop_Upload_Helper.curr_tasklst_upload_group)
                pair.Value.CancelProcess();
            MessageBoxExt.Show(PepeLang.trans("所有进行中的任务已取消") + "！");
        }

        private void TextBlock_Loaded(object sender, RoutedEventArgs e)
        {
            PepeLang.trans(sender as FrameworkElement);
        }

        /// <summary>
        /// Previews the init image of the row, using the file_init path that load set or derived.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown_21(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var context = (sender as FrameworkElement).DataContext as PhoContextInfo;
                var uploadInfo = context.uploadInfo;
                if (uploadInfo == null)
                    return;

                var localPath = uploadInfo.file_init;
                if (!File.Exists(localPath))
                {
                    MessageBoxExt.Show(PepeLang.trans("未发现相关文件") + "！" + localPath, "", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return; //失败的任务，无法重试了
                }
                this.imgshow.Visibility = System.Windows.Visibility.Visible;
                CloseVideoPreview();
                imgshow.Source = UploadDataCache.ToBitmapImg_Static_Upload_Detail(localPath, 1000);
                meshowContainer.Visibility = System.Windows.Visibility.Visible;
                this.tb_show_title.Text = uploadInfo.group_name;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Only offered when some row is in AigcDoing, but it clears the whole
        /// mergename_global_dict; upload queues stay untouched.
        /// </summary>
        private void Button_Click_232(object sender, RoutedEventArgs e)
        {
            var tasklist = dg1.ItemsSource as List<PhoContextInfo>;
            if (tasklist == null || tasklist.Count == 0)
            {
                MessageBoxExt.ShowAutoClose(PepeLang.trans("当前没有需要AI合成中的任务") + "！");
                return;
            }

            var aigc_task=tasklist.Where(a => a.ginfo != null && a.ginfo.ContextProcessState == ContextProcessState.AigcDoing).ToList();
            if (aigc_task == null || aigc_task.Count == 0)
            {
                MessageBoxExt.ShowAutoClose(PepeLang.trans("当前没有需要AI合成中的任务") + "！");
                return;
            }
            if (MessageBoxExt.Show(PepeLang.trans("该操作将清空正在合成中的任务（但是不影响平台数据），是否继续？"), "", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                return;
            try
            {
                GlobalInfo.mergename_global_dict.Clear();
                PlatHelper.save_aigc_task();
                UI_INST.do_events(new do_event_info
                {
                    do_event = eventtype.event_ext,
                    do_event_delay = 50,
                    do_event_param = new param_info
                    {
                        target_uicode = "hist-lst"
                    },
                    event_ext_name = "reload_hist_data"
                });
                load();
                MessageBoxExt.Show(PepeLang.trans("所有进行中的AI任务已取消") + "！");
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                MessageBoxExt.Show(PepeLang.trans("操作发生了错误，请稍后重试！"));
            }
        }

        /// <summary>
        /// Cancels one row's AI task, but only when the row has a context whose state is below
        /// LayoutMergeDone in the enum's order; otherwise it returns without asking.
        /// </summary>
        private void Button_Click_aicancel(object sender, RoutedEventArgs e)
        {
            try
            {
                var context = (sender as FrameworkElement).DataContext as PhoContextInfo;
                if (context.ginfo == null || context.ginfo.ContextProcessState >= ContextProcessState.LayoutMergeDone)
                    return;
                if (MessageBoxExt.Show(PepeLang.trans_fmt("该操作将清空正在合成中的任务（{0}），是否继续？", context.uploadInfo.group_name), "", MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    return;
                try
                {
                    // The entry is removed under the context's formatted merge name, then the task
                    // list is saved and both lists are refreshed.
                    GlobalInfo.mergename_global_dict.Remove(FileNameHelper.GetFmtName("{mergename}", "", context.ginfo));
                    PlatHelper.save_aigc_task();
                    UI_INST.do_events(new do_event_info
                    {
                        do_event = eventtype.event_ext,
                        do_event_delay = 50,
                        do_event_param = new param_info
                        {
                            target_uicode = "hist-lst"
                        },
                        event_ext_name = "reload_hist_data"
                    });
                    load();
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                    MessageBoxExt.Show(PepeLang.trans("操作发生了错误，请稍后重试！"));
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex.Message);
            }
        }

        /// <summary>
        /// Looks for the result video in video\result beside the first upload file's parent folder,
        /// e.g. a file in C:\x\merge gives C:\x\merge\..\video\result\&lt;group&gt;.mp4. If there
        /// is no mp4, a gif of the same name is shown in Explorer; with neither, a message appears.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown_3(object sender, MouseButtonEventArgs e)
        {
            try
            {
                var context = (sender as FrameworkElement).DataContext as PhoContextInfo;
                var uploadInfo = context.uploadInfo;
                if (uploadInfo == null)
                    return;
                if (uploadInfo.UploadBaseFiles == null || uploadInfo.UploadBaseFiles.Count == 0)
                {
                    MessageBoxExt.Show(PepeLang.trans("未发现相关文件") + "！", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return; //失败的任务，无法重试了
                }

                var localPath = uploadInfo.UploadBaseFiles.First().path_local;

                var videopath = new FileInfo(localPath).DirectoryName + "\\..\\video\\result\\" + uploadInfo.group_name + ".mp4";

                if (!File.Exists(videopath))
                {
                    videopath = new FileInfo(localPath).DirectoryName + "\\..\\video\\result\\" + uploadInfo.group_name + ".gif";

                    if (File.Exists(videopath))
                    {
                        // 新开一个explorer
                        System.Diagnostics.ProcessStartInfo start = new System.Diagnostics.ProcessStartInfo("explorer.exe");
                        start.Arguments = "/select,\"" + videopath + "\"";
                        start.UseShellExecute = true;//需要从Windows shell的程序启动
                        // The started Explorer process object is disposed at once; only the window
                        // it opens is needed.
                        using (System.Diagnostics.Process.Start(start))//打开进程,可以打开文件，文件夹,URL
                        {
                        }

                        return;
                    }
                    MessageBoxExt.Show(PepeLang.trans("未发现相关文件") + "！", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                    return; //失败的任务，无法重试了
                }

                CloseVideoPreview();
                // The image overlay is hidden because the video opens in its own window.
                meshowContainer.Visibility = Visibility.Collapsed;
                var owner = Window.GetWindow(this);
                var preview = new TaskVideoPreviewWindow(videopath, uploadInfo.group_name);
                if (owner != null)
                {
                    preview.Owner = owner;
                    // The size follows the owner but is capped at 620x510 and floored at the
                    // window's minimums, e.g. an owner 500 wide gives 460 unless MinWidth is
                    // larger.
                    preview.Width = Math.Max(preview.MinWidth, Math.Min(620, owner.ActualWidth - 40));
                    preview.Height = Math.Max(preview.MinHeight, Math.Min(510, owner.ActualHeight - 60));
                }
                videoPreview = preview;
                // Clears the field only if it still points to this window, so closing an older
                // preview cannot wipe a newer one.
                preview.Closed += (s, _) =>
                {
                    if (ReferenceEquals(videoPreview, preview))
                        videoPreview = null;
                };
                preview.Show();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        private void meshowContainer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            try
            {
                // Hides the image overlay and closes any video window together.
                meshowContainer.Visibility = Visibility.Collapsed; CloseVideoPreview();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// Enters the data-copy mode: after confirmation it takes the init, merge and merge-ai
        /// paths from the group's upload files by their folder segment. It derives the group's root
        /// as the text before "\init\" and builds the video, print and foreground paths from it.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (this.curr_slt_item != null)
            {
                try
                {
                    if (MessageBox.Show(PepeLang.trans("进入该模式后，进行的所有拍照流程将使用本组的原照片、原视频作为素材进行处理。请选择与本组相同的风格、在ar原生录制模式下 开始进入处理，是否确认继续？"), PepeLang.trans("确认提醒"), MessageBoxButton.YesNo) != MessageBoxResult.Yes)
                    {
                        return;
                    }
                    try
                    {
                        var task = this.curr_slt_item.uploadInfo;
                        if (task.UploadBaseFiles == null || task.UploadBaseFiles.Count == 0)
                        {
                            MessageBoxExt.Show(PepeLang.trans("数据缺失，无法进入该模式！"));
                            return; //失败的任务，无法重试了
                        }

                        var lstpath = task.UploadBaseFiles.Select(a => a.path_local).ToList();
                        ManualTaskManager.manual_file_init = lstpath.FirstOrDefault(a => a.Contains("\\init\\"));
                        ManualTaskManager.manual_file_merge = lstpath.FirstOrDefault(a => a.Contains("\\merge\\"));
                        ManualTaskManager.manual_file_merge_ai = lstpath.FirstOrDefault(a => a.Contains("\\merge-ai\\"));
                        {
                            // If no upload file lies in an init folder the path is null, this
                            // throws, and the inner catch shows the error message.
                            var initindex = ManualTaskManager.manual_file_init.IndexOf("\\init\\");
                            var mergename = ManualTaskManager.manual_file_init.Substring(0, initindex);
                            // For a root of C:\r\A001 and group A001 this gives
                            // C:\r\A001\video\init\A001-full-1.mp4.
                            ManualTaskManager.manual_video_init = mergename + "\\video\\init\\" + task.group_name + "-full-1.mp4";
                            ManualTaskManager.manual_video_cut = mergename + "\\video\\cut\\" + task.group_name + "-cut-1.mp4";
                            ManualTaskManager.manual_file_merge_print = mergename + "\\merge-print\\" + task.group_name + ".jpg";
                            ManualTaskManager.manual_file_merge_fore = mergename + "\\merge\\" + task.group_name + "-fore.png";

                            // Mode starts only if the foreground, print, full video, merge-ai,
                            // merge and init files all exist; the cut video path is set but not
                            // checked.
                            bool okcheck = File.Exists(ManualTaskManager.manual_file_merge_fore)
                                && File.Exists(ManualTaskManager.manual_file_merge_print)
                                && File.Exists(ManualTaskManager.manual_video_init)
                                && File.Exists(ManualTaskManager.manual_file_merge_ai)
                                && File.Exists(ManualTaskManager.manual_file_merge)
                                && File.Exists(ManualTaskManager.manual_file_init);
                            if (!okcheck)
                            {
                                MessageBoxExt.Show(PepeLang.trans("文件缺失，无法进入该模式！"));
                                return; //失败的任务，无法重试了
                            }
                        }
                        // manual_mode_going is set only after every check has passed, so a failed
                        // attempt leaves the normal flow in place.
                        ManualTaskManager.manual_mode_going = true;
                        MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Warning, "数据复制模式已启动");

                        MessageBoxExt.Show(PepeLang.trans("数据复制模式已启动"));
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex.Message);
                        MessageBoxExt.Show(PepeLang.trans_fmt("发生了异常：{0}", ex.Message));
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }
        }

        private void MenuItem_Click_2(object sender, RoutedEventArgs e)
        {
            // Leaves data-copy mode by resetting the flag; the stored manual_* paths are left as
            // they are.
            ManualTaskManager.manual_mode_going = false;
            MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Warning, "数据复制模式已关闭");
            MessageBoxExt.Show(PepeLang.trans("数据复制模式拍摄已取消，现在已经恢复到了正常操作流程。请放心使用。"));
        }

        /// <summary>
        /// Builds a progress report from the stored step-watch task: only enabled, visible steps
        /// with TaskType below 15 are listed, each marked executed unless StepDonePct is 0.
        /// </summary>
        private void MenuItem_Click_12(object sender, RoutedEventArgs e)
        {
            if (this.curr_slt_item != null && this.curr_slt_item.uploadInfo != null)
            {
                try
                {
                    var msg = "";
                    var groupno = this.curr_slt_item.uploadInfo.group_name;

                    var failed = false;
                    {
                        //step日志
                        var task = Step_Watch_DataHelper.LoadTaskByMergeName(groupno, out _);
                        if (task != null && task.Steps != null && task.Steps.Any())
                        {
                            // The task counts as failed when any listed step has Result false; the
                            // failure header, however, names every step with Result false,
                            // including unlisted ones.
                            failed
                                = task.Steps.Any(a =>
                                a.TaskType < 15 && a.Enable && !a.TaskHide && a.Result == false);
                            if (failed)
                            {
                                msg =
                                    "注意：该任务已失败（"
                                    + string.Join(",", task.Steps.Where(a => a.Result == false).Select(a => a.StepRemark + a.StepMsg))
                                    + "）！";
                            }
                            msg += "\r\n详细执行进度如下：\r\n";
                            msg += string.Join("\r\n", task.Steps.Where(a => a.TaskType < 15 && a.Enable && !a.TaskHide)
                                    .Select(a => (a.StepDonePct == 0 ? "【未执行】" : "【已执行】") + a.StepRemark));
                        }
                        else
                        {
                            msg = "未查询到相关进度";
                        }
                    }
                    // Task.Run shows the box on a pool thread, so the menu
                    // handler returns at once.
                    Task.Run(new Action(() =>
                    {
                        MessageBoxExt.Show(msg, "", MessageBoxButton.OK, failed ? MessageBoxImage.Error : MessageBoxImage.Information);
                    }));
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }
            else
            {
                MessageBoxExt.Show(PepeLang.trans("未查询到相关进度"));
            }
        }

        private void MenuItem_Click_13(object sender, RoutedEventArgs e)
        {
            // Falls back to the grid selection when no row was captured, and to an empty group
            // name when neither exists.
            var target = curr_slt_item ?? dg1.SelectedItem as PhoContextInfo;
            var groupno = target?.uploadInfo?.group_name ?? "";
            // Paid-style tasks are refused here, before the confirm window opens.
            if (Step_Watch.IsPaidStyleTaskBlockedRetry(groupno))
            {
                MessageBoxExt.Show(PepeLang.trans("该风格为收费项目，不允许重新尝试。"));
                return;
            }
            // On confirmation the group name is published to "try-task-again" subscribers without
            // waiting for them.
            Win_RetryConfirmAlert.ShowForRetryConfirm(groupno, () =>
                MsgManager.PublishMsgToSubscriber_NoWait("try-task-again", groupno));
        }
        #endregion
    }
}
