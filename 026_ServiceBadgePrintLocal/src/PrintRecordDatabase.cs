/*
 * Keeps badge print records in a local SQLite file under the application's data folder, through
 * static methods that each open their own connection. CheckDatabase creates the folder, the file,
 * the table, any missing columns and the indexes that the other methods rely on, so it should run
 * before them. InsertOrUpdate, LoadAll, GetStatistics, ClearAll and UpdateNfcStatus all take the
 * same lock, so within one process only one of them uses the database at a time. Times are written
 * as UTC round-trip strings by the Format helpers and turned back into local times by the Parse
 * helpers.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;

namespace Service.BadgePrint.Local
{
    /// <summary>
    /// 打印记录数据库管理 (SQLite 实现)
    /// </summary>
    public class PrintRecordDatabase
    {
        /// <summary>
        /// Resolves to a data subfolder of the application base directory; CheckDatabase creates
        /// that folder and the file if they are absent.
        /// </summary>
        private static readonly string DataFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "print_records.db");
        /// <summary>
        /// Built once from the path; every method opens a fresh connection with it rather than
        /// sharing one.
        /// </summary>
        private static readonly string ConnectionString = $"Data Source={DataFilePath};Version=3";
        /// <summary>
        /// Taken by every public method except CheckDatabase, so a read, write or clear never
        /// overlaps another one in this process.
        /// </summary>
        private static readonly object LockObj = new object();
        /// <summary>
        /// Used only by the LoadAll query; the other statements name print_records directly, so
        /// renaming the table means changing both.
        /// </summary>
        private const string TableName = "print_records";

        /// <summary>
        /// 检查并创建目录和数据库
        /// </summary>
        public static void CheckDatabase()
        {
            // Any failure below, including creating the folder or the file, is rethrown with a
            // prefixed message and the original exception kept as the inner exception.
            try
            {
                // 确保目录存在
                var dir = Path.GetDirectoryName(DataFilePath);
                // Creation is skipped when the path has no directory part or the folder already
                // exists.
                if (!string.IsNullOrWhiteSpace(dir) && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // 如果文件不存在，创建数据库
                if (!File.Exists(DataFilePath))
                {
                    // Creates an empty database file; the table itself is added by the statement
                    // below.
                    SQLiteConnection.CreateFile(DataFilePath);
                }

                using (var conn = new SQLiteConnection(ConnectionString))
                {
                    conn.Open();
                    // 创建基础表
                    using (var cmd = conn.CreateCommand())
                    {
                        // On a new file this creates the full schema; on an existing file IF NOT
                        // EXISTS leaves the old table unchanged, which is why the column checks
                        // follow. guid is UNIQUE, so two rows can never share a guid.
                        cmd.CommandText = @"
CREATE TABLE IF NOT EXISTS print_records (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    guid TEXT UNIQUE,
    device_order_id TEXT,
    device_task_id TEXT,
    status INTEGER,
    imgpath TEXT,
    imgpath_prt TEXT,
    imgpath_url TEXT,
    mergeresult_holeid TEXT,
    mergeresult_uniquecode TEXT,
    mergeresult_uniqueurl TEXT,
    mergeresult_loc_x INTEGER DEFAULT 0,
    mergeresult_loc_y INTEGER DEFAULT 0,
    mergeresult_loc_w INTEGER DEFAULT 0,
    mergeresult_loc_h INTEGER DEFAULT 0,
    mergeresult_usb TEXT,
    remark TEXT,
    import_time TEXT,
    merge_time TEXT,
    upload_time TEXT,
    create_time TEXT,
    update_time TEXT,
    nfc_write_status INTEGER DEFAULT 0,
    nfc_tag_uid TEXT,
    nfc_retry_count INTEGER DEFAULT 0,
    nfc_error_message TEXT,
    nfc_write_time TEXT,
    nfc_reader_name TEXT
);";
                        cmd.ExecuteNonQuery();
                    }

                    // 兼容旧版本数据库：检查并添加缺失的字段
                    AddColumnIfNotExists(conn, "nfc_write_status", "INTEGER DEFAULT 0");
                    // Each call compares against the live column list, so for a table just created
                    // above every call finds its column and changes nothing; only a table made
                    // before these columns existed gets them, with the same types and defaults as
                    // the CREATE statement.
                    AddColumnIfNotExists(conn, "nfc_tag_uid", "TEXT");
                    AddColumnIfNotExists(conn, "nfc_retry_count", "INTEGER DEFAULT 0");
                    AddColumnIfNotExists(conn, "nfc_error_message", "TEXT");
                    AddColumnIfNotExists(conn, "nfc_write_time", "TEXT");
                    AddColumnIfNotExists(conn, "nfc_reader_name", "TEXT");
                    AddColumnIfNotExists(conn, "mergeresult_loc_x", "INTEGER DEFAULT 0");
                    AddColumnIfNotExists(conn, "mergeresult_loc_y", "INTEGER DEFAULT 0");
                    AddColumnIfNotExists(conn, "mergeresult_loc_w", "INTEGER DEFAULT 0");
                    AddColumnIfNotExists(conn, "mergeresult_loc_h", "INTEGER DEFAULT 0");
                    AddColumnIfNotExists(conn, "mergeresult_usb", "TEXT");

                    // 创建索引
                    using (var cmd = conn.CreateCommand())
                    {
                        // The guid index serves the lookups by guid in InsertOrUpdate and
                        // UpdateNfcStatus, the status index serves the filtered loads and the
                        // counts, and the create_time index serves the ordering in LoadAll.
                        cmd.CommandText = "CREATE INDEX IF NOT EXISTS idx_guid ON print_records(guid);";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "CREATE INDEX IF NOT EXISTS idx_status ON print_records(status);";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "CREATE INDEX IF NOT EXISTS idx_create_time ON print_records(create_time);";
                        cmd.ExecuteNonQuery();
                        cmd.CommandText = "CREATE INDEX IF NOT EXISTS idx_nfc_write_status ON print_records(nfc_write_status);";
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new Exception($"初始化数据库失败: {ex.Message}", ex);
            }
        }

        /// <summary>
        /// 检查列是否存在，不存在则添加 (兼容旧版本数据库)
        /// </summary>
        private static void AddColumnIfNotExists(SQLiteConnection conn, string columnName, string columnType)
        {
            // Any error, from reading the column list or from ALTER TABLE, is swallowed, so one
            // column that cannot be checked or added does not stop the others or startup.
            try
            {
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "PRAGMA table_info(print_records);";
                    var exists = false;
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var name = reader["name"].ToString();
                            // The match ignores case, as SQLite column names are not case
                            // sensitive.
                            if (name.Equals(columnName, StringComparison.OrdinalIgnoreCase))
                            {
                                exists = true;
                                break;
                            }
                        }
                    }

                    if (!exists)
                    {
                        // The command is reused once its reader is disposed. columnName and
                        // columnType are placed straight into the SQL text, and every caller here
                        // passes fixed values. Rows that already exist get the column default, for
                        // example 0 for nfc_retry_count.
                        cmd.CommandText = $"ALTER TABLE print_records ADD COLUMN {columnName} {columnType};";
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch
            {
                // 忽略错误，防止应用启动失败
            }
        }

        /// <summary>
        /// 插入或更新打印记录
        /// </summary>
        public static bool InsertOrUpdate(PrintRecordModel record, out string msg)
        {
            // The lock covers both the existence check and the write, so within this process no
            // other call can run between them.
            lock (LockObj)
            {
                msg = string.Empty;
                try
                {
                    // A record without a guid is refused, because the guid decides between update
                    // and insert.
                    if (record == null || string.IsNullOrWhiteSpace(record.Guid))
                    {
                        msg = "记录为空或GUID无效";
                        return false;
                    }

                    using (var conn = new SQLiteConnection(ConnectionString))
                    {
                        conn.Open();
                        // 先检查是否存在
                        bool exists = false;
                        using (var cmd = conn.CreateCommand())
                        {
                            // Since guid is UNIQUE the count is 0 or 1; 1 selects the UPDATE and 0
                            // the INSERT.
                            cmd.CommandText = "SELECT COUNT(*) FROM print_records WHERE guid = @guid;";
                            cmd.Parameters.Add(new SQLiteParameter("@guid", record.Guid));
                            var count = Convert.ToInt32(cmd.ExecuteScalar());
                            exists = count > 0;
                        }

                        using (var cmd = conn.CreateCommand())
                        {
                            // The UPDATE leaves create_time and every nfc column untouched, so a
                            // record saved again keeps its creation time and its NFC progress.
                            if (exists)
                            {
                                // 更新
                                cmd.CommandText = @"
UPDATE print_records SET
    device_order_id = @device_order_id,
    device_task_id = @device_task_id,
    status = @status,
    imgpath = @imgpath,
    imgpath_prt = @imgpath_prt,
    imgpath_url = @imgpath_url,
    mergeresult_holeid = @mergeresult_holeid,
    mergeresult_uniquecode = @mergeresult_uniquecode,
    mergeresult_uniqueurl = @mergeresult_uniqueurl,
    mergeresult_loc_x = @mergeresult_loc_x,
    mergeresult_loc_y = @mergeresult_loc_y,
    mergeresult_loc_w = @mergeresult_loc_w,
    mergeresult_loc_h = @mergeresult_loc_h,
    mergeresult_usb = @mergeresult_usb,
    remark = @remark,
    import_time = @import_time,
    merge_time = @merge_time,
    upload_time = @upload_time,
    update_time = @update_time
WHERE guid = @guid;";
                            }
                            else
                            {
                                // 插入
                                cmd.CommandText = @"
INSERT INTO print_records (
    guid, device_order_id, device_task_id, status,
    imgpath, imgpath_prt, imgpath_url,
    mergeresult_holeid, mergeresult_uniquecode, mergeresult_uniqueurl,
    mergeresult_loc_x, mergeresult_loc_y, mergeresult_loc_w, mergeresult_loc_h, mergeresult_usb,
    remark, import_time, merge_time, upload_time, create_time, update_time
) VALUES (
    @guid, @device_order_id, @device_task_id, @status,
    @imgpath, @imgpath_prt, @imgpath_url,
    @mergeresult_holeid, @mergeresult_uniquecode, @mergeresult_uniqueurl,
    @mergeresult_loc_x, @mergeresult_loc_y, @mergeresult_loc_w, @mergeresult_loc_h, @mergeresult_usb,
    @remark, @import_time, @merge_time, @upload_time, @create_time, @update_time
);";
                                // Only the INSERT text contains @create_time, so it is bound here
                                // and not with the shared parameters below.
                                cmd.Parameters.Add(new SQLiteParameter("@create_time", FormatDateTime(record.CreateTime)));
                            }

                            // 公共参数
                            cmd.Parameters.Add(new SQLiteParameter("@guid", record.Guid ?? string.Empty));
                            // Shared by both statements; null text fields are stored as empty
                            // strings, so rows written here read back as empty rather than null.
                            cmd.Parameters.Add(new SQLiteParameter("@device_order_id", record.DeviceOrderId ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@device_task_id", record.DeviceTaskId ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@status", record.Status));
                            cmd.Parameters.Add(new SQLiteParameter("@imgpath", record.ImgPath ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@imgpath_prt", record.ImgPathPrt ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@imgpath_url", record.ImgPathUrl ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@mergeresult_holeid", record.MergeResultHoleId ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@mergeresult_uniquecode", record.MergeResultUniqueCode ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@mergeresult_uniqueurl", record.MergeResultUniqueUrl ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@mergeresult_loc_x", record.MergeResultLocX));
                            cmd.Parameters.Add(new SQLiteParameter("@mergeresult_loc_y", record.MergeResultLocY));
                            cmd.Parameters.Add(new SQLiteParameter("@mergeresult_loc_w", record.MergeResultLocW));
                            cmd.Parameters.Add(new SQLiteParameter("@mergeresult_loc_h", record.MergeResultLocH));
                            cmd.Parameters.Add(new SQLiteParameter("@mergeresult_usb", record.MergeResultUsb ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@remark", record.Remark ?? string.Empty));
                            // Non-nullable times go through FormatDateTime, which stores
                            // DateTime.MinValue as an empty string; the nullable merge and upload
                            // times go through FormatNullableDateTime, which gives null when there
                            // is no value.
                            cmd.Parameters.Add(new SQLiteParameter("@import_time", FormatDateTime(record.ImportTime)));
                            cmd.Parameters.Add(new SQLiteParameter("@merge_time", FormatNullableDateTime(record.MergeTime)));
                            cmd.Parameters.Add(new SQLiteParameter("@upload_time", FormatNullableDateTime(record.UploadTime)));
                            // update_time comes from the record and not from the clock, so the
                            // stored value is whatever the caller set.
                            cmd.Parameters.Add(new SQLiteParameter("@update_time", FormatDateTime(record.UpdateTime)));

                            cmd.ExecuteNonQuery();
                        }
                    }
                    // True means the chosen statement ran without an exception.
                    return true;
                }
                catch (Exception ex)
                {
                    // Any SQLite or conversion error is reported through msg and a false result
                    // instead of being thrown.
                    msg = ex.Message;
                    return false;
                }
            }
        }



        /// <summary>
        /// 加载所有记录
        /// </summary>
        public static List<PrintRecordModel> LoadAll(int? statusFilter = null, int limit = 1000)
        {
            // The list is created outside the try, so a failure part way through still returns the
            // rows read up to that point, or an empty list.
            lock (LockObj)
            {
                var result = new List<PrintRecordModel>();
                try
                {
                    using (var conn = new SQLiteConnection(ConnectionString))
                    {
                        conn.Open();
                        using (var cmd = conn.CreateCommand())
                        {
                            // statusFilter is an int, so its value goes straight into the SQL;
                            // null means no WHERE clause and rows of every status are loaded.
                            var where = statusFilter.HasValue ? $"WHERE status = {statusFilter.Value}" : "";
                            // Rows come newest first by the create_time text. All times share one
                            // UTC round-trip form, so text order matches time order, and rows with
                            // an empty create_time come last. limit caps the row count at 1000 by
                            // default.
                            cmd.CommandText = $@"
SELECT id, guid, device_order_id, device_task_id, status,
       imgpath, imgpath_prt, imgpath_url,
       mergeresult_holeid, mergeresult_uniquecode, mergeresult_uniqueurl,
       mergeresult_loc_x, mergeresult_loc_y, mergeresult_loc_w, mergeresult_loc_h, mergeresult_usb,
       remark, import_time, merge_time, upload_time, create_time, update_time,
       nfc_write_status, nfc_tag_uid, nfc_retry_count, nfc_error_message, nfc_write_time, nfc_reader_name
FROM {TableName}
{where}
ORDER BY create_time DESC
LIMIT {limit};";
                            using (var reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    // id is read by position 0 and every other column by name.
                                    // Text columns use as string, so NULL becomes null; integer
                                    // columns fall back to 0 through the null check or GetSafeInt;
                                    // times are parsed back into local time.
                                    result.Add(new PrintRecordModel
                                    {
                                        Id = reader.GetInt64(0),
                                        Guid = reader["guid"] as string,
                                        DeviceOrderId = reader["device_order_id"] as string,
                                        DeviceTaskId = reader["device_task_id"] as string,
                                        Status = reader["status"] == DBNull.Value ? 0 : Convert.ToInt32(reader["status"]),
                                        ImgPath = reader["imgpath"] as string,
                                        ImgPathPrt = reader["imgpath_prt"] as string,
                                        ImgPathUrl = reader["imgpath_url"] as string,
                                        MergeResultHoleId = reader["mergeresult_holeid"] as string,
                                        MergeResultUniqueCode = reader["mergeresult_uniquecode"] as string,
                                        MergeResultUniqueUrl = reader["mergeresult_uniqueurl"] as string,
                                        MergeResultLocX = GetSafeInt(reader, "mergeresult_loc_x"),
                                        MergeResultLocY = GetSafeInt(reader, "mergeresult_loc_y"),
                                        MergeResultLocW = GetSafeInt(reader, "mergeresult_loc_w"),
                                        MergeResultLocH = GetSafeInt(reader, "mergeresult_loc_h"),
                                        MergeResultUsb = reader["mergeresult_usb"] as string,
                                        Remark = reader["remark"] as string,
                                        ImportTime = ParseDateTime(reader["import_time"]),
                                        MergeTime = ParseNullableDateTime(reader["merge_time"]),
                                        UploadTime = ParseNullableDateTime(reader["upload_time"]),
                                        CreateTime = ParseDateTime(reader["create_time"]),
                                        UpdateTime = ParseDateTime(reader["update_time"]),
                                        NfcWriteStatus = GetSafeInt(reader, "nfc_write_status"),
                                        NfcTagUid = reader["nfc_tag_uid"] as string,
                                        NfcRetryCount = GetSafeInt(reader, "nfc_retry_count"),
                                        NfcErrorMessage = reader["nfc_error_message"] as string,
                                        NfcWriteTime = ParseNullableDateTime(reader["nfc_write_time"]),
                                        NfcReaderName = reader["nfc_reader_name"] as string
                                    });
                                }
                            }
                        }
                    }
                }
                catch { }
                return result;
            }
        }

        /// <summary>
        /// Returns 0 for null, DBNull, a value that cannot convert to int, or a column the reader
        /// lacks, so one bad field never fails the whole load.
        /// </summary>
        private static int GetSafeInt(SQLiteDataReader reader, string columnName)
        {
            try
            {
                var obj = reader[columnName];
                if (obj == null || obj == DBNull.Value) return 0;
                return Convert.ToInt32(obj);
            }
            catch { return 0; }
        }

        /// <summary>
        /// 获取统计信息
        /// </summary>
        public static PrintRecordStats GetStatistics()
        {
            lock (LockObj)
            {
                try
                {
                    using (var conn = new SQLiteConnection(ConnectionString))
                    {
                        conn.Open();
                        using (var cmd = conn.CreateCommand())
                        {
                            // One command is reused for three counts: all rows, status 1 and
                            // status 2. Other statuses count only toward Total; for example
                            // statuses 1, 2, 2 and 0 give Total 4, Printing 1, Completed 2.
                            cmd.CommandText = "SELECT COUNT(*) FROM print_records;";
                            var total = Convert.ToInt32(cmd.ExecuteScalar());

                            cmd.CommandText = "SELECT COUNT(*) FROM print_records WHERE status = 1;";
                            var printing = Convert.ToInt32(cmd.ExecuteScalar());

                            cmd.CommandText = "SELECT COUNT(*) FROM print_records WHERE status = 2;";
                            var complete = Convert.ToInt32(cmd.ExecuteScalar());

                            return new PrintRecordStats { Total = total, Printing = printing, Completed = complete };
                        }
                    }
                }
                catch
                {
                    // Any failure, such as a missing table, yields a stats object with every count
                    // at zero.
                    return new PrintRecordStats();
                }
            }
        }

        /// <summary>
        /// 清空所有记录
        /// </summary>
        public static bool ClearAll(out string msg)
        {
            lock (LockObj)
            {
                msg = string.Empty;
                try
                {
                    using (var conn = new SQLiteConnection(ConnectionString))
                    {
                        conn.Open();
                        using (var cmd = conn.CreateCommand())
                        {
                            // Deletes every row but keeps the table, its columns and its indexes;
                            // with AUTOINCREMENT, new ids continue from the highest id used
                            // before.
                            cmd.CommandText = "DELETE FROM print_records;";
                            cmd.ExecuteNonQuery();
                        }
                    }
                    return true;
                }
                catch (Exception ex)
                {
                    msg = ex.Message;
                    return false;
                }
            }
        }

        /// <summary>
        /// 更新NFC写入状态
        /// </summary>
        public static bool UpdateNfcStatus(string guid, int nfcStatus, string tagUid, int retryCount, string errorMessage, string readerName, string writeTime, out string msg)
        {
            lock (LockObj)
            {
                msg = string.Empty;
                try
                {
                    // Only the guid is required; every other argument may be null and is replaced
                    // below.
                    if (string.IsNullOrWhiteSpace(guid))
                    {
                        msg = "GUID为空";
                        return false;
                    }

                    using (var conn = new SQLiteConnection(ConnectionString))
                    {
                        conn.Open();
                        using (var cmd = conn.CreateCommand())
                        {
                            // Changes only the NFC columns and update_time, leaving the print data
                            // written by InsertOrUpdate as it is.
                            cmd.CommandText = @"
UPDATE print_records SET
    nfc_write_status = @nfc_write_status,
    nfc_tag_uid = @nfc_tag_uid,
    nfc_retry_count = @nfc_retry_count,
    nfc_error_message = @nfc_error_message,
    nfc_write_time = @nfc_write_time,
    nfc_reader_name = @nfc_reader_name,
    update_time = @update_time
WHERE guid = @guid;";
                            cmd.Parameters.Add(new SQLiteParameter("@guid", guid));
                            cmd.Parameters.Add(new SQLiteParameter("@nfc_write_status", nfcStatus));
                            cmd.Parameters.Add(new SQLiteParameter("@nfc_tag_uid", tagUid ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@nfc_retry_count", retryCount));
                            cmd.Parameters.Add(new SQLiteParameter("@nfc_error_message", errorMessage ?? string.Empty));
                            // writeTime is stored as given. When it is null, the local clock time
                            // is written with no zone, unlike the UTC round-trip strings of the
                            // Format helpers, and ParseNullableDateTime reads such a value back as
                            // local time.
                            cmd.Parameters.Add(new SQLiteParameter("@nfc_write_time", writeTime ?? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")));
                            cmd.Parameters.Add(new SQLiteParameter("@nfc_reader_name", readerName ?? string.Empty));
                            // Here update_time is always the current time, not a value supplied by
                            // the caller.
                            cmd.Parameters.Add(new SQLiteParameter("@update_time", FormatDateTime(DateTime.Now)));

                            int affected = cmd.ExecuteNonQuery();
                            // No affected row means no record has this guid; this method never
                            // creates a record.
                            if (affected == 0)
                            {
                                msg = "未找到对应记录";
                                return false;
                            }
                            return true;
                        }
                    }
                }
                catch (Exception ex)
                {
                    msg = ex.Message;
                    return false;
                }
            }
        }

        /// <summary>
        /// Converts the value to UTC and writes the round-trip form, which ends in Z; Local and
        /// Unspecified values are shifted by the machine's offset first. DateTime.MinValue stands
        /// for no time and becomes an empty string.
        /// </summary>
        private static string FormatDateTime(DateTime dt)
        {
            if (dt == DateTime.MinValue) return string.Empty;
            return dt.ToUniversalTime().ToString("o", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Same format as FormatDateTime, but a missing value or DateTime.MinValue gives null
        /// instead of an empty string.
        /// </summary>
        private static string FormatNullableDateTime(DateTime? dt)
        {
            if (!dt.HasValue || dt.Value == DateTime.MinValue) return null;
            return dt.Value.ToUniversalTime().ToString("o", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// NULL, empty or unparsable text gives DateTime.MinValue, matching what FormatDateTime
        /// writes for no time. RoundtripKind keeps a trailing Z as UTC, and ToLocalTime then shifts
        /// it to machine time; a string with no zone parses as Unspecified, which ToLocalTime
        /// treats as UTC.
        /// </summary>
        private static DateTime ParseDateTime(object value)
        {
            if (value == null || value == DBNull.Value) return DateTime.MinValue;
            var str = Convert.ToString(value);
            if (string.IsNullOrWhiteSpace(str)) return DateTime.MinValue;
            if (DateTime.TryParse(str, null, System.Globalization.DateTimeStyles.RoundtripKind, out var dt))
            {
                return dt.ToLocalTime();
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Returns null where ParseDateTime would return MinValue. Unlike ParseDateTime, a string
        /// with no zone, such as the default that UpdateNfcStatus writes, is marked Local without
        /// shifting, while UTC or offset strings are converted to local time.
        /// </summary>
        private static DateTime? ParseNullableDateTime(object value)
        {
            if (value == null || value == DBNull.Value) return null;
            var str = Convert.ToString(value);
            if (string.IsNullOrWhiteSpace(str)) return null;
            if (DateTime.TryParse(str, null, System.Globalization.DateTimeStyles.RoundtripKind, out var dt))
            {
                return dt.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(dt, DateTimeKind.Local) : dt.ToLocalTime();
            }
            return null;
        }
    }
}
