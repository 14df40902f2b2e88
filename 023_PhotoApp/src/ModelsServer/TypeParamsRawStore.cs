/*
 * Caches per-style typeParams JSON from the server and builds a marked copy of it to submit for a
 * group, keeping all state in DataCache.ClothData. BindStyleRawJson normalizes and validates the
 * text and stores it under a styleid key, and EnsureStyleRawBound fills that entry from the style
 * property when it is missing. SaveMarkedForSubmit deep-clones the cached array, sets selected
 * flags, merges prompt and paint values, and stores the compact string under a groupUid key for
 * LoadMarkedForSubmitJson to read. BuildExtPromptArray repeats that payload once per photo.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lib.MultiInput.ClothChoose;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PhotoApp.Tool;

namespace PhotoApp.ModelsServer
{
    /// <summary>
    /// 服装/AI 样式 typeParams：服务器原始 JSON 按 styleid 缓存；提交前再复制并按选中项打标记。
    /// </summary>
    internal static class TypeParamsRawStore
    {
        // 原始 JSON 缓存在 DataCache.ClothData["clothv2-typeparams-raw-{styleid}"]。
        private static string RawJsonKey(string styleid)
        {
            return "clothv2-typeparams-raw-" + styleid;
        }

        private static string SubmitKey(string groupUid)
        {
            // Submit payloads are keyed by group uid rather than styleid, so two groups using the
            // same style keep separate selections.
            return "clothv2-typeparams-submit-" + groupUid;
        }

        internal static void BindStyleRawJson(string styleid, string typeParamsFromServer)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(styleid))
                    return;

                string raw = NormalizeTypeParamsJson(typeParamsFromServer);
                if (string.IsNullOrWhiteSpace(raw))
                    return;

                // The parse result is discarded and serves only as validation: text that is not a
                // JSON array throws and is logged, and any value already cached for this styleid
                // stays unchanged.
                JArray.Parse(raw);
                DataCache.ClothData[RawJsonKey(styleid)] = raw;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        internal static void EnsureStyleRawBound(string styleid)
        {
            if (string.IsNullOrWhiteSpace(styleid))
                return;

            // An existing entry is never replaced here, so new typeParams for a style take effect
            // only through a direct BindStyleRawJson call.
            if (DataCache.ClothData.ContainsKey(RawJsonKey(styleid)))
                return;

            BindStyleRawJson(styleid, DataCache.get_style_property(styleid, "typeParams"));
        }

        internal static void SaveMarkedForSubmit(string groupUid, string styleid, IEnumerable<string> selectedOptionIds, IDictionary<string, string> promptFieldInputValues = null, IList<ClothPaintSubmitInfo> paintSubmitInfos = null)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(groupUid))
                    return;

                // Binding comes first because BuildMarkedCopyByOptionIds reads only the cache and
                // returns null when the entry is absent.
                EnsureStyleRawBound(styleid);
                JArray marked = BuildMarkedCopyByOptionIds(styleid, selectedOptionIds, promptFieldInputValues, paintSubmitInfos);
                // A null result removes any earlier payload for the group rather than leaving it
                // in place; otherwise the serialized string is stored, not the JArray.
                if (marked == null)
                    DataCache.ClothData.Remove(SubmitKey(groupUid));
                else
                    DataCache.ClothData[SubmitKey(groupUid)] = BuildExtPromptPayload(marked);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        internal static string LoadMarkedForSubmitJson(string groupUid)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(groupUid))
                    return null;

                if (!DataCache.ClothData.ContainsKey(SubmitKey(groupUid)))
                    return null;

                object obj = DataCache.ClothData[SubmitKey(groupUid)];
                // Values written by SaveMarkedForSubmit are strings and come back through
                // ToString, while an array held in the slot is serialized; whitespace-only text
                // gives null.
                JArray marked = obj as JArray;
                if (marked != null)
                    return BuildExtPromptPayload(marked);

                string txt = obj != null ? obj.ToString() : null;
                return string.IsNullOrWhiteSpace(txt) ? null : txt;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                return null;
            }
        }

        internal static string BuildExtPromptPayload(JArray marked)
        {
            if (marked == null)
                return null;
            // Formatting.None gives compact single-line JSON, e.g. [{"id":"a","selected":true}].
            return JsonConvert.SerializeObject(marked, Formatting.None);
        }

        internal static string[] BuildExtPromptArray(string payload, int photoCount)
        {
            if (string.IsNullOrWhiteSpace(payload) || photoCount <= 0)
                return null;

            // Each slot holds the same string: for payload P and photoCount 3 the result is [P, P,
            // P], and a blank payload or a count of zero or less gives null rather than an empty
            // array.
            string[] arr = new string[photoCount];
            for (int i = 0; i < photoCount; i++)
                arr[i] = payload;
            return arr;
        }

        /// <summary>
        /// 在原始 typeParams 克隆树上打 selected；可选地把简答题 field 的 <c>inputvalue</c> 合并进树（与提交 JSON 一致）。
        /// <paramref name="selectedOptionIds"/> 与服务端返回的 option id 一致；为 null 或空则视为未选项。
        /// </summary>
        internal static JArray BuildMarkedCopyByOptionIds(string styleid, IEnumerable<string> selectedOptionIds, IDictionary<string, string> promptFieldInputValues = null, IList<ClothPaintSubmitInfo> paintSubmitInfos = null)
        {
            if (string.IsNullOrWhiteSpace(styleid))
                return null;

            object obj;
            if (!DataCache.ClothData.TryGetValue(RawJsonKey(styleid), out obj))
                return null;

            string raw = obj != null ? obj.ToString() : null;
            if (string.IsNullOrWhiteSpace(raw))
                return null;

            // Matching ignores case, so a caller id "Ab" selects a node whose id is "ab"; blank
            // ids are dropped.
            HashSet<string> selectedIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            if (selectedOptionIds != null)
            {
                foreach (string id in selectedOptionIds)
                {
                    if (!string.IsNullOrWhiteSpace(id))
                        selectedIds.Add(id);
                }
            }

            // The cast relies on BindStyleRawJson having checked that the text is an array, and
            // exceptions here reach the caller's catch. The three passes write different
            // properties: selected, field values and paint settings.
            JArray marked = (JArray)JToken.Parse(raw).DeepClone();
            MarkSelectedOptionsInTree(marked, selectedIds);
            if (promptFieldInputValues != null && promptFieldInputValues.Count > 0)
                ApplyPromptFieldValues(marked, promptFieldInputValues);
            if (paintSubmitInfos != null && paintSubmitInfos.Count > 0)
                ApplyPaintSubmitValues(marked, paintSubmitInfos);
            return marked;
        }

        private static void ApplyPaintSubmitValues(JToken token, IList<ClothPaintSubmitInfo> paintValues)
        {
            // GroupBy handles duplicate CategoryId entries; the last entry of each category wins.
            Dictionary<string, ClothPaintSubmitInfo> paintMap = paintValues
                .Where(p => p != null && !string.IsNullOrWhiteSpace(p.CategoryId))
                .GroupBy(p => p.CategoryId, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.Last(), StringComparer.OrdinalIgnoreCase);
            // Entries with a null or blank CategoryId are dropped, and the case-insensitive map
            // keys are matched against each paint node's id.
            ApplyPaintSubmitValuesRecursive(token, paintMap);
        }

        private static void ApplyPaintSubmitValuesRecursive(JToken token, IDictionary<string, ClothPaintSubmitInfo> paintMap)
        {
            JObject obj = token as JObject;
            if (obj != null)
            {
                // Only objects whose kind is "paint", in any case, with an id found in the map are
                // changed, and a missing paint sub-object is created.
                if (string.Equals(obj["kind"]?.ToString(), "paint", StringComparison.OrdinalIgnoreCase))
                {
                    string id = obj["id"]?.ToString();
                    ClothPaintSubmitInfo info;
                    if (!string.IsNullOrWhiteSpace(id) && paintMap.TryGetValue(id, out info))
                    {
                        JObject paint = obj["paint"] as JObject;
                        if (paint == null)
                        {
                            paint = new JObject();
                            obj["paint"] = paint;
                        }

                        // Each setting is written only when given, so BrushSize 12 with a blank
                        // ImageUrl updates brushSize and keeps the server's value, while
                        // inputvalue is removed for every matched node.
                        if (info.BrushSize > 0)
                            paint["brushSize"] = info.BrushSize;
                        if (!string.IsNullOrWhiteSpace(info.BrushColor))
                            paint["brushColor"] = info.BrushColor;
                        if (!string.IsNullOrWhiteSpace(info.BrushStyle))
                            paint["brushStyle"] = info.BrushStyle;
                        if (!string.IsNullOrWhiteSpace(info.ImageUrl))
                            paint["value"] = info.ImageUrl;
                        paint.Remove("inputvalue");
                    }
                }

                foreach (JProperty prop in obj.Properties())
                    ApplyPaintSubmitValuesRecursive(prop.Value, paintMap);
                return;
            }

            JArray arr = token as JArray;
            if (arr != null)
            {
                foreach (JToken child in arr)
                    ApplyPaintSubmitValuesRecursive(child, paintMap);
            }
        }

        private static void ApplyPromptFieldValues(JToken token, IDictionary<string, string> fieldValues)
        {
            JObject obj = token as JObject;
            if (obj != null)
            {
                // Unlike the paint pass, kind must be exactly "prompts", and only direct children
                // of its fields array are edited; recursion below still reaches deeper nodes.
                if (obj["kind"]?.ToString() == "prompts" && obj["fields"] is JArray fields)
                {
                    foreach (JToken ft in fields)
                    {
                        JObject o = ft as JObject;
                        if (o == null) continue;
                        string id = o["id"]?.ToString();
                        if (string.IsNullOrWhiteSpace(id)) continue;
                        string v;
                        if (!fieldValues.TryGetValue(id, out v)) continue;
                        // A null dictionary value becomes an empty string.
                        o["value"] = v ?? string.Empty;
                        o.Remove("inputvalue");
                    }
                }

                foreach (JProperty prop in obj.Properties())
                    ApplyPromptFieldValues(prop.Value, fieldValues);
                return;
            }
            JArray arr = token as JArray;
            if (arr != null)
            {
                foreach (JToken child in arr)
                    ApplyPromptFieldValues(child, fieldValues);
            }
        }

        private static void MarkSelectedOptionsInTree(JToken token, HashSet<string> selectedIds)
        {
            JObject obj = token as JObject;
            if (obj != null)
            {
                string id = obj["id"]?.ToString();
                // Any object with an image property and a non-blank id counts as an option and
                // gets true or false, so options the caller did not pick are set false explicitly.
                if (obj["image"] != null && !string.IsNullOrWhiteSpace(id))
                    obj["selected"] = selectedIds.Contains(id);

                foreach (JProperty prop in obj.Properties())
                    MarkSelectedOptionsInTree(prop.Value, selectedIds);
                return;
            }

            JArray arr = token as JArray;
            if (arr != null)
            {
                foreach (JToken child in arr)
                    MarkSelectedOptionsInTree(child, selectedIds);
            }
        }

        private static string NormalizeTypeParamsJson(string typeParamsJstr)
        {
            if (string.IsNullOrWhiteSpace(typeParamsJstr))
                return typeParamsJstr;

            string t = typeParamsJstr.Trim();
            // Text starting with a quote is treated as a JSON string literal wrapping the array,
            // e.g. "\"[1]\"" decodes to "[1]"; if decoding fails, the trimmed text is returned and
            // the caller's parse rejects it. Blank input is returned untrimmed.
            if (t.StartsWith("\""))
            {
                try
                {
                    // 部分场景下服务端可能返回“被再次 JSON 包一层的字符串”
                    t = JsonConvert.DeserializeObject<string>(t);
                }
                catch
                {
                    // 若解码失败则退回原始值继续走 parse 校验
                }
            }
            return t;
        }
    }
}
