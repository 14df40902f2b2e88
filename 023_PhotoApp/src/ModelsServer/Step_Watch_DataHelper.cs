/*
 * Keeps task records and their ordered steps in a local SQLite file, with two tables: task_info,
 * keyed by mergename, and task_step, which holds many rows per task. CheckDatabase creates the
 * folder, the file, both tables and an index, and adds any columns an existing file lacks. The
 * other methods rely on it having run; without the tables they fail with a missing-table error,
 * which they log and report. Every loading, saving, deleting and updating method takes the same
 * static lock and opens its own short-lived connection, so calls from different threads of this
 * process run one at a time. Dates are stored as UTC ISO 8601 text and read back as local time,
 * and most flags are written as 1 or 0.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using PhotoApp.ModelsServer;
using System.Globalization;
using System.IO;

namespace PhotoApp.ModelsServer
{
    /// <summary>
    /// 任务状态持久化辅助类
    /// 使用 SQLite 数据库文件（data\task.state.data）
    /// 将 TaskInfo/TaskStep 状态保存到数据库中
    /// </summary>
    internal class Step_Watch_DataHelper
    {

        /// <summary>
        /// Resolves to task.state.data in a data folder under the application base directory. The
        /// backslash separator ties the path to Windows. CheckDatabase and every connection string
        /// use this one path.
        /// </summary>
        private static readonly string data_file_path = AppDomain.CurrentDomain.BaseDirectory + "data\\task.state.data";
        /// <summary>
        /// Version=3 selects the SQLite 3 file format. Each method builds a fresh connection from
        /// this string instead of sharing one open connection across calls.
        /// </summary>
        private static readonly string connection_string = $"Data Source={data_file_path};Version=3";

        /// <summary>
        /// These constants are used only by the ColumnExists checks. The SQL text spells the table
        /// names out literally, so renaming a table means changing both the constant and every
        /// statement.
        /// </summary>
        private const string TableTaskInfo = "task_info";
        private const string TableTaskStep = "task_step";
        /// <summary>
        /// Shared by all the data methods except CheckDatabase. It keeps multi-statement sequences,
        /// such as SaveTask's existence check followed by UPDATE or INSERT, from interleaving with
        /// another thread's writes in this process. It does nothing about other processes opening
        /// the same file.
        /// </summary>
        private static readonly object _lockObj = new object();

        #region 数据库与表结构

   

        /// <summary>
        /// 检查并创建 SQLite 数据库、目录及表结构
        /// </summary>
        public static void CheckDatabase()
        {
            try
            {
                // 确保目录存在
                var dir = Path.GetDirectoryName(data_file_path);
                // GetDirectoryName can return null or empty for a root path, and in that case no
                // folder is created.
                if (!string.IsNullOrWhiteSpace(dir) && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // 确保数据库文件存在
                if (!File.Exists(data_file_path))
                {
                    // CreateFile makes an empty file. SQLite writes its header on the first write,
                    // which here is the CREATE TABLE below.
                    SQLiteConnection.CreateFile(data_file_path);
                }

                // One connection and one command serve all the schema statements below;
                // CommandText is replaced before each execution.
                using (var conn = new SQLiteConnection(connection_string))
                {
                    conn.Open();
                    using (var cmd = conn.CreateCommand())
                    {
                        // 主表：任务信息
                        cmd.CommandText = @"
CREATE TABLE IF NOT EXISTS task_info (
    mergename TEXT PRIMARY KEY,
    guid TEXT,
    tag_flag INTEGER,
    create_time TEXT,
    style_id TEXT,
    style_name TEXT,
    style_preview_img TEXT,
    ticket_code TEXT,
    task_id TEXT,
    remark TEXT,
    is_finish_all INTEGER,
    init_img1 TEXT,
    init_img2 TEXT,
    init_img3 TEXT,
    init_img4 TEXT,
    is_back_1 INTEGER,
    is_back_2 INTEGER,
    curr_process_msg TEXT
);";
                        // IF NOT EXISTS makes this a no-op when the table is already there. A
                        // column added to this statement later would therefore never reach files
                        // that already have the table, which is why the ALTER checks below exist.
                        cmd.ExecuteNonQuery();

                        // 详细表：任务步骤
                        cmd.CommandText = @"
CREATE TABLE IF NOT EXISTS task_step (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    mergename TEXT,
    step_index INTEGER,
    task_type REAL,
    task_hide INTEGER,
    step_done_pct REAL,
    step_remark TEXT,
    step_msg TEXT,
    enable INTEGER,
    result INTEGER,
    view_json TEXT,
    rst_file TEXT,
    layout_idx INTEGER,
    api_name TEXT,
    request_json TEXT,
    response_json TEXT,
    url_from TEXT,
    path_local TEXT,
    idx_lst INTEGER,
    idx_ele INTEGER,
    pho_idx INTEGER,
    file_path TEXT,
    file_url TEXT,
    FOREIGN KEY(mergename) REFERENCES task_info(mergename)
);";
                        // The AUTOINCREMENT id gives each step row its own key. A task's steps are
                        // found by mergename and ordered by step_index, which SaveTask writes as
                        // list positions 0 to n-1. Because the foreign key points at task_info,
                        // the delete methods remove step rows before task rows.
                        cmd.ExecuteNonQuery();

                        cmd.CommandText = @"
CREATE INDEX IF NOT EXISTS idx_task_step_mergename ON task_step(mergename);";
                        // This index on mergename serves the per-task step lookups and deletes in
                        // LoadTaskByMergeName, SaveTask and DeleteTask.
                        cmd.ExecuteNonQuery();

                        // 检查并添加 last_modify_time 列
                        if (!ColumnExists(conn, TableTaskInfo, "last_modify_time"))
                        {
                            // last_modify_time appears in neither CREATE statement, so on a
                            // brand-new file this ALTER always runs. On an existing file it runs
                            // once; after that, ColumnExists finds the column.
                            cmd.CommandText = @"
ALTER TABLE task_info ADD COLUMN last_modify_time TEXT;";
                            cmd.ExecuteNonQuery();
                            Loger.info("TaskWatchDataHelper.CheckDatabase: 已为 task_info 表添加 last_modify_time 字段");
                        }

                        // This is the same one-time addition for the step table, whose rows also
                        // carry their own last_modify_time.
                        if (!ColumnExists(conn, TableTaskStep, "last_modify_time"))
                        {
                            cmd.CommandText = @"
ALTER TABLE task_step ADD COLUMN last_modify_time TEXT;";
                            cmd.ExecuteNonQuery();
                            Loger.info("TaskWatchDataHelper.CheckDatabase: 已为 task_step 表添加 last_modify_time 字段");
                        }

                        // 检查并添加 is_back_1 / is_back_2 列（手动 稍后领取）
                        if (!ColumnExists(conn, TableTaskInfo, "is_back_1"))
                        {
                            // is_back_1 and is_back_2 are already in the CREATE for task_info, so
                            // these two ALTERs run only for a task_info table that lacks them. The
                            // existing rows then hold NULL, which the loaders read as false.
                            cmd.CommandText = @"
ALTER TABLE task_info ADD COLUMN is_back_1 INTEGER;";
                            cmd.ExecuteNonQuery();
                            Loger.info("TaskWatchDataHelper.CheckDatabase: 已为 task_info 表添加 is_back_1 字段");
                        }

                        if (!ColumnExists(conn, TableTaskInfo, "is_back_2"))
                        {
                            cmd.CommandText = @"
ALTER TABLE task_info ADD COLUMN is_back_2 INTEGER;";
                            cmd.ExecuteNonQuery();
                            Loger.info("TaskWatchDataHelper.CheckDatabase: 已为 task_info 表添加 is_back_2 字段");
                        }
                        // style_pay_required and paid_amount_yuan are added with DEFAULT 0, so
                        // rows that existed before the column read as 0. The loaders also COALESCE
                        // NULL to 0. Unlike the other ALTERs, these two write no log line.
                        if (!ColumnExists(conn, TableTaskInfo, "style_pay_required"))
                        {
                            cmd.CommandText = @"
ALTER TABLE task_info ADD COLUMN style_pay_required INTEGER DEFAULT 0;";
                            cmd.ExecuteNonQuery();
                        }

                        if (!ColumnExists(conn, TableTaskInfo, "paid_amount_yuan"))
                        {
                            cmd.CommandText = @"
ALTER TABLE task_info ADD COLUMN paid_amount_yuan REAL DEFAULT 0;";
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Loger.error($"TaskWatchDataHelper.CheckDatabase error: {ex}");
                // Unlike the other methods, which swallow errors, this one rethrows after logging.
                // A caller preparing the store at startup therefore sees the failure.
                throw;
            }
        }

        #endregion


        #region 加载与保存


        /// <summary>
        /// Returns true when at least one task_info row whose task_id equals either taskuid or
        /// groupuid has is_finish_all 2, the value UpdateTaskState_All documents as user-cancelled.
        /// Errors also return false, with the exception message in msg, so only msg tells a failed
        /// check from "not cancelled". Example: with taskuid "a" and groupuid null, only rows whose
        /// task_id is "a" are tested.
        /// </summary>
        internal static bool IsQuitedByUser(string taskuid, string groupuid, out string msg)
        {
             var lockObj = _lockObj;
            bool state = false;
            lock (lockObj)
            {
                msg = string.Empty;

                try
                {
      

                    using (var conn = new SQLiteConnection(connection_string))
                    {
                        conn.Open();
                        using (var cmd = conn.CreateCommand())
                        {

                            // SQLite accepts == as equality. SELECT 1 yields one row per matching
                            // task, and only whether any row comes back matters.
                            cmd.CommandText = @"
SELECT 1 FROM task_info where ( task_id = @taskuid or  task_id = @groupuid) and  is_finish_all ==2";
                            // A null or empty id is bound as NULL, which matches no row, so a row whose
                            // task_id is empty does not match it.
                            cmd.Parameters.Add(new SQLiteParameter("@taskuid", string.IsNullOrEmpty(taskuid) ? (object)DBNull.Value : taskuid));
                            cmd.Parameters.Add(new SQLiteParameter("@groupuid", string.IsNullOrEmpty(groupuid) ? (object)DBNull.Value : groupuid));

                            using (var reader = cmd.ExecuteReader())
                            {
                                // The loop stops at the first row, since reading further could not
                                // change the answer.
                                while (reader.Read())
                                {
                                    state = true;
                                    break;
                                }

                            }

                        }
                    }

                    // The lock is released as this return leaves the lock block.
                    return state;
                }
                catch (Exception ex)
                {
                    msg = ex.Message;
                    Loger.error($" {ex}");
                    return false;
                }
            }

        }





        /// <summary>
        /// 从数据库加载所有任务（含步骤）
        /// </summary>
        internal static List<TaskInfo> LoadAllTasks(out string msg)
        {
            // Reads every task row first, into both the result list and a dictionary keyed by
            // mergename. It then reads all step rows in one query and attaches each to its task
            // through the dictionary. A failure outside the per-row catch discards any partial
            // result and returns an empty list, with msg set.
            lock (_lockObj)
            {
                msg = string.Empty;
                var result = new List<TaskInfo>();
                try
                {
                    using (var conn = new SQLiteConnection(connection_string))
                    {
                        conn.Open();
                        // The dictionary holds the same TaskInfo objects as result, so steps
                        // appended through it appear in the returned list.
                        var tasks = new Dictionary<string, TaskInfo>();

                        // 先读主表
                        using (var cmd = conn.CreateCommand())
                        {
                            // create_time is stored as UTC text in one fixed ISO 8601 format, so
                            // sorting the text descending puts the newest first. Rows whose
                            // create_time is empty sort last.
                            cmd.CommandText = @"
SELECT mergename, guid, create_time, style_id, style_name, style_preview_img,
       ticket_code, task_id, remark, is_finish_all,is_back_1,is_back_2,
       init_img1, init_img2, init_img3, init_img4, curr_process_msg,
       COALESCE(tag_flag, 0) as tag_flag, last_modify_time,
       COALESCE(style_pay_required, 0) as style_pay_required,
       COALESCE(paid_amount_yuan, 0) as paid_amount_yuan
FROM task_info
ORDER BY create_time DESC;";

                            using (var reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // Each task row is converted inside its own try. A row that
                                    // fails is skipped silently and the rest still load; examples
                                    // are a NULL is_finish_all, which Convert.ToInt32 rejects, or
                                    // a NULL mergename, which the dictionary rejects.
                                    try
                                    {
                                        var t = new TaskInfo
                                        {
                                            MergeName = reader["mergename"] as string,
                                            GUID = reader["guid"] as string,
                                            CreateTime = ParseDateTime(reader["create_time"]),
                                            StyleId = reader["style_id"] as string,
                                            StyleName = reader["style_name"] as string,
                                            StylePreviewImg = reader["style_preview_img"] as string,
                                            TicketCode = reader["ticket_code"] as string,
                                            TaskId = reader["task_id"] as string,
                                            Remark = reader["remark"] as string,
                                            IsFinishAll = Convert.ToInt32(reader["is_finish_all"]),
                                            AI_1_Back = (reader["is_back_1"] != DBNull.Value) && Convert.ToInt32(reader["is_back_1"]) == 1,
                                            AI_2_Back = (reader["is_back_2"] != DBNull.Value) && Convert.ToInt32(reader["is_back_2"]) == 1,
                                            InitImg1 = reader["init_img1"] as string,
                                            InitImg2 = reader["init_img2"] as string,
                                            InitImg3 = reader["init_img3"] as string,
                                            InitImg4 = reader["init_img4"] as string,
                                            TagFlag = reader["tag_flag"] != DBNull.Value ? Convert.ToInt32(reader["tag_flag"]) : 0,
                                            LastModifyTime = ParseDateTime(reader["last_modify_time"]),
                                            StylePayRequired = (reader["style_pay_required"] != DBNull.Value) && Convert.ToInt32(reader["style_pay_required"]) == 1,
                                            PaidAmountYuan = reader["paid_amount_yuan"] != DBNull.Value ? Convert.ToDecimal(reader["paid_amount_yuan"]) : 0m,
                                            Steps = new List<TaskStep>()
                                        };
                                        // Indexer assignment is used rather than Add. If a name
                                        // ever repeated, the later row would replace the earlier
                                        // one in the dictionary while both stayed in result; the
                                        // primary key on mergename rules this out in the table.
                                        tasks[t.MergeName] = t;
                                        result.Add(t);
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }

                        // 再读详细步骤表
                        using (var cmd = conn.CreateCommand())
                        {



                            // Ordering by mergename, then step_index, delivers each task's steps
                            // in the sequence SaveTask wrote them, so appending rebuilds Steps in
                            // that order.
                            cmd.CommandText = @"
SELECT mergename, step_index, task_type, task_hide, step_done_pct, step_remark,
       step_msg, enable, result, view_json, rst_file, layout_idx,
       api_name, request_json, response_json, url_from, path_local,
       idx_lst, idx_ele, pho_idx, file_path, file_url, last_modify_time
FROM task_step
ORDER BY mergename, step_index;";

                            using (var reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // Step rows whose mergename matches no loaded task are
                                    // dropped, including the steps of a task row skipped above.
                                    var mergeName = reader["mergename"] as string;
                                    if (!tasks.ContainsKey(mergeName))
                                        continue;

                                    // Step rows have no per-row catch. A NULL in task_type,
                                    // task_hide, step_done_pct, enable, layout_idx, idx_lst,
                                    // idx_ele or pho_idx makes Convert throw, and that abandons
                                    // the whole load. SaveTask always writes values for those
                                    // columns. step_index itself is not copied onto the step; the
                                    // step's position in the list stands for it.
                                    var s = new TaskStep
                                    {
                                        TaskType = Convert.ToSingle(reader["task_type"]),
                                        TaskHide = Convert.ToInt32(reader["task_hide"]) == 1,
                                        StepDonePct = Convert.ToSingle(reader["step_done_pct"]),
                                        StepRemark = reader["step_remark"] as string,
                                        StepMsg = reader["step_msg"] as string,
                                        Enable = Convert.ToInt32(reader["enable"]) == 1,
                                        Result = ParseNullableBool(reader["result"]),
                                        ViewJson = reader["view_json"] as string,
                                        RstFile = reader["rst_file"] as string,
                                        LayoutIdx = Convert.ToInt32(reader["layout_idx"]),
                                        ApiName = reader["api_name"] as string,
                                        RequestJson = reader["request_json"] as string,
                                        ResponseJson = reader["response_json"] as string,
                                        UrlFrom = reader["url_from"] as string,
                                        PathLocal = reader["path_local"] as string,
                                        IdxLst = Convert.ToInt32(reader["idx_lst"]),
                                        IdxEle = Convert.ToInt32(reader["idx_ele"]),
                                        PhoIdx = Convert.ToInt32(reader["pho_idx"]),
                                        FilePath = reader["file_path"] as string,
                                        FileUrl = reader["file_url"] as string,
                                        LastModifyTime = ParseDateTime(reader["last_modify_time"])
                                    };

                                    tasks[mergeName].Steps.Add(s);
                                }
                            }
                        }
                    }



                    // 加载完成后重新计算并修正所有任务的完成状态
                    if (result != null)
                    {
                        // __CheckFinishAll is called only after every step has been attached, so
                        // it sees each task's complete step list. Called inside the task loop, it
                        // would see empty lists.
                        foreach (var task in result)
                        {
                            Step_Watch.__CheckFinishAll(task);
                        }
                    }

                    // The lock is still held here; __CheckFinishAll runs under it for every task
                    // before the list is handed back.
                    return result;
                }
                catch (Exception ex)
                {
                    msg = ex.Message;
                    Loger.error($"TaskWatchDataHelper.LoadAllTasks error: {ex}");
                    // A failure returns a fresh empty list, never null, so callers can iterate
                    // without checking. msg is the only sign of the error.
                    return new List<TaskInfo>();
                }
            }
       
        }

        /// <summary>
        /// 根据任务名加载单个任务（含步骤）
        /// </summary>
        internal static TaskInfo LoadTaskByMergeName(string mergeName, out string msg)
        {
            // Uses the same two-query shape as LoadAllTasks, filtered by one mergename. It returns
            // null for a blank name, when no row matches, and on any exception; msg is set for the
            // first and last of these but stays empty for "not found".
            lock (_lockObj)
            {
                msg = string.Empty;
                try
                {
                    if (string.IsNullOrWhiteSpace(mergeName))
                    {
                        msg = "MergeName is null or empty";
                        return null;
                    }

                    using (var conn = new SQLiteConnection(connection_string))
                    {
                        conn.Open();

                        TaskInfo task = null;

                        // 读取主任务信息
                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = @"
SELECT mergename, guid, create_time, style_id, style_name, style_preview_img,
       ticket_code, task_id, remark, is_finish_all,is_back_1,is_back_2,
       init_img1, init_img2, init_img3, init_img4, curr_process_msg,
       COALESCE(tag_flag, 0) as tag_flag, last_modify_time,
       COALESCE(style_pay_required, 0) as style_pay_required,
       COALESCE(paid_amount_yuan, 0) as paid_amount_yuan
FROM task_info
WHERE mergename = @mergename;";
                            // The value is bound as a parameter. SQLite's default comparison is
                            // exact text, so names that differ only in letter case are different
                            // tasks.
                            cmd.Parameters.Add(new SQLiteParameter("@mergename", mergeName));

                            using (var reader = cmd.ExecuteReader())
                            {
                                // mergename is the primary key, so at most one row can match, and
                                // only the first row read is used.
                                if (reader.Read())
                                {
                                    // The field mapping mirrors LoadAllTasks, so a column change
                                    // needs the same change in both places. There is no per-row
                                    // catch here: a failed conversion reaches the outer catch and
                                    // returns null.
                                    task = new TaskInfo
                                    {
                                        MergeName = reader["mergename"] as string,
                                        GUID = reader["guid"] as string,
                                        CreateTime = ParseDateTime(reader["create_time"]),
                                        StyleId = reader["style_id"] as string,
                                        StyleName = reader["style_name"] as string,
                                        StylePreviewImg = reader["style_preview_img"] as string,
                                        TicketCode = reader["ticket_code"] as string,
                                        TaskId = reader["task_id"] as string,
                                        Remark = reader["remark"] as string,
                                        IsFinishAll = Convert.ToInt32(reader["is_finish_all"]),
                                        AI_1_Back = (reader["is_back_1"] != DBNull.Value) && Convert.ToInt32(reader["is_back_1"]) == 1,
                                        AI_2_Back = (reader["is_back_2"] != DBNull.Value) && Convert.ToInt32(reader["is_back_2"]) == 1,
                                        InitImg1 = reader["init_img1"] as string,
                                        InitImg2 = reader["init_img2"] as string,
                                        InitImg3 = reader["init_img3"] as string,
                                        InitImg4 = reader["init_img4"] as string,
                                        TagFlag = reader["tag_flag"] != DBNull.Value ? Convert.ToInt32(reader["tag_flag"]) : 0,
                                        LastModifyTime = ParseDateTime(reader["last_modify_time"]),
                                        StylePayRequired = (reader["style_pay_required"] != DBNull.Value) && Convert.ToInt32(reader["style_pay_required"]) == 1,
                                        PaidAmountYuan = reader["paid_amount_yuan"] != DBNull.Value ? Convert.ToDecimal(reader["paid_amount_yuan"]) : 0m,
                                        Steps = new List<TaskStep>()
                                    };
                                }
                            }
                        }

                        // Returning null with msg still empty is how a caller can tell "not found"
                        // from a failure.
                        if (task == null)
                        {
                            // 没有找到任务
                            return null;
                        }

                        // 读取任务步骤
                        using (var cmd = conn.CreateCommand())
                        {
                            // Only this task's steps are selected, in step_index order, so Steps
                            // comes back in the order SaveTask stored it.
                            cmd.CommandText = @"
SELECT step_index, task_type, task_hide, step_done_pct, step_remark,
       step_msg, enable, result, view_json, rst_file, layout_idx,
       api_name, request_json, response_json, url_from, path_local,
       idx_lst, idx_ele, pho_idx, file_path, file_url, last_modify_time
FROM task_step
WHERE mergename = @mergename
ORDER BY step_index;";
                            cmd.Parameters.Add(new SQLiteParameter("@mergename", mergeName));

                            using (var reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    var s = new TaskStep
                                    {
                                        TaskType = Convert.ToSingle(reader["task_type"]),
                                        TaskHide = Convert.ToInt32(reader["task_hide"]) == 1,
                                        StepDonePct = Convert.ToSingle(reader["step_done_pct"]),
                                        StepRemark = reader["step_remark"] as string,
                                        StepMsg = reader["step_msg"] as string,
                                        Enable = Convert.ToInt32(reader["enable"]) == 1,
                                        Result = ParseNullableBool(reader["result"]),
                                        ViewJson = reader["view_json"] as string,
                                        RstFile = reader["rst_file"] as string,
                                        LayoutIdx = Convert.ToInt32(reader["layout_idx"]),
                                        ApiName = reader["api_name"] as string,
                                        RequestJson = reader["request_json"] as string,
                                        ResponseJson = reader["response_json"] as string,
                                        UrlFrom = reader["url_from"] as string,
                                        PathLocal = reader["path_local"] as string,
                                        IdxLst = Convert.ToInt32(reader["idx_lst"]),
                                        IdxEle = Convert.ToInt32(reader["idx_ele"]),
                                        PhoIdx = Convert.ToInt32(reader["pho_idx"]),
                                        FilePath = reader["file_path"] as string,
                                        FileUrl = reader["file_url"] as string,
                                        LastModifyTime = ParseDateTime(reader["last_modify_time"])
                                    };

                                    // Each row is appended in query order, so position in Steps
                                    // matches the stored step_index.
                                    task.Steps.Add(s);
                                }
                            }
                        }

                        // 重新计算并修正任务的完成状态

                        Step_Watch.__CheckFinishAll(task);

                        // The task is built fresh on every call; changes made to it reach the
                        // database only through SaveTask.
                        return task;
                    }
                }
                catch (Exception ex)
                {
                    msg = ex.Message;
                    Loger.error($"TaskWatchDataHelper.LoadTaskByMergeName error: {ex}");
                    return null;
                }
            }
        }

        /// <summary>
        /// 保存单个任务（覆盖同 mergeName 的旧任务）
        /// </summary>
        internal static bool SaveTask(TaskInfo task, out string msg)
        {
            // Writes the task row and replaces its whole step set inside one transaction. For an
            // existing task it UPDATEs the row and deletes all of its steps; for a new task it
            // INSERTs the row. In both cases it then inserts every current step. If any statement
            // throws, the transaction is rolled back, the previous state stays, and the method
            // returns false with msg.
            lock (_lockObj)
            {
                msg = string.Empty;
                try
                {
                    if (task == null)
                    {
                        msg = "Task is null";
                        return false;
                    }
                    // mergename keys both tables, so a blank name is rejected before any
                    // connection is opened.
                    if (string.IsNullOrWhiteSpace(task.MergeName))
                    {
                        msg = "Task MergeName is null or empty";
                        return false;
                    }

                    using (var conn = new SQLiteConnection(connection_string))
                    {
                        conn.Open();
                        // SQLite transactions belong to the connection, so the commands created on
                        // conn below run inside tran.
                        using (var tran = conn.BeginTransaction())
                        {
                            try
                            {
                                bool exists = false;
                                using (var cmd = conn.CreateCommand())
                                {
                                    // The lock held by this method keeps another in-process save
                                    // from inserting the same name between this check and the
                                    // write below.
                                    cmd.CommandText = "SELECT COUNT(*) FROM task_info WHERE mergename = @mergename;";
                                    cmd.Parameters.Add(new SQLiteParameter("@mergename", task.MergeName));
                                    var count = Convert.ToInt32(cmd.ExecuteScalar());
                                    exists = count > 0;
                                }

                                if (exists)
                                {
                                    // 使用UPDATE而不是DELETE+INSERT
                                    using (var cmd = conn.CreateCommand())
                                    {
                                        cmd.CommandText = @"
UPDATE task_info SET
    guid = @guid,
    create_time = @create_time,
    style_id = @style_id,
    style_name = @style_name,
    style_preview_img = @style_preview_img,
    ticket_code = @ticket_code,
    task_id = @task_id,
    remark = @remark,
    is_finish_all = @is_finish_all,
    is_back_1 = @is_back_1,
    is_back_2 = @is_back_2,
    init_img1 = @init_img1,
    init_img2 = @init_img2,
    init_img3 = @init_img3,
    init_img4 = @init_img4,
    curr_process_msg = @curr_process_msg,
    tag_flag = @tag_flag,
    last_modify_time = @last_modify_time,
    style_pay_required = @style_pay_required,
    paid_amount_yuan = @paid_amount_yuan
WHERE mergename = @mergename;";
                                        // AddTaskInfoParameters clears the command and binds one
                                        // fixed set of names for both the UPDATE and the INSERT,
                                        // so both statements must keep those parameter names.
                                        AddTaskInfoParameters(cmd, task);
                                        cmd.ExecuteNonQuery();
                                    }

                                    // 删除旧的步骤记录
                                    using (var cmd = conn.CreateCommand())
                                    {
                                        cmd.CommandText = "DELETE FROM task_step WHERE mergename = @mergename;";
                                        cmd.Parameters.Add(new SQLiteParameter("@mergename", task.MergeName));
                                        // Steps are replaced wholesale rather than matched up. A
                                        // step removed from task.Steps disappears from the table,
                                        // and saving with a null or empty Steps list leaves the
                                        // task with no step rows.
                                        cmd.ExecuteNonQuery();
                                    }
                                }
                                else
                                {
                                    // 插入新任务
                                    using (var cmd = conn.CreateCommand())
                                    {
                                        cmd.CommandText = @"
INSERT INTO task_info (
    mergename, guid, create_time, style_id, style_name, style_preview_img,
    ticket_code, task_id, remark, is_finish_all,is_back_1,is_back_2,
    init_img1, init_img2, init_img3, init_img4, curr_process_msg, tag_flag, last_modify_time,
    style_pay_required, paid_amount_yuan
) VALUES (
    @mergename, @guid, @create_time, @style_id, @style_name, @style_preview_img,
    @ticket_code, @task_id, @remark, @is_finish_all,@is_back_1,@is_back_2,
    @init_img1, @init_img2, @init_img3, @init_img4, @curr_process_msg, @tag_flag, @last_modify_time,
    @style_pay_required, @paid_amount_yuan
);";
                                        AddTaskInfoParameters(cmd, task);
                                        cmd.ExecuteNonQuery();
                                    }
                                }

                                // 插入步骤
                                if (task.Steps != null && task.Steps.Count > 0)
                                {
                                    // One command is prepared with its parameters once and reused
                                    // for every step; only the parameter values change on each
                                    // pass.
                                    using (var cmd = conn.CreateCommand())
                                    {
                                        cmd.CommandText = @"
INSERT INTO task_step (
    mergename, step_index, task_type, task_hide, step_done_pct, step_remark,
    step_msg, enable, result, view_json, rst_file, layout_idx,
    api_name, request_json, response_json, url_from, path_local,
    idx_lst, idx_ele, pho_idx, file_path, file_url, last_modify_time
) VALUES (
    @mergename, @step_index, @task_type, @task_hide, @step_done_pct, @step_remark,
    @step_msg, @enable, @result, @view_json, @rst_file, @layout_idx,
    @api_name, @request_json, @response_json, @url_from, @path_local,
    @idx_lst, @idx_ele, @pho_idx, @file_path, @file_url, @last_modify_time
);";
                                        // These initial values are placeholders. Each one the
                                        // INSERT uses is overwritten in the loop before every
                                        // ExecuteNonQuery.
                                        cmd.Parameters.Add(new SQLiteParameter("@mergename", string.Empty));
                                        cmd.Parameters.Add(new SQLiteParameter("@step_index", DbType.AnsiString));
                                        cmd.Parameters.Add(new SQLiteParameter("@task_type", DbType.AnsiString));
                                        cmd.Parameters.Add(new SQLiteParameter("@task_hide", DbType.AnsiString));
                                        cmd.Parameters.Add(new SQLiteParameter("@step_done_pct", DbType.AnsiString));
                                        cmd.Parameters.Add(new SQLiteParameter("@step_remark", string.Empty));
                                        cmd.Parameters.Add(new SQLiteParameter("@step_msg", string.Empty));
                                        cmd.Parameters.Add(new SQLiteParameter("@enable", DbType.AnsiString));
                                        cmd.Parameters.Add(new SQLiteParameter("@result", DBNull.Value));
                                        cmd.Parameters.Add(new SQLiteParameter("@view_json", string.Empty));
                                        cmd.Parameters.Add(new SQLiteParameter("@rst_file", string.Empty));
                                        cmd.Parameters.Add(new SQLiteParameter("@layout_idx", DbType.AnsiString));
                                        cmd.Parameters.Add(new SQLiteParameter("@api_name", string.Empty));
                                        cmd.Parameters.Add(new SQLiteParameter("@request_json", string.Empty));
                                        cmd.Parameters.Add(new SQLiteParameter("@response_json", string.Empty));
                                        cmd.Parameters.Add(new SQLiteParameter("@url_from", string.Empty));
                                        cmd.Parameters.Add(new SQLiteParameter("@path_local", string.Empty));
                                        cmd.Parameters.Add(new SQLiteParameter("@idx_lst", DbType.AnsiString));
                                        cmd.Parameters.Add(new SQLiteParameter("@idx_ele", DbType.AnsiString));
                                        cmd.Parameters.Add(new SQLiteParameter("@pho_idx", DbType.AnsiString));
                                        cmd.Parameters.Add(new SQLiteParameter("@file_path", string.Empty));
                                        cmd.Parameters.Add(new SQLiteParameter("@file_url", string.Empty));
                                        cmd.Parameters.Add(new SQLiteParameter("@last_modify_time", string.Empty));
                                        cmd.Parameters.Add(new SQLiteParameter("@is_back_1", DbType.AnsiString));
                                        cmd.Parameters.Add(new SQLiteParameter("@is_back_2", DbType.AnsiString));

                                        for (int i = 0; i < task.Steps.Count; i++)
                                        {
                                            var s = task.Steps[i];
                                            cmd.Parameters["@mergename"].Value = task.MergeName;
                                            // step_index is the step's position in task.Steps, not
                                            // a value carried on the step. Example: a list of
                                            // three steps is stored with step_index 0, 1 and 2,
                                            // and both loaders return the steps in that order.
                                            cmd.Parameters["@step_index"].Value = i;
                                            cmd.Parameters["@task_type"].Value = s.TaskType;
                                            // Flags are written as 1 or 0, and the loaders treat
                                            // only 1 as true.
                                            cmd.Parameters["@task_hide"].Value = s.TaskHide ? 1 : 0;
                                            cmd.Parameters["@step_done_pct"].Value = s.StepDonePct;
                                            // Null strings are stored as empty text, so a reloaded
                                            // step has "" wherever it had null.
                                            cmd.Parameters["@step_remark"].Value = s.StepRemark ?? string.Empty;
                                            cmd.Parameters["@step_msg"].Value = s.StepMsg ?? string.Empty;
                                            cmd.Parameters["@enable"].Value = s.Enable ? 1 : 0;
                                            // Result is the one step field that keeps null:
                                            // FormatNullableBool writes SQL NULL, and
                                            // ParseNullableBool reads NULL back as null.
                                            cmd.Parameters["@result"].Value = FormatNullableBool(s.Result);
                                            cmd.Parameters["@view_json"].Value = s.ViewJson ?? string.Empty;
                                            cmd.Parameters["@rst_file"].Value = s.RstFile ?? string.Empty;
                                            cmd.Parameters["@layout_idx"].Value = s.LayoutIdx;
                                            cmd.Parameters["@api_name"].Value = s.ApiName ?? string.Empty;
                                            cmd.Parameters["@request_json"].Value = s.RequestJson ?? string.Empty;
                                            cmd.Parameters["@response_json"].Value = s.ResponseJson ?? string.Empty;
                                            cmd.Parameters["@url_from"].Value = s.UrlFrom ?? string.Empty;
                                            cmd.Parameters["@path_local"].Value = s.PathLocal ?? string.Empty;
                                            cmd.Parameters["@idx_lst"].Value = s.IdxLst;
                                            cmd.Parameters["@idx_ele"].Value = s.IdxEle;
                                            cmd.Parameters["@pho_idx"].Value = s.PhoIdx;
                                            cmd.Parameters["@file_path"].Value = s.FilePath ?? string.Empty;
                                            cmd.Parameters["@file_url"].Value = s.FileUrl ?? string.Empty;
                                            // A LastModifyTime of DateTime.MinValue is stored as
                                            // empty text and read back as MinValue.
                                            cmd.Parameters["@last_modify_time"].Value = FormatDateTime(s.LastModifyTime);

                                            cmd.ExecuteNonQuery();
                                        }
                                    }
                                }

                                // The transaction is committed before returning true. If Commit
                                // itself throws, the catch below rolls back and the outer catch
                                // reports false.
                                tran.Commit();
                                return true;
                            }
                            catch
                            {
                                // Rolling back and then rethrowing hands the exception to the
                                // outer catch, which turns it into a false return and msg.
                                tran.Rollback();
                                throw;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    msg = ex.Message;
                    Loger.error($"TaskWatchDataHelper.SaveTask error: {ex}");
                    return false;
                }
            }
        }

        /// <summary>
        /// 删除指定任务（任务名为 mergeName）
        /// </summary>
        internal static bool DeleteTask(string mergeName, out string msg)
        {
            // Removes a task's step rows and then its task row in one transaction, so neither
            // table is left half cleared. It returns true even when no row had that name.
            lock (_lockObj)
            {
                msg = string.Empty;
                try
                {
                    if (string.IsNullOrWhiteSpace(mergeName))
                    {
                        msg = "MergeName is null or empty";
                        return false;
                    }

                    using (var conn = new SQLiteConnection(connection_string))
                    {
                        conn.Open();
                        using (var tran = conn.BeginTransaction())
                        {
                            try
                            {
                                using (var cmd = conn.CreateCommand())
                                {
                                    // Steps go first so that no step row is ever left pointing at
                                    // a task row that is already gone, even within the
                                    // transaction.
                                    cmd.CommandText = "DELETE FROM task_step WHERE mergename = @mergename;";
                                    cmd.Parameters.Add(new SQLiteParameter("@mergename", mergeName));
                                    cmd.ExecuteNonQuery();
                                }

                                using (var cmd = conn.CreateCommand())
                                {
                                    cmd.CommandText = "DELETE FROM task_info WHERE mergename = @mergename;";
                                    cmd.Parameters.Add(new SQLiteParameter("@mergename", mergeName));
                                    cmd.ExecuteNonQuery();
                                }

                                // A missing name still commits and succeeds; the delete statements
                                // simply affect no rows.
                                tran.Commit();
                                return true;
                            }
                            catch
                            {
                                tran.Rollback();
                                throw;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    msg = ex.Message;
                    Loger.error($"TaskWatchDataHelper.DeleteTask error: {ex}");
                    return false;
                }
            }
        }

        #endregion

        #region 辅助方法

        /// <summary>
        /// 检查指定表是否存在某列（SQLite PRAGMA 方式）
        /// </summary>
        private static bool ColumnExists(SQLiteConnection conn, string tableName, string columnName)
        {
            try
            {
                using (var cmd = conn.CreateCommand())
                {
                    // The table name is written into the text rather than bound. Callers pass only
                    // the two table-name constants.
                    cmd.CommandText = $"PRAGMA table_info({tableName});";
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var colName = reader["name"] as string;
                            // The comparison ignores letter case, matching SQLite's treatment of
                            // column names.
                            if (colName != null && colName.Equals(columnName, StringComparison.OrdinalIgnoreCase))
                            {
                                return true;
                            }
                        }
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                Loger.error($"TaskWatchDataHelper.ColumnExists error: {ex}");
                return false;
            }
        }

        /// <summary>
        /// 添加任务主表参数
        /// </summary>
        private static void AddTaskInfoParameters(SQLiteCommand cmd, TaskInfo task)
        {
            // Clearing first lets the same command be bound again, and the SQL passed in must use
            // exactly these names. Null strings become empty text. mergename is bound as it is,
            // because SaveTask has already rejected a blank one.
            cmd.Parameters.Clear();
            cmd.Parameters.Add(new SQLiteParameter("@mergename", task.MergeName));
            cmd.Parameters.Add(new SQLiteParameter("@guid", task.GUID ?? string.Empty));
            cmd.Parameters.Add(new SQLiteParameter("@create_time", FormatDateTime(task.CreateTime)));
            cmd.Parameters.Add(new SQLiteParameter("@style_id", task.StyleId ?? string.Empty));
            cmd.Parameters.Add(new SQLiteParameter("@style_name", task.StyleName ?? string.Empty));
            cmd.Parameters.Add(new SQLiteParameter("@style_preview_img", task.StylePreviewImg ?? string.Empty));
            cmd.Parameters.Add(new SQLiteParameter("@ticket_code", task.TicketCode ?? string.Empty));
            cmd.Parameters.Add(new SQLiteParameter("@task_id", task.TaskId ?? string.Empty));
            cmd.Parameters.Add(new SQLiteParameter("@remark", task.Remark ?? string.Empty));
            // is_finish_all is written as given; LoadAllTasks and LoadTaskByMergeName pass each
            // loaded task to __CheckFinishAll afterwards.
            cmd.Parameters.Add(new SQLiteParameter("@is_finish_all", task.IsFinishAll));
            cmd.Parameters.Add(new SQLiteParameter("@is_back_1", task.AI_1_Back));
            cmd.Parameters.Add(new SQLiteParameter("@is_back_2", task.AI_2_Back));
            cmd.Parameters.Add(new SQLiteParameter("@init_img1", task.InitImg1 ?? string.Empty));
            cmd.Parameters.Add(new SQLiteParameter("@init_img2", task.InitImg2 ?? string.Empty));
            cmd.Parameters.Add(new SQLiteParameter("@init_img3", task.InitImg3 ?? string.Empty));
            cmd.Parameters.Add(new SQLiteParameter("@init_img4", task.InitImg4 ?? string.Empty));
            cmd.Parameters.Add(new SQLiteParameter("@curr_process_msg", task.CurrProcessMsg ?? string.Empty));
            cmd.Parameters.Add(new SQLiteParameter("@tag_flag", task.TagFlag));
            cmd.Parameters.Add(new SQLiteParameter("@last_modify_time", FormatDateTime(task.LastModifyTime)));
            cmd.Parameters.Add(new SQLiteParameter("@style_pay_required", task.StylePayRequired ? 1 : 0));
            // The decimal is stored in a REAL column, and the loaders turn the stored floating
            // value back into a decimal with Convert.ToDecimal.
            cmd.Parameters.Add(new SQLiteParameter("@paid_amount_yuan", task.PaidAmountYuan));

        }

        /// <summary>
        /// MinValue stands for "not set" and is written as empty text, which ParseDateTime turns
        /// back into MinValue. Any other value is converted to UTC and written with the round-trip
        /// "o" pattern. Example: 08:30 local on a machine at UTC+8 is written as 00:30 of the same
        /// day, with seven fractional digits and a trailing Z. ToUniversalTime treats a value of
        /// Unspecified kind as local.
        /// </summary>
        private static string FormatDateTime(DateTime dt)
        {
            if (dt == DateTime.MinValue) return string.Empty;
            return dt.ToUniversalTime().ToString("o", CultureInfo.InvariantCulture); // ISO 8601
        }

        /// <summary>
        /// Null, DBNull, blank text and unparseable text all give MinValue rather than throwing.
        /// RoundtripKind turns the stored trailing Z into a UTC kind, and ToLocalTime converts that
        /// back, so the 00:30Z example returns as 08:30 on the same machine. Text with no offset
        /// parses as Unspecified, which ToLocalTime treats as UTC.
        /// </summary>
        private static DateTime ParseDateTime(object value)
        {
            if (value == null || value == DBNull.Value) return DateTime.MinValue;
            var s = Convert.ToString(value);
            if (string.IsNullOrWhiteSpace(s)) return DateTime.MinValue;
            if (DateTime.TryParse(s, null, DateTimeStyles.RoundtripKind, out var dt))
            {
                return dt.ToLocalTime();
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// null becomes DBNull.Value, so the column holds SQL NULL; true is written as 1 and false
        /// as 0.
        /// </summary>
        private static object FormatNullableBool(bool? value)
        {
            if (!value.HasValue) return DBNull.Value;
            return value.Value ? 1 : 0;
        }

        /// <summary>
        /// NULL reads back as null. Only 1 maps to true; 0 and any other integer map to false. A
        /// value Convert.ToInt32 cannot read throws, and inside the step loops that fails the whole
        /// load.
        /// </summary>
        private static bool? ParseNullableBool(object value)
        {
            if (value == null || value == DBNull.Value) return null;
            var i = Convert.ToInt32(value);
            return i == 1;
        }

        /// <summary>
        /// 统一更新所有任务的 IsFinishAll 状态
        /// </summary>
        /// <param name="state">1=完成, 0=未完成, 2=用户取消</param>
        internal static void UpdateTaskState_All(int state)
        {
            // Sets is_finish_all on every task_info row, since the UPDATE has no WHERE clause, and
            // leaves step rows untouched. state is written as given, with no check against the
            // documented values. Errors are only logged; the caller gets no result.
            lock (_lockObj)
            {
                try
                {
                    using (var conn = new SQLiteConnection(connection_string))
                    {
                        conn.Open();
                        // Running the single UPDATE in a transaction makes it all-or-nothing
                        // across every row.
                        using (var tran = conn.BeginTransaction())
                        {
                            try
                            {
                                using (var cmd = conn.CreateCommand())
                                {
                                    cmd.CommandText = @"
UPDATE task_info
SET is_finish_all = @is_finish_all;";
                                    cmd.Parameters.Add(new SQLiteParameter("@is_finish_all", state));
                                    cmd.ExecuteNonQuery();
                                }

                                tran.Commit();
                                Loger.info($"Step_Watch_DataHelper.UpdateTaskState_All: 所有任务状态已更新为 {state}");
                            }
                            catch
                            {
                                tran.Rollback();
                                throw;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Loger.error($"Step_Watch_DataHelper.UpdateTaskState_All error: {ex}");
                }
            }
        }

        /// <summary>
        /// 更新单个任务的 IsFinishAll 状态
        /// </summary>
        /// <param name="mergeName">任务唯一标识（不能为空）</param>
        /// <param name="state">1=完成, 0=未完成, 2=用户取消</param>
        internal static void UpdateTaskState_One(string mergeName, int state)
        {
            // Confirms the row exists, logging an error and returning if it does not, then updates
            // only that row's is_finish_all. The check and the update are separate statements
            // outside any transaction; the shared lock keeps other in-process calls from running
            // between them. state is written as given, with no range check.
            lock (_lockObj)
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(mergeName))
                    {
                        Loger.error("Step_Watch_DataHelper.UpdateTaskState_One: MergeName is null or empty");
                        return;
                    }

                    using (var conn = new SQLiteConnection(connection_string))
                    {
                        conn.Open();

                        // 先检查任务是否存在
                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = "SELECT COUNT(*) FROM task_info WHERE mergename = @mergename;";
                            cmd.Parameters.Add(new SQLiteParameter("@mergename", mergeName));
                            var count = Convert.ToInt32(cmd.ExecuteScalar());
                            if (count == 0)
                            {
                                Loger.error($"Step_Watch_DataHelper.UpdateTaskState_One: Task with mergename '{mergeName}' not found");
                                return;
                            }
                        }

                        // 更新单个任务状态
                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = @"
UPDATE task_info
SET is_finish_all = @is_finish_all
WHERE mergename = @mergename;";
                            cmd.Parameters.Add(new SQLiteParameter("@is_finish_all", state));
                            cmd.Parameters.Add(new SQLiteParameter("@mergename", mergeName));
                            // The affected-row count is used only to decide whether to log
                            // success.
                            int rows = cmd.ExecuteNonQuery();
                            if (rows > 0)
                            {
                                Loger.info($"Step_Watch_DataHelper.UpdateTaskState_One: Task '{mergeName}' 状态已更新为 {state}");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Loger.error($"Step_Watch_DataHelper.UpdateTaskState_One error: {ex}");
                }
            }
        }

        /// <summary>
        /// 删除所有任务（清空任务表和任务步骤表）
        /// </summary>
        internal static void DeleteTask_All()
        {
            // Empties task_step and then task_info inside one transaction, logging how many rows
            // each delete removed. Any failure rolls both back and is logged only.
            lock (_lockObj)
            {
                try
                {
                    using (var conn = new SQLiteConnection(connection_string))
                    {
                        conn.Open();
                        using (var tran = conn.BeginTransaction())
                        {
                            try
                            {
                                // 先删除所有任务步骤
                                using (var cmd = conn.CreateCommand())
                                {
                                    // Step rows go first so that at no point do steps refer to
                                    // task rows that have been removed.
                                    cmd.CommandText = "DELETE FROM task_step;";
                                    int stepRows = cmd.ExecuteNonQuery();
                                    Loger.info($"Step_Watch_DataHelper.DeleteTask_All: 已删除 {stepRows} 条任务步骤记录");
                                }

                                // 再删除所有任务信息
                                using (var cmd = conn.CreateCommand())
                                {
                                    cmd.CommandText = "DELETE FROM task_info;";
                                    int taskRows = cmd.ExecuteNonQuery();
                                    Loger.info($"Step_Watch_DataHelper.DeleteTask_All: 已删除 {taskRows} 条任务记录");
                                }

                                tran.Commit();
                                Loger.info("Step_Watch_DataHelper.DeleteTask_All: 所有任务已成功删除");
                            }
                            catch
                            {
                                tran.Rollback();
                                throw;
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Loger.error($"Step_Watch_DataHelper.DeleteTask_All error: {ex}");
                }
            }
        }

        /// <summary>
        /// 更新指定 mergeName 的任务，标记 is_back_1 = 1（手动 稍后领取）
        /// </summary>
        internal static void UpdateTaskState_Back_1(string mergeName)
        {
            // Sets is_back_1 to 1 for one existing task, logging an error for a blank or unknown
            // name. Nothing in this class resets it to 0 except SaveTask, which overwrites the
            // column with the task's AI_1_Back value. A later save of an in-memory task whose
            // AI_1_Back is false therefore clears this mark.
            lock (_lockObj)
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(mergeName))
                    {
                        Loger.error("Step_Watch_DataHelper.UpdateTaskState_Back_1: MergeName is null or empty");
                        return;
                    }

                    using (var conn = new SQLiteConnection(connection_string))
                    {
                        conn.Open();

                        // 先检查任务是否存在
                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = "SELECT COUNT(*) FROM task_info WHERE mergename = @mergename;";
                            cmd.Parameters.Add(new SQLiteParameter("@mergename", mergeName));
                            var count = Convert.ToInt32(cmd.ExecuteScalar());
                            if (count == 0)
                            {
                                Loger.error($"Step_Watch_DataHelper.UpdateTaskState_Back_1: Task with mergename '{mergeName}' not found");
                                return;
                            }
                        }

                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = @"
UPDATE task_info
SET is_back_1 = 1
WHERE mergename = @mergename;";
                            cmd.Parameters.Add(new SQLiteParameter("@mergename", mergeName));
                            // The loaders read this 1 as AI_1_Back true. The existence check above
                            // means rows is expected to be 1 here.
                            int rows = cmd.ExecuteNonQuery();
                            if (rows > 0)
                            {
                                Loger.info($"Step_Watch_DataHelper.UpdateTaskState_Back_1: Task '{mergeName}' 标记了处理方式为：首次ai的 稍后领取");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Loger.error($"Step_Watch_DataHelper.UpdateTaskState_Back_1 error: {ex}");
                }
            }
        }

        /// <summary>
        /// 更新指定 mergeName 的任务，标记 is_back_2 = 1（手动 稍后领取）
        /// </summary>
        internal static void UpdateTaskState_Back_2(string mergeName)
        {
            // Mirrors UpdateTaskState_Back_1 for is_back_2. The loaders read the stored 1 as
            // AI_2_Back true, and a later SaveTask writes the column from AI_2_Back, which can
            // clear it.
            lock (_lockObj)
            {
                try
                {
                    if (string.IsNullOrWhiteSpace(mergeName))
                    {
                        Loger.error("Step_Watch_DataHelper.UpdateTaskState_Back_2: MergeName is null or empty");
                        return;
                    }

                    using (var conn = new SQLiteConnection(connection_string))
                    {
                        conn.Open();

                        // 先检查任务是否存在
                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = "SELECT COUNT(*) FROM task_info WHERE mergename = @mergename;";
                            cmd.Parameters.Add(new SQLiteParameter("@mergename", mergeName));
                            var count = Convert.ToInt32(cmd.ExecuteScalar());
                            if (count == 0)
                            {
                                Loger.error($"Step_Watch_DataHelper.UpdateTaskState_Back_2: Task with mergename '{mergeName}' not found");
                                return;
                            }
                        }

                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = @"
UPDATE task_info
SET is_back_2 = 1
WHERE mergename = @mergename;";
                            cmd.Parameters.Add(new SQLiteParameter("@mergename", mergeName));
                            // Only the success case is logged here; an unknown name has already
                            // returned after the existence check.
                            int rows = cmd.ExecuteNonQuery();
                            if (rows > 0)
                            {
                                Loger.info($"Step_Watch_DataHelper.UpdateTaskState_Back_2: Task '{mergeName}' 标记了处理方式为：二次ai的 稍后领取");
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    Loger.error($"Step_Watch_DataHelper.UpdateTaskState_Back_2 error: {ex}");
                }
            }
        }
        #endregion
    }
}
