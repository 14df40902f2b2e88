/*
 * Drives a USB camera through OpenCV. live_start opens or reuses a WebcamStreaming for a named
 * camera and feeds its frames to action_live_framecome, and live_stop releases it. A photo is
 * taken through pho_start, which stores four target paths in static fields and calls
 * PhotoCaptured. That method saves the latest live frame held in
 * GlobalInfo.pic_last_in_video_bitmap, reads the file back, and hands the bytes and paths to
 * CameraManager.After_PhotoCaptured together with the two completion callbacks. When
 * Loger.log_sim_pho is on, get_simulate_img first overwrites the saved frame with a stamped test
 * picture. The stream and the current capture paths are static and shared process-wide.
 */
using Newtonsoft.Json;
using OpenCvSharp;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using WebcamWithOpenCV;
using Point = System.Drawing.Point;

namespace PhotoApp.Tool
{
    /// <summary>
    /// Camera usb manager
    /// </summary>
    class VideoCaptureHelper
    {
        /// <summary>
        /// Cache of enumerated cameras; it is refreshed only when a requested name is not found in
        /// it.
        /// </summary>
        internal static List<CameraDevice> cmbCameraDevices = new List<CameraDevice>();
        private static WebcamWithOpenCV.WebcamStreaming _webcamStreaming;


        /// <summary>
        /// Frame callback handed to each newly created stream; assign it before live_start, because
        /// an existing stream keeps the value it received when it was built.
        /// </summary>
        internal static Action<System.Drawing.Bitmap, System.Windows.Media.Imaging.BitmapSource> action_live_framecome;
        internal static Action<string> action_pho_done;
        internal static Action<string> action_pho_done_small;

        /// <summary>
        /// Target paths for the capture in progress; pho_start sets them, and PhotoCaptured fills
        /// them with generated defaults when the full path is blank.
        /// </summary>
        private static string curr_capturepho_savepath_full = null ;
        private static string curr_capturepho_savepath_cut = null;
        private static string curr_capturepho_savepath = null;
        private static string curr_capturepho_savepath_thumb = null;

       
        /// <summary>
        /// 启动直播
        /// </summary>
        /// <returns></returns>
        internal static async Task live_start(string camera_Live, int frameWidth, int frameHeight)
        {
            var cam_slt = cmbCameraDevices.FirstOrDefault(a => a.Name == camera_Live);
            if (cam_slt == null)
            {
                cmbCameraDevices = CameraDevicesEnumerator.GetAllConnectedCameras();
                cam_slt = cmbCameraDevices.FirstOrDefault(a => a.Name == camera_Live);
            }
            // An unknown camera name ends the call silently without starting anything.
            if (cam_slt == null) return;

            var selectedCameraDeviceId = cam_slt.OpenCvId;
            int sltIdx = cmbCameraDevices.IndexOf(cam_slt);


            // A stream is rebuilt only when none exists or a different camera was chosen;
            // otherwise Start is called again on the existing one with the new settings.
            if (_webcamStreaming == null || _webcamStreaming.CameraDeviceId != selectedCameraDeviceId)
            {
                _webcamStreaming?.Dispose();

                // Built from the camera's position in cmbCameraDevices and its name.
                _webcamStreaming = new WebcamStreaming(sltIdx, camera_Live);



                _webcamStreaming.action_live_framecome = action_live_framecome;
            }

            try
            {
                await _webcamStreaming.Start(GlobalInfo.curr_localcfg.LiveFrameInterval,
                    frameWidth,
                    frameHeight);
            }
            catch (Exception ex)
            {
                // Start failures are logged, not rethrown, so the returned task does not show
                // whether the stream is running.
                Loger.error(ex);
            }
        }

        internal static void live_stop(string camera_Live)
        {
            WebcamStreaming? srtmp = null;
            // Swaps the field to null atomically, so if two calls race, only one receives the
            // stream to dispose.
            WebcamStreaming _usbcamstreaming_tmp = Interlocked.Exchange(ref _webcamStreaming, srtmp);
            _usbcamstreaming_tmp?.Dispose();
        }





        public string FolderForPhotos
        {
            get;
            set;
        }

        /// <summary>
        /// 拍照
        /// </summary>
        /// <returns></returns>
        internal static bool pho_start(string camera_pho, string savepathfull, string savepathcut, string savepath, string savepath_thumb)
        {
            curr_capturepho_savepath_full = FileNameHelper.absolutePath(savepathfull);
            curr_capturepho_savepath_cut = FileNameHelper.absolutePath(savepathcut);
            curr_capturepho_savepath = FileNameHelper.absolutePath(savepath);
            curr_capturepho_savepath_thumb = FileNameHelper.absolutePath(savepath_thumb);

            return PhotoCaptured();
        }


