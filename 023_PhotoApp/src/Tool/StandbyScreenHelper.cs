/*
 * Runs a standby slideshow that cycles through a list of photo paths on a background loop and
 * swaps each new photo in with a randomly ordered but repeating set of transition animations.
 * EnterMode_Init shows the first photo and starts the loop thread once. Each tick, if the shared
 * "stand-by-mode-go" flag is "1", the loop advances the index and alternates two image elements
 * between front and back. standby_screen_refresh rebuilds the path list from history or a folder,
 * sorts it by the lock settings, and merges it with the previous list so playback continues from
 * the photo on screen. The loop, the refresh and the UI callbacks all share the index and list
 * fields, and the most recently constructed helper, held in Inst, is the only one whose loop keeps
 * running.
 */
using PhotoApp.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Windows.UI.Composition;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Hosting;

namespace PhotoApp.Tool
{
    /// <summary>
    /// 待机屏保功能类
    /// </summary>
    public class StandbyScreenHelper : IStandbyScreenHelper
    {
        /// <summary>
        /// Latest constructed helper; a loop thread exits at its next wake-up once this points to a
        /// different instance.
        /// </summary>
        public static IStandbyScreenHelper Inst;
        /// <summary>
        /// Index into play_img_lst of the photo on screen; -1 means nothing has been shown yet or
        /// the list was reset.
        /// </summary>
        private int play_idx_curr = -1;
        private List<string> play_img_lst = new List<string>();

        //定时器间隔
        #region 定时器
        System.Threading.Thread particleTimer = null;
        /// <summary>
        /// Set before the loop thread starts, so later EnterMode_Init calls reuse the one running
        /// thread.
        /// </summary>
        private bool particleTimer_init = false;
        /// <summary>
        /// 定时器间隔单位 秒
        /// </summary>
        private int ui_DispatcherTimer_interval = 5;
        #endregion

        /// <summary>
        /// Keeps the given list object itself as the playlist and registers this helper as Inst,
        /// which makes any older helper's loop stop after its current sleep.
        /// </summary>
        public StandbyScreenHelper(List<string> p_imglst, int intervalSec)
        {
            play_idx_curr = -1;
            play_img_lst = p_imglst;
            ui_DispatcherTimer_interval = intervalSec;

            Inst = this;
        }

        /// <summary>
        /// Shows the first photo only when there are paths and the index is -1, then starts the
        /// tick loop if none is running for this instance.
        /// </summary>
        public void EnterMode_Init()
        {
            try
            {
                if (play_img_lst.Any() && play_idx_curr == -1)
                {
                    play_idx_curr = 0;

                    // Routes the first path to the element "pho_bg_epho_show_curr", so the front
                    // element before any swap is the "curr" one.
                    MainWindow.winmain.EVENT_img_path_changed_uwp(new System.do_event_info
                    {
                        do_event_param = new System.param_info()
                        {
                            target_uicode = "pho_bg_epho_show_curr",
                            val_img_path = play_img_lst[play_idx_curr]
                        }
                    });

                    // True means the "curr" element holds the photo on screen, so the first swap
                    // loads the new photo into the "next" element.
                    curr_show_isinitcurr = true;
                }
                // Guards against starting a second loop thread on re-entry; the thread stops only
                // when a newer helper replaces this one, and it keeps running while standby is
                // off, only skipping ticks.
                if (particleTimer_init) return;
                particleTimer_init = true;

                particleTimer = new System.Threading.Thread(() =>
                {
                    while (true)
                    {
                        // Sleeps before checking anything, so the first change happens one full
                        // interval after start; an interval of 5 gives a 5000 ms wait.
                        Thread.Sleep(ui_DispatcherTimer_interval * 1000);
                        // Checked after each sleep, so a replaced helper may still sleep once more
                        // before the loop ends.
                        if (!ReferenceEquals(Inst, this)) break;

                        try
                        {
                            // Ticks are skipped, not stopped, while the mode flag is missing or
                            // not "1"; the index stays where it was.
                            if (!GlobalInfo.key_val_dict.ContainsKey("stand-by-mode-go")
                                || GlobalInfo.key_val_dict["stand-by-mode-go"] != "1") continue;

                            Change_To_Next_Img();
                        }
                        catch (Exception exx)
                        {
                            // Errors from one tick are logged and the loop keeps running.
                            System.Loger.error(exx);
                        }
                        finally
                        {
                        }
                    }
                });
                // A background thread does not keep the process alive at shutdown.
                particleTimer.IsBackground = true;
                particleTimer.Start();
            }
            catch (Exception ex)
            {
                System.Loger.error(ex);
            }
        }

