/*
 * Static configuration helpers that resolve the QR/album URL, build the H5 album link for NFC
 * mode, expose a few flags over global state, read embedded text resources, and push stored camera
 * presets onto the connected cameras. The QR URL is cached in a static field until ResetQrUrlCache
 * clears it. The three camera methods share one settings list that is built on first use. Each
 * camera method picks a device by name from GlobalInfo.curr_camera_lst_dig, reads one stored
 * integer per property through GetCommonSetVal, applies it, and logs the whole run once at the
 * end.
 */
using PhotoApp.Models;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Text;

namespace PhotoApp.Tool
{
    public static partial class CfgHelper
    {
        // 播放盒/云端下载地址为空时，使用 App.config 中的 plat-url-qr 做兜底，保证进游戏后仍可用默认地址下载视频
        private static string _url_qr_init;

        /// <summary>
        /// 修改视频播放盒地址后清除缓存，下次使用时按“接口/云端地址 > openUrl > App.config”取新值
        /// </summary>
        internal static void ResetQrUrlCache()
        {
            // Clearing to null makes the next url_qr_init read rerun the full lookup, because the
            // getter only resolves when the cached value is blank.
            _url_qr_init = null;
        }

        /// <summary>
        /// 合成视频/云端图片的地址：优先用接口/云端返回的 AlbumOpenUrl，
        /// 为空时用 DataPlat.openUrl，最后用 App.config 的 plat-url-qr。
        /// 修改视频播放盒地址后通过 DataCache.AlbumOpenUrl 接入，下一个任务即可生效，无需重新登录。
        /// </summary>
        internal static string url_qr_init
        {
            get
            {
                // The lookup reruns whenever the cache is null, empty or whitespace, so a blank
                // result is looked up again on every read.
                if (string.IsNullOrWhiteSpace(_url_qr_init))
                {
                    // The App.config value is stored first as the fallback. It is kept if both
                    // platform sources are blank or the lookup throws.
                    _url_qr_init = StaticTool.ValStr(ConfigurationManager.AppSettings["plat-url-qr"]).Trim();
                    string platUrl = "";
                    try
                    {
                        platUrl = StaticTool.ValStr(DataCache.AlbumOpenUrl);
                        if (string.IsNullOrWhiteSpace(platUrl))
                            platUrl = StaticTool.ValStr(StaticTool.GetPropertySafe(DataCache.DataPlat, "openUrl").ToString());
                        if (!string.IsNullOrWhiteSpace(platUrl))
                        {
                            // A non-blank platform URL replaces the config fallback in the cache.
                            _url_qr_init = platUrl;
                            Loger.info("使用平台二维码路径/NFC路径（openUrl）：" + _url_qr_init);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Errors are logged and swallowed, so the getter returns whatever was
                        // cached before the throw, at least the config value.
                        Loger.error(ex);
                    }
                }
                return _url_qr_init;
            }
        }

        /// <summary>
        /// NFC 等模式下获取 H5 展示页地址：云端下发的 qr-image-url 可能是直接图片或 miniapp?u=xxx 被 WAF 拦截的拉新链接，
        /// 前端需要的是一个“最终可打开的 URL”。若 qrUrlRaw 为绝对地址且不含 miniapp 则直接返回，
        /// 若包含 miniapp?u= 则解码出内层 u 的值返回；否则用配置的 plat-url-qr 拼 taskId。
        /// </summary>
        internal static string GetNfcH5AlbumUrl(string qrUrl, string businessTaskId)
        {
            // The input is normalized with ValStr and Trim before the checks. The http prefix test
            // also accepts https.
            string raw = StaticTool.ValStr(qrUrl).Trim();
            if (!string.IsNullOrWhiteSpace(raw) && raw.StartsWith("http", StringComparison.OrdinalIgnoreCase))
            {
                // An absolute link with no /miniapp segment is returned unchanged, such as a
                // direct https image URL.
                if (raw.IndexOf("/miniapp", StringComparison.OrdinalIgnoreCase) < 0) return raw;

                // 若云端下发的是被 WAF 拦截的 miniapp?u=xxx 链接（雷池拉新），无法打开，改用 App.config 的 plat-url-qr 拼 taskId
                if (Uri.TryCreate(raw, UriKind.Absolute, out var uri))
                {
                    // 仅解析 u 的值
                    var query = StaticTool.ValStr(uri.Query).TrimStart('?');
                    // The query pairs are walked by hand. The first pair whose decoded key is u
                    // (any case) and whose decoded value starts with http wins. For example,
                    // ?x=1&u=<url-encoded http link> returns the decoded link.
                    foreach (var part in query.Split('&'))
                    {
                        if (string.IsNullOrWhiteSpace(part)) continue;
                        var idx = part.IndexOf('=');
                        // A pair without = is treated as a key with an empty value, so a bare u
                        // never yields a URL.
                        var key = idx >= 0 ? part.Substring(0, idx) : part;
                        if (!string.Equals(System.Web.HttpUtility.UrlDecode(key), "u", StringComparison.OrdinalIgnoreCase))
                            continue;
                        var value = idx >= 0 ? part.Substring(idx + 1) : string.Empty;
                        var innerUrl = StaticTool.ValStr(System.Web.HttpUtility.UrlDecode(value)).Trim();
                        // If u is missing or its decoded value is not http-prefixed, the loop ends
                        // and control falls through to the config-based URL.
                        if (innerUrl.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                            return innerUrl;
                    }
                }
            }

            // This is the fallback for blank input, non-http input, unparsable input, or a miniapp
            // link with no usable u. It reads the raw plat-url-qr setting, not the cached
            // url_qr_init.
            var jsonPattern = StaticTool.ValStr(ConfigurationManager.AppSettings["plat-url-qr"]).Trim();
            if (string.IsNullOrWhiteSpace(jsonPattern)) return string.Empty;

            var businessTaskIdValue = StaticTool.ValStr(businessTaskId).Trim();
            // With no task id the pattern is returned as is. If the pattern already contains the
            // id (case-insensitive) it is returned without a second copy. Otherwise the id is
            // appended with no separator, so a pattern ending in taskId= with id 123 gives
            // taskId=123.
            if (string.IsNullOrWhiteSpace(businessTaskIdValue)) return jsonPattern;
            if (jsonPattern.IndexOf(businessTaskIdValue, StringComparison.OrdinalIgnoreCase) >= 0) return jsonPattern;
            return jsonPattern + businessTaskIdValue;
        }

        public static bool is_custom_ui
        {
            get
            {
                // True only when custom_ui_type equals 1. With the initial value 4 it is false
                // until the field is changed.
                return custom_ui_type == 1;
            }
        }

        public static bool CanUseBadge
        {
            get
            {
                // Reads the global flag on every access; nothing is cached here.
                return GlobalInfo.plat_photype_enable_3;
            }
        }

        public static bool TipNetStatusChanged
        {
            get
            {
                // The lock file is read only on the first access, and later reads return the
                // cached flag. Setting TipNetStatusChangedFirst back to true forces a re-read.
                if (TipNetStatusChangedFirst)
                {
                    TipNetStatusChangedFirst = false;
                    var appLockInfo = LocalCfgGetter.GetCfg_Lock(GlobalInfo.file_localset_lock);
                    _TipNetStatusChanged = appLockInfo.enable_netchange_tip;
                }
                return _TipNetStatusChanged;
            }
        }
        internal static bool TipNetStatusChangedFirst = true;
        /// <summary>
        /// The default of true keeps tips enabled until the lock config has been read.
        /// </summary>
        private static bool _TipNetStatusChanged = true;

        public static int RecordSecTemp { get; set; }

        /// <summary>
        /// 获取来源类型，现在不便于直接看，暂时先记录描述
        /// </summary>
        /// <returns></returns>
        public static int PhoSourceType { get; set; }

        #region 界面配置

        public static int custom_ui_type = 4;
        #endregion

        #region 配置
        /// <summary>
        /// 读取/写入相机配置的锁对象（控制对外部变量（文件）的访问）
        /// </summary>
        private static object locer_commonset = new object();

        /// <summary>
        /// 识别本程序集的资源（适用原始资源嵌入程序集的情况，不适用资源与exe同级，需要二进制流将嵌入的资源反编译到硬盘，再载入的情况）
        /// </summary>
        private static string[] ass_curr_names = null;
        /// <summary>
        /// Filled together with ass_curr_names on the first resource lookup and reused afterwards.
        /// </summary>
        private static System.Reflection.Assembly _assembly = null;
        /// <summary>
        /// 读取资源文本
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string GetTextFromAssemblyResource(string key)
        {
            // The null check on the names array is the only guard, so both fields are set together
            // and the manifest is enumerated once.
            if (ass_curr_names == null)
            {
                _assembly = System.Reflection.Assembly.GetExecutingAssembly();
                ass_curr_names = _assembly.GetManifestResourceNames();
            }

            // Matching is by substring, so the first manifest name that contains key is read.
            var txtName = ass_curr_names.FirstOrDefault(a => a.Contains(key));

            // (ImageProcessor's AssemblyExtensions.GetResourceAsString did this read; the package is not served.)
            using (var sr = new System.IO.StreamReader(_assembly.GetManifestResourceStream(txtName))) return sr.ReadToEnd();
        }

        /// <summary>
        /// Built by CameraSetHelper.InitializeSettings on first use by any of the three
        /// set_camera_setting methods and then shared by all of them. Each method filters it by
        /// IsAboutPhoto or IsAboutLive.
        /// </summary>
        private static List<CameraSetting> ImportantSettings = null;

        /// <summary>
        /// 设置相机参数--拍照
        /// camera-photo-{PropId}-
        /// </summary>
        /// <returns></returns>
        public static bool set_camera_setting_pho()
        {
            // Returns false without touching any device when no cameras are listed or none matches
            // Camera_Pho by name.
            if (GlobalInfo.curr_camera_lst_dig == null || GlobalInfo.curr_camera_lst_dig.Count == 0)
            {
                return false;
            }

            var device = GlobalInfo.curr_camera_lst_dig.FirstOrDefault(a => a.DeviceName == GlobalInfo.curr_localcfg.Camera_Pho);
            if (device == null)
            {
                return false;
            }

            StringBuilder sb = new StringBuilder();
            try
            {
                if (ImportantSettings == null)
                    ImportantSettings = CameraSetHelper.InitializeSettings();

                sb.AppendLine("开始设置拍照预设参数");

                var currItems = ImportantSettings.Where(a => a.IsAboutPhoto).ToList();

                foreach (var item in currItems)
                {
                    // Keys end with a dash, so PropId 5 reads the stored value under
                    // camera-photo-5-.
                    var key = "camera-photo-" + item.PropId + "-";
                    var val = StaticTool.ValInt(CfgHelper.GetCommonSetVal(key));
                    CameraSetHelper.UpdateCameraProperty(device, item.PropId, (uint)val);
                    sb.AppendLine("设置了拍照参数：" + item.Name + ":" + val);
                }
                sb.AppendLine("成功完成设置：设置拍照预设参数");
                // True means every photo-related property was applied. An exception stops the
                // loop, leaves later properties unset and returns false.
                return true;
            }
            catch (Exception ex)
            {
                sb.AppendLine("设置失败：设置拍照预设参数");
                Loger.error(ex);
                return false;
            }
            finally
            {
                // Runs on both success and failure, so the collected lines are logged once per
                // call.
                if (sb.Length > 0) Loger.info(sb);
            }
        }

        /// <summary>
        /// 设置相机参数--预览
        /// camera-preview-{PropId}-
        /// </summary>
        /// <returns></returns>
        public static bool set_camera_setting_preview()
        {
            if (GlobalInfo.curr_camera_lst_dig == null || GlobalInfo.curr_camera_lst_dig.Count == 0)
            {
                return false;
            }

            // Preview settings go to the live camera (Camera_Live), not the photo camera.
            var device = GlobalInfo.curr_camera_lst_dig.FirstOrDefault(a => a.DeviceName == GlobalInfo.curr_localcfg.Camera_Live);
            if (device == null)
            {
                return false;
            }

            StringBuilder sb = new StringBuilder();
            try
            {
                if (ImportantSettings == null)
                    ImportantSettings = CameraSetHelper.InitializeSettings();

                sb.AppendLine("开始设置预览预设参数");

                var currItems = ImportantSettings.Where(a => a.IsAboutLive).ToList();

                // 根据预览相机的设置来源选择参数前缀
                string cameraPrefix = GlobalInfo.curr_localcfg.cam_live_set_type == 0 ? "camera-photo-" : "camera-preview-";
                // A cam_live_set_type of 0 is follow mode, where the live camera gets the photo
                // camera's stored values. Any other value uses the separate camera-preview- keys.
                sb.AppendLine($"预览参数来源：{(cameraPrefix == "camera-photo-" ? "拍照相机（跟随模式）" : "预览相机（独立模式）")}");

                foreach (var item in currItems)
                {
                    var key = cameraPrefix + item.PropId + "-";
                    var val = StaticTool.ValInt(CfgHelper.GetCommonSetVal(key));
                    CameraSetHelper.UpdateCameraProperty(device, item.PropId, (uint)val);
                    sb.AppendLine("设置了预览参数：" + item.Name + ":" + val);
                }
                sb.AppendLine("成功完成设置：设置预览预设参数");
                return true;
            }
            catch (Exception ex)
            {
                sb.AppendLine("设置失败：设置预览预设参数");
                Loger.error(ex);
                return false;
            }
            finally
            {
                if (sb.Length > 0) Loger.info(sb);
            }
        }

        /// <summary>
        /// 设置相机参数--录制
        /// camera-record-{PropId}-
        /// </summary>
        /// <returns></returns>
        public static bool set_camera_setting_record()
        {
            if (GlobalInfo.curr_camera_lst_dig == null || GlobalInfo.curr_camera_lst_dig.Count == 0)
            {
                return false;
            }

            // Recording also targets Camera_Live and applies the same IsAboutLive subset as
            // preview. Only the independent-mode prefix camera-record- differs.
            var device = GlobalInfo.curr_camera_lst_dig.FirstOrDefault(a => a.DeviceName == GlobalInfo.curr_localcfg.Camera_Live);
            if (device == null)
            {
                return false;
            }

            StringBuilder sb = new StringBuilder();
            try
            {
                if (ImportantSettings == null)
                    ImportantSettings = CameraSetHelper.InitializeSettings();

                sb.AppendLine("开始设置录制预设参数");

                var currItems = ImportantSettings.Where(a => a.IsAboutLive).ToList();

                // 根据预览相机的设置来源选择参数前缀
                string cameraPrefix = GlobalInfo.curr_localcfg.cam_live_set_type == 0 ? "camera-photo-" : "camera-record-";
                // Follow mode (cam_live_set_type 0) reuses the photo keys here too, so preview and
                // recording receive identical values in that mode.
                sb.AppendLine($"录制参数来源：{(cameraPrefix == "camera-photo-" ? "拍照相机（跟随模式）" : "录像相机（独立模式）")}");

                foreach (var item in currItems)
                {
                    var key = cameraPrefix + item.PropId + "-";
                    var val = StaticTool.ValInt(CfgHelper.GetCommonSetVal(key));
                    CameraSetHelper.UpdateCameraProperty(device, item.PropId, (uint)val);
                    sb.AppendLine("设置了录制参数：" + item.Name + ":" + val);
                }
                sb.AppendLine("成功完成设置：设置录制预设参数");
                return true;
            }
            catch (Exception ex)
            {
                sb.AppendLine("设置失败：设置录制预设参数");
                Loger.error(ex);
                return false;
            }
            finally
            {
                if (sb.Length > 0) Loger.info(sb);
            }
        }
        #endregion

    }
}
