// Stand-in for CameraControlCanonNative, the vendor-side library that drives a Canon body through the
// native EDSDK (capture, live view, movie mode, card files). The camera is a device that can't be had
// here: a plain stand-in. Program.Main keeps the callbacks and makes the instance; no camera ever
// connects, so captures and live frames report failure (false / null) and the card list is empty.
using System;
using System.Collections.Generic;
using EdsDeviceInfo_Native = EDSDKLib.EDSDK.EdsDeviceInfo_Native;

namespace CameraControlCanonNative
{
    public enum FocusModeType
    {
        AF = 0,
        MF = 3,
    }

    public static class Program
    {
        internal static Action<string> photo_captured;
        internal static Action<byte[]> live_frame;
        internal static Action<IntPtr> video_captured;
        internal static Action<FocusModeType> focusmode_changed;
        internal static Action<EdsDeviceInfo_Native, List<EdsDeviceInfo_Native>> camera_connected;
        internal static Action<EdsDeviceInfo_Native, List<EdsDeviceInfo_Native>> camera_disconnected;

        public static void Main(Action<string> photoCaptured, Action<byte[]> liveFrame, Action<IntPtr> videoCaptured,
            Action<FocusModeType> focusModeChanged,
            Action<EdsDeviceInfo_Native, List<EdsDeviceInfo_Native>> cameraConnected,
            Action<EdsDeviceInfo_Native, List<EdsDeviceInfo_Native>> cameraDisconnected)
        {
            photo_captured = photoCaptured;
            live_frame = liveFrame;
            video_captured = videoCaptured;
            focusmode_changed = focusModeChanged;
            camera_connected = cameraConnected;
            camera_disconnected = cameraDisconnected;
            RemoteCapture.Inst = new RemoteCapture();
        }
    }

    public class RemoteCapture
    {
        public static RemoteCapture Inst { get; internal set; }
        public static Action<int, int> action_deleteallfiles_changed;
        public static Action<int> action_deleteallfiles_finish;
        public static Func<int, bool> action_deleteallfiles_confirm_beforedel;

        /// <summary>Memory cards of the connected camera (none here).</summary>
        public List<IntPtr> cards { get; } = new List<IntPtr>();

        public bool pho_start_af_mf(string camera, string savepathfull, string savepathcut, string savepath, string savepath_thumb, bool isTest) { return false; }
        public bool pho_start_mf(string camera, string savepathfull, string savepathcut, string savepath, string savepath_thumb, bool isTest) { return false; }
        public bool do_start_live(int liveFrameInterval) { return false; }
        public void do_stop_live() { }
        public byte[] get_live_frame() { return null; }
        public void do_start_video_mode() { }
        public void do_start_video_record() { }
        public void do_stop_video_record() { }
        public void do_stop_video_mode() { }
        public bool do_set_property_value(uint propertyId, int value) { return false; }
        public void delete_files_all()
        {
            if (action_deleteallfiles_confirm_beforedel != null && !action_deleteallfiles_confirm_beforedel(0)) return;
            action_deleteallfiles_finish?.Invoke(0);
        }
    }

    public static class DownloadAllFilesCommand
    {
        /// <summary>Downloads the movie file behind an EDSDK directory item; there is no camera here.</summary>
        public static bool DownloadImageByItem_Mp4(IntPtr directoryItem, string savepath) { return false; }
    }
}

namespace CameraControlCanonNative
{
    /// <summary>One option of a camera property as the Canon sample's property combo box lists it.</summary>
    public class PropertyItemNative
    {
        public string Display { get; set; }
        public int Value { get; set; }
    }

    /// <summary>The Canon sample's property combo box: only its static caches (options per property id, selected name).</summary>
    public static class PropertyComboBox
    {
        public static Dictionary<uint, List<PropertyItemNative>> property_valuelist_dict = new Dictionary<uint, List<PropertyItemNative>>();
        public static Dictionary<uint, string> property_nameselect_dict = new Dictionary<uint, string>();
    }
}
