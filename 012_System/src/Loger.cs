/*
 * Appends timestamped lines to per-day text files in a "log" folder under the application's base
 * directory, one file per category: error, info, time, or a caller-given name. All four writers
 * follow the same steps: stamp the message, make sure the folder exists, build the day's file
 * name, then create or append. They share a single lock, so writes made through this class from
 * different threads never interleave. Any failure inside a writer is swallowed, so logging never
 * throws back to the caller.
 */
using System;
using System.IO;

namespace System
{
    public static class Loger
    {
        /// <summary>
        /// The one lock taken by every writer, including writers that target different files. It
        /// orders writes only within this process.
        /// </summary>
        static object logLockerInfo = new object();

        /// <summary>
        /// error(object str)
        /// </summary>
        public static void error(object str)
        {
            lock (Loger.logLockerInfo)
            {
                // Any exception here is caught and discarded, so the line is lost without notice.
                // This covers a locked file, missing rights, or a null message.
                try
                {
                    // The prefix reads the local clock down to milliseconds, followed by one
                    // space. A null str throws at ToString and ends up in the empty catch.
                    str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + str.ToString();
                    string baseDir = AppDomain.CurrentDomain.BaseDirectory + "log";
                    // The folder is created on the first write, so no setup call is needed before
                    // logging.
                    if (!Directory.Exists(baseDir))
                    {
                        Directory.CreateDirectory(baseDir);
                    }
                    // The file name is "error-" plus eight digits for year, month and day, so each
                    // calendar day starts a new file. This reads the clock again, apart from the
                    // timestamp above, so a call that runs across midnight can place a line
                    // stamped on one day into the next day's file.
                    var fileName = "error-" + DateTime.Today.ToString("yyyyMMdd") + ".txt";

                    string path = Path.Combine(baseDir, fileName);

                    // A missing file is created holding this first line; otherwise the line is
                    // added to the end. Either way the writer is disposed, which closes the file
                    // before the lock is released.
                    if (!File.Exists(path))
                    {
                        using (StreamWriter sw = File.CreateText(path))
                        {
                            sw.WriteLine(str);
                        }
                    }
                    else
                    {
                        using (StreamWriter sw = File.AppendText(path))
                        {
                            sw.WriteLine(str);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// info(object str)
        /// </summary>
        public static void info(object str)
        {
            lock (Loger.logLockerInfo)
            {
                try
                {
                    // The same steps as error, but the lines go to the "info-" daily file.
                    str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + str.ToString();
                    string baseDir = AppDomain.CurrentDomain.BaseDirectory + "log";
                    if (!Directory.Exists(baseDir))
                    {
                        Directory.CreateDirectory(baseDir);
                    }
                    var fileName = "info-" + DateTime.Today.ToString("yyyyMMdd") + ".txt";

                    string path = Path.Combine(baseDir, fileName);

                    if (!File.Exists(path))
                    {
                        using (StreamWriter sw = File.CreateText(path))
                        {
                            sw.WriteLine(str);
                        }
                    }
                    else
                    {
                        using (StreamWriter sw = File.AppendText(path))
                        {
                            sw.WriteLine(str);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }
        /// <summary>
        /// time(object str)
        /// </summary>
        public static void time(object str)
        {
            lock (Loger.logLockerInfo)
            {
                try
                {
                    // The same steps as error, but the lines go to the "time-" daily file.
                    str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + str.ToString();
                    string baseDir = AppDomain.CurrentDomain.BaseDirectory + "log";
                    if (!Directory.Exists(baseDir))
                    {
                        Directory.CreateDirectory(baseDir);
                    }
                    var fileName = "time-" + DateTime.Today.ToString("yyyyMMdd") + ".txt";

                    string path = Path.Combine(baseDir, fileName);

                    if (!File.Exists(path))
                    {
                        using (StreamWriter sw = File.CreateText(path))
                        {
                            sw.WriteLine(str);
                        }
                    }
                    else
                    {
                        using (StreamWriter sw = File.AppendText(path))
                        {
                            sw.WriteLine(str);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        public  static void info(string logcat, object str)
        {
            lock (Loger.logLockerInfo)
            {
                try
                {
                    str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + str.ToString();
                    string baseDir = AppDomain.CurrentDomain.BaseDirectory + "log";
                    if (!Directory.Exists(baseDir))
                    {
                        Directory.CreateDirectory(baseDir);
                    }
                    // logcat is used verbatim as the file prefix. For example, "db" gives "db-"
                    // plus the date digits. A null logcat concatenates as empty, which gives a
                    // file named "-" plus the date digits.
                    var fileName = logcat + "-" + DateTime.Today.ToString("yyyyMMdd") + ".txt";

                    string path = Path.Combine(baseDir, fileName);

                    if (!File.Exists(path))
                    {
                        using (StreamWriter sw = File.CreateText(path))
                        {
                            sw.WriteLine(str);
                        }
                    }
                    else
                    {
                        using (StreamWriter sw = File.AppendText(path))
                        {
                            sw.WriteLine(str);
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Starts at DateTime.MinValue.
        /// </summary>
        private static DateTime dtlast = DateTime.MinValue;
        /// <summary>
        /// Starts as an empty array rather than null, so reading its Length needs no null check.
        /// </summary>
        public static string[] lns_all = new string[] { };


    }
}
