using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace System
{
    public static partial class StaticTool
    {
        /// <summary>
        /// Maps of element keys to the files downloaded for them (WPF / UWP, plain and template);
        /// the AIGC result handler empties all four before it switches the layout.
        /// </summary>
        public static Dictionary<string, string> base_uimap_element_K_FE_V__for_down = new Dictionary<string, string>();
        public static Dictionary<string, string> base_uimap_element_K_FE_V__for_down_uwp = new Dictionary<string, string>();
        public static Dictionary<string, string> base_uimap_element_K_FE_V__for_down_template = new Dictionary<string, string>();
        public static Dictionary<string, string> base_uimap_element_K_FE_V__for_down_template_uwp = new Dictionary<string, string>();

        /// <summary>
        /// Replaces the whole content of the map by the given one.
        /// </summary>
        public static void Replace_Key(this Dictionary<string, string> dict, Dictionary<string, string> newdict)
        {
            lock (dict)
            {
                dict.Clear();
                foreach (var kv in newdict) dict[kv.Key] = kv.Value;
            }
        }

        /// <summary>
        /// Milliseconds since 1970-01-01 UTC.
        /// </summary>
        public static long CurrentTimeMillis()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        /// <summary>
        /// Reads a text of JSON documents, one per line, into a list (empty text: empty list).
        /// </summary>
        public static List<T> Json_Jdoc_Lines_To_List<T>(string lines)
        {
            return (lines ?? "").Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(l => !string.IsNullOrWhiteSpace(l))
                .Select(l => JsonConvert.DeserializeObject<T>(l)).ToList();
        }

        /// <summary>
        /// Writes a list as JSON documents, one per line (the form Json_Jdoc_Lines_To_List reads).
        /// </summary>
        public static string Json_Jdoc_List_To_Lines<T>(List<T> lst)
        {
            return string.Join("\n", lst.Select(a => JsonConvert.SerializeObject(a, Formatting.None)));
        }

        /// <summary>
        /// The payment of an event: its parameter text, when it is a JSON object with the PayInfo
        /// fields (payTicketCode, payQrCode, sumPrice), else the event's extra info of that form;
        /// an empty PayInfo when neither holds one.
        /// </summary>
        public static PhotoApp.Tool.PayInfo Get_PayInfoObj(GlobalInfoInst glbinfo, string paramssz, object ex_info)
        {
            foreach (var src in new[] { paramssz, ex_info is string s ? s : (ex_info == null ? null : JsonConvert.SerializeObject(ex_info)) })
            {
                if (string.IsNullOrWhiteSpace(src) || !src.TrimStart().StartsWith("{")) continue;
                try
                {
                    var pay = JsonConvert.DeserializeObject<PhotoApp.Tool.PayInfo>(src);
                    if (pay != null && (!string.IsNullOrWhiteSpace(pay.payTicketCode) || !string.IsNullOrWhiteSpace(pay.payQrCode) || pay.sumPrice != 0))
                        return pay;
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }
            return new PhotoApp.Tool.PayInfo();
        }
    }
}
