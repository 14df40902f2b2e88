/*
 * Appends timestamped text lines to per-day log files in a "log" folder under the application base
 * directory. Each of the four public methods runs the same steps under one shared lock. It
 * prefixes the message with the current local time, creates the folder when missing, and picks a
 * file named from a category prefix and today's date. It then creates or appends to that file and
 * writes one line. The methods differ only in the prefix: the fixed "img-error", "img-info" and
 * "time", or a prefix supplied by the caller. Any exception while logging is swallowed, so a call
 * never throws to its caller.
 */
using Newtonsoft.Json.Linq;
using System;
using System.IO;

namespace System
{
    public static class LogerImg
    {
        /// <summary>
        /// Single lock object shared by every method here, so writes from threads of this process
        /// to any of the log files happen one at a time and lines do not interleave.
        /// </summary>
        private static object logLockerInfo = new object();
        private static DateTime dtlast = DateTime.MinValue;

        public static string[] lns_all = new string[0]; //上一次记录的日志

        /// <summary>
        /// Writes to the img-error file. The message is turned into text with ToString, so a null
        /// argument throws inside the try and nothing is written.
        /// </summary>
        public static void error(object str) {
            // 多线程锁定
            lock (logLockerInfo)
            {
                // Everything, including the null case and disk or permission errors, sits inside
                // this try; the empty catch below drops the line silently.
                try
                {
                    // 加时间戳，附加到文件
                    str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + str.ToString();
                    // 生成文件保存目录
                    var log_dir = AppDomain.CurrentDomain.BaseDirectory + "log";
                    // Checked on every call rather than once, so the folder is recreated if it is
                    // deleted while the process runs.
                    if (!Directory.Exists(log_dir))
                    {
                        Directory.CreateDirectory(log_dir);
                    }
                    // 文件路径
                    var fileName = "img-error-" + DateTime.Today.ToString("yyyyMMdd") + ".txt";
                    // The date part rolls the file daily: a message goes to img-error- followed by
                    // the eight date digits and .txt, and the first message after midnight starts
                    // a new file.
                    fileName = Path.Combine(log_dir, fileName);
                    // A new file is created with CreateText; an existing one is opened in append
                    // mode, so earlier lines of the day are kept.
                    if (!File.Exists(fileName))
                    {
                        using (StreamWriter sw = File.CreateText(fileName))
                        {
                            sw.WriteLine(str);
                        }
                    }
                    else
                    {
                        using (StreamWriter sw = File.AppendText(fileName))
                        {
                            sw.WriteLine(str);
                        }
                    }
                }
                catch (Exception)
                {
                    // 记录日志过程中发生异常，不能影响业务流程继续
                }
            }
            return;
        }

        /// <summary>
        /// Same steps as error, writing to the img-info daily file.
        /// </summary>
        public static void info(object str) {
            // 多线程锁定
            lock (logLockerInfo)
            {
                try
                {
                    // 加时间戳，附加到文件
                    str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + str.ToString();
                    // 生成文件保存目录
                    var log_dir = AppDomain.CurrentDomain.BaseDirectory + "log";
                    if (!Directory.Exists(log_dir))
                    {
                        Directory.CreateDirectory(log_dir);
                    }
                    // 文件路径
                    var fileName = "img-info-" + DateTime.Today.ToString("yyyyMMdd") + ".txt";
                    fileName = Path.Combine(log_dir, fileName);
                    if (!File.Exists(fileName))
                    {
                        using (StreamWriter sw = File.CreateText(fileName))
                        {
                            sw.WriteLine(str);
                        }
                    }
                    else
                    {
                        using (StreamWriter sw = File.AppendText(fileName))
                        {
                            sw.WriteLine(str);
                        }
                    }
                }
                catch (Exception)
                {
                    // 记录日志过程中发生异常，不能影响业务流程继续
                }
            }
            return;
        }

        /// <summary>
        /// Same steps, writing to the time daily file; this prefix has no img- part.
        /// </summary>
        public static void time(object str) {
            // 多线程锁定
            lock (logLockerInfo)
            {
                try
                {
                    // 加时间戳，附加到文件
                    str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + str.ToString();
                    // 生成文件保存目录
                    var log_dir = AppDomain.CurrentDomain.BaseDirectory + "log";
                    if (!Directory.Exists(log_dir))
                    {
                        Directory.CreateDirectory(log_dir);
                    }
                    // 文件路径
                    var fileName = "time-" + DateTime.Today.ToString("yyyyMMdd") + ".txt";
                    fileName = Path.Combine(log_dir, fileName);
                    if (!File.Exists(fileName))
                    {
                        using (StreamWriter sw = File.CreateText(fileName))
                        {
                            sw.WriteLine(str);
                        }
                    }
                    else
                    {
                        using (StreamWriter sw = File.AppendText(fileName))
                        {
                            sw.WriteLine(str);
                        }
                    }
                }
                catch (Exception)
                {
                    // 记录日志过程中发生异常，不能影响业务流程继续
                }
            }
            return;
        }


        /// <summary>
        /// Category overload: logcat becomes the file prefix as given, e.g. "upload" gives upload-
        /// plus the date and .txt, and a null logcat gives a name that starts with the dash. A
        /// prefix that does not form a usable file name makes a file call fail; the failure is
        /// caught and the message is dropped.
        /// </summary>
        public static void info(string logcat, object str) {
            // 多线程锁定
            lock (logLockerInfo)
            {
                try
                {
                    // 加时间戳，附加到文件
                    str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + str.ToString();
                    // 生成文件保存目录
                    var log_dir = AppDomain.CurrentDomain.BaseDirectory + "log";
                    if (!Directory.Exists(log_dir))
                    {
                        Directory.CreateDirectory(log_dir);
                    }
                    // 文件路径
                    var fileName = logcat + "-" + DateTime.Today.ToString("yyyyMMdd") + ".txt";
                    fileName = Path.Combine(log_dir, fileName);
                    if (!File.Exists(fileName))
                    {
                        using (StreamWriter sw = File.CreateText(fileName))
                        {
                            sw.WriteLine(str);
                        }
                    }
                    else
                    {
                        using (StreamWriter sw = File.AppendText(fileName))
                        {
                            sw.WriteLine(str);
                        }
                    }
                }
                catch (Exception)
                {
                    // 记录日志过程中发生异常，不能影响业务流程继续
                }
            }
            return;
        }
    }
}
