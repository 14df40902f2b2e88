/*
 * Holds shared settings JSON and helpers that turn server configuration into local state. A cancel
 * message clears pending cloth-choice entries from the cache, and the enabled photo-type
 * categories in the settings are grouped by type. Per-style video layer actions are cached with
 * local file paths, and reflection handles for model properties are set up. URLs are also pulled
 * out of JSON text. InitEvent must run before cancel messages reach the handler, and
 * init_properties must run before any p_ field is read. ParseAuthorizedPhotypeCatDict also writes
 * the GlobalInfo photo-type enable flags as a side effect.
 */
using PhotoApp.Models;
using PhotoApp.Tool;
using System;
using Tool.VMerge;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Windows;
using OpenCvSharp;
using Newtonsoft.Json;
using System.Web;
using Windows.Media.Audio;
using PhotoApp.Data;
using PhotoApp.Module;
using System.Windows.Controls;
using PhotoApp;
using System.Reflection;
using System.Windows.Interop;
using CameraControl.Devices;
using System.Runtime.CompilerServices;
using Lib.Model;
using System.Net.NetworkInformation;
using Microsoft.Win32.SafeHandles;
using System.Security.Cryptography.X509Certificates;
using Windows.UI.Input.Inking;
using Windows.UI.Input;


namespace PhotoApp.Tool
{
    public static partial class ServerVersionHelper
    {
        internal static JsonElement sett_glob;//其他配置数据
        public static JsonElement _setting_data;// APPSetting 类里面解析出来的json数据


        private static bool qiniu_upload_global_enabled=false;

        #region    http网络超时时间  10秒

        private const int http_connect_timeout_sec = 10;


        /// <summary>
        /// The cancel handler only runs after this subscription has been made.
        /// </summary>
        public static void InitEvent()
        {
            // 完成拍摄选择，用户默认创建模型
            MsgManager.AddActionToSubscriber("cancel-curr-phogroup", OnCancelCurrPhoGroup);
        }

