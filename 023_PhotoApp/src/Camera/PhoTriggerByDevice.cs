using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PhotoApp.Enums;

namespace PhotoApp
{
    /// <summary>
    /// Who triggered a photo that arrives from the camera: the camera's own shutter button (local
    /// config pho_by_device; the photo then enters the flow like a file in the watched folder,
    /// through PubMsgType.ListenFileChanged) or a page's capture button (CameraManager marks the
    /// request before it asks the camera; a photo with neither is dropped).
    /// </summary>
    internal static class PhoTriggerByDevice
    {
        private static volatile bool pagebutton_pending = false;

        internal static bool is_by_device_trigger()
        {
            return GlobalInfo.curr_localcfg != null && GlobalInfo.curr_localcfg.pho_by_device;
        }

        /// <summary>A page asked the camera for a photo.</summary>
        internal static void set_pagebutton_trigger()
        {
            pagebutton_pending = true;
        }

        internal static bool is_by_pagebutton_trigger()
        {
            return pagebutton_pending;
        }

        internal static void reset_trigger_state()
        {
            pagebutton_pending = false;
        }

        /// <summary>A photo taken by the camera's button goes to the page events like a watched file.</summary>
        internal static void simulate_receive_one_pho(string file)
        {
            if (string.IsNullOrWhiteSpace(file) || !File.Exists(file))
            {
                Loger.info("camera", "设备触发的照片不存在：" + file);
                return;
            }
            MsgManager.PublishMsgAsyn(PubMsgType.ListenFileChanged, new List<string> { file });
        }

        /// <summary>
        /// A copy (in cache, under a new name) of a random sample photo from the "客户活动图片"
        /// folder beside the program, for the simulation panel; "" when there is none.
        /// </summary>
        internal static string simulate_random_pho()
        {
            var dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "客户活动图片");
            if (!Directory.Exists(dir)) return "";
            var files = Directory.GetFiles(dir).Where(a => a.EndsWith(".jpg", StringComparison.OrdinalIgnoreCase) || a.EndsWith(".png", StringComparison.OrdinalIgnoreCase)).ToArray();
            if (files.Length == 0) return "";
            var source = files[new Random().Next(files.Length)];
            var target = AppDomain.CurrentDomain.BaseDirectory + @"cache\" + Guid.NewGuid().ToString() + Path.GetExtension(source);
            FileNameHelper.CheckDir(target);
            File.Copy(source, target, true);
            return target;
        }
    }
}
