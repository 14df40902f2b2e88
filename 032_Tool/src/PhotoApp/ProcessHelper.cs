/*
 * Launches an external executable, waits for it up to a time limit and reports success as a bool,
 * writing the elapsed time and outcome to Loger. The four hidden variants differ only in which of
 * STDOUT and STDERR are redirected and forwarded line by line to caller callbacks, while the
 * visible variant uses the two-string Process.Start overload. In every CallExe method a timeout, a
 * nonzero exit code or an exception gives false, and only exit code 0 gives true. test1 is a
 * console routine that runs ffmpeg frame extraction while printing the child's memory use each
 * second.
 */
using System;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.IO;


namespace PhotoApp
{
    /// <summary>
    /// Every method is static and builds its own Process, so the class keeps no state between
    /// calls.
    /// </summary>
    class ProcessHelper
    {





        /// <summary>
        /// 静默调用exe，参数不包含文件名，maxWaitMillsec=30秒，不记录STDIN STDOUT，静静的执行
        /// </summary>
        /// <param name="exeFile"></param>
        /// <param name="exeArgs"></param>
        /// <param name="maxWaitMillsec"></param>
        /// <returns></returns>
        internal  static bool CallExe_Hide_LogNone(string exeFile, string exeArgs, int maxWaitMillsec = 2 * 60000)
        {
            // Everything from building the start info to reading ExitCode sits inside the try, so
            // a missing executable or a bad path is logged with the exception and returned as
            // false rather than thrown. The default of 2 * 60000 ms is two minutes; 30000 applies
            // only when zero or a negative value is passed.
            try
            {
                // UseShellExecute must stay false for CreateNoWindow to take effect and for any
                // stream redirection to be allowed.
                var startinfo = new System.Diagnostics.ProcessStartInfo();
                startinfo.FileName = exeFile;
                startinfo.Arguments = exeArgs;
                //不使用操作系统使用的shell启动进程 
                startinfo.UseShellExecute = false;
                //不显示cmd
                startinfo.CreateNoWindow = true;
                //隐藏cmd
                startinfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                //由调用程序获取输出信息 
                startinfo.RedirectStandardOutput = false;
                //重定向标准错误输出 
                startinfo.RedirectStandardError = false;


                //执行状态判断
                var status = new Stopwatch();
                // The stopwatch starts before Process.Start, so the logged time covers process
                // start-up as well as run time.
                status.Start();

                // Because the shell is not used, exeFile must name the executable itself and
                // exeArgs holds only its arguments.
                var ps = Process.Start(startinfo);

                // Example: passing 0 or -5 waits 30000 ms, and leaving the argument out waits
                // 120000 ms.
                if (maxWaitMillsec <= 0) maxWaitMillsec = 30000;
                // WaitForExit(int) returns false when the process is still running at the limit;
                // that path logs a timeout and returns false.
                if (!ps.WaitForExit(maxWaitMillsec))
                {
                    status.Stop();
                    Loger.error("外部进程执行结束，用时：" + status.ElapsedMilliseconds + "毫秒，超时：" + exeFile + " " + exeArgs);
                    return false;
                }
                else
                {
                    status.Stop();
                    // ExitCode is read only after the process has exited, and any nonzero value,
                    // for example 1, counts as failure.
                    if (ps.ExitCode != 0)
                    {
                        Loger.error("外部进程执行发生了错误，用时：" + status.ElapsedMilliseconds + "毫秒：" + exeFile + " " + exeArgs);
                        return false;
                    }
                    else
                    {
                        Loger.info("外部进程执行成功，用时：" + status.ElapsedMilliseconds + "毫秒：" + exeFile + " " + exeArgs);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error("外部进程执行发生了异常：" + exeFile + " " + exeArgs + "=>" + ex);
                return false;
            }
        }
        /// <summary>
        /// 静默调用exe，参数不包含文件名，maxWaitMillsec=30秒，通过STDIN STDOUT等通讯
        /// </summary>
        /// <param name="exeFile"></param>
        /// <param name="exeArgs"></param>
        /// <param name="dataInfoReceive">如果子进程有STDOUT信息返回那么该方法会被主动调用。</param>
        /// <param name="dataErrorReceive">如果子进程有STDERR信息返回那么该方法会被主动调用。</param>
        /// <param name="maxWaitMillsec"></param>
        /// <returns></returns>
        internal  static bool CallExe_Hide_LogInfoError(string exeFile, string exeArgs, Action<string> dataInfoReceive, Action<string> dataErrorReceive, int maxWaitMillsec = 2 * 60000)
        {

            // The default of 2 * 60000 is two minutes. Only zero or a negative
            // value is replaced by 30000.
            try
            {
                //初始化 进程
                var startinfo = new System.Diagnostics.ProcessStartInfo();
                startinfo.FileName = exeFile;
                startinfo.Arguments = exeArgs;
                //不使用操作系统使用的shell启动进程 
                startinfo.UseShellExecute = false;
                //不显示cmd
                startinfo.CreateNoWindow = true;
                //隐藏cmd
                startinfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                //由调用程序获取输出信息 
                startinfo.RedirectStandardOutput = true;
                //重定向标准错误输出 
                startinfo.RedirectStandardError = true;
                // ASCII decoding turns every byte above 0x7F into '?', so non-ASCII output such as
                // Chinese text reaches the callbacks as question marks.
                startinfo.StandardErrorEncoding = Encoding.ASCII;
                startinfo.StandardOutputEncoding = Encoding.ASCII;



                //执行状态判断
                var status = new Stopwatch();
                status.Start();

                //异步回调
                var process = System.Diagnostics.Process.Start(startinfo);
                // The handlers are attached before BeginErrorReadLine and BeginOutputReadLine
                // start reading, so no line is raised before a subscriber exists. The events fire
                // on background threads, so the two callbacks can run at the same time as each
                // other and as this method.
                process.ErrorDataReceived += delegate (object s, DataReceivedEventArgs e)
                {
                    // e.Data is null when the stream closes. That case and blank lines are
                    // filtered out, so callbacks see only non-blank text, and a null callback is
                    // skipped by ?.Invoke.
                    if (!string.IsNullOrWhiteSpace(e.Data))
                        dataErrorReceive?.Invoke(e.Data);
                };
                process.OutputDataReceived += delegate (object s, DataReceivedEventArgs e)
                {
                    if (!string.IsNullOrWhiteSpace(e.Data))
                        dataInfoReceive?.Invoke(e.Data);
                };
                // Both streams are read asynchronously, which keeps the child from blocking on a
                // full pipe while this method waits.
                process.BeginErrorReadLine();
                process.BeginOutputReadLine();


                if (maxWaitMillsec <= 0) maxWaitMillsec = 30000;
                if (!process.WaitForExit(maxWaitMillsec))
                {
                    status.Stop();
                    Loger.error("外部进程执行结束，用时：" + status.ElapsedMilliseconds + "毫秒，超时：" + exeFile + " " + exeArgs);
                    return false;
                }
                else
                {
                    // After the timed wait succeeds, the parameterless WaitForExit also waits for
                    // the asynchronous readers to reach end of stream. Every output line has
                    // therefore been passed to the callbacks before the result is logged.
                    process.WaitForExit();
                    status.Stop();
                    if (process.ExitCode != 0)
                    {
                        Loger.error("外部进程执行发生了错误，用时：" + status.ElapsedMilliseconds + "毫秒：" + exeFile + " " + exeArgs);
                        return false;
                    }
                    else
                    {
                        Loger.info("外部进程执行成功，用时：" + status.ElapsedMilliseconds + "毫秒：" + exeFile + " " + exeArgs);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error("外部进程执行发生了异常：" + exeFile + " " + exeArgs + "=>" + ex);
                return false;
            }
        }



        /// <summary>
        /// 静默调用exe，参数不包含文件名，maxWaitMillsec=30秒，只收集STDERR，忽视普通STDOUT
        /// </summary>
        /// <param name="exeFile"></param>
        /// <param name="exeArgs"></param>
        /// <param name="dataErrorReceive"></param>
        /// <param name="maxWaitMillsec"></param>
        /// <returns></returns>
        internal  static bool CallExe_Hide_LogError(string exeFile, string exeArgs, Action<string> dataErrorReceive, int maxWaitMillsec = 2 * 60000)
        {
            // The default wait is two minutes, the same as CallExe_Hide_LogInfoError. STDOUT is not
            // redirected and goes to the inherited console.
            try
            {
                //初始化 进程
                var startinfo = new System.Diagnostics.ProcessStartInfo();
                startinfo.FileName = exeFile;
                startinfo.Arguments = exeArgs;
                //不使用操作系统使用的shell启动进程 
                startinfo.UseShellExecute = false;
                //不显示cmd
                startinfo.CreateNoWindow = true;
                //隐藏cmd
                startinfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                //由调用程序获取输出信息 
                startinfo.RedirectStandardOutput = false;
                //重定向标准错误输出 
                startinfo.RedirectStandardError = true;
                // Only STDERR is redirected here, so it is the only stream whose encoding is set.
                startinfo.StandardErrorEncoding = Encoding.ASCII;




                //执行状态判断
                var status = new Stopwatch();
                status.Start();

                //异步回调
                var process = System.Diagnostics.Process.Start(startinfo);
                // Only STDERR lines reach dataErrorReceive; whitespace-only lines and the closing
                // null are dropped.
                process.ErrorDataReceived += delegate (object s, DataReceivedEventArgs e)
                {
                    if (!string.IsNullOrWhiteSpace(e.Data))
                        dataErrorReceive?.Invoke(e.Data);
                };
                process.BeginErrorReadLine();


                if (maxWaitMillsec <= 0) maxWaitMillsec = 30000;
                if (!process.WaitForExit(maxWaitMillsec))
                {
                    status.Stop();
                    Loger.error("外部进程执行结束，用时：" + status.ElapsedMilliseconds + "毫秒，超时：" + exeFile + " " + exeArgs);
                    return false;
                }
                else
                {
                    // The second wait lets the STDERR reader finish, so the last error lines are
                    // delivered before the exit code is checked.
                    process.WaitForExit();
                    status.Stop();
                    if (process.ExitCode != 0)
                    {
                        Loger.error("外部进程执行发生了错误，用时：" + status.ElapsedMilliseconds + "毫秒：" + exeFile + " " + exeArgs);
                        return false;
                    }
                    else
                    {
                        Loger.info("外部进程执行成功，用时：" + status.ElapsedMilliseconds + "毫秒：" + exeFile + " " + exeArgs);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error("外部进程执行发生了异常：" + exeFile + " " + exeArgs + "=>" + ex);
                return false;
            }
        }
        /// <summary>
        /// 静默调用exe，参数不包含文件名，maxWaitMillsec=30秒，只收集STDOUT，忽视STDERR
        /// </summary>
        /// <param name="exeFile"></param>
        /// <param name="exeArgs"></param>
        /// <param name="dataInfoReceive"></param>
        /// <param name="maxWaitMillsec"></param>
        /// <returns></returns>
        internal  static bool CallExe_Hide_LogInfo(string exeFile, string exeArgs, Action<string> dataInfoReceive, int maxWaitMillsec = 2 * 60000)
        {
            // The default wait is two minutes. STDERR is not redirected, so it goes to the inherited
            // console.
            try
            {
                //初始化 进程
                var startinfo = new System.Diagnostics.ProcessStartInfo();
                startinfo.FileName = exeFile;
                startinfo.Arguments = exeArgs;
                //不使用操作系统使用的shell启动进程 
                startinfo.UseShellExecute = false;
                //不显示cmd
                startinfo.CreateNoWindow = true;
                //隐藏cmd
                startinfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
                //由调用程序获取输出信息 
                startinfo.RedirectStandardOutput = true;
                //重定向标准错误输出 
                startinfo.RedirectStandardError = false;
                // Only STDOUT is redirected, so only its encoding is set; bytes above 0x7F arrive
                // as '?'.
                startinfo.StandardOutputEncoding = Encoding.ASCII;



                //执行状态判断
                var status = new Stopwatch();
                status.Start();

                //异步回调
                var process = System.Diagnostics.Process.Start(startinfo);
                // dataInfoReceive is called once for each non-blank STDOUT line, on a background
                // thread.
                process.OutputDataReceived += delegate (object s, DataReceivedEventArgs e)
                {
                    if (!string.IsNullOrWhiteSpace(e.Data))
                        dataInfoReceive?.Invoke(e.Data);
                };
                process.BeginOutputReadLine();


                if (maxWaitMillsec <= 0) maxWaitMillsec = 30000;
                if (!process.WaitForExit(maxWaitMillsec))
                {
                    status.Stop();
                    Loger.error("外部进程执行结束，用时：" + status.ElapsedMilliseconds + "毫秒，超时：" + exeFile + " " + exeArgs);
                    return false;
                }
                else
                {
                    // As in the other redirected variants, this wait drains the STDOUT reader
                    // before the exit code is checked.
                    process.WaitForExit();
                    status.Stop();
                    if (process.ExitCode != 0)
                    {
                        Loger.error("外部进程执行发生了错误，用时：" + status.ElapsedMilliseconds + "毫秒：" + exeFile + " " + exeArgs);
                        return false;
                    }
                    else
                    {
                        Loger.info("外部进程执行成功，用时：" + status.ElapsedMilliseconds + "毫秒：" + exeFile + " " + exeArgs);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error("外部进程执行发生了异常：" + exeFile + " " + exeArgs + "=>" + ex);
                return false;
            }
        }



        /// <summary>
        /// 显示调用，不关注log，目标exe调用完成后，再执行下一句
        /// </summary>
        /// <param name="exeFile"></param>
        /// <param name="exeArgs"></param>
        /// <param name="maxWaitMillsec"></param>
        /// <returns></returns>
        internal  static bool CallExe_Show_Directly(string exeFile, string exeArgs, int maxWaitMillsec = 2 * 60000)
        {
            // This uses the plain Process.Start overload with the shell and a visible window.
            // Nothing is redirected, and the default wait is two minutes.
            try
            {
                //执行状态判断
                var status = new Stopwatch();
                status.Start();

                // The two-string overload builds its own start info, so none of the hidden-window
                // settings used by the other methods apply here. exeArgs is still passed as the
                // argument string.
                var process = System.Diagnostics.Process.Start(exeFile, exeArgs);




                // The same wait rule applies as in the hidden variants: zero or less becomes 30000
                // ms.
                if (maxWaitMillsec <= 0) maxWaitMillsec = 30000;
                if (!process.WaitForExit(maxWaitMillsec))
                {
                    status.Stop();
                    Loger.error("外部进程执行结束，用时：" + status.ElapsedMilliseconds + "毫秒，超时：" + exeFile + " " + exeArgs);
                    return false;
                }
                else
                {
                    status.Stop();
                    if (process.ExitCode != 0)
                    {
                        Loger.error("外部进程执行发生了错误，用时：" + status.ElapsedMilliseconds + "毫秒：" + exeFile + " " + exeArgs);
                        return false;
                    }
                    else
                    {
                        Loger.info("外部进程执行成功，用时：" + status.ElapsedMilliseconds + "毫秒：" + exeFile + " " + exeArgs);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error("外部进程执行发生了异常：" + exeFile + " " + exeArgs+"=>"+ex);
                return false;
            }
        }









        /// <summary>
        /// Console routine that reads from and writes to fixed paths under D:\ and blocks on
        /// Console.ReadLine at the end.
        /// </summary>
        internal static void test1()
        {
            try
            {
                // Prints the spread between the newest and oldest creation time of the files in
                // D:\1; for example, files created 12.5 s apart print 12.5. An empty or missing
                // folder throws from Max or GetFiles, and the empty catch skips the output.
                var atm = (from a in Directory.GetFiles(@"D:\1") select new FileInfo(a).CreationTime).ToList();
                Console.WriteLine("时间差：" + (atm.Max() - atm.Min()).TotalSeconds);
            }
            catch (Exception)
            {
            }

            var startinfo = new System.Diagnostics.ProcessStartInfo();
            // ffmpeg.exe is looked up in the application's base directory.
            startinfo.FileName = AppDomain.CurrentDomain.BaseDirectory + "ffmpeg.exe";
            // ffmpeg decodes D:\1.mp4 into RGBA PNG frames named frame_00001.png, frame_00002.png
            // and so on, padded to five digits by %05d.
            startinfo.Arguments = @"-i ""D:\1.mp4"" -vf ""format=rgba"" -f image2 -pix_fmt rgba  ""D:\1\frame_%05d.png""";
            startinfo.UseShellExecute = false;
            //不显示cmd
            startinfo.CreateNoWindow = true;
            //隐藏cmd
            startinfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Hidden;
            System.Diagnostics.Process process = System.Diagnostics.Process.Start(startinfo.FileName, startinfo.Arguments);





            //用状态判断执行是否成功
            var status = new Stopwatch();
            // The monitor delegate runs asynchronously through BeginInvoke and polls once a second
            // until HasExited. WorkingSet64 is in bytes, so 52428800 prints as 51200KB.
            new Action(() =>
            {
                // 监控内存使用
                while (!process.HasExited)
                {
                    Console.WriteLine($"内存使用: {process.WorkingSet64 / 1024}KB");
                    System.Threading.Thread.Sleep(1000);
                }
            }).BeginInvoke(null, null);
            // The stopwatch starts after the monitor is queued, so it times only the wait for
            // ffmpeg.
            status.Start();
            // A timeout of -1 waits without limit.
            var f = process.WaitForExit(-1);
            status.Stop();
            Console.WriteLine("解码用时(毫秒)：" + status.ElapsedMilliseconds);
            Console.WriteLine("完成");
            // Keeps the console open until Enter is pressed.
            Console.ReadLine();
        }




    }
}
