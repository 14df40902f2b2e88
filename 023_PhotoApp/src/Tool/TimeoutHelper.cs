/*
 * Runs a delegate on the thread pool under a time limit, and derives a bounded time limit from a
 * byte count at 0.01 s per KB.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using static System.PepeLang;

namespace PhotoApp.Tool
{
    internal static class TimeoutHelper
    {
        /// <summary>
        /// 执行一个操作，并在指定的超时时间之前完成。
        /// </summary>
        /// <param name="action">要执行的操作。</param>
        /// <param name="timeout_sec">超时时间，单位为秒。</param>
        /// <returns>如果操作在超时时间内完成返回true，否则返回false。</returns>
        public static bool Excute(Action action, int timeout_sec)
        {
            using (var cancellationTokenSource = new CancellationTokenSource())
            {
                // 启动一个异步任务来执行委托
                Task task = Task.Run(() =>
                {
                    try
                    {
                        // Exceptions are logged inside the task, so it finishes normally and
                        // Excute returns true even when the action failed.
                        action();
                    }
                    catch (Exception ex)
                    {
                        Loger.error(ex);
                    }
                }, cancellationTokenSource.Token);

                // 等待任务完成或超时
                if (!task.Wait(TimeSpan.FromSeconds(timeout_sec)))
                {
                    // 超时则尝试取消任务
                    cancellationTokenSource.Cancel();
                    // False is returned as soon as the wait expires. The action is not handed the
                    // token, so it may keep running.
                    return false;
                }
                return true;
            }
        }
        public static TimeSpan CalculateTimeout(int bytesLen, int secMin, int secMax)
        {


            // 将字节长度转换为KB
            double fileSizeInKB = bytesLen / 1024.0;

            // 计算估计的处理时间（每KB按0.01秒估算）
            double estimatedTime = fileSizeInKB / 100;

            // 确保超时时间在合理的范围内
            estimatedTime = Math.Max(secMin, Math.Min(secMax, estimatedTime));

            // Example: 5,242,880 bytes is 5120 KB, giving 51.2 s, which becomes 30 s when secMax
            // is 30. If secMin exceeds secMax, the result is secMin.
            return TimeSpan.FromSeconds(estimatedTime);
        }
    }
}
