using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using CameraControl.Devices.Classes;
using PhotoApp;
using PhotoApp.Tool;
using System.Drawing.Imaging;
using PhotoApp.Enums;

namespace CameraControl.Devices.Example
{
    /// <summary>
    /// Drives one camera's live preview: a single background thread polls frames and hands each to
    /// Do_FrameCome, which passes it to action_live_framecome.
    /// </summary>
    public class LiveViewFormLib
    {
        public ICameraDevice CameraDevice
        {
            get;
            set;
        }

        DateTime dtlast = DateTime.Now;

        private static int Do_FrameCome_Going = 0;

        private bool startlive_going = false;
        private bool curr_liveitem_valid = true;
        Thread _liveViewTimer = null;
        private bool live_start_done = false;
        public bool live_going = false;

        public LiveViewFormLib(ICameraDevice cameraDevice)
        {
            this.CameraDevice = cameraDevice;

            // Removing before adding keeps the handler attached once even if the same device
            // object is passed to several instances.
            this.CameraDevice.CameraDisconnected -= CameraDevice_CameraDisconnected;
            this.CameraDevice.CameraDisconnected += CameraDevice_CameraDisconnected;
        }

        private void CameraDevice_CameraDisconnected(object sender, DisconnectCameraEventArgs eventArgs)
        {
            // Only marks the device stale; the preview loop swaps in a reconnected device with the
            // same DeviceName on its next pass.
            curr_liveitem_valid = false;
        }

        /// <summary>
        /// Returns false only when fetching the frame throws, which makes the loop back off for
        /// 2000 ms; an empty or rejected frame still returns true.
        /// </summary>
        private bool _liveViewTimer_Tick()
        {
            try
            {
                LiveViewData viewData = null;

                try
                {
                    // Frames are fetched only while this device is the one configured as
                    // Camera_Live; otherwise viewData stays null and the tick counts as a success
                    // with no frame.
                    if (this.CameraDevice != null && GlobalInfo.curr_localcfg != null && this.CameraDevice.DeviceName == GlobalInfo.curr_localcfg.Camera_Live)
                    {
                        viewData = this.CameraDevice.GetLiveViewImage();
                        PhotoApp.Tool.CameraManager.LiveData_FocusX = viewData.FocusX;
                        PhotoApp.Tool.CameraManager.LiveData_FocusY = viewData.FocusY;
                        PhotoApp.Tool.CameraManager.LiveData_ImageWidth = viewData.ImageWidth;
                        PhotoApp.Tool.CameraManager.LiveData_ImageHeight = viewData.ImageHeight;
                        dtlast = DateTime.Now;
                    }
                }
                catch (Exception ex2)
                {
                    return false;
                }

                if (viewData == null || viewData.ImageData == null)
                {
                    return true;
                }

                // Example: ImageData of 1000 bytes with ImageDataPosition 12 gives img_arr_idx=12 and
                // img_arr_len=988, which passes; a position equal to the length gives img_arr_len=0 and the
                // frame is dropped.
                int img_arr_idx = viewData.ImageDataPosition;
                int img_arr_len = viewData.ImageData.Length - viewData.ImageDataPosition;
                if (!(viewData.ImageData != null && img_arr_idx >= 0 && img_arr_len > 0) || img_arr_idx + img_arr_len > viewData.ImageData.Length)
                {
                    Loger.info("camera", $"无效的相机图像，放弃: img_arr_idx={img_arr_idx}, img_arr_len={img_arr_len}, total length={viewData.ImageData.Length}");
                    return true;
                }

                // The whole array is forwarded, including any bytes before ImageDataPosition; the
                // offset is only used by the check above.
                byte[] picdata = viewData.ImageData;

                Do_FrameCome(picdata, action_live_framecome);

                return true;
            }
            catch (Exception ex)
            {
                Loger.info("camera", ex);
                return false;
            }
        }
        /// <summary>
        /// frametime_lst and live_frame_receive are static, so the frame-rate count is shared by
        /// every instance.
        /// </summary>
        static DateTime dt_last = DateTime.MinValue;