        /// <summary>
        ///拍照
        /// </summary>
        private static bool PhotoCaptured()
        {
            // With no live frame yet there is nothing to save, so the capture fails at once.
            if (GlobalInfo.pic_last_in_video_bitmap == null)
                return false;

           
            try
            {
                MsgManager.PublishMsgToSubscriber_NoWait("camera-capture-pho-camera-end");

                // With no full path given, all four paths share one millisecond-timestamp file
                // name, placed in the init-full, init-cut, init and thumb folders under the cache
                // directory.
                if (string.IsNullOrWhiteSpace(curr_capturepho_savepath_full))
                {
                    var rand_fname = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                    curr_capturepho_savepath_full = Path.Combine(AppDomain.CurrentDomain.BaseDirectory + FileNameHelper.GetFmtName(@"{cache-dir-name}\init-full"), rand_fname + ".jpg");
                    curr_capturepho_savepath_cut = Path.Combine(AppDomain.CurrentDomain.BaseDirectory + FileNameHelper.GetFmtName(@"{cache-dir-name}\init-cut"), rand_fname + ".jpg");
                    curr_capturepho_savepath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory + FileNameHelper.GetFmtName(@"{cache-dir-name}\init"), rand_fname + ".jpg");
                    curr_capturepho_savepath_thumb = Path.Combine(AppDomain.CurrentDomain.BaseDirectory + FileNameHelper.GetFmtName(@"{cache-dir-name}\thumb"), rand_fname + ".jpg");
                }
                // Earlier files at the targets are removed so that later steps never read a
                // previous capture.
                if (File.Exists(curr_capturepho_savepath_full))
                    StaticTool.Try_Delete(curr_capturepho_savepath_full);
                if (File.Exists(curr_capturepho_savepath_cut))
                    StaticTool.Try_Delete(curr_capturepho_savepath_cut);
                if (File.Exists(curr_capturepho_savepath))
                    StaticTool.Try_Delete(curr_capturepho_savepath);
                if (File.Exists(curr_capturepho_savepath_thumb))
                    StaticTool.Try_Delete(curr_capturepho_savepath_thumb);



                FileNameHelper.CheckDir(curr_capturepho_savepath_full);
                FileNameHelper.CheckDir(curr_capturepho_savepath_cut);
                FileNameHelper.CheckDir(curr_capturepho_savepath);
                FileNameHelper.CheckDir(curr_capturepho_savepath_thumb);

                bool ss = false;
                // Up to three save attempts with 300 ms after each failure; only the first two
                // failures log a retry notice, and a third failure leads to the error below.
                for (int i = 0; i < 3; i++)
                {
                    try
                    {
                        GlobalInfo.pic_last_in_video_bitmap.Save(curr_capturepho_savepath_full);
                        ss = true;
                        break;
                    }
                    catch (System.Exception)
                    {
                        if (i < 2) Loger.info("USB模式存储图片错误，稍后将重试");
                        Thread.Sleep(300);
                    }
                }
                if (!ss)
                {
                    Loger.error("usb模式存储最后一帧到图片失败！");
                    return false;
                }

                if (Loger.log_sim_pho)
                {
                    // Runs after the save, so the simulated image replaces the frame on disk
                    // before it is read back.
                    get_simulate_img(curr_capturepho_savepath_full);
                }



                // Reading the file back supplies the bytes passed on and catches a save that
                // produced an empty file.
                var bts = File.ReadAllBytes(curr_capturepho_savepath_full);
                if (bts == null || bts.Length == 0)
                {
                    Loger.error($"USB拍照原图为空：{curr_capturepho_savepath_full}");
                    return false;
                }

                Loger.info("camera", string.Format("USB拍照原图保存成功：{0}，{1} bytes",
                    curr_capturepho_savepath_full,
                    bts.Length));
                       

                // The bytes, all four paths and both callbacks go to CameraManager for the
                // remaining steps.
                CameraManager.After_PhotoCaptured(action_pho_done_small, action_pho_done, bts,
                    curr_capturepho_savepath_full, curr_capturepho_savepath_cut,
                    curr_capturepho_savepath, curr_capturepho_savepath_thumb);
               
                return true;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return false;
            }
        }

        private static int crnum = 0;
        private static int idxtmp = 0;
        private static byte[] pic_last_in_video_tmp = null;
        /// <summary>
        /// Overwrites the file at the given path with a test image stamped in red at the top left
        /// with the formatted photo number and the current time. The source image is read from a
        /// fixed drive path once and kept in pic_last_in_video_tmp for later calls.
        /// </summary>
        internal static void get_simulate_img(string curr_capturepho_savepath_full)
        {
            crnum++;
            if (crnum == 4) crnum = 1;

            if(pic_last_in_video_tmp== null)
            {
                // Uses drive E when it exists, otherwise drive D.
                if(Directory.Exists("e:\\")) pic_last_in_video_tmp = File.ReadAllBytes("e:\\test-4.jpg");
                else pic_last_in_video_tmp = File.ReadAllBytes("d:\\test-4.jpg");
            }
            

            MemoryStream ms = new MemoryStream(pic_last_in_video_tmp);
            System.Drawing.Bitmap? bitmap = System.Drawing.Image.FromStream(ms) as System.Drawing.Bitmap;


            
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap);
            var font_pho_large = new System.Drawing.Font("宋体", 200);

            g.DrawString(FileNameHelper.GetFmtName("{phonum}") + ":" + System.DateTime.Now.ToString("HH:mm:ss"), font_pho_large, System.Drawing.Brushes.Red, new System.Drawing.PointF(10.0f, 10.0f));
            font_pho_large.Dispose();
            g.Dispose();

            // Encoded before the bitmap and its stream are disposed, because a bitmap decoded with
            // Image.FromStream needs its stream open while it is in use.
            var img_bytes = ImgHelper. ToBytes(bitmap);

            bitmap.Dispose();
            ms.Dispose();




            File.WriteAllBytes(curr_capturepho_savepath_full, img_bytes);


            img_bytes = null;
        }
    }

    



}
