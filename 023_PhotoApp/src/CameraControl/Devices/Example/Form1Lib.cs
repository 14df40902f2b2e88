/*
 * Drives photo capture, video recording and live view for three kinds of camera, chosen by
 * GlobalInfo.Curr_Camera_Type or by which load method runs: devices managed by a
 * CameraDeviceManager, the CameraControlCanonNative SDK path, and a remote camera reached through
 * CameraRemoteHelper. One of the OnLoad methods wires the callbacks once. A start call (pho_start,
 * video_start and their variants) stores the target paths in instance fields and sends the capture
 * command. The file arrives later through an event or callback, whose handler reads it into
 * curr_capturepho_savepath_full_bytes, optionally filters or stamps it, and hands bytes and stored
 * paths to CameraManager.After_PhotoCaptured or After_VideoCaptured. Connect and disconnect
 * handlers rebuild GlobalInfo.curr_camera_lst_dig and queue a CameraListChanged message.
 */
using CameraControl.Devices;
using CameraControl.Devices.Classes;
using CameraControl.Devices.Others;
using Lib.CanonNative;
using PhotoApp;
using PhotoApp.Enums;
using PhotoApp.ModelsServer;
using PhotoApp.Tool;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Size = System.Drawing.Size;
using EdsDeviceInfo_Native = EDSDKLib.EDSDK.EdsDeviceInfo_Native;

namespace CameraControl.Devices.Example
{
    /// <summary>
    /// Instance fields carry the paths and image bytes of the capture in progress between the start
    /// call and the handler that receives the file. The load guard, the device manager and the
    /// simulation buffers are static, so they are shared by every instance.
    /// </summary>
    public class Form1Lib
    {
        /// <summary>
        /// Shared by OnLoad, OnLoad_Canon and OnLoad_Remote: whichever runs first clears it, and
        /// after that every load call on any instance returns at once. Nothing in this class sets
        /// it back to true, so only one camera backend can be wired per process.
        /// </summary>
        private static bool firstLoad = true;
        /// <summary>
        /// Receives live-view frame bytes. live_start copies the value into a LiveViewFormLib when
        /// that form is first created, so a later reassignment does not reach an existing form. The
        /// lambdas in OnLoad_Canon and OnLoad_Remote read the field on every frame, so there a
        /// reassignment takes effect immediately.
        /// </summary>
        internal Action<byte[]> action_live_framecome = null;
        /// <summary>
        /// Both delegates are passed unchanged to CameraManager.After_PhotoCaptured at the end of
        /// each photo handler. A null value is passed through as null.
        /// </summary>
        internal Action<string> action_pho_done = null;
        internal Action<string> action_pho_done_small = null;

        /// <summary>
        /// Set by pho_start or pho_start_remote before the capture command. If it is null or
        /// whitespace when a file arrives, the page-button handlers fill all four photo paths with
        /// timestamped names under the cache directory. The fields then stay set, so a later
        /// capture that skips pho_start reuses those paths, and the handler deletes the old files
        /// first.
        /// </summary>
        internal string curr_capturepho_savepath_full;
        /// <summary>
        /// The working copy of the latest photo. The handlers fill it from the camera, then
        /// CheckImgFilter, the simulation methods and manual mode may each replace it in turn. The
        /// last value is what reaches After_PhotoCaptured or the device-trigger file.
        /// </summary>
        internal byte[] curr_capturepho_savepath_full_bytes;
        internal string curr_capturepho_savepath_cut;
        internal string curr_capturepho_savepath;
        internal string curr_capturepho_savepath_thumb;

        /// <summary>
        /// The six video paths are written together by video_start or video_start_canon and read by
        /// the video handlers and sim_live_recording. They must be set before the camera returns
        /// the clip, or the handlers delete and transfer using whatever values the previous
        /// recording left.
        /// </summary>
        private string curr_capturevideo_savepath_full;
        private string curr_capturevideo_savepath_cut;
        private string curr_capturevideo_savepath_cut_frame_first;
        private string curr_capturevideo_savepath_cut_frame_last;
        private string curr_capturevideo_savepath_cut_frame_first_thumb;
        private string curr_capturevideo_savepath_cut_frame_last_thumb;

        /// <summary>
        /// Stepped by both simulation methods through 1, 2, 3 and back to 1: the increment that
        /// reaches 4 resets it to 1.
        /// </summary>
        static int crnum = 0;
        private static int idxtmp = 0;
        /// <summary>
        /// Holds the source image that the simulation methods draw on. get_simulate_img falls back
        /// to the test file only while this is still null, so once an image has been loaded, or
        /// stored by get_simulate_img_addtime, it is reused when the sample directory is missing.
        /// </summary>
        private static byte[] pic_last_in_video_tmp = null;
        /// <summary>
        /// Per-instance lock taken around PhotoCaptured by DeviceManager_PhotoCaptured. Native and
        /// remote callbacks do not take it.
        /// </summary>
        private readonly object photo_captured_locker = new object();

