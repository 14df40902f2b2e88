using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static Tests.ProgramRunner;

namespace Tests.SealPrint
{
    public class SealPrintTests
    {
        const string ImgUrl = "https://print-images.example/printh5img/a.png";

        [Fact]
        public void Job_is_sent_to_the_seal_printer_print_rst_count_times()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Reads everything the program sends until it closes the connection.
            var received = Task.Run(() =>
            {
                using (var c = listener.AcceptTcpClient())
                using (var ms = new MemoryStream())
                {
                    c.GetStream().CopyTo(ms);
                    return System.Text.Encoding.UTF8.GetString(ms.ToArray());
                }
            });
            string job = "job-" + Guid.NewGuid().ToString("N") + ".json";
            string jobPath = AppDomain.CurrentDomain.BaseDirectory + job;
            File.WriteAllText(jobPath, "{\"SealIP\":\"127.0.0.1\",\"SealPort\":" + port + ",\"id\":\"order-7\",\"print_rst_count\":2}");
            try
            {
                var lines = RunMain("SealPrint", "Tool.SealPrint.Program", B64(job), B64(ImgUrl)).Select(UnB64).ToArray();

                Assert.Equal(new[] { "True", "成功" }, lines);
                Assert.False(File.Exists(jobPath));
                Assert.True(received.Wait(10000));
                var reader = new JsonTextReader(new StringReader(received.Result)) { SupportMultipleContent = true };
                int n = 0;
                while (reader.Read())
                {
                    var jo = JObject.Load(reader);
                    Assert.Equal(ImgUrl, (string)jo["file"]);
                    Assert.Equal("order-7", (string)jo["order_id"]);
                    n++;
                }
                Assert.Equal(2, n);
            }
            finally
            {
                listener.Stop();
                File.Delete(jobPath);
            }
        }

        [Fact]
        public void Missing_job_file_reports_false_and_the_reason()
        {
            var lines = RunMain("SealPrint", "Tool.SealPrint.Program", B64("no-such-job.json"), B64(ImgUrl)).Select(UnB64).ToArray();

            Assert.Equal(new[] { "false", "数据文件不存在，无法打印" }, lines);
        }
    }
}
