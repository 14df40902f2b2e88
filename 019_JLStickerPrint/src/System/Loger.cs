/*
 * Appends timestamped text lines to a per-day file named yyyyMMdd.txt in a log folder under the
 * application base directory. After each write it keeps the last line in log_last_all, which
 * callers copy into their message right after calling info. A single lock serialises writers. Any
 * failure is swallowed, and log_last_all then keeps its earlier value.
 */
using System;
using System.IO;

namespace System
{
    public static class Loger
    {
        private static object logLocker = new object();
        public static string log_last_all = "";
        public static void info(object str)
        {
            lock (logLocker)
            {
                try
                {
                    // A null argument makes ToString throw. The catch swallows that, so nothing is
                    // written and log_last_all is left unchanged.
                    str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + str.ToString();
                    var path = AppDomain.CurrentDomain.BaseDirectory + "log";
                    if (!Directory.Exists(path))
                        Directory.CreateDirectory(path);
                    var name = DateTime.Today.ToString("yyyyMMdd") + ".txt";
                    var logFile = Path.Combine(path, name);
                    // CreateText and AppendText both end with the line at the end of the file. The
                    // two branches differ only in whether the file already existed.
                    if (!File.Exists(logFile))
                    {
                        //Create a file to write to.
                        using (StreamWriter sw = File.CreateText(logFile))
                        {
                            sw.WriteLine(str);
                            log_last_all = str.ToString();
                        }
                    }
                    else
                    {
                        using (StreamWriter sw = File.AppendText(logFile))
                        {
                            sw.WriteLine(str);
                            log_last_all = str.ToString();
                        }
                    }
                }
                catch (Exception)
                {

                }
            }

        }
    }
}
