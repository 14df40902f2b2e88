/*
 * Appends timestamped lines to per-day text files in a log folder under the application base
 * directory: info writes to info-still-yyyyMMdd.txt and error writes to error-yyyyMMdd.txt. Both
 * methods share one lock, so writes through this class never interleave, and every failure is
 * swallowed so that logging never throws to the caller.
 */
using System;
using System.IO;

namespace System
{
    public static class LogerStill
    {

        public static void info(object str)
        {

            lock (logLockerInfo)
            {
                try
                {
                    // A null argument makes ToString throw; the empty catch absorbs it, so the
                    // message is silently dropped.
                    str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + str.ToString();

                    string fodirec_log = AppDomain.CurrentDomain.BaseDirectory + "log";
                    if (!System.IO.Directory.Exists(fodirec_log)) System.IO.Directory.CreateDirectory(fodirec_log);

                    // The file name uses only the date while the line prefix uses time to
                    // milliseconds, so each day starts a new file.
                    string _fileNameNoExt = "info-still-" +
                        DateTime.Today.ToString("yyyyMMdd")
                          + ".txt";
                    string fullpath = System.IO.Path.Combine(fodirec_log, _fileNameNoExt);
                    // The first write of the day creates the file and later writes append to it.
                    // Each call opens and closes the file, so nothing stays open between calls.
                    if (!System.IO.File.Exists(fullpath))
                    {
                        using (StreamWriter sw = System.IO.File.CreateText(fullpath))
                        {
                            sw.WriteLine(str);
                        }
                    }
                    else
                    {
                        using (StreamWriter sw = System.IO.File.AppendText(fullpath))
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
        public static void error(object str)
        {
            lock (logLockerInfo)
            {
                try
                {
                    // Uses the same timestamp prefix and null handling as info.
                    str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + str.ToString();

                    string fodirec_log = AppDomain.CurrentDomain.BaseDirectory + "log";
                    if (!System.IO.Directory.Exists(fodirec_log)) System.IO.Directory.CreateDirectory(fodirec_log);


                    string _fileNameNoExt = "error-" +
                        DateTime.Today.ToString("yyyyMMdd")
                          + ".txt";
                    string fullpath = System.IO.Path.Combine(fodirec_log, _fileNameNoExt);
                    if (!System.IO.File.Exists(fullpath))
                    {
                        using (StreamWriter sw = System.IO.File.CreateText(fullpath))
                        {
                            sw.WriteLine(str);
                        }
                    }
                    else
                    {
                        using (StreamWriter sw = System.IO.File.AppendText(fullpath))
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
        /// This single lock is shared by info and error and serializes all log writes in this
        /// class.
        /// </summary>
        static object logLockerInfo = new object();

    }

}
