using System;
using System.Collections.Concurrent;
using System.Diagnostics;

namespace PhotoApp.Comm
{
    /// <summary>
    /// 启动耗时记录：StartStep 记下一个启动步骤的开始时间，StopStep 把该步骤的耗时写入日志（【白屏优化】）。
    /// </summary>
    internal static class StartupDebugMonitor
    {
        private static readonly ConcurrentDictionary<string, Stopwatch> steps = new ConcurrentDictionary<string, Stopwatch>();

        internal static void StartStep(string owner, string step)
        {
            steps[owner + "." + step] = Stopwatch.StartNew();
        }

        internal static void StopStep(string owner, string step)
        {
            if (steps.TryRemove(owner + "." + step, out Stopwatch sw))
            {
                sw.Stop();
                Loger.info($"【白屏优化】启动步骤 {owner}.{step} 完成，耗时：{sw.Elapsed.TotalMilliseconds:F2}ms");
            }
        }
    }
}
