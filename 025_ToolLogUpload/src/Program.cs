/*
 * Starts a log-upload tool that either opens a Windows Forms window or, when any arguments are
 * given, runs once from the command line and returns a process exit code. Main always loads
 * appsettings.json first and then builds the Serilog logger that writes to Seq, so both must
 * succeed before either mode runs. In command-line mode, the arguments are parsed into a tuple.
 * The --json value is then Base64-decoded to UTF-8 JSON and passed, with the level, to
 * BusinessLogService.UploadErrorLogFromJson. Every return path flushes the logger before the
 * process exits.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Windows.Forms;
using Microsoft.Extensions.Configuration;
using Serilog;

namespace Tool.LogUpload;

static class Program
{
    // 退出码定义
    public const int EXIT_SUCCESS = 0;
    public const int EXIT_INVALID_ARGS = 1;
    public const int EXIT_JSON_PARSE_ERROR = 2;
    /// <summary>
    /// Also returned for any exception caught in Main or HandleCommandLineMode, not only for a
    /// failed upload.
    /// </summary>
    public const int EXIT_UPLOAD_FAILED = 3;
    public const int EXIT_CONFIG_ERROR = 4;

    /// <summary>
    /// Holds null until LoadConfiguration assigns it at the start of Main; its JSON source reloads
    /// when the file changes on disk.
    /// </summary>
    public static IConfiguration Configuration { get; private set; } = null!;

    /// <summary>
    /// Windows Forms requires the main thread to be a single-threaded apartment.
    /// </summary>
    [STAThread]
    static int Main(string[] args)
    {
        try
        {
            // 调试模式，启动时传参数 --json
            if (System.Diagnostics.Debugger.IsAttached)
            {
                // With a debugger attached, the real arguments are discarded and this fixed line
                // is split on runs of whitespace into four tokens, so a debug run always takes the
                // command-line path with a Warning level.
                args = System.Text.RegularExpressions.Regex.Split("--json eyJFcnJvcklkIjoiYjVjOGJjOTUtZjgzYy00OWMxLWI3NTktN2ZjNTE3OTMwNmRkIiwiVGltZXN0YW1wIjoiMjAyNS0xMi0xMFQxMzo0ODo1Ny42MzYwMDA2KzA4OjAwIiwiRXJyb3JUeXBlIjo3MTAsIlNldmVyaXR5IjoxLCJFcnJvck1lc3NhZ2UiOiLjgJBwZXBlMuOAkeOAkOihjOS6ui3ogZTmg7PjgJHmtYvor5XplJnor6/kuIrmiqXlip/og70gLSDov5nmmK/kuIDmnaHmqKHmi5/nmoTmtYvor5Xmtojmga/vvIznlKjkuo7pqozor4Hml6Xlv5fkuIrmiqXnu4Tku7bmmK/lkKblt6XkvZzmraPluLjjgILplJnor6/ml7bpl7TvvJoyMDI1LTEyLTEwIDEzOjQ4OjU3XG5cbuiuvuWkh++8muihjOS6ui3ogZTmg7MvREI4OEYzIO+8m1xu6L2v5Lu254mI5pys77yaMS41LjQuNSDvvJtcblVJ5pa55qGI77ya6KGM5Lq6LeW9qeiZuS3nq5Yg77ybXG7mjpLniYjmlrnmoYjvvJrlj7bmsYflipvmtYvor5XkuJPnlKhoeiDvvJsiLCJVc2VyRnJpZW5kbHlNZXNzYWdlIjoi44CQcGVwZTLjgJHjgJDooYzkurot6IGU5oOz44CR5rWL6K+V6ZSZ6K+v5LiK5oql5Yqf6IO9IC0g6L+Z5piv5LiA5p2h5qih5ouf55qE5rWL6K+V5raI5oGv77yM55So5LqO6aqM6K+B5pel5b+X5LiK5oql57uE5Lu25piv5ZCm5bel5L2c5q2j5bi444CC6ZSZ6K+v5pe26Ze077yaMjAyNS0xMi0xMCAxMzo0ODo1N1xuXG7orr7lpIfvvJrooYzkurot6IGU5oOzL0RCODhGMyDvvJtcbui9r+S7tueJiOacrO+8mjEuNS40LjUg77ybXG5VSeaWueahiO+8muihjOS6ui3lvanombkt56uWIO+8m1xu5o6S54mI5pa55qGI77ya5Y+25rGH5Yqb5rWL6K+V5LiT55SoaHog77ybIiwiRGV2aWNlQ29kZSI6IkRCODhGMyIsIkRldmljZUlkIjoiTnhWdXRRN0l2TnpBcDlUSkNsY3Jkcm9xZUlJNS1ZNG1pVkZmRW5GRkpxMCIsIkFwcFZlcnNpb24iOiIxLjUuNC41IiwiT3NWZXJzaW9uIjoiTWljcm9zb2Z0IFdpbmRvd3MgTlQgMTAuMC4yNjEwMC4wIiwiQXBpVXJsIjpudWxsLCJBcGlNZXRob2QiOm51bGwsIlJlcXVlc3RCb2R5IjpudWxsLCJSZXF1ZXN0SGVhZGVycyI6e30sIkh0dHBTdGF0dXNDb2RlIjpudWxsLCJSZXNwb25zZUJvZHkiOm51bGwsIlJlc3BvbnNlSGVhZGVycyI6e30sIlJlc3BvbnNlVGltZU1zIjowLCJFeGNlcHRpb25UeXBlIjpudWxsLCJFeGNlcHRpb25NZXNzYWdlIjpudWxsLCJTdGFja1RyYWNlIjpudWxsLCJJbm5lckV4Y2VwdGlvbk1lc3NhZ2UiOiLjgJBwZXBlMuOAkeOAkOihjOS6ui3ogZTmg7PjgJHmtYvor5XplJnor6/kuIrmiqXlip/og70gLSDov5nmmK/kuIDmnaHmqKHmi5/nmoTmtYvor5Xmtojmga/vvIznlKjkuo7pqozor4Hml6Xlv5fkuIrmiqXnu4Tku7bmmK/lkKblt6XkvZzmraPluLjjgILplJnor6/ml7bpl7TvvJoyMDI1LTEyLTEwIDEzOjQ4OjU3XG5cbuiuvuWkh++8muihjOS6ui3ogZTmg7MvREI4OEYzIO+8m1xu6L2v5Lu254mI5pys77yaMS41LjQuNSDvvJtcblVJ5pa55qGI77ya6KGM5Lq6LeW9qeiZuS3nq5Yg77ybXG7mjpLniYjmlrnmoYjvvJrlj7bmsYflipvmtYvor5XkuJPnlKhoeiDvvJsiLCJJc05ldHdvcmtBdmFpbGFibGUiOmZhbHNlLCJMb2NhbElwQWRkcmVzcyI6bnVsbCwiQ2FsbGVyTWV0aG9kIjpudWxsLCJDYWxsZXJGaWxlUGF0aCI6bnVsbCwiQ2FsbGVyTGluZU51bWJlciI6MCwiSXNSZXBvcnRlZCI6MCwiUmVwb3J0ZWRBdCI6bnVsbCwiUWluaXVEZXRhaWxVcmwiOm51bGx9 --level Warning", @"[\s]+");
            }
            // 加载配置
            LoadConfiguration();

            // 初始化 Serilog
            InitializeSerilog();

            // 如果有命令行参数，使用命令行模式
            if (args.Length > 0)
            {
                // The command-line path flushes the logger itself on each exit, so Main returns
                // its code directly.
                return HandleCommandLineMode(args);
            }

            // 否则启动 UI 模式
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());

            // Runs only after the main form closes, so events buffered for Seq during the UI
            // session are sent before the process ends.
            Log.CloseAndFlush();
            return EXIT_SUCCESS;
        }
        catch (Exception ex)
        {
            // Failures before either mode starts, such as a missing appsettings.json, end here
            // with exit code 3.
            Console.Error.WriteLine($"错误: {ex.Message}");
            Log.CloseAndFlush();
            return EXIT_UPLOAD_FAILED;
        }
    }

    /// <summary>
    /// 处理命令行模式
    /// </summary>
    static int HandleCommandLineMode(string[] args)
    {
        try
        {
            var parsed = ParseCommandLineArgs(args);

            // Item1 is false both for errors and for --help, so help also prints its message and
            // the usage, then exits with code 1.
            if (!parsed.Item1)
            {
                Console.Error.WriteLine(parsed.Item4);
                PrintUsage();
                Log.CloseAndFlush();
                return EXIT_INVALID_ARGS;
            }

            string jsonBase64 = parsed.Item2;

            // 解码 Base64
            string jsonData;
            try
            {
                // Malformed Base64 throws FormatException, which is reported as an argument error
                // (1) rather than a JSON parse error.
                byte[] bytes = Convert.FromBase64String(jsonBase64);
                jsonData = System.Text.Encoding.UTF8.GetString(bytes);
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"Base64 解码失败: {ex.Message}");
                Log.CloseAndFlush();
                return EXIT_INVALID_ARGS;
            }

            // 执行上传
            try
            {
                // Item3 is the level exactly as typed, for example "warning" or "Error"; its case
                // is not normalized here.
                var result = BusinessLogService.UploadErrorLogFromJson(jsonData, parsed.Item3);

                // A false result prints nothing and maps to exit code 3.
                if (result)
                {
                    Console.WriteLine("SUCCESS: 日志上传成功");
                }
                Log.CloseAndFlush();
                return result ? EXIT_SUCCESS : EXIT_UPLOAD_FAILED;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"上传失败: {ex.Message}");
                Log.CloseAndFlush();
                return EXIT_UPLOAD_FAILED;
            }
        }
        catch (Exception ex)
        {
            // Catches anything thrown outside the inner blocks, such as from argument parsing.
            Console.Error.WriteLine($"处理失败: {ex.Message}");
            Log.CloseAndFlush();
            return EXIT_UPLOAD_FAILED;
        }
    }

    /// <summary>
    /// 解析命令行参数
    /// </summary>
    static Tuple<bool, string, string, string> ParseCommandLineArgs(string[] args)
    {
        // The result holds, in order, the success flag, the Base64 text, the level and the error
        // message; on failure only the message is set.
        string? jsonBase64 = null;
        // Default level used when --level is absent.
        string logLevel = "Error";

        for (int i = 0; i < args.Length; i++)
        {
            // Switches are matched case-insensitively, so -J and --JSON both work; an unrecognised
            // token, including a stray value, stops parsing with an error.
            switch (args[i].ToLower())
            {
                case "--json":
                case "-j":
                    if (i + 1 < args.Length)
                    {
                        // The pre-increment consumes the next token as the value, e.g.
                        // ["-j","abc","-l","info"] yields json "abc" and level "info"; a repeated
                        // --json keeps the last value.
                        jsonBase64 = args[++i];
                    }
                    else
                    {
                        return Tuple.Create(false, (string?)null, (string?)null, "参数 --json 需要提供 Base64 编码的 JSON 数据");
                    }
                    break;

                case "--level":
                case "-l":
                    if (i + 1 < args.Length)
                    {
                        logLevel = args[++i];
                        if (!IsValidLogLevel(logLevel))
                        {
                            return Tuple.Create(false, (string?)null, (string?)null, $"无效的日志级别: {logLevel}。有效值: Debug, Info, Warning, Error");
                        }
                    }
                    else
                    {
                        return Tuple.Create(false, (string?)null, (string?)null, "参数 --level 需要提供日志级别");
                    }
                    break;

                case "--help":
                case "-h":
                case "/?":
                    return Tuple.Create(false, (string?)null, (string?)null, "显示帮助信息");

                default:
                    return Tuple.Create(false, (string?)null, (string?)null, $"未知参数: {args[i]}");
            }
        }

        // 检查必需参数
        if (string.IsNullOrEmpty(jsonBase64))
        {
            // Also rejects an explicitly empty value such as --json "".
            return Tuple.Create(false, (string?)null, (string?)null, "缺少必需参数: --json");
        }

        return Tuple.Create(true, jsonBase64, logLevel, (string?)null!);
    }

    /// <summary>
    /// 验证日志级别是否有效
    /// </summary>
    static bool IsValidLogLevel(string level)
    {
        // "Warning" and "WARNING" both pass; abbreviations such as "Warn" do not.
        string lower = level.ToLower();
        return lower == "debug" || lower == "info" || lower == "warning" || lower == "error";
    }

    /// <summary>
    /// 打印使用说明
    /// </summary>
    static void PrintUsage()
    {
        // The usage text goes to standard output, while the preceding error message goes to
        // standard error.
        Console.WriteLine(@"
Serilog 日志上传工具 - 命令行模式

用法:
  Tool.LogUpload.exe --json <Base64编码的JSON> [--level <日志级别>]
  Tool.LogUpload.exe                              (启动UI模式)

参数:
  --json, -j <base64>    必需。Base64 编码的业务日志 JSON 数据
  --level, -l <level>    可选。日志级别 (Debug|Info|Warning|Error)，默认: Error
  --help, -h, /?         显示此帮助信息

返回码:
  0 - 成功
  1 - 参数错误
  2 - JSON 解析失败
  3 - 上传失败
  4 - 配置错误

示例:
  Tool.LogUpload.exe --json ""eyJFcnJvcklkIjoiYj..."" --level Error
  Tool.LogUpload.exe -j ""eyJFcnJvcklkIjoiYj..."" -l Warning

注意:
  - JSON 数据必须先进行 Base64 编码
  - 日志会上传到配置文件中指定的 Seq 服务器
");
    }

    /// <summary>
    /// 加载配置文件
    /// </summary>
    static void LoadConfiguration()
    {
        // The file is looked up in the current working directory, not the executable's folder;
        // because it is not optional, Build throws if it is missing.
        Configuration = new ConfigurationBuilder()
            .SetBasePath(Directory.GetCurrentDirectory())
            .AddJsonFile("appsettings.json", optional: false, reloadOnChange: true)
            .Build();
    }

    /// <summary>
    /// 初始化 Serilog
    /// </summary>
    static void InitializeSerilog()
    {
        // Reads Configuration, so it must run after LoadConfiguration; missing keys fall back to a
        // local Seq address and an empty API key.
        var serverUrl = Configuration?["SeqServer:ServerUrl"] ?? "http://localhost:5341";
        var apiKey = Configuration?["SeqServer:ApiKey"] ?? "";

        // The logger accepts Debug and above, so no event is dropped by level at this stage;
        // BusinessLogService then receives the same configuration.
        Log.Logger = new LoggerConfiguration()
            .MinimumLevel.Debug()
            .WriteTo.Seq(serverUrl, apiKey: apiKey)
            .CreateLogger();

        // 设置 BusinessLogService 使用配置
        BusinessLogService.SetConfiguration(Configuration);
    }
}
