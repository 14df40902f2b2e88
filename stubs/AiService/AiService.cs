// STAND-IN: the AI image service that AI.exe (001_AI) calls, which can't be had here. It speaks
// what DrawHelper (v1 draw / task detail) and DrawHelperCustomer (workflow run / task detail) send
// and poll for, and really processes the uploaded image: the result is the image mirrored
// left-right, served as PNG under /img/<task>.png. With NeverFinish set, tasks never finish.
// Start: mono AiService.exe [port] [never-finish]   (AI.exe reaches it through api.base.txt)
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs.AiService
{
    public class AiServiceHost : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly ConcurrentDictionary<string, byte[]> results = new ConcurrentDictionary<string, byte[]>();

        public string BaseUrl { get; }
        public bool NeverFinish { get; set; }

        public AiServiceHost(int port = 0)
        {
            if (port == 0)
            {
                var l = new TcpListener(IPAddress.Loopback, 0);
                l.Start();
                port = ((IPEndPoint)l.LocalEndpoint).Port;
                l.Stop();
            }
            BaseUrl = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                try { Handle(ctx); } catch (Exception e) { Reply(ctx, 500, Encoding.UTF8.GetBytes(e.Message), "text/plain"); }
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            if (path.StartsWith("/img/"))
            {
                byte[] png;
                if (results.TryGetValue(Path.GetFileNameWithoutExtension(path), out png) && png != null) Reply(ctx, 200, png, "image/png");
                else Reply(ctx, 404, new byte[0], "text/plain");
                return;
            }
            string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
            JObject req = JObject.Parse(body);
            switch (path)
            {
                case "/aiapi/v1/draw":
                    Json(ctx, new { code = 0, msg = "ok", success = true, data = new { paintingSign = Create(req) } });
                    break;
                case "/aiapi/workflow/run":
                    Json(ctx, new { code = 0, msg = "ok", success = true, data = new { taskId = Create(req) } });
                    break;
                case "/aiapi/v1/task/detail":
                case "/aiapi/workflow/task/detail":
                    string id = (string)(req["paintingSign"] ?? req["taskId"]);
                    if (id == null || !results.ContainsKey(id)) { Json(ctx, new { code = 404, msg = "task not found", success = false }); break; }
                    bool done = !NeverFinish;
                    string url = done ? BaseUrl + "/img/" + id + ".png" : "";
                    Json(ctx, new
                    {
                        code = 0, msg = "", success = true,
                        data = new { state = done ? "success" : "running", progress = done ? 1 : 0, audit = 1, imgUrl = url, files = done ? new[] { new { url } } : new object[0] }
                    });
                    break;
                default:
                    Reply(ctx, 404, new byte[0], "text/plain");
                    break;
            }
        }

        /// <summary>Finds the uploaded image (the string value that decodes to an image), mirrors it and keeps the PNG.</summary>
        string Create(JObject req)
        {
            string id = Guid.NewGuid().ToString("N");
            foreach (var v in req.Descendants().OfType<JValue>().Where(v => v.Type == JTokenType.String && ((string)v).Length > 100))
            {
                try
                {
                    using (var img = new Bitmap(new MemoryStream(Convert.FromBase64String((string)v))))
                    using (var ms = new MemoryStream())
                    {
                        img.RotateFlip(RotateFlipType.RotateNoneFlipX);
                        img.Save(ms, ImageFormat.Png);
                        results[id] = ms.ToArray();
                        return id;
                    }
                }
                catch (Exception) { }
            }
            throw new InvalidDataException("no image in the request");
        }

        static void Json(HttpListenerContext ctx, object o) => Reply(ctx, 200, Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(o)), "application/json");

        static void Reply(HttpListenerContext ctx, int status, byte[] data, string type)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = type;
            ctx.Response.ContentLength64 = data.Length;
            ctx.Response.OutputStream.Write(data, 0, data.Length);
            ctx.Response.Close();
        }

        public void Dispose() => listener.Close();

        static void Main(string[] args)
        {
            var host = new AiServiceHost(args.Length > 0 ? int.Parse(args[0]) : 5005) { NeverFinish = args.Contains("never-finish") };
            Console.WriteLine(host.BaseUrl);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
