/*
 * Appends timestamped lines to daily text files in a "log" folder under the application base
 * directory, with one file per category and day. Each of the four writing methods builds the line,
 * creates the folder if it is absent, then creates or appends to the file named
 * category-yyyyMMdd.txt. All of them share one static lock, so writes made through this class are
 * serialized across threads. Any exception is caught and dropped, so a failed write leaves no
 * trace and never reaches the caller.
 */
using System;
using System.IO;

namespace System
{
    public static class Loger
    {
        /// <summary>
        /// Writes to error-yyyyMMdd.txt. A message "x" logged at 14:03:07.250 becomes a line of the
        /// form "yyyy-MM-dd 14:03:07.250 x".
        /// </summary>
        public static void error(object str)
        {
            lock (logLockerInfo)
            {
                try
                {
                    // The timestamp is read inside the lock, so lines in one file appear in
                    // timestamp order. A null message throws here, and the catch swallows it, so
                    // nothing is written.
                    str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + str.ToString();

                    string file_path = AppDomain.CurrentDomain.BaseDirectory + "log";
                    if (!Directory.Exists(file_path))
                    {
                        Directory.CreateDirectory(file_path);
                    }

                    // The day for the file name is read separately from the timestamp above. A
                    // line written exactly at midnight can therefore carry the previous day's time
                    // in the next day's file.
                    string file_name = "error-" + DateTime.Today.ToString("yyyyMMdd") + ".txt";//获取当前日志文件名
                    string path = Path.Combine(file_path, file_name);
                    // File.CreateText creates the file, and File.AppendText adds to an existing
                    // one. Each using block closes the writer, so the file is not held open
                    // between calls.
                    if (!File.Exists(path))
                    {
                        using (StreamWriter sw = File.CreateText(path))//创建日志文件
                        {
                            sw.WriteLine(str);
                        }
                    }
                    else
                    {
                        using (StreamWriter sw = File.AppendText(path))//附加到日志文件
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
        /// Same steps as error, but the file is info-yyyyMMdd.txt.
        /// </summary>
        public static void info(object str)
        {
            lock (logLockerInfo)
            {
                try
                {
                    str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + str.ToString();

                    string file_path = AppDomain.CurrentDomain.BaseDirectory + "log";
                    if (!Directory.Exists(file_path))
                    {
                        Directory.CreateDirectory(file_path);
                    }

                    string file_name = "info-" + DateTime.Today.ToString("yyyyMMdd") + ".txt";//获取当前日志文件名
                    string path = Path.Combine(file_path, file_name);
                    if (!File.Exists(path))
                    {
                        using (StreamWriter sw = File.CreateText(path))//创建日志文件
                        {
                            sw.WriteLine(str);
                        }
                    }
                    else
                    {
                        using (StreamWriter sw = File.AppendText(path))//附加到日志文件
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
        /// Same steps as error, but the file is time-yyyyMMdd.txt.
        /// </summary>
        public static void time(object str)
        {
            lock (logLockerInfo)
            {
                try
                {
                    str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + str.ToString();

                    string file_path = AppDomain.CurrentDomain.BaseDirectory + "log";
                    if (!Directory.Exists(file_path))
                    {
                        Directory.CreateDirectory(file_path);
                    }

                    string file_name = "time-" + DateTime.Today.ToString("yyyyMMdd") + ".txt";//获取当前日志文件名
                    string path = Path.Combine(file_path, file_name);
                    if (!File.Exists(path))
                    {
                        using (StreamWriter sw = File.CreateText(path))//创建日志文件
                        {
                            sw.WriteLine(str);
                        }
                    }
                    else
                    {
                        using (StreamWriter sw = File.AppendText(path))//附加到日志文件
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
        /// One lock object for every category, so writing to different files also waits on the same
        /// lock.
        /// </summary>
        private static object logLockerInfo = new object();




        private static DateTime dtlast = DateTime.MinValue;


        public static string[] lns_all = new string[0];


        /// <summary>
        /// The category becomes the file name prefix, so "db" gives db-yyyyMMdd.txt. A null
        /// category gives "-yyyyMMdd.txt", because concatenating null adds nothing. Characters not
        /// allowed in a path make the file calls throw, and the catch drops that message.
        /// </summary>
        public static void info(string logcat, object str)
        {
            lock (logLockerInfo)
            {
                try
                {
                    str = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + str.ToString();

                    string file_path = AppDomain.CurrentDomain.BaseDirectory + "log";
                    if (!Directory.Exists(file_path))
                    {
                        Directory.CreateDirectory(file_path);
                    }

                    string file_name = logcat + "-" + DateTime.Today.ToString("yyyyMMdd") + ".txt";//获取当前日志文件名
                    string path = Path.Combine(file_path, file_name);
                    if (!File.Exists(path))
                    {
                        using (StreamWriter sw = File.CreateText(path))//创建日志文件
                        {
                            sw.WriteLine(str);
                        }
                    }
                    else
                    {
                        using (StreamWriter sw = File.AppendText(path))//附加到日志文件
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
