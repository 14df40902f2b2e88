/*
 * Drives a standby-screen slideshow of image paths: standby_screen_refresh builds the play list,
 * EnterMode_Init shows the first image and starts a timer thread, and Change_To_Next_Img advances
 * through the list. The play list is chosen by a lock config file: history records, only top-most
 * history records, or jpg/png files from a watched directory. It is then sorted by a configured
 * order. Refresh merges the new list with the previous one so playback continues from the image on
 * screen. The play list and current index are read and written both by the timer thread and by
 * whoever calls refresh. GlobalInfo.key_val_dict["exists_playdata"] reports whether there is
 * anything to play.
 */
using PhotoApp.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Effects;

namespace PhotoApp.Tool
{
    public class StandbyScreenHelper_Web : IStandbyScreenHelper
    {
        /// <summary>
        /// Index into play_img_lst of the image on screen; -1 means nothing is shown yet.
        /// Change_To_Next_Img increments it before use, so -1 leads to index 0.
        /// </summary>
        int play_idx_curr = -1;
        List<string> play_img_lst = new List<string>();

        /// <summary>
        /// Registers itself as StandbyScreenHelper.Inst; the timer thread of any older instance
        /// sees the change and stops.
        /// </summary>
        public StandbyScreenHelper_Web(List<string> p_imglst,int intervalSec)
        {
            play_idx_curr = -1;
            play_img_lst = p_imglst;
            this.ui_DispatcherTimer_interval = intervalSec;
            StandbyScreenHelper.Inst = this;
        }
        Thread particleTimer = null;
        bool particleTimer_init = false;
        int ui_DispatcherTimer_interval = 5;
        int ani_type = -1;
        /// <summary>
        /// The first image is shown only while the index is still -1. The timer thread is started
        /// only once per instance, guarded by particleTimer_init.
        /// </summary>
        public void EnterMode_Init()
        {
            try
            {
                //初始化 图片。
                if (play_img_lst.Any() && play_idx_curr == -1)
                {
                    // Shows the first entry directly through the main window's image-changed
                    // handler, aimed at the "pho_bg_epho_show_curr" element.
                    play_idx_curr = 0;
                    do_event_info do_info = new do_event_info();
                    do_info.do_event_param = new param_info();
                    do_info.do_event_param.target_uicode = "pho_bg_epho_show_curr";
                    do_info.do_event_param.val_img_path = play_img_lst[play_idx_curr];
                    MainWindow.winmain.EVENT_img_path_changed_uwp(do_info, null);
                }
                //初始化动画计时器。
                if (!particleTimer_init)
                {
                    particleTimer_init=true;
                    particleTimer= new Thread(new ThreadStart(() => {
                        while (true)
                        {

                            // The interval is re-read on every loop. With the constructor's
                            // intervalSec of 5, a switch happens every 5000 ms.
                            Thread.Sleep(this.ui_DispatcherTimer_interval * 1000);
                            // Ends the loop once another helper has replaced this one as
                            // StandbyScreenHelper.Inst.
                            if (!ReferenceEquals(StandbyScreenHelper.Inst, this)) break;
                            try
                            {
                                this.Change_To_Next_Img();
                            }
                            catch (Exception ex4)
                            {
                                Loger.error(ex4);
                            }
                        }

                    }));
                    // A background thread does not keep the process alive on exit.
                    particleTimer.IsBackground = true;
                    particleTimer.Start();
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        private void Change_To_Next_Img()
        {
            try
            {
                // With zero or one image there is nothing to rotate, so the history window is
                // hidden instead. The window is skipped while WinWebHist.webview2 is null.
                if (play_img_lst == null || play_img_lst.Count <= 1)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() => {
                        if (WinWebHist.webview2 == null) return;
                        WinWebHist.winhist.WindowState = WindowState.Normal;
                        WinWebHist.winhist.Hide();
                    }));
                    return;
                }
                // Wraps around. With 3 images, the index goes 0, 1, 2, 0.
                play_idx_curr++;
                if (play_idx_curr > play_img_lst.Count - 1)
                {
                    play_idx_curr = 0;
                }
                string img_new = play_img_lst[play_idx_curr];

                // Hands the path over through the shared dictionary and then raises the
                // "standby-screen-show-next-img" message. The receiver is expected to read the key
                // from that dictionary.
                StaticTool.begin_do_ui_notinqueue(UI_INST_Uwp.curr_win_uwp.gridContainer, async () => {

                    try
                    {
                        GlobalInfo.key_val_dict["standby-screen-next-img"] = img_new;
                        MsgManager.PublishMsgToSubscriber_NoWait("standby-screen-show-next-img");
                    }
                    catch (Exception)
                    {
                    }
                });
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }
        List<HstInfo> curr_lst_source = null;
        /// <summary>
        /// Rebuilds the play list from the configured source and order. It keeps the current
        /// image's position and places new or newly top-most images right after it.
        /// </summary>
        public void standby_screen_refresh()
        {
            try
            {
                List<HstInfo> lst = DataGetter_Uwp.get_hist_data(GlobalInfo.plat_is_screen_hor);
                List<HstInfo> lst_new = new List<HstInfo>();

                var localcfg_lock = LocalCfgGetter.GetCfg_Lock(GlobalInfo.file_localset_lock);
                //获取播放来源。
                //0:不播放；1:历史记录；2:诊断控制台图片；3:上传目录图片
                int source_type = localcfg_lock.standby_pho_from_type;
                // Source 0 turns playback off. It returns before the history window is created and
                // leaves the old play list in place.
                if (source_type == 0)
                {
                    GlobalInfo.key_val_dict["exists_playdata"] = "0";
                    return;
                }
                else if (source_type == 1 || source_type == 2)
                {
                    // Keeps only history entries whose merged image exists and is non-empty.
                    var lst_2 = lst.Where(a => File.Exists(a.ImgPathMerge) && new System.IO.FileInfo(a.ImgPathMerge).Length > 0).ToList();
                    if (source_type == 1)
                    {
                        lst_new = lst_2.ToList();
                    }
                    else if (source_type == 2)
                    {
                        // Source 2 keeps only top-most entries. Any source value other than 0 to 4
                        // leaves lst_new empty, and the empty-list branch below handles it.
                        lst_new = lst_2.Where(a => a.TopMost == true)?.ToList();
                    }
                }
                else if (source_type == 3 || source_type == 4)
                {
                    //上传目录图片。
                    SearchOption searchopt = SearchOption.AllDirectories;
                    // Source 3 scans only the top directory, and source 4 scans subfolders too.
                    // Only .jpg and .png files, in any letter case, are kept.
                    if (source_type == 3) searchopt = SearchOption.TopDirectoryOnly;
                    string media_dir = localcfg_lock.standby_dir_watch;
                    lst_new = Directory.GetFiles(media_dir, "*.*", searchopt).ToList().Where(file => file.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) || file.EndsWith(".png", StringComparison.OrdinalIgnoreCase)).Select(a => new HstInfo { ImgPathMerge = a }).ToList();
                }

                //获取播放排序类型。
                bool standby_first_topmost = localcfg_lock.standby_first_topmost;
                int pho_order_type = localcfg_lock.standby_pho_order_type;
                // Orders 1 and 2 sort by creation time, 3 and 4 by full path, and 5 and 6 by
                // folder and then by the number in the file name (ascending or descending). With
                // standby_first_topmost set, top-most items come first. Order 7 shuffles and
                // ignores top-most. Any other order keeps the source order.
                if (pho_order_type == 3)
                {
                    if (standby_first_topmost == false) lst_new = lst_new.OrderBy(a => a.ImgPathMerge).ToList();
                    else lst_new = lst_new.OrderBy(a => a.TopMost ? 1 : 2).ThenBy(a => a.ImgPathMerge).ToList();
                }
                else if (pho_order_type == 4)
                {
                    if (standby_first_topmost == false) lst_new = lst_new.OrderByDescending(a => a.ImgPathMerge).ToList();
                    //再排是否是顶置。
                    else lst_new = lst_new.OrderBy(a => a.TopMost ? 1 : 2).ThenByDescending(a => a.ImgPathMerge).ToList();
                }
                else if (pho_order_type == 5)
                {
                    // A folder holding "img2.jpg" and "img10.jpg" plays img2 before img10, because
                    // get_num compares 2 with 10 instead of comparing the text.
                    if (standby_first_topmost == false) lst_new = lst_new.OrderBy(a => new System.IO.FileInfo(a.ImgPathMerge).DirectoryName).ThenBy(a => get_num(a.ImgPathMerge.Split('\\').Last())).ToList();
                    //再排是否是顶置。
                    else lst_new = lst_new.OrderBy(a => a.TopMost ? 1 : 2).ThenBy(a => new System.IO.FileInfo(a.ImgPathMerge).DirectoryName).ThenBy(a => get_num(a.ImgPathMerge.Split('\\').Last())).ToList();
                }
                else if (pho_order_type == 6)
                {
                    if (standby_first_topmost == false) lst_new = lst_new.OrderBy(a => new System.IO.FileInfo(a.ImgPathMerge).DirectoryName).ThenByDescending(a => get_num(a.ImgPathMerge.Split('\\').Last())).ToList();
                    //再排是否是顶置。
                    else lst_new = lst_new.OrderBy(a => a.TopMost ? 1 : 2).ThenBy(a => new System.IO.FileInfo(a.ImgPathMerge).DirectoryName).ThenByDescending(a => get_num(a.ImgPathMerge.Split('\\').Last())).ToList();
                }
                else if (pho_order_type == 1)
                {
                    if (standby_first_topmost == false) lst_new = lst_new.OrderBy(a => new FileInfo(a.ImgPathMerge).CreationTime).ToList();
                    else lst_new = lst_new.OrderBy(a => a.TopMost?1:2).ThenBy(a => new FileInfo(a.ImgPathMerge).CreationTime).ToList();
                }
                else if (pho_order_type == 2)
                {
                    if (standby_first_topmost == false) lst_new = lst_new.OrderByDescending(a => new FileInfo(a.ImgPathMerge).CreationTime).ToList();
                    else lst_new = lst_new.OrderBy(a => a.TopMost ? 1 : 2).ThenByDescending(a => new FileInfo(a.ImgPathMerge).CreationTime).ToList();
                }
                else if (pho_order_type == 7)
                {
                    //随机排序
                    Random rnd = new Random();
                    lst_new = lst_new.OrderBy(a => rnd.Next()).ToList();
                }
                // Creates the history window on the UI thread if none exists, seeded with the
                // first image or "" when the list is empty.
                if (WinWebHist.winhist == null)
                {
                    string imgfirst = "";
                    if (lst_new != null && lst_new.Any()) imgfirst = lst_new.First().ImgPathMerge;
                    Application.Current.Dispatcher.Invoke(new Action(() => {
                        var ckWindow = new WinWebHist(imgfirst);
                        ckWindow.Show();
                    }));
                }

                string last_dataone = "";
                // Remembers the path on screen so that playback can resume from it after the
                // merge.
                if (play_idx_curr > -1 && play_idx_curr < play_img_lst.Count) last_dataone = play_img_lst[play_idx_curr];
                //进行原始数据 x的排列，使得播放效果符合原始排序。
                //为空，则置空，退出。
                if (lst_new == null || lst_new.Count == 0)
                {
                    // Clears all play state. The next tick will then hide the window, since the
                    // list has no more than one image.
                    curr_lst_source = new List<HstInfo>();
                    play_img_lst = new List<string>();
                    play_idx_curr = -1;
                    GlobalInfo.key_val_dict["exists_playdata"] = "0";
                    Application.Current.Dispatcher.Invoke(new Action(() => {
                        if (WinWebHist.webview2 == null) return;
                        WinWebHist.winhist.Hide();
                    }));
                    return;
                }


                // Keyed by path. A duplicate path keeps a single entry, which holds the last
                // record seen.
                Dictionary<string, HstInfo> dic_old = new Dictionary<string, HstInfo>();
                Dictionary<string, HstInfo> dic_new = new Dictionary<string, HstInfo>();

                if (curr_lst_source != null)
                {
                    foreach (HstInfo hist in curr_lst_source)
                    {
                        dic_old[hist.ImgPathMerge] = hist;
                    }
                }

                foreach (HstInfo hist in lst_new)
                {
                    dic_new[hist.ImgPathMerge] = hist;
                }

                List<HstInfo> lst_toinsert = new List<HstInfo>();
                List<HstInfo> lst_updated = new List<HstInfo>();

                var lstkeys = dic_new.Keys.ToList();
                foreach (var key in lstkeys)
                {
                    // A path not in the previous list counts as new; on the first refresh every
                    // path counts as new. If standby_first_new is set, it is pulled out so it can
                    // be inserted after the current image.
                    if (!dic_old.ContainsKey(key))
                    {
                        if (localcfg_lock.standby_first_new == true)
                        {
                            lst_toinsert.Add(dic_new[key]);
                            dic_new.Remove(key);
                        }
                        continue;
                    }
                    //判断，更新topmost。
                    if ((dic_new[key].TopMost && !dic_old[key].TopMost) || (dic_new[key].TopMost && dic_old[key].TopMost && dic_new[key].TopMostTime > dic_old[key].TopMostTime))
                    {
                        // An entry that just became top-most, or whose TopMostTime got later, is
                        // pulled out when top-most-first is set.
                        if (localcfg_lock.standby_first_topmost == true)
                        {
                            lst_updated.Add(dic_new[key]);
                            dic_new.Remove(key);
                        }
                    }
                }

                List<string> ori_keys = dic_new.Keys.ToList();
                // The remaining keys give the sorted order. If the shown image is no longer among
                // them, IndexOf returns -1.
                play_idx_curr = ori_keys.IndexOf(last_dataone);
                int begin_insert = play_idx_curr;
                // Insertion point is just after the current image, or 0 when it was not found.
                begin_insert++;


                var newdata_dic = dic_new.Values.ToList();
                // Example: remaining list [a,b,c] with b shown gives an insertion point of 2. New
                // items [x] make [a,b,x,c], and updated items [y] then make [a,b,y,x,c]. Index 1
                // stays on b, so y plays next.
                if (lst_toinsert.Any()) newdata_dic.InsertRange(begin_insert > -1 ? begin_insert : newdata_dic.Count, lst_toinsert);
                if (lst_updated.Any()) newdata_dic.InsertRange(begin_insert > -1 ? begin_insert : newdata_dic.Count, lst_updated);
                curr_lst_source = newdata_dic;

                // The index set above now points to the same image within this rebuilt list.
                play_img_lst = curr_lst_source.Select(a => a.ImgPathMerge).ToList();
                GlobalInfo.key_val_dict["exists_playdata"] = "1";
            }
            catch (Exception ex)
            {
                // Any failure while refreshing reports no play data. The previous list and index
                // are left as they were.
                GlobalInfo.key_val_dict["exists_playdata"] = "0";
                Loger.error(ex);
            }
        }
        /// <summary>
        /// Returns the first run of digits in a file name as a number. For example,
        /// "IMG_0123_2.jpg" yields the text "0123", which is passed to StaticTool.ValInt.
        /// </summary>
        private int get_num(string name)
        {
            var match1 = System.Text.RegularExpressions.Regex.Match(name, @"[\d]+");
            // Regex.Match returns a failed Match, not null, when there are no digits. In that case
            // the empty Value goes to StaticTool.ValInt.
            if (match1 == null) return 0;
            return StaticTool.ValInt(match1.Value);
        }
    }

}
