using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using CameraControl.Devices;
using CameraControl.Devices.Example;
using PhotoApp.Enums;
using Size = System.Drawing.Size;

namespace PhotoApp.Tool
{
    /// <summary>
    /// The camera front. It subscribes the capture and live-view messages the page events publish
    /// (StartCapturePho, Start/Stop/Pause/Resume_LiveView, Start/StopCaptureVideo*) and drives the
    /// camera back end of the configured Camera_Type: Form1Lib (digiCamControl-style DSLR, Canon
    /// native, remote) or VideoCaptureHelper (USB). Captured photos come back through
    /// After_PhotoCaptured, which writes the full, cut, shown and thumbnail files and publishes
    /// FinishCapturePho / FinishCapturePhoSmall (path, shot index). While Record_Going, live frames
    /// and microphone audio are kept per shot index for the frames-to-video step.
    /// </summary>
    internal class CameraManager
    {
        /// <summary>The DSLR / Canon native / remote back end.</summary>
        internal static Form1Lib fm;

        /// <summary>The microphone recorder for AR videos.</summary>
        internal static VideoWaveRecorder video_wave = new VideoWaveRecorder();

        // Recorded live frames per shot index (GlobalInfo.curr_pho_idx): JPEG bytes back to back,
        // each frame's length, each frame's time; Remote cameras keep bitmaps instead.
        internal static Dictionary<int, List<byte>> video_frames_lst = new Dictionary<int, List<byte>>();
        internal static Dictionary<int, List<int>> video_frames_len_lst = new Dictionary<int, List<int>>();
        internal static Dictionary<int, List<DateTime>> video_frames_time_lst = new Dictionary<int, List<DateTime>>();
        internal static Dictionary<int, List<Bitmap>> video_frames_lst_bitmap = new Dictionary<int, List<Bitmap>>();
        /// <summary>Microphone chunks per shot index, by the time they arrived.</summary>
        internal static Dictionary<int, Dictionary<DateTime, byte[]>> video_wave_lst = new Dictionary<int, Dictionary<DateTime, byte[]>>();
        /// <summary>While true, live frames and audio are kept for the video.</summary>
        internal static bool Record_Going = false;

        /// <summary>Per camera name: whether its live view is running.</summary>
        internal static Dictionary<string, bool> cam_live_going = new Dictionary<string, bool>();
        /// <summary>Per camera name: photo / live size as taken and after rotate-flip.</summary>
        internal static Dictionary<string, Size[]> cameraSizeDict_Pho = new Dictionary<string, Size[]>();
        internal static Dictionary<string, Size[]> cameraSizeDict_Live = new Dictionary<string, Size[]>();
        internal static bool camera_size_check_going = false;
        internal static DateTime CameraConnLastTime = DateTime.MinValue;

        // The last live frame's focus point and size (LiveViewFormLib).
        internal static int LiveData_FocusX, LiveData_FocusY, LiveData_ImageWidth, LiveData_ImageHeight;

        static bool live_paused = false;
        static readonly ConcurrentDictionary<string, DateTime> device_busy = new ConcurrentDictionary<string, DateTime>();
        static readonly ConcurrentDictionary<string, List<Action>> actions_after_do = new ConcurrentDictionary<string, List<Action>>();
        static readonly object frames_locker = new object();

