using System;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using Serilog.Events;

namespace Tool.LogUpload;

/// <summary>
/// Sends one error record (the ErrorLog JSON PhotoApp reports: ErrorId, Timestamp, ErrorType, Severity,
/// ErrorMessage, …) to the Seq server of the configuration, every field as a structured property.
/// </summary>
public static class BusinessLogService
{
    private static IConfiguration? _configuration;

    public static void SetConfiguration(IConfiguration configuration)
    {
        _configuration = configuration;
    }

    /// <summary>
    /// Returns false when the text is not a JSON object. A record Seq does not take (server down, wrong
    /// API key) throws: the audit sink sends at once and reports the failure. A level given (Debug, Info,
    /// Warning or Error, any case) is the record's level; without one the record's Severity decides.
    /// </summary>
    public static bool UploadErrorLogFromJson(string json, string? level = null)
    {
        JObject record;
        try
        {
            record = JObject.Parse(json);
        }
        catch (JsonException ex)
        {
            Log.Error(ex, "错误日志 JSON 解析失败");
            return false;
        }

        var serverUrl = _configuration?["SeqServer:ServerUrl"] ?? "http://localhost:5341";
        var apiKey = _configuration?["SeqServer:ApiKey"] ?? "";
        using (var logger = new LoggerConfiguration()
            .MinimumLevel.Debug()
            .AuditTo.Seq(serverUrl, apiKey: apiKey)
            .CreateLogger())
        {
            ILogger log = logger;
            foreach (var prop in record.Properties())
            {
                // Scalars keep their type; objects and arrays (RequestHeaders, …) go as their JSON text.
                object? value = prop.Value is JValue v ? v.Value : prop.Value.ToString(Formatting.None);
                log = log.ForContext(prop.Name, value);
            }
            var eventLevel = level == null ? LevelOf(record["Severity"])
                : level.ToLower() == "info" ? LogEventLevel.Information : (LogEventLevel)Enum.Parse(typeof(LogEventLevel), level, true);
            log.Write(eventLevel, "[{ErrorType}] {ErrorMessage}",
                (record["ErrorType"] as JValue)?.Value, (record["ErrorMessage"] as JValue)?.Value);
        }
        return true;
    }

    /// <summary>
    /// ErrorSeverity: 0 Info, 1 Warning, 2 Error, 3 Critical; anything else is sent as Error.
    /// </summary>
    private static LogEventLevel LevelOf(JToken? severity)
    {
        switch (severity?.Type == JTokenType.Integer ? (int)severity : -1)
        {
            case 0: return LogEventLevel.Information;
            case 1: return LogEventLevel.Warning;
            case 3: return LogEventLevel.Fatal;
            default: return LogEventLevel.Error;
        }
    }
}
