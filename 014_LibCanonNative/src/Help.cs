/*
 * Appends timestamped text lines to per-day log files under a "log" folder next to the
 * application's base directory, with one file series for errors and one for info. Both methods
 * share one lock, so writes from any thread in the process run one at a time, and each call opens
 * and closes its file. Failures are swallowed, so logging never throws to the caller.
 */
using System;
using Lib.CanonNative;

namespace Lib.CanonNative
{
    public class RemoteHelper
    {
        public RemoteHelper()
        {
        }
    }
}

namespace System
{
    public static class LogerCanon
    {
        /// <summary>
        /// Shared by error and info, so an error write and an info write wait for each other even
        /// though they go to different files.
        /// </summary>
        private static Object logLockerInfo = new Object();
        private static DateTime dtlast = DateTime.MinValue;
        public static string[] lns_all = new string[0];
        public static void error(Object str)
        { 
            lock (logLockerInfo)
            {
                try
                {
                    // A null argument throws here and is dropped by the catch, so nothing is
                    // written for it.
                    str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + str.ToString();

                    // The folder name is appended to the base directory string without adding a
                    // separator.
                    string logDirectory = AppDomain.CurrentDomain.BaseDirectory + "log";
                    if (!System.IO.Directory.Exists(logDirectory))
                    {
                        System.IO.Directory.CreateDirectory(logDirectory);
                    }
                    // The date in the name is four-digit year, month and day, so the first write
                    // after midnight starts a new file.
                    var fileName = "camera-error-" + DateTime.Today.ToString("yyyyMMdd") + ".txt";
                    var filePath = System.IO.Path.Combine(logDirectory, fileName);
                    // The first line of the day creates the file, and later lines are appended to
                    // it.
                    if (!System.IO.File.Exists(filePath))
                    {
                        using (System.IO.StreamWriter sw = System.IO.File.CreateText(filePath))
                        {
                            sw.WriteLine(str);
                        }
                    }
                    else
                    {
                        using (System.IO.StreamWriter sw = System.IO.File.AppendText(filePath))
                        {
                            sw.WriteLine(str);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, such as a locked file or missing write permission, ends the
                    // call silently and the line is lost.
                    return ;
                }
            }
        }
        /// <summary>
        /// Follows error step for step, except that the file name prefix is "camera-info-".
        /// </summary>
        public static void info(Object str)
        {
            lock (logLockerInfo)
            {
                try
                {
                    str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + str.ToString();

                    string logDirectory = AppDomain.CurrentDomain.BaseDirectory + "log";
                    if (!System.IO.Directory.Exists(logDirectory))
                    {
                        System.IO.Directory.CreateDirectory(logDirectory);
                    }
                    var fileName = "camera-info-" + DateTime.Today.ToString("yyyyMMdd") + ".txt";
                    var filePath = System.IO.Path.Combine(logDirectory, fileName);
                    if (!System.IO.File.Exists(filePath))
                    {
                        using (System.IO.StreamWriter sw = System.IO.File.CreateText(filePath))
                        {
                            sw.WriteLine(str);
                        }
                    }
                    else
                    {
                        using (System.IO.StreamWriter sw = System.IO.File.AppendText(filePath))
                        {
                            sw.WriteLine(str);
                        }
                    }
                }
                catch (Exception ex)
                {
                    return ;
                }
            }
        }
    }
}
