using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.Extensions.Configuration;
using Stubs.SeqServer;
using Tool.LogUpload;
using Xunit;

namespace Tests.LogUpload
{
    /// <summary>
    /// Tool.LogUpload against the Seq stand-in (stubs/SeqServer) on a free local port; the program reads
    /// appsettings.json from its working directory, which each run writes.
    /// </summary>
    public class LogUploadTests : IDisposable
    {
        const string ApiKey = "test-key";
        const string Record = "{\"ErrorId\":\"b5c8bc95-f83c-49c1-b759-7fc5179306dd\",\"Timestamp\":\"2025-12-10T13:48:57.6360006+08:00\"," +
            "\"ErrorType\":710,\"Severity\":2,\"ErrorMessage\":\"测试错误上报功能\",\"DeviceCode\":\"DB88F3\",\"AppVersion\":\"1.5.4.5\"," +
            "\"RequestHeaders\":{},\"HttpStatusCode\":null,\"IsNetworkAvailable\":false,\"CallerLineNumber\":0}";

        readonly SeqServer seq;
        readonly string workDir = Path.Combine(Path.GetTempPath(), "logupload-" + Guid.NewGuid().ToString("N"));

        public LogUploadTests()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            seq = new SeqServer(port, ApiKey);
            seq.Start();
            Directory.CreateDirectory(workDir);
        }

        public void Dispose()
        {
            seq.Dispose();
            Directory.Delete(workDir, true);
        }

        (int code, string output) Run(string apiKey, params string[] args)
        {
            File.WriteAllText(Path.Combine(workDir, "appsettings.json"),
                "{\"SeqServer\":{\"ServerUrl\":\"" + seq.Url.TrimEnd('/') + "\",\"ApiKey\":\"" + apiKey + "\"}}");
            var psi = new ProcessStartInfo(Process.GetCurrentProcess().MainModule.FileName,
                "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Tool.LogUpload.exe") + "\" " + string.Join(" ", args))
            {
                WorkingDirectory = workDir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                StandardOutputEncoding = Encoding.UTF8,
            };
            using (var p = Process.Start(psi))
            {
                string err = p.StandardError.ReadToEndAsync().Result;
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit(60000);
                return (p.ExitCode, output + err);
            }
        }

        static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s));

        void AssertRecordArrived()
        {
            var ev = seq.Events.Single(e => (string)e["ErrorId"] == "b5c8bc95-f83c-49c1-b759-7fc5179306dd");
            Assert.Equal("Error", (string)ev["@l"]);
            Assert.Equal(710, (int)ev["ErrorType"]);
            Assert.Equal("测试错误上报功能", (string)ev["ErrorMessage"]);
            Assert.Equal("DB88F3", (string)ev["DeviceCode"]);
            Assert.Equal("1.5.4.5", (string)ev["AppVersion"]);
            Assert.False((bool)ev["IsNetworkAvailable"]);
        }

        [Fact]
        public void Command_line_sends_the_record_to_seq()
        {
            var (code, output) = Run(ApiKey, "--json", B64(Record), "--level", "Error");
            Assert.Equal(0, code);
            Assert.Contains("SUCCESS", output);
            AssertRecordArrived();
            // the level given on the command line is the level the record is sent at
            Assert.Equal(0, Run(ApiKey, "--json", B64(Record), "--level", "Warning").code);
            Assert.Equal("Warning", (string)seq.Events.Last()["@l"]);
        }

        [Fact]
        public void Record_that_is_not_json_fails_with_code_3()
        {
            var (code, output) = Run(ApiKey, "--json", B64("not json {"));
            Assert.Equal(3, code);
            Assert.DoesNotContain("SUCCESS", output);
            Assert.DoesNotContain(seq.Events, e => e["ErrorId"] != null);
        }

        [Fact]
        public void Wrong_api_key_is_refused_and_reported()
        {
            var (code, output) = Run("wrong-key", "--json", B64(Record));
            Assert.Equal(3, code);
            Assert.DoesNotContain("SUCCESS", output);
            Assert.Empty(seq.Events);
        }

        [Fact]
        public void Help_prints_usage_with_code_1()
        {
            var (code, output) = Run(ApiKey, "-h");
            Assert.Equal(1, code);
            Assert.Contains("Tool.LogUpload.exe --json", output);
        }

        [Fact]
        public void Window_uploads_the_pasted_record()
        {
            BusinessLogService.SetConfiguration(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
            {
                ["SeqServer:ServerUrl"] = seq.Url,
                ["SeqServer:ApiKey"] = ApiKey,
            }).Build());
            using (var form = new Form1())
            {
                form.Show();
                T Get<T>(string name) => (T)typeof(Form1).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                Get<TextBox>("txtJson").Text = Record;
                Get<Button>("btnUpload").PerformClick();
                Assert.StartsWith("SUCCESS", Get<Label>("lblResult").Text);
            }
            AssertRecordArrived();
        }
    }
}
