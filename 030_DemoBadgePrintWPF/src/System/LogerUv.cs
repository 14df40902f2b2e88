using System.IO;

namespace System
{
    /// <summary>
    /// This program's own logger (the "Uv" copy of the other tools' System.Loger): one line per call,
    /// appended to a per-day file under "log" in the base directory; it never throws to the caller.
    /// </summary>
    internal static class LogerUv
    {
        static readonly object logLocker = new object();

        public static void error(object str) { write("error", str); }

        public static void info(object str) { write("info", str); }

        /// <summary>
        /// The category names the file, e.g. "uv-msg" gives "uv-msg-20240105.txt".
        /// </summary>
        public static void info(string logcat, object str) { write(logcat, str); }

        static void write(string kind, object str)
        {
            lock (logLocker)
            {
                try
                {
                    string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + str;
                    string baseDir = AppDomain.CurrentDomain.BaseDirectory + "log";
                    if (!Directory.Exists(baseDir)) Directory.CreateDirectory(baseDir);
                    string path = Path.Combine(baseDir, kind + "-" + DateTime.Today.ToString("yyyyMMdd") + ".txt");
                    File.AppendAllText(path, line + Environment.NewLine);
                }
                catch (Exception)
                {
                }
            }
        }
    }
}
