/*
 * Starts external programs and waits for them to finish within a time limit, reporting the outcome
 * as a bool instead of throwing. The CallExe_Hide_* variants start the program without a window
 * and differ only in which standard streams they redirect: none, output, error, or both. Each
 * redirected line is forwarded to a caller callback. CallExe_Show_Directly starts the program with
 * default settings. Every variant treats a timeout, a non-zero exit code or any exception as
 * failure, and logs each outcome through Loger with the elapsed milliseconds and the command line.
 * test1 is a standalone console routine that times an ffmpeg frame extraction.
 */
using System;
using System.Diagnostics;
using System.Linq;

namespace PhotoApp
{
    internal class ProcessHelper
    {
        /// <summary>
        /// Runs the program hidden with no stream redirection and blocks the calling thread until
        /// it exits or maxWaitMillsec passes. It returns true only for exit code 0 within the
        /// limit. For example, with the default 120000, a program that runs for 3 s and exits with
        /// code 1 returns false after about 3 s.
        /// </summary>
        internal static bool CallExe_Hide_LogNone(string exeFile, string exeArgs, int maxWaitMillsec = 120000)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = exeFile;
                startInfo.Arguments = exeArgs;
                // UseShellExecute has to be false for CreateNoWindow to apply and for any stream
                // redirection to be allowed.
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.RedirectStandardOutput = false;
                startInfo.RedirectStandardError = false;

