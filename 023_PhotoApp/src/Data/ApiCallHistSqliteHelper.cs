/*
 * Keeps an ordered log of API calls for each group number in a local SQLite file so that a group's
 * calls can be replayed later. AppendCall prepares the schema, adds a created_at column to older
 * tables, runs the once-a-day retention purge and then stores the call under the group's next
 * sequence number. TryGetCalls returns a group's calls in sequence order. All database work runs
 * under one static lock, and the Unlocked and connection-taking helpers expect the caller to
 * already hold it.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using PhotoApp.Module;

namespace PhotoApp.Data
{
    /// <summary>
    /// 将 apicall 写入的 api_call_hist 保存在 data/apicall.db；按 groupno 读取重放，每日清理一次过期数据。
    /// </summary>
    internal static class ApiCallHistSqliteHelper
    {
        /// <summary>
        /// 以天为单位的保留窗口：expired 以「created_at 早于（当前时间日零点减去几天）」判定。
        /// </summary>
        internal static int ApiCallDataRetentionDays = 7;

        private const string TableName = "api_call_hist";
        private const string MarkerTableName = "api_call_hist_daily_marker";
        private const string CreatedAtColumnName = "created_at";

        /// <summary>
        /// Serializes database access inside this process only; other processes opening the same
        /// file are not coordinated by it.
        /// </summary>
        private static readonly object _dbLock = new object();

        private static readonly string DbFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "apicall.db");
        private static readonly string ConnectionString = $"Data Source={DbFilePath};Version=3;";

        /// <summary>
        /// Unlike AppendCall and TryGetCalls, this logs and then rethrows, so the caller learns
        /// that the database could not be prepared.
        /// </summary>
        public static void EnsureDatabase()
        {
            lock (_dbLock)
            {
                try
                {
                    EnsureDatabaseUnlocked();
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// A blank groupno is ignored, and a null paramlist is stored as an empty JSON array.
        /// Errors are logged and swallowed, so a failed append leaves no row and the caller is not
        /// told.
        /// </summary>
        public static void AppendCall(string groupno, string methodname, string[] paramlist)
        {
            if (string.IsNullOrWhiteSpace(groupno))
                return;
            if (paramlist == null)
                paramlist = Array.Empty<string>();

            lock (_dbLock)
            {
                try
                {
                    EnsureDatabaseUnlocked();

                    var json = JsonConvert.SerializeObject(paramlist);
                    // The invariant "yyyy-MM-dd HH:mm:ss" form is one that SQLite's datetime()
                    // parses, and the retention purge depends on that.
                    var created = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

                    using (var conn = new SQLiteConnection(ConnectionString))
                    {
                        conn.Open();
                        EnsureCreatedAtColumnIfMissing(conn);
                        // Runs before the insert, so the purge happens on the first append of each
                        // day.
                        MaybeRunDailyRetentionCleanup(conn);
                        int seq;
                        using (var cmd = conn.CreateCommand())
                        {
                            // The next index is one past the group's largest. An empty group
                            // yields -1 + 1 = 0, and a group holding 0, 1 and 2 gets 3. Reading
                            // and inserting inside the same lock keeps two appends in this process
                            // from taking the same number.
                            cmd.CommandText = "SELECT IFNULL(MAX(seq_index), -1) FROM api_call_hist WHERE groupno = @g;";
                            cmd.Parameters.Add(new SQLiteParameter("@g", groupno));
                            var ret = cmd.ExecuteScalar();
                            seq = Convert.ToInt32(ret) + 1;
                        }

                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = @"
INSERT INTO api_call_hist (groupno, seq_index, methodname, paramlist_json, created_at)
VALUES (@groupno, @seq, @method, @json, @created);";
                            cmd.Parameters.Add(new SQLiteParameter("@groupno", groupno));
                            cmd.Parameters.Add(new SQLiteParameter("@seq", seq));
                            cmd.Parameters.Add(new SQLiteParameter("@method", methodname ?? string.Empty));
                            cmd.Parameters.Add(new SQLiteParameter("@json", json));
                            cmd.Parameters.Add(new SQLiteParameter("@created", created));
                            cmd.ExecuteNonQuery();
                        }
                    }
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                }
            }
        }

        /// <summary>
        /// 按 groupno 读取（用于重放 apicall）；若无数据则返回 false。
        /// </summary>
        public static bool TryGetCalls(string groupno, out List<ApiCallInfo> calls)
        {
            calls = null;
            if (string.IsNullOrWhiteSpace(groupno))
                return false;

            lock (_dbLock)
            {
                try
                {
                    if (!File.Exists(DbFilePath))
                        return false;
                    EnsureDatabaseUnlocked();

                    var list = new List<ApiCallInfo>();
                    using (var conn = new SQLiteConnection(ConnectionString))
                    {
                        conn.Open();
                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = @"
SELECT methodname, paramlist_json FROM api_call_hist
WHERE groupno = @g ORDER BY seq_index ASC;";
                            cmd.Parameters.Add(new SQLiteParameter("@g", groupno));
                            using (var reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    var methodname = reader["methodname"] as string ?? string.Empty;
                                    var json = reader["paramlist_json"] as string ?? "[]";
                                    string[] paramlist;
                                    try
                                    {
                                        paramlist = JsonConvert.DeserializeObject<string[]>(json) ?? Array.Empty<string>();
                                    }
                                    catch (Exception ex)
                                    {
                                        Loger.error(ex);
                                        paramlist = Array.Empty<string>();
                                    }
                                    list.Add(new ApiCallInfo
                                    {
                                        groupno = groupno,
                                        methodname = methodname,
                                        paramlist = paramlist
                                    });
                                }
                            }
                        }
                    }

                    if (list.Count == 0)
                        return false;

                    calls = list;
                    return true;
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                    calls = null;
                    return false;
                }
            }
        }

        /// <summary>
        /// Creates the data folder and file when they are missing and switches the file to WAL
        /// journaling, a mode SQLite stores in the file itself. The tables, the groupno index and
        /// the marker row are created only if absent, so repeating this on every operation changes
        /// nothing once setup is done.
        /// </summary>
        private static void EnsureDatabaseUnlocked()
        {
            var dir = Path.GetDirectoryName(DbFilePath);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                Directory.CreateDirectory(dir);

            if (!File.Exists(DbFilePath))
                SQLiteConnection.CreateFile(DbFilePath);

            using (var conn = new SQLiteConnection(ConnectionString))
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "PRAGMA journal_mode=WAL;";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "PRAGMA busy_timeout=8000;";
                    cmd.ExecuteNonQuery();
                    // CREATE TABLE IF NOT EXISTS leaves the columns of an existing table as they
                    // are, which is why appends check for created_at separately.
                    cmd.CommandText = @"
CREATE TABLE IF NOT EXISTS api_call_hist (
    id INTEGER PRIMARY KEY AUTOINCREMENT,
    groupno TEXT NOT NULL,
    seq_index INTEGER NOT NULL,
    methodname TEXT NOT NULL,
    paramlist_json TEXT NOT NULL,
    created_at TEXT NOT NULL DEFAULT ''
);";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "CREATE INDEX IF NOT EXISTS idx_api_call_hist_groupno ON api_call_hist(groupno);";
                    cmd.ExecuteNonQuery();
                    // The CHECK keeps this a single-row table. The seeded empty marker never
                    // equals a date, so the first append on a new database always runs the purge.
                    cmd.CommandText = @"
CREATE TABLE IF NOT EXISTS api_call_hist_daily_marker (
    id INTEGER PRIMARY KEY CHECK (id = 1),
    marker_value TEXT NOT NULL DEFAULT ''
);";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "INSERT OR IGNORE INTO api_call_hist_daily_marker (id, marker_value) VALUES (1, '');";
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Older tables that lack created_at gain it as a nullable column. Their existing rows then
        /// hold NULL and are deleted by the next purge.
        /// </summary>
        private static void EnsureCreatedAtColumnIfMissing(SQLiteConnection conn)
        {
            if (ColumnExists(conn, TableName, CreatedAtColumnName))
                return;
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = "ALTER TABLE api_call_hist ADD COLUMN created_at TEXT;";
                cmd.ExecuteNonQuery();
            }
        }

        private static bool ColumnExists(SQLiteConnection conn, string tableName, string columnName)
        {
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = "PRAGMA table_info(" + tableName + ");";
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var name = reader["name"] as string;
                        if (string.Equals(name, columnName, StringComparison.OrdinalIgnoreCase))
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Purges at most once per calendar day per database: the marker row holds the date of the
        /// last purge, and a match returns early. A retention below 1 is raised to 1. The cutoff is
        /// local midnight of today minus that many days. With the default 7, on day D any row
        /// created before 00:00 of D-7 is deleted, while one stamped exactly 00:00 of D-7 stays.
        /// Rows whose created_at is NULL or blank are removed as well.
        /// </summary>
        private static void MaybeRunDailyRetentionCleanup(SQLiteConnection conn)
        {
            var today = DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT marker_value FROM api_call_hist_daily_marker WHERE id = 1;";
                var ret = cmd.ExecuteScalar();
                var markerStr = ret == null || ret == DBNull.Value ? string.Empty : Convert.ToString(ret);
                if (string.Equals(markerStr, today, StringComparison.Ordinal))
                    return;
            }

            var keep = ApiCallDataRetentionDays;
            if (keep < 1)
                keep = 1;
            var cutoffDt = DateTime.Now.Date.AddDays(-keep);
            var cutoffStr = cutoffDt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = @"
DELETE FROM api_call_hist
WHERE created_at IS NULL
   OR TRIM(created_at) = ''
   OR datetime(created_at) < datetime(@cutoff);";
                cmd.Parameters.Add(new SQLiteParameter("@cutoff", cutoffStr));
                cmd.ExecuteNonQuery();
            }

            using (var cmd = conn.CreateCommand())
            {
                // The marker is written after the delete, so if the delete fails the marker keeps
                // the old date and the purge is tried again on the next append.
                cmd.CommandText = @"
UPDATE api_call_hist_daily_marker SET marker_value = @today WHERE id = 1;";
                cmd.Parameters.Add(new SQLiteParameter("@today", today));
                cmd.ExecuteNonQuery();
            }
        }
    }
}
