/*
 * Reads the loosely shaped imgLayer payload into AiImageLayer objects and writes lists back as
 * plain JSON arrays. Parse accepts null, an array, or JSON stringified once or twice, and it
 * returns an empty list for anything else or on any parse error. ParseFromResult finds the field
 * on a result object and passes Parse's output through Normalize. HasUsableBase checks whether the
 * first layer can serve as the base image. The two JsonConverter classes give Newtonsoft.Json the
 * same tolerant reading for List<AiImageLayer> and string[] properties.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PhotoApp.Tool
{
    public class AiImageLayer
    {
        [JsonProperty("url")]
        public string Url { get; set; }

        [JsonProperty("w")]
        public double W { get; set; }

        [JsonProperty("h")]
        public double H { get; set; }

        [JsonProperty("top")]
        public double Top { get; set; }

        [JsonProperty("left")]
        public double Left { get; set; }

        [JsonProperty("index")]
        public int Index { get; set; }

        public string LocalPath { get; set; }

        public static List<AiImageLayer> Parse(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
                return new List<AiImageLayer>();

            try
            {
                // Unwraps at most two levels of string encoding: a value like "\"[{...}]\"" first
                // becomes the text "[{...}]" and then the array, while a third level is still a
                // string and fails the JArray check below.
                for (int i = 0; i < 2 && token.Type == JTokenType.String; i++)
                {
                    string raw = token.Value<string>();
                    if (string.IsNullOrWhiteSpace(raw))
                        return new List<AiImageLayer>();
                    token = JToken.Parse(raw);
                }

                // A JSON object or number is not a layer list, so it gives an empty list instead
                // of an error.
                if (!(token is JArray arr))
                    return new List<AiImageLayer>();

                var list = new List<AiImageLayer>();
                for (int i = 0; i < arr.Count; i++)
                {
                    // A JSON null element gives no layer and is skipped, but i still advances, so
                    // later layers keep their original array position.
                    var layer = arr[i]?.ToObject<AiImageLayer>();
                    if (layer == null)
                        continue;
                    // Index is always overwritten with the array position, replacing any "index"
                    // value in the payload.
                    layer.Index = i;
                    list.Add(layer);
                }
                return list;
            }
            catch
            {
                // Malformed JSON, or an element that cannot map onto the properties, ends up here,
                // so callers get an empty list and never an exception.
                return new List<AiImageLayer>();
            }
        }

        public static List<AiImageLayer> ParseFromResult(JToken resultToken, out bool hasImgLayerField)
        {
            hasImgLayerField = false;
            if (!(resultToken is JObject obj))
                return new List<AiImageLayer>();

            // The lookup ignores case, so "ImgLayer" also matches; hasImgLayerField reports that
            // the key exists even when its value parses to an empty list.
            if (!obj.TryGetValue("imgLayer", StringComparison.OrdinalIgnoreCase, out var imgLayerToken))
                return new List<AiImageLayer>();

            hasImgLayerField = true;
            return Normalize(Parse(imgLayerToken));
        }

        public static List<AiImageLayer> Normalize(IEnumerable<AiImageLayer> layers)
        {
            // A null sequence and null entries are dropped before renumbering.
            var list = (layers ?? Enumerable.Empty<AiImageLayer>()).Where(a => a != null).ToList();
            for (int i = 0; i < list.Count; i++)
            {
                // The first layer always gets Index 0 and any non-positive Index takes its list
                // position, while positive values elsewhere are kept; for example, Parse on [null,
                // a, b] gives a.Index 1 and b.Index 2, and here a becomes 0 while b stays 2.
                if (i == 0 || list[i].Index <= 0)
                    list[i].Index = i;
            }
            return list;
        }

        public static bool HasUsableBase(IList<AiImageLayer> layers)
        {
            // Only the first layer is checked: its Url must start with "http", so "https" also
            // passes, and must not end with ".mp4"; an empty list or a blank Url fails.
            return layers != null
                && layers.Count > 0
                && !string.IsNullOrWhiteSpace(layers[0].Url)
                && layers[0].Url.StartsWith("http", StringComparison.OrdinalIgnoreCase)
                && !layers[0].Url.EndsWith(".mp4", StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// 兼容 GC/GL 的 imgLayer：
    /// - null / ""                → []
    /// - 数组                     → 逐项反序列化
    /// - 字符串化的 JSON          → 再解析
    /// - 坏数据                   → []
    /// </summary>
    public sealed class AiImageLayerListJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            // Only an exact List<AiImageLayer> matches, not other list or array types.
            return objectType == typeof(List<AiImageLayer>);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var token = JToken.Load(reader);
            // Reading goes straight to Parse, so the result is not renumbered by Normalize.
            return AiImageLayer.Parse(token);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteStartArray();
            // A value that is not a sequence of layers is written as an empty array; each layer
            // goes through the serializer so its JsonProperty names apply.
            foreach (var item in value as IEnumerable<AiImageLayer> ?? Enumerable.Empty<AiImageLayer>())
                serializer.Serialize(writer, item);
            writer.WriteEndArray();
        }
    }

    /// <summary>
    /// 兼容字符串列表既可能是数组，也可能是字符串化 JSON 或逗号分隔文本的场景。
    /// </summary>
    public sealed class StringArrayJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(string[]);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var token = JToken.Load(reader);
            if (token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
                return Array.Empty<string>();

            if (token.Type == JTokenType.Array)
            {
                // Null and blank entries are removed from a real array.
                return token.Values<string>().Where(a => !string.IsNullOrWhiteSpace(a)).ToArray();
            }

            // Any token that is not an array is read as text, which covers both stringified JSON
            // and comma-separated lists.
            string raw = token.Value<string>();
            if (string.IsNullOrWhiteSpace(raw))
                return Array.Empty<string>();

            try
            {
                // Only text starting with "[" after leading spaces is tried as a JSON array; if
                // that parse throws, the empty catch lets it fall through to the comma split.
                if (raw.TrimStart().StartsWith("["))
                {
                    var nested = JArray.Parse(raw);
                    return nested.Values<string>().Where(a => !string.IsNullOrWhiteSpace(a)).ToArray();
                }
            }
            catch
            {
            }

            // Example: "a, b,,c" splits to "a", " b", "", "c", which are trimmed, and the blank
            // one is dropped, giving [a, b, c].
            return raw.Split(',')
                .Select(a => a.Trim())
                .Where(a => !string.IsNullOrWhiteSpace(a))
                .ToArray();
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteStartArray();
            // Items are written as they are, nulls included, without the blank filtering done on
            // read.
            foreach (var item in value as IEnumerable<string> ?? Enumerable.Empty<string>())
                writer.WriteValue(item);
            writer.WriteEndArray();
        }
    }
}