        /// <summary>Subscribes the camera messages and makes the back end with its callbacks.</summary>
        internal void InitEvent()
        {
            if (fm == null) fm = new Form1Lib();
            fm.action_live_framecome = OnLiveFrame;
            VideoCaptureHelper.action_live_framecome = (bmp, bs) =>
            {
                if (GlobalInfo.Curr_Camera_Type != Camera_Type.USB) return;
                if (!live_paused) MsgManager.PublishMsgAsyn(PubMsgType.VideoFrameCome, bmp, bs);
                if (Record_Going && bmp != null) keep_frame(bmp.CompressImageJPG(90));
            };

            MsgManager.SubscribeAdd(PubMsgType.StartCapturePho, OnStartCapturePho);
            MsgManager.SubscribeAdd(PubMsgType.Start_LiveView, OnStartLiveView);
            MsgManager.SubscribeAdd(PubMsgType.Stop_LiveView, OnStopLiveView);
            MsgManager.SubscribeAdd(PubMsgType.Pause_LiveView, ps => live_paused = true);
            MsgManager.SubscribeAdd(PubMsgType.Resume_LiveView, ps => { live_paused = false; OnStartLiveView(ps); });
            MsgManager.SubscribeAdd(PubMsgType.StartCaptureVideo, ps => video_start(0));
            MsgManager.SubscribeAdd(PubMsgType.StartCaptureVideo_Mode, ps => video_start(1));
            MsgManager.SubscribeAdd(PubMsgType.StartCaptureVideo_Record, ps => video_start(2));
            MsgManager.SubscribeAdd(PubMsgType.StopCaptureVideo, ps => video_stop(0));
            MsgManager.SubscribeAdd(PubMsgType.StopCaptureVideo_Mode, ps => video_stop(1));
            MsgManager.SubscribeAdd(PubMsgType.StopCaptureVideo_Record, ps => video_stop(2));
        }

        /// <summary>Starts the back end of the configured camera type and its connection check.</summary>
        internal void StartManage()
        {
            if (fm == null) fm = new Form1Lib();
            switch (GlobalInfo.Curr_Camera_Type)
            {
                case Camera_Type.Digital: fm.OnLoad(); break;
                case Camera_Type.CanonNative: fm.OnLoad_Canon(); break;
                case Camera_Type.Remote: fm.OnLoad_Remote(); break;
                default: return;
            }
            fm.start_camera_check_timer();
        }

        #region capture

