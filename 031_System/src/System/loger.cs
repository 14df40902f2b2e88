/*
 * Appends timestamped lines to per-day text files in a "log" folder under the application's base
 * directory. Each public method builds the same line: a local time stamp to the millisecond, a
 * space, then the message. It writes that line to a file named from a category prefix and today's
 * date as yyyyMMdd, creating the folder and file when they are missing. All methods lock the same
 * object, so lines from different threads are written one at a time across every category. Each
 * method catches and drops any exception, so logging never throws to its caller.
 */
using System;
using System.IO;
using System.Net.Mail;
using System.Runtime.CompilerServices;

namespace System
{
    /// <summary>
    /// Called as Loger.error, Loger.info and Loger.time, and also through the using static import
    /// in the seal tool.
    /// </summary>
    public static class Loger
    {
        //线程锁
        private static object logLockerInfo = new object();

        private static DateTime dtlast = DateTime.MinValue;

        public static string[] lns_all = new string[0];

        /// <summary>
        /// Writes to error-yyyyMMdd.txt; the other three methods repeat these steps with a
        /// different file prefix.
        /// </summary>
        public static void error(object str)
        {
            lock (logLockerInfo)
            {
                try
                {
                    // A null message makes ToString throw before any file is touched; the catch
                    // below drops that exception, so nothing is logged.
                    str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + str.ToString();
                    string path = AppDomain.CurrentDomain.BaseDirectory + @"log";
                    if (!Directory.Exists(path))
                        Directory.CreateDirectory(path);
                    // The day comes from DateTime.Today, so a new file begins at local midnight
                    // and each file holds exactly one day.
                    string logName = "error-" + DateTime.Today.ToString("yyyyMMdd") + ".txt";
                    string logFile = Path.Combine(path, logName);
                    // The first line of the day creates the file and later lines append to it.
                    // Each write uses its own writer, disposed right after, so no file stays open
                    // between calls.
                    if (!File.Exists(logFile))
                    {
                        using (StreamWriter sw = File.CreateText(logFile))
                        {
                            sw.WriteLine(str);
                        }
                    }
                    else
                    {
                        using (StreamWriter sw = File.AppendText(logFile))
                        {
                            sw.WriteLine(str);
                        }
                    }
                }
                catch (Exception ex)
                {

                }
            }
        }
        /// <summary>
        /// Same steps as error, writing to the info- file.
        /// </summary>
        public static void info(object str)
        {
            lock (logLockerInfo)
            {
                try
                {
                    str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + str.ToString();
                    string path = AppDomain.CurrentDomain.BaseDirectory + @"log";
                    if (!Directory.Exists(path))
                        Directory.CreateDirectory(path);
                    string logName = "info-" +DateTime.Today.ToString("yyyyMMdd") + ".txt";
                    string logFile = Path.Combine(path, logName);
                    if (!File.Exists(logFile))
                    {
                        using (StreamWriter sw = File.CreateText(logFile))
                        {
                            sw.WriteLine(str);
                        }
                    }
                    else
                    {
                        using (StreamWriter sw = File.AppendText(logFile))
                        {
                            sw.WriteLine(str);
                        }
                    }
                }
                catch (Exception ex)
                {

                }
            }
        }


        /// <summary>
        /// Same steps again, with the time- prefix.
        /// </summary>
        public static void time(object str)
        {
            lock (logLockerInfo)
            {
                try
                {
                    str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + str.ToString();
                    string path = AppDomain.CurrentDomain.BaseDirectory + @"log";
                    if (!Directory.Exists(path))
                        Directory.CreateDirectory(path);
                    string logName = "time-" + DateTime.Today.ToString("yyyyMMdd") + ".txt";
                    string logFile = Path.Combine(path, logName);
                    if (!File.Exists(logFile))
                    {
                        using (StreamWriter sw = File.CreateText(logFile))
                        {
                            sw.WriteLine(str);
                        }
                    }
                    else
                    {
                        using (StreamWriter sw = File.AppendText(logFile))
                        {
                            sw.WriteLine(str);
                        }
                    }
                }
                catch (Exception ex)
                {

                }
            }
        }

        /// <summary>
        /// The caller picks the file prefix: info("seal", msg) writes to seal-yyyyMMdd.txt, and a
        /// logcat of "error" or "info" shares the file of those methods.
        /// </summary>
        public static void info(string logcat, object str)
        {
            lock (logLockerInfo)
            {
                try
                {
                    str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + str.ToString();
                    string path = AppDomain.CurrentDomain.BaseDirectory + @"log";
                    if (!Directory.Exists(path))
                        Directory.CreateDirectory(path);
                    string logName = logcat + "-" + DateTime.Today.ToString("yyyyMMdd") + ".txt";
                    string logFile = Path.Combine(path, logName);
                    if (!File.Exists(logFile))
                    {
                        using (StreamWriter sw = File.CreateText(logFile))
                        {
                            sw.WriteLine(str);
                        }
                    }
                    else
                    {
                        using (StreamWriter sw = File.AppendText(logFile))
                        {
                            sw.WriteLine(str);
                        }
                    }
                }
                catch (Exception ex)
                {

                }
            }
        }
        
    }
}
