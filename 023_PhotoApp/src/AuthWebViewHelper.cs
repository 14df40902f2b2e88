/*
 * Runs a WebView authorization step and carries its result into later steps. wait builds the auth
 * URL around a fresh UUID and shows the page through WebView2Helper. If the user confirms, it
 * polls a platform endpoint for the values the user entered and copies them into
 * GlobalInfo.key_val_dict. The UUID stored under "webview-guid-last" ties these steps together,
 * and any change to it cancels a sync in progress. A per-group authorized flag with a 12-hour
 * expiry and a one-shot start-route grant record the outcome for other callers, and the same UUID
 * is attached to card tasks as extPrompt. key_val_dict is locked on itself, group state on its own
 * lock object, and the grant flag is updated with Interlocked.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using PhotoApp.Tool;

namespace PhotoApp
{
    internal class AuthWebViewHelper
    {
        /// <summary>
        /// Compared with AuthHelper.get_printAuthType() to decide whether card tasks carry the auth
        /// UUID.
        /// </summary>
        internal const int PrintAuthTypeWebViewTool = 5;
        private const string CurrentAuthUuidKey = "webview-guid-last";
        /// <summary>
        /// Six attempts with 350 ms between them add at most five pauses, 1750 ms, on top of the
        /// time the requests themselves take.
        /// </summary>
        private const int WebVarSyncMaxAttempts = 6;
        private const int WebVarSyncRetryDelayMs = 350;
        /// <summary>
        /// Holds 0 or 1. It is set to 1 only after a successful wait with module_type 0, cleared by
        /// ClearCurrentAuthUuid, and consumed once by TryConsumePendingStartRouteGrant.
        /// </summary>
        private static int _pendingStartRouteGrant = 0;

        //static global logic

        internal static readonly Dictionary<string, bool> groupid_authed_dict = new Dictionary<string, bool>();
        /// <summary>
        /// Stores the time each group was marked authorized; it drives both the 12-hour expiry and
        /// the size cap in the cleanup.
        /// </summary>
        private static readonly Dictionary<string, DateTime> groupid_authed_time_dict = new Dictionary<string, DateTime>();
        private static readonly object groupid_authed_locker = new object();
        private static readonly TimeSpan GroupAuthStateTtl = TimeSpan.FromHours(12);

        /// <summary>
        /// The grant is cleared together with the UUID, so a grant cannot outlive the session it
        /// was given for.
        /// </summary>
        internal static void ClearCurrentAuthUuid()
        {
            Interlocked.Exchange(ref _pendingStartRouteGrant, 0);

            lock (GlobalInfo.key_val_dict)
            {
                GlobalInfo.key_val_dict[CurrentAuthUuidKey] = string.Empty;
            }
        }

        /// <summary>
        /// Exchange resets the flag even when the UUID is blank, so the grant is used up either
        /// way. The result is true only if the flag was 1 and a UUID is still stored.
        /// </summary>
        internal static bool TryConsumePendingStartRouteGrant()
        {
            return Interlocked.Exchange(ref _pendingStartRouteGrant, 0) == 1
                && !string.IsNullOrWhiteSpace(GetCurrentAuthUuid());
        }

        /// <summary>
        /// Read-only counterpart of TryConsumePendingStartRouteGrant: it checks the same two
        /// conditions without clearing the flag.
        /// </summary>
        internal static bool HasPendingStartRouteGrant()
        {
            return Volatile.Read(ref _pendingStartRouteGrant) == 1
                && !string.IsNullOrWhiteSpace(GetCurrentAuthUuid());
        }

        internal static string GetCurrentAuthUuid()
        {
            lock (GlobalInfo.key_val_dict)
            {
                if (!GlobalInfo.key_val_dict.ContainsKey(CurrentAuthUuidKey))
                {
                    return string.Empty;
                }

                return StaticTool.ValStr(GlobalInfo.key_val_dict[CurrentAuthUuidKey]).Trim();
            }
        }

        /// <summary>
        /// Returns the current UUID only when glbinfo is non-null, curr_photype hashes to 6, the
        /// print auth type equals PrintAuthTypeWebViewTool, and a UUID is stored. Otherwise it
        /// returns null, and a missing UUID is also logged.
        /// </summary>
        internal static string GetCardAuthUuidExtPrompt(GlobalInfoInst glbinfo, string requestStage)
        {
            if (glbinfo == null
                || glbinfo.curr_photype.GetHashCode() != 6)
            {
                return null;
            }

            if (AuthHelper.get_printAuthType() != PrintAuthTypeWebViewTool)
            {
                return null;
            }

            var uuid = GetCurrentAuthUuid();
            if (string.IsNullOrWhiteSpace(uuid))
            {
                Loger.info($"卡片{requestStage}未携带extPrompt：本次流程没有有效的WebView鉴权UUID");
                return null;
            }

            return uuid;
        }

        /// <summary>
        /// Fills extPrompt only on tasks where it holds no non-blank entry, so values set by other
        /// logic are kept. Null tasks are skipped.
        /// </summary>
        internal static void ApplyCardAuthUuidExtPrompt(GlobalInfoInst glbinfo, IEnumerable<GcTask> tasks, string requestStage)
        {
            var uuid = GetCardAuthUuidExtPrompt(glbinfo, requestStage);
            if (string.IsNullOrWhiteSpace(uuid) || tasks == null)
            {
                return;
            }

            foreach (var task in tasks.Where(a => a != null))
            {
                if (task.extPrompt != null && task.extPrompt.Any(a => !string.IsNullOrWhiteSpace(a)))
                {
                    Loger.info($"卡片{requestStage}保留已有extPrompt，未覆盖其他业务参数");
                    continue;
                }

                // One copy of the UUID per image, with at least one: three imgUrl entries give
                // three copies, and a null or empty imgUrl gives one.
                var promptCount = Math.Max(1, task.imgUrl?.Length ?? 0);
                task.extPrompt = Enumerable.Repeat(uuid, promptCount).ToArray();
                Loger.info($"卡片{requestStage}已携带extPrompt：鉴权UUID，图片数={promptCount}");
            }
        }

        private static void SetCurrentAuthUuid(string uuid)
        {
            lock (GlobalInfo.key_val_dict)
            {
                GlobalInfo.key_val_dict[CurrentAuthUuidKey] = StaticTool.ValStr(uuid).Trim();
            }
        }

        /// <summary>
        /// The cleanup runs before the lookup, so an entry older than 12 hours reads as false.
        /// </summary>
        internal static bool IsGroupAuthed(string groupUid)
        {
            if (string.IsNullOrWhiteSpace(groupUid))
                return false;

            lock (groupid_authed_locker)
            {
                CleanupExpiredGroupAuthStateNoLock(DateTime.Now);
                bool authed;
                return groupid_authed_dict.TryGetValue(groupUid, out authed) && authed;
            }
        }

        /// <summary>
        /// Passing false removes the group instead of storing false, so this method never writes a
        /// false value; true refreshes the group's timestamp.
        /// </summary>
        internal static void SetGroupAuthed(string groupUid, bool authed)
        {
            if (string.IsNullOrWhiteSpace(groupUid))
                return;

            lock (groupid_authed_locker)
            {
                var now = DateTime.Now;
                CleanupExpiredGroupAuthStateNoLock(now);
                if (!authed)
                {
                    groupid_authed_dict.Remove(groupUid);
                    groupid_authed_time_dict.Remove(groupUid);
                    return;
                }

                groupid_authed_dict[groupUid] = true;
                groupid_authed_time_dict[groupUid] = now;
            }
        }

        /// <summary>
        /// The caller must hold groupid_authed_locker. The first pass drops entries older than the
        /// TTL. If more than 1024 remain, the oldest are dropped down to 1024, e.g. 1030 entries
        /// lose their 6 oldest. Keys are copied with ToList before removal because a Dictionary
        /// cannot be changed while it is being enumerated.
        /// </summary>
        private static void CleanupExpiredGroupAuthStateNoLock(DateTime now)
        {
            if (groupid_authed_time_dict.Count == 0)
                return;

            var cutoff = now - GroupAuthStateTtl;
            foreach (var expiredKey in groupid_authed_time_dict.Where(a => a.Value < cutoff).Select(a => a.Key).ToList())
            {
                groupid_authed_time_dict.Remove(expiredKey);
                groupid_authed_dict.Remove(expiredKey);
            }

            if (groupid_authed_time_dict.Count <= 1024)
                return;

            foreach (var staleKey in groupid_authed_time_dict.OrderBy(a => a.Value)
                .Take(groupid_authed_time_dict.Count - 1024)
                .Select(a => a.Key)
                .ToList())
            {
                groupid_authed_time_dict.Remove(staleKey);
                groupid_authed_dict.Remove(staleKey);
            }
        }

        /// <summary>
        /// Builds the auth page URL from the "printAuthUrl" setting, and as a side effect stores a
        /// new UUID as the current one. The UUID goes in as both taskid and uuid, with devid always
        /// added. module_type 1 adds styleid, and 2 or more also adds ptask. A blank or invalid
        /// setting returns null before any UUID is stored.
        /// </summary>
        internal static string GetAuthWebUrl(int module_type = 0)
        {
            try
            {
                var url = DataCache.get_data_type("printAuthUrl");
                url = NormalizeAuthWebUrl(url);
                if (string.IsNullOrWhiteSpace(url))
                    return null;

                var uuid = Guid.NewGuid().ToString();
                SetCurrentAuthUuid(uuid);

                url = AppendOrSetTaskId(url, uuid);
                url = AppendOrSetQueryParam(url, "uuid", uuid);
                url = AppendOrSetQueryParam(url, "devid", GlobalInfo.DeviceId_Server);
                if (module_type >= 1)
                {
                    // The style id comes from resolving the key template through
                    // FileNameHelper.GetFmtName, not from a direct dictionary read.
                    var styleid = FileNameHelper.GetFmtName("{key:curr-ai-style-param-name}", "");
                    url = AppendOrSetQueryParam(url, "styleid", styleid);
                }
                if (module_type >= 2)
                {
                    url = AppendOrSetQueryParam(url, "ptask", GlobalInfo.Instance.curr_group_uid);
                }

                return url;
            }
            catch (Exception ex)
            {
                Loger.error("[AuthWebView] 读取鉴权 WebView 链接失败: " + ex);
                return null;
            }
        }

        internal static string NormalizeAuthWebUrl(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
                return null;

            url = url.Trim();
            if (!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
                && !url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
                && !url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                var localPath = Path.IsPathRooted(url)
                    ? url
                    : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, url);
                if (File.Exists(localPath))
                {
                    url = new Uri(localPath).AbsoluteUri;
                }
            }

            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
            {
                return null;
            }

            return uri.AbsoluteUri;
        }

        internal static string AppendOrSetTaskId(string url, string taskId)
        {
            if (string.IsNullOrWhiteSpace(taskId))
                return url;

            return AppendOrSetQueryParam(url, "taskid", taskId);
        }

        /// <summary>
        /// Replaces an existing parameter of the same name instead of adding a second one, and
        /// turns a null value into an empty one. A blank name or a URL that cannot be parsed is
        /// returned unchanged.
        /// </summary>
        internal static string AppendOrSetQueryParam(string url, string paramName, string paramValue)
        {
            if (string.IsNullOrWhiteSpace(url) || string.IsNullOrWhiteSpace(paramName))
                return url;

            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
                return url;

            UriBuilder builder = new UriBuilder(uri);
            NameValueCollection query = HttpUtility.ParseQueryString(builder.Query ?? string.Empty);
            query[paramName] = paramValue ?? string.Empty;
            builder.Query = query.ToString();
            return builder.Uri.AbsoluteUri;
        }

        /// <summary>
        /// Shows the auth page, waits for the user, and on confirmation syncs entered values before
        /// reporting success. Only module_type 0 hides the overlay after the underlying page
        /// changes and grants the start route. Every exit writes EventResult for ev_info.id.
        /// </summary>
        internal static bool wait(do_event_info ev_info, out string msg, int module_type = 0)
        {
            msg = "";
            string eventId = "event-excute-result-" + ev_info.id;
            string groupUid = GlobalInfo.Instance?.curr_group_uid;
            // The page code is captured before the overlay opens so that
            // HideAfterUnderlyingPageChanged can detect when the page underneath moves on.
            string blockingPageCode = StaticTool.ValStr(StaticTool.Get(GlobalInfo.key_val_dict, "curr_page_code"));
            bool hideOnUnderlyingPageChanged = module_type == 0;

            try
            {
                // Clearing first stops a UUID or grant left over from an earlier run from being
                // used while this one is in progress.
                ClearCurrentAuthUuid();

                var url = GetAuthWebUrl(module_type);
                if (string.IsNullOrWhiteSpace(url))
                {
                    ClearCurrentAuthUuid();
                    msg = PepeLang.trans("未配置 WebView 鉴权链接，请在平台鉴权设置中填写链接地址。");
                    Loger.info("[AuthWebView] " + msg);
                    DataCache.EventResult[eventId] = false;
                    return false;
                }

                Loger.info("[AuthWebView] 弹出鉴权页: " + url);
                bool result = PhotoApp.功能.WebView2Helper.ShowWebPageAndWaitUserConfirm(url, hideOnUnderlyingPageChanged);

                if (result)
                {
                    // If the current style's JSON contains $webvar_...$ placeholders, the sync
                    // gets 6 attempts and must return every one of those keys. Otherwise it gets
                    // one attempt, and its result does not change the outcome.
                    var requiredWebVarKeys = GetCurrentStyleWebVarKeys();
                    int syncMaxAttempts = requiredWebVarKeys.Count > 0 ? WebVarSyncMaxAttempts : 1;
                    int syncRetryDelayMs = requiredWebVarKeys.Count > 0 ? WebVarSyncRetryDelayMs : 0;
                    bool webVarsSynced = TrySyncCurrentWebVars(syncMaxAttempts, syncRetryDelayMs, requiredWebVarKeys);
                    // When required values are missing, the confirmed page still counts as a
                    // failure and the group is marked not authorized.
                    if (requiredWebVarKeys.Count > 0 && !webVarsSynced)
                    {
                        if (hideOnUnderlyingPageChanged)
                        {
                            PhotoApp.功能.WebView2Helper.HideAuthOverlay();
                        }

                        SetGroupAuthed(groupUid, false);
                        DataCache.EventResult[eventId] = false;
                        msg = PepeLang.trans("用户信息同步失败，请重新验证。");
                        Loger.info("[AuthWebView] 鉴权已确认，但动态变量未全部同步，阻止进入拍照。uuid=" + GetCurrentAuthUuid() + "，requiredKeys=" + string.Join(",", requiredWebVarKeys));
                        return false;
                    }

                    SetGroupAuthed(groupUid, true);
                    if (module_type == 0)
                    {
                        // The grant is set only after the group is marked authorized and only for
                        // module_type 0.
                        Interlocked.Exchange(ref _pendingStartRouteGrant, 1);
                    }

                    DataCache.EventResult[eventId] = true;
                    msg = PepeLang.trans("WebView 鉴权成功！");
                    Loger.info("[AuthWebView] 用户确认，鉴权通过。uuid=" + GetCurrentAuthUuid()
                        + "，webVarsSynced=" + webVarsSynced);
                    if (hideOnUnderlyingPageChanged)
                    {
                        PhotoApp.功能.WebView2Helper.HideAfterUnderlyingPageChanged(blockingPageCode);
                    }
                    return true;
                }

                // Cancelling clears the UUID, so later card requests carry no extPrompt from this
                // session.
                SetGroupAuthed(groupUid, false);
                ClearCurrentAuthUuid();
                DataCache.EventResult[eventId] = false;
                msg = PepeLang.trans("H5鉴权未通过。");
                Loger.info("[AuthWebView] 用户取消，鉴权失败");
                return false;
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                if (hideOnUnderlyingPageChanged)
                {
                    PhotoApp.功能.WebView2Helper.HideAuthOverlay();
                }
                SetGroupAuthed(groupUid, false);
                ClearCurrentAuthUuid();
                DataCache.EventResult[eventId] = false;
                msg = PepeLang.trans("WebView 鉴权发生了异常！");
                return false;
            }
        }

        /// <summary>
        /// A single sync attempt with no required keys; it needs a stored UUID, and its result and
        /// any error are discarded.
        /// </summary>
        internal static void get_webview_userinput()
        {
            try
            {
                TrySyncCurrentWebVars(1, 0, null);
            }
            catch (Exception ex)
            {
                Loger.error(ex);
            }
        }

        /// <summary>
        /// The UUID is captured once and checked again before each attempt, so starting a new auth
        /// session stops an older sync. An attempt succeeds only with at least one value and every
        /// required key. Keys are normalized by trimming '$', so "$webvar_x$" and "webvar_x" count
        /// as the same key.
        /// </summary>
        private static bool TrySyncCurrentWebVars(int maxAttempts, int retryDelayMs, ISet<string> requiredKeys)
        {
            var uuid = GetCurrentAuthUuid();
            if (string.IsNullOrWhiteSpace(uuid))
                return false;

            maxAttempts = Math.Max(1, maxAttempts);
            for (var attempt = 1; attempt <= maxAttempts; attempt++)
            {
                if (!string.Equals(uuid, GetCurrentAuthUuid(), StringComparison.OrdinalIgnoreCase))
                {
                    Loger.info("[AuthWebView] 动态变量同步已取消：鉴权 UUID 已变化。oldUuid=" + uuid);
                    return false;
                }

                try
                {
                    var url = string.Format(PlatHelper.url_webview2_query, uuid);
                    string rstjson;
                    if (PlatHelper.GetCommonWithRetry(url, "", out rstjson, "查询web用户录入", "", true) && !string.IsNullOrWhiteSpace(rstjson))
                    {
                        var values = ParseWebVarJson(rstjson);
                        // ToDictionary throws if two keys normalize to the same name regardless of
                        // case, e.g. "$a$" and "A". The catch below counts that as a failed
                        // attempt.
                        var normalizedValues = values.ToDictionary(
                            kv => NormalizeWebVarKey(kv.Key),
                            kv => kv.Value,
                            StringComparer.OrdinalIgnoreCase);
                        var hasValues = normalizedValues.Count > 0;
                        var hasRequiredValues = (requiredKeys == null
                            || requiredKeys.Count == 0
                            || requiredKeys.All(normalizedValues.ContainsKey));

                        if (hasValues && hasRequiredValues)
                        {
                            lock (GlobalInfo.key_val_dict)
                            {
                                // The check is repeated under the lock so values are never written
                                // after a new session has replaced the UUID. The nested lock in
                                // GetCurrentAuthUuid is allowed because Monitor locks are
                                // reentrant on the same thread.
                                if (!string.Equals(uuid, GetCurrentAuthUuid(), StringComparison.OrdinalIgnoreCase))
                                {
                                    Loger.info("[AuthWebView] 动态变量回填已取消：鉴权 UUID 已变化。oldUuid=" + uuid);
                                    return false;
                                }
                                foreach (var kv in normalizedValues)
                                {
                                    GlobalInfo.key_val_dict[kv.Key] = kv.Value;
                                }
                            }

                            Loger.info("[AuthWebView] 动态变量同步成功。uuid=" + uuid
                                + "，attempt=" + attempt + "，keys=" + string.Join(",", normalizedValues.Keys));
                            return true;
                        }

                        Loger.info("[AuthWebView] 动态变量尚未就绪。uuid=" + uuid + "，attempt=" + attempt + "/" + maxAttempts
                            + "，receivedKeys=" + string.Join(",", normalizedValues.Keys)
                            + "，requiredKeys=" + (requiredKeys == null ? "" : string.Join(",", requiredKeys)));
                    }
                    else
                    {
                        Loger.info("[AuthWebView] 动态变量查询无有效返回。uuid=" + uuid + "，attempt=" + attempt + "/" + maxAttempts);
                    }
                }
                catch (Exception ex)
                {
                    Loger.error("[AuthWebView] 动态变量同步异常，attempt=" + attempt + ": " + ex);
                }

                // There is no pause after the last attempt, so a failed sync returns as soon as
                // its final request finishes.
                if (attempt < maxAttempts && retryDelayMs > 0)
                {
                    System.Threading.Thread.Sleep(retryDelayMs);
                }
            }

            return false;
        }

        /// <summary>
        /// Collects the placeholder names in the current style's JSON: "$webvar_name$" yields
        /// "webvar_name". An empty set comes back when no style id is set, the style is unknown, or
        /// reading fails.
        /// </summary>
        private static HashSet<string> GetCurrentStyleWebVarKeys()
        {
            var keys = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            try
            {
                string curr_style_id;
                lock (GlobalInfo.key_val_dict)
                {
                    curr_style_id = GlobalInfo.key_val_dict.ContainsKey("curr-ai-style-param-name")
                        ? StaticTool.ValStr(GlobalInfo.key_val_dict["curr-ai-style-param-name"]).Trim()
                        : string.Empty;
                }

                if (string.IsNullOrWhiteSpace(curr_style_id)
                    || !DataCache.StyleId_JsonEle_Dict.ContainsKey(curr_style_id))
                {
                    return keys;
                }

                var style_json = DataCache.StyleId_JsonEle_Dict[curr_style_id].ToString();
                foreach (Match match in Regex.Matches(style_json, @"\$webvar_[^$]+\$", RegexOptions.IgnoreCase))
                {
                    keys.Add(NormalizeWebVarKey(match.Value));
                }
            }
            catch (Exception ex)
            {
                Loger.error("[AuthWebView] 读取模板动态变量失败: " + ex);
            }

            return keys;
        }

        private static string NormalizeWebVarKey(string key)
        {
            return StaticTool.ValStr(key).Trim().Trim('$');
        }

        /// <summary>
        /// Accepts either a top-level array or an object whose "data" is an array, and merges the
        /// properties of each object element. A later duplicate overwrites an earlier one, and null
        /// becomes "", so {"data":[{"a":"1"},{"a":"2","b":null}]} gives a="2", b="". Invalid JSON
        /// throws from Parse.
        /// </summary>
        internal static Dictionary<string, string> ParseWebVarJson(string rstjson)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            if (string.IsNullOrWhiteSpace(rstjson))
                return result;

            var token = Newtonsoft.Json.Linq.JToken.Parse(rstjson);
            var dataArray = token as Newtonsoft.Json.Linq.JArray;
            Newtonsoft.Json.Linq.JObject resultObj;
            if (dataArray == null && (resultObj = token as Newtonsoft.Json.Linq.JObject) != null)
            {
                dataArray = resultObj["data"] as Newtonsoft.Json.Linq.JArray;
            }
            if (dataArray == null)
                return result;

            foreach (var item in dataArray)
            {
                var obj = item as Newtonsoft.Json.Linq.JObject;
                if (obj == null)
                    continue;

                foreach (var pair in obj.Properties())
                {
                    result[pair.Name] = pair.Value == null || pair.Value.Type == Newtonsoft.Json.Linq.JTokenType.Null
                        ? string.Empty
                        : pair.Value.ToString();
                }
            }

            return result;
        }
    }
}