        /// <summary>
        /// The page asked for a photo (param 0: target uicode, "test" anywhere: a test shot from
        /// the camera settings). The four files are named for the current group and shot.
        /// </summary>
        private void OnStartCapturePho(object[] ps)
        {
            try
            {
                bool is_test = ps != null && ps.Any(a => a as string == "test");
                int pho_idx = Math.Max(0, GlobalInfo.curr_pho_idx);
                var ginfo = GlobalInfo.Instance;
                string full = resolve("{cache-dir-name}\\init-full\\{mergename}-{phonum}.jpg");
                string cut = resolve("{cache-dir-name}\\init-cut\\{mergename}-{phonum}.jpg");
                string shown = resolve(string.IsNullOrWhiteSpace(ginfo.pho_group_set_filename.file_fullname_single_fmt)
                    ? "{cache-dir-name}\\init\\{mergename}-{phonum}.jpg" : ginfo.pho_group_set_filename.file_fullname_single_fmt);
                string thumb = resolve(string.IsNullOrWhiteSpace(ginfo.pho_group_set_filename.file_fullname_single_small_fmt)
                    ? "{cache-dir-name}\\thumb\\{mergename}-{phonum}.jpg" : ginfo.pho_group_set_filename.file_fullname_single_small_fmt);

                Action<string> done = p => MsgManager.PublishMsg(PubMsgType.FinishCapturePho, p, pho_idx);
                Action<string> done_small = p => MsgManager.PublishMsg(PubMsgType.FinishCapturePhoSmall, p, pho_idx);
                fm.action_pho_done = done;
                fm.action_pho_done_small = done_small;
                VideoCaptureHelper.action_pho_done = done;
                VideoCaptureHelper.action_pho_done_small = done_small;

                MainWindow.log_ui_action_camera?.Invoke("开始拍照：" + shown);
                PhoTriggerByDevice.set_pagebutton_trigger();
                bool ok;
                var cfg = GlobalInfo.curr_localcfg;
                switch (GlobalInfo.Curr_Camera_Type)
                {
                    case Camera_Type.USB:
                        ok = VideoCaptureHelper.pho_start(cfg.Camera_Pho, full, cut, shown, thumb);
                        break;
                    case Camera_Type.Remote:
                        ok = fm.pho_start_remote(cfg.remote_device_ip, cfg.remote_device_port, full, cut, shown, thumb, is_test);
                        break;
                    default:
                        ok = fm.pho_start(cfg.Camera_Pho, full, cut, shown, thumb, is_test);
                        break;
                }
                if (!ok)
                {
                    Loger.info("camera", "拍照失败：" + cfg.Camera_Pho);
                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans("拍照失败，请检查相机！"));
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        static string resolve(string fmt)
        {
            var path = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(fmt));
            FileNameHelper.CheckDir(path);
            return path;
        }

        /// <summary>
        /// A photo arrived from a camera: writes the full photo, crops it to the configured photo
        /// area (after the configured rotate-flip) into the cut file, writes the shown photo and a
        /// thumbnail, then calls the done actions (shown path, thumbnail path; with none, publishes
        /// FinishCapturePho/FinishCapturePhoSmall for GlobalInfo.curr_pho_idx), the actions waiting for
        /// a photo, and publishes "camera-capture-pho-small".
        /// </summary>
        internal static void After_PhotoCaptured(Action<string> action_pho_done_small, Action<string> action_pho_done, byte[] full_bytes,
            string savepath_full, string savepath_cut, string savepath, string savepath_thumb)
        {
            try
            {
                savepath_full = resolve(savepath_full);
                savepath_cut = resolve(savepath_cut);
                savepath = resolve(savepath);
                savepath_thumb = resolve(savepath_thumb);
                if (full_bytes == null || full_bytes.Length == 0)
                {
                    if (!File.Exists(savepath_full)) { Loger.info("camera", "拍照结果为空"); return; }
                    full_bytes = File.ReadAllBytes(savepath_full);
                }
                else if (!File.Exists(savepath_full))
                {
                    File.WriteAllBytes(savepath_full, full_bytes);
                }

                using (var ms = new MemoryStream(full_bytes))
                using (var bmp = new Bitmap(ms))
                {
                    bmp.RotateFlip(GlobalInfo.curr_pho_rotateflip);
                    var size_done = bmp.Size;
                    GlobalInfo.curr_pho_size_1_init = size_done;
                    var cfg = GlobalInfo.curr_localcfg;
                    var area = new Rectangle(0, 0, size_done.Width, size_done.Height);
                    if (cfg != null && cfg.Camera_Pho_Cut_Width > 0 && cfg.Camera_Pho_Cut_Height > 0)
                        area.Intersect(new Rectangle(cfg.Camera_Pho_Cut_Left, cfg.Camera_Pho_Cut_Top, cfg.Camera_Pho_Cut_Width, cfg.Camera_Pho_Cut_Height));
                    if (area.Width <= 0 || area.Height <= 0) area = new Rectangle(0, 0, size_done.Width, size_done.Height);

                    using (var bmp_cut = bmp.Clone(area, bmp.PixelFormat))
                    {
                        var jpg = bmp_cut.CompressImageJPG(100);
                        File.WriteAllBytes(savepath_cut, jpg);
                        if (!string.Equals(savepath_cut, savepath, StringComparison.OrdinalIgnoreCase))
                            File.WriteAllBytes(savepath, jpg);
                        int thumb_wd = Math.Min(400, bmp_cut.Width);
                        int thumb_ht = Math.Max(1, bmp_cut.Height * thumb_wd / Math.Max(1, bmp_cut.Width));
                        using (var bmp_thumb = new Bitmap(bmp_cut, new Size(thumb_wd, thumb_ht)))
                            File.WriteAllBytes(savepath_thumb, bmp_thumb.CompressImageJPG(90));
                    }
                }

                MainWindow.log_ui_action_camera?.Invoke("完成拍照：" + savepath);
                GlobalInfo.capture_pho_last = savepath;
                GlobalInfo.capture_pho_last_small = savepath_thumb;
                PhoTriggerByDevice.reset_trigger_state();
                // Without done actions (a photo fed in by the phone-upload page) the same messages go out as for a shot.
                (action_pho_done ?? (p => MsgManager.PublishMsg(PubMsgType.FinishCapturePho, p, GlobalInfo.curr_pho_idx)))(savepath);
                (action_pho_done_small ?? (p => MsgManager.PublishMsg(PubMsgType.FinishCapturePhoSmall, p, GlobalInfo.curr_pho_idx)))(savepath_thumb);
                run_actions_after_do("pho");
                // The pages waiting for each processed photo (UploadPho_ViewModel) go on from here.
                MsgManager.PublishMsgToSubscriber_NoWait("camera-capture-pho-small", savepath_thumb);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>A video arrived from the camera: takes its first and last frames (with thumbnails).</summary>
        internal static void After_VideoCaptured(string savepath_full, string savepath_cut, string frame_first, string frame_last, string frame_first_thumb, string frame_last_thumb)
        {
            After_VideoCapturedMain_Preview(savepath_full, savepath_cut, frame_first, frame_last, frame_first_thumb, frame_last_thumb);
        }

        /// <summary>
        /// The video to show: the cut video is the full one when no cut is made, then its first and
        /// last frames and their thumbnails are written, and the message "camera-capture-video-done"
        /// goes to the page.
        /// </summary>
        internal static void After_VideoCapturedMain_Preview(string savepath_full, string savepath_cut, string frame_first, string frame_last, string frame_first_thumb, string frame_last_thumb)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(savepath_full) || !File.Exists(savepath_full))
                {
                    Loger.info("camera", "视频文件不存在：" + savepath_full);
                    return;
                }
                if (!string.IsNullOrWhiteSpace(savepath_cut) && !File.Exists(savepath_cut))
                {
                    FileNameHelper.CheckDir(savepath_cut);
                    File.Copy(savepath_full, savepath_cut, true);
                }
                var video = File.Exists(savepath_cut) ? savepath_cut : savepath_full;
                if (!string.IsNullOrWhiteSpace(frame_first) && GetFrameFromMp4ByFfmpeg(video, frame_first) && !string.IsNullOrWhiteSpace(frame_first_thumb))
                    make_thumb(frame_first, frame_first_thumb);
                if (!string.IsNullOrWhiteSpace(frame_last) && GetFrameFromMp4ByFfmpeg(video, frame_last, true) && !string.IsNullOrWhiteSpace(frame_last_thumb))
                    make_thumb(frame_last, frame_last_thumb);
                MsgManager.PublishMsgToSubscriber_NoWait("camera-capture-video-done", video);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        static void make_thumb(string file, string thumb)
        {
            using (var bmp = new Bitmap(file))
            {
                int wd = Math.Min(400, bmp.Width);
                int ht = Math.Max(1, bmp.Height * wd / Math.Max(1, bmp.Width));
                using (var small = new Bitmap(bmp, new Size(wd, ht)))
                {
                    FileNameHelper.CheckDir(thumb);
                    File.WriteAllBytes(thumb, small.CompressImageJPG(90));
                }
            }
        }

        /// <summary>
        /// Writes one frame of an mp4 as an image with the bundled ffmpeg (api\img2vd\ffmpeg.exe):
        /// the first frame, or the last one when last is set.
        /// </summary>
        internal static bool GetFrameFromMp4ByFfmpeg(string mp4, string img_path, bool last = false)
        {
            try
            {
                var ffmpeg = AppDomain.CurrentDomain.BaseDirectory + "api\\img2vd\\ffmpeg.exe";
                FileNameHelper.CheckDir(img_path);
                var args = (last ? "-sseof -1 " : "") + $"-i \"{mp4}\" -frames:v 1 -update 1 -y \"{img_path}\"";
                var psi = new ProcessStartInfo(ffmpeg, args) { UseShellExecute = false, CreateNoWindow = true };
                using (var p = Process.Start(psi))
                {
                    if (!p.WaitForExit(30000)) { try { p.Kill(); } catch { } return false; }
                }
                return File.Exists(img_path);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }

        #endregion

        #region live view

        private void OnStartLiveView(object[] ps)
        {
            try
            {
                live_paused = false;
                var cfg = GlobalInfo.curr_localcfg;
                switch (GlobalInfo.Curr_Camera_Type)
                {
                    case Camera_Type.Digital: fm.live_start(cfg.Camera_Live, cfg.LiveFrameInterval); break;
                    case Camera_Type.CanonNative: fm.live_start_canon(cfg.Camera_Live, cfg.LiveFrameInterval); break;
                    case Camera_Type.Remote: fm.live_start_remote(cfg.remote_device_ip, cfg.remote_device_port.ToString(), cfg.LiveFrameInterval); break;
                    case Camera_Type.USB:
                        _ = VideoCaptureHelper.live_start(cfg.Camera_Live, cfg.Camera_Live_Size.Width, cfg.Camera_Live_Size.Height);
                        break;
                }
                run_actions_after_do("live");
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        private void OnStopLiveView(object[] ps)
        {
            try
            {
                var cfg = GlobalInfo.curr_localcfg;
                switch (GlobalInfo.Curr_Camera_Type)
                {
                    case Camera_Type.Digital: fm.live_stop(cfg.Camera_Live); break;
                    case Camera_Type.CanonNative: fm.live_stop_canon(cfg.Camera_Live); break;
                    case Camera_Type.Remote: fm.live_stop_remote(cfg.Camera_Live); break;
                    case Camera_Type.USB: VideoCaptureHelper.live_stop(cfg.Camera_Live); break;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>A live frame (JPEG) from the DSLR back ends: shown, and kept while recording.</summary>
        private static void OnLiveFrame(byte[] jpg)
        {
            if (jpg == null) return;
            if (!live_paused) MsgManager.PublishMsgAsyn(PubMsgType.VideoFrameCome, jpg);
            if (Record_Going)
            {
                if (GlobalInfo.Curr_Camera_Type == Camera_Type.Remote)
                {
                    lock (frames_locker)
                    {
                        int idx = GlobalInfo.curr_pho_idx;
                        if (!video_frames_lst_bitmap.ContainsKey(idx)) video_frames_lst_bitmap[idx] = new List<Bitmap>();
                        if (!video_frames_time_lst.ContainsKey(idx)) video_frames_time_lst[idx] = new List<DateTime>();
                        using (var ms = new MemoryStream(jpg))
                            video_frames_lst_bitmap[idx].Add(new Bitmap(ms));
                        video_frames_time_lst[idx].Add(DateTime.Now);
                    }
                }
                else keep_frame(jpg);
            }
        }

        static void keep_frame(byte[] jpg)
        {
            lock (frames_locker)
            {
                int idx = GlobalInfo.curr_pho_idx;
                if (!video_frames_lst.ContainsKey(idx)) video_frames_lst[idx] = new List<byte>();
                if (!video_frames_len_lst.ContainsKey(idx)) video_frames_len_lst[idx] = new List<int>();
                if (!video_frames_time_lst.ContainsKey(idx)) video_frames_time_lst[idx] = new List<DateTime>();
                video_frames_lst[idx].AddRange(jpg);
                video_frames_len_lst[idx].Add(jpg.Length);
                video_frames_time_lst[idx].Add(DateTime.Now);
            }
        }

        /// <summary>
        /// Reads the USB camera's real frame size again and sets the live and photo sizes from it
        /// (save: also keep them in the local config).
        /// </summary>
        internal static void usb_update_size_manual(bool save)
        {
            try
            {
                var bmp = GlobalInfo.pic_last_in_video_bitmap;
                if (bmp == null) return;
                var size = bmp.Size;
                GlobalInfo.curr_live_size_1_init = size;
                GlobalInfo.curr_live_size_2_after_rotateflip = size.RotateFlipSizeLive();
                GlobalInfo.curr_pho_size_1_init = size;
                GlobalInfo.curr_pho_size_2_after_rotateflip = size.RotateFlipSizePho();
                if (save && GlobalInfo.curr_localcfg != null)
                {
                    GlobalInfo.curr_localcfg.Camera_Live_Size_Init = size;
                    GlobalInfo.curr_localcfg.Camera_Pho_Size_Init = size;
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        #endregion

        #region video

        /// <summary>Starts a camera video (mode 0 plain, 1 by mode switch, 2 by record button; Form1Lib.video_start).</summary>
        private static void video_start(int mode)
        {
            try
            {
                var cfg = GlobalInfo.curr_localcfg;
                string full = resolve("{cache-dir-name}\\video\\{mergename}-{phonum}.mp4");
                string cut = resolve("{cache-dir-name}\\video-cut\\{mergename}-{phonum}.mp4");
                string first = resolve("{cache-dir-name}\\video-cut\\{mergename}-{phonum}-first.jpg");
                string last = resolve("{cache-dir-name}\\video-cut\\{mergename}-{phonum}-last.jpg");
                string first_thumb = resolve("{cache-dir-name}\\thumb\\{mergename}-{phonum}-first.jpg");
                string last_thumb = resolve("{cache-dir-name}\\thumb\\{mergename}-{phonum}-last.jpg");
                string msg;
                bool ok = GlobalInfo.Curr_Camera_Type == Camera_Type.CanonNative
                    ? fm.video_start_canon(mode, cfg.Camera_Pho, full, cut, first, last, first_thumb, last_thumb, out msg)
                    : fm.video_start(mode, cfg.Camera_Pho, full, cut, first, last, first_thumb, last_thumb, out msg);
                if (!ok) MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans("启动录像失败：") + msg);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        private static void video_stop(int mode)
        {
            try
            {
                var cfg = GlobalInfo.curr_localcfg;
                string msg;
                bool ok = GlobalInfo.Curr_Camera_Type == Camera_Type.CanonNative
                    ? fm.video_stop_canon(mode, cfg.Camera_Pho, out msg)
                    : fm.video_stop(mode, cfg.Camera_Pho, out msg);
                if (!ok) MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans("停止录像失败：") + msg);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        #endregion

        #region busy state and waiting actions

        static string key_of(ICameraDevice device) => device?.DeviceName ?? "";

        internal static void SetDeviceBusy_True(ICameraDevice device)
        {
            device_busy[key_of(device)] = DateTime.Now;
        }

        /// <summary>Frees the device, after delay ms when given.</summary>
        internal static void SetDeviceBusy_False(ICameraDevice device, int delay = 0)
        {
            if (delay > 0) Thread.Sleep(delay);
            device_busy.TryRemove(key_of(device), out _);
        }

        /// <summary>Waits until the device is free, at most timeout ms.</summary>
        internal static void WaitBusy(ICameraDevice device, int timeout = 10000)
        {
            var until = DateTime.Now.AddMilliseconds(timeout);
            while (device_busy.ContainsKey(key_of(device)) && DateTime.Now < until)
                Thread.Sleep(50);
        }

        /// <summary>Runs action once, after the next photo ("pho") or live-view start ("live").</summary>
        internal static void Add_Action_After_Do(string key, Action action)
        {
            if (action == null) return;
            var lst = actions_after_do.GetOrAdd(key, _ => new List<Action>());
            lock (lst) lst.Add(action);
        }

        static void run_actions_after_do(string key)
        {
            if (!actions_after_do.TryGetValue(key, out var lst)) return;
            List<Action> todo;
            lock (lst) { todo = lst.ToList(); lst.Clear(); }
            foreach (var a in todo)
            {
                try { a(); }
                catch (Exception ex) { Loger.error(ex); }
            }
        }

        #endregion
    }
}