                // The stopwatch starts before Process.Start, so the logged times include the cost
                // of launching the program.
                Stopwatch sw = new Stopwatch();
                sw.Start();
                Process process = Process.Start(startInfo);
                // WaitForExit treats 0 as an immediate check, treats -1 as an endless wait and
                // rejects other negative values. Here every such value is replaced by 30000 ms.
                if (maxWaitMillsec <= 0)
                    maxWaitMillsec = 30000;
                // On timeout the method only logs and returns false; it does not end the process,
                // which may still be running when the caller regains control.
                if (!process.WaitForExit(maxWaitMillsec))
                {
                    sw.Stop();
                    Loger.error("外部进程执行结束，用时：" + sw.ElapsedMilliseconds.ToString() + "毫秒，超时：" + exeFile + " " + exeArgs);
                    return false;
                }
                sw.Stop();
                // ExitCode is read only after the exit has been confirmed, since the process has
                // no exit code while it is still running.
                if (process.ExitCode != 0)
                {
                    Loger.error("外部进程执行发生了错误，用时：" + sw.ElapsedMilliseconds.ToString() + "毫秒：" + exeFile + " " + exeArgs);
                    return false;
                }
                Loger.info("外部进程执行成功，用时：" + sw.ElapsedMilliseconds.ToString() + "毫秒：" + exeFile + " " + exeArgs);
                return true;
            }
            catch (Exception ex)
            {
                // Failures to start the program, such as a missing file, are caught here as well
                // and reported as false instead of being rethrown.
                Loger.error("外部进程执行发生了异常：" + exeFile + " " + exeArgs + "=>" + ex);
                return false;
            }
        }

        /// <summary>
        /// Works like CallExe_Hide_LogNone, but both standard output and standard error are
        /// redirected and read line by line in the background. Each non-blank line goes to its
        /// matching callback, which runs on a thread-pool thread rather than the caller's thread.
        /// Either callback may be null.
        /// </summary>
        internal static bool CallExe_Hide_LogInfoError(string exeFile, string exeArgs, Action<string> dataInfoReceive, Action<string> dataErrorReceive, int maxWaitMillsec = 120000)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = exeFile;
                startInfo.Arguments = exeArgs;
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.RedirectStandardOutput = true;
                startInfo.RedirectStandardError = true;
                // ASCII decoding turns every byte above 127 into '?', so programs that print
                // non-ASCII text reach the callbacks altered.
                startInfo.StandardErrorEncoding = System.Text.Encoding.ASCII;
                startInfo.StandardOutputEncoding = System.Text.Encoding.ASCII;


                Stopwatch sw = new Stopwatch();
                sw.Start();
                Process process = Process.Start(startInfo);
                // Attaching the handlers after Process.Start loses no lines, because these events
                // only begin once BeginErrorReadLine and BeginOutputReadLine are called.
                process.ErrorDataReceived += (object s, DataReceivedEventArgs e) =>
                {
                    // e.Data is null when the stream closes. That end marker and blank lines are
                    // both dropped here.
                    if (!string.IsNullOrWhiteSpace(e.Data))
                        dataErrorReceive?.Invoke(e.Data);
                };
                process.OutputDataReceived += (object s, DataReceivedEventArgs e) =>
                {
                    if (!string.IsNullOrWhiteSpace(e.Data))
                        dataInfoReceive?.Invoke(e.Data);
                };
                // Reading starts before the wait so that both pipes keep draining. If a redirected
                // stream were left unread, the child could stall once the pipe buffer fills, and
                // the wait would then end in a timeout.
                process.BeginErrorReadLine();
                process.BeginOutputReadLine();


                if (maxWaitMillsec <= 0)
                    maxWaitMillsec = 30000;
                if (!process.WaitForExit(maxWaitMillsec))
                {
                    sw.Stop();
                    Loger.error("外部进程执行结束，用时：" + sw.ElapsedMilliseconds.ToString() + "毫秒，超时：" + exeFile + " " + exeArgs);
                    return false;
                }
                // Once the timed wait has succeeded, the parameterless WaitForExit also waits for
                // the asynchronous readers to deliver their last lines. The callbacks are
                // therefore done before a result is returned.
                process.WaitForExit();
                sw.Stop();
                if (process.ExitCode != 0)
                {
                    Loger.error("外部进程执行发生了错误，用时：" + sw.ElapsedMilliseconds.ToString() + "毫秒：" + exeFile + " " + exeArgs);
                    return false;
                }
                Loger.info("外部进程执行成功，用时：" + sw.ElapsedMilliseconds.ToString() + "毫秒：" + exeFile + " " + exeArgs);
                return true;
            }
            catch (Exception ex)
            {
                Loger.error("外部进程执行发生了异常：" + exeFile + " " + exeArgs + "=>" + ex);
                return false;
            }
        }

        /// <summary>
        /// Redirects only standard error, which goes to dataErrorReceive. Standard output is not
        /// captured.
        /// </summary>
        internal static bool CallExe_Hide_LogError(string exeFile, string exeArgs, Action<string> dataErrorReceive, int maxWaitMillsec = 120000)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = exeFile;
                startInfo.Arguments = exeArgs;
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.RedirectStandardOutput = false;
                startInfo.RedirectStandardError = true;
                startInfo.StandardErrorEncoding = System.Text.Encoding.ASCII;



                Stopwatch sw = new Stopwatch();
                sw.Start();
                Process process = Process.Start(startInfo);
                process.ErrorDataReceived += (object s, DataReceivedEventArgs e) =>
                {
                    if (!string.IsNullOrWhiteSpace(e.Data))
                        dataErrorReceive?.Invoke(e.Data);
                };

                process.BeginErrorReadLine();
                if (maxWaitMillsec <= 0)
                    maxWaitMillsec = 30000;
                if (!process.WaitForExit(maxWaitMillsec))
                {
                    sw.Stop();
                    Loger.error("外部进程执行结束，用时：" + sw.ElapsedMilliseconds.ToString() + "毫秒，超时：" + exeFile + " " + exeArgs);
                    return false;
                }
                // As in CallExe_Hide_LogInfoError, this waits for the remaining error lines to be
                // delivered before returning.
                process.WaitForExit();
                sw.Stop();
                if (process.ExitCode != 0)
                {
                    Loger.error("外部进程执行发生了错误，用时：" + sw.ElapsedMilliseconds.ToString() + "毫秒：" + exeFile + " " + exeArgs);
                    return false;
                }
                Loger.info("外部进程执行成功，用时：" + sw.ElapsedMilliseconds.ToString() + "毫秒：" + exeFile + " " + exeArgs);
                return true;
            }
            catch (Exception ex)
            {
                Loger.error("外部进程执行发生了异常：" + exeFile + " " + exeArgs + "=>" + ex);
                return false;
            }
        }

        /// <summary>
        /// Mirror of CallExe_Hide_LogError for standard output only: lines go to dataInfoReceive,
        /// and standard error is not captured.
        /// </summary>
        internal static bool CallExe_Hide_LogInfo(string exeFile, string exeArgs, Action<string> dataInfoReceive, int maxWaitMillsec = 120000)
        {
            try
            {
                ProcessStartInfo startInfo = new ProcessStartInfo();
                startInfo.FileName = exeFile;
                startInfo.Arguments = exeArgs;
                startInfo.UseShellExecute = false;
                startInfo.CreateNoWindow = true;
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.RedirectStandardOutput = true;
                startInfo.RedirectStandardError = false;
                startInfo.StandardOutputEncoding = System.Text.Encoding.ASCII;
  
   

                Stopwatch sw = new Stopwatch();
                sw.Start();
                Process process = Process.Start(startInfo);
                process.OutputDataReceived += (object s, DataReceivedEventArgs e) =>
                {
                    if (!string.IsNullOrWhiteSpace(e.Data))
                        dataInfoReceive?.Invoke(e.Data);
                };

                process.BeginOutputReadLine();
                if (maxWaitMillsec <= 0)
                    maxWaitMillsec = 30000;
                if (!process.WaitForExit(maxWaitMillsec))
                {
                    sw.Stop();
                    Loger.error("外部进程执行结束，用时：" + sw.ElapsedMilliseconds.ToString() + "毫秒，超时：" + exeFile + " " + exeArgs);
                    return false;
                }
                // Waits until the last output lines have reached dataInfoReceive.
                process.WaitForExit();
                sw.Stop();
                if (process.ExitCode != 0)
                {
                    Loger.error("外部进程执行发生了错误，用时：" + sw.ElapsedMilliseconds.ToString() + "毫秒：" + exeFile + " " + exeArgs);
                    return false;
                }
                Loger.info("外部进程执行成功，用时：" + sw.ElapsedMilliseconds.ToString() + "毫秒：" + exeFile + " " + exeArgs);
                return true;
            }
            catch (Exception ex)
            {
                Loger.error("外部进程执行发生了异常：" + exeFile + " " + exeArgs + "=>" + ex);
                return false;
            }
        }


        /// <summary>
        /// Starts the program through Process.Start(file, args) without a ProcessStartInfo, so no
        /// window hiding or stream redirection is requested. The time limit, exit-code check and
        /// logging are the same as in the hidden variants.
        /// </summary>
        internal static bool CallExe_Show_Directly(string exeFile, string exeArgs, int maxWaitMillsec = 120000)
        {
            try
            {
                Stopwatch sw = new Stopwatch();
                sw.Start();
                Process process = Process.Start(exeFile, exeArgs);
                if (maxWaitMillsec <= 0)
                    maxWaitMillsec = 30000;
                if (!process.WaitForExit(maxWaitMillsec))
                {
                    sw.Stop();
                    Loger.error("外部进程执行结束，用时：" + sw.ElapsedMilliseconds.ToString() + "毫秒，超时：" + exeFile + " " + exeArgs);
                    return false;
                }
                sw.Stop();
                if (process.ExitCode != 0)
                {
                    Loger.error("外部进程执行发生了错误，用时：" + sw.ElapsedMilliseconds.ToString() + "毫秒：" + exeFile + " " + exeArgs);
                    return false;
                }
                Loger.info("外部进程执行成功，用时：" + sw.ElapsedMilliseconds.ToString() + "毫秒：" + exeFile + " " + exeArgs);
                return true;
            }
            catch (Exception ex)
            {
                Loger.error("外部进程执行发生了异常：" + exeFile + " " + exeArgs + "=>" + ex);
                return false;
            }

        }

        /// <summary>
        /// Console routine with fixed paths. It first prints the span in seconds between the oldest
        /// and newest creation times of the files in one folder. It then runs ffmpeg from the
        /// application directory to export every frame of a video as RGBA PNG files, printing
        /// ffmpeg's memory use each second and the total decode time.
        /// </summary>
        internal static void test1()
        {
            try
            {
                var imags = System.IO.Directory.GetFiles(@"D:\1");
                // Min and Max throw on an empty folder. The empty catch absorbs that, along with a
                // missing folder, so the ffmpeg part still runs.
                var times = imags.Select(a => new System.IO.FileInfo(a).CreationTime).ToList();
                double time = (times.Max() - times.Min()).TotalSeconds;
                Console.WriteLine("时间差：" + time.ToString());
            }
            catch (Exception)
            {
            }




            // FFmpeg命令行参数
            ProcessStartInfo startInfo = new ProcessStartInfo();
            // ffmpeg.exe is looked up in the application's base directory.
            startInfo.FileName = AppDomain.CurrentDomain.BaseDirectory + "ffmpeg.exe";
            // The %05d pattern numbers the output files with five digits, so the first frame is
            // written as frame_00001.png.
            startInfo.Arguments = "-i \"D:\\1.mp4\" -vf \"format=rgba\" -f image2 -pix_fmt rgba  \"D:\\1\\frame_%05d.png\"";
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;

            // 启动FFmpeg进程
            Process process = Process.Start(startInfo.FileName, startInfo.Arguments);

            // 创建一个计时器
            Stopwatch stopwatch = new Stopwatch();

            // 监视内存占用情况
            Task.Run(new Action(() =>
            {
                // The monitoring task ends by itself once ffmpeg exits. Nothing awaits it.
                while (!process.HasExited)
                {
                    // 输出当前内存使用量
                    Console.WriteLine($"内存使用: {process.WorkingSet64 / 1024}KB");

                    // 等待一段时间
                    System.Threading.Thread.Sleep(1000);
                }
            }));

            // 启动计时器
            stopwatch.Start();

            // 等待FFmpeg进程结束
            bool exitByWait = process.WaitForExit(-1);

            // 停止计时器
            stopwatch.Stop();


            // 输出解码用时
            Console.WriteLine("解码用时(毫秒)：" + stopwatch.ElapsedMilliseconds.ToString());
            Console.WriteLine("完成");

            // Keeps the console open until Enter is pressed.
            Console.ReadLine();
        }
    }
}
