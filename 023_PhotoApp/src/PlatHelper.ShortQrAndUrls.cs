/*
 * Parses image lists and flags out of platform JSON, builds short codes from the device id and the
 * current time, and pulls msg and tips text out of raw JSON. The rest of the code holds server
 * endpoint strings and shared static state. The parsing helpers take JSON text or a JsonElement
 * and return plain strings or lists. When a value is missing or parsing throws, they fall back to
 * true or an empty string. get_new_short_qr feeds the number from get_id into get_qrcode.
 */
using Lib.CanonNative;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Windows;

namespace PhotoApp
{
    public static partial class PlatHelper
    {
        /// <summary>
        /// Reads ImgBtnEnable from a JSON object string. A blank string, a null parse result, a
        /// missing field or any exception all give true, and this includes bad JSON or a value that
        /// cannot be cast to bool. Exceptions are logged before returning.
        /// </summary>
        static bool get_arr_fromdata_joinstr_stylebtn_enabletext(this String str)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(str)) return true;
                dynamic json = JsonConvert.DeserializeObject(str);
                if ((bool)(json != null))
                {
                    dynamic imgBtnEnable = json.ImgBtnEnable;
                    if (imgBtnEnable != null)
                        return (bool)imgBtnEnable;
                }
                return true;//如果拿不到值默认true
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return true;
            }
        }
        /// <summary>
        /// Strips the surrounding brackets, splits on every comma and removes double quotes from
        /// the ends of each item, with no real JSON parsing. JSON escapes such as \/ stay in place,
        /// and a comma inside an item splits it. "[]" yields a list holding one empty string, and a
        /// null str throws on Trim.
        /// </summary>
        static List<String> get_arr_fromdata_joinstr(this String str)
        {
            //"[\"images\\/taskmodelimg\\/20250306\\/ee78455719ab63e824aedc3c77d852e1.jpg\",\"images\\/taskmodelimg\\/20250306\\/d1f8e64ef945ff12d8fd689de4e8e7c9.jpg\"]"
            str = str.Trim().TrimStart('[').TrimEnd(']');
            // 按逗号分割
            string[] items = str.Split(new string[] { "," }, StringSplitOptions.None);
            // 去掉每个项两边的引号，并转换成List<String>
            List<String> list = items.Select(item => item.Trim(new char[] { '"' })).ToList();
            return list;
        }

        /// <summary>
        /// GroupsInfo\":[{\"img_urls\":[\"[\\\"images\\/taskmodelimg\\/20250601\\/e8775bfec64e396f54d5c3e4fb4306b4.jpg\\\",\\\"images\\/taskmodelimg\\/20250601\\/34b4b7494f95ea5fc8e1ddf151edcce6.jpg\\\"]\"],\"enable\":0,\"showtext\":[false,false]}
        /// -->
        /// [\"images\\/taskmodelimg\\/20250601\\/0d0daa368a41645afad7f1454816f5af.jpg\",\"images\\/taskmodelimg\\/20250601\\/cc018871a25d049e524df1bd6b48dad9.jpg\"]
        /// </summary>
        static string get_field_fromdata_arr_group(System.Text.Json.JsonElement data_plat, string groupname, int groupidx, string key, int idx)
        {
            // Looks up the groupname array, takes the element at groupidx and reads key from it as
            // raw text. It splits that text the same bracket-and-comma way as
            // get_arr_fromdata_joinstr and returns item idx. An out-of-range groupidx or idx, a
            // non-array groupname, or any exception gives an empty string.
            try
            {
                System.Text.Json.JsonElement groups = StaticTool.GetPropertySafe(data_plat, groupname);
                if (groups.ValueKind == System.Text.Json.JsonValueKind.Array)
                {
                    //拿到里面指定group的值 ，数量=参考图数量
                    int groupCount = groups.GetArrayLength();
                    if (groupidx >= 0 && groupidx < groupCount)
                    {
                        // 认为是需要的group
                        //获取指定键的值
                        string value = StaticTool.GetPropertySafe(groups[groupidx], key).ToString();
                        // TrimStart and TrimEnd remove every leading '[' and every trailing ']'
                        // character, not just one of each.
                        value = value.Trim().TrimStart('[').TrimEnd(']');
                        string[] strings = value.Split(new string[] { "," }, StringSplitOptions.None);
                        var imglist = strings.Select(item => item.Trim(new char[] { '"' })).ToList();
                        if (idx >= 0 && idx < imglist.Count)
                        {
                            return imglist[idx].ToString();
                        }
                    }
                }
                return string.Empty;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return string.Empty;
            }
        }


        /// <summary>
        /// 短码逻辑
        /// </summary>
        /// <returns></returns>
        internal static string get_new_short_qr()
        {
            // The id is the device id digits followed by a 12-digit yyMMddHHmmss stamp, so two
            // calls in the same second on one device return the same code.
            return get_qrcode(get_id());
        }
        /// <summary>
        /// 以设备号加当前时间（秒级）获得一个新的数字id
        /// </summary>
        /// <returns></returns>
        static long get_id()
        {
            // Convert.ToInt64 throws if DeviceId_Server holds non-digits, or if it is long enough
            // that with the 12 timestamp digits the number passes long.MaxValue (19 digits). A
            // device id of at most 6 digits always fits.
            string str = GlobalInfo.DeviceId_Server + DateTime.Now.ToString("yyMMddHHmmss");
            return Convert.ToInt64(str);
        }
        static string get_qrcode(long num)
        {
            // There are 80 characters, so the loop writes num in base 80 with the most significant
            // digit first. For example, 80 gives index 0 then 1, so "10", and 81 gives "11".
            const string chars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz-._~:[]@!$&()*+,;=";
            // Zero returns empty here, and any negative number also returns an empty string
            // because the while loop never runs.
            if (num == 0)
                return "";
            var encoded = "";
            while (num > 0)
            {
                //获取余数，作为字符集的索引  
                var index = (int)(num % chars.Length);
                //使用Insert的方式，可以避免字符的颠倒  
                encoded = chars[index] + encoded;
                num = num / chars.Length;
            }
            return encoded;
        }
        //从tips里解析要提示的文字区域来单独生成参考图
        public static string ExtractAllMsgJoinedFilterEmpty(string json)
        {
            // Collects every string value of "msg" and then of "tips" anywhere in the text, and
            // joins each key's non-empty values with commas. It then drops duplicate and blank
            // per-key results and joins what remains. For example, {"msg":"a","tips":"a"} gives
            // "a" and {"msg":"","tips":"b"} gives "b".
            var result = new List<string>();

            foreach (var key in new[] { "msg", "tips" })
            {
                // 匹配所有该键的值，支持多个
                string pattern = $"\"{key}\"\\s*:\\s*\"([^\"]*)\"";
                MatchCollection matches = Regex.Matches(json, pattern);

                if (matches.Count == 0)
                {
                    continue;
                }

                var valuesInThisKey = new List<string>();

                for (int i = 0; i < matches.Count; i++)
                {
                   
                    string value = matches[i].Groups[1].Value;
                    if (!string.IsNullOrEmpty(value))
                    {
                        valuesInThisKey.Add(value);
                    }
                }

                // 当前key内用逗号连接
                var joinedThisKey = string.Join(",", valuesInThisKey);
                result.Add(joinedThisKey.Trim());
            }

            // 所有字段用逗号连接并过滤空
            string final = string.Join(",", result.Distinct().Where(a => !string.IsNullOrWhiteSpace(a)));
            return final;
        }
        internal static bool simu_valid = false;

        /// <summary>
        /// These endpoint strings are built once, when the class is initialized, from url_base
        /// (url_base2 for the mobile upload ones), so each holds the value that field had at that
        /// moment.
        /// </summary>
        internal static string url_device_clienttasklist = $"{PlatHelper.url_base}/cam/clienttasklist";
        internal static string url_Post_device_clienttasklist = $"{PlatHelper.url_base}/call/clienttasklist";
        internal static string url_Post_device_StyleTaskFinalImg = $"{PlatHelper.url_base}/Cam/StyleTaskFinalImg";
        internal static string url_device_tokencheck = $"{PlatHelper.url_base}/cam/TokenCheck";
        internal static string url_device_log = $"{PlatHelper.url_base}/cam/DeviceLog";
        static string url_device = $"{PlatHelper.url_base}/cam/Device";
        static string url_deviceV2 = $"{PlatHelper.url_base}/cam/DeviceV2";
        static string url_deviceV2_confirm = $"{PlatHelper.url_base}/cam/DeviceV2Notify?deviceCode=";
        static string url_device_config = $"{PlatHelper.url_base}/cam/DeviceConfigV2";
        static string url_wx_nfc_scheme = $"{PlatHelper.url_base}/Cam/wxnfcscheme";
        static string url_pay_style = $"{PlatHelper.url_base}/cam/PayStyle";
        static string url_pay_device = $"{PlatHelper.url_base}/cam/ClientPay";
        static string url_gc_task = $"{PlatHelper.url_base}/cam/StyleTask";
        static string url_ephoto_qr = $"{PlatHelper.url_base}/cam/EPhotoV2";
        static string url_print_finish = $"{PlatHelper.url_base}/cam/PrintFinish";
        /// <summary>
        /// {{0}} inside an interpolated string produces a literal {0}, which stays in the stored
        /// URL as a placeholder.
        /// </summary>
        internal static string url_querypay = $"{PlatHelper.url_base}/cam/PayInfo?code={{0}}";
        static string url_qiniu_token = $"{PlatHelper.url_base}/cam/QiniuUploadToken";
        static string url_qiniu_upload_finish = $"{PlatHelper.url_base}/cam/QiniuUploadFinish";
        static string url_querytask = $"{PlatHelper.url_base}/cam/styleTask?taskuid={{0}}";
        static string url_querytasklist = $"{PlatHelper.url_base}/cam/styleTaskList?devid={{0}}";
        static string url_getsockettoken = $"{PlatHelper.url_base}/cam/GetSoketToken";
        static string url_ar_submit = $"{PlatHelper.url_base}/cam/ARSubmit";

        static string url_arnot_submit = $"{PlatHelper.url_base}/cam/VideoSubmit";//申请视频制作（不经过AR）
        static string url_gif_submit = $"{PlatHelper.url_base}/cam/GifSubmit";//申请GIF制作

        internal static string url_mobile_uploadimg = $"{PlatHelper.url_base2}/m/taskimg?taskid={{0}}&w={{1}}&h={{2}}&regnum={{3}}";
        internal static string url_mobile_uploadimg_mul = $"{PlatHelper.url_base2}/m/h5u?t={{0}}&w={{1}}&h={{2}}&r={{3}}";
        //专门给钉钉用图片
        internal static string url_thirdapi_ding_startd = $"{PlatHelper.url_base}/thirdapi/ding/startd";
        internal static string url_thirdapi_ding_startd_query = $"{PlatHelper.url_base}/thirdapi/ding/Query?id={{0}}";
        /// <summary>
        /// Both taskid and uuid use placeholder {0}, so a single formatting argument fills both.
        /// </summary>
        internal static string url_webview2_query = $"{PlatHelper.url_base}/ThirdAPI/Ding/testwebvar?taskid={{0}}&uuid={{0}}";

        static string qiniu_token = "";
        static DateTime qiniu_token_time = DateTime.MinValue;
        static string lastgroupuid = "";
        /// <summary>
        /// Resolves to a cache\aigc.task file under the application base directory, joined with a
        /// Windows backslash separator.
        /// </summary>
        static string contextCacheFile = AppDomain.CurrentDomain.BaseDirectory + "cache\\aigc.task";
        internal class EPhotoQrResult
        {
            public string QrCode { get; set; }
            public string PhotoNumb { get; set; }
        }
        static Thread thread_query_aigc_result = null;
        private static int requestNO = 0;
        /// <summary>
        /// A single static client, so every caller in the process shares its connections and
        /// default headers.
        /// </summary>
        internal static readonly System.Net.Http.HttpClient httpClient = new System.Net.Http.HttpClient();
        /// <summary>
        /// Public and writable, so other code may change the retry count and the delay at runtime.
        /// </summary>
        public static int ApiRetryCount = 3;
        public static int ApiRetryDelayMs = 2000;
        internal static object save_aigc_task_locker = new object();
        /// <summary>
        /// 缓存可多次查询的次数 * 间隔时间=生成超时时间 -1表示只使用次数
        /// 可设置的最大值为20 ，
        ///当>0时，会等待服务器返回允许次数，小于等于0时。则使用服务器返回的次数
        /// </summary>
        internal static int ai_query_times_max = -1;

        /// <summary>
        /// UniId 最终生成结果发布队列 value=首次发布时间
        /// </summary>
        private static readonly Dictionary<String, DateTime> loop_publish_result_keys = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);
        private static readonly object loop_publish_result_keys_locker = new object();
        /// <summary>
        /// Case-insensitive like the publish queue, so keys that differ only in letter case share
        /// one entry.
        /// </summary>
        private static readonly Dictionary<String, DateTime> key_firstaccesstime_dict = new Dictionary<string, DateTime>(StringComparer.OrdinalIgnoreCase);

        private static DateTime ai_result_state_last_cleanup = DateTime.MinValue;
        /// <summary>
        /// Entries have a six-hour lifetime and cleanup runs at most every five minutes. The
        /// last-cleanup time starts at DateTime.MinValue, so any elapsed-time check against it
        /// already exceeds five minutes.
        /// </summary>
        private static readonly TimeSpan ai_result_state_ttl = TimeSpan.FromHours(6);
        private static readonly TimeSpan ai_result_state_cleanup_interval = TimeSpan.FromMinutes(5);
        /// <summary>
        /// HashSet and Dictionary do not support concurrent writes on their own, hence a separate
        /// lock object beside the two collections below.
        /// </summary>
        private static readonly object foreground_second_ai_fast_path_locker = new object();
        private static readonly HashSet<String> foreground_second_ai_ready_taskids =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Maps a key to a set of URLs, and both the key and the URLs compare case-insensitively.
        /// </summary>
        private static readonly Dictionary<String, HashSet<String>> foreground_second_ai_presubmit_urls =
            new Dictionary<string, HashSet<string>>(StringComparer.OrdinalIgnoreCase);
    }
}
