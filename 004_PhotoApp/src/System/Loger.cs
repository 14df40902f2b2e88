/*
 * Buffers and writes timestamped text log lines, one file per category, in a folder under the
 * application's base directory. The public helpers (error, warn, debug, info, ev and the
 * detail-group variants) all end in info_common. info_common checks the global switches, formats
 * the line, stores it in a per-category array and writes the array to disk when it fills. The
 * three dictionaries below share one key, the category, and are written under the lock in
 * info_common; saveall writes out what they hold.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace System
{
    public static class Loger
    {
        private static object logLockerInfo = new object(); // 充当block lock key的角色
        /// <summary>
        /// These hold the most recent formatted line; info_common sets both for every line it
        /// accepts, whatever its category.
        /// </summary>
        internal static string log_last_all = "";
        internal static string log_last_info = "";
        internal static string log_last_err = "";
        /// <summary>
        /// log_info gates every write, because info_common returns early when it is false; error,
        /// warn and debug check no switch themselves, so they also write nothing then.
        /// </summary>
        public static bool log_info = false;
        public static bool log_event = false;
        public static bool log_notcloseserver = false;
        public static bool log_useexistsserver = false;
        public static bool log_test = false;
        public static bool log_sim_pho = false;
        public static bool log_local = false;
        public static bool log_sim_upld = false;
        public static bool log_sim_merge = false;
        public static bool log_logmethod = false;
        public static bool tip_ui_ok = true;
        public static bool tip_ui_error = true;
        public static bool tip_ui_waning = false;
        public static bool tip_back_ok = false;
        public static bool tip_back_error = false;
        public static bool tip_back_waning = false;
        public static bool tip_event_to_uiok = false;
        public static bool is_newui = false;

        public static void error(object str)
        {
            info("error", str);
        }
        public static void info(object str)
        {
            if (!log_info)
            {
                return;
            }
            info("info", str);

        }

        public static void ev(object str)
        {
            // Writing needs log_event here and also log_info inside info_common.
            if (!log_event)
            {
                return;
            }
            info("ev", str);

        }
        /// <summary>
        /// These hold each category's array of pending lines, the next free slot in it, and the
        /// file path recorded when the category was first seen.
        /// </summary>
        private static Dictionary<string, string[]> log_arr_info = new Dictionary<string, string[]>();
        private static Dictionary<string, int> log_idx_info = new Dictionary<string, int>();
        private static Dictionary<string, string> log_path_info = new Dictionary<string, string>();
        /// <summary>
        /// This is the buffer size; at 1, every accepted line fills the buffer and goes to disk at
        /// once.
        /// </summary>
        private static int log_arr_count = 1;

        /// <summary>
        /// Writes each category's whole array to its recorded path and rewinds its index, creating
        /// the file if it is absent; any exception ends the loop silently, so the remaining
        /// categories are not written.
        /// </summary>
        public static void saveall()
        {
            try
            {
                foreach (string key in log_arr_info.Keys)
                {
                    log_idx_info[key] = 0;
                    // This is the path stored at the category's first line, so for dated files it
                    // keeps the first day's name.
                    string path = log_path_info[key];
                    if (!File.Exists(path))
                    {
                        using (StreamWriter sw = File.CreateText(path))
                        {
                            sw.WriteLine(String.Join("\r\n", log_arr_info[key]));
                        }
                    }
                    else
                    {
                        File.AppendAllLines(path, log_arr_info[key]);
                    }
                }
            }
            catch (Exception ee)
            {
            }
        }
        public static void info(string logcat, object str)
        {
            info_common("log", logcat, str);
        }
        /// <summary>
        /// No date suffix is added, so every day of a category goes to one file named after the
        /// category.
        /// </summary>
        public static void info_detail_group(string logcat, object str)
        {
            info_common("log", logcat, str, false);
        }
        /// <summary>
        /// The log of one API task group (the category names the group and the call), one file per
        /// category as info_detail_group writes.
        /// </summary>
        public static void info_detail_group_api(string logcat, object str)
        {
            info_common("log", logcat, str, false);
        }
        public static void warn(object str)
        {
            info("warn", str);
        }
        public static void debug(object str)
        {
            info("debug", str);
        }
        /// <summary>
        /// The text is formatted before any switch is checked, so a bad format string throws to the
        /// caller even with logging off.
        /// </summary>
        public static void debug(string format, params object[] args)
        {
            info("debug", string.Format(format, args));
        }
        /// <summary>
        /// Switched off and on from the simulation panel; while off, nothing is written.
        /// </summary>
        public static bool enable = true;
        /// <summary>
        /// dirname is joined to the base directory by plain concatenation; enable_time_tail adds
        /// the day to the file name.
        /// </summary>
        private static void info_common(string dirname, string logcat, object str, bool enable_time_tail = true)
        {
            if (!log_info || !enable)
            {
                return;
            }
            // Lines in these two categories are always dropped.
            if (logcat == "img.dec") return;
            if (logcat == "click") return;

            lock (logLockerInfo)
            {

                try
                {
                    // A null str throws here, and the catch below discards that line.
                    string msg = String.Format("{0}", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + str.ToString());

                    log_last_info = msg;
                    log_last_all = msg;
                    String appPath = AppDomain.CurrentDomain.BaseDirectory;
                    string log_dir = appPath + dirname;
                    if (!Directory.Exists(log_dir))
                    {
                        Directory.CreateDirectory(log_dir);
                    }
                    string fname = logcat;
                    // For example, category warn gives warn-yyyyMMdd.txt with today's date, so a
                    // new file starts each day.
                    if (enable_time_tail) fname += "-" + DateTime.Today.ToString("yyyyMMdd");
                    fname += ".txt";
                    var path = System.IO.Path.Combine(log_dir, fname);
                    // The first line of a category creates its buffer at index 0 and fixes the
                    // path that saveall uses later.
                    if (!log_arr_info.ContainsKey(logcat))
                    {
                        log_arr_info[logcat] = new string[log_arr_count];
                        log_idx_info[logcat] = 0;
                        log_path_info[logcat] = path;
                    }
                    // With log_arr_count 1, the line goes to slot 0, the index becomes 1 and
                    // reaches the limit, rewinds to 0, and the one-line array is written.
                    log_arr_info[logcat][log_idx_info[logcat]] = msg;
                    log_idx_info[logcat]++;
                    if (log_idx_info[logcat] >= log_arr_count)
                    {
                        log_idx_info[logcat] = 0;
                        // A new file gets the joined lines plus a line break, and an existing one
                        // gets each line appended with its own break, so the text matches.
                        if (!File.Exists(path))
                        {
                            using (StreamWriter sw = File.CreateText(path))
                            {
                                sw.WriteLine(String.Join("\r\n", log_arr_info[logcat]));
                            }
                        }
                        else
                        {
                            File.AppendAllLines(path, log_arr_info[logcat]);
                        }
                    }
                }
                catch (Exception ee)
                {
                }
            }

        }
        private static DateTime dtlast = DateTime.MinValue;
        public static List<string> lns_all = new List<string>();
    }
}
