// Stand-in for a Seq log server (Datalust Seq). It answers the ingestion API that Serilog.Sinks.Seq
// uses: POST /api/events/raw with newline-delimited CLEF (application/vnd.serilog.clef) or with the
// older JSON batch {"Events":[{Timestamp, Level, MessageTemplate, Properties}]}. When an API key is
// set, the X-Seq-ApiKey header (or ?apiKey=) must match, else 401. Every event is kept as one CLEF
// object, appended to a store file when one is given, and GET /api/events returns them all.
// Start: SeqServer.exe [--port 5341] [--apikey KEY] [--store events.clef]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.SeqServer
{
    public class SeqServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string apiKey;
        private readonly string storeFile;
        private readonly List<JObject> events = new List<JObject>();

        public SeqServer(int port, string apiKey = null, string storeFile = null)
        {
            this.apiKey = apiKey;
            this.storeFile = storeFile;
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Prefixes.Add("http://localhost:" + port + "/");
        }

        public string Url { get; }

        /// <summary>The events taken so far, in CLEF form (@t, @mt, @l, then the properties).</summary>
        public List<JObject> Events
        {
            get { lock (events) return events.ToList(); }
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                try { Handle(ctx); }
                catch (Exception ex) { Reply(ctx, 400, "{\"Error\":" + JsonConvert.ToString(ex.Message) + "}"); }
            }
        }

        private void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            string path = req.Url.AbsolutePath.TrimEnd('/');
            if (req.HttpMethod == "GET" && path == "/api/events")
            {
                Reply(ctx, 200, new JArray(Events).ToString(Formatting.None));
                return;
            }
            if (req.HttpMethod != "POST" || path != "/api/events/raw")
            {
                Reply(ctx, 404, "{\"Error\":\"not found\"}");
                return;
            }
            string key = req.Headers["X-Seq-ApiKey"] ?? req.QueryString["apiKey"];
            if (!string.IsNullOrEmpty(apiKey) && key != apiKey)
            {
                Reply(ctx, 401, "{\"Error\":\"invalid API key\"}");
                return;
            }
            string body;
            using (var reader = new StreamReader(req.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();

            var batch = new List<JObject>();
            if ((req.ContentType ?? "").Contains("clef") || req.Url.Query.Contains("clef"))
            {
                foreach (var line in body.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0))
                    batch.Add(JObject.Parse(line));
            }
            else
            {
                foreach (JObject e in (JArray)JObject.Parse(body)["Events"])
                {
                    var clef = new JObject { ["@t"] = e["Timestamp"], ["@mt"] = e["MessageTemplate"] };
                    if (e["Level"] != null) clef["@l"] = e["Level"];
                    if (e["Exception"] != null) clef["@x"] = e["Exception"];
                    foreach (var p in (e["Properties"] as JObject)?.Properties() ?? Enumerable.Empty<JProperty>())
                        clef[p.Name] = p.Value;
                    batch.Add(clef);
                }
            }
            lock (events)
            {
                events.AddRange(batch);
                if (!string.IsNullOrEmpty(storeFile))
                    File.AppendAllLines(storeFile, batch.Select(e => e.ToString(Formatting.None)));
            }
            Reply(ctx, 201, "{\"MinimumLevelAccepted\":null}");
        }

        private static void Reply(HttpListenerContext ctx, int status, string json)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(json);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        public static void Main(string[] args)
        {
            int port = 5341;
            string key = null, store = "events.clef";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--port") port = int.Parse(args[i + 1]);
                else if (args[i] == "--apikey") key = args[i + 1];
                else if (args[i] == "--store") store = args[i + 1];
            }
            using (var server = new SeqServer(port, key, store))
            {
                server.Start();
                Console.WriteLine("Seq stand-in on " + server.Url + ", events in " + Path.GetFullPath(store));
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
