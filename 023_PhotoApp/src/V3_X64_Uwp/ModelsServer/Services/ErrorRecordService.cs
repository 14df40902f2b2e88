using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PhotoApp.V3_X64_Uwp.ModelsServer.ApiModels;

namespace PhotoApp.V3_X64_Uwp.ModelsServer.Services
{
    /// <summary>
    /// The store of API errors (SQLite file data\error.record.data) behind the error statistics
    /// page: the platform calls check their replies here, and every error found, or reported by
    /// Step_Watch, is kept with its time and severity.
    /// </summary>
    public static class ErrorRecordService
    {
        private static readonly string data_file_path = AppDomain.CurrentDomain.BaseDirectory + "data\\error.record.data";
        private static string connection_string => $"Data Source={data_file_path};Version=3";
        private static readonly object _lockObj = new object();
        private static bool db_checked = false;

        private static SQLiteConnection Open()
        {
            if (!db_checked)
            {
                var dir = Path.GetDirectoryName(data_file_path);
                if (!string.IsNullOrWhiteSpace(dir) && !Directory.Exists(dir)) Directory.CreateDirectory(dir);
                if (!File.Exists(data_file_path)) SQLiteConnection.CreateFile(data_file_path);
            }
            var conn = new SQLiteConnection(connection_string);
            conn.Open();
            if (!db_checked)
            {
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = @"
CREATE TABLE IF NOT EXISTS api_error (
    error_id TEXT PRIMARY KEY,
    ts TEXT,
    severity INTEGER,
    error_type INTEGER,
    json TEXT
);";
                    cmd.ExecuteNonQuery();
                }
                db_checked = true;
            }
            return conn;
        }

        /// <summary>Keeps one error.</summary>
        public static void AddError(ApiErrorDiagnostics diag)
        {
            if (diag == null) return;
            lock (_lockObj)
            {
                try
                {
                    using (var conn = Open())
                    using (var cmd = conn.CreateCommand())
                    {
                        cmd.CommandText = "INSERT OR REPLACE INTO api_error (error_id, ts, severity, error_type, json) VALUES (@id, @ts, @sev, @type, @json)";
                        cmd.Parameters.Add(new SQLiteParameter("@id", diag.ErrorId ?? Guid.NewGuid().ToString()));
                        cmd.Parameters.Add(new SQLiteParameter("@ts", diag.Timestamp.ToString("yyyy-MM-dd HH:mm:ss.fff")));
                        cmd.Parameters.Add(new SQLiteParameter("@sev", (int)diag.Severity));
                        cmd.Parameters.Add(new SQLiteParameter("@type", (int)diag.ErrorType));
                        cmd.Parameters.Add(new SQLiteParameter("@json", JsonConvert.SerializeObject(diag)));
                        cmd.ExecuteNonQuery();
                    }
                }
                catch (Exception ex)
                {
                    Loger.error($"ErrorRecordService.AddError error: {ex}");
                }
            }
        }

        /// <summary>
        /// Checks a platform reply: an empty reply or one that is not JSON is an error, filled into
        /// diag, kept, and returned as true. Otherwise the parsed JSON comes back in obj.
        /// </summary>
        public static bool CheckIsError_Json_EmptyOrFmtErr(string json, string url, ApiErrorDiagnostics diag, out dynamic obj)
        {
            obj = null;
            ApiErrorType? err = null;
            if (string.IsNullOrWhiteSpace(json))
            {
                err = ApiErrorType.EmptyResponse;
            }
            else
            {
                try
                {
                    obj = JToken.Parse(json);
                }
                catch (Exception ex)
                {
                    err = ApiErrorType.InvalidResponseFormat;
                    if (diag != null)
                    {
                        diag.ExceptionType = ex.GetType().FullName;
                        diag.ExceptionMessage = ex.Message;
                    }
                }
            }
            if (err == null) return false;

            if (diag != null)
            {
                diag.ErrorType = err.Value;
                diag.Severity = err.Value.GetSeverity();
                if (string.IsNullOrWhiteSpace(diag.ApiUrl)) diag.ApiUrl = url;
                diag.ResponseBody = json;
                diag.ErrorMessage = (err == ApiErrorType.EmptyResponse ? "响应数据为空：" : "响应数据格式无效：") + url;
                diag.UserFriendlyMessage = err.Value.GetUserFriendlyMessage(url);
                AddError(diag);
            }
            Loger.error("平台返回无效：" + url + "：" + json);
            return true;
        }

        /// <summary>Counts of the errors since <paramref name="from"/> (all when null), per severity.</summary>
        public static ErrorStatistics GetStatistics(DateTime? from)
        {
            var stats = new ErrorStatistics();
            lock (_lockObj)
            {
                using (var conn = Open())
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT severity, COUNT(*) FROM api_error WHERE ts >= @from GROUP BY severity";
                    cmd.Parameters.Add(new SQLiteParameter("@from", (from ?? DateTime.MinValue).ToString("yyyy-MM-dd HH:mm:ss.fff")));
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var count = Convert.ToInt32(reader[1]);
                            switch ((ErrorSeverity)Convert.ToInt32(reader[0]))
                            {
                                case ErrorSeverity.Info: stats.InfoCount += count; break;
                                case ErrorSeverity.Warning: stats.WarningCount += count; break;
                                case ErrorSeverity.Error: stats.ErrorCount += count; break;
                                case ErrorSeverity.Critical: stats.CriticalCount += count; break;
                            }
                            stats.TotalCount += count;
                        }
                    }
                }
            }
            return stats;
        }

        /// <summary>The errors of one severity between two times, newest first.</summary>
        public static List<ApiErrorDiagnostics> QueryErrors(DateTime? from, DateTime to, ErrorSeverity severity, int limit = 100)
        {
            var result = new List<ApiErrorDiagnostics>();
            lock (_lockObj)
            {
                using (var conn = Open())
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT json FROM api_error WHERE ts >= @from AND ts <= @to AND severity = @sev ORDER BY ts DESC LIMIT @limit";
                    cmd.Parameters.Add(new SQLiteParameter("@from", (from ?? DateTime.MinValue).ToString("yyyy-MM-dd HH:mm:ss.fff")));
                    cmd.Parameters.Add(new SQLiteParameter("@to", to.ToString("yyyy-MM-dd HH:mm:ss.fff")));
                    cmd.Parameters.Add(new SQLiteParameter("@sev", (int)severity));
                    cmd.Parameters.Add(new SQLiteParameter("@limit", limit));
                    using (var reader = cmd.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            var d = JsonConvert.DeserializeObject<ApiErrorDiagnostics>(Convert.ToString(reader[0]));
                            if (d != null) result.Add(d);
                        }
                    }
                }
            }
            return result;
        }
    }
}
