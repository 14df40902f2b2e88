/*
 * Holds the shared in-memory print task list and routes single-image task creation and service
 * checks to the manual or automatic helper by the ModeAuto setting. The list is guarded by
 * QueueSync: Snapshot copies it for readers, while ReplaceTasks, InsertTask and ClearTasks change
 * it under the lock and then ask the manual queue control, when one exists, to refresh.
 * FileUploadMethold reads the upload type from settings and gives 0 while settings are not loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Demo.BadgePrint.WPF.Pages;

namespace Demo.BadgePrint.WPF.Tool
{
    /// <summary>
    /// 队列打印
    /// </summary>
    public static class QueuePrintHelper
    {
        /// <summary>
        /// 任务列表（内存缓存）
        /// </summary>
        public static List<ImportPrtTaskInfo> curr_import_prt_lst = new List<ImportPrtTaskInfo>();
        /// <summary>
        /// Every list operation below takes this lock, and ReplaceTasks swaps the list reference
        /// under it.
        /// </summary>
        internal static readonly object QueueSync = new object();

        /// <summary>
        /// 本地文件服务地址
        /// </summary>
        public static string LocalFileServerUrl = "http://localhost:18080";

        /// <summary>
        /// 文件上传方式
        /// </summary>
        public static int FileUploadMethold
        {
            get
            {
                if (AppSettingsManager.Instance == null || AppSettingsManager.Instance.Settings == null || AppSettingsManager.Instance.Settings.MainWindow == null)
                    return 0;
                return AppSettingsManager.Instance.Settings.MainWindow.UploadType;
            }
        }

        /// <summary>
        /// Returns a copy so callers can enumerate it without holding the lock; the task objects in
        /// it are still shared.
        /// </summary>
        internal static List<ImportPrtTaskInfo> Snapshot()
        {
            lock (QueueSync)
            {
                return curr_import_prt_lst.ToList();
            }
        }

        internal static void ReplaceTasks(List<ImportPrtTaskInfo> tasks)
        {
            lock (QueueSync)
            {
                curr_import_prt_lst = tasks ?? new List<ImportPrtTaskInfo>();
            }
            // The refresh runs after the lock is released, so the UI reload never holds QueueSync.
            UC_PrtFast_Queue_Simple_Manual.instance?.Refresh_Data_Source();
        }

        internal static void InsertTask(ImportPrtTaskInfo task)
        {
            lock (QueueSync)
            {
                curr_import_prt_lst.Insert(0, task);
                // shownumber counts down from the head: with three tasks after the insert, the new
                // task at index 0 gets "3" and the oldest gets "1".
                for (int i = 0; i < curr_import_prt_lst.Count; i++) curr_import_prt_lst[i].shownumber = (curr_import_prt_lst.Count - i).ToString();
            }
            UC_PrtFast_Queue_Simple_Manual.instance?.Refresh_Data_Source();
        }

        internal static void ClearTasks()
        {
            lock (QueueSync)
            {
                curr_import_prt_lst.Clear();
            }
            UC_PrtFast_Queue_Simple_Manual.instance?.Refresh_Data_Source();
        }

        /// <summary>
        /// 添加单张图片打印任务
        /// </summary>
        public static ImportPrtTaskInfo Add_One_Img_Task(string imgpath, string uniqueuecode = "", string holeid = "", string nfcurl = "")
        {
            // Returns null before reading the mode when settings or the manual helper instance are
            // missing.
            if (AppSettingsManager.Instance == null || AppSettingsManager.Instance.Settings == null || AppSettingsManager.Instance.Settings.MainWindow == null || QueuePrintHelper_Manual.instance == null)
                return null;

            bool modeauto = AppSettingsManager.Instance.Settings.MainWindow.ModeAuto;  //是否自动模式
            if (!modeauto)
            {
                return QueuePrintHelper_Manual.instance.Add_One_Img_Task(imgpath, uniqueuecode, holeid, nfcurl);
            }
            else
            {
                return QueuePrintHelper_Auto.instance.Add_One_Img_Task(imgpath, uniqueuecode, holeid, nfcurl);
            }
        }

        /// <summary>
        /// 检查服务是否正常
        /// </summary>
        /// <returns></returns>
        public static async Task CheckService()
        {
            // Without settings no check runs and the returned task completes at once.
            if (AppSettingsManager.Instance == null || AppSettingsManager.Instance.Settings == null || AppSettingsManager.Instance.Settings.MainWindow == null)
                return;

            bool modeauto = AppSettingsManager.Instance.Settings.MainWindow.ModeAuto;  //是否自动模式
            if (!modeauto)
            {
                await QueuePrintHelper_Manual.CheckService();
            }
            else
            {
                await QueuePrintHelper_Auto.CheckService();
            }
        }
    }
}
