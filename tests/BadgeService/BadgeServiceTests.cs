using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Service.BadgePrint.Local;
using Xunit;

namespace Tests.BadgeService
{
    /// <summary>Runs `Service.BadgePrint.Local.exe --silent --port N` under Mono for the tests of one class.</summary>
    public sealed class SilentServiceFixture : IDisposable
    {
        public readonly int Port = BadgeServiceTests.FreePort();
        private readonly Process _proc;

        public SilentServiceFixture()
        {
            _proc = Process.Start(new ProcessStartInfo("mono",
                $"\"{BadgeServiceTests.Exe}\" --silent --port {Port}") { UseShellExecute = false });
            BadgeServiceTests.WaitUntil(() => BadgeServiceTests.CanConnect(Port), 30);
        }

        public void Dispose()
        {
            try { _proc.Kill(); _proc.WaitForExit(5000); } catch { }
        }
    }

    public class BadgeServiceTests : IClassFixture<SilentServiceFixture>
    {
        internal static readonly string Exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Service.BadgePrint.Local.exe");
        private readonly int _port;

        public BadgeServiceTests(SilentServiceFixture f) { _port = f.Port; }

        [Fact]
        public void Report_IsStoredInSqlite_AndUpsertedByGuid()
        {
            string guid = Guid.NewGuid().ToString("N");
            using (var c = new LineClient(_port))
            {
                Assert.Equal("reported", (string)c.Ask(Report(guid, 1))["type"]);
                Assert.Equal("reported", (string)c.Ask(Report(guid, 2))["type"]);
            }
            Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "print_records.db")));
            var rows = PrintRecordDatabase.LoadAll().Where(r => r.Guid == guid).ToList();
            Assert.Single(rows);
            Assert.Equal(2, rows[0].Status);
            Assert.Equal("order-" + guid, rows[0].DeviceOrderId);
        }

        [Fact]
        public void Subscriber_GetsRecord_WithImageCroppedAndScaled()
        {
            string img = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");
            using (var bmp = new Bitmap(1200, 800, PixelFormat.Format24bppRgb))
            {
                using (var g = Graphics.FromImage(bmp)) g.Clear(Color.SteelBlue);
                bmp.Save(img, ImageFormat.Jpeg);
            }
            string guid = Guid.NewGuid().ToString("N");
            using (var sub = new LineClient(_port))
            using (var rep = new LineClient(_port))
            {
                Assert.Equal("subscribed", (string)sub.Ask(new { type = "subscribe" })["type"]);
                // crop 1000x400 at (100,50), then scaled to fit 500 px: 500x200
                var r = Report(guid, 1, img, 100, 50, 1000, 400);
                Assert.Equal("reported", (string)rep.Ask(r)["type"]);
                JObject pushed = sub.ReadMessage();
                Assert.Equal("record", (string)pushed["type"]);
                Assert.Equal(guid, (string)pushed["data"]["Guid"]);
                using (var ms = new MemoryStream(Convert.FromBase64String((string)pushed["img_base64"])))
                using (var got = Image.FromStream(ms))
                {
                    Assert.Equal(new Size(500, 200), got.Size);
                    Assert.Equal(ImageFormat.Jpeg.Guid, got.RawFormat.Guid);
                }
            }
            File.Delete(img);
        }

        [Fact]
        public void NfcStatus_UpdatesTheRecord()
        {
            string guid = Guid.NewGuid().ToString("N");
            using (var c = new LineClient(_port))
            {
                Assert.Equal("reported", (string)c.Ask(Report(guid, 2))["type"]);
                var nfc = new { type = "nfc_status", guid, nfc_status = 2, nfc_tag_uid = "04A1B2C3", nfc_retry_count = 1, nfc_reader_name = "ACR122U" };
                Assert.Equal("nfc_status_updated", (string)c.Ask(nfc)["type"]);
            }
            var row = PrintRecordDatabase.LoadAll().Single(r => r.Guid == guid);
            Assert.Equal(2, row.NfcWriteStatus);
            Assert.Equal("04A1B2C3", row.NfcTagUid);
            Assert.Equal("ACR122U", row.NfcReaderName);
            Assert.NotNull(row.NfcWriteTime);
        }

        [Fact]
        public void NfcStatus_ForUnknownGuid_IsAnError()
        {
            using (var c = new LineClient(_port))
            {
                var answer = c.Ask(new { type = "nfc_status", guid = Guid.NewGuid().ToString("N"), nfc_status = 3 });
                Assert.Equal("error", (string)answer["type"]);
            }
        }

        [Fact]
        public void Ping_AnswersOnTcpAndHttp()
        {
            using (var c = new LineClient(_port))
                Assert.Equal("pong", (string)c.Ask(new { type = "ping" })["type"]);
            Assert.Equal("pong", (string)JObject.Parse(Http(_port, "GET", "/api/ping").Body)["msg"]);
        }

        [Fact]
        public void FileRegister_GivesUrlAndKey_AndFilesStreamsTheFile()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
            byte[] bytes = Enumerable.Range(0, 70000).Select(i => (byte)(i * 7)).ToArray();
            File.WriteAllBytes(file, bytes);

            var reg = Http(_port, "POST", "/api/file/register", JsonConvert.SerializeObject(new { path = file }));
            var j = JObject.Parse(reg.Body);
            Assert.Equal(0, (int)j["code"]);
            string key = (string)j["data"]["key"];
            Assert.EndsWith(".png", key);
            Assert.EndsWith(":" + _port + "/files/" + key, (string)j["data"]["url"]);

            var got = Http(_port, "GET", "/files/" + key);
            Assert.StartsWith("HTTP/1.1 200", got.Status);
            Assert.Equal(bytes, got.Raw);
            Assert.StartsWith("HTTP/1.1 404", Http(_port, "GET", "/files/nokey.png").Status);
            File.Delete(file);
        }

        [Fact]
        public void Admin_WindowStartsHttpApi_ReportKeepsLocAndUsb_ListStatsClear()
        {
            int port = FreePort();
            // The shell writes its pid and becomes the program (exec); ending that pid lets xvfb-run stop Xvfb.
            string pidFile = Path.GetTempFileName();
            var p = Process.Start(new ProcessStartInfo("xvfb-run",
                $"-a sh -c 'echo $$ > \"$0\"; exec mono \"$1\" admin --port $2' \"{pidFile}\" \"{Exe}\" {port}") { UseShellExecute = false });
            try
            {
                WaitUntil(() => { try { return Http(port, "GET", "/api/ping").Body.Contains("pong"); } catch { return false; } }, 60);
                string guid = Guid.NewGuid().ToString("N");
                // a repeat report over HTTP keeps the crop box and usb it carries
                string report = JsonConvert.SerializeObject(new { guid, status = 2, mergeresult_loc_x = 5, mergeresult_loc_y = 6, mergeresult_loc_w = 70, mergeresult_loc_h = 80, mergeresult_usb = "usb9" });
                Assert.Equal(0, (int)JObject.Parse(Http(port, "POST", "/api/report", report).Body)["code"]);
                Assert.Equal(0, (int)JObject.Parse(Http(port, "POST", "/api/report", report).Body)["code"]);
                // a clear sent by a web page (it carries the page's Origin), or as a plain GET, is refused and keeps the records
                Assert.Equal(403, (int)JObject.Parse(Http(port, "POST", "/api/clear", "", "http://example.com").Body)["code"]);
                Assert.Equal(1, (int)JObject.Parse(Http(port, "GET", "/api/clear").Body)["code"]);

                var list = JObject.Parse(Http(port, "GET", "/api/list?status=2&limit=50").Body);
                var row = list["data"].Single(r => (string)r["Guid"] == guid);
                Assert.Equal("5,6,70,80,usb9", $"{row["MergeResultLocX"]},{row["MergeResultLocY"]},{row["MergeResultLocW"]},{row["MergeResultLocH"]},{row["MergeResultUsb"]}");
                var stats = JObject.Parse(Http(port, "GET", "/api/stats").Body)["data"];
                Assert.True((int)stats["completed"] >= 1 && (int)stats["total"] >= (int)stats["completed"]);

                Assert.Equal(0, (int)JObject.Parse(Http(port, "POST", "/api/clear", "").Body)["code"]);
                Assert.Equal(0, (int)JObject.Parse(Http(port, "GET", "/api/stats").Body)["data"]["total"]);
            }
            finally
            {
                Process.Start("kill", File.ReadAllText(pidFile).Trim()).WaitForExit();
                p.WaitForExit(10000);
                File.Delete(pidFile);
            }
        }

        [Fact]
        public void Silent_WithoutPortArgument_TakesThePortFromConfigTxt()
        {
            int port = FreePort();
            string cfg = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "config.txt");
            File.WriteAllText(cfg, "# badge service\nport=" + port + "\n");
            var p = Process.Start(new ProcessStartInfo("mono", $"\"{Exe}\" --silent") { UseShellExecute = false });
            try
            {
                WaitUntil(() => CanConnect(port), 30);
                using (var c = new LineClient(port))
                    Assert.Equal("pong", (string)c.Ask(new { type = "ping" })["type"]);
            }
            finally
            {
                try { p.Kill(); p.WaitForExit(5000); } catch { }
                File.Delete(cfg);
            }
        }

        [Fact]
        public void SecondStart_WithTheMutexHeld_ReturnsWithoutListening()
        {
            // Mono keeps named mutexes inside one process, so the "second start" runs in this one.
            string log = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs", $"silent_{DateTime.Now:yyyyMMdd}.log");
            long before = File.Exists(log) ? new FileInfo(log).Length : 0;
            int port = FreePort();
            using (var m = new Mutex(true, "Global\\Service.BadgePrint.Local.SingleInstance", out bool _))
            {
                var main = typeof(UnifiedTcpServer).Assembly.EntryPoint;
                var run = new Thread(() => main.Invoke(null, new object[] { new[] { "--silent", "--port", port.ToString() } }));
                run.Start();
                Assert.True(run.Join(10000));
            }
            Assert.False(CanConnect(port));
            string added;
            using (var fs = new FileStream(log, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                fs.Position = before;
                added = new StreamReader(fs, Encoding.UTF8).ReadToEnd();
            }
            Assert.Contains("检测到已有实例在运行", added);
        }

        // ---- helpers ----

        private static object Report(string guid, int status, string img = null, int x = 0, int y = 0, int w = 0, int h = 0)
        {
            return new
            {
                type = "report",
                data = new
                {
                    guid, status, device_order_id = "order-" + guid, imgpath_prt = img,
                    mergeresult_loc_x = x, mergeresult_loc_y = y, mergeresult_loc_w = w, mergeresult_loc_h = h
                }
            };
        }

        internal static int FreePort()
        {
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        internal static bool CanConnect(int port)
        {
            try { using (var c = new TcpClient()) { c.Connect(IPAddress.Loopback, port); return true; } }
            catch { return false; }
        }

        internal static void WaitUntil(Func<bool> ok, int seconds)
        {
            var sw = Stopwatch.StartNew();
            while (!ok())
            {
                if (sw.Elapsed.TotalSeconds > seconds) throw new TimeoutException("service did not come up");
                Thread.Sleep(200);
            }
        }

        internal class HttpResult { public string Status; public byte[] Raw; public string Body => Encoding.UTF8.GetString(Raw); }

        /// <summary>One HTTP/1.1 request on 127.0.0.1 with Connection: close; reads to the end.</summary>
        internal static HttpResult Http(int port, string method, string path, string body = null, string origin = null)
        {
            using (var c = new TcpClient())
            {
                c.Connect(IPAddress.Loopback, port);
                c.ReceiveTimeout = 15000;
                var s = c.GetStream();
                byte[] b = Encoding.UTF8.GetBytes(body ?? "");
                string head = $"{method} {path} HTTP/1.1\r\nHost: 127.0.0.1:{port}\r\nConnection: close\r\n" + (origin != null ? $"Origin: {origin}\r\n" : "") +
                              (body != null ? $"Content-Type: application/json\r\nContent-Length: {b.Length}\r\n" : "") + "\r\n";
                byte[] hb = Encoding.UTF8.GetBytes(head);
                s.Write(hb, 0, hb.Length);
                s.Write(b, 0, b.Length);
                var ms = new MemoryStream();
                s.CopyTo(ms);
                byte[] all = ms.ToArray();
                int split = IndexOf(all, Encoding.ASCII.GetBytes("\r\n\r\n"));
                string headers = Encoding.ASCII.GetString(all, 0, split);
                return new HttpResult { Status = headers.Split('\r')[0], Raw = all.Skip(split + 4).ToArray() };
            }
        }

        private static int IndexOf(byte[] hay, byte[] needle)
        {
            for (int i = 0; i <= hay.Length - needle.Length; i++)
                if (!needle.Where((t, k) => hay[i + k] != t).Any()) return i;
            return -1;
        }

        /// <summary>Newline-delimited JSON over TCP, as the badge-print console speaks it.</summary>
        private sealed class LineClient : IDisposable
        {
            private readonly TcpClient _c = new TcpClient();
            private readonly StreamReader _r;
            private readonly NetworkStream _s;

            public LineClient(int port)
            {
                _c.Connect(IPAddress.Loopback, port);
                _c.ReceiveTimeout = 15000;
                _s = _c.GetStream();
                _r = new StreamReader(_s, Encoding.UTF8);
            }

            public JObject Ask(object msg)
            {
                byte[] b = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(msg) + "\n");
                _s.Write(b, 0, b.Length);
                return ReadMessage();
            }

            public JObject ReadMessage() => JObject.Parse(_r.ReadLine());

            public void Dispose() => _c.Close();
        }
    }
}
