using Newtonsoft.Json;
using PhotoApp.Models;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PhotoApp
{
    partial class PrintPool
    {
        /// <summary>
        /// The saved print queue (the file delete_print_queue deletes): what is still to print is
        /// offered again at the next start.
        /// </summary>
        private static string file_print_queue { get { return AppDomain.CurrentDomain.BaseDirectory + "cache\\prt.task"; } }

        /// <summary>
        /// Saves a snapshot of every printer's queue.
        /// </summary>
        internal static void save_print_queue()
        {
            lock (save_print_queue_locker)
            {
                try
                {
                    Dictionary<string, List<PrintQueueItemInfo>> snapshot;
                    lock (printer_queue_locker)
                    {
                        snapshot = printer_queue_dict.ToDictionary(a => a.Key, a => a.Value.Where(b => b != null).ToList());
                    }
                    FileNameHelper.CheckDir(file_print_queue);
                    File.WriteAllText(file_print_queue, JsonConvert.SerializeObject(snapshot));
                    Loger.info("成功存储了打印任务，剩余任务份数：" + snapshot.Values.SelectMany(a => a).Where(a => a.pcount > 0).Sum(a => a.pcount));
                }
                catch (Exception ex)
                {
                    Loger.error("存储打印任务时发生了异常：" + ex);
                }
            }
        }

        /// <summary>
        /// Reads the saved print queue; task_count_sum is the number of prints still to do.
        /// </summary>
        internal static Dictionary<string, List<PrintQueueItemInfo>> get_print_queue(out int task_count_sum)
        {
            task_count_sum = 0;
            try
            {
                if (!File.Exists(file_print_queue)) return new Dictionary<string, List<PrintQueueItemInfo>>();
                var lst = JsonConvert.DeserializeObject<Dictionary<string, List<PrintQueueItemInfo>>>(File.ReadAllText(file_print_queue)) ?? new Dictionary<string, List<PrintQueueItemInfo>>();
                task_count_sum = lst.Values.SelectMany(a => a).Where(a => a != null && a.pcount > 0).Sum(a => a.pcount);
                return lst;
            }
            catch (Exception ex)
            {
                Loger.error("读取存储的打印任务时发生了异常：" + ex);
                return new Dictionary<string, List<PrintQueueItemInfo>>();
            }
        }
    }
}
