/*
 * Helpers that read string values out of platform JSON payloads, build cache keys for AI task
 * results, convert hex colors to ARGB text, parse switch flags and decide whether a failed style
 * task still has usable media. The JsonElement readers look up properties with GetPropertySafe and
 * turn the result into text with StaticTool.ValStr or ToString. Where they catch exceptions, they
 * log through Loger.error and return an empty string or an empty list instead of throwing. The two
 * button-list readers parse raw text with Newtonsoft's dynamic JSON instead. No state is shared
 * between methods.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text.Json;
using System.Windows;
using Newtonsoft.Json;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using System.Net.Http.Headers;
using System.Web;
using static System.Windows.Forms.VisualStyles.VisualStyleElement;
using Lib.Model;
namespace PhotoApp
{
    public static partial class PlatHelper
    {
        /// <summary>
        /// 获取：ai任务结果的ai结果缓存键
        /// </summary>
        /// <param name="ginfo"></param>
        /// <param name="aiimgUrl"></param>
        /// <param name="mergename"></param>
        /// <returns></returns>
        static string get_airesult_cache_key(GlobalInfoInst ginfo, string aiimgUrl, string mergename, string eleIdx,string lstIdx)
        {
            // The key takes one of two shapes: "2-url-merge", or "1-eleIdx-lstIdx-url-merge". For
            // example, eleIdx "0", lstIdx "3", url "a.png" and merge "m" give "1-0-3-a.png-m".
            // This branch covers a non-1 merge style combined with a non-zero image style.
            if (ginfo.mergeStyleId != 1 && ginfo.ImgStyleId != 0)
            {
                // When the second AI pass does not reuse the first result, the element and list
                // indexes are left out of the key.
                if (!ginfo.SecondAIIsFirstResult)
                {
                    return "2-" + aiimgUrl + "-" + mergename;
                }
                else
                {
                    // _aiimgUrl_tmp.EndsWith(xx)\为了规避空字符\要先StaticTool.ValStr也可以空.EndsWith(xx)
                    if (!StaticTool.ValStr(aiimgUrl).ToLower().EndsWith(".mp4"))
                    {
                        return "1-" + eleIdx + "-" +lstIdx +"-" + aiimgUrl + "-" + mergename;
                    }
                    else
                    {
                        return "1-" + eleIdx + "-" + lstIdx +"-" + aiimgUrl + "-" + mergename;
                    }
                }
            }
            else if (ginfo.mergeStyleId == 1 && ginfo.IsClienttask)//合图模式，目前都用2-merge，为了能提前上传图片，否则本地取的url缺少上传的图片
            {
                // Client-side tasks in merge style 1 use the "2-" form, which carries no element
                // or list index.
                return "2-" + aiimgUrl + "-" + mergename;
            }
            // This fallback covers image style 0, and merge style 1 when the task is not a client
            // task.
            return "1-" + eleIdx +"-"+lstIdx+ "-"+ aiimgUrl + "-" + mergename;
        }

        private static bool CanRecoverStyleTaskMediaResult(string errorType, string errorMessage, IEnumerable<string> resultUrls)
        {
            // Recovery requires three things: no error type, an error message containing the
            // null-reference text (compared case-insensitively), and at least one usable media
            // URL.
            if (!string.IsNullOrWhiteSpace(errorType))
                return false;
            if (string.IsNullOrWhiteSpace(errorMessage))
                return false;
            if (errorMessage.IndexOf("Object reference not set to an instance of an object", StringComparison.OrdinalIgnoreCase) < 0)
                return false;
            if (resultUrls == null)
                return false;

            foreach (var item in resultUrls)
            {
                if (string.IsNullOrWhiteSpace(item))
                    continue;
                // Blank, relative and non-http(s) entries are skipped rather than rejected, so one
                // good URL anywhere in the list is enough.
                if (!Uri.TryCreate(item.Trim(), UriKind.Absolute, out var uri))
                    continue;
                if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
                    continue;

                var ext = Path.GetExtension(uri.AbsolutePath).ToLowerInvariant();
                if (ext == ".jpg" || ext == ".jpeg" || ext == ".png" || ext == ".webp" || ext == ".gif" || ext == ".mp4")
                    return true;
            }

            return false;
        }
        /// <summary>
        /// 根据十六进制颜色返回ARGB字符串
        /// </summary>
        /// <returns></returns>
        static string color_name_to_rgb(string hexColor)
        {
            // Null input makes Trim throw, and bad hex digits make Convert.ToByte throw. Both land
            // in the catch and yield opaque black.
            try
            {
                hexColor = hexColor.Trim();
                if (hexColor.StartsWith("#"))
                {
                    hexColor = hexColor.Substring(1);
                    if (hexColor.Length < 6)
                    {
                        // Input without a leading '#', or with fewer than six hex digits after it,
                        // falls back to "255,0,0,0".
                        return "255,0,0,0";
                    }
                    // Only the last six digits are kept, so an alpha prefix is dropped. For
                    // example, "#FF112233" becomes "112233", which gives "255,17,34,51"; the alpha
                    // in the output is always 255.
                    hexColor = hexColor.Substring(hexColor.Length - 6, 6);

                    byte r = Convert.ToByte(hexColor.Substring(0, 2), 16);
                    byte g = Convert.ToByte(hexColor.Substring(2, 2), 16);
                    byte b = Convert.ToByte(hexColor.Substring(4, 2), 16);
                    return $"255,{r},{g},{b}";
                }
                return "255,0,0,0";
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return "255,0,0,0";
            }

        }



        /// <summary>
        /// 获取：指定类型，指定索引，指定键  ，的值
        /// </summary>
        /// <param name="data_plat"></param>
        /// <param name="groupname"></param>
        /// <param name="idx"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        static string get_field_fromdata(JsonElement data_plat /* json数据*/, string groupname /*分组名:inputs,left ,input等*/, int idx /*索引*/, string key /*获取的字段名*/)
        {
            try
            {
                var gobj = data_plat.GetPropertySafe(groupname);


                // GetArrayLength throws if the group is not an array, and the catch turns that
                // into an empty string.
                int gobj_cnt = gobj.GetArrayLength();
                // Only the upper bound is checked. A negative idx reaches the indexer, which
                // throws, and the catch then returns empty.
                if (idx > (gobj_cnt - 1))
                    return string.Empty;
                var _ret = gobj[idx].GetPropertySafe(key);

                return StaticTool.ValStr(_ret);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return string.Empty;
            }
        }

        static string get_top_level_field(JsonElement dataPlat, params string[] keys)
        {
            // Keys are tried in the order given, so earlier keys take priority. The first value
            // that is neither Undefined nor Null wins, and with no match or no keys the result is
            // empty.
            foreach (var key in keys)
            {
                var field = dataPlat.GetPropertySafe(key);
                if (field.ValueKind != JsonValueKind.Undefined && field.ValueKind != JsonValueKind.Null)
                    return StaticTool.ValStr(field);
            }

            return string.Empty;
        }

        static bool parse_switch_value(string value, bool defaultValue)
        {
            var trimmed = StaticTool.ValStr(value).Trim();
            // bool.TryParse accepts "true" or "False" in any case. Otherwise any integer counts as
            // on when non-zero: "0" gives false and "2" gives true. Text such as "yes" returns
            // defaultValue.
            if (bool.TryParse(trimmed, out var boolValue))
                return boolValue;
            if (int.TryParse(trimmed, out var intValue))
                return intValue != 0;
            return defaultValue;
        }

        /// <summary>
        /// 获取：指定类型，指定键  ，的值
        /// </summary>
        /// <param name="data_plat"></param>
        /// <param name="groupname"></param>
        /// <param name="key"></param>
        /// <returns></returns>

        static string get_field_fromdata(JsonElement data_plat /* json数据*/, string groupname /*分组名:inputs,left ,input等*/, string key /*获取的字段名*/)
        {
            try
            {
                var _ret = data_plat.GetPropertySafe(groupname).GetPropertySafe(key);

                // Unlike the indexed overload, this uses JsonElement.ToString, so object or array
                // values come back as their JSON text.
                return _ret.ToString();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return string.Empty;
            }
        }
        static string get_field_fromdata_uigroup(JsonElement data_plat /* json数据*/, string groupname /*分组名:inputs,left ,input等*/, int groupidx, string key /*获取的字段名*/)
        {
            try
            {
                var groupdata = data_plat.GetPropertySafe(groupname);
                // Unlike get_field_fromdata, this checks the array kind and both bounds before
                // indexing, so out-of-range indexes return empty without logging.
                if (groupdata.ValueKind != JsonValueKind.Array)
                {
                    return string.Empty;
                }

                var group_len = groupdata.GetArrayLength();
                if (groupidx < 0 || groupidx >= group_len)
                {
                    return string.Empty;
                }
                var firstitem = groupdata[groupidx];
                var _ret = firstitem.GetPropertySafe(key);
                return _ret.ToString();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// 获取：指定类型，指定索引，指定键  ，的值
        /// 数组
        /// </summary>
        /// <param name="data_plat"></param>
        /// <param name="groupname"></param>
        /// <param name="idx"></param>
        /// <param name="key"></param>
        /// <returns></returns>

        static string get_field_fromdata_arr(JsonElement data_plat /* json数据*/, string groupname /*分组名:inputs,left ,input等*/, string key /*获取的字段名*/, int idx)
        {
            try
            {
                
                    var vinput_str = data_plat.GetPropertySafe(groupname).GetPropertySafe(key);
                    var sss = vinput_str.ToString();

                    // The value's JSON text is flattened by stripping the brackets, splitting on
                    // commas and trimming quotes. For example, ["A","B"] becomes A and B, and idx
                    // 1 returns "B".
                    sss = sss.Trim().TrimStart('[').TrimEnd(']');
                    var sss_arr = sss.Split(',');
                    var btn_arr = sss_arr.Select(a => a.Trim('"')).ToList();
                if (idx > (btn_arr.Count() - 1))
                    return string.Empty;
                return btn_arr[idx].ToString();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return string.Empty;
            }
        }



        /// <summary>
        /// 扩展字符串方法，处理stylebtn_()_xx的数据
        /// </summary>
        /// <param name="str"></param>

        /// <returns></returns>
        static List<string> get_arr_fromdata_joinstr_stylebtn(this string str)
        {
            try
            {

                if (string.IsNullOrWhiteSpace(str))
                {
                    return new List<string>();
                }
                // The text is parsed as dynamic JSON, and Btn must be a JSON array. Any other Btn
                // value fails the JArray cast, which the catch turns into an empty list.
                dynamic json = JsonConvert.DeserializeObject(str);
                if (json != null && json.Btn != null)
                {
                    var buttons = (JArray)json.Btn;

                    // Each element's ToString gives plain text for string values and JSON text for
                    // objects.
                    return buttons.Select(x => x.ToString()).ToList();
                }
                return new List<string>();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return new List<string>();
            }
        }
        //下拉按钮
        static List<string> get_arr_fromdata_joinstr_stylebtn_slt(this string str)
        {
            try
            {

                if (string.IsNullOrWhiteSpace(str))
                {
                    return new List<string>();
                }
                // This matches the Btn reader except that it reads the SelectBtn property for
                // drop-down buttons, with the same empty-list results for blank input, a missing
                // property or parse failures.
                dynamic json = JsonConvert.DeserializeObject(str);
                if (json != null && json.SelectBtn != null)
                {
                    var buttons = (JArray)json.SelectBtn;

                    return buttons.Select(x => x.ToString()).ToList();
                }
                return new List<string>();
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return new List<string>();
            }
        }
    }
}
