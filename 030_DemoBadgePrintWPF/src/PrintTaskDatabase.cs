/*
 * Keeps print task records in a JSON file named PrintTasks.json in the application's base
 * directory. Every public operation takes the instance lock and reads the whole file into a list.
 * When something changed, it rewrites the whole file sorted newest-first by UpdateTime. Failures
 * are logged and rethrown wrapped with a step-specific message, so an error while loading inside a
 * save arrives wrapped twice.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Newtonsoft.Json;

namespace Demo.BadgePrint.WPF
{
    public class PrintTaskDatabase
    {
        private readonly string _dataFilePath;
        /// <summary>
        /// The lock is an instance field, so it serializes only calls made through the same
        /// PrintTaskDatabase object.
        /// </summary>
        private readonly object _fileLock = new object();

        public PrintTaskDatabase()
        {
            _dataFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PrintTasks.json");
            // Creating the file here means later loads normally find it; if creation fails the
            // constructor throws.
            InitializeDatabase();
        }

        private void InitializeDatabase()
        {
            try
            {
                // 如果文件不存在，创建一个空的任务列表
                if (!File.Exists(_dataFilePath))
                {
                    var emptyList = new List<PrintTaskDbModel>();
                    string json = JsonConvert.SerializeObject(emptyList, Formatting.Indented);
                    File.WriteAllText(_dataFilePath, json, Encoding.UTF8);
                }
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                throw new Exception($"初始化数据库失败: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// 保存或更新任务
        /// </summary>
        public bool SaveOrUpdateTask(PrintTaskDbModel task)
        {
            try
            {
                lock (_fileLock)
                {
                    var tasks = LoadTasksFromFile();
                    // TaskId equality decides insert versus replace; if several stored tasks share
                    // the id, only the first in file order is replaced.
                    var existingTask = tasks.Find(t => t.TaskId == task.TaskId);

                    if (existingTask != null)
                    {
                        // 更新现有任务
                        var index = tasks.IndexOf(existingTask);
                        // The stored entry is replaced wholesale by the caller's object, not
                        // merged field by field.
                        tasks[index] = task;
                    }
                    else
                    {
                        // 添加新任务
                        tasks.Add(task);
                    }

                    // 保存到文件
                    SaveTasksToFile(tasks);
                    // Returns true on every path that does not throw.
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                throw new Exception($"保存任务失败: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// 根据订单ID查找任务
        /// </summary>
        public PrintTaskDbModel FindTaskByOrderId(string orderId)
        {
            try
            {
                lock (_fileLock)
                {
                    var tasks = LoadTasksFromFile();
                    // Files written by this class are sorted newest-first, so with duplicate order
                    // ids the most recently updated task is found. Of two tasks updated at 10:00
                    // and 11:00, the 11:00 one is returned. Returns null when none matches.
                    return tasks.Find(t => t.OrderId == orderId);
                }
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                throw new Exception($"查找任务失败: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// 获取所有任务
        /// </summary>
        public List<PrintTaskDbModel> GetAllTasks()
        {
            try
            {
                lock (_fileLock)
                {
                    // Returns a fresh list deserialized from the file, so changes to it reach the
                    // file only when passed back through SaveOrUpdateTask.
                    return LoadTasksFromFile();
                }
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                throw new Exception($"获取所有任务失败: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// 删除任务
        /// </summary>
        public bool DeleteTask(string taskId)
        {
            try
            {
                lock (_fileLock)
                {
                    var tasks = LoadTasksFromFile();
                    var task = tasks.Find(t => t.TaskId == taskId);

                    if (task != null)
                    {
                        tasks.Remove(task);
                        SaveTasksToFile(tasks);
                        return true;
                    }

                    // No matching id leaves the file untouched.
                    return false;
                }
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                throw new Exception($"删除任务失败: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// 清空所有任务
        /// </summary>
        public bool ClearAllTasks()
        {
            try
            {
                lock (_fileLock)
                {
                    // The file is overwritten with an empty list without being read first.
                    var emptyList = new List<PrintTaskDbModel>();
                    SaveTasksToFile(emptyList);
                    return true;
                }
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                throw new Exception($"清空所有任务失败: {ex.Message}", ex);
            }
        }

        private List<PrintTaskDbModel> LoadTasksFromFile()
        {
            try
            {
                // A file deleted after construction reads as an empty list instead of failing.
                if (!File.Exists(_dataFilePath))
                {
                    return new List<PrintTaskDbModel>();
                }

                string json = File.ReadAllText(_dataFilePath, Encoding.UTF8);
                var tasks = JsonConvert.DeserializeObject<List<PrintTaskDbModel>>(json);
                // File content of JSON null deserializes to null, which is turned into an empty
                // list.
                return tasks ?? new List<PrintTaskDbModel>();
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                throw new Exception($"加载任务文件失败: {ex.Message}", ex);
            }
        }

        private void SaveTasksToFile(List<PrintTaskDbModel> tasks)
        {
            try
            {
                // 按更新时间排序（最新的在前面）
                tasks.Sort((x, y) => y.UpdateTime.CompareTo(x.UpdateTime));

                string json = JsonConvert.SerializeObject(tasks, Formatting.Indented);
                File.WriteAllText(_dataFilePath, json, Encoding.UTF8);
            }
            catch (Exception ex)
            {
                LogerUv.error(ex);
                throw new Exception($"保存任务文件失败: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// 获取数据文件路径
        /// </summary>
        public string GetDatabasePath()
        {
            return _dataFilePath;
        }
    }
}