        /// <summary>
        /// 取消当前拍照分组
        /// 选衣中存在等待询问素材库的项，需要清掉
        /// </summary>
        private static void OnCancelCurrPhoGroup()
        {
            // Any failure while touching the cache is logged and swallowed, so a cancel message
            // never throws back to the publisher.
            try
            {
                var waitkey = "choose-cloth-wait-";
                // The keys are copied to a list first, so entries can be removed in the loop below
                // without changing the collection being enumerated.
                var lstkey = DataCache.ClothData.Keys.ToList();
                if (lstkey.Count == 0)
                    return;

                // Only keys starting with the wait prefix are removed: "choose-cloth-wait-12"
                // goes, while "choose-cloth-12" stays.
                var keys = lstkey.Where(a => a.StartsWith(waitkey)).ToList();
                if (keys.Count == 0)
                    return;

                foreach (var key in keys) 
                {
                    DataCache.ClothData.Remove(key);
                }

            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        #endregion

        #region   上传图片、素材 ，模型  等。


        /// <summary>
        /// 服务器素材的本地临时目录
        /// </summary>
        private static string dir_local_serveraasets_tmp
        {
            get
            {
                // The path is built and its directory checked only on first access. Later changes
                // to the default solution's uicode do not change the returned path.
                if (string.IsNullOrWhiteSpace(_dir_local_serveraasets_tmp))
                {
                    _dir_local_serveraasets_tmp = AppDomain.CurrentDomain.BaseDirectory + "solu_assets\\server\\" + GlobalInfo.DefaultSolution.solu.uicode + "\\";
                    FileNameHelper.CheckDir(_dir_local_serveraasets_tmp);
                }
                return _dir_local_serveraasets_tmp;
            }
        }


        /// <summary>
        /// Nothing is stored here; each read returns the current value from GlobalInfo.Instance.
        /// </summary>
        public static pho_type _curr_photype
        {
            get
            {
                return GlobalInfo.Instance.curr_photype;
            }
        }


        /// <summary>
        /// Reads and writes the same element as _setting_data, so a value assigned through either
        /// name is seen through both.
        /// </summary>
        internal static JsonElement setting_data { 
            get { return _setting_data;  } 
            set { _setting_data = value; } 
        }


        /// <summary>
        /// Builds a map from photo type to its category items. When intoDict is given, that same
        /// instance is cleared, refilled and returned, so callers holding it see the new contents.
        /// lst_cat and each of its elements are turned into text and parsed again, so it works
        /// whether the setting holds a real array or a JSON string containing one.
        /// </summary>
        internal static Dictionary<int, List<JsonElement>> ParseAuthorizedPhotypeCatDict(JsonElement setting_data, Dictionary<int, List<JsonElement>> intoDict=null)
        {
            var lstCat_type_style_dict = intoDict??new Dictionary<int, List<JsonElement>>();
            // Clearing happens before any early return, so an absent, blank or unparsable lst_cat
            // leaves the passed dictionary empty.
            lstCat_type_style_dict.Clear();

            //角色分配 的分类 
            JsonElement lst_catEl = setting_data.GetPropertySafe("lst_cat");
            if (lst_catEl.ValueKind == JsonValueKind.Null || lst_catEl.ValueKind== JsonValueKind.Undefined)
                return lstCat_type_style_dict;

            string lstCat_type_style_string = lst_catEl.ToString();
            if (string.IsNullOrWhiteSpace(lstCat_type_style_string))
                return lstCat_type_style_dict;

            // 尝试将 string 类型的值解析为 JsonElement
            JsonElement lstCat_type_style_json;
            try
            {
                lstCat_type_style_json = JsonDocument.Parse(lstCat_type_style_string).RootElement;
            }
            catch (System.Text.Json.JsonException ex)
            {
                Loger.error("ParseAuthorizedPhotypeCatDict 解析 lst_cat 失败：" + ex);
                return lstCat_type_style_dict;
            }

            if (lstCat_type_style_json.GetArrayLength() == 0)
                return lstCat_type_style_dict;

            // The enable flags are updated only when lst_cat parsed to a non-empty array. Each
            // pho_type_N text is lowercased and compared to "true", so "True" enables a type and
            // "1" does not.
            JsonElement globalEl = setting_data.GetPropertySafe("global");
            GlobalInfo.plat_photype_enable_1 = StaticTool.ValStr(globalEl.GetPropertySafe("pho_type_1")).ToLower() == "true";
            GlobalInfo.plat_photype_enable_2 = StaticTool.ValStr(globalEl.GetPropertySafe("pho_type_2")).ToLower() == "true";
            GlobalInfo.plat_photype_enable_3 = StaticTool.ValStr(globalEl.GetPropertySafe("pho_type_3")).ToLower() == "true";
            GlobalInfo.plat_photype_enable_4 = StaticTool.ValStr(globalEl.GetPropertySafe("pho_type_4")).ToLower() == "true";
            GlobalInfo.plat_photype_enable_5 = StaticTool.ValStr(globalEl.GetPropertySafe("pho_type_5")).ToLower() == "true";
            GlobalInfo.plat_photype_enable_6 = StaticTool.ValStr(globalEl.GetPropertySafe("pho_type_6")).ToLower() == "true";
            GlobalInfo.plat_photype_enable_7 = StaticTool.ValStr(globalEl.GetPropertySafe("pho_type_7")).ToLower() == "true";

            int count = lstCat_type_style_json.GetArrayLength();
            for (int i = 0; i < count; i++)
            {
                JsonElement itemEl = lstCat_type_style_json[i];
                if (itemEl.ValueKind == JsonValueKind.Null || itemEl.ValueKind == JsonValueKind.Undefined)
                    continue;

                string itemStr = itemEl.ToString();
                if (string.IsNullOrWhiteSpace(itemStr))
                    continue;

                // 尝试将数组中的每个元素解析为 JsonElement（即使实际数据是字符串，ToString 后仍需重新解析）
                JsonElement itemJson;
                try
                {
                    itemJson = JsonDocument.Parse(itemStr).RootElement;
                }
                catch (System.Text.Json.JsonException ex)
                {
                    Loger.error($"ParseAuthorizedPhotypeCatDict 解析数组元素（索引 {i}）失败：" + ex);
                    continue;
                }

                // 检查 lst_style 数组是否为空
                var lstStyle_eles = itemJson.GetPropertySafe("lst_style");
                // An item is kept only when lst_style exists and has at least one entry;
                // categories without styles are dropped.
                bool hasStyles = lstStyle_eles.ValueKind != JsonValueKind.Undefined && lstStyle_eles.GetArrayLength() > 0;
                // 空
                if (!hasStyles)
                    continue;

                //解析光暗拍的分类启用情况
                int photoType = StaticTool.ValInt(StaticTool.ValStr(itemJson.GetPropertySafe("type")));

                // Only types 1 to 7 can pass; any other number is never enabled.
                bool isSub_catItemEnable = (photoType == 1 && GlobalInfo.plat_photype_enable_1) ||
                                            (photoType == 2 && GlobalInfo.plat_photype_enable_2) ||
                                            (photoType == 3 && GlobalInfo.plat_photype_enable_3) ||
                                            (photoType == 4 && GlobalInfo.plat_photype_enable_4) ||
                                             (photoType == 5 && GlobalInfo.plat_photype_enable_5) ||
                                             (photoType == 6 && GlobalInfo.plat_photype_enable_6) ||
                                             (photoType == 7 && GlobalInfo.plat_photype_enable_7);
                if (!isSub_catItemEnable)
                    continue;

                // Items are grouped by type in array order: items of types 1, 2, 1 give {1:[first,
                // third], 2:[second]}. When custom_ui_type is 4, only type 1 items are added.
                if (CfgHelper.custom_ui_type != 4)
                {
                    // 初始化该 type 的列表（如果不存在）
                    if (!lstCat_type_style_dict.ContainsKey(photoType)) 
                        lstCat_type_style_dict[photoType] = new List<JsonElement>();
                    lstCat_type_style_dict[photoType].Add(itemJson);
                  
                }
                else  //sku 两套布局下 只会有透底类型布局
                {
                    if (photoType == 1)
                    {
                        if (!lstCat_type_style_dict.ContainsKey(photoType))
                            lstCat_type_style_dict[photoType] = new List<JsonElement>();
                        lstCat_type_style_dict[photoType].Add(itemJson);
                    }
                }
            }

            return lstCat_type_style_dict;
        }


        /// <summary>
        /// 此id为所有方案的uicode 字典集
        /// </summary>
        internal static Dictionary<string, object> id_object_insolu_dict {
            // The MainWindow dictionary itself is returned, so changes made through this property
            // affect the shared dictionary.
            get
            {
                return MainWindow.solu_id_objectall_dict;
            }

        }

        internal static Dictionary<string, uiitem_base> uicode_item_insolu_dict
        {
            get {
                return MainWindow.solu_code_item_dict;
            }
        }


        /// <summary>
        /// 预览视频动态
        /// </summary>
        /// <param name="style_new"></param>
        private static void CacheVideoTemplate(JsonElement style_new, string styleuid)
        {
            // videoParams must be a JSON array string with at least three entries: [0] the layer
            // list, [1] the property list and [2] the video info. With fewer entries nothing is
            // cached. On any exception the error is logged, and earlier entries for this style are
            // left as they were.
            try
            {
                var json_string = StaticTool.ValStr(style_new.GetPropertySafe("videoParams"));
                if (string.IsNullOrWhiteSpace(json_string))
                {
                    return;
                }
                // 执行解析操作
                List<object> vidoes = Newtonsoft.Json.JsonConvert.DeserializeObject<List<object>>(json_string);
                if (vidoes.Count < 3)
                {
                    return;
                }
                // The untyped object is serialized and deserialized again to convert it into a
                // VideoInfo.
                var pro = Newtonsoft.Json.JsonConvert.SerializeObject(vidoes[2]);
                VideoInfo video = Newtonsoft.Json.JsonConvert.DeserializeObject<VideoInfo>(pro);

                var propertyJson = Newtonsoft.Json.JsonConvert.SerializeObject(vidoes[0]);

                List<VideoLayerInfo> lstVideoinfos = Newtonsoft.Json.JsonConvert.DeserializeObject<List<VideoLayerInfo>>(propertyJson);
                List<VideoLayerActionInfo> lstActios = new List<VideoLayerActionInfo>();

                foreach (VideoLayerInfo videoinfo in lstVideoinfos)
                {
                    if (videoinfo.actions == null)
                    {
                        continue;
                    }
                    // Each action inherits its layer's id as idParent, zIndexParent and zIndex,
                    // along with the layer's muted flag and the shared VideoInfo. Layers with no
                    // actions add nothing.
                    foreach (VideoLayerActionInfo action in videoinfo.actions)
                    {
                        action.idParent = videoinfo.id;//在图层上添加父亲元素
                        action.zIndexParent = videoinfo.id;
                        action.zIndex = videoinfo.id;
                        action.muted = videoinfo.muted;
                        action.videoInfo = video;

                        lstActios.Add(action);
                    }
                }
                var propertyJsonzidong = Newtonsoft.Json.JsonConvert.SerializeObject(vidoes[1]);

                List<VideoPropertyInfo> lstVideoPropertys = Newtonsoft.Json.JsonConvert.DeserializeObject<List<VideoPropertyInfo>>(propertyJsonzidong);
                foreach (VideoLayerActionInfo act in lstActios)
                {
                    // Properties are matched by action id, and the first match wins. Actions
                    // without a match keep whatever property_info they already had.
                    VideoPropertyInfo pro_tmp = lstVideoPropertys.FirstOrDefault(a => a.id == act.id);
                    if (pro_tmp == null)
                    {
                        continue;
                    }
                    act.property_info = pro_tmp;
                }
                foreach (VideoLayerActionInfo zhiyin in lstActios)
                {
                    // The platform URL is kept in url_init before url is replaced with its local
                    // path from url_plat_to_local_path.
                    zhiyin.url_init = zhiyin.url;
                    zhiyin.url = url_plat_to_local_path(zhiyin.url);
                }
                // zIndexParent and zIndex both hold the layer id, so the order is by layer id, and
                // the stable sort keeps each layer's action order. Layer 2 with actions a, b and
                // layer 1 with action c gives c, a, b.
                lstActios = lstActios.OrderBy(a => a.zIndexParent).ThenBy(a => a.zIndex).ToList();//按层级排序  子图层和父
                // One list instance is stored in both dictionaries, so changes to its actions
                // through one dictionary show through the other.
                layout_videolayers_dict_init[styleuid] = lstActios;
                layout_videolayers_dict[styleuid] = lstActios;

            }
            catch (Exception ex)
            {
                Loger.error("获取视频模版异常：" + ex);
            }
        }
        /// <summary>
        /// Looks up PropertyInfo handles by name for later reflection use. First throws if a named
        /// property is missing, so renaming a property in these types makes this method fail.
        /// p_item_layertype and p_item_layer_type both resolve to "layer_type", and p_item_pho_idx
        /// resolves to "takepho_idx".
        /// </summary>
        public static void init_properties()
        {
            PropertyInfo[] ps = typeof(uiitem_base).GetProperties();

            p_item_text = ps.First(a => a.Name == "text");
            p_item_file_path = ps.First(a => a.Name == "file_path");
            p_item_layertype = ps.First(a => a.Name == "layer_type");
            p_item_bitmap_caling_mode = ps.First(a => a.Name == "bitmap_caling_mode");
            p_item_layer_type = ps.First(a => a.Name == "layer_type");
            p_item_bg_img_file_key = ps.First(a => a.Name == "bg_img_file_key");

            p_item_pho_idx = ps.First(a => a.Name == "takepho_idx");
            p_item_bg_img_file_type = ps.First(a => a.Name == "bg_img_file_type");
            p_item_strech = ps.First(a => a.Name == "stretch");

            p_elechilds = ps.First(a => a.Name == "ele_childs");
            p_item_ext_3 = ps.First(a => a.Name == "ext_3");


            p_item_ext_2 = ps.First(a => a.Name == "ext_2");
            p_item_opacity = ps.First(a => a.Name == "opacity");
            p_item_visible = ps.First(a => a.Name == "visible");
            p_item_bg_color = ps.First(a => a.Name == "bg_color");
            p_item_text_color = ps.First(a => a.Name == "text_color");
            p_item_left = ps.First(a => a.Name == "left");
            p_item_top = ps.First(a => a.Name == "top");
            p_item_width = ps.First(a => a.Name == "width");
            p_item_height = ps.First(a => a.Name == "height");
            p_fit_to_screen_scl = ps.First(a => a.Name == "fit_to_screen_scl");
            p_fit_to_parent_scl = ps.First(a => a.Name == "fit_to_parent_scl");

            PropertyInfo[] ps2 = typeof(do_event_info).GetProperties();

            p_event_enable = ps2.First(a => a.Name == "enable");
            p_event_enable_init = ps2.First(a => a.Name == "enable_init");

            PropertyInfo[] ps3 = typeof(do_event_conditon).GetProperties();

            p_evcondi_target_val = ps3.First(a => a.Name == "target_val");

            //比例参数  TakeCntConditions
            PropertyInfo[] ps4 = typeof(param_info).GetProperties();

            p_param_val = ps4.First(a => a.Name == "val");
            p_param_val_api_param = ps4.First(a => a.Name == "val_api_param");
            p_param_target_uicode = ps4.First(a => a.Name == "target_uicode");
            p_param_key = ps4.First(a => a.Name == "key");
            p_param_valtext = ps4.First(a => a.Name == "val_text");

            PropertyInfo[] ps5 = typeof(SourceFileInfo).GetProperties();

            p_sourcefileinfo_val_img_path = ps5.First(a => a.Name == "val_img_path");

        }

        internal static bool get_arsubmit(string styleid)
        {
            uiitem_base color = null;
            // Only the style list stored under the empty-string key is searched, and the first
            // item with a matching aistyle_id is used.
            if (GlobalInfo.curr_print_style_lst.ContainsKey(""))
                color = GlobalInfo.curr_print_style_lst[""].FirstOrDefault(a => a.aistyle_id == styleid);

            if (color == null)
                return false;
            // True only when ext_arr_1 has more than six entries and entry 6 is "1". A seven-entry
            // array ending in "1" gives true, and a six-entry array gives false.
            if (color.ext_arr_1 != null && color.ext_arr_1.Length > 6 && color.ext_arr_1[6] == "1")//ARsubmit   6
            {
                return true;
            }
            return false;
        }

        private static void download_files_from_jsonstr(string jstr, ref List<string> findUrls)
        {
            // Matches quoted values that start with http in any letter case; the surrounding
            // quotes are stripped on the next line.
            var matches = Regex.Matches(jstr, @"""http[^""]+""", RegexOptions.IgnoreCase);

            foreach (Match match in matches)
            {
                string url = match.Value.Trim('"');

                // Values ending in "/" are skipped as folder-like URLs.
                if (url.EndsWith("/")) continue;
                // A value may hold several comma-joined URLs; each piece is downloaded and mapped
                // to its own local path.
                string[] imgs = url.Split(',');
                foreach (string img in imgs)
                {
                    download_from_url(img, url_plat_to_local_path(img), true, true);

                    var tmp = url_plat_to_local_path(img);
                    // Only the append to the shared list is locked, so several threads can fill
                    // one list while their downloads run outside the lock.
                    lock (findUrlsLocker)
                    {
                        findUrls.Add(tmp);
                    }
                }
            }
        }

        // preview_begin
        private static void download_files_from_jsonstr_singleurl(string jstr, ref List<string> findUrls)
        {
            // Uses the same quoted-value pattern but only collects the remote URLs, with no
            // download and no local mapping. findUrls must already exist, and no lock is taken.
            var matches = Regex.Matches(jstr, @"""http[^""]+""", RegexOptions.IgnoreCase);
            foreach (Match match in matches)
            {
                string url = match.Value.Trim('"');
                if (url.EndsWith("/")) continue;
                string[] imgs = url.Split(',');
                foreach (string img in imgs)
                {
                    // Blank pieces, such as the empty one after a trailing comma, are dropped.
                    if (string.IsNullOrWhiteSpace(img))
                        continue;
                    findUrls.Add(img);
                }
            }
        }

        // preview_begin
        private static void download_files_from_jsonstr_geturls(string jstr, ref List<string> findUrls)
        {
            // A null list is created here, and the ref parameter hands it back to the caller.
            if (findUrls == null)
            {
                findUrls = new List<string>();
            }
            // No quotes are required around the match, so a URL is read from http up to the next
            // double quote, which also works inside escaped JSON text.
            var matches = Regex.Matches(jstr, @"http[^""]+", RegexOptions.IgnoreCase);
            foreach (Match match in matches)
            {
                string url = match.Value.Trim('"');
                if (url.EndsWith("/")) continue;
                string[] imgs = url.Split(',');
                foreach (string img in imgs)
                {
                    // In escaped text like \"http...jpg\", the match stops before the quote and
                    // keeps the backslash, so trailing backslashes are trimmed here.
                    findUrls.Add(img.TrimEnd('\\'));
                }
            }
        }

        #endregion

    }


}
