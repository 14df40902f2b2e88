using System;
using System.Text;
using Newtonsoft.Json;

namespace PhotoApp.Tool
{
    /// <summary>
    /// 估算对象（如 GlobalInfo.mergename_global_dict）占用的内存：按其 JSON 序列化后的字节数计算，
    /// 循环引用与无法序列化的成员跳过。
    /// </summary>
    internal static class MemoryManageHelper
    {
        internal static long GetObjectMemorySize(object obj)
        {
            if (obj == null) return 0;
            var settings = new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                Error = (s, e) => { e.ErrorContext.Handled = true; }
            };
            string json = JsonConvert.SerializeObject(obj, Formatting.None, settings);
            return Encoding.UTF8.GetByteCount(json);
        }

        internal static string FormatMemorySize(long size)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            double val = size;
            int idx = 0;
            while (val >= 1024 && idx < units.Length - 1)
            {
                val /= 1024;
                idx++;
            }
            return val.ToString("0.##") + " " + units[idx];
        }
    }
}
