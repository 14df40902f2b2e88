/*
 * Deduplicates AI result handling across polling rounds with two timestamp maps,
 * loop_publish_result_keys and key_firstaccesstime_dict, both guarded by
 * loop_publish_result_keys_locker. TryClaimAiResult lets the first caller for a result key win.
 * ShouldWaitForAiResultStability holds off until a key has been observed for the full window. Both
 * call the throttled TTL cleanup inside the lock before reading either map.
 */
using CameraControl.Devices;
using Lib.CanonNative;
using Lib.Model;
using OpenCvSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Windows.Media.Effects;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Windows.Threading;
using static System.Net.Mime.MediaTypeNames;
using System.Xml.Linq;

namespace PhotoApp {
    /// <summary>
    /// 平台助手类
    /// </summary>
    public static partial class PlatHelper {
        /// <summary>
        /// 尝试原子领取一次 AI 结果处理权。
        /// 这里把“检查 + 写入 key”放进同一把锁内，避免只靠 ContainsKey/add
        /// 的分离检查导致重复处理。
        /// </summary>
        internal static bool TryClaimAiResult(GlobalInfoInst ginfo, string sourceTaskUid, string resultUrl, int eleIdx, int lstIdx) {
            if (ginfo == null || string.IsNullOrWhiteSpace(resultUrl))
                return false;

            // An empty or whitespace sourceTaskUid falls back to the current group uid.
            string groupUid = string.IsNullOrWhiteSpace(sourceTaskUid) ? ginfo.curr_group_uid : sourceTaskUid;
            // Field order is group, list index, element index, trimmed URL: group "g1", lstIdx 2,
            // eleIdx 5 and URL " u " give "g1|2|5|u".
            string key = groupUid + "|" + lstIdx + "|" + eleIdx + "|" + resultUrl.Trim();
            lock (loop_publish_result_keys_locker) {
                DateTime now = DateTime.Now;
                // Pruning runs before the lookup, so a key older than the TTL no longer blocks a
                // new claim.
                CleanupAiResultStateNoLock(now);
                if (loop_publish_result_keys.ContainsKey(key))
                    return false;
                loop_publish_result_keys[key] = now;
                return true;
            }
        }

        /// <summary>
        /// 等待“同一 key 的连续查询结果”保持一段时间后，才认为这批 URL 已稳定。
        /// </summary>
        private static bool ShouldWaitForAiResultStability(string key, TimeSpan stableWindow) {
            if (string.IsNullOrWhiteSpace(key))
                return false;

            lock (loop_publish_result_keys_locker) {
                DateTime now = DateTime.Now;
                CleanupAiResultStateNoLock(now);
                if (!key_firstaccesstime_dict.TryGetValue(key, out DateTime firstSeen)) {
                    // 这里故意写入首个观察时间，而不是只做 check：
                    // 稳定期从首次观察到该 key 时开始计算。
                    key_firstaccesstime_dict[key] = now;
                    return true;
                }
                // True means keep waiting: with a 3 s window, a key first seen 2 s ago returns
                // true, and one seen 4 s ago returns false.
                return (now - firstSeen) < stableWindow;
            }
        }

        /// <summary>
        /// AI 结果去重状态属于跨轮次共享数据。
        /// 这里做一次轻量 TTL 清理，避免长时间运行后状态表无限膨胀；清理频率被节流，
        /// 不会每次查询都扫描整张表。
        /// </summary>
        private static void CleanupAiResultStateNoLock(DateTime now) {
            // Callers hold the lock, which is why the method is NoLock; the interval check keeps
            // most calls from scanning.
            if ((now - ai_result_state_last_cleanup) < ai_result_state_cleanup_interval)
                return;
            ai_result_state_last_cleanup = now;
            DateTime cutoff = now - ai_result_state_ttl;
            // The keys are copied with ToList before removal because a Dictionary cannot be
            // modified while it is being enumerated.
            foreach (string key in loop_publish_result_keys.Where(a => a.Value < cutoff).Select(a => a.Key).ToList()) {
                loop_publish_result_keys.Remove(key);
            }
            // Dropping a stability entry means the next observation of that key starts a new
            // waiting window.
            foreach (string key in key_firstaccesstime_dict.Where(a => a.Value < cutoff).Select(a => a.Key).ToList()) {
                key_firstaccesstime_dict.Remove(key);
            }
        }
    }
}