        /// <summary>
        /// Flipped after each completed swap inside the UI callback; it stays unchanged when either
        /// image element is missing.
        /// </summary>
        bool curr_show_isinitcurr = true;

        /// <summary>
        /// Advances to the next photo and posts the UI work, with three cases: an empty list hides
        /// the standby layers, a single photo only makes them visible, and two or more swap photos
        /// with an animation.
        /// </summary>
        private void Change_To_Next_Img()
        {
            try
            {
                // With no photos the background colour, background image and photo page are
                // collapsed, and the index is left as it was.
                if (play_img_lst == null || play_img_lst.Count == 0)
                {
                    //隐藏背景图片 和 标题写真艺术
                    StaticTool.begin_do_ui_notinqueue(UI_INST_Uwp.curr_win_uwp.gridContainer, async () =>
                    {
                        try
                        {
                            FrameworkElement fe_bg_cr = UI_INST_Uwp.uielement_uiitem_uicode_fe["standby-bg-color"]
                                .FirstOrDefault();

                            FrameworkElement fe_bg_img = UI_INST_Uwp.uielement_uiitem_uicode_fe["standby-bg-img"]
                                .FirstOrDefault();

                            FrameworkElement pageepho = UI_INST_Uwp.uielement_uiitem_uicode_fe["page_epho_show"]
                                .FirstOrDefault();

                            //先取消显示背景黑色
                            if (fe_bg_cr != null) fe_bg_cr.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                            if (fe_bg_img != null) fe_bg_img.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                            if (pageepho != null) pageepho.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                        }
                        catch (Exception ex) { System.Loger.error(ex); }
                    });

                    return;
                }

                // One photo stays on screen as it is, so only the layers' visibility is set and no
                // animation runs.
                if (this.play_img_lst.Count == 1)
                {
                    StaticTool.begin_do_ui_notinqueue(UI_INST_Uwp.curr_win_uwp.gridContainer, async () =>
                    {
                        try
                        {
                            FrameworkElement fe_bg_cr = UI_INST_Uwp.uielement_uiitem_uicode_fe["standby-bg-color"]
                                .FirstOrDefault();

                            FrameworkElement fe_bg_img = UI_INST_Uwp.uielement_uiitem_uicode_fe["standby-bg-img"]
                                .FirstOrDefault();

                            FrameworkElement pageepho = UI_INST_Uwp.uielement_uiitem_uicode_fe["page_epho_show"]
                                .FirstOrDefault();

                            if (fe_bg_cr != null) fe_bg_cr.Visibility = Windows.UI.Xaml.Visibility.Visible;
                            if (fe_bg_img != null) fe_bg_img.Visibility = Windows.UI.Xaml.Visibility.Visible;
                            if (pageepho != null) pageepho.Visibility = Windows.UI.Xaml.Visibility.Visible;

                        }
                        catch (Exception ex) { System.Loger.error(ex); }
                    });
                    return;//如果只有一张图片就不必切换
                }

                // Wraps to the start; with 3 photos and index 2 the index becomes 3, which is past
                // the last index 2, so it resets to 0.
                play_idx_curr += 1;
                if (play_idx_curr > play_img_lst.Count - 1)
                {
                    play_idx_curr = 0;
                }
                int idx_curr = play_idx_curr - 1;
                if (idx_curr < 0) idx_curr = play_img_lst.Count - 1;

                string img_curr = play_img_lst[idx_curr];
                // The path is read here on the loop thread, so the UI callback shows the photo
                // chosen on this tick even if the list changes before it runs.
                string img_new = play_img_lst[play_idx_curr];

                StaticTool.begin_do_ui_notinqueue(UI_INST_Uwp.curr_win_uwp.gridContainer, () =>
                {
                    try
                    {
                        try
                        {
                            FrameworkElement fe_bg_cr = UI_INST_Uwp.uielement_uiitem_uicode_fe["standby-bg-color"]
                                .FirstOrDefault();

                            FrameworkElement fe_bg_img = UI_INST_Uwp.uielement_uiitem_uicode_fe["standby-bg-img"]
                                .FirstOrDefault();

                            FrameworkElement pageepho = UI_INST_Uwp.uielement_uiitem_uicode_fe["page_epho_show"]
                                .FirstOrDefault();

                            // The layers are made visible on every swap, which undoes an earlier
                            // collapse from an empty list or a refresh.
                            if (fe_bg_cr != null) fe_bg_cr.Visibility = Windows.UI.Xaml.Visibility.Visible;
                            if (fe_bg_img != null) fe_bg_img.Visibility = Windows.UI.Xaml.Visibility.Visible;
                            if (pageepho != null) pageepho.Visibility = Windows.UI.Xaml.Visibility.Visible;

                            FrameworkElement pho_bg_epho_show_curr = UI_INST_Uwp.uielement_uiitem_uicode_fe["pho_bg_epho_show_curr"]
                                .FirstOrDefault();

                            FrameworkElement pho_bg_epho_show_next = UI_INST_Uwp.uielement_uiitem_uicode_fe["pho_bg_epho_show_next"]
                                .FirstOrDefault();

                            // Both elements are needed to alternate; if one is missing, nothing
                            // swaps and the toggle is not flipped.
                            if (pho_bg_epho_show_curr == null || pho_bg_epho_show_next == null) return;

                            if (curr_show_isinitcurr)
                            {
                                // The element receiving the new photo is raised above the one
                                // currently shown, so the transition reveals it on top.
                                Canvas.SetZIndex(pho_bg_epho_show_curr, 1);
                                Canvas.SetZIndex(pho_bg_epho_show_next, 2);

                                UI_INST_Uwp.ToBitmapImg_Static_uwp(pho_bg_epho_show_next as Image, img_new, 500, false);

                                // The first argument is the element leaving and the second is the
                                // one entering with img_new.
                                Do_Animation(pho_bg_epho_show_curr, pho_bg_epho_show_next);
                            }
                            else
                            {
                                // Mirror of the branch above: the "curr" element now receives the
                                // new photo and is raised over "next".
                                Canvas.SetZIndex(pho_bg_epho_show_curr, 2);
                                Canvas.SetZIndex(pho_bg_epho_show_next, 1);

                                UI_INST_Uwp.ToBitmapImg_Static_uwp(pho_bg_epho_show_curr as Image, img_new, 500, false);

                                Do_Animation(pho_bg_epho_show_next, pho_bg_epho_show_curr);
                            }

                            // After the swap the roles reverse: true, curr visible, becomes false,
                            // next visible, and the next call loads into the other element.
                            curr_show_isinitcurr = !curr_show_isinitcurr;
                        }
                        catch (Exception) { }
                    }
                    finally
                    {
                    }

                });
            }
            catch (Exception ex)
            {
                System.Loger.error(ex);
            }
        }

