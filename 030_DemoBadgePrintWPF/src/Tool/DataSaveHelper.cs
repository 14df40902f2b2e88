/*
 * Persists print-queue task records (ImportPrtTaskInfo) in one SQLite table inside a database file
 * under the application's base directory, and reads them back grouped by order. check_database
 * creates the directory, the file and the table, and tries to add the nfcurl column. The CRUD
 * methods do not create anything themselves, so a missing table surfaces in them as a failure
 * message. Every CRUD method takes the same static lock, opens its own short-lived connection, and
 * reports failure as false or an empty list with the exception text in msg instead of throwing.
 * Dates pass through the private format and parse helpers: they are stored as UTC round-trip
 * strings and returned as local time, with DateTime.MinValue or null meaning "no time".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;

namespace Demo.BadgePrint.WPF.Tool
{

    /// <summary>
    /// Every member is static, so callers use the type name directly and all state lives in the
    /// static fields below.
    /// </summary>
    internal class DataSaveHelper
    {
        /// <summary>
        /// The relative subfolder and file name are appended by plain concatenation, so the path
        /// has a separator between the two parts only because BaseDirectory normally ends in one.
        /// </summary>
        private static readonly string data_file_path = AppDomain.CurrentDomain.BaseDirectory + @"data\uv.queue.data";
        /// <summary>
        /// Version=3 selects the SQLite 3 format in a System.Data.SQLite connection string. Every
        /// method builds its own connection from this one string, so they all share the same file.
        /// </summary>
        private static readonly string connection_string = $"Data Source={data_file_path};Version=3";
        /// <summary>
        /// Shared by LoadData, InsertOne, UpdateOne, UpdateMany and DeleteMany, so their database
        /// work runs one call at a time within this process. check_database does not take it.
        /// </summary>
        private static readonly object _lockObj = new object();

        private const string TableName = "queue_tasks";

        // -------------------- 数据库初始化 --------------------
        public static void check_database()
        {
            // Unlike the CRUD methods, setup failures are logged and then rethrown, so the caller
            // at startup sees the exception instead of a false return.
            try
            {
                // 确保目录存在
                System.StaticToolUv.CheckDirUv(data_file_path);
                // Taking the directory part of the file path and creating it when absent is
                // harmless if the helper call above already made it, because the Exists test skips
                // that case.
                string dir = Path.GetDirectoryName(data_file_path);
                if (!string.IsNullOrWhiteSpace(dir) && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // 如果文件不存在则创建
                if (!File.Exists(data_file_path))
                {
                    // CreateFile writes an empty database file that SQLite fills in on the first
                    // schema write.
                    SQLiteConnection.CreateFile(data_file_path);
                }

                // 创建表
                using (var conn = new SQLiteConnection(connection_string))
                {
                    conn.Open();
                    // CREATE TABLE IF NOT EXISTS leaves an existing table untouched, so a file
                    // made with an older column list only gains nfcurl through the ALTER TABLE
                    // step below.
                    using (var cmd = conn.CreateCommand())
                    {
                        // 表结构：device_order_id, guid(主键), imgpath, import_time, remark, status(real),
                        // device_status, device_task_id, first_print_time, last_print_time, status_update_time,
                        // imgpath_prt, merge_time, imgpath_url, upload_time, sendcmd_time, hd,
                        // mergeresult_holeid, mergeresult_uniquecode, mergeresult_uniqueurl,
                        // mergeresult_loc_x, y, w, h (int), mergeresult_usb
                        cmd.CommandText = @"
CREATE TABLE IF NOT EXISTS queue_tasks (
    device_order_id TEXT,
    guid TEXT PRIMARY KEY,
    imgpath TEXT,
    import_time TEXT,
    remark TEXT,
    status REAL,
    device_status TEXT,
    device_task_id TEXT,
    first_print_time TEXT,
    last_print_time TEXT,
    status_update_time TEXT,
    imgpath_prt TEXT,
    merge_time TEXT,
    imgpath_url TEXT,
    upload_time TEXT,
    sendcmd_time TEXT,
    hd TEXT,
    mergeresult_holeid TEXT,
    mergeresult_uniquecode TEXT,
    mergeresult_uniqueurl TEXT,
    mergeresult_loc_x INTEGER DEFAULT 0,
    mergeresult_loc_y INTEGER DEFAULT 0,
    mergeresult_loc_w INTEGER DEFAULT 0,
    mergeresult_loc_h INTEGER DEFAULT 0,
    mergeresult_usb TEXT,
    nfcurl TEXT
);";
                        // On a brand-new file this statement already includes nfcurl, so the ALTER
                        // below then fails as a duplicate column and that error is swallowed.
                        cmd.ExecuteNonQuery();
                    }
                    // SQLite has no ADD COLUMN IF NOT EXISTS, so the attempt itself serves as the
                    // existence test. Only SQLiteException is caught here; any other error type
                    // reaches the outer handler, which logs and rethrows.
                    try
                    {
                        // 先尝试添加 TEXT 列（没有则新增；已存在会抛出异常）
                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = "ALTER TABLE queue_tasks ADD COLUMN nfcurl TEXT;";
                            cmd.ExecuteNonQuery();
                        }
                    }
                    catch (SQLiteException)
                    {
                        // 列已存在等错误，忽略
                    }
                }
            }
            catch (Exception ex)
            {
                // The full exception text, including its stack trace, is logged before the bare
                // throw, which keeps the original stack for the caller.
                LogerUv.error($"check_database error: {ex}");
                throw;
            }
        }

        // -------------------- CRUD 操作 --------------------

        /// <summary>读取表中所有数据，并按 device_order_id 和 import_time 排序</summary>
        internal static List<ImportPrtTaskInfo> LoadData(out string msg)
        {
            lock (_lockObj)
            {
                // On success msg stays empty. On failure the method returns an empty list and sets
                // msg, so an empty list alone does not tell "no rows" apart from "error"; callers
                // must also check msg.
                msg = string.Empty;
                var list = new List<ImportPrtTaskInfo>();
                try
                {
                    // The connection is disposed at the end of this block, before the in-memory
                    // sort runs, so the sort does not hold the database open.
                    using (var conn = new SQLiteConnection(connection_string))
                    {
                        conn.Open();
                        using (var cmd = conn.CreateCommand())
                        {
                            // The ORDER BY here only fixes the read order. The LINQ sort after the
                            // loop reorders the whole list, so the final order comes from there.
                            cmd.CommandText = @"
SELECT device_order_id,
       guid,
       imgpath,
       import_time,
       remark,
       status,
       device_status,
       device_task_id,
       first_print_time,
       last_print_time,
       status_update_time,
       imgpath_prt,
       merge_time,
       imgpath_url,
       upload_time,
       sendcmd_time,
       hd,
       mergeresult_holeid,
       mergeresult_uniquecode,
       mergeresult_uniqueurl,
       mergeresult_loc_x,
       mergeresult_loc_y,
       mergeresult_loc_w,
       mergeresult_loc_h,
       mergeresult_usb,
       nfcurl
  FROM queue_tasks
 ORDER BY import_time;";
                            using (var reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // Each row becomes a fresh item. Text columns are read with
                                    // "as string", so a SQL NULL (DBNull) becomes null instead of
                                    // throwing.
                                    var item = new ImportPrtTaskInfo();
                                    item.device_order_id = reader["device_order_id"] as string;
                                    item.guid = reader["guid"] as string;
                                    item.imgpath = reader["imgpath"] as string;
                                    // import_time, status_update_time and sendcmd_time go through
                                    // ParseDateTime, which maps a missing or unreadable value to
                                    // DateTime.MinValue. The nullable time fields use
                                    // ParseNullableDateTime and map to null, which mirrors how the
                                    // write methods store them.
                                    item.import_time = ParseDateTime(reader["import_time"]);
                                    item.remark = reader["remark"] as string;
                                    // status is a REAL column. NULL becomes 0f; any other value is
                                    // converted from the stored number down to float.
                                    item.status = reader["status"] == DBNull.Value ? 0f : Convert.ToSingle(reader["status"]);
                                    item.device_status = reader["device_status"] as string;
                                    item.device_task_id = reader["device_task_id"] as string;
                                    // For the nullable time columns, NULL, an empty string or
                                    // unparseable text all come back as null.
                                    item.first_print_time = ParseNullableDateTime(reader["first_print_time"]);
                                    item.last_print_time = ParseNullableDateTime(reader["last_print_time"]);
                                    item.status_update_time = ParseDateTime(reader["status_update_time"]);
                                    item.imgpath_prt = reader["imgpath_prt"] as string;
                                    item.merge_time = ParseNullableDateTime(reader["merge_time"]);
                                    item.imgpath_url = reader["imgpath_url"] as string;
                                    item.upload_time = ParseNullableDateTime(reader["upload_time"]);
                                    item.sendcmd_time = ParseDateTime(reader["sendcmd_time"]);
                                    item.hd = reader["hd"] as string;
                                    item.mergeresult_holeid = reader["mergeresult_holeid"] as string;
                                    item.mergeresult_uniquecode = reader["mergeresult_uniquecode"] as string;
                                    item.mergeresult_uniqueurl = reader["mergeresult_uniqueurl"] as string;
                                    // The schema defaults these columns to 0, but an explicit NULL
                                    // is still mapped to 0 here. Convert.ToInt32 narrows the
                                    // 64-bit integer that SQLite returns for INTEGER columns.
                                    item.mergeresult_loc_x = reader["mergeresult_loc_x"] == DBNull.Value ? 0 : Convert.ToInt32(reader["mergeresult_loc_x"]);
                                    item.mergeresult_loc_y = reader["mergeresult_loc_y"] == DBNull.Value ? 0 : Convert.ToInt32(reader["mergeresult_loc_y"]);
                                    item.mergeresult_loc_w = reader["mergeresult_loc_w"] == DBNull.Value ? 0 : Convert.ToInt32(reader["mergeresult_loc_w"]);
                                    item.mergeresult_loc_h = reader["mergeresult_loc_h"] == DBNull.Value ? 0 : Convert.ToInt32(reader["mergeresult_loc_h"]);
                                    item.mergeresult_usb = reader["mergeresult_usb"] as string;
                                    list.Add(item);
                                }
                            }
                        }
                    }

                    // 按照 device_order_id 和 import_time 排序
                    list = list.GroupBy(a => a.device_order_id)
                            .OrderByDescending(a => a.Min(b => b.import_time))
                            .SelectMany(a => a.OrderByDescending(b => b.import_time).ToList())
                            .ToList();

                    // The sort above groups items by device_order_id, with null ids forming their
                    // own group. It orders the groups by their earliest import_time, latest first,
                    // and within each group puts the newest import first. Example: order A
                    // imported at 09:00 and 10:00, order B at 09:30. B's minimum (09:30) is later
                    // than A's (09:00), so the result is B@09:30, A@10:00, A@09:00. An item whose
                    // time parsed to MinValue drags its whole group to the end.
                    return list;
                }
                catch (Exception ex)
                {
                    // Any failure lands here, including a missing table when check_database has
                    // not run. The partly filled list is discarded in favour of a new empty one.
                    LogerUv.error(ex);
                    msg = ex.Message;
                    return new List<ImportPrtTaskInfo>();
                }
            }
        }

        /// <summary>插入单条记录，若 guid 已存在则失败</summary>
        internal static bool InsertOne(ImportPrtTaskInfo item, out string msg)
        {
            lock (_lockObj)
            {
                msg = string.Empty;
                try
                {
                    // Argument checks return before any connection is opened. guid must be
                    // non-blank because it is the primary key and the only lookup key used by
                    // every write method.
                    if (item == null)
                    {
                        msg = "Item is null";
                        return false;
                    }
                    if (string.IsNullOrWhiteSpace(item.guid))
                    {
                        msg = "Item guid is null or empty";
                        return false;
                    }

                    using (var conn = new SQLiteConnection(connection_string))
                    {
                        conn.Open();

                        // 检查 guid 是否已存在
                        using (var checkCmd = conn.CreateCommand())
                        {
                            // The COUNT check turns a duplicate into a readable message and a
                            // false return. If a duplicate somehow reached the INSERT, the PRIMARY
                            // KEY constraint would throw instead, and the catch below would still
                            // return false.
                            checkCmd.CommandText = "SELECT COUNT(*) FROM queue_tasks WHERE guid = @guid;";
                            checkCmd.Parameters.Add(new SQLiteParameter("@guid", item.guid));
                            int exists = Convert.ToInt32(checkCmd.ExecuteScalar());
                            if (exists > 0)
                            {
                                msg = $"Record with guid '{item.guid}' already exists";
                                LogerUv.error("InsertOne failed: " + msg);
                                return false;
                            }
                        }

                        // The transaction wraps a single INSERT. Commit makes it durable; leaving
                        // the block without Commit, for example when ExecuteNonQuery throws, lets
                        // disposal roll it back.
                        using (var transaction = conn.BeginTransaction())
                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = @"
INSERT INTO queue_tasks (
    device_order_id,
    guid,
    imgpath,
    import_time,
    remark,
    status,
    device_status,
    device_task_id,
    first_print_time,
    last_print_time,
    status_update_time,
    imgpath_prt,
    merge_time,
    imgpath_url,
    upload_time,
    sendcmd_time,
    hd,
    mergeresult_holeid,
    mergeresult_uniquecode,
    mergeresult_uniqueurl,
    mergeresult_loc_x,
    mergeresult_loc_y,
    mergeresult_loc_w,
    mergeresult_loc_h,
    mergeresult_usb,
    nfcurl
) VALUES (
    @device_order_id,
    @guid,
    @imgpath,
    @import_time,
    @remark,
    @status,
    @device_status,
    @device_task_id,
    @first_print_time,
    @last_print_time,
    @status_update_time,
    @imgpath_prt,
    @merge_time,
    @imgpath_url,
    @upload_time,
    @sendcmd_time,
    @hd,
    @mergeresult_holeid,
    @mergeresult_uniquecode,
    @mergeresult_uniqueurl,
    @mergeresult_loc_x,
    @mergeresult_loc_y,
    @mergeresult_loc_w,
    @mergeresult_loc_h,
    @mergeresult_usb,
    @nfcurl
);";

                            // Null strings are written as empty strings, so a field that was null
                            // on the item comes back from LoadData as "" rather than null.
                            cmd.Parameters.Add(new SQLiteParameter("@device_order_id", item.device_order_id ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@guid", item.guid));
                            cmd.Parameters.Add(new SQLiteParameter("@imgpath", item.imgpath ?? string.Empty));
                            // A non-nullable time equal to MinValue is stored as "", which
                            // ParseDateTime reads back as MinValue. Any other value is stored as
                            // UTC round-trip text.
                            cmd.Parameters.Add(new SQLiteParameter("@import_time", FormatDateTime(item.import_time)));
                            cmd.Parameters.Add(new SQLiteParameter("@remark", item.remark ?? string.Empty));
                            // The float status is bound directly and lands in the REAL column.
                            cmd.Parameters.Add(new SQLiteParameter("@status", item.status));
                            cmd.Parameters.Add(new SQLiteParameter("@device_status", item.device_status ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@device_task_id", item.device_task_id ?? string.Empty));
                            // FormatNullableDateTime gives null when the time is absent or
                            // MinValue; otherwise it gives the same UTC text as FormatDateTime.
                            cmd.Parameters.Add(new SQLiteParameter("@first_print_time", FormatNullableDateTime(item.first_print_time)));
                            cmd.Parameters.Add(new SQLiteParameter("@last_print_time", FormatNullableDateTime(item.last_print_time)));
                            cmd.Parameters.Add(new SQLiteParameter("@status_update_time", FormatDateTime(item.status_update_time)));
                            cmd.Parameters.Add(new SQLiteParameter("@imgpath_prt", item.imgpath_prt ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@merge_time", FormatNullableDateTime(item.merge_time)));
                            cmd.Parameters.Add(new SQLiteParameter("@imgpath_url", item.imgpath_url ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@upload_time", FormatNullableDateTime(item.upload_time)));
                            cmd.Parameters.Add(new SQLiteParameter("@sendcmd_time", FormatDateTime(item.sendcmd_time)));
                            cmd.Parameters.Add(new SQLiteParameter("@hd", item.hd ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@mergeresult_holeid", item.mergeresult_holeid ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@mergeresult_uniquecode", item.mergeresult_uniquecode ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@mergeresult_uniqueurl", item.mergeresult_uniqueurl ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@mergeresult_loc_x", item.mergeresult_loc_x));
                            cmd.Parameters.Add(new SQLiteParameter("@mergeresult_loc_y", item.mergeresult_loc_y));
                            cmd.Parameters.Add(new SQLiteParameter("@mergeresult_loc_w", item.mergeresult_loc_w));
                            cmd.Parameters.Add(new SQLiteParameter("@mergeresult_loc_h", item.mergeresult_loc_h));
                            cmd.Parameters.Add(new SQLiteParameter("@mergeresult_usb", item.mergeresult_usb ?? string.Empty));
                            // nfcurl is bound to an empty string regardless of the item's
                            // contents.
                            cmd.Parameters.Add(new SQLiteParameter("@nfcurl", string.Empty));

                            cmd.ExecuteNonQuery();
                            // Commit runs only after ExecuteNonQuery returned, so reaching the
                            // return below means the row is stored.
                            transaction.Commit();
                        }
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    msg = ex.Message;
                    LogerUv.error($"InsertOne error: {ex}");
                    return false;
                }
            }
        }


        /// <summary>更新单条记录</summary>
        internal static bool UpdateOne(ImportPrtTaskInfo item, out string msg)
        {
            lock (_lockObj)
            {
                msg = string.Empty;
                try
                {
                    // The same argument checks as InsertOne, returning false with a message before
                    // any database access.
                    if (item == null)
                    {
                        msg = "Item is null";
                        return false;
                    }
                    if (string.IsNullOrWhiteSpace(item.guid))
                    {
                        msg = "Item guid is null or empty";
                        return false;
                    }

                    using (var conn = new SQLiteConnection(connection_string))
                    {
                        conn.Open();

                        // 检查 guid 是否存在
                        using (var checkCmd = conn.CreateCommand())
                        {
                            // A guid that is not in the table returns false with a "not found"
                            // message, and nothing is written.
                            checkCmd.CommandText = "SELECT COUNT(*) FROM queue_tasks WHERE guid = @guid;";
                            checkCmd.Parameters.Add(new SQLiteParameter("@guid", item.guid));
                            int exists = Convert.ToInt32(checkCmd.ExecuteScalar());
                            if (exists == 0)
                            {
                                msg = $"Record with guid '{item.guid}' not found";
                                LogerUv.error("UpdateOne failed: " + msg);
                                return false;
                            }
                        }

                        using (var transaction = conn.BeginTransaction())
                        using (var cmd = conn.CreateCommand())
                        {
                            // Every column except guid is overwritten from the item. Null string
                            // fields on the item are stored as empty strings, not left as they
                            // were in the row.
                            cmd.CommandText = @"
UPDATE queue_tasks SET
    device_order_id = @device_order_id,
    imgpath = @imgpath,
    import_time = @import_time,
    remark = @remark,
    status = @status,
    device_status = @device_status,
    device_task_id = @device_task_id,
    first_print_time = @first_print_time,
    last_print_time = @last_print_time,
    status_update_time = @status_update_time,
    imgpath_prt = @imgpath_prt,
    merge_time = @merge_time,
    imgpath_url = @imgpath_url,
    upload_time = @upload_time,
    sendcmd_time = @sendcmd_time,
    hd = @hd,
    mergeresult_holeid = @mergeresult_holeid,
    mergeresult_uniquecode = @mergeresult_uniquecode,
    mergeresult_uniqueurl = @mergeresult_uniqueurl,
    mergeresult_loc_x = @mergeresult_loc_x,
    mergeresult_loc_y = @mergeresult_loc_y,
    mergeresult_loc_w = @mergeresult_loc_w,
    mergeresult_loc_h = @mergeresult_loc_h,
    mergeresult_usb = @mergeresult_usb,
    nfcurl = @nfcurl
WHERE guid = @guid;";

                            // Parameter values follow the same rules as InsertOne: null strings
                            // become "", MinValue times become "", and absent nullable times
                            // become null.
                            cmd.Parameters.Add(new SQLiteParameter("@device_order_id", item.device_order_id ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@guid", item.guid));
                            cmd.Parameters.Add(new SQLiteParameter("@imgpath", item.imgpath ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@import_time", FormatDateTime(item.import_time)));
                            cmd.Parameters.Add(new SQLiteParameter("@remark", item.remark ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@status", item.status));
                            cmd.Parameters.Add(new SQLiteParameter("@device_status", item.device_status ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@device_task_id", item.device_task_id ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@first_print_time", FormatNullableDateTime(item.first_print_time)));
                            cmd.Parameters.Add(new SQLiteParameter("@last_print_time", FormatNullableDateTime(item.last_print_time)));
                            cmd.Parameters.Add(new SQLiteParameter("@status_update_time", FormatDateTime(item.status_update_time)));
                            cmd.Parameters.Add(new SQLiteParameter("@imgpath_prt", item.imgpath_prt ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@merge_time", FormatNullableDateTime(item.merge_time)));
                            cmd.Parameters.Add(new SQLiteParameter("@imgpath_url", item.imgpath_url ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@upload_time", FormatNullableDateTime(item.upload_time)));
                            cmd.Parameters.Add(new SQLiteParameter("@sendcmd_time", FormatDateTime(item.sendcmd_time)));
                            cmd.Parameters.Add(new SQLiteParameter("@hd", item.hd ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@mergeresult_holeid", item.mergeresult_holeid ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@mergeresult_uniquecode", item.mergeresult_uniquecode ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@mergeresult_uniqueurl", item.mergeresult_uniqueurl ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@mergeresult_loc_x", item.mergeresult_loc_x));
                            cmd.Parameters.Add(new SQLiteParameter("@mergeresult_loc_y", item.mergeresult_loc_y));
                            cmd.Parameters.Add(new SQLiteParameter("@mergeresult_loc_w", item.mergeresult_loc_w));
                            cmd.Parameters.Add(new SQLiteParameter("@mergeresult_loc_h", item.mergeresult_loc_h));
                            cmd.Parameters.Add(new SQLiteParameter("@mergeresult_usb", item.mergeresult_usb ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@nfcurl", string.Empty));

                            // The existence check just above ran under the same lock, so rows is
                            // normally 1. If it is 0, msg carries a warning but the method still
                            // returns true.
                            int rows = cmd.ExecuteNonQuery();
                            if (rows == 0) msg = $"No rows updated for guid '{item.guid}'";
                            if (rows == 0) LogerUv.error("UpdateOne warning: " + msg);

                            // The update is committed even when rows is 0; with nothing changed,
                            // the commit has no effect on the data.
                            transaction.Commit();
                        }
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    msg = ex.Message;
                    LogerUv.error($"UpdateOne error: {ex}");
                    return false;
                }
            }
        }

        /// <summary>批量更新记录（事务）</summary>
        internal static bool UpdateMany(IEnumerable<ImportPrtTaskInfo> items, out string msg)
        {
            // Runs the whole batch under the shared lock, so no other CRUD call in this process
            // interleaves with it.
            lock (_lockObj)
            {
                msg = string.Empty;
                try
                {
                    if (items == null)
                    {
                        msg = "Items collection is null";
                        return false;
                    }
                    // The input is copied into a list so a lazily evaluated sequence is enumerated
                    // only once. A null element rejects the whole batch before any write happens.
                    var list = new List<ImportPrtTaskInfo>();
                    foreach (var it in items)
                    {
                        if (it == null)
                        {
                            msg = "Items collection contains null element";
                            return false;
                        }
                        list.Add(it);
                    }
                    // An empty batch is reported as a failure rather than as a successful no-op.
                    if (list.Count == 0)
                    {
                        msg = "Items collection is empty";
                        return false;
                    }

                    // 检查所有 guid 非空
                    foreach (var it in list)
                    {
                        // A single blank guid rejects the whole batch before the connection opens,
                        // so nothing is written for a partly invalid batch.
                        if (string.IsNullOrWhiteSpace(it.guid))
                        {
                            msg = "One or more items have guid null or empty";
                            return false;
                        }
                    }

                    var missingGuids = new List<string>();
                    using (var conn = new SQLiteConnection(connection_string))
                    {
                        conn.Open();
                        // One transaction covers every item. All updates commit together, and an
                        // exception on any item rolls back every row of the batch.
                        using (var transaction = conn.BeginTransaction())
                        {
                            using (var cmd = conn.CreateCommand())
                            {
                                // The command and its parameters are created once and reused for
                                // every item; only the parameter values change on each pass.
                                cmd.CommandText = @"
UPDATE queue_tasks SET
    device_order_id = @device_order_id,
    imgpath = @imgpath,
    import_time = @import_time,
    remark = @remark,
    status = @status,
    device_status = @device_status,
    device_task_id = @device_task_id,
    first_print_time = @first_print_time,
    last_print_time = @last_print_time,
    status_update_time = @status_update_time,
    imgpath_prt = @imgpath_prt,
    merge_time = @merge_time,
    imgpath_url = @imgpath_url,
    upload_time = @upload_time,
    sendcmd_time = @sendcmd_time,
    hd = @hd,
    mergeresult_holeid = @mergeresult_holeid,
    mergeresult_uniquecode = @mergeresult_uniquecode,
    mergeresult_uniqueurl = @mergeresult_uniqueurl,
    mergeresult_loc_x = @mergeresult_loc_x,
    mergeresult_loc_y = @mergeresult_loc_y,
    mergeresult_loc_w = @mergeresult_loc_w,
    mergeresult_loc_h = @mergeresult_loc_h,
    mergeresult_usb = @mergeresult_usb,
    nfcurl = @nfcurl
WHERE guid = @guid;";

                                // These initial values are placeholders. The loop below assigns
                                // every parameter's Value before each execution, so none of these
                                // values reach the table.
                                cmd.Parameters.Add(new SQLiteParameter("@device_order_id", string.Empty));
                                cmd.Parameters.Add(new SQLiteParameter("@imgpath", string.Empty));
                                cmd.Parameters.Add(new SQLiteParameter("@import_time", string.Empty));
                                cmd.Parameters.Add(new SQLiteParameter("@remark", string.Empty));
                                cmd.Parameters.Add(new SQLiteParameter("@status", DbType.AnsiString));
                                cmd.Parameters.Add(new SQLiteParameter("@device_status", string.Empty));
                                cmd.Parameters.Add(new SQLiteParameter("@device_task_id", string.Empty));
                                cmd.Parameters.Add(new SQLiteParameter("@first_print_time", DBNull.Value));
                                cmd.Parameters.Add(new SQLiteParameter("@last_print_time", DBNull.Value));
                                cmd.Parameters.Add(new SQLiteParameter("@status_update_time", string.Empty));
                                cmd.Parameters.Add(new SQLiteParameter("@imgpath_prt", string.Empty));
                                cmd.Parameters.Add(new SQLiteParameter("@merge_time", DBNull.Value));
                                cmd.Parameters.Add(new SQLiteParameter("@imgpath_url", string.Empty));
                                cmd.Parameters.Add(new SQLiteParameter("@upload_time", DBNull.Value));
                                cmd.Parameters.Add(new SQLiteParameter("@sendcmd_time", string.Empty));
                                cmd.Parameters.Add(new SQLiteParameter("@guid", string.Empty));
                                cmd.Parameters.Add(new SQLiteParameter("@hd", string.Empty));
                                cmd.Parameters.Add(new SQLiteParameter("@mergeresult_holeid", string.Empty));
                                cmd.Parameters.Add(new SQLiteParameter("@mergeresult_uniquecode", string.Empty));
                                cmd.Parameters.Add(new SQLiteParameter("@mergeresult_uniqueurl", string.Empty));
                                cmd.Parameters.Add(new SQLiteParameter("@mergeresult_loc_x", DbType.AnsiString));
                                cmd.Parameters.Add(new SQLiteParameter("@mergeresult_loc_y", DbType.AnsiString));
                                cmd.Parameters.Add(new SQLiteParameter("@mergeresult_loc_w", DbType.AnsiString));
                                cmd.Parameters.Add(new SQLiteParameter("@mergeresult_loc_h", DbType.AnsiString));
                                cmd.Parameters.Add(new SQLiteParameter("@mergeresult_usb", string.Empty));
                                cmd.Parameters.Add(new SQLiteParameter("@nfcurl", string.Empty));

                                foreach (var item in list)
                                {
                                    // Values mirror UpdateOne's rules: null strings become "",
                                    // MinValue times become "", and the float and integer fields
                                    // are bound as they are.
                                    cmd.Parameters["@device_order_id"].Value = item.device_order_id ?? string.Empty;
                                    cmd.Parameters["@imgpath"].Value = item.imgpath ?? string.Empty;
                                    cmd.Parameters["@import_time"].Value = FormatDateTime(item.import_time);
                                    cmd.Parameters["@remark"].Value = item.remark ?? string.Empty;
                                    cmd.Parameters["@status"].Value = item.status;
                                    cmd.Parameters["@device_status"].Value = item.device_status ?? string.Empty;
                                    cmd.Parameters["@device_task_id"].Value = item.device_task_id ?? string.Empty;
                                    // The cast to object lets ?? fall back to DBNull.Value when
                                    // FormatNullableDateTime returns null, so absent times are
                                    // stored as SQL NULL.
                                    cmd.Parameters["@first_print_time"].Value = (object)FormatNullableDateTime(item.first_print_time) ?? DBNull.Value;
                                    cmd.Parameters["@last_print_time"].Value = (object)FormatNullableDateTime(item.last_print_time) ?? DBNull.Value;
                                    cmd.Parameters["@status_update_time"].Value = FormatDateTime(item.status_update_time);
                                    cmd.Parameters["@imgpath_prt"].Value = item.imgpath_prt ?? string.Empty;
                                    cmd.Parameters["@merge_time"].Value = (object)FormatNullableDateTime(item.merge_time) ?? DBNull.Value;
                                    cmd.Parameters["@imgpath_url"].Value = item.imgpath_url ?? string.Empty;
                                    cmd.Parameters["@upload_time"].Value = (object)FormatNullableDateTime(item.upload_time) ?? DBNull.Value;
                                    cmd.Parameters["@sendcmd_time"].Value = FormatDateTime(item.sendcmd_time);
                                    // guid drives the WHERE clause, so each pass updates at most
                                    // the one row with that primary key.
                                    cmd.Parameters["@guid"].Value = item.guid;
                                    cmd.Parameters["@hd"].Value = item.hd;
                                    cmd.Parameters["@mergeresult_holeid"].Value = item.mergeresult_holeid ?? string.Empty;
                                    cmd.Parameters["@mergeresult_uniquecode"].Value = item.mergeresult_uniquecode ?? string.Empty;
                                    cmd.Parameters["@mergeresult_uniqueurl"].Value = item.mergeresult_uniqueurl ?? string.Empty;
                                    cmd.Parameters["@mergeresult_loc_x"].Value = item.mergeresult_loc_x;
                                    cmd.Parameters["@mergeresult_loc_y"].Value = item.mergeresult_loc_y;
                                    cmd.Parameters["@mergeresult_loc_w"].Value = item.mergeresult_loc_w;
                                    cmd.Parameters["@mergeresult_loc_h"].Value = item.mergeresult_loc_h;
                                    cmd.Parameters["@mergeresult_usb"].Value = item.mergeresult_usb ?? string.Empty;
                                    cmd.Parameters["@nfcurl"].Value = string.Empty;

                                    // A result of 0 means the guid is not in the table. Such guids
                                    // are collected in missingGuids, but the method still returns
                                    // true with an empty msg, and the other items are still
                                    // committed.
                                    int rows = cmd.ExecuteNonQuery();
                                    if (rows == 0) missingGuids.Add(item.guid);
                                }
                            }

                            // Commit runs only after every item was executed without an exception.
                            transaction.Commit();
                        }
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    msg = ex.Message;
                    LogerUv.error($"UpdateMany error: {ex}");
                    return false;
                }
            }
        }


        /// <summary>删除单条记录（按 guid）</summary>
        internal static bool DeleteOne(string guid, out string msg)
        {
            // Wraps the guid in a one-element list, so it gets DeleteMany's validation,
            // transaction and missing-row reporting. A null or blank guid yields the "contains
            // null or empty guid" message.
            return DeleteMany(new List<string> { guid }, out msg);
        }

        /// <summary>批量删除记录（按 guid 列表）</summary>
        internal static bool DeleteMany(IEnumerable<string> guids, out string msg)
        {
            // Same lock as the other CRUD methods, so a delete cannot interleave with a load or
            // update in this process.
            lock (_lockObj)
            {
                msg = string.Empty;
                try
                {
                    if (guids == null)
                    {
                        msg = "Guids collection is null";
                        return false;
                    }
                    // The guids are copied and validated in one pass. A blank entry rejects the
                    // whole call before any delete runs.
                    var list = new List<string>();
                    foreach (var g in guids)
                    {
                        if (string.IsNullOrWhiteSpace(g))
                        {
                            msg = "Guids collection contains null or empty guid";
                            return false;
                        }
                        list.Add(g);
                    }
                    if (list.Count == 0)
                    {
                        msg = "Guids collection is empty";
                        return false;
                    }

                    // Collects guids whose DELETE affected no row; they decide the return value
                    // after the commit.
                    var missingGuids = new List<string>();
                    using (var conn = new SQLiteConnection(connection_string))
                    {
                        conn.Open();
                        // All deletes share one transaction and commit together. An exception
                        // rolls back every delete in the batch.
                        using (var transaction = conn.BeginTransaction())
                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = "DELETE FROM queue_tasks WHERE guid = @guid;";
                            cmd.Parameters.Add(new SQLiteParameter("@guid", string.Empty));

                            // A guid listed twice deletes its row on the first pass and affects 0
                            // rows on the second. Example: ["a","a"] with row a present gives 1
                            // and then 0, so the call ends with msg "No rows deleted for guid(s):
                            // a" and returns false, even though the row is gone.
                            foreach (var g in list)
                            {
                                cmd.Parameters["@guid"].Value = g;
                                int rows = cmd.ExecuteNonQuery();
                                if (rows == 0) missingGuids.Add(g);
                            }

                            // Commit happens before the missing-guid check, so rows that matched
                            // are deleted even when other guids in the batch were missing.
                            transaction.Commit();
                        }
                    }

                    // A false return on this path does not mean nothing changed: the matched
                    // deletes are already committed, and msg lists only the guids that matched
                    // nothing.
                    if (missingGuids.Count > 0)
                    {
                        msg = $"No rows deleted for guid(s): {string.Join(", ", missingGuids)}";
                        LogerUv.error("DeleteMany warning: " + msg);
                        return false;
                    }

                    return true;
                }
                catch (Exception ex)
                {
                    msg = ex.Message;
                    LogerUv.error($"DeleteMany error: {ex}");
                    return false;
                }
            }
        }

        // -------------------- 辅助方法 --------------------

        private static string FormatDateTime(DateTime dt)
        {
            // MinValue is the "no time" marker and becomes "". Other values are converted to UTC,
            // with Unspecified kind treated as local, and written in the "o" format. Example:
            // 10:00 Local at UTC+8 is stored as 02:00 with seven fractional digits and a trailing
            // Z.
            if (dt == DateTime.MinValue) return string.Empty;
            // 保存为 UTC，并使用 ISO 格式（往返）
            return dt.ToUniversalTime().ToString("o", System.Globalization.CultureInfo.InvariantCulture);
        }

        private static string FormatNullableDateTime(DateTime? dt)
        {
            // Same format as FormatDateTime, but an absent value or MinValue gives null, which the
            // write methods store as SQL NULL.
            if (!dt.HasValue || dt.Value == DateTime.MinValue) return null;
            return dt.Value.ToUniversalTime().ToString("o", System.Globalization.CultureInfo.InvariantCulture);
        }

        private static DateTime ParseDateTime(object value)
        {
            // The provider is null, so the current culture is used. RoundtripKind keeps a trailing
            // Z as Utc kind, so ToLocalTime shifts it back. Continuing the example, 02:00Z is
            // returned as 10:00 Local on a UTC+8 machine.
            if (value == null || value == DBNull.Value) return DateTime.MinValue;
            string s = Convert.ToString(value);
            // The empty string that FormatDateTime writes for MinValue comes back as MinValue
            // here, which completes the round trip.
            if (string.IsNullOrWhiteSpace(s)) return DateTime.MinValue;
            DateTime parsed;
            if (DateTime.TryParse(s, null, System.Globalization.DateTimeStyles.RoundtripKind, out parsed))
            {
                // Text without an offset parses as Unspecified kind, and ToLocalTime treats such a
                // value as UTC before converting it.
                return parsed.ToLocalTime(); // 读取时转换为本地时间
            }
            // Unparseable text also yields MinValue, so it cannot be told apart from a time that
            // was never set.
            return DateTime.MinValue;
        }

        private static DateTime? ParseNullableDateTime(object value)
        {
            // Nullable counterpart of ParseDateTime: NULL, an empty string or unparseable text
            // give null instead of MinValue, matching FormatNullableDateTime's null on write.
            if (value == null || value == DBNull.Value) return null;
            string s = Convert.ToString(value);
            if (string.IsNullOrWhiteSpace(s)) return null;
            DateTime parsed;
            if (DateTime.TryParse(s, null, System.Globalization.DateTimeStyles.RoundtripKind, out parsed))
            {
                // As in ParseDateTime, a UTC value read back is shifted to the machine's local
                // time.
                return parsed.ToLocalTime();
            }
            return null;
        }
    }
}
