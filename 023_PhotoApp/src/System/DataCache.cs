/*
 * Holds process-wide static state for the photo app: the raw platform configuration JSON, a
 * style-id lookup of JSON elements, server and local data dictionaries, and a pending AI video
 * task list with its lock object. Style queries read only StyleId_JsonEle_Dict, so it must be
 * filled before they return anything but an empty string. The config readers parse Plat_ConfigJson
 * on each call, except get_style_paytype, which keeps its first result. ClearData prunes on-disk
 * caches by age, apart from the in-memory state.
 */
using Newtonsoft.Json;
using PhotoApp.ModelsServer;
using PhotoApp.Tool;
using PhotoApp.UC;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Windows;

namespace System {
    /// <summary>
    /// One pending AI video task: its uid, the result JSON once known, and whether it has finished;
    /// instances are kept in wait_aivideo_taskuid.
    /// </summary>
    public class WaitAiVideoTaskInfo
    {
        public string taskuid { get; set; }
        public string rstjson { get; set; }
        public bool done { get; set; }
    }
    internal static class DataCache
    {
        /// <summary>
        /// 根据styleid获取style数据对应的属性值
        /// </summary>
        /// <param name="styleid"></param>
        /// <param name="propertyname"></param>
        /// <returns></returns>
        public static string get_style_property(string styleid, string propertyname)
        {
            // An unknown styleid falls through to string.Empty, so callers cannot tell a missing
            // style from an empty property.
            if (StyleId_JsonEle_Dict.ContainsKey(styleid))
            {
                var id_sty_ele = StyleId_JsonEle_Dict[styleid];

                    var style_name_str = StaticTool.ValStr(StaticTool.GetPropertySafe(id_sty_ele, propertyname));
                    return style_name_str;
            }
            return string.Empty;
        }

        public static string get_stylename_by_styleid(string styleid) {
            return get_style_property(styleid, "style_name");
        }


        public static bool get_style_needai(string styleid) {
            // True only when styleid is non-blank, has an entry in aicode_dynamicImg_dict_ai, and
            // that entry holds at least one item; the blank check runs first so a null id never
            // reaches ContainsKey.
            var has_ai =!string.IsNullOrWhiteSpace(styleid) && ServerVersionHelper.aicode_dynamicImg_dict_ai.ContainsKey(styleid) && ServerVersionHelper.aicode_dynamicImg_dict_ai[styleid].Any();

            return has_ai;
        }

        static internal List<string> ai2_exceptborder_platid_lst = new List<string>();



        public static string get_styletaskfiletype_by_styleid(string styleid)
        {
            return get_style_property(styleid, "styleType");
        }


        public static string Plat_ConfigJson { get; set; }

        public static JsonElement DataPlat { get; set; }

        /// <summary>
        /// Keyed by style id; the sole source for get_style_property and its name and type
        /// wrappers.
        /// </summary>
        public static Dictionary<string, JsonElement> StyleId_JsonEle_Dict = new Dictionary<string, JsonElement>();

      /// <summary>
      /// Paired with wait_aivideo_taskuid_locker below; this class never touches the list itself,
      /// so any access should hold that lock.
      /// </summary>
      static  internal List<WaitAiVideoTaskInfo> wait_aivideo_taskuid = new List<WaitAiVideoTaskInfo>();
        static internal readonly object  wait_aivideo_taskuid_locker = new object();   

        /// <summary>
        /// Pretty-prints Plat_ConfigJson by a Newtonsoft round trip with indentation; a null or
        /// blank config is returned unchanged, and malformed JSON is logged and becomes
        /// string.Empty.
        /// </summary>
        public static string get_solu_platjson_format() {
            try {
                string sResponseFromServer = "";
                sResponseFromServer = Plat_ConfigJson;

                if (!string.IsNullOrWhiteSpace(sResponseFromServer)) {
                    sResponseFromServer = JsonConvert.SerializeObject(JsonConvert.DeserializeObject(sResponseFromServer), Newtonsoft.Json.Formatting.Indented);
                }

                return sResponseFromServer;
            } catch (Exception e1) {
                Loger.error(e1);
                return string.Empty;
            }
        }

        //是否强制平台数据返回商品模式，而不是自适应,要求和shortversion的shared dictinary中是一样的
        public static int AlbumOpenType { get; set; } = 1;

        //是否使用NFC功能，要求和shortversion的shared dictinary中是一样的
        public static bool NfcEnabled { get; set;} = true;

        //专辑访问URL，要求和shortversion的shared dictinary中是一样的
        public static string AlbumOpenUrl { get; set; } = String.Empty;

        //NFC后打开加载的内容，要求和shortversion的shared dictinary中是一样的，1首页，2照片合成预览页面，3前往照片修图
        public static int NfcOpenType { get; set; } = 1;

        /// <summary>
        /// 本地默认选择的衣服，style=>styleid=>选择的itemUID
        /// </summary>
        public static Dictionary<string, List<UC_ChooseCloth_Uwp.ImgItem>> ClothDataSlt = new Dictionary<string, List<UC_ChooseCloth_Uwp.ImgItem>>();

        /// <summary>
        /// 服务器动态配置数据 接口28返回
        /// </summary>
        public static Dictionary<string, object> ServerData = new Dictionary<string, object>();