        /// <summary>
        /// Transition routines, filled and shuffled once per helper on the first animation and then
        /// reused in that fixed order.
        /// </summary>
        List<Action<Compositor, FrameworkElement, FrameworkElement, bool>> act_lst = new List<Action<Compositor, FrameworkElement, FrameworkElement, bool>>();
        /// <summary>
        /// Starts at -1 so the first increment selects entry 0.
        /// </summary>
        int ani_type = -1;
        /// <summary>
        /// Plays the next transition in the shuffled list, passing the compositor taken from the
        /// incoming element's visual along with both elements.
        /// </summary>
        private void Do_Animation(FrameworkElement img_curr, FrameworkElement img_next)
        {
            try
            {
                Visual _visual;
                _visual = ElementCompositionPreview.GetElementVisual(img_next);
                var c1 = _visual.Compositor;

                if (act_lst.Count == 0)
                {
                    act_lst.Add(EPhoAnimation.ChangeNext_Opacity_Base);
                    act_lst.Add(EPhoAnimation.ChangeNext_SlideNew_From_Top);
                    act_lst.Add(EPhoAnimation.ChangeNext_SlideNew_From_Right);
                    act_lst.Add(EPhoAnimation.ChangeNext_Opacity_Grandient_From_Top);
                    act_lst.Add(EPhoAnimation.ChangeNext_Opacity_Grandient_From_Right);
                    act_lst.Add(EPhoAnimation.ChangeNext_SlideOld_To_Top);
                    act_lst.Add(EPhoAnimation.ChangeNext_SlideOld_To_Right);
                    act_lst.Add(EPhoAnimation.ChangeNext_Dispear_Then_Apear_Opacity);
                    act_lst.Add(EPhoAnimation.ChangeNext_From_Center_To_CircleSide_Opacity_Grandient);
                    act_lst.Add(EPhoAnimation.ChangeNext_From_Center_To_LeftRight_Opacity_Liner);
                    act_lst.Add(EPhoAnimation.ChangeNext_3DFlip);

                    Random rdm_animation = new Random();
                    // Shuffles by a random sort key, so every helper gets its own order of the 11
                    // routines, repeated for as long as it runs.
                    act_lst = act_lst.OrderBy(a => rdm_animation.Next()).ToList();
                }

                ani_type++;
                // Round robin over the list; with 11 entries, index 10 becomes 11, which is past
                // 10, so it resets to 0.
                if (ani_type > act_lst.Count - 1) ani_type = 0;

                // The final flag is always passed as true here.
                act_lst[ani_type](c1, img_curr, img_next, true);
            }
            catch (Exception ex)
            {
                System.Loger.error(ex);
            }
        }

