/*
 * Holds a process-wide string-to-string dictionary and mirrors it to a local SQLite file so that
 * it survives restarts. The first read of groupno_ginfo_dict_cache loads the table once under a
 * double-checked lock. After that, changes live only in memory until groupno_ginfo_dict_cache_save
 * copies the dictionary and writes the copy in one transaction. _cacheInitLock guards creating and
 * copying the dictionary, and _dbLock guards the file. Each load and save first runs a once-a-day
 * purge of rows whose updated_at falls before the retention cutoff.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.IO;

namespace PhotoApp.Data
{
    /// <summary>
    /// pho_context_kv 缓存：SQLite（覆盖）持久化，库文件 data/pho_context.db。
    /// 启动恢复；数据保留天数由 PhoContextDataRetentionDays 指定（默认 7），每日清理一次过期数据。
    /// </summary>
    internal static class PhoContextCache
    {
        /// <summary>
        /// Number of days a key is kept after its last save; values below 1 act as 1.
        /// </summary>
        internal static int PhoContextDataRetentionDays = 7;

        private const string TableName = "pho_context_kv";
        private const string MarkerTableName = "pho_context_daily_marker";
        private const string UpdatedAtColumn = "updated_at";

        private static readonly object _dbLock = new object();
        private static readonly object _cacheInitLock = new object();

        // Set when the first load failed; saves then upsert instead of replacing the table.
        private static bool _loadFailed;

        private static readonly string DbFilePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "pho_context.db");
        private static readonly string ConnectionString = $"Data Source={DbFilePath};Version=3;";

        /// <summary>
        /// Reading this field directly bypasses the lazy load and sees null until the property has
        /// run once.
        /// </summary>
        internal static Dictionary<string, string> _groupno_ginfo_dict_cache;

        /// <summary>
        /// 当前进程内的「pho 上下文 KV」字典。
        /// 首次访问时从数据库 data/pho_context.db 恢复（若库文件尚不存在则视为空）。
        /// </summary>
        internal static Dictionary<string, string> groupno_ginfo_dict_cache
        {
            // The outer null check skips the lock once loading is done. The inner check stops a
            // thread that waited on the lock from loading again and replacing the dictionary the
            // first thread built.
            get
            {
                if (_groupno_ginfo_dict_cache == null)
                {
                    lock (_cacheInitLock)
                    {
                        if (_groupno_ginfo_dict_cache == null)
                        {
                            _groupno_ginfo_dict_cache = LoadFromDatabase();
                        }
                    }
                }
                return _groupno_ginfo_dict_cache;
            }
        }

        /// <summary>
        /// 将当前内存中的「pho 上下文 KV」结果保存到内部 SQLite（覆盖表 pho_context_kv），
        /// 保证进程退出后仍可恢复；保存前表中旧内容会被清除（首次加载失败时则只覆盖同名键）。
        /// </summary>
        internal static void groupno_ginfo_dict_cache_save()
        {
            // Returns without writing if the dictionary was never loaded, so a save made before
            // any read cannot wipe the table. The copy is taken under _cacheInitLock, and the
            // slower database write then runs on the copy outside that lock.
            Dictionary<string, string> snapshot;
            lock (_cacheInitLock)
            {
                if (_groupno_ginfo_dict_cache == null)
                    return;
                // 复制一份快照，避免写库时被并发修改
                snapshot = new Dictionary<string, string>(_groupno_ginfo_dict_cache);
            }

            PersistSnapshot(snapshot);
        }

        /// <summary>
        /// 初始化目录与表结构。
        /// </summary>
        internal static void EnsureDatabase()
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
        /// A missing file yields an empty dictionary without creating the file and without marking
        /// the load as failed, so the next save replaces the table normally. Expired rows are
        /// purged before reading. Keys compare ordinally, so "A" and "a" are different keys. Rows
        /// with an empty key are skipped, and a null value becomes an empty string.
        /// </summary>
        private static Dictionary<string, string> LoadFromDatabase()
        {
            lock (_dbLock)
            {
                try
                {
                    if (!File.Exists(DbFilePath))
                        return new Dictionary<string, string>(StringComparer.Ordinal);

                    EnsureDatabaseUnlocked();
                    var dict = new Dictionary<string, string>(StringComparer.Ordinal);
                    using (var conn = new SQLiteConnection(ConnectionString))
                    {
                        conn.Open();
                        MaybeRunDailyRetentionCleanup(conn);
                        using (var cmd = conn.CreateCommand())
                        {
                            cmd.CommandText = "SELECT k, v FROM pho_context_kv;";
                            using (var reader = cmd.ExecuteReader())
                            {
                                while (reader.Read())
                                {
                                    var k = reader["k"] as string;
                                    var v = reader["v"] as string;
                                    if (string.IsNullOrEmpty(k))
                                        continue;
                                    dict[k] = v ?? string.Empty;
                                }
                            }
                        }
                    }
                    return dict;
                }
                catch (Exception ex)
                {
                    Loger.error(ex);
                    // Marking the failure makes later saves upsert instead of clearing the table,
                    // so stored rows that could not be read are not erased by saving the empty
                    // dictionary returned here. Nothing in this class clears the flag again.
                    _loadFailed = true;
                    return new Dictionary<string, string>(StringComparer.Ordinal);
                }
            }
        }

        /// <summary>
        /// Every saved row gets the same updated_at, the time of this save, so retention counts
        /// from the last save and not from the last change: a key that is saved every day never
        /// expires. The delete and the inserts share one transaction. If anything throws before
        /// Commit, disposing the transaction rolls it back and leaves the stored table as it was,
        /// and the error is only logged.
        /// </summary>
        private static void PersistSnapshot(Dictionary<string, string> snapshot)
        {
            if (snapshot == null)
                return;

            lock (_dbLock)
            {
                try
                {
                    EnsureDatabaseUnlocked();
                    var now = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);

                    using (var conn = new SQLiteConnection(ConnectionString))
                    {
                        conn.Open();
                        MaybeRunDailyRetentionCleanup(conn);
                        using (var tx = conn.BeginTransaction())
                        {
                            using (var delCmd = conn.CreateCommand())
                            {
                                delCmd.Transaction = tx;
                                // The table is fully replaced unless the first load failed. Keys
                                // removed from memory disappear from the database on the next save.
                                delCmd.CommandText = "DELETE FROM pho_context_kv;";
                                if (!_loadFailed)
                                    delCmd.ExecuteNonQuery();
                            }

                            using (var insCmd = conn.CreateCommand())
                            {
                                insCmd.Transaction = tx;
                                insCmd.CommandText = @"
INSERT OR REPLACE INTO pho_context_kv (k, v, updated_at)
VALUES (@k, @v, @t);";
                                // The three parameters are created once and their values are
                                // reassigned for each row, while @t stays fixed at the save time.
                                var pK = new SQLiteParameter("@k", DbType.String);
                                var pV = new SQLiteParameter("@v", DbType.String);
                                var pT = new SQLiteParameter("@t", DbType.String);
                                insCmd.Parameters.Add(pK);
                                insCmd.Parameters.Add(pV);
                                insCmd.Parameters.Add(pT);
                                pT.Value = now;

                                foreach (var kv in snapshot)
                                {
                                    // Empty keys are skipped here just as they are on load.
                                    if (string.IsNullOrEmpty(kv.Key))
                                        continue;
                                    pK.Value = kv.Key;
                                    pV.Value = kv.Value ?? string.Empty;
                                    insCmd.ExecuteNonQuery();
                                }
                            }

                            tx.Commit();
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
        /// Sets up this file the same way the API call store sets up its own: folders, file, WAL
        /// mode, and tables created only when missing. The marker row is seeded empty, so the first
        /// load or save on a new file always purges.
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
                    cmd.CommandText = @"
CREATE TABLE IF NOT EXISTS pho_context_kv (
    k TEXT PRIMARY KEY NOT NULL,
    v TEXT NOT NULL,
    updated_at TEXT NOT NULL DEFAULT ''
);";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "CREATE INDEX IF NOT EXISTS idx_pho_context_kv_updated ON pho_context_kv(updated_at);";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = @"
CREATE TABLE IF NOT EXISTS pho_context_daily_marker (
    id INTEGER PRIMARY KEY CHECK (id = 1),
    marker_value TEXT NOT NULL DEFAULT ''
);";
                    cmd.ExecuteNonQuery();
                    cmd.CommandText = "INSERT OR IGNORE INTO pho_context_daily_marker (id, marker_value) VALUES (1, '');";
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Runs at most once per calendar day per file, keyed on the date stored in the marker.
        /// With the default 7, on day D the cutoff is 00:00 of D-7, so a key last saved at 23:59 on
        /// D-8 is deleted and one saved at 00:00 on D-7 is kept. Rows with a NULL or blank
        /// updated_at are deleted as well.
        /// </summary>
        private static void MaybeRunDailyRetentionCleanup(SQLiteConnection conn)
        {
            var today = DateTime.Now.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = "SELECT marker_value FROM pho_context_daily_marker WHERE id = 1;";
                var ret = cmd.ExecuteScalar();
                var markerStr = ret == null || ret == DBNull.Value ? string.Empty : Convert.ToString(ret);
                if (string.Equals(markerStr, today, StringComparison.Ordinal))
                    return;
            }

            var keep = PhoContextDataRetentionDays;
            if (keep < 1)
                keep = 1;
            var cutoffDt = DateTime.Now.Date.AddDays(-keep);
            var cutoffStr = cutoffDt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandText = @"
DELETE FROM pho_context_kv
WHERE updated_at IS NULL
   OR TRIM(updated_at) = ''
   OR datetime(updated_at) < datetime(@cutoff);";
                cmd.Parameters.Add(new SQLiteParameter("@cutoff", cutoffStr));
                cmd.ExecuteNonQuery();
            }

            using (var cmd = conn.CreateCommand())
            {
                // The marker is updated only after the delete succeeds, so a failed delete is
                // tried again on the next load or save.
                cmd.CommandText = @"
UPDATE pho_context_daily_marker SET marker_value = @today WHERE id = 1;";
                cmd.Parameters.Add(new SQLiteParameter("@today", today));
                cmd.ExecuteNonQuery();
            }
        }
    }
}
