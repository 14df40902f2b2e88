/*
 * Command-line seal-printing tool. It decodes a base64 job file name and image URL, reads and
 * deletes that JSON job file in the application directory, and deserializes it into
 * PrintParamInfo. It then connects over TCP to SealIP:SealPort, sends one JSON print command per
 * copy and closes the connection. The outcome goes to standard output as two base64 lines, a
 * boolean and then a message.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using static System.Loger;

namespace Tool.SealPrint
{
    class Program
    {
        private static TcpClient _client;
        private static NetworkStream _stream;
        static void Main(string[] args)
        {
            if (!Debugger.IsAttached)
            {
                // Without a debugger and without arguments, the process exits at once with no
                // output at all.
                if (args == null || args.Length == 0) return;
            }

            try
            {
                string jobFileName = string.Empty;
                if (!Debugger.IsAttached)
                {
                    // args[0] is the job file name and args[1] the image URL, both base64 of UTF-8
                    // text. A missing second argument or bad base64 throws into the catch below,
                    // which prints "false" and the message.
                    jobFileName = Base64ToString(args[0]);
                    ImgUrl = Base64ToString(args[1]);
                }
                else
                {
                    // With a debugger attached, fixed values replace the arguments and the job
                    // file is kept after reading.
                    jobFileName = "9e040d4b-157f-47e3-aabd-19f481cd2d53";
                    ImgUrl = "https://print-images.example/printh5img/202506/sample.png";
                }

                // type is set to "1", which selects the TCP branch below.
                string type = "1";
                string filePath = AppDomain.CurrentDomain.BaseDirectory + jobFileName;
                if (!File.Exists(filePath))
                {
                    Loger.error("数据文件不存在，无法打印");
                    Console.WriteLine(StringToBase64("false"));
                    Console.WriteLine(StringToBase64("数据文件不存在，无法打印"));
                    return;
                }
                string json = System.IO.File.ReadAllText(filePath);
                if (!Debugger.IsAttached)
                {
                    // Deleting the file makes each job usable once; a second run with the same
                    // name takes the missing-file path above.
                    File.Delete(filePath);
                }
                PrintParamInfo pInfo = JsonConvert.DeserializeObject<PrintParamInfo>(json);
                bool result = false;
                if (type == "1")
                {
                    // A failed connect throws out of LinkTcp and is reported by the outer catch,
                    // so Print is not reached.
                    LinkTcp(pInfo);
                    result = Print(pInfo);
                    if (_client.Connected)
                    {
                        _client.Close();
                    }
                }
                else if (type == "2")
                {
                    APIPrint(pInfo);
                    result = true;
                }
                // bool.ToString writes "True" or "False", while the failure paths write lowercase
                // "false", so a reader of this output must compare without regard to case.
                Console.WriteLine(StringToBase64(result.ToString()));
                if (result) Console.WriteLine(StringToBase64("成功"));
                else Console.WriteLine(StringToBase64("失败"));
            }
            catch (Exception ex)
            {
                Loger.error(ex);
                Console.WriteLine(StringToBase64("false"));
                Console.WriteLine(StringToBase64(ex.Message));
            }
        }

        private static string ImgUrl { get; set; }

        // 开启印章连接
        private static void LinkTcp(PrintParamInfo pInfo)
        {

            //打开印章连接
            _client = new TcpClient();
            Loger.info(pInfo.SealIP + ":" + pInfo.SealPort.ToString());
            _client.Connect(pInfo.SealIP, pInfo.SealPort);
            _stream = _client.GetStream();
            if (_client.Connected)
            {
                Loger.info(pInfo.SealIP + "链接成功");
            }
        }


        private static async Task ReceiveMessagesAsync()
        {
            try
            {
                // Reads until the peer closes the connection (ReadAsync returns 0) and prints each
                // chunk of up to 1024 bytes as UTF-8; a read error ends the loop with a disconnect
                // notice.
                byte[] buffer = new byte[1024];
                while (true)
                {
                    int bytesRead = await _stream.ReadAsync(buffer, 0, buffer.Length);
                    if (bytesRead == 0)
                    {
                        break;
                    }
                    string message = Encoding.UTF8.GetString(buffer, 0, bytesRead);
                    Console.WriteLine("收到消息: " + message);
                }
            }
            catch
            {
                Console.WriteLine("与服务器的连接已断开");
            }
        }

        // 发送消息
        public static async Task SendMessageAsync(string message)
        {
            try
            {
                // Send failures are logged and not rethrown.
                byte[] data = Encoding.UTF8.GetBytes(message);
                await _stream.WriteAsync(data, 0, data.Length);
            }
            catch (Exception ex)
            {
                Loger.error("发送消息失败: " + ex.Message);
            }
        }

        public static bool Print(PrintParamInfo pInfo)
        {
            try
            {
                Loger.info("进入印章打印.");
                // Reconnects when the shared client is no longer connected, even though Main has
                // already connected once.
                if (!_client.Connected)
                {
                    //断链重连
                    LinkTcp(pInfo);
                }
                string msg = @"{""event"":""01"",""order_id"":""20000196"",""name"":""银币"",""file"":""C:/images/11.jpg"",""width"":""185"",""height"":""140"",""left"":""0"",""top"":""0"",""white_ink"":""0"",""channel_type"":""1"",""channel"":""1""}";
                JObject jo = JObject.Parse(msg);

                // Only file, order_id, width and height are replaced; the other template fields go
                // out as written. Reading pInfo.id creates a GUID if the job had none.
                jo["file"] = ImgUrl;
                jo["order_id"] = pInfo.id;
                jo["width"] = "185";
                jo["height"] = "140";
                string printMsg = jo.ToString();
                byte[] data = Encoding.UTF8.GetBytes(printMsg);
                // The same bytes are written print_rst_count times with a 500 ms pause after each,
                // so 3 copies take about 1.5 s. A count of 0 or less sends nothing and still
                // returns true.
                for (int i = 0; i < pInfo.print_rst_count; i++)
                {
                    Loger.info("发送数据：" + printMsg);
                    // 发送数据到服务器
                    _stream.Write(data, 0, data.Length);
                    System.Threading.Thread.Sleep(500);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static async void APIPrint(PrintParamInfo pInfo)
        {
            try
            {
                Loger.info("进入API打印.");
                using (WebClient client = new WebClient())
                {
                    var data = new NameValueCollection
                    {
                        ["username"] = "test",
                        ["password"] = "YOUR_PASSWORD"
                    };
                    // Builds the request from SealIP, SealPort, the job id and ImgUrl, with width
                    // 185 and height 140 as in the TCP message. The response is decoded and then
                    // discarded, and any exception is dropped.
                    var url = $"http://{pInfo.SealIP}:{pInfo.SealPort}/api/task=print&taskid={pInfo.id}&file={ImgUrl}&width={185}&height={140}&left={0}&top={0}";
                    // 把数据提交到服务器
                    byte[] response = client.UploadValues(url, "POST", data);
                    string result = Encoding.UTF8.GetString(response);
                }
            }
            catch (Exception)
            {
                
            }
        }

        public static string StringToBase64(string input)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(input);
            // For example, "false" encodes to "ZmFsc2U=".
            return Convert.ToBase64String(bytes);
        }

        public static string Base64ToString(string input)
        {
            // Throws FormatException on input that is not valid base64.
            byte[] bytes = Convert.FromBase64String(input);
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
