using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PhotoApp.Tool;
using System;
using System.IO;
using System.Linq;

namespace PhotoApp
{
    public static partial class PlatHelper
    {
        /// <summary>本机缓存的平台设备信息（含授权的方案），离线启动时使用。</summary>
        static string file_device_info_cache = AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\device.info";

        /// <summary>
        /// 设备授权验证（WinActive 启动时 is_login=true；WebSocketHelper 每 10 秒 is_watcher=true）。
        /// 返回 true：平台确认设备已授权（离线时：本地授权文件 cache-cfg\au 仍有效）；
        /// false：平台确认未授权（device_un_regist=true 平台没有该设备、以 HTTP 错误拒绝或答复无法读取，等待激活；false 已注册但授权 token 无效）；
        /// null：无法从平台得到结论（netError=true 时平台没有任何答复，local_shouquan_unmatch 说明本地授权是否无效）。
        /// 平台每次确认授权后，重写离线授权文件 cache-cfg\au（起始日期、登录次数、使用秒数、设备码）。
        /// </summary>
        internal static bool? IsDeviceActive(string deviceCode, string deviceId, bool is_login, out string msg, out bool netError, out bool? device_un_regist, out bool? local_shouquan_unmatch, bool is_watcher)
        {
            msg = "";
            netError = false;
            device_un_regist = null;
            local_shouquan_unmatch = null;
            bool answered = false;
            try
            {
                // The watcher only asks whether the token still holds; the login registers the device and
                // receives the device info with its authorised solutions.
                string url = is_watcher ? url_device_tokencheck : url_deviceV2;
                string body = JsonConvert.SerializeObject(new { deviceCode = deviceCode, deviceId = deviceId, version = GlobalInfo.deviceVer });
                if (!SecHelper.PostCommon(url, body, "", out string resp, out answered) || string.IsNullOrWhiteSpace(resp))
                {
                    if (answered)
                    {
                        // The platform answered (an HTTP error or an empty reply): its verdict, a refusal.
                        msg = "平台未确认授权：" + url;
                        device_un_regist = true;
                        return false;
                    }
                    // No answer at all (offline): the cached licence decides.
                    netError = true;
                    msg = "无法连接到平台：" + url;
                    var au = get_au_info();
                    local_shouquan_unmatch = au != true;
                    if (au != true) return null;
                    if (is_login) load_device_info_cache();
                    return true;
                }

                var rst = JObject.Parse(resp);
                msg = rst.Value<string>("msg") ?? "";
                JObject data = rst["data"] as JObject;
                if (!(rst.Value<bool?>("success") ?? false) || data == null)
                {
                    // The platform does not know this device yet: it waits for activation with the device code.
                    device_un_regist = true;
                    return false;
                }
                device_un_regist = false;

                bool active;
                if (is_watcher)
                {
                    var auth = data.ToObject<AuthInfo>();
                    active = auth.authValid;
                }
                else
                {
                    var info = data.ToObject<AuthDeviceInfo>();
                    active = !string.IsNullOrWhiteSpace(info.authKey);
                    if (active)
                    {
                        GlobalInfo.AuthDeviceInfo_Init = info;
                        GlobalInfo.DeviceId_Server = info.id;
                        FileNameHelper.CheckDir(file_device_info_cache);
                        File.WriteAllText(file_device_info_cache, SecHelper.Enc_C7(JsonConvert.SerializeObject(info)));
                        SecHelper.GetCommon(url_deviceV2_confirm + deviceCode, "", out string _);
                    }
                }
                if (active) write_au_info(deviceCode);
                return active;
            }
            catch (Exception ex)
            {
                msg = ex.Message;
                Loger.error(ex);
                // An answer the platform gave but that can't be read is no licence either: its refusal.
                if (answered) { device_un_regist = true; return false; }
                return null;
            }
        }

        /// <summary>
        /// The platform confirmed the licence: the offline licence starts again from now (7 days, 20 logins, 40 hours).
        /// </summary>
        static void write_au_info(string deviceCode)
        {
            var aupath = AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\au";
            lock (GlobalInfo.LoginAuthFileLocker)
            {
                FileNameHelper.CheckDir(aupath);
                File.WriteAllLines(aupath, new[] { DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), "0", "0", deviceCode }.Select(a => SecHelper.Enc_C7(a)));
            }
        }

        /// <summary>
        /// Offline start: the device info of the last online login (its authorised solutions).
        /// </summary>
        static void load_device_info_cache()
        {
            if (!File.Exists(file_device_info_cache)) return;
            var info = JsonConvert.DeserializeObject<AuthDeviceInfo>(SecHelper.Dec_C7(File.ReadAllText(file_device_info_cache)));
            if (info == null || info.deviceCode != GlobalInfo.DeviceCode) return;
            GlobalInfo.AuthDeviceInfo_Init = info;
            GlobalInfo.DeviceId_Server = info.id;
        }

        /// <summary>
        /// 加载上次保存的 AI 任务上下文（save_aigc_task 写入的 cache\aigc.task）。
        /// 文件可能只写了一半而无法读取，此时删除它，不加载之前的任务。
        /// </summary>
        internal static void load_context_global_cache()
        {
            lock (save_aigc_task_locker)
            {
                try
                {
                    if (!File.Exists(contextCacheFile)) return;
                    var dict = JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, GlobalInfoInst>>(File.ReadAllText(contextCacheFile));
                    if (dict != null) GlobalInfo.mergename_global_dict = dict;
                }
                catch (Exception ex)
                {
                    Loger.info("加载aigc任务状态数据时发生了异常：" + ex);
                    try { File.Delete(contextCacheFile); } catch (Exception ex2) { Loger.error(ex2); }
                }
            }
        }
    }
}