        /// <summary>
        /// Returns whether a capture command was issued without an exception, not whether a photo
        /// arrived. The photo itself comes back asynchronously to PhotoCaptured or
        /// do_PhotoCaptured_Canon, which read the four paths stored here. For a camera type other
        /// than CanonNative or Digital the paths are still stored and false is returned.
        /// </summary>
        internal bool pho_start(string camera_pho, string savepathfull, string savepathcut, string savepath, string savepath_thumb, bool isTest = false)
        {
            curr_capturepho_savepath_full = savepathfull;
            curr_capturepho_savepath_cut = savepathcut;
            curr_capturepho_savepath = savepath;
            curr_capturepho_savepath_thumb = savepath_thumb;

            if (GlobalInfo.Curr_Camera_Type== Camera_Type.CanonNative)
            {
                // Camera photo settings are pushed only when the common setting is exactly the
                // string "1". A missing or any other value skips the call, and capture proceeds
                // with the camera's current settings.
                var ison = PhotoApp.Tool.CfgHelper.GetCommonSetVal("enable-real-camera-set-photo") == "1";
                if (ison)
                {
                    PhotoApp.Tool.CfgHelper.set_camera_setting_pho();
                }

                var ret = false;
                // When the native instance has not been created, no capture is attempted and false
                // is returned, although the four paths have already been stored.
                if (CameraControlCanonNative.RemoteCapture.Inst != null)
                {
                    // A null local config selects the manual-focus call. Only a config with
                    // Camera_Pho_AutoFocus set selects pho_start_af_mf.
                    if (GlobalInfo.curr_localcfg!=null && GlobalInfo.curr_localcfg.Camera_Pho_AutoFocus)
                        ret = CameraControlCanonNative.RemoteCapture.Inst.pho_start_af_mf(camera_pho, savepathfull, savepathcut, savepath, savepath_thumb, isTest);
                    else
                        ret = CameraControlCanonNative.RemoteCapture.Inst.pho_start_mf(camera_pho, savepathfull, savepathcut, savepath, savepath_thumb, isTest);
                }
                return ret;
            }

            if (GlobalInfo.Curr_Camera_Type == Camera_Type.Digital)
            {
                // Devices are matched by exact DeviceName, and the first match wins. This relies
                // on OnLoad having set DeviceManager. An unknown name returns false without
                // publishing any capture message.
                var device = Form1Lib.DeviceManager.ConnectedDevices.FirstOrDefault(a => a.DeviceName == camera_pho);
                if (device == null) return false;
                // Webcams have no shutter file to return, so they are captured from the live
                // stream. isTest is passed as CaptureFromLive's needRestartLive argument and
                // decides whether the marker file is written.
                if (device is WebCameraDevice)
                {
                    return CaptureFromLive(device, isTest);
                }

                // Only CanonSDKBase devices get the optional photo-settings push. Every other
                // device type goes straight to Capture with the same arguments.
                if (device is CameraControl.Devices.Canon.CanonSDKBase)
                {
                    var ison = PhotoApp.Tool.CfgHelper.GetCommonSetVal("enable-real-camera-set-photo") == "1";
                    if (ison)
                    {
                        PhotoApp.Tool.CfgHelper.set_camera_setting_pho();
                    }

                    return Capture(device, isTest);
                }
                else{
                    return Capture(device, isTest);
                }
            }
            return false;
        }
        /// <summary>
        /// Each raw path is expanded by GetFmtName, made absolute and has its directory ensured
        /// before the remote helper is called. The helper receives paths formatted again from the
        /// raw arguments rather than the stored fields. The photo later returns through
        /// do_PhotoCaptured_Remote, which reads the stored fields.
        /// </summary>
        internal bool pho_start_remote(string host, int port, string savepathfull, string savepathcut, string savepath, string savepath_thumb, bool isTest = false)
        {
            curr_capturepho_savepath_full = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(savepathfull));
            curr_capturepho_savepath_cut = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(savepathcut));
            curr_capturepho_savepath = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(savepath));
            curr_capturepho_savepath_thumb = FileNameHelper.absolutePath(FileNameHelper.GetFmtName(savepath_thumb));
            FileNameHelper.CheckDir(curr_capturepho_savepath_full);
            FileNameHelper.CheckDir(curr_capturepho_savepath_cut);
            FileNameHelper.CheckDir(curr_capturepho_savepath);
            FileNameHelper.CheckDir(curr_capturepho_savepath_thumb);

            return Lib.CameraRemote.CameraRemoteHelper.pho_start(host, port, FileNameHelper.absolutePath(FileNameHelper.GetFmtName(savepathfull)), FileNameHelper.absolutePath(FileNameHelper.GetFmtName(savepathcut)), FileNameHelper.absolutePath(FileNameHelper.GetFmtName(savepath)), FileNameHelper.absolutePath(FileNameHelper.GetFmtName(savepath_thumb)), isTest);
        }

        /// <summary>
        /// One LiveViewFormLib per camera name, created on the first live_start for that name and
        /// reused afterwards. live_stop only acts on names present here. No method in this class
        /// removes an entry.
        /// </summary>
        private Dictionary<string, LiveViewFormLib> key_device_dict = new Dictionary<string, LiveViewFormLib>();

        /// <summary>
        /// Set once by OnLoad. pho_start's Digital branch, live_start, Capture's device re-lookup,
        /// video_start and video_stop all dereference it, so on the native or remote path, where
        /// OnLoad never runs, those calls throw.
        /// </summary>
        public static CameraDeviceManager DeviceManager { get; set; }


        public string FolderForPhotos { get; set; }

        public Form1Lib()
        {

        }

        /// <summary>
        /// Wires the CameraDeviceManager backend. Handlers are attached before ConnectToCamera is
        /// queued, so connect and capture events from the first connection are not missed.
        /// </summary>
        internal void OnLoad()
        {
            // The static guard makes repeated calls harmless, but it also blocks this method if
            // OnLoad_Canon or OnLoad_Remote ran first.
            if (!firstLoad) return;
            firstLoad = false;

            try
            {
                DeviceManager = new CameraDeviceManager(null);

                DeviceManager.CameraConnected += DeviceManager_CameraConnected;
                DeviceManager.PhotoCaptured += DeviceManager_PhotoCaptured;
                DeviceManager.CameraDisconnected += DeviceManager_CameraDisconnected;
                // Both flags are set before ConnectToCamera runs on the dispatcher, so they are in
                // effect for the first device scan.
                DeviceManager.UseExperimentalDrivers = true;
                DeviceManager.DisableNativeDrivers = false;
                FolderForPhotos = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), "Test");

                try
                {
                    // Captured by both lambdas below. The dispatcher callback sets it once
                    // ConnectToCamera returns, and the watchdog reads it.
                    bool cameraConnDone = false;
                    // A one-shot watchdog on a pool thread. It checks the flag exactly once, 10
                    // seconds after start. If ConnectToCamera finishes at 12 seconds, the timeout
                    // message and box have already been shown. If it finishes at 3 seconds,
                    // nothing is shown.
                    Task.Run(new Action(() => {
                        Thread.Sleep(10000);
                        if (!cameraConnDone)
                        {
                            var msg = "在长时间等待后，相机模块仍未完成加载，您可以尝试 重启相机 或 重启电脑。";
                            MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans(msg));
                            MessageBoxExt.Show(msg);
                        }
                    }));

                    // BeginInvoke queues the connect on the UI dispatcher and returns immediately.
                    // The success message below is therefore published as soon as the work is
                    // queued, before any camera has been connected. If OnLoad itself runs on the
                    // UI thread, the connect starts only after OnLoad returns.
                    Application.Current.Dispatcher.BeginInvoke(new ThreadStart(() =>
                    {
                        DeviceManager.ConnectToCamera();//no wait finish
                        cameraConnDone = true;
                    }));

                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.Back_OK, PepeLang.trans("相机模块初始化成功！"));
                    
                }
                catch (Exception ex)
                {
                    // The inner catch covers queuing the watchdog and the dispatcher work. The
                    // outer catch covers creating the manager and attaching handlers. Both only
                    // log, so a failed load leaves firstLoad false and DeviceManager possibly
                    // null.
                    Loger.info("camera", ex);
                }
            }
            catch (Exception ee)
            {
                Loger.info("camera", ee);
            }
        }

        /// <summary>
        /// Starts the native SDK program synchronously on the UI dispatcher and hands it one
        /// callback each for photo file paths, live frames, video item pointers, focus-mode
        /// changes, connects and disconnects. Exceptions thrown inside Program.Main come back
        /// through Invoke and are only logged.
        /// </summary>
        internal void OnLoad_Canon()
        {
            if (!firstLoad)
            {
                return;
            }
            firstLoad = false;

            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    CameraControlCanonNative.Program.Main(
                      new Action<string>( this.do_PhotoCaptured_Canon ), //cr3 full path filename input
                      new Action<byte[]>(bs =>
                        LiveViewFormLib.Do_FrameCome(bs,this.action_live_framecome)), 
                      new Action<IntPtr>(this.do_VideoCaptured_Canon),
                      focusmode =>
                      {
                          // The focus callback only updates the first entry of the current camera
                          // list, and only when the list exists and is not empty. With an empty
                          // list it neither updates the property nor publishes the change.
                          if(GlobalInfo.curr_camera_lst_dig!=null && GlobalInfo.curr_camera_lst_dig.Any())
                          {
                              // The stored FocusMode value is an empty string for every mode
                              // except AF, and for AF it is the string form of
                              // focusmode.GetHashCode(). The message below always carries the hash
                              // string, whatever the mode.
                              GlobalInfo.curr_camera_lst_dig[0].FocusMode = new CameraControl.Devices.Classes.PropertyValue<long> { Value = focusmode!= CameraControlCanonNative.FocusModeType.AF? "" : focusmode.GetHashCode().ToString() };
                              MsgManager.PublishMsgAsyn(PubMsgType.DoEventCommon, "canon-native-focusmode-changed",focusmode.GetHashCode().ToString());
                          }
                        },
                      DeviceManager_CameraConnected_Canon,
                      DeviceManager_CameraDisconnected_Canon);
                 });
            }
            catch (Exception ex)
            {
                Loger.info("camera", ex);
            }
        }

        /// <summary>
        /// Wires the remote helper with the same photo, frame and video callbacks as the native
        /// path. Focus and connection callbacks are null, so the connect and disconnect handlers
        /// here never run and the camera list is not rebuilt for remote cameras.
        /// </summary>
        internal void OnLoad_Remote()
        {
            if (!firstLoad)
            {
                return;
            }
            firstLoad = false;

            try
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    Lib.CameraRemote.CameraRemoteHelper.Init(
                      new Action<string>(this.do_PhotoCaptured_Remote), //cr3 full path filename input
                      new Action<byte[]>(bs =>
                        LiveViewFormLib.Do_FrameCome(bs, this.action_live_framecome)),
                      new Action<IntPtr>(this.do_VideoCaptured_Canon),
                      null,
                      null);

                    // A missing local config gives a null host, and a missing config or port gives
                    // port 0. Connect is called with those values regardless, and any exception is
                    // logged by the catch below.
                    var host= GlobalInfo.curr_localcfg?.remote_device_ip;
                    var port = GlobalInfo.curr_localcfg?.remote_device_port??0;
                    Lib.CameraRemote.CameraRemoteHelper.Connect(host,port);
                });
            }
            catch (Exception ex)
            {
                Loger.info("camera", ex);
            }
        }

        /// <summary>
        /// Looks the device up by exact name and returns silently when it is not connected. A form
        /// is created at most once per camera name, and do_start_live is called on every
        /// invocation, including when live view is already running.
        /// </summary>
        internal void live_start(string curr_camera_live, int liveFrameInterval)
        {
            try
            {
                var device = Form1Lib.DeviceManager.ConnectedDevices.FirstOrDefault(a => a.DeviceName == curr_camera_live);
                if (device == null) return;

                if (!key_device_dict.ContainsKey(curr_camera_live))
                {
                    var live_Form = new LiveViewFormLib(device);
                    key_device_dict[curr_camera_live] = live_Form;
                    // The frame delegate is copied only when the form is created. Changing
                    // this.action_live_framecome later has no effect on this camera's existing
                    // form.
                    key_device_dict[curr_camera_live].action_live_framecome = this.action_live_framecome;
                }
                key_device_dict[curr_camera_live].do_start_live();
            }
            catch (Exception ee)
            {
                Loger.info("camera", ee);
            }
        }

        internal void live_start_canon(string curr_camera_live, int liveFrameInterval)
        {
            try
            {
                // The preview settings are pushed only when the common setting is exactly "1",
                // before live view starts, so the camera is in preview configuration when frames
                // begin.
                var ison = PhotoApp.Tool.CfgHelper.GetCommonSetVal("enable-real-camera-set-preview") == "1";
                if (ison)
                {
                    PhotoApp.Tool.CfgHelper.set_camera_setting_preview();
                }

                // With no native instance nothing is started and nothing is logged. Otherwise the
                // start result is logged and not returned to the caller.
                if (CameraControlCanonNative.RemoteCapture.Inst != null)
                {
                    var ret = CameraControlCanonNative.RemoteCapture.Inst.do_start_live(liveFrameInterval);
                    Loger.info("原生佳能预览启动结果：" + ret.ToString());
                }
            }
            catch (Exception ee)
            {
                Loger.info("camera", ee);
            }
        }

        internal void live_start_remote(string host, string port,int liveFrameInterval)
        {
            try
            {
                // The port arrives as a string and is converted with StaticTool.ValInt. The result
                // is only logged, so the caller cannot tell whether live view started.
                var ret = Lib.CameraRemote.CameraRemoteHelper.do_start_live(host,StaticTool.ValInt(port),liveFrameInterval);
                Loger.info("远程相机预览启动结果："+ret.ToString());
            }
            catch (Exception ee)
            {
                Loger.info("camera", ee);
            }
        }

        internal void live_stop(string curr_camera_live)
        {
            try
            {
                // Names never passed to live_start have no form, so the method returns without
                // clearing cam_live_going for them.
                if (!key_device_dict.ContainsKey(curr_camera_live)) return;

                Loger.info("camera", "准备停止预览4");
                key_device_dict[curr_camera_live].StopLiveView();
                Loger.info("camera", "成功停止预览4");

                // Reached only when StopLiveView did not throw. After a failed stop the flag keeps
                // its previous value.
                CameraManager.cam_live_going[curr_camera_live] =false;
            }
            catch (Exception ee)
            {
                Loger.info("camera", ee);
            }
        }

        internal void live_stop_canon(string curr_camera_live)
        {
            try
            {

                Loger.info("camera", "准备停止预览4");
                // Unlike live_stop, the live flag below is cleared even when no native instance
                // exists and nothing was stopped.
                if (CameraControlCanonNative.RemoteCapture.Inst != null)
                    CameraControlCanonNative.RemoteCapture.Inst.do_stop_live();
                Loger.info("camera", "成功停止预览4");

                CameraManager.cam_live_going[curr_camera_live] = false;
            }
            catch (Exception ee)
            {
                Loger.info("camera", ee);
            }
        }

        internal void live_stop_remote(string curr_camera_live)
        {
            try
            {

                Loger.info("camera", "准备停止预览4");
                // The remote helper is stopped without a host or port, so the stop applies to
                // whatever connection the helper holds. curr_camera_live is used only as the key
                // of the flag.
                Lib.CameraRemote.CameraRemoteHelper.do_stop_live();
                Loger.info("camera", "成功停止预览4");

                CameraManager.cam_live_going[curr_camera_live] = false;
            }
            catch (Exception ee)
            {
                Loger.info("camera", ee);
            }
        }

        /// <summary>
        /// 相机返回文件的接收处理：视频或照片
        /// </summary>
        /// <param name="o"></param>
        private void PhotoCaptured(object o)
        {
            // Takes object because it is run from a pool thread with the event arguments. A null
            // or mistyped argument is reported to the UI log and dropped.
            var eventArgs = o as PhotoCapturedEventArgs;
            if (eventArgs == null)
            {
                MainWindow.log_ui_action_camera?.Invoke("相机返回图片，进入接收处理，参数无效");
                return;
            }

            try
            {
                // Routing is by file-name extension only. "clip.MP4" yields ".mp4" and goes to
                // do_VideoCaptured, while "shot.JPG" or a name without an extension goes to
                // do_PhotoCaptured.
                if (IsVideoFile(eventArgs.FileName))
                {
                    do_VideoCaptured(o);
                    return;
                }
                else
                {
                    do_PhotoCaptured(o);
                }
            }
            catch (Exception ee)
            {
                MainWindow.log_ui_action_camera?.Invoke("PhotoCaptured异常了");
                Loger.info("camera", ee);
            }
        }

        /// <summary>
        /// 原生佳能接收处理
        /// </summary>
        /// <param name="filename"></param>
        internal void do_PhotoCaptured_Canon(string filename)
        {
            // Handles a file path from the native SDK. It rejects raw files, routes by trigger
            // mode, moves the file to the stored full path, filters and optionally replaces the
            // bytes, then passes everything to After_PhotoCaptured.
            try
            {
                Loger.info("收到了佳能原生图片："+filename);
                // Published before any check, so subscribers waiting for the camera to finish are
                // released even when the photo is then rejected as raw or dropped by the trigger
                // state.
                MsgManager.PublishMsgToSubscriber_NoWait("camera-capture-pho-camera-end");//pho pho_start

                // The test is case-insensitive, so "A.CR3" is rejected too. The file is left where
                // the SDK wrote it and nothing is passed on.
                var isRaw = filename.ToLower().EndsWith(".cr3");
                if (isRaw)
                {
                    Loger.error("接收到了cr3格式的图片，请检查相机设置，不要存储为raw格式！");
                    return;
                }

                try
                {
                    //[by machine_trigger] 全部使用机器配置方式
                    if (PhoTriggerByDevice.is_by_device_trigger())
                    {
                        // The trigger state is reset before handing off, so the next photo is
                        // classified afresh. The device-trigger handler then writes to its own
                        // unique cache file and does not use the stored paths.
                        PhoTriggerByDevice.reset_trigger_state();
                        do_PhotoCaptured_Canon_ByDevice(filename);
                        return;
                    }

                    //[by page-button] 点击拍照按钮方式
                    if (!PhoTriggerByDevice.is_by_pagebutton_trigger())
                    {
                        // A photo that matches neither trigger mode is discarded after the reset.
                        // The SDK file is not moved or deleted.
                        PhoTriggerByDevice.reset_trigger_state();
                        return;
                    }

                    // LastIndexOf throws if the name has no dot. The inner catch then logs it and
                    // this photo is not passed on.
                    string extension = filename.Substring(filename.LastIndexOf("."));
                    // A 17-digit name down to milliseconds, so a capture at 09:05:03.007 ends in
                    // "090503007". Two captures in the same millisecond would get the same name.
                    string fileName = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                    // Only an empty full path triggers regeneration, and then all four paths are
                    // replaced together, even if the cut, main or thumb path had been set.
                    if (string.IsNullOrWhiteSpace(this.curr_capturepho_savepath_full))
                    {
                        this.curr_capturepho_savepath_full = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory + FileNameHelper.GetFmtName(@"{cache-dir-name}\init-full"),  fileName + extension);
                        this.curr_capturepho_savepath_cut = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory + FileNameHelper.GetFmtName(@"{cache-dir-name}\init-cut"),  fileName + extension);
                        this.curr_capturepho_savepath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory + FileNameHelper.GetFmtName(@"{cache-dir-name}\init"),  fileName + extension);
                        this.curr_capturepho_savepath_thumb = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory + FileNameHelper.GetFmtName(@"{cache-dir-name}\thumb"), fileName + extension);
                    }
                    // Old outputs at the four paths are removed first, so later steps and anything
                    // that checks for these files cannot mistake a previous photo for this one.
                    // CheckDir then ensures each target directory exists.
                    if (File.Exists(this.curr_capturepho_savepath_full)) StaticTool.Try_Delete(this.curr_capturepho_savepath_full);
                    if (File.Exists(this.curr_capturepho_savepath_cut)) StaticTool.Try_Delete(this.curr_capturepho_savepath_cut);
                    if (File.Exists(this.curr_capturepho_savepath)) StaticTool.Try_Delete(this.curr_capturepho_savepath);
                    if (File.Exists(this.curr_capturepho_savepath_thumb)) StaticTool.Try_Delete(this.curr_capturepho_savepath_thumb);
                    FileNameHelper.CheckDir(this.curr_capturepho_savepath_full);
                    FileNameHelper.CheckDir(this.curr_capturepho_savepath_cut);
                    FileNameHelper.CheckDir(this.curr_capturepho_savepath);
                    FileNameHelper.CheckDir(this.curr_capturepho_savepath_thumb);

                    Loger.info("camera", "准备读取图片到缓存");
                    // The bytes are read before the move, so the buffer holds the SDK file's
                    // content even if the move below fails.
                    curr_capturepho_savepath_full_bytes = File.ReadAllBytes(filename);
                    Loger.info("camera", "完成读取图片到缓存");

                    StaticTool.Try_Delete(FileNameHelper.absolutePath(this.curr_capturepho_savepath_full));
                    // The file at the full path is the unfiltered original. CheckImgFilter
                    // afterwards changes only the in-memory bytes, which are what
                    // After_PhotoCaptured receives.
                    StaticTool.Try_Move_To(filename,FileNameHelper.absolutePath(this.curr_capturepho_savepath_full));

                    CheckImgFilter();
                }
                catch (Exception ex)
                {
                    Loger.error(ex.Message);
                    return;
                }

                // The two overlays exclude each other. sim_live or log_sim_pho replace the photo
                // with a stamped sample image, otherwise add_time_live or the "add_time_pho" log
                // switch stamp the real photo. Exceptions here skip the hand-off below.
                if (GlobalInfo.sim_live || Loger.log_sim_pho)
                {
                    get_simulate_img(curr_capturepho_savepath_full_bytes);
                }
                else if (GlobalInfo.add_time_live || Loger.lns_all.Contains("add_time_pho"))
                {
                    get_simulate_img_addtime(curr_capturepho_savepath_full_bytes);
                }

                // Manual mode runs after the filter and the simulation, so the manual file's bytes
                // replace whatever those produced.
                if (ManualTaskManager.manual_mode_going)
                {
                    curr_capturepho_savepath_full_bytes = File.ReadAllBytes(ManualTaskManager.manual_file_init);
                }

                // This runs only when the inner try succeeded, because the fields are reused
                // across calls.
                PhotoApp.Tool.CameraManager.After_PhotoCaptured(action_pho_done_small, action_pho_done, curr_capturepho_savepath_full_bytes, curr_capturepho_savepath_full, curr_capturepho_savepath_cut, curr_capturepho_savepath, curr_capturepho_savepath_thumb);
            }
            catch (Exception ee)
            {
                // Catches failures from publishing, simulation, manual-file reads and the
                // hand-off. They are only logged, so the pipeline silently misses that photo.
                Loger.error(ee);
            }
        }

        /// <summary>
        /// 远程相机接收处理
        /// </summary>
        /// <param name="filename"></param>
        internal void do_PhotoCaptured_Remote(string filename)
        {
            // Follows the same steps as do_PhotoCaptured_Canon but has no raw-format check and no
            // trigger-mode routing, so every received file goes through the page-button pipeline.
            try
            {
                Loger.info("收到了远程图片：" + filename);
                MsgManager.PublishMsgToSubscriber_NoWait("camera-capture-pho-camera-end");//pho pho_start

                try
                {
                    // As on the native path, a name without a dot makes Substring throw. The inner
                    // catch logs the message and the photo is not passed on.
                    var extension = filename.Substring(filename.LastIndexOf("."));
                    var fileName = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                    // Empty stored paths are replaced with timestamped cache paths, which happens
                    // when a photo arrives without a preceding pho_start_remote.
                    if (string.IsNullOrWhiteSpace(this.curr_capturepho_savepath_full))
                    {
                        this.curr_capturepho_savepath_full = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory + FileNameHelper.GetFmtName(@"{cache-dir-name}\init-full"),fileName+extension);
                        this.curr_capturepho_savepath_cut = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory + FileNameHelper.GetFmtName(@"{cache-dir-name}\init-cut"), fileName + extension);
                        this.curr_capturepho_savepath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory + FileNameHelper.GetFmtName(@"{cache-dir-name}\init"), fileName + extension);
                        this.curr_capturepho_savepath_thumb = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory + FileNameHelper.GetFmtName(@"{cache-dir-name}\thumb"), fileName + extension);
                    }
                    // Removing stale outputs before CheckDir keeps a previous photo from being
                    // taken for this one by anything that looks for these files.
                    if (File.Exists(this.curr_capturepho_savepath_full)) StaticTool.Try_Delete(this.curr_capturepho_savepath_full);
                    if (File.Exists(this.curr_capturepho_savepath_cut)) StaticTool.Try_Delete(this.curr_capturepho_savepath_cut);
                    if (File.Exists(this.curr_capturepho_savepath)) StaticTool.Try_Delete(this.curr_capturepho_savepath);
                    if (File.Exists(this.curr_capturepho_savepath_thumb)) StaticTool.Try_Delete(this.curr_capturepho_savepath_thumb);
                    FileNameHelper.CheckDir(this.curr_capturepho_savepath_full);
                    FileNameHelper.CheckDir(this.curr_capturepho_savepath_cut);
                    FileNameHelper.CheckDir(this.curr_capturepho_savepath);
                    FileNameHelper.CheckDir(this.curr_capturepho_savepath_thumb);


                    Loger.info("camera", "准备读取图片到缓存");
                    // Read before the file is moved, so the in-memory copy comes from the received
                    // path.
                    curr_capturepho_savepath_full_bytes = File.ReadAllBytes(filename);
                    Loger.info("camera", "完成读取图片到缓存");

                    StaticTool.Try_Delete(FileNameHelper.absolutePath(this.curr_capturepho_savepath_full));
                    StaticTool.Try_Move_To(filename, FileNameHelper.absolutePath(this.curr_capturepho_savepath_full));

                    // Filtering affects only the buffer. The moved file at the full path stays as
                    // received.
                    CheckImgFilter();
                }
                catch (Exception ex)
                {
                    Loger.error(ex.Message);
                    return;
                }

                // The same exclusive overlay choice as the native handler: a sample image when
                // simulating, otherwise a time stamp when enabled.
                if (GlobalInfo.sim_live || Loger.log_sim_pho)
                {
                    get_simulate_img(curr_capturepho_savepath_full_bytes);
                }
                else if (GlobalInfo.add_time_live || Loger.lns_all.Contains("add_time_pho"))
                {
                    get_simulate_img_addtime(curr_capturepho_savepath_full_bytes);
                }

                // Manual mode takes priority over the filtered or simulated bytes because it is
                // applied last.
                if (ManualTaskManager.manual_mode_going)
                {
                    curr_capturepho_savepath_full_bytes = File.ReadAllBytes(ManualTaskManager.manual_file_init);
                }

                // Reached only when the inner try completed, so a failed read or move never
                // reaches the downstream pipeline with stale paths.
                PhotoApp.Tool.CameraManager.After_PhotoCaptured(action_pho_done_small, action_pho_done, curr_capturepho_savepath_full_bytes, curr_capturepho_savepath_full, curr_capturepho_savepath_cut, curr_capturepho_savepath, curr_capturepho_savepath_thumb);
            }
            catch (Exception ee)
            {
                Loger.error(ee);
            }
        }

        /// <summary>
        /// 原生佳能接收处理-设备触发
        /// </summary>
        /// <param name="filename"></param>
        internal void do_PhotoCaptured_Canon_ByDevice(string filename)
        {
            // Handles a native photo whose trigger came from the machine rather than the page
            // button. The bytes are saved under a fresh unique cache path and passed to
            // PhoTriggerByDevice.simulate_receive_one_pho, with no use of the stored photo paths
            // and no simulation overlay.
            try
            {
                Loger.info("收到了佳能原生图片：" + filename);
                // Published again here, so a device-triggered native photo announces the end
                // message twice: once in do_PhotoCaptured_Canon and once here.
                MsgManager.PublishMsgToSubscriber_NoWait("camera-capture-pho-camera-end");//pho pho_start

                var isRaw = filename.ToLower().EndsWith(".cr3");
                if (isRaw)
                {
                    Loger.error("接收到了cr3格式的图片，请检查相机设置，不要存储为raw格式！");
                    return;
                }

                // A new GUID per photo makes the cache path unique, so simultaneous
                // device-triggered photos do not overwrite each other. The path is BaseDirectory +
                // "cache\" + the 36-character GUID, with no extension.
                string uid = System.Guid.NewGuid().ToString();
                string dir = AppDomain.CurrentDomain.BaseDirectory + @"cache\" + uid;
                FileNameHelper.CheckDir(dir);

                try
                {
                    Loger.info("camera", "准备读取图片到缓存");
                    curr_capturepho_savepath_full_bytes = File.ReadAllBytes(filename);
                    Loger.info("camera", "完成读取图片到缓存");

                    // The SDK file is removed once its bytes are in memory. From here on the photo
                    // exists only in the buffer until it is written below.
                    StaticTool.Try_Delete(filename);

                    CheckImgFilter();
                }
                catch (Exception ex)
                {
                    Loger.error(ex.Message);
                    return;
                }

                // Manual mode replaces the received bytes before they are written, so the trigger
                // consumer receives the manual file's content.
                if (ManualTaskManager.manual_mode_going)
                {
                    curr_capturepho_savepath_full_bytes = File.ReadAllBytes(ManualTaskManager.manual_file_init);
                }

                // The cached bytes, filtered or manual, are written out.
                File.WriteAllBytes(dir, curr_capturepho_savepath_full_bytes);

                // Runs only when the write above succeeded. Any failure goes to the outer catch
                // and the trigger consumer receives nothing.
                PhoTriggerByDevice.simulate_receive_one_pho(dir);
            }
            catch (Exception ee)
            {
                Loger.error(ee);
            }
        }

        /// <summary>
        /// 相机照片接收处理
        /// </summary>
        /// <param name="o"></param>
        private void do_PhotoCaptured(object o)
        {
            // Handles a photo event from a managed device. It routes by trigger mode, then
            // transfers the image from the camera into memory, filters it, saves it to the stored
            // full path, releases the camera object and hands the result on.
            var eventArgs = o as PhotoCapturedEventArgs;
            if (eventArgs == null)
            {
                MainWindow.log_ui_action_camera?.Invoke("相机返回图片，进入接收处理，参数无效");
                return;
            }

            try
            {
                //[by machine_trigger] 全部使用机器配置方式
                if (PhoTriggerByDevice.is_by_device_trigger())
                {
                    // Resetting before the hand-off keeps the next event from inheriting this
                    // trigger state.
                    PhoTriggerByDevice.reset_trigger_state();
                    do_PhotoCaptured_ByDevice(o);
                    return;
                }

                //[by page-button] 点击拍照按钮方式
                if (!PhoTriggerByDevice.is_by_pagebutton_trigger())
                {
                    // A photo that matches neither trigger mode is dropped after the reset without
                    // publishing the end message. Its camera object is not transferred or released
                    // here.
                    PhoTriggerByDevice.reset_trigger_state();
                    return;
                }

                // Unlike the native handler, the end message is published only after the trigger
                // checks. Device-triggered photos publish it inside do_PhotoCaptured_ByDevice.
                MsgManager.PublishMsgToSubscriber_NoWait("camera-capture-pho-camera-end");//pho pho_start
                // Raw files end the handler without a log entry, and the camera object is left as
                // is.
                var isRaw = eventArgs.FileName.ToLower().EndsWith(".cr3");
                if (isRaw)
                {
                    return;
                }

                try
                {
                    // As in the native handler, a camera file name without a dot makes Substring
                    // throw, and the catch below releases the object and clears the busy flag.
                    string extension = eventArgs.FileName.Substring(eventArgs.FileName.LastIndexOf("."));
                    string fileName = DateTime.Now.ToString("yyyyMMddHHmmssfff");
                    // Regeneration happens only when the full path is empty, and then the cut,
                    // main and thumb paths are replaced too, using the camera file's extension.
                    if (string.IsNullOrWhiteSpace(this.curr_capturepho_savepath_full))
                    {
                        this.curr_capturepho_savepath_full = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory + FileNameHelper.GetFmtName(@"{cache-dir-name}\init-full"), fileName + extension);
                        this.curr_capturepho_savepath_cut = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory + FileNameHelper.GetFmtName(@"{cache-dir-name}\init-cut"), fileName + extension);
                        this.curr_capturepho_savepath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory + FileNameHelper.GetFmtName(@"{cache-dir-name}\init"), fileName + extension);
                        this.curr_capturepho_savepath_thumb = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory + FileNameHelper.GetFmtName(@"{cache-dir-name}\thumb"), fileName + extension);
                    }
                    // Existing files at the four targets are deleted so that the file written
                    // below is the only one at the full path.
                    if (File.Exists(this.curr_capturepho_savepath_full)) StaticTool.Try_Delete(this.curr_capturepho_savepath_full);
                    if (File.Exists(this.curr_capturepho_savepath_cut)) StaticTool.Try_Delete(this.curr_capturepho_savepath_cut);
                    if (File.Exists(this.curr_capturepho_savepath)) StaticTool.Try_Delete(this.curr_capturepho_savepath);
                    if (File.Exists(this.curr_capturepho_savepath_thumb)) StaticTool.Try_Delete(this.curr_capturepho_savepath_thumb);
                    FileNameHelper.CheckDir(this.curr_capturepho_savepath_full);
                    FileNameHelper.CheckDir(this.curr_capturepho_savepath_cut);
                    FileNameHelper.CheckDir(this.curr_capturepho_savepath);
                    FileNameHelper.CheckDir(this.curr_capturepho_savepath_thumb);

                    // Marks the device busy during the transfer so other code that checks the busy
                    // state waits. Both the failure path and the normal path below clear it again.
                    CameraManager.SetDeviceBusy_True(eventArgs.CameraDevice);

                    Loger.info("camera", "准备读取图片到缓存");
                    //不直接到存文件， 是读的数据写的文件
                    this.curr_capturepho_savepath_full_bytes = eventArgs.CameraDevice.TransferFile(eventArgs.Handle);
                    Loger.info("camera", "完成读取图片到缓存");

                    // The filter runs before the null check. When the in-memory transfer returned
                    // null, the fallback below fills the buffer from the file and the result stays
                    // unfiltered.
                    CheckImgFilter();

                    // A null byte result triggers a second transfer straight to the full path,
                    // whose content is then read back so the buffer is filled in either case.
                    if (this.curr_capturepho_savepath_full_bytes == null)
                    {
                        Loger.info("camera", "准备读取图片到文件");
                        eventArgs.CameraDevice.TransferFile(eventArgs.Handle, this.curr_capturepho_savepath_full);
                        Loger.info("camera", "完成读取图片到文件");
                        this.curr_capturepho_savepath_full_bytes = File.ReadAllBytes(this.curr_capturepho_savepath_full);
                    }
                    else
                    {
                        //准备存储了，毕竟用户会用这个文件来判断拍照是否成功
                        File.WriteAllBytes(FileNameHelper.absolutePath(this.curr_capturepho_savepath_full), this.curr_capturepho_savepath_full_bytes);
                    }
                    // Clears the device's progress value after a transfer that did not throw.
                    eventArgs.CameraDevice.TransferProgress = 0;
                }
                catch (Exception ex)
                {
                    // On any transfer failure the camera object is still released and the busy
                    // flag cleared, then the handler returns without calling After_PhotoCaptured.
                    Loger.info("camera", ex.Message);
                    ReleasePhotoInCamera(eventArgs);
                    CameraManager.SetDeviceBusy_False(eventArgs.CameraDevice);
                    return;
                }

                //释放拍摄缓存
                ReleasePhotoInCamera(eventArgs);

                // The busy flag is cleared only after the camera object has been deleted or
                // released, so another capture does not start while the camera still holds it.
                CameraManager.SetDeviceBusy_False(eventArgs.CameraDevice);

                // The overlays run after the camera is released. Unlike the native and remote
                // handlers, no manual-mode override follows here.
                if (GlobalInfo.sim_live || Loger.log_sim_pho)
                {
                    get_simulate_img(curr_capturepho_savepath_full_bytes);
                }
                else if (GlobalInfo.add_time_live || Loger.lns_all.Contains("add_time_pho"))
                {
                    get_simulate_img_addtime(curr_capturepho_savepath_full_bytes);
                }

                // Hands the final bytes and the four stored paths downstream. The file at the full
                // path holds the bytes as they were before any simulation overlay.
                PhotoApp.Tool.CameraManager.After_PhotoCaptured(action_pho_done_small, action_pho_done, curr_capturepho_savepath_full_bytes, curr_capturepho_savepath_full, curr_capturepho_savepath_cut, curr_capturepho_savepath, curr_capturepho_savepath_thumb);
            }
            catch (Exception ee)
            {
                Loger.info("camera", ee);
            }
        }

        /// <summary>
        /// 对照片应用选定的滤镜
        /// </summary>
        void CheckImgFilter()
        {
            // The filter runs only when a config exists, its target width is above 0, and the
            // selected filter differs from FilterType.None's hash value. With width 0, or the None
            // value selected, the buffer is left untouched.
            if (GlobalInfo.curr_localcfg != null && GlobalInfo.curr_localcfg.Camera_Pho_Size_Init.Width > 0 && GlobalInfo.curr_localcfg.selected_filter_value!= FilterType.None.GetHashCode())
            {
                // Declared before the try so the catch can name the filter in its log line even
                // when the failure happened after the description lookup.
                var dp = "";
                try
                {
                    dp = StaticTool.GetEnumDescription((FilterType)GlobalInfo.curr_localcfg.selected_filter_value);
                    Loger.info("开始对照片应用滤镜：" + dp);
                    int targetWidth = GlobalInfo.curr_localcfg.Camera_Pho_Size_Init.Width;
                    int targetHeight = GlobalInfo.curr_localcfg.Camera_Pho_Size_Init.Height;
                    // The buffer is replaced only when ApplyFilter returns. If it throws, the
                    // catch leaves the previous bytes in place, so a failed filter passes the
                    // unfiltered photo on.
                    curr_capturepho_savepath_full_bytes = ImageFilterProcessor.ApplyFilter(curr_capturepho_savepath_full_bytes, targetWidth, targetHeight, (FilterType)GlobalInfo.curr_localcfg.selected_filter_value,GlobalInfo.curr_localcfg.selected_filter_name);
                    Loger.info("完成对照片应用滤镜：" + dp);
                }
                catch (Exception ee)
                {
                    Loger.info("应用滤镜时发生了异常：" + dp);
                    Loger.error(ee);
                }
            }
        }
        /// <summary>
        /// 释放相机内存中保存的图像缓存
        /// </summary>
        /// <param name="eventArgs"></param>
        private void ReleasePhotoInCamera(PhotoCapturedEventArgs eventArgs)
        {
            // Captures taken after Capture set CaptureInSdRam to true skip the delete from camera
            // storage. Otherwise the captured object is removed by its handle.
            if (!eventArgs.CameraDevice.CaptureInSdRam)
            {
                try
                {
                    Loger.info("camera", "准备删除图片缓存");
                    eventArgs.CameraDevice.DeleteObject(new DeviceObject { Handle = eventArgs.Handle });
                    Loger.info("camera", "完成删除图片缓存");
                }
                catch (Exception ee)
                {
                    Loger.info("camera", ee);
                }
            }
            // The release is in its own try, so it is attempted even when the delete failed. Both
            // failures are only logged.
            try
            {
                Loger.info("camera", "准备释放图片缓存");
                eventArgs.CameraDevice.ReleaseResurce(eventArgs.Handle);
                Loger.info("camera", "完成释放图片缓存");
            }
            catch (Exception ee)
            {
                Loger.info("camera", ee);
            }
        }

        private void do_PhotoCaptured_ByDevice(object o)
        {
            // Device-triggered counterpart of do_PhotoCaptured. It transfers the image to a unique
            // cache path, filters it, writes it there and passes that path to PhoTriggerByDevice,
            // without touching the stored photo paths.
            var eventArgs = o as PhotoCapturedEventArgs;
            if (eventArgs == null)
            {
                MainWindow.log_ui_action_camera?.Invoke("相机返回图片，进入接收处理，参数无效");
                return;
            }

            try
            {
                MsgManager.PublishMsgToSubscriber_NoWait("camera-capture-pho-camera-end");//pho pho_start
                // Raw files return right after the end message, so neither a cache file nor a
                // trigger hand-off is produced for them.
                var isRaw = eventArgs.FileName.ToLower().EndsWith(".cr3");
                if (isRaw)
                {
                    return;
                }

                // BaseDirectory + "cache\" + a new 36-character GUID, unique per photo, so
                // concurrent device triggers cannot collide.
                string uid = System.Guid.NewGuid().ToString();
                string dir = AppDomain.CurrentDomain.BaseDirectory + @"cache\" + uid;
                FileNameHelper.CheckDir(dir);
                try
                {
                    // Marks the device busy for the transfer. The flag is cleared below even when
                    // the transfer throws, because this catch does not return.
                    CameraManager.SetDeviceBusy_True(eventArgs.CameraDevice);

                    Loger.info("camera", "准备读取图片到缓存");
                    //不直接到存文件， 是读的数据写的文件
                    this.curr_capturepho_savepath_full_bytes = eventArgs.CameraDevice.TransferFile(eventArgs.Handle);
                    Loger.info("camera", "完成读取图片到缓存");

                    if (this.curr_capturepho_savepath_full_bytes == null)
                    {
                        // When the in-memory transfer yields null, the camera writes straight to
                        // the cache path and the bytes are read back from it.
                        eventArgs.CameraDevice.TransferFile(eventArgs.Handle, dir);
                        this.curr_capturepho_savepath_full_bytes = File.ReadAllBytes(dir);
                    }

                    CheckImgFilter();
                    // The filtered bytes are written over the cache path, so, unlike the
                    // page-button handler, the saved file matches the filtered buffer.
                    File.WriteAllBytes(dir, curr_capturepho_savepath_full_bytes);
                    eventArgs.CameraDevice.TransferProgress = 0;
                }
                catch (Exception ex)
                {
                    // The failure is only logged and execution continues, so the release and
                    // busy-clear below always run. If no file was written, the existence check
                    // stops the hand-off.
                    Loger.info("camera", ex.Message);
                }

                //释放拍摄缓存
                ReleasePhotoInCamera(eventArgs);

                CameraManager.SetDeviceBusy_False(eventArgs.CameraDevice);

                // Passes the photo on only when the cache file exists, which also skips photos
                // whose transfer or write failed before the file was created.
                if (File.Exists(dir))
                {
                    PhoTriggerByDevice.simulate_receive_one_pho(dir);
                }
            }
            catch (Exception ee)
            {
                Loger.info("camera", ee);
            }
        }

        /// <summary>
        /// 视频录制返回处理
        /// </summary>
        /// <param name="o"></param>
        private void do_VideoCaptured(object o)
        {
            // Handles a video event from a managed device. It clears the six output paths set by
            // video_start, waits for the device, transfers the clip to the full path, releases the
            // camera object and calls After_VideoCaptured.
            var eventArgs = o as PhotoCapturedEventArgs;
            if (eventArgs == null)
            {
                MainWindow.log_ui_action_camera?.Invoke("相机返回视频，进入接收处理，参数无效");
                return;
            }

            try
            {
                MainWindow.log_ui_action_camera?.Invoke("相机返回视频，进入接收处理");
                // Published before any transfer, so waiting subscribers are released even if the
                // transfer below fails.
                MsgManager.PublishMsgToSubscriber_NoWait("camera-capture-video-camera-end");

                // A name without a dot throws here, and the outer catch logs it, so neither the
                // transfer nor the hand-off happens for that clip.
                string extension = eventArgs.FileName.Substring(eventArgs.FileName.LastIndexOf("."));

                // All six derived outputs are removed first, so After_VideoCaptured never finds
                // frames or cuts from a previous clip at these paths.
                if (File.Exists(this.curr_capturevideo_savepath_full)) StaticTool.Try_Delete(this.curr_capturevideo_savepath_full);
                if (File.Exists(this.curr_capturevideo_savepath_cut)) StaticTool.Try_Delete(this.curr_capturevideo_savepath_cut);
                if (File.Exists(this.curr_capturevideo_savepath_cut_frame_first)) StaticTool.Try_Delete(this.curr_capturevideo_savepath_cut_frame_first);
                if (File.Exists(this.curr_capturevideo_savepath_cut_frame_last)) StaticTool.Try_Delete(this.curr_capturevideo_savepath_cut_frame_last);
                if (File.Exists(this.curr_capturevideo_savepath_cut_frame_first_thumb)) StaticTool.Try_Delete(this.curr_capturevideo_savepath_cut_frame_first_thumb);
                if (File.Exists(this.curr_capturevideo_savepath_cut_frame_last_thumb)) StaticTool.Try_Delete(this.curr_capturevideo_savepath_cut_frame_last_thumb);
                FileNameHelper.CheckDir(this.curr_capturevideo_savepath_full);
                FileNameHelper.CheckDir(this.curr_capturevideo_savepath_cut);
                FileNameHelper.CheckDir(this.curr_capturevideo_savepath_cut_frame_first);
                FileNameHelper.CheckDir(this.curr_capturevideo_savepath_cut_frame_last);
                FileNameHelper.CheckDir(this.curr_capturevideo_savepath_cut_frame_first_thumb);
                FileNameHelper.CheckDir(this.curr_capturevideo_savepath_cut_frame_last_thumb);

                // Waits up to 3000 ms for a busy device, then proceeds and marks it busy
                // regardless of whether the wait ended with the device idle.
                if (eventArgs.CameraDevice.IsBusy)
                {//如果相机忙碌的话，则等待3秒
                    CameraManager.WaitBusy(eventArgs.CameraDevice,3000);
                }
                CameraManager.SetDeviceBusy_True(eventArgs.CameraDevice);

                try
                {
                    Loger.info("camera", "准备读取视频到文件：" + this.curr_capturevideo_savepath_full);
                    // The transfer writes straight to the full path. A failure is logged and
                    // processing continues.
                    eventArgs.CameraDevice.TransferFile(eventArgs.Handle, this.curr_capturevideo_savepath_full);
                    Loger.info("camera", "完成读取视频到文件：" + this.curr_capturevideo_savepath_full);

                    MainWindow.log_ui_action_camera?.Invoke("成功接收到相机视频："+ this.curr_capturevideo_savepath_full);

                    eventArgs.CameraDevice.TransferProgress = 0;
                }
                catch (Exception ee)
                {
                    Loger.info("camera", ee);
                }

                // Release runs whether or not the transfer succeeded, so the camera's copy of the
                // clip is freed either way.
                try
                {
                    Loger.info("camera", "准备释放视频缓存");
                    eventArgs.CameraDevice.ReleaseResurce(eventArgs.Handle);
                    Loger.info("camera", "完成释放视频缓存");
                }
                catch (Exception ee)
                {
                    Loger.info("camera", ee);
                }

                CameraManager.SetDeviceBusy_False(eventArgs.CameraDevice);

                MainWindow.log_ui_action_camera?.Invoke("即将进入：CameraManager.After_VideoCaptured");
                // Called even when the transfer failed, so the next stage receives paths whose
                // full file may be missing.
                PhotoApp.Tool.CameraManager.After_VideoCaptured(this.curr_capturevideo_savepath_full, this.curr_capturevideo_savepath_cut, this.curr_capturevideo_savepath_cut_frame_first, this.curr_capturevideo_savepath_cut_frame_last, this.curr_capturevideo_savepath_cut_frame_first_thumb, this.curr_capturevideo_savepath_cut_frame_last_thumb);
            }
            catch (Exception ee)
            {
                MainWindow.log_ui_action_camera?.Invoke("VideoCaptured异常了");
                Loger.info("camera", ee);
            }
        }

        /// <summary>
        /// Native counterpart of do_VideoCaptured. It receives the SDK item pointer, clears the six
        /// outputs, downloads the clip to the full path with DownloadImageByItem_Mp4 and calls
        /// After_VideoCaptured. There is no busy handling here.
        /// </summary>
        private void do_VideoCaptured_Canon(IntPtr intPtr)
        {
            try
            {
                MainWindow.log_ui_action_camera?.Invoke("相机返回视频，进入接收处理");
                MsgManager.PublishMsgToSubscriber_NoWait("camera-capture-video-camera-end");

                // Removes the previous clip and all derived frames and thumbnails before the
                // download, then ensures their directories.
                if (File.Exists(this.curr_capturevideo_savepath_full)) StaticTool.Try_Delete(this.curr_capturevideo_savepath_full);
                if (File.Exists(this.curr_capturevideo_savepath_cut)) StaticTool.Try_Delete(this.curr_capturevideo_savepath_cut);
                if (File.Exists(this.curr_capturevideo_savepath_cut_frame_first)) StaticTool.Try_Delete(this.curr_capturevideo_savepath_cut_frame_first);
                if (File.Exists(this.curr_capturevideo_savepath_cut_frame_last)) StaticTool.Try_Delete(this.curr_capturevideo_savepath_cut_frame_last);
                if (File.Exists(this.curr_capturevideo_savepath_cut_frame_first_thumb)) StaticTool.Try_Delete(this.curr_capturevideo_savepath_cut_frame_first_thumb);
                if (File.Exists(this.curr_capturevideo_savepath_cut_frame_last_thumb)) StaticTool.Try_Delete(this.curr_capturevideo_savepath_cut_frame_last_thumb);
                FileNameHelper.CheckDir(this.curr_capturevideo_savepath_full);
                FileNameHelper.CheckDir(this.curr_capturevideo_savepath_cut);
                FileNameHelper.CheckDir(this.curr_capturevideo_savepath_cut_frame_first);
                FileNameHelper.CheckDir(this.curr_capturevideo_savepath_cut_frame_last);
                FileNameHelper.CheckDir(this.curr_capturevideo_savepath_cut_frame_first_thumb);
                FileNameHelper.CheckDir(this.curr_capturevideo_savepath_cut_frame_last_thumb);

                try
                {
                    Loger.info("camera", "准备读取视频到文件：" + this.curr_capturevideo_savepath_full);
                    // The download failure is only logged, and the hand-off below still runs with
                    // the same paths.
                    CameraControlCanonNative.DownloadAllFilesCommand.DownloadImageByItem_Mp4(intPtr, this.curr_capturevideo_savepath_full);
                    Loger.info("camera", "完成读取视频到文件：" + this.curr_capturevideo_savepath_full);

                    MainWindow.log_ui_action_camera?.Invoke("成功接收到相机视频：" + this.curr_capturevideo_savepath_full);
                }
                catch (Exception ee)
                {
                    Loger.info("camera", ee);
                }

                MainWindow.log_ui_action_camera?.Invoke("即将进入：CameraManager.After_VideoCaptured");
                // Always reached after a download attempt, so the next stage must cope with a
                // missing full file.
                PhotoApp.Tool.CameraManager.After_VideoCaptured(this.curr_capturevideo_savepath_full, this.curr_capturevideo_savepath_cut, this.curr_capturevideo_savepath_cut_frame_first, this.curr_capturevideo_savepath_cut_frame_last, this.curr_capturevideo_savepath_cut_frame_first_thumb, this.curr_capturevideo_savepath_cut_frame_last_thumb);
            }
            catch (Exception ee)
            {
                MainWindow.log_ui_action_camera?.Invoke("VideoCaptured异常了");
                Loger.info("camera", ee);
            }
        }

        /// <summary>
        /// 模拟照片：取一张样图并在上面写上编号和时间
        /// </summary>
        /// <param name="curr_capturepho_savepath_full"></param>
        internal void get_simulate_img(byte[] curr_capturepho_savepath_full)
        {
            // Replaces the photo with a stamped sample image. It takes a random file from a fixed
            // sample directory, or from the application's sample folder, or the cached image,
            // draws the phonum label and the time twice, and stores the result in
            // curr_capturepho_savepath_full_bytes.
            crnum++;
            if (crnum == 4) crnum = 1;

            // The fixed directory is tried first, and the folder under BaseDirectory is used only
            // when the fixed one does not exist.
            string sampleDir = @"D:\LORROVEX\萌拍机\现场反馈\客户活动图片\merge-print";
            if (!Directory.Exists(sampleDir)) sampleDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "客户活动图片");

            if (Directory.Exists(sampleDir))
            {
                var files = Directory.GetFiles(sampleDir);
                // Seeded with the current millisecond (0 to 999), so calls with equal millisecond
                // values pick the same index. With 5 files, Next(5) yields 0 to 4. An empty
                // directory gives Next(0), which returns 0, and files[0] then throws.
                int idx = new Random(DateTime.Now.Millisecond).Next(files.Length);
                pic_last_in_video_tmp = File.ReadAllBytes(files[idx]);
            }
            else if (pic_last_in_video_tmp == null)
            {
                // Used only when no sample directory exists and no image has been cached. If
                // neither drive root exists, the buffer stays null and the MemoryStream below
                // throws.
                if (Directory.Exists(@"d:\")) pic_last_in_video_tmp = File.ReadAllBytes(@"d:\test-4.jpg");
                else if (Directory.Exists(@"e:\")) pic_last_in_video_tmp = File.ReadAllBytes(@"e:\test-4.jpg");
            }

            var memoryStream = new MemoryStream(pic_last_in_video_tmp);
            // Every file in the directory is read as an image. A non-image file makes FromStream
            // throw, and the exception propagates to the capture handler's outer catch, which
            // skips the hand-off.
            var bitmap = Image.FromStream(memoryStream) as Bitmap;
            var graphics = Graphics.FromImage(bitmap);
            var font = new Font("宋体", 30f);
            // Top line, centred by the width of the time text alone. With a 4000-pixel image and a
            // 200-pixel time width, x = 2000 − 100 = 1900. The longer label-and-time string
            // therefore extends further right than left of centre.
            graphics.DrawString(FileNameHelper.GetFmtName("【{phonum}】") + " " + DateTime.Now.ToString("HH:mm:ss"), font, Brushes.Red, new PointF(bitmap.Width / 2 - graphics.MeasureString(DateTime.Now.ToString("HH:mm:ss"), font).Width / 2f, 10f));
            // Second stamp at the left edge, vertically centred by the time text's height. With a
            // 3000-pixel height and a 40-pixel text height, y = 1500 − 20 = 1480.
            graphics.DrawString(FileNameHelper.GetFmtName("【{phonum}】") + " " + DateTime.Now.ToString("HH:mm:ss"), font, Brushes.Red, new PointF(10f, bitmap.Height / 2 - graphics.MeasureString(DateTime.Now.ToString("HH:mm:ss"), font).Height / 2f));
            font.Dispose();
            graphics.Dispose();
            // The bitmap is encoded to bytes before it and its stream are disposed, because
            // disposing first would leave nothing to encode.
            var bytes = ImgHelper.ToBytes(bitmap);
            bitmap.Dispose();
            memoryStream.Dispose();
            curr_capturepho_savepath_full_bytes = bytes;
        }

        /// <summary>
        /// 在照片上写上编号和时间
        /// </summary>
        /// <param name="curr_capturepho_savepath_full"></param>
        internal void get_simulate_img_addtime(byte[] curr_capturepho_savepath_full)
        {
            // Stamps the real photo rather than a sample. The passed bytes are decoded, the phonum
            // label and time with milliseconds are drawn twice in a 60-point font, and the result
            // replaces the buffer.
            crnum++;
            if (crnum == 4) crnum = 1;

            // Storing the photo in the static buffer also makes it the fallback image for later
            // get_simulate_img calls when no sample directory exists.
            pic_last_in_video_tmp = curr_capturepho_savepath_full;
            var memoryStream = new MemoryStream(pic_last_in_video_tmp);
            var bitmap = Image.FromStream(memoryStream) as Bitmap;
            var graphics = Graphics.FromImage(bitmap);
            var font = new Font("宋体", 60f);
            // The position comes from the width of "HH:mm:ss" while the drawn text also has ".fff"
            // and the label, so the string starts left of centre by half the time width and
            // extends further right.
            graphics.DrawString(FileNameHelper.GetFmtName("【{phonum}】") + " " + DateTime.Now.ToString("HH:mm:ss.fff"), font, Brushes.Red, new PointF(bitmap.Width / 2 - graphics.MeasureString(DateTime.Now.ToString("HH:mm:ss"), font).Width / 2f, 10f));
            graphics.DrawString(FileNameHelper.GetFmtName("【{phonum}】") + " " + DateTime.Now.ToString("HH:mm:ss.fff"), font, Brushes.Red, new PointF(10f, bitmap.Height / 2 - graphics.MeasureString(DateTime.Now.ToString("HH:mm:ss"), font).Height / 2f));
            font.Dispose();
            graphics.Dispose();
            // Encoding happens before disposal, as in get_simulate_img, and the encoded bytes
            // become the new buffer.
            var bytes = ImgHelper.ToBytes(bitmap);
            bitmap.Dispose();
            memoryStream.Dispose();
            curr_capturepho_savepath_full_bytes = bytes;
        }

        /// <summary>
        /// Probes the live-view frame size of the selected live camera and stores it in
        /// CameraManager.cameraSizeDict_Live. camera_size_check_going stops a second call from
        /// entering while one runs, and the finally resets it on every exit, including the early
        /// returns.
        /// </summary>
        internal void start_camera_check_timer()
        {
            if (!CameraManager.camera_size_check_going)
            {
                CameraManager.camera_size_check_going = true;

                try
                {
                    // Returns without probing when there is no config. The finally still clears
                    // the running flag.
                    if (GlobalInfo.curr_localcfg == null) return;

                    // True when the selected photo camera is listed with a photo size and the
                    // selected live camera is listed with a live size. In that case only a
                    // completion message is published.
                    var valid_live = GlobalInfo.curr_camera_lst_dig.Any(a => a.DeviceName == GlobalInfo.curr_localcfg.Camera_Pho && CameraManager.cameraSizeDict_Pho.ContainsKey(a.DeviceName)) && GlobalInfo.curr_camera_lst_dig.Any(a => a.DeviceName == GlobalInfo.curr_localcfg.Camera_Live && CameraManager.cameraSizeDict_Live.ContainsKey(a.DeviceName));
                    if (valid_live)
                    {
                        MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, PepeLang.trans("已完成相机检测"));
                        return;
                    }
                    // True when some listed device is the photo camera lacking a photo size or the
                    // live camera lacking a live size. When nothing is missing, for example when
                    // neither selected camera is connected, the method returns quietly.
                    var some_pho_need_cfg = GlobalInfo.curr_camera_lst_dig.Any(a => (a.DeviceName == GlobalInfo.curr_localcfg.Camera_Pho && !CameraManager.cameraSizeDict_Pho.ContainsKey(a.DeviceName)) || (a.DeviceName == GlobalInfo.curr_localcfg.Camera_Live && !CameraManager.cameraSizeDict_Live.ContainsKey(a.DeviceName)));
                    if (!some_pho_need_cfg) return;

                    MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Warning, PepeLang.trans("开始检测相机.."));

                    bool fail = false;
                    bool ret_ok = false;
                    // Devices that already have both sizes, or are neither selected camera, are
                    // skipped. Only the live camera is probed, so a missing photo size is never
                    // filled here. With Camera_Pho "A" and Camera_Live "B", A passes the filters
                    // but only B is probed.
                    foreach (var cameraDevice in GlobalInfo.curr_camera_lst_dig)
                    {
                        if (CameraManager.cameraSizeDict_Pho.ContainsKey(cameraDevice.DeviceName) && CameraManager.cameraSizeDict_Live.ContainsKey(cameraDevice.DeviceName))
                        {
                            continue;
                        }
                        if (cameraDevice.DeviceName != GlobalInfo.curr_localcfg.Camera_Pho && cameraDevice.DeviceName != GlobalInfo.curr_localcfg.Camera_Live)
                        {
                            continue;
                        }
                        if (cameraDevice.DeviceName == GlobalInfo.curr_localcfg.Camera_Live)
                        {
                            // The probe is picked by backend type. Any other type leaves the
                            // default empty Size, which counts as a failure below.
                            Size ret = default(Size);
                            if (GlobalInfo.Curr_Camera_Type == Camera_Type.Digital)
                                ret = get_live_size_when_connected(cameraDevice);
                            else if (GlobalInfo.Curr_Camera_Type == Camera_Type.CanonNative)
                                ret = get_live_size_when_connected_canon(cameraDevice);
                            // An empty Size (0 by 0) is the failure signal from both probes.
                            if (ret != default(Size))
                            {
                                // Stores two sizes per camera: the measured frame size and the
                                // size after StaticTool.RotateFlipSizeLive. The UI is refreshed
                                // after each success.
                                CameraManager.cameraSizeDict_Live[cameraDevice.DeviceName] = new Size[] { ret, StaticTool.RotateFlipSizeLive(ret) };
                                ret_ok = true;

                                MainWindow.winmain.check_currcam_valid();
                                MainWindow.winmain.set_status_bottom();
                            }
                            else
                            {
                                fail = true;
                                MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans("检测预览失败：") + cameraDevice.DeviceName);
                            }
                        }
                    }
                    // The success message needs at least one probe to succeed and none to fail, so
                    // a mix of success and failure reports only the error.
                    if (ret_ok && !fail)
                    {
                        MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, PepeLang.trans("成功完成相检测"));
                    }
                }
                finally
                {
                    CameraManager.camera_size_check_going = false;
                }
            }
        }

        /// <summary>
        /// Starts live view, decodes the first frame to read its pixel size, and stops live view in
        /// the finally, even when returning early. All failures end as an empty Size.
        /// </summary>
        private Size get_live_size_when_connected(ICameraDevice cameraDevice)
        {
            var ret = new Size();
            try
            {
                Loger.info("camera", "准备启动预览11");
                cameraDevice.StartLiveView();
                Loger.info("camera", "完成启动预览11");

                try
                {
                    // Up to 5 reads, with 100 ms sleeps before the second through fifth, so at
                    // most 400 ms of waiting besides the read calls. The first frame with data
                    // returns immediately.
                    for (int i = 0; i < 5; i++)//增加重试次数2022-05-15
                    {
                        try
                        {
                            if (i> 0) Thread.Sleep(100);
                            var liveViewData = cameraDevice.GetLiveViewImage();
                            if (liveViewData != null && liveViewData.ImageData != null)
                            {
                                // Image data starts at ImageDataPosition. With a 100000-byte array
                                // and position 384, 99616 bytes are copied and decoded.
                                int offset = liveViewData.ImageDataPosition;
                                int length = liveViewData.ImageData.Length - liveViewData.ImageDataPosition;
                                var imageFormat = new byte[length];
                                Array.Copy(liveViewData.ImageData, offset, imageFormat, 0, length);
                                using (var memoryStream = new MemoryStream(imageFormat))
                                {
                                    Image img = Image.FromStream(memoryStream);
                                    ret = img.Size;
                                    img.Dispose();
                                }
                                return ret;
                            }
                        }
                        catch (Exception ee)
                        {
                            Loger.info("camera", ee);
                        }
                    }
                    // Reached when all five reads gave no data or threw. ret is still the empty
                    // Size, which the caller treats as a failure.
                    return ret;
                }
                finally
                {
                    try
                    {
                        Loger.info("camera", "准备停止预览5");
                        cameraDevice.StopLiveView();
                        Loger.info("camera", "完成停止预览5");
                    }
                    catch (Exception ee)
                    {
                        Loger.info("camera", ee);
                    }
                }
            }
            catch (Exception ee)
            {
                // Catches StartLiveView failures. The stop in the finally only runs once the inner
                // try has been entered.
                Loger.info("camera", ee);
                return default(Size);
            }
        }

        /// <summary>
        /// Native variant of the live-size probe. It makes one frame read between start and stop
        /// and does not use cameraDevice. A missing instance or a null frame returns the empty
        /// Size.
        /// </summary>
        private Size get_live_size_when_connected_canon(ICameraDevice cameraDevice)
        {
            var ret = new Size();
            if (CameraControlCanonNative.RemoteCapture.Inst == null) return ret;
            try
            {
                Loger.info("camera", "准备启动预览11");
                // Reads LiveFrameInterval from the config. A null config throws here, and the
                // outer catch returns the empty Size.
                CameraControlCanonNative.RemoteCapture.Inst.do_start_live(GlobalInfo.curr_localcfg.LiveFrameInterval);
                Loger.info("camera", "完成启动预览11");

                try
                {
                    var bytes = CameraControlCanonNative.RemoteCapture.Inst.get_live_frame();
                    if (bytes != null)
                    {
                        using (var memoryStream = new MemoryStream(bytes))
                        {
                            Image img = Image.FromStream(memoryStream);
                            ret = img.Size;
                            img.Dispose();
                        }
                        return ret;
                    }
                    return ret;
                }
                finally
                {
                    try
                    {
                        Loger.info("camera", "准备停止预览5");
                        CameraControlCanonNative.RemoteCapture.Inst.do_stop_live();
                        Loger.info("camera", "完成停止预览5");
                    }
                    catch (Exception ee)
                    {
                        Loger.info("camera", ee);
                    }
                }
            }
            catch (Exception ee)
            {
                Loger.info("camera", ee);
                return default(Size);
            }
        }

        /// <summary>
        /// Handles a managed device disconnecting. It warns if the device was a selected camera,
        /// drops its cached sizes so the check probes it again on reconnect, rebuilds the camera
        /// list, refreshes the UI and finally closes the device.
        /// </summary>
        private void DeviceManager_CameraDisconnected(ICameraDevice cameraDevice)
        {
            try
            {
                var warn_device_conn = GlobalInfo.curr_localcfg != null && (GlobalInfo.curr_localcfg.Camera_Pho == cameraDevice.DeviceName || GlobalInfo.curr_localcfg.Camera_Live == cameraDevice.DeviceName);
                if(warn_device_conn) MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans("相机连接断开：")+cameraDevice.DeviceName);

                // Removing the size entries makes start_camera_check_timer treat the camera as
                // unprobed. Dictionary.Remove on a missing key simply returns false.
                CameraManager.cameraSizeDict_Pho.Remove(cameraDevice.DeviceName);
                CameraManager.cameraSizeDict_Live.Remove(cameraDevice.DeviceName);

                {
                    // The list is taken from the manager after the disconnect. The change message
                    // is queued through DelayToDoUtilQuite with a 2000 ms delay and the key
                    // "CameraListChanged", the same key the connect handlers use.
                    GlobalInfo.curr_camera_lst_dig = DeviceManager.ConnectedDevices.ToList();
                    MsgManager.DelayToDoUtilQuite(2000, "CameraListChanged", () => {
                          MsgManager.PublishMsgAsyn(PubMsgType.CameraListChanged, GlobalInfo.curr_camera_lst_dig);
                    });
                }

                PhotoApp.MainWindow.winmain.check_currcam_valid();
                PhotoApp.MainWindow.winmain.set_status_bottom();
            }
            catch (Exception ee)
            {
                Loger.info("camera", "相机断开连接异常：" + ee);
            }

            // Close runs in its own try after the bookkeeping, so it is attempted even when the UI
            // refresh above threw.
            try
            {
                Loger.info("camera", "准备关闭相机");
                cameraDevice.Close();
                Loger.info("camera", "完成关闭相机");
            }
            catch (Exception ee)
            {
                Loger.info("camera", ee);
            }
        }

        /// <summary>
        /// Native disconnect callback. Cameras are identified by szDeviceDescription, and the list
        /// is rebuilt from the SDK's full camera list.
        /// </summary>
        private void DeviceManager_CameraDisconnected_Canon(EdsDeviceInfo_Native DeviceNameNew, List<EdsDeviceInfo_Native> cameraAll)
        {
            try
            {
                var warn_device_conn = GlobalInfo.curr_localcfg != null && (GlobalInfo.curr_localcfg.Camera_Pho == DeviceNameNew.szDeviceDescription || GlobalInfo.curr_localcfg.Camera_Live == DeviceNameNew.szDeviceDescription);
                if (warn_device_conn) MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_Error, PepeLang.trans("相机连接断开：") + DeviceNameNew.ToString());

                CameraManager.cameraSizeDict_Pho.Remove(DeviceNameNew.szDeviceDescription);
                CameraManager.cameraSizeDict_Live.Remove(DeviceNameNew.szDeviceDescription);

                {
                    // Each SDK entry becomes a new CanonSDKBase whose only property set here is
                    // DeviceName. Code that only compares names works with these entries, while
                    // methods that operate the device do not go through them.
                    GlobalInfo.curr_camera_lst_dig = cameraAll.Select(a =>
                    {
                        var b = new CameraControl.Devices.Canon.CanonSDKBase();
                        b.DeviceName = a.szDeviceDescription;
                        return b;
                    }).Select<CameraControl.Devices.Canon.CanonSDKBase, ICameraDevice>(a => a).ToList();

                    MsgManager.DelayToDoUtilQuite(2000, "CameraListChanged", () => {
                        MsgManager.PublishMsgAsyn(PubMsgType.CameraListChanged, GlobalInfo.curr_camera_lst_dig);
                    });
                }

                PhotoApp.MainWindow.winmain.check_currcam_valid();
                PhotoApp.MainWindow.winmain.set_status_bottom();
            }
            catch (Exception ee)
            {
                Loger.info("camera", "相机断开连接异常：" + ee);
            }
        }

        private void DeviceManager_PhotoCaptured(object sender, PhotoCapturedEventArgs eventArgs)
        {
            // The capture event is handed to a pool thread so the device manager's event thread is
            // not held up by the file transfer, filtering and pipeline work. The handlers run one
            // at a time, because they share the curr_capturepho_* byte and path fields.
            Task.Run(() => {
                lock (photo_captured_locker) PhotoCaptured(eventArgs);
            });
        }

        /// <summary>
        /// Handles a managed device connecting. Live view is stopped and its flag cleared so the
        /// new device starts in a known state, then the list is rebuilt, the connect time recorded
        /// and the UI refreshed.
        /// </summary>
        private void DeviceManager_CameraConnected(ICameraDevice cameraDevice)
        {
            try
            {
                Loger.info("camera", "准备停止预览6");
                cameraDevice.StopLiveView();
                Loger.info("camera", "完成停止预览6");
                CameraManager.cam_live_going[cameraDevice.DeviceName] = false;

                {
                    GlobalInfo.curr_camera_lst_dig = DeviceManager.ConnectedDevices.ToList();
                    // Uses a 1000 ms delay, against 2000 ms on disconnect, under the same key.
                    MsgManager.DelayToDoUtilQuite(1000, "CameraListChanged", () => {
                        MsgManager.PublishMsgAsyn(PubMsgType.CameraListChanged, GlobalInfo.curr_camera_lst_dig);
                    });
                }

                // Records when the last camera connected, for use by CameraManager.
                PhotoApp.Tool.CameraManager.CameraConnLastTime = DateTime.Now;

                PhotoApp.MainWindow.winmain.check_currcam_valid();
                PhotoApp.MainWindow.winmain.set_status_bottom();
            }
            catch (Exception ee3)
            {
                Loger.info("camera", ee3);
            }
        }

        /// <summary>
        /// Native connect callback. It announces the camera when it is a selected one, clears its
        /// live flag and rebuilds the list from the SDK entries the same way as the native
        /// disconnect handler.
        /// </summary>
        private void DeviceManager_CameraConnected_Canon(EdsDeviceInfo_Native DeviceNameNew, List<EdsDeviceInfo_Native> cameraAll)
        {
            try
            {
                var warn_device_conn = GlobalInfo.curr_localcfg!=null && (GlobalInfo.curr_localcfg.Camera_Pho == DeviceNameNew.szDeviceDescription || GlobalInfo.curr_localcfg.Camera_Live == DeviceNameNew.szDeviceDescription);
                if (warn_device_conn) MsgManager.PublishMsg(PubMsgType.Message, LogMessageType.UI_OK, PepeLang.trans("相机已连接：") + DeviceNameNew.ToString());

                CameraManager.cam_live_going[DeviceNameNew.szDeviceDescription] = false;

                {
                    GlobalInfo.curr_camera_lst_dig = cameraAll.Select(a =>
                    {
                        var b = new CameraControl.Devices.Canon.CanonSDKBase();
                        b.DeviceName = a.szDeviceDescription;
                        return b;
                    }).Select<CameraControl.Devices.Canon.CanonSDKBase, ICameraDevice>(a => a).ToList();

                    MsgManager.DelayToDoUtilQuite(1000, "CameraListChanged", () => {
                        MsgManager.PublishMsgAsyn(PubMsgType.CameraListChanged, GlobalInfo.curr_camera_lst_dig);
                    });
                }

                PhotoApp.Tool.CameraManager.CameraConnLastTime = DateTime.Now;

                PhotoApp.MainWindow.winmain.check_currcam_valid();
                PhotoApp.MainWindow.winmain.set_status_bottom();
            }
            catch (Exception ee3)
            {
                Loger.info("camera", ee3);
            }
        }

        /// <summary>
        /// PC模式拍照
        /// </summary>
        /// <param name="device"></param>
        /// <param name="isTest"></param>
        private bool Capture(ICameraDevice device, bool isTest)
        {
            // An initially busy device fails immediately, before the ready message is published,
            // so subscribers see neither ready nor done for that attempt.
            if (device.IsBusy)
            {
                Loger.info("camera", "相机正在忙碌，无法执行拍照");
                return false;
            }

            bool isLog = true;//start

            if (isLog) PhotoApp.MainWindow.log_ui_action_camera?.Invoke(Loger.log_last_all);

            // Announces the capture with the thumbnail path. The matching done message at the end
            // is published whether or not the capture succeeded.
            MsgManager.PublishMsgToSubscriber_NoWait("camera-capture-command-ready", this.curr_capturepho_savepath_thumb, "");

            try
            {
                // Asks the device to keep the shot in SDRAM. ReleasePhotoInCamera then skips
                // deleting it from storage.
                device.CaptureInSdRam = true;
            }
            catch (Exception ee)
            {
                Loger.info("camera", ee);
            }

            bool capturePhoDone = false;

            //[S2] 停止预览--------------------------解注以使拍照获得权限
            for (int d2 = 0; d2 < 3; d2++)
            {
                // Up to three attempts to stop live view before shooting. A busy device costs 200
                // ms per attempt. With three busy attempts, 600 ms pass and the capture steps run
                // with live view possibly still on.
                try
                {
                    try
                    {
                        if (device.IsBusy)
                        {
                            Loger.info("camera", "相机正在忙碌，无法停止预览");
                            Thread.Sleep(200);
                            continue;
                        }
                        Loger.info("camera", "准备停止预览7");
                        device.StopLiveView();
                        Loger.info("camera", "完成停止预览7");

                        if (isLog) PhotoApp.MainWindow.log_ui_action_camera?.Invoke(Loger.log_last_all);
                        break;
                    }
                    catch (Exception ee)
                    {
                        Loger.info("camera", ee);
                        // After a failed stop the device is looked up again by name in the
                        // manager, which handles a device object that has been replaced after
                        // reconnecting.
                        var device2 = Form1Lib.DeviceManager.ConnectedDevices.FirstOrDefault(a => a.DeviceName == device.DeviceName);
                        if (device2 != null)
                        {
                            if (device.IsBusy)
                            {
                                Loger.info("camera", "相机正在忙碌，无法停止预览");
                                Thread.Sleep(200);
                                continue;
                            }
                            // From here on the rest of Capture, including the shot itself, uses
                            // the re-fetched device object.
                            device = device2;
                            Loger.info("camera", "准备停止预览1");
                            device.StopLiveView();
                            Loger.info("camera", "完成停止预览1");

                            if (isLog) PhotoApp.MainWindow.log_ui_action_camera?.Invoke(Loger.log_last_all);
                            break;
                        }
                    }
                }
                catch (Exception gg)
                {
                    // Reached when the second stop attempt throws, or when no device is found. The
                    // 300 ms pause comes before the next attempt.
                    Loger.info("camera", "停止预览失败" + gg);

                    if (isLog) PhotoApp.MainWindow.log_ui_action_camera?.Invoke(Loger.log_last_all);

                    Thread.Sleep(300);//要防止频闪
                }
            }

            //[S3] 拍照]--------------------------------------
            if (GlobalInfo.curr_localcfg.Camera_Pho_AutoFocus)
            {
                // Auto-focus path, up to two attempts 300 ms apart. Each attempt tries
                // CapturePhoto, and on failure runs AutoFocus, waits 200 ms and tries
                // CapturePhotoNoAf. If CapturePhoto throws but AutoFocus and CapturePhotoNoAf
                // succeed, the first attempt reports success.
                for (int attempt = 0; attempt < 2; attempt++)
                {
                    if (attempt > 0) Thread.Sleep(300);

                    //[A] 自动对焦拍照
                    try
                    {
                        // A busy device skips the whole attempt, including the focus and no-AF
                        // fallback, because continue moves to the next attempt.
                        if (device.IsBusy)
                        {
                            Loger.info("camera", "相机正在忙碌，无法启动自动拍照");
                            Thread.Sleep(200);
                            continue;
                        }
                        Loger.info("camera", "准备拍照-自动对焦拍照：CapturePhoto");
                        device.CapturePhoto();
                        Loger.info("camera", "完成拍照-自动对焦拍照：CapturePhoto");

                        capturePhoDone = true;
                        if (isLog) PhotoApp.MainWindow.log_ui_action_camera?.Invoke(Loger.log_last_all);
                        break;
                    }
                    catch (Exception ee)
                    {
                        Loger.info("camera", "自动对焦拍照失败" + ee);
                        if (isLog) PhotoApp.MainWindow.log_ui_action_camera?.Invoke(Loger.log_last_all);
                    }

                    // Up to two focus tries. If the device is busy both times, no focus runs and
                    // the flow still falls through to the no-AF capture.
                    for (int ij = 0; ij < 2; ij++)
                    {
                        try
                        {
                            if (device.IsBusy)
                            {
                                Loger.info("camera", "相机正在忙碌，无法指定对焦");
                                Thread.Sleep(200);
                                continue;
                            }
                            Loger.info("camera", "准备对焦：AutoFocus");
                            device.AutoFocus();
                            Loger.info("camera", "完成对焦：AutoFocus");

                            // Gives the lens 200 ms after AutoFocus before the no-AF shot.
                            Thread.Sleep(200);//对焦需要时间！

                            if (isLog) PhotoApp.MainWindow.log_ui_action_camera?.Invoke(Loger.log_last_all);
                            break;
                        }
                        catch (Exception eerere)
                        {
                            Loger.error("手动对焦失败" + eerere);
                            if (isLog) PhotoApp.MainWindow.log_ui_action_camera?.Invoke(Loger.log_last_all);
                        }
                    }

                    //[B] 对焦后无对焦拍照
                    try
                    {
                        // When busy here, the attempt ends without the no-AF capture and the outer
                        // loop moves on.
                        if (device.IsBusy)
                        {
                            Loger.info("camera", "相机正在忙碌，无法执行AF拍照");
                            Thread.Sleep(200);
                            continue;
                        }
                        Loger.info("camera", "准备无对焦拍照：CapturePhotoNoAf");
                        device.CapturePhotoNoAf();
                        Loger.info("camera", "完成无对焦拍照：CapturePhotoNoAf");

                        capturePhoDone = true;
                        if (isLog) PhotoApp.MainWindow.log_ui_action_camera?.Invoke(Loger.log_last_all);
                        break;
                    }
                    catch (Exception ee)
                    {
                        Loger.info("camera", "无对焦失拍照败" + ee);

                        if (isLog) PhotoApp.MainWindow.log_ui_action_camera?.Invoke(Loger.log_last_all);
                    }
                }
            }
            else
            {
                //[2--无对焦拍照代码]
                for (int attempt = 0; attempt < 3; attempt++)
                {
                    // Manual-focus path: up to three CapturePhotoNoAf attempts. A busy device
                    // waits 200 ms and a failure waits 300 ms before the next try.
                    try
                    {
                        if (device.IsBusy)
                        {
                            Loger.info("camera", "相机正在忙碌，无法执行AF拍照");
                            Thread.Sleep(200);
                            continue;
                        }
                        Loger.info("camera", "准备无对焦拍照：CapturePhotoNoAf");
                        device.CapturePhotoNoAf();
                        Loger.info("camera", "完成无对焦拍照：CapturePhotoNoAf");
                        capturePhoDone = true;
                        if (isLog) PhotoApp.MainWindow.log_ui_action_camera?.Invoke(Loger.log_last_all);
                        break;
                    }
                    catch (Exception ee)
                    {
                        Loger.info("camera", "无对焦失拍照败" + ee);
                        if (isLog) PhotoApp.MainWindow.log_ui_action_camera?.Invoke(Loger.log_last_all);

                        Thread.Sleep(300);//要防止频闪
                    }
                }
            }

            // The return value means a capture call returned without throwing. The photo itself
            // arrives later through DeviceManager_PhotoCaptured.
            MsgManager.PublishMsgToSubscriber_NoWait("camera-capture-command-done", this.curr_capturepho_savepath_thumb, "");
            return capturePhoDone;
        }

        /// <summary>
        /// 从预览画面拍照（网络摄像头）
        /// </summary>
        /// <param name="device"></param>
        /// <param name="needRestartLive"></param>
        /// <returns></returns>
        private bool CaptureFromLive(ICameraDevice device, bool needRestartLive)
        {
            // Same busy check, ready message and live-view stop sequence as Capture, but the shot
            // is always CapturePhotoNoAf.
            if (device.IsBusy)
            {
                Loger.info("camera", "相机正在忙碌，无法执行拍照");
                return false;
            }

            bool isLog = true;//start

            if (isLog) PhotoApp.MainWindow.log_ui_action_camera?.Invoke(Loger.log_last_all);

            MsgManager.PublishMsgToSubscriber_NoWait("camera-capture-command-ready", this.curr_capturepho_savepath_thumb, "");

            try
            {
                device.CaptureInSdRam = true;
            }
            catch (Exception ee)
            {
                Loger.info("camera", ee);
            }

            bool capturePhoDone = false;

            //[S2] 停止预览--------------------------解注以使拍照获得权限
            for (int d2 = 0; d2 < 3; d2++)
            {
                try
                {
                    // Up to three stop attempts. Busy attempts cost 200 ms each, and a thrown stop
                    // leads to a fresh device lookup by name.
                    try
                    {
                        if (device.IsBusy)
                        {
                            Loger.info("camera", "相机正在忙碌，无法停止预览");
                            Thread.Sleep(200);
                            continue;
                        }
                        Loger.info("camera", "准备停止预览2");
                        device.StopLiveView();
                        Loger.info("camera", "完成停止预览2");

                        if (isLog) PhotoApp.MainWindow.log_ui_action_camera?.Invoke(Loger.log_last_all);
                        break;
                    }
                    catch (Exception ee)
                    {
                        Loger.info("camera", ee);
                        var device2 = Form1Lib.DeviceManager.ConnectedDevices.FirstOrDefault(a => a.DeviceName == device.DeviceName);
                        if (device2 != null)
                        {
                            if (device.IsBusy)
                            {
                                Loger.info("camera", "相机正在忙碌，无法停止预览");
                                Thread.Sleep(200);
                                continue;
                            }
                            device = device2;
                            Loger.info("camera", "准备停止预览3");
                            device.StopLiveView();
                            Loger.info("camera", "完成停止预览3");

                            if (isLog) PhotoApp.MainWindow.log_ui_action_camera?.Invoke(Loger.log_last_all);
                            break;
                        }
                    }
                }
                catch (Exception gg)
                {
                    string msg = "停止预览失败";
                    Loger.error(msg + gg);

                    if (isLog) PhotoApp.MainWindow.log_ui_action_camera?.Invoke(Loger.log_last_all);

                    Thread.Sleep(300);//要防止频闪
                }
            }
            //[S3] 拍照]--------------------------------------
            for (int attempt = 0; attempt < 3; attempt++)
            {
                // A marker file path that is written only while a capture call is in progress.
                var nvs2tmp = AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\pho-web-fromlive";
                try
                {
                    if (device.IsBusy)
                    {
                        Loger.info("camera", "相机正在忙碌，无法执行AF拍照");
                        Thread.Sleep(200);
                        continue;
                    }

                    FileNameHelper.CheckDir(nvs2tmp);
                    // The marker holds "1" only when needRestartLive is false, so its presence
                    // during CapturePhotoNoAf tells other code that live view is not to be
                    // restarted.
                    if(!needRestartLive)
                        File.WriteAllText(nvs2tmp,"1");

                    Loger.info("camera", "准备无对焦拍照CapturePhotoNoAf-----");
                    device.CapturePhotoNoAf();
                    Loger.info("camera", "完成无对焦拍照CapturePhotoNoAf-----");

                    capturePhoDone = true;
                    if (isLog) PhotoApp.MainWindow.log_ui_action_camera?.Invoke(Loger.log_last_all);
                    break;
                }
                catch (Exception ee)
                {
                    Loger.info("camera", "无对焦失拍照败" + ee);

                    if (isLog) PhotoApp.MainWindow.log_ui_action_camera?.Invoke(Loger.log_last_all);

                    Thread.Sleep(300);//要防止频闪
                }
                finally
                {
                    // The finally runs after every attempt, including busy continues and
                    // successes, so the marker never outlives the capture call.
                    StaticTool.Try_Delete(nvs2tmp);
                }
            }

            MsgManager.PublishMsgToSubscriber_NoWait("camera-capture-command-done", this.curr_capturepho_savepath_thumb, "");
            return capturePhoDone;
        }
        /// <summary>
        /// 启动视频录制
        /// </summary>
        /// <param name="device"></param>
        /// <param name="msg"></param>
        /// <returns></returns>
        private bool CaptureVideo(ICameraDevice device, out string msg)
        {
            // Mode-0 start: both record-part markers are cleared, the device waits until idle and
            // is marked busy, then recording starts. Errors from StartRecordMovie are only logged
            // and true is still returned. False comes only from failures in the marker and busy
            // steps.
            msg = "";
            try
            {
                //清空录制状态标记
                var nvs1 = AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\record-part-1";
                FileNameHelper.CheckDir(nvs1);
                // The two marker files encode the recording phase. Mode 0 clears both, mode 1
                // keeps part-1 only, and the record mode keeps part-2 only.
                var nvs2 = AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\record-part-2";

                if (File.Exists(nvs1)) StaticTool.Try_Delete(nvs1);
                if (File.Exists(nvs2)) StaticTool.Try_Delete(nvs2);

                var device2 = device;

                if (device2.IsBusy)
                {
                    // Called without a timeout, so the wait length is whatever
                    // CameraManager.WaitBusy uses by default.
                    CameraManager.WaitBusy(device2);
                }

                CameraManager.SetDeviceBusy_True(device2);

                try
                {
                    try {
                        device.CaptureInSdRam = true;
                        }
                    catch (Exception ee)
                    {
                        Loger.info("camera", ee);
                    }
                    Loger.info("camera", "准备启动视频录制 StartRecordMovie");
                    device2.StartRecordMovie();
                    Loger.info("camera", "准备启动视频录制 StartRecordMovie");
                }
                catch (Exception ee)
                {
                    Loger.info("camera", ee);
                }

                CameraManager.SetDeviceBusy_False(device2);
                return true;
            }
            catch (Exception ee)
            {
                msg = ee.Message;
                Loger.info("camera", "启动视频录制失败：" + ee);
                return false;
            }
        }

        /// <summary>
        /// Mode 1 enters movie mode. Part-1 is created if missing and part-2 removed before
        /// StartRecordMovie. A failing CaptureInSdRam assignment is ignored without a log.
        /// </summary>
        private static bool CaptureVideo_Mode(ICameraDevice device, out string msg)
        {
            msg = "";
            try
            {
                var nvs1 = AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\record-part-1";
                FileNameHelper.CheckDir(nvs1);
                var nvs2 = AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\record-part-2";

                if (!File.Exists(nvs1)) File.WriteAllText(nvs1,"1");
                if (File.Exists(nvs2)) StaticTool.Try_Delete(nvs2);

                var device2 = device;

                if (device2.IsBusy)
                {
                    CameraManager.WaitBusy(device2);
                }

                CameraManager.SetDeviceBusy_True(device2);

                try
                {
                    try { 
                        device.CaptureInSdRam = true;
                        }
                    catch (Exception)
                    {
                    }
                    Loger.info("camera", "准备 启动视频录制成功-进入模式 StartRecordMovie");
                    device2.StartRecordMovie();
                    Loger.info("camera", "完成 启动视频录制成功-进入模式 StartRecordMovie");
                }
                catch (Exception ee)
                {
                    Loger.info("camera", ee);
                }

                CameraManager.SetDeviceBusy_False(device2);
                return true;
            }
            catch (Exception ee)
            {
                msg = ee.Message;
                Loger.info("camera", "启动视频录制失败-进入模式：" + ee);
                return false;
            }
        }

        /// <summary>
        /// Record mode. Part-2 is created and part-1 removed, and CaptureInSdRam is not touched.
        /// Start errors are logged while true is returned.
        /// </summary>
        private static bool CaptureVideo_Record(ICameraDevice device, out string msg)
        {
            msg = "";
            try
            {
                var nvs1 = AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\record-part-1";
                FileNameHelper.CheckDir(nvs1);
                var nvs2 = AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\record-part-2";

                if (!File.Exists(nvs2)) File.WriteAllText(nvs2, "1");
                if (File.Exists(nvs1)) StaticTool.Try_Delete(nvs1);

                var device2 = device;

                if (device2.IsBusy)
                {
                    CameraManager.WaitBusy(device2);
                }

                CameraManager.SetDeviceBusy_True(device2);

                try
                {
                    Loger.info("camera", "准备 进行一次视频录制-进入录制 StartRecordMovie");
                    device2.StartRecordMovie();
                    Loger.info("camera", "完成 进行一次视频录制-进入录制 StartRecordMovie");
                }
                catch (Exception ee)
                {
                    Loger.info("camera", ee);
                }

                CameraManager.SetDeviceBusy_False(device2);
                return true;
            }
            catch (Exception ee)
            {
                msg = ee.Message;
                Loger.info("camera", "启动视频录制失败-进入录制：" + ee);
                return false;
            }
        }

        /// <summary>
        /// Stores the six video paths for the handler that receives the clip, then starts recording
        /// by mode: 0 for CaptureVideo, 1 for CaptureVideo_Mode, and any other value, such as 2 or
        /// −1, for CaptureVideo_Record.
        /// </summary>
        internal bool video_start(int mode, string camera_video, string curr_capturevideo_savepath_full, string curr_capturevideo_savepath_cut, string curr_capturevideo_savepath_cut_frame_first, string curr_capturevideo_savepath_cut_frame_last, string curr_capturevideo_savepath_cut_frame_first_thumb, string curr_capturevideo_savepath_cut_frame_last_thumb, out string msg)
        {
            msg = "";
            this.curr_capturevideo_savepath_full = curr_capturevideo_savepath_full;
            this.curr_capturevideo_savepath_cut = curr_capturevideo_savepath_cut;
            this.curr_capturevideo_savepath_cut_frame_first = curr_capturevideo_savepath_cut_frame_first;
            this.curr_capturevideo_savepath_cut_frame_last = curr_capturevideo_savepath_cut_frame_last;
            this.curr_capturevideo_savepath_cut_frame_first_thumb = curr_capturevideo_savepath_cut_frame_first_thumb;
            this.curr_capturevideo_savepath_cut_frame_last_thumb = curr_capturevideo_savepath_cut_frame_last_thumb;

            var device = Form1Lib.DeviceManager.ConnectedDevices.FirstOrDefault(a => a.DeviceName == camera_video);
            if (device != null)
            {
                if (mode == 0) return CaptureVideo(device, out msg);
                else if (mode == 1) return CaptureVideo_Mode(device, out msg);
                else
                {
                    // The settings push applies only to CanonSDKBase devices in record mode and
                    // only when the common setting is exactly "1".
                    if (device is CameraControl.Devices.Canon.CanonSDKBase)
                    {
                        var ison = PhotoApp.Tool.CfgHelper.GetCommonSetVal("enable-real-camera-set-record") == "1";
                        if (ison)
                        {
                            PhotoApp.Tool.CfgHelper.set_camera_setting_record();
                        }
                    }
                    return CaptureVideo_Record(device, out msg);
                }
            }
            else
            {
                // An unknown camera name fails with a message. The paths have already been stored.
                msg = PepeLang.trans("无法录制：相机未连接！");
                return false;
            }
        }

        /// <summary>
        /// Native counterpart of video_start. The paths are stored before the instance check, so
        /// they are set even when false is returned.
        /// </summary>
        internal bool video_start_canon(int mode, string camera_video, string curr_capturevideo_savepath_full, string curr_capturevideo_savepath_cut, string curr_capturevideo_savepath_cut_frame_first, string curr_capturevideo_savepath_cut_frame_last, string curr_capturevideo_savepath_cut_frame_first_thumb, string curr_capturevideo_savepath_cut_frame_last_thumb, out string msg)
        {
            msg = "";
            try
            {
                this.curr_capturevideo_savepath_full = curr_capturevideo_savepath_full;
                this.curr_capturevideo_savepath_cut = curr_capturevideo_savepath_cut;
                this.curr_capturevideo_savepath_cut_frame_first = curr_capturevideo_savepath_cut_frame_first;
                this.curr_capturevideo_savepath_cut_frame_last = curr_capturevideo_savepath_cut_frame_last;
                this.curr_capturevideo_savepath_cut_frame_first_thumb = curr_capturevideo_savepath_cut_frame_first_thumb;
                this.curr_capturevideo_savepath_cut_frame_last_thumb = curr_capturevideo_savepath_cut_frame_last_thumb;

                if (CameraControlCanonNative.RemoteCapture.Inst == null) return false;

                // Mode 0 switches to video mode, waits 500 ms, then starts recording. Mode 1 only
                // switches mode. Any other value only starts recording. Settings are pushed in
                // modes 0 and 1 when the flag is "1".
                if (mode == 0)
                {
                    //change mode + start record
                    var ison = PhotoApp.Tool.CfgHelper.GetCommonSetVal("enable-real-camera-set-record") == "1";
                    if (ison) PhotoApp.Tool.CfgHelper.set_camera_setting_record();

                    CameraControlCanonNative.RemoteCapture.Inst.do_start_video_mode();
                    Thread.Sleep(500);
                    CameraControlCanonNative.RemoteCapture.Inst.do_start_video_record();
                }
                else if (mode == 1)
                {
                    var ison = PhotoApp.Tool.CfgHelper.GetCommonSetVal("enable-real-camera-set-record") == "1";
                    if (ison) PhotoApp.Tool.CfgHelper.set_camera_setting_record();

                    //change mode
                    CameraControlCanonNative.RemoteCapture.Inst.do_start_video_mode();
                }
                else
                {
                    //start record
                    CameraControlCanonNative.RemoteCapture.Inst.do_start_video_record();
                }
                return true;
            }
            catch (Exception ee)
            {
                Loger.error(ee);
                return false;
            }
        }

        /// <summary>
        /// Stops recording by mode. Mode 0 clears both markers. Mode 1 leaves only part-1. Any
        /// other mode leaves only part-2. Each path retries StopRecordMovie up to three times, and
        /// the function returns true with a mode-specific message even when all three stops failed.
        /// </summary>
        internal bool video_stop(int mode, string camera_pho,out string msg)
        {
            msg = "";

            var device = Form1Lib.DeviceManager.ConnectedDevices.FirstOrDefault(a => a.DeviceName == camera_pho);
            if (device != null)
            {
                try
                {
                    var nvs1 = AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\record-part-1";
                    FileNameHelper.CheckDir(nvs1);
                    var nvs2 = AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\record-part-2";

                    if (mode == 1)
                    {
                        // In mode 1, when the "sim_live" log switch is on and the test clip
                        // exists, the clip is copied into place and processed before the real stop
                        // call.
                        if (Loger.lns_all.Contains("sim_live"))
                        {
                            string testvd = "d:\\test-4.mp4";
                            if (File.Exists(testvd)) sim_live_recording(testvd);
                        }
                    }

                    if (mode == 0)
                    {
                        if (File.Exists(nvs2)) StaticTool.Try_Delete(nvs2);
                        if (File.Exists(nvs1)) StaticTool.Try_Delete(nvs1);

                        // Three stop tries with a 200 ms sleep after each failure. Failures are
                        // swallowed without a log, and the success message follows regardless.
                        for (int i = 0; i < 3; i++)//增加重试次数2022-05-15
                        {
                            try
                            {
                                Loger.info("camera", "ready StopRecordMovie");
                                device.StopRecordMovie();
                                Loger.info("camera", "done StopRecordMovie");
                                break;
                            }
                            catch (Exception)
                            {
                                Thread.Sleep(200);
                            }
                        }

                        msg = PepeLang.trans("结束视频录制成功");
                        return true;
                    }

                    if (mode == 1)
                    {
                        if (!File.Exists(nvs1)) File.WriteAllText(nvs1, "1");
                        if (File.Exists(nvs2)) StaticTool.Try_Delete(nvs2);

                        {
                            // Waits up to 3000 ms, marks the device busy for the stop, and clears
                            // the flag through SetDeviceBusy_False with 100.
                            CameraManager.WaitBusy(device,3000);

                            CameraManager.SetDeviceBusy_True(device);

                            for (int i = 0; i < 3; i++)//增加重试次数2022-05-15
                            {
                                try
                                {
                                    if (i > 0) Thread.Sleep(200);
                                    Loger.info("camera", "ready StopRecordMovie");
                                    device.StopRecordMovie();
                                    Loger.info("camera", "done StopRecordMovie");
                                    break;
                                }
                                catch (Exception ee)
                                {
                                    Loger.info("camera", ee);
                                }
                            }

                            CameraManager.SetDeviceBusy_False(device,100);
                        }

                        msg = PepeLang.trans("停止视频录制成功");
                        return true;
                    }

                    // Any mode other than 0 or 1 lands here. Part-2 is created and part-1 removed,
                    // then the same wait, busy handling and three-try stop as mode 1.
                    if (!File.Exists(nvs2)) File.WriteAllText(nvs2, "1");
                    if (File.Exists(nvs1)) StaticTool.Try_Delete(nvs1);

                    {
                        CameraManager.WaitBusy(device,3000);

                        CameraManager.SetDeviceBusy_True(device);
                        for (int i = 0; i < 3; i++)//增加重试次数2022-05-15
                        {
                            try
                            {
                                if (i > 0) Thread.Sleep(200);
                                Loger.info("camera", "ready StopRecordMovie");
                                device.StopRecordMovie();
                                Loger.info("camera", "done StopRecordMovie");
                                break;
                            }
                            catch (Exception ee)
                            {
                                Loger.info("camera", ee);
                            }
                        }

                        CameraManager.SetDeviceBusy_False(device, 100);
                    }

                    msg = PepeLang.trans("退出视频录制模式成功");
                    return true;
                }
                catch (Exception ee)
                {
                    Loger.info("camera", "停止视频录制失败:" + ee);
                    msg = PepeLang.trans("停止视频录制失败") + ":" + ee.Message;
                    return false;
                }
            }
            else
            {
                msg = PepeLang.trans("无法停止录制：相机未连接！");
                return false;
            }
        }
        /// <summary>
        /// Native stop by mode. Mode 0 stops recording, waits 500 ms and leaves video mode. Mode 1
        /// only stops recording. Any other value only leaves video mode. A missing instance returns
        /// false with an empty message.
        /// </summary>
        internal bool video_stop_canon(int mode, string camera_pho, out string msg)
        {
            msg = "";

            if (CameraControlCanonNative.RemoteCapture.Inst == null) return false;

            try
            {
                if (mode == 0)
                {
                    CameraControlCanonNative.RemoteCapture.Inst.do_stop_video_record();
                    Thread.Sleep(500);
                    CameraControlCanonNative.RemoteCapture.Inst.do_stop_video_mode();
                    msg = PepeLang.trans("结束视频录制成功");
                    return true;
                }

                if (mode == 1)
                {
                    {
                        CameraControlCanonNative.RemoteCapture.Inst.do_stop_video_record();
                        msg = PepeLang.trans("停止视频录制成功");
                        return true;
                    }
                } 

                {
                    CameraControlCanonNative.RemoteCapture.Inst.do_stop_video_mode();
                }

                msg = PepeLang.trans("退出视频录制模式成功");
                return true;
            }
            catch (Exception ee)
            {
                Loger.info("camera", "停止视频录制失败:" + ee);
                msg = PepeLang.trans("停止视频录制失败") + ":" + ee.Message;
                return false;
            }
        }
        private void sim_live_recording(string sim_file_mp4)
        {
            //保证唯一性 删除之前的内容
            if (File.Exists(curr_capturevideo_savepath_full)) StaticTool.Try_Delete(curr_capturevideo_savepath_full);
            // Removes previous outputs before the copy, so the derived frames come only from the
            // simulated clip.
            if (File.Exists(curr_capturevideo_savepath_cut)) StaticTool.Try_Delete(curr_capturevideo_savepath_cut);
            if (File.Exists(curr_capturevideo_savepath_cut_frame_first)) StaticTool.Try_Delete(curr_capturevideo_savepath_cut_frame_first);
            if (File.Exists(curr_capturevideo_savepath_cut_frame_last)) StaticTool.Try_Delete(curr_capturevideo_savepath_cut_frame_last);
            if (File.Exists(curr_capturevideo_savepath_cut_frame_first_thumb)) StaticTool.Try_Delete(curr_capturevideo_savepath_cut_frame_first_thumb);
            if (File.Exists(curr_capturevideo_savepath_cut_frame_last_thumb)) StaticTool.Try_Delete(curr_capturevideo_savepath_cut_frame_last_thumb);
            FileNameHelper.CheckDir(curr_capturevideo_savepath_full);
            FileNameHelper.CheckDir(curr_capturevideo_savepath_cut);
            FileNameHelper.CheckDir(curr_capturevideo_savepath_cut_frame_first);
            FileNameHelper.CheckDir(curr_capturevideo_savepath_cut_frame_last);
            FileNameHelper.CheckDir(curr_capturevideo_savepath_cut_frame_first_thumb);
            FileNameHelper.CheckDir(curr_capturevideo_savepath_cut_frame_last_thumb);

            Loger.info("camera", "准备接收视频：" + sim_file_mp4);
            // Copies with overwrite enabled, so an existing full file is replaced even if its
            // delete above failed.
            File.Copy(sim_file_mp4, curr_capturevideo_savepath_full,true);
            Loger.info("camera", "完成接收视频：" + sim_file_mp4);

            MainWindow.log_ui_action_camera?.Invoke("成功接收到相机视频：" + curr_capturevideo_savepath_full);

            // Feeds the copied clip through the same hand-off the real handlers use, with the
            // paths stored by the last video_start.
            PhotoApp.Tool.CameraManager.After_VideoCaptured(this.curr_capturevideo_savepath_full, this.curr_capturevideo_savepath_cut, this.curr_capturevideo_savepath_cut_frame_first, this.curr_capturevideo_savepath_cut_frame_last, this.curr_capturevideo_savepath_cut_frame_first_thumb, this.curr_capturevideo_savepath_cut_frame_last_thumb);
        }

        /// <summary>
        /// Lists the camera's objects, picks the video with the greatest file name, and downloads
        /// it to the user's Videos folder under the camera's file name. Nothing is downloaded when
        /// no video is found.
        /// </summary>
        private static void get_file_newest_in_camera(ICameraDevice device)
        {

            var deviceObjectAll = device.GetObjects(null, false);
            var deviceObject = GetLatestVideoFile(deviceObjectAll);
            if (deviceObject != null)
            {
                Console.WriteLine("最新的文件：" + deviceObject.FileName);
                string fw = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos), deviceObject.FileName);
                device.TransferFile(deviceObject.Handle, fw);
            }

        }
        /// <summary>
        /// Returns the video with the greatest file name by string.Compare, or null for an empty
        /// list or one without videos. With zero-padded numbers of equal width, "clip_0010.mp4"
        /// beats "clip_0009.mp4" because '1' sorts after '0' at the first differing character.
        /// </summary>
        private static DeviceObject GetLatestVideoFile(AsyncObservableCollection<DeviceObject> files)
        {
            string maxName = "";
            DeviceObject retFile = null;
            foreach (var file in files)
            {
                if (!string.IsNullOrEmpty(file.FileName))
                {
                    if (IsVideoFile(file.FileName))
                    {
                        var dt = file.FileDate;
                        // A file replaces the current pick when none is picked yet or when the
                        // comparison returns exactly 1, so the first video seen wins ties.
                        if (string.IsNullOrWhiteSpace(maxName) || string.Compare(file.FileName, maxName) == 1)
                        {
                            maxName = file.FileName;
                            retFile = file;
                        }
                    }
                }
            }
            return retFile;
        }

        private static bool IsVideoFile(string fileName)
        {
            // Matching is case-insensitive: "a.MOV" gives ".mov" and counts as video, "a.mp4.jpg"
            // gives ".jpg" and does not. A name without an extension gives "", and a null name
            // gives null, and neither matches.
            var videoExtensions = new string[] {  ".mov", ".mp4", ".avi", ".mkv" };
            string extension = Path.GetExtension(fileName)?.ToLower();
            return Array.Exists(videoExtensions, ext => ext.ToLower() == extension);
        }

        public struct EdsCameraPos
        {
            public int status;

            public int position;

            public int rolling;

            public int pitching;
        }
    }
}
