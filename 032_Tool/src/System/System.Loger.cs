/*
 * Writes timestamped lines to per-category text files in a log folder under the application's base
 * directory, with one file per category per day. error, info and ev send their messages to the
 * categories "error", "info" and "ev" through one locked method, which fills a per-category buffer
 * and appends that buffer to the file once it is full. saveall writes each category's buffer to
 * the path recorded when that category was first seen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.IO;

namespace System
{
    public static class Loger
    {
        //log
        static object logLockerInfo = new object();
        /// <summary>
        /// Both fields hold the latest formatted message of any category, including errors.
        /// </summary>
        internal static string log_last_all = "";
        internal static string log_last_info = "";
        internal static string log_last_err = "";

        public static bool is_newui = false;




        static Dictionary<string, string[]> log_arr_info = new Dictionary<string, string[]>();
        static Dictionary<string, int> log_idx_info = new Dictionary<string, int>();
        static Dictionary<string, string> log_path_info = new Dictionary<string, string>();
        /// <summary>
        /// This is the buffer length per category. At 1, each message moves the index from 0 to 1,
        /// reaches the limit, is written at once, and the index is reset to 0.
        /// </summary>
        static int log_arr_count = 1;

        static DateTime dtlast = DateTime.MinValue;

        /// <summary>
        /// 异常日志
        /// </summary>
        /// <param name="str"></param>
        public static void error(object str)
        {
            info("error", str);
        }

        /// <summary>
        /// 普通信息日志
        /// </summary>
        /// <param name="str"></param>
        public static void info(object str)
        {
            // Only info messages are echoed to the console when a debugger is attached; error and
            // ev messages are not.
            if (Debugger.IsAttached)
            {
                Console.WriteLine(str.ToString());
            }
            info("info", str);
        }

        /// <summary>
        /// 事件日志
        /// </summary>
        /// <param name="str"></param>
        public static void ev(object str)
        {
            info("ev", str);
        }

        public static string[] lns_all = new string[0];







        /// <summary>
        /// dispose之前执行，保存日志
        /// </summary>
        public static void saveall()
        {
            try
            {

                // Each known category is written with its whole buffer and has its index reset to
                // 0. An exception ends the loop, so any category after the failing one is not
                // written.
                foreach (var logcat in log_arr_info.Keys)
                {
                    log_idx_info[logcat] = 0;

                    // This is the path stored at first use, so after midnight saveall still writes
                    // to the earlier day's file.
                    string logFilePath = log_path_info[logcat];
                    //不存在
                    if (!File.Exists(logFilePath))
                    {
                        //创建文件
                        using (StreamWriter sw = File.CreateText(logFilePath))
                        {
                            // A new file gets the lines joined with CRLF plus a trailing CRLF; an
                            // existing file gets them through AppendAllLines, which also ends each
                            // line with a newline.
                            sw.Write(string.Join("\r\n", log_arr_info[logcat]) + "\r\n");
                        }
                    }
                    else
                    {
                        File.AppendAllLines(logFilePath, log_arr_info[logcat]);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public static void info(string logcat, object str)
        {
            // A single lock covers all categories, so calls from several threads cannot interleave
            // their buffer updates.
            lock (logLockerInfo)
            {
                try
                {
                    // A null str throws here, and the empty catch drops that message.
                    var msg = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + str.ToString();
                    log_last_info = msg;
                    log_last_all = msg;

                    var logFileDir = AppDomain.CurrentDomain.BaseDirectory + "log";
                    if (!Directory.Exists(logFileDir))
                        Directory.CreateDirectory(logFileDir);

                    // The file name is the category, a dash and today's date, for example
                    // error-yyyyMMdd.txt, so each day starts a new file.
                    var logFileName = logcat + "-" + DateTime.Today.ToString("yyyyMMdd") + ".txt";
                    var logFilePath = Path.Combine(logFileDir, logFileName);

                    //如果没有初始化这个日志
                    if (!log_arr_info.ContainsKey(logcat))
                    {
                        log_arr_info[logcat] = new string[log_arr_count];
                        log_idx_info[logcat] = 0;
                        log_path_info[logcat] = logFilePath;
                    }

                    //放入数组
                    log_arr_info[logcat][log_idx_info[logcat]] = msg;
                    log_idx_info[logcat]++;

                    //超出，写入文件
                    if (log_idx_info[logcat] >= log_arr_count)
                    {
                        log_idx_info[logcat] = 0;
                        //不存在
                        if (!File.Exists(logFilePath))
                        {
                            //创建文件
                            using (StreamWriter sw = File.CreateText(logFilePath))
                            {
                                sw.Write(string.Join("\r\n", log_arr_info[logcat]) + "\r\n");
                            }
                        }
                        else
                        {
                            File.AppendAllLines(logFilePath, log_arr_info[logcat]);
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
