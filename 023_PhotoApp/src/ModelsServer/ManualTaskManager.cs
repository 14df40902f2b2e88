/*
 * Holds internal static state: a bool flag and eight strings with no initial values, so they start
 * as false and null until assigned.
 */
using System.IO.Ports;
using System.IO.Pipes;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PhotoApp.UC;

namespace PhotoApp.ModelsServer
{
    class ManualTaskManager
    {
        public static void test()
        {
        }

        /// <summary>
        /// Static with no initializer, so it reads false until assigned.
        /// </summary>
        internal static bool manual_mode_going;
        internal static string manual_group_name;

        internal static string manual_file_init;
        internal static string manual_file_merge;
        internal static string manual_file_merge_ai;
        internal static string manual_video_init;
        internal static string manual_video_cut;
        internal static string manual_file_merge_print;
        internal static string manual_file_merge_fore;
    }
}