        /// <summary>
        /// 本地文件的相关数据，包括样式、背景图、logo，业务字典等
        /// </summary>
        public static Dictionary<string, object> CommonData = new Dictionary<string, object>();

        /// <summary>
        ///  服衣服、背景图、样式的动态信息
        /// </summary>
        public static Dictionary<string, object> ClothData = new Dictionary<string, object>();


        /// <summary>
        /// Share_File_Data下放置的事件识别文件，，流程1 
        /// </summary>
        public static Dictionary<string, bool> EventResult = new Dictionary<string, bool>() {
        };

        public static DateTime SysStartTime { get; set; }


        /// <summary>
        /// Removes cache\makedata whole once its newest file is over an hour old, then recreates
        /// it; if data\task.state.data was last written over 12 hours ago, all tasks are deleted
        /// and cache\taskstate is reset. An IO error is logged and skips the remaining steps.
        /// </summary>
        internal static void ClearData() {
            try {
                //cache\makedata  保存一个小时


                var makedata_path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"cache\makedata");
                if (Directory.Exists(makedata_path)) {
                    var all_filepath = Directory.GetFiles(makedata_path);
                    // Max over an empty sequence would throw, so an empty folder is simply kept.
                    if (all_filepath.Any()) {
                        // The newest write time decides, so one recent file keeps the whole
                        // folder: files 3 h and 20 min old give 20 min, under 1 h, so nothing is
                        // deleted.
                        var this_max = all_filepath.Max(a => new FileInfo(a).LastWriteTime);
                        var del = (DateTime.Now - this_max) > TimeSpan.FromHours(1);
                        if (del)
                            Directory.Delete(makedata_path, recursive: true);
                    }
                }
                // Runs every time so the folder exists afterwards whether it was deleted, never
                // there, or kept.
                if (!Directory.Exists(makedata_path))
                    Directory.CreateDirectory(makedata_path);


                //data/task.state.data 结构体  cache\taskstate

                //12小时去一次

                var task_state_path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"data\task.state.data");
                if (File.Exists(task_state_path)) {
                    var max = new FileInfo(task_state_path).LastWriteTime;
                    var de = (DateTime.Now - max) > TimeSpan.FromHours(12);
                    if (de) {
                        Step_Watch_DataHelper.DeleteTask_All();

                        makedata_path = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"cache\taskstate");
                        if (Directory.Exists(makedata_path))
                            Directory.Delete(makedata_path, recursive: true);
                        if (!Directory.Exists(makedata_path))
                            Directory.CreateDirectory(makedata_path);

                    }
                }
            } catch (Exception e1) {
                Loger.error(e1);
            }
        }



        /// <summary>
        /// 根据当前pho_type获取服务器配置的价格
        /// </summary>
        /// <param name="curr_photype">当前对应的pho_type</param>
        /// <returns></returns>
        internal static int get_style_price(pho_type curr_photype)
        {

            var trylite = CfgHelper.GetCommonSetVal("enable-cloth-v2", "");
            if (trylite == "1")
            {
                return 0;//如果是开了新版本套餐系统，就是0，这个是调用shortversion方法实时计算，不走这里
            }

            // The key is built from the current photo type's integer value, e.g. type 3 reads
            // price_photype3_price1 from ServerVersionHelper.sett_glob.
            var price1 = StaticTool.ValInt(StaticTool.GetPropertySafe(ServerVersionHelper.sett_glob, "price_photype" + (int)GlobalInfo.curr_photype + "_price1"));
            return price1;
        }

        internal static int get_style_paytype(string styleid) {
            // Anything above -1 is a cached result: the first call reads data.price.payType and
            // later calls reuse it, so config changes after that are not seen.
            if (global_pay_type > -1 ) return global_pay_type;

            try {
                var sResponseFromServer = Plat_ConfigJson;
                var jsonoJb = JsonDocument.Parse(sResponseFromServer).RootElement;

                var json_data = StaticTool.GetPropertySafe(jsonoJb, "data");

                var b1 = StaticTool.GetPropertySafe(json_data, "price");
                //这里是服务端的配置
                global_pay_type  = StaticTool.ValInt(StaticTool.GetPropertySafe(b1, "payType"));
            } catch (Exception e1) {
                // A null or malformed config also lands here and caches 0, so the parse is not
                // retried.
                Loger.error("获取支付时机发生了异常，默认为合成前支付。异常信息："+e1);
                global_pay_type = 0;
            }
            return global_pay_type;
        }
        private static int global_pay_type = -1;

        /// <summary>
        /// Reads data.type.&lt;pname&gt; from Plat_ConfigJson, parsing the whole document on each
        /// call; failures are logged and give string.Empty.
        /// </summary>
        internal static string get_data_type(string pname) {
            try {
                var sResponseFromServer = Plat_ConfigJson;
                var jsonoJb = JsonDocument.Parse(sResponseFromServer).RootElement;

                var json_data = StaticTool.GetPropertySafe(jsonoJb, "data");

                json_data = StaticTool.GetPropertySafe(json_data, "type");
                //这里是服务端的配置
               return  StaticTool.ValStr(StaticTool.GetPropertySafe(json_data, pname));
            }
            catch (Exception e1)
            {
                Loger.error("get_data_type异常：" + e1);
                return string.Empty;
            }
        }

    public static Dictionary<string,bool> IsClienttask =new Dictionary<string,bool>();
 
    }
}
