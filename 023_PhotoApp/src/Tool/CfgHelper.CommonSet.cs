using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;

namespace PhotoApp.Tool
{
    public static partial class CfgHelper
    {
        /// <summary>
        /// 通用设置（相机预设参数 camera-photo-{PropId}- 等、界面开关）：cache-cfg\commonset，键值对 JSON。
        /// </summary>
        private static string file_commonset { get { return AppDomain.CurrentDomain.BaseDirectory + @"cache-cfg\commonset"; } }

        private static Dictionary<string, string> read_commonset()
        {
            if (!File.Exists(file_commonset)) return new Dictionary<string, string>();
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file_commonset)) ?? new Dictionary<string, string>();
        }

        /// <summary>
        /// 读取通用设置；没有这个键（或文件读取失败）时返回 defval。
        /// </summary>
        public static string GetCommonSetVal(string key, string defval = "")
        {
            lock (locer_commonset)
            {
                try
                {
                    var dict = read_commonset();
                    return dict.ContainsKey(key) ? dict[key] : defval;
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                    return defval;
                }
            }
        }

        public static bool SetCommonSetVal(string key, string val)
        {
            return SetCommonSetVal(new[] { key }, new[] { val });
        }

        /// <summary>
        /// 写入多个通用设置（keys 与 values 一一对应），一次保存。
        /// </summary>
        public static bool SetCommonSetVal(string[] keys, string[] values)
        {
            lock (locer_commonset)
            {
                try
                {
                    var dict = read_commonset();
                    for (int i = 0; i < keys.Length; i++) dict[keys[i]] = values[i];
                    FileNameHelper.CheckDir(file_commonset);
                    File.WriteAllText(file_commonset, JsonConvert.SerializeObject(dict, Formatting.Indented));
                    return true;
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                    return false;
                }
            }
        }
    }
}
