/*
 * Appends each message, prefixed with a timestamp, to a per-day text file in a log folder under
 * the application's base directory, creating the folder and the file when they are missing. The
 * lock serializes writers so lines from several threads do not interleave, and laststr keeps the
 * most recently written line. Any failure, including a null message whose ToString throws, is
 * swallowed, so logging never throws to callers.
 */
using System;
using System.IO;

namespace System
{
    public static class Loger
    {
        private static object logLocker = new object();
        public static string laststr = "";
        public static void info(object str)
        {
            lock (logLocker)
            {
                try
                {
                    str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + str.ToString();
                    string basePath = AppDomain.CurrentDomain.BaseDirectory + "log";
                    if (!Directory.Exists(basePath))
                    {
                        Directory.CreateDirectory(basePath);
                    }
                    // One file per calendar day, named from today's date.
                    string newlogfilename = DateTime.Today.ToString("yyyyMMdd") + ".txt";
                    string newlogfiletruepath = Path.Combine(basePath, newlogfilename);
                    if (!File.Exists(newlogfiletruepath))
                    {
                        using (StreamWriter sw = File.CreateText(newlogfiletruepath))
                        {
                            sw.WriteLine(str);
                            laststr = str.ToString();
                        }
                    }
                    else
                    {
                        using (StreamWriter sw = File.AppendText(newlogfiletruepath))
                        {
                            sw.WriteLine(str);
                            laststr = str.ToString();
                        }
                    }
                }
                catch (Exception)
                { }
            }
        }
    }
}