        internal static int live_frame_receive = 0;
        static List<DateTime> frametime_lst = new List<DateTime> { };
        /// <summary>
        /// 预览拿到1帧图片后的处理
        /// </summary>
        /// <param name="pic_last_in_video"></param>
        /// <param name="action_live_framecome"></param>
        internal static void Do_FrameCome(byte[] pic_last_in_video, Action<byte[]> action_live_framecome)
        {
            // Drops the frame rather than queueing it when another frame is still being processed,
            // so a slow consumer lowers the frame rate instead of building a backlog.
            if (Interlocked.CompareExchange(ref Do_FrameCome_Going, 1, 0) != 0) return;
            try
            {
                {
                    // 偶包机预览模拟图像变动
                    if (GlobalInfo.sim_live || Loger.lns_all.Contains("sim_live"))
                    {
                        // The sample image is read from disk once and kept in a static field;
                        // every simulated frame is drawn from that copy, and the camera bytes are
                        // discarded.
                        if (pic_last_in_video_tmp == null)
                        {
                            if (Directory.Exists("d:\\")) pic_last_in_video_tmp = File.ReadAllBytes(@"d:\test-4-s.jpg");
                            else if (Directory.Exists("e:\\")) pic_last_in_video_tmp = File.ReadAllBytes(@"e:\test-4-s.jpg");
                        }

                        MemoryStream ts_tmp = new MemoryStream(pic_last_in_video_tmp);
                        Bitmap surce = Image.FromStream(ts_tmp) as Bitmap;
                        // Noise level 5 widens each channel shift to about ±125, so consecutive
                        // simulated frames visibly differ.
                        AddRandomNoise(surce, 30, 5);
                        Graphics g_tmp = Graphics.FromImage(surce);
                        Font ft_tmp = new Font("宋体", 30);
                        // The x offset centers only the time text width, not the full drawn
                        // string, so the label is not exactly centered.
                        g_tmp.DrawString(FileNameHelper.GetFmtName("【{phonum}】") + " " + DateTime.Now.ToString("HH:mm:ss"), ft_tmp, Brushes.Red, new PointF(surce.Width / 2 - g_tmp.MeasureString(DateTime.Now.ToString("HH:mm:ss"), ft_tmp).Width / 2, 10));
                        g_tmp.DrawString(FileNameHelper.GetFmtName("【{phonum}】") + " " + DateTime.Now.ToString("HH:mm:ss"), ft_tmp, Brushes.Red, new PointF(10, surce.Height / 2 - g_tmp.MeasureString(DateTime.Now.ToString("HH:mm:ss"), ft_tmp).Height / 2));
                        ft_tmp.Dispose();
                        g_tmp.Dispose();
                        pic_last_in_video = surce.ToBytes();
                        surce.Dispose();
                        ts_tmp.Dispose();
                    }

                    // Runs after the simulation step, so in simulation the timestamp is drawn on
                    // top of the simulated image.
                    if (GlobalInfo.add_time_live || Loger.lns_all.Contains("add_time_live"))
                    {
                        MemoryStream memoryStream_test = new MemoryStream(pic_last_in_video);
                        Bitmap surce = Image.FromStream(memoryStream_test) as Bitmap;
                        Graphics g_tmp = Graphics.FromImage(surce);
                        Font ft_tmp = new Font("宋体", 20);
                        g_tmp.DrawString(FileNameHelper.GetFmtName("【{phonum}】") + " " + DateTime.Now.ToString("HH:mm:ss.fff"), ft_tmp, Brushes.Red, new PointF(surce.Width / 2 - g_tmp.MeasureString(DateTime.Now.ToString("HH:mm:ss"), ft_tmp).Width / 2, 10));
                        g_tmp.DrawString(FileNameHelper.GetFmtName("【{phonum}】") + " " + DateTime.Now.ToString("HH:mm:ss.fff"), ft_tmp, Brushes.Red, new PointF(10, surce.Height / 2 - g_tmp.MeasureString(DateTime.Now.ToString("HH:mm:ss"), ft_tmp).Height / 2));
                        ft_tmp.Dispose();
                        g_tmp.Dispose();
                        pic_last_in_video = surce.ToBytes();
                        surce.Dispose();
                        memoryStream_test.Dispose();
                    }

                    // The consumer runs on the polling thread while the busy flag is held; frames
                    // arriving meanwhile are dropped.
                    if (action_live_framecome != null) action_live_framecome(pic_last_in_video);

                    bool test_flag = StaticTool.Get(GlobalInfo.key_val_dict, "pho-tag") == "test";
                    if (test_flag)
                    {
                        int live_frame_receive_tmp = -1;

                        if (GlobalInfo.curr_localcfg.Camera_Type == Camera_Type.CanonNative)
                        {
                            // Sliding one-second window: entries older than one second are removed
                            // from the front, so Count is the frames seen in the last second.
                            frametime_lst.Add(DateTime.Now);
                            DateTime dtmin = DateTime.Now.AddSeconds(-1);
                            while (frametime_lst.Any() && frametime_lst[0] < dtmin) frametime_lst.RemoveAt(0);
                            live_frame_receive_tmp = frametime_lst.Count;
                        }
                        else if (GlobalInfo.curr_localcfg.Camera_Type == Camera_Type.Digital)
                        {
                            live_frame_receive_tmp = Canon.CanonSDKBase.live_frame_receive;
                        }

                        // Publishes only when the count changes, so a steady rate sends no
                        // messages.
                        if (live_frame_receive != live_frame_receive_tmp)
                        {
                            live_frame_receive = live_frame_receive_tmp;
                            MsgManager.PublishMsgAsyn(PubMsgType.DoEventCommon, new object[] { "live-frame-real-changed", live_frame_receive });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
            finally
            {
                // Always cleared in finally so that an exception never leaves later frames
                // blocked.
                Interlocked.Exchange(ref Do_FrameCome_Going, 0);
            }
        }

        /// <summary>
        /// 添加随机噪点
        /// </summary>
        /// <param name="originalImage"></param>
        /// <param name="noiseDensity"></param>
        public static void AddRandomNoise(Bitmap originalImage, int noiseDensity, int time = 1)
        {
            LockBitmap lcbmpinst = new LockBitmap(originalImage);
            lcbmpinst.LockBits(ImageLockMode.ReadWrite);
            Random random = new Random();
            for (int x = 0; x < lcbmpinst.Width; x++)
            {
                for (int y = 0; y < lcbmpinst.Height; y++)
                {
                    // noiseDensity is a percentage: 30 alters about 30 of every 100 pixels.
                    if (random.Next(100) < noiseDensity)
                    {
                        // 获取原始像素颜色
                        Color originalColor = lcbmpinst.GetPixel(x, y);
                        // Next has an exclusive upper bound, so with time=1 the shift is -25..+25;
                        // the result is clamped below because it can leave 0..255.
                        int newR = originalColor.R + random.Next(-25 * time, 26 * time);
                        int newG = originalColor.G + random.Next(-25 * time, 26 * time);
                        int newB = originalColor.B + random.Next(-25 * time, 26 * time);

                        // 限制颜色值在0到255范围内
                        newR = Math.Min(255, Math.Max(0, newR));
                        newG = Math.Min(255, Math.Max(0, newG));
                        newB = Math.Min(255, Math.Max(0, newB));

                        // 创建新颜色
                        Color newColor = Color.FromArgb(newR, newG, newB);

                        // 设置像素颜色
                        lcbmpinst.SetPixel(x, y, newColor);
                    }
                }
            }
            lcbmpinst.UnlockBits();
        }

        internal void do_start_live()
        {
            // Plain bool guard, not atomic: it only stops repeated calls that arrive while a start
            // is still running in the background.
            if (startlive_going) return;
            startlive_going = true;
            Action action = new Action(StartLiveView);
            // Runs StartLiveView on a thread-pool thread so the caller never blocks on the camera.
            Task.Run(action);
        }

        void StartLiveView()
        {
            try
            {
                try
                {
                    if (this.CameraDevice != null)
                    {
                        try
                        {
                            if (this.CameraDevice is CameraControl.Devices.Canon.CanonSDKBase)
                            {
                                var b_set = CfgHelper.GetCommonSetVal("enable-real-camera-set-preview", "") == "1";
                                if (b_set)
                                {
                                    PhotoApp.Tool.CfgHelper.set_camera_setting_preview();
                                }
                            }
                            Loger.info("camera", "准备启动预览13");
                            this.CameraDevice.StartLiveView();
                            Loger.info("camera", "完成启动预览13");
                            CameraManager.cam_live_going[CameraDevice.DeviceName] = true;
                            live_going = true;
                        }
                        catch (Exception ex33)
                        {
                            // If starting fails, the device may have been reconnected as a new
                            // object; look it up by DeviceName and retry once with it.
                            ICameraDevice PgCDT = Form1Lib.DeviceManager.ConnectedDevices.FirstOrDefault(a => a.DeviceName == this.CameraDevice.DeviceName);
                            if (PgCDT != null)
                            {
                                this.CameraDevice = PgCDT;
                                Loger.info("camera", "准备启动预览12");
                                this.CameraDevice.StartLiveView();
                                Loger.info("camera", "完成启动预览12");
                                CameraManager.cam_live_going[CameraDevice.DeviceName] = true;
                                live_going = true;
                            }

                        }
                    }
                }
                catch (Exception ex)
                {
                    Loger.info("camera", ex.Message);
                }
                // The polling thread is created once per instance and never ends; later starts
                // only set live_going again.
                if (_liveViewTimer == null)
                {
                    _liveViewTimer = new Thread(() =>
                    {
                        while (true)
                        {
                            // While stopped the thread keeps running and sleeps for five frame
                            // intervals between checks.
                            if (live_going)
                            {
                                bool is_wait_succ = false;
                                try
                                {
                                    // 这里需要检测刷新预览相机对象
                                    if (!this.curr_liveitem_valid)
                                    {
                                        ICameraDevice PgCDT = Form1Lib.DeviceManager.ConnectedDevices.FirstOrDefault(a => a.DeviceName == this.CameraDevice.DeviceName);
                                        if (PgCDT != null)
                                        {
                                            this.curr_liveitem_valid = true;
                                            this.CameraDevice = PgCDT;
                                        }
                                    }
                                    is_wait_succ = _liveViewTimer_Tick();
                                }
                                catch (Exception ex)
                                {
                                    Loger.info("camera", ex);
                                }
                                if (!is_wait_succ)
                                {
                                    Thread.Sleep(2000);
                                }
                                // The wait uses LiveFrameInterval from the current config on each
                                // pass, so changing the config changes the rate without a restart.
                                Thread.Sleep(GlobalInfo.curr_localcfg.LiveFrameInterval);
                            }
                            else
                            {
                                Thread.Sleep(GlobalInfo.curr_localcfg.LiveFrameInterval * 5);
                            }
                        }
                    });
                    _liveViewTimer.IsBackground = true;
                    _liveViewTimer.Start();
                }
            }
            finally
            {
                startlive_going = false;
            }
        }

        internal void btn_stop_Click(object sender, EventArgs e)
        {
            // Stops on a new thread so the UI thread does not wait for the camera.
            new Thread(new ThreadStart(StopLiveView)).Start();
        }

        public void StopLiveView()
        {
            try
            {
                if (CameraDevice != null)
                {
                    try
                    {
                        Loger.info("camera", "准备停止预览9");
                        this.CameraDevice.StopLiveView();
                        Loger.info("camera", "完成停止预览9");
                        // live_going is cleared only after StopLiveView succeeds; if both attempts
                        // fail, the loop keeps polling.
                        live_going = false;
                    }
                    catch (Exception ex22)
                    {
                        Loger.info("camera", ex22);
                        ICameraDevice PgCDT = Form1Lib.DeviceManager.ConnectedDevices.FirstOrDefault(a => a.DeviceName == this.CameraDevice.DeviceName);
                        if (PgCDT != null)
                        {
                            this.CameraDevice = PgCDT;
                            Loger.info("camera", "准备停止预览8");
                            this.CameraDevice.StopLiveView();
                            Loger.info("camera", "完成停止预览8");
                            live_going = false;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.info("camera", ex);
            }
        }

        private void LiveViewForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            btn_stop_Click(null, null);
        }

        static byte[] pic_last_in_video_tmp = null;

        internal Action<byte[]> action_live_framecome;

    }
}
