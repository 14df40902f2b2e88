using Newtonsoft.Json;
using PhotoApp.Models;
using System.Collections.Concurrent;

namespace System
{
    public static partial class StaticTool
    {
        /// <summary>
        /// AI jobs by task id, with their payment-wait state.
        /// </summary>
        internal static ConcurrentDictionary<string, PendingJob> pending_job_dict = new ConcurrentDictionary<string, PendingJob>();

        /// <summary>
        /// Records (or replaces) the pending AI job of a task.
        /// </summary>
        internal static void AiUpdateByPendingJobTask(string taskUid, PendingJob job)
        {
            if (string.IsNullOrWhiteSpace(taskUid) || job == null) return;
            pending_job_dict[taskUid] = job;
        }

        /// <summary>
        /// DeepCopy of an object into its own type, for the calls that give no type argument
        /// (StaticTool.DeepCopy(item)); the same JSON copy as DeepCopy&lt;T&gt;(object).
        /// </summary>
        public static T DeepCopy<T>(this T obj)
        {
            return DeepCopy<T>((object)obj);
        }

        /// <summary>
        /// string.Format with the string as the format.
        /// </summary>
        public static string FormatTo(this string fmt, params object[] args)
        {
            return string.Format(fmt, args);
        }

        /// <summary>
        /// Wraps the text in double quotes (a command-line argument with spaces).
        /// </summary>
        public static string AddYinhaoLeftRig(this string str)
        {
            return "\"" + str + "\"";
        }

        public static bool IsNotNullOrEmptyOrWhiteSpace(this string str)
        {
            return !string.IsNullOrWhiteSpace(str);
        }

        /// <summary>
        /// Sets the key to the value, adding it when missing.
        /// </summary>
        public static void AddOrUpdate(this Collections.Generic.Dictionary<string, string> dict, string key, string val)
        {
            dict[key] = val;
        }

        /// <summary>
        /// The object as T (null when it is not a T).
        /// </summary>
        public static T As<T>(this object obj) where T : class
        {
            return obj as T;
        }

        /// <summary>
        /// Sets the text of a (UWP) text box.
        /// </summary>
        public static void put_Text(this global::Windows.UI.Xaml.Controls.TextBox tb, string text)
        {
            tb.Text = text;
        }

        /// <summary>
        /// Logs the exception as an error.
        /// </summary>
        public static void error(this Exception ex)
        {
            Loger.error(ex);
        }
    }
}