        /// <summary>
        /// Reads the first run of digits in a file name for numbered ordering; "IMG_0042.jpg" gives
        /// "0042", and "p2_10.jpg" gives "2", not "10".
        /// </summary>
        private int get_num(string name)
        {
            var m = System.Text.RegularExpressions.Regex.Match(name, @"[\d]+");
            if (m == null) return 0;
            return StaticTool.ValInt(m.Value);
        }

        /// <summary>
        /// Playlist from the last successful refresh, kept so the next refresh can tell new photos
        /// and new top-most marks from ones already seen.
        /// </summary>
        private List<HstInfo> curr_lst_source = null;
        /// <summary>
        /// 刷新待机屏保图片
        /// 刷新图片  刷新source列表
        /// </summary>
        public void standby_screen_refresh()
        {
            try
            {
                // Rebuilds the playlist from the source chosen in the lock settings, sorts it,
                // merges it with the previous list and sets "exists_playdata" to "1" or "0".
                List<HstInfo> lst_src_view = DataGetter_Uwp.get_hist_data(System.GlobalInfo.plat_is_screen_hor);

                 List<HstInfo> lst_src_standby = new List<HstInfo>();

                // The lock config supplies the source type, folder, order type and the
                // top-most-first and new-first flags used below.
                AppLockInfo lockinfo = LocalCfgGetter.GetCfg_Lock(GlobalInfo.file_localset_lock);
                int standby_pho_from_type = lockinfo.standby_pho_from_type;

                //0无照片(显示默认图片)
                //1历史照片
                //2精选照片
                //3自选文件夹
                //4监听文件变
                if (standby_pho_from_type == 0)
                {
                    // Source 0 only marks that there is nothing to play; play_img_lst and
                    // curr_lst_source keep their previous contents.
                    System.GlobalInfo.key_val_dict["exists_playdata"] = "0";
                    return;
                }

                if (standby_pho_from_type == 1 || standby_pho_from_type == 2)
                {
                    // Keeps only history entries whose merged image file exists and is not empty;
                    // type 2 further keeps only top-most ones.
                    List<HstInfo> lst_src_hist = lst_src_view
                        .Where(a => File.Exists(a.ImgPathMerge) && new FileInfo(a.ImgPathMerge).Length > 0).ToList();

                    if (standby_pho_from_type == 1)
                    {
                        lst_src_standby = lst_src_hist.ToList();
                    }
                    else if (standby_pho_from_type == 2)
                    {
                        lst_src_standby = lst_src_hist.Where(a => a.TopMost).ToList();
                    }
                }
                else if (standby_pho_from_type == 3 || standby_pho_from_type == 4)
                {
                    var watchtype = SearchOption.AllDirectories;
                    // Type 3 reads only the folder itself and type 4 also reads subfolders.
                    if (standby_pho_from_type == 3) watchtype = SearchOption.TopDirectoryOnly;
                    string standby_dir_watch = lockinfo.standby_dir_watch;
                    // Only .jpg and .png names, in any letter case, are kept, and each path
                    // becomes an entry with only ImgPathMerge set.
                    lst_src_standby = Directory.GetFiles(standby_dir_watch, "*.*", watchtype)
                        .Where(file => file.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase)
                        || file.EndsWith(".png", StringComparison.OrdinalIgnoreCase)).ToList()
                        .Select(a => new HstInfo() { ImgPathMerge = a }).ToList();
                }

                //--是否优先----------------------------------------

                bool standby_first_topmost = lockinfo.standby_first_topmost;
                int standby_pho_order_type = lockinfo.standby_pho_order_type;

                //3按照文件名正序(从小到大，0-999排序)
                //4按照文件名倒序(从大到小，999-000排序)
                //5序号方式按文件名正序
                //6序号方式按文件名倒序
                //1按照时间正序（旧-新，2000-2024）
                //2按照时间倒序（新-旧，2024-2000）
                //7新照片随机播放
                if (standby_pho_order_type == 3)
                {
                    // With top-most first, key 1 places top-most entries before the rest, and the
                    // path order applies within each group.
                    if (!standby_first_topmost) lst_src_standby = lst_src_standby.OrderBy(a => a.ImgPathMerge).ToList();
                    else lst_src_standby = lst_src_standby.OrderBy(a => a.TopMost ? 1 : 2).ThenBy(a => a.ImgPathMerge).ToList();
                }
                else if (standby_pho_order_type == 4)
                {
                    if (!standby_first_topmost) lst_src_standby = lst_src_standby.OrderByDescending(a => a.ImgPathMerge).ToList();
                    else lst_src_standby = lst_src_standby.OrderBy(a => a.TopMost ? 1 : 2).ThenByDescending(a => a.ImgPathMerge).ToList();
                }
                else if (standby_pho_order_type == 5)
                {
                    // Groups by folder, then by the number in the file name; the name is the text
                    // after the last backslash, so "photos\IMG_12.jpg" sorts as 12.
                    if (!standby_first_topmost) lst_src_standby = lst_src_standby.OrderBy(a => new FileInfo(a.ImgPathMerge).DirectoryName)
                            .ThenBy(a => get_num(a.ImgPathMerge.Split('\\').Last())).ToList();
                    else lst_src_standby = lst_src_standby.OrderBy(a => a.TopMost ? 1 : 2).ThenBy(a => new FileInfo(a.ImgPathMerge).DirectoryName)
                            .ThenBy(a => get_num(a.ImgPathMerge.Split('\\').Last())).ToList();
                }
                else if (standby_pho_order_type == 6)
                {
                    if (!standby_first_topmost) lst_src_standby = lst_src_standby.OrderBy(a => new FileInfo(a.ImgPathMerge).DirectoryName)
                            .ThenByDescending(a => get_num(a.ImgPathMerge.Split('\\').Last())).ToList();
                    else lst_src_standby = lst_src_standby.OrderBy(a => a.TopMost ? 1 : 2).ThenBy(a => new FileInfo(a.ImgPathMerge).DirectoryName)
                            .ThenByDescending(a => get_num(a.ImgPathMerge.Split('\\').Last())).ToList();
                }
                else if (standby_pho_order_type == 1)
                {
                    if (!standby_first_topmost) lst_src_standby = lst_src_standby.OrderBy(a => new FileInfo(a.ImgPathMerge).CreationTime).ToList();
                    else lst_src_standby = lst_src_standby.OrderBy(a => a.TopMost ? 1 : 2).ThenBy(a => new FileInfo(a.ImgPathMerge).CreationTime).ToList();
                }
                else if (standby_pho_order_type == 2)
                {
                    if (!standby_first_topmost) lst_src_standby = lst_src_standby.OrderByDescending(a => new FileInfo(a.ImgPathMerge).CreationTime).ToList();
                    else lst_src_standby = lst_src_standby.OrderBy(a => a.TopMost ? 1 : 2).ThenByDescending(a => new FileInfo(a.ImgPathMerge).CreationTime).ToList();
                }
                else if (standby_pho_order_type == 7)
                {
                    // Random order ignores the top-most-first flag; any order type not handled
                    // here leaves the source order as it is.
                    Random rd = new Random();
                    lst_src_standby = lst_src_standby.OrderBy(a => rd.Next()).ToList();
                }

                string select_path = "";
                // Remembers the photo on screen so the position can be found again in the rebuilt
                // list.
                if (play_idx_curr > -1 && play_idx_curr < play_img_lst.Count) select_path = play_img_lst[play_idx_curr];

                // An empty result clears both lists and resets the index to -1, so EnterMode_Init
                // will show the first photo again once data returns.
                if (lst_src_standby == null || lst_src_standby.Count == 0)
                {
                    curr_lst_source = new List<HstInfo>();
                    play_img_lst = new List<string>();
                    play_idx_curr = -1;

                    System.GlobalInfo.key_val_dict["exists_playdata"] = "0";

                    //隐藏背景图片 和 标题写真艺术
                    StaticTool.begin_do_ui_notinqueue(UI_INST_Uwp.curr_win_uwp.gridContainer, async () =>
                    {
                        try
                        {
                            FrameworkElement pageepho = UI_INST_Uwp.uielement_uiitem_uicode_fe["page_epho_show"]
                                .FirstOrDefault();

                            // Only the photo page is collapsed here; the background layers keep
                            // their current visibility.
                            if (pageepho != null) pageepho.Visibility = Windows.UI.Xaml.Visibility.Collapsed;
                        }
                        catch (Exception ex) { System.Loger.error(ex); }
                    });

                    return;
                }

                Dictionary<string, HstInfo> dict_old = new Dictionary<string, HstInfo>();
                Dictionary<string, HstInfo> dict_new = new Dictionary<string, HstInfo>();
                // Both maps are keyed by path, so duplicate paths collapse into one entry and the
                // later item's data wins.
                if (curr_lst_source != null) foreach (var a in curr_lst_source) dict_old[a.ImgPathMerge] = a;
                foreach (var a in lst_src_standby) dict_new[a.ImgPathMerge] = a;

                List<HstInfo> add_front = new List<HstInfo>();
                List<HstInfo> add_end = new List<HstInfo>();
                List<string> key_list = dict_new.Keys.ToList();
                // Iterates a copied key list because entries are removed from dict_new inside the
                // loop.
                foreach (string key in key_list)
                {
                    if (!dict_old.ContainsKey(key))
                    {
                        // On the first refresh dict_old is empty, so with new-first on, every
                        // entry moves to add_front and dict_new ends up empty.
                        if (lockinfo.standby_first_new)
                        {
                            add_front.Add(dict_new[key]);
                            dict_new.Remove(key);
                        }
                    }
                    else
                    {
                        // Matches an entry that became top-most since the last refresh, or was
                        // marked top-most again with a later TopMostTime.
                        if (dict_new[key].TopMost && !dict_old[key].TopMost
                            || dict_new[key].TopMost && dict_old[key].TopMost && dict_new[key].TopMostTime > dict_old[key].TopMostTime)
                        {
                            if (lockinfo.standby_first_topmost)
                            {
                                add_end.Add(dict_new[key]);
                                dict_new.Remove(key);
                            }
                        }
                    }
                }

                List<string> sortlist = dict_new.Keys.ToList();
                // Position of the current photo among the entries left in dict_new; -1 if it is
                // gone or was moved into add_front or add_end.
                play_idx_curr = sortlist.IndexOf(select_path);
                // Promoted entries go right after the current photo; with [A,B,C] and B showing,
                // the index is 1 and insertion starts at 2.
                int cint = play_idx_curr + 1;

                List<HstInfo> new_merge = dict_new.Values.ToList();

                if (add_front.Any()) new_merge.InsertRange(cint, add_front);
                // Inserting add_end at the same point puts it before add_front: with add_front [N]
                // and add_end [T], [A,B,C] becomes [A,B,T,N,C], and the next tick shows T.
                if (add_end.Any()) new_merge.InsertRange(cint, add_end);

                curr_lst_source = new_merge;

                play_img_lst = curr_lst_source.Select(a => a.ImgPathMerge).ToList();
                // Set only after the new list is in place, so "1" always comes with a non-empty
                // play_img_lst.
                System.GlobalInfo.key_val_dict["exists_playdata"] = "1";
            }
            catch (Exception ex)
            {
                System.GlobalInfo.key_val_dict["exists_playdata"] = "0";//刷新出现异常就认为不存在
                System.Loger.error(ex);
            }
        }
    }
}
