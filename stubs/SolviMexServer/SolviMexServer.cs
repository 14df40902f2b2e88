// Stand-in for the Dalmero platform API (plat-url, e.g. https://pepe3.mibetra.com/api) and the
// environment-package host it names (e.g. https://update.mibetra.com/photoapp/env-1.0.0), which
// cannot be reached here. It serves, over HTTPS on 127.0.0.1 only:
//   GET /api/cam/EnvPackage?deviceCode=X  -> {"success":true,"url":"https://127.0.0.1:<port>/env-1.0.0"}
//   GET /env-1.0.0/<path>                 -> the file <folder>/<path> (manifest.json, package/<file>)
// The certificate is a fresh self-signed one made with Debian's openssl; TrustHome is a folder to
// pass as XDG_CONFIG_HOME to a Mono client so that it trusts this certificate (and only there).
// Run alone: mono SolviMexServer.exe <folder>  (prints --plat= and TrustHome, Enter stops it).
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace SolviMexServer
{
    public sealed class Server : IDisposable
    {
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly X509Certificate2 cert;
        readonly string folder, work;
        public readonly int Port;
        public string Plat { get { return "https://127.0.0.1:" + Port + "/api"; } }
        public string TrustHome { get { return Path.Combine(work, "config"); } }
        public int Requests;

        public Server(string folder)
        {
            this.folder = Path.GetFullPath(folder);
            work = Path.Combine(Path.GetTempPath(), "SolviMexServer-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(work);
            OpenSsl("req -x509 -newkey rsa:2048 -nodes -keyout key.pem -out cert.pem -days 2 -subj /CN=127.0.0.1 -addext subjectAltName=IP:127.0.0.1");
            OpenSsl("pkcs12 -export -out cert.pfx -inkey key.pem -in cert.pem -passout pass:x -keypbe PBE-SHA1-3DES -certpbe PBE-SHA1-3DES -macalg sha1");
            string trust = Path.Combine(TrustHome, ".mono", "new-certs", "Trust");
            Directory.CreateDirectory(trust);
            File.Copy(Path.Combine(work, "cert.pem"), Path.Combine(trust, OpenSsl("x509 -hash -noout -in cert.pem").Trim() + ".0"));
            cert = new X509Certificate2(Path.Combine(work, "cert.pfx"), "x");
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        string OpenSsl(string args)
        {
            using (Process p = Process.Start(new ProcessStartInfo("openssl", args) { WorkingDirectory = work, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                string output = p.StandardOutput.ReadToEnd(); p.StandardError.ReadToEnd(); p.WaitForExit();
                if (p.ExitCode != 0) throw new InvalidOperationException("openssl " + args + " failed");
                return output;
            }
        }

        void Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); } catch { return; }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            using (var ssl = new SslStream(client.GetStream()))
            {
                try
                {
                    ssl.AuthenticateAsServer(cert);
                    var reader = new StreamReader(ssl, Encoding.ASCII);
                    string request = reader.ReadLine() ?? "", line;
                    while (!string.IsNullOrEmpty(line = reader.ReadLine())) { }
                    Interlocked.Increment(ref Requests);
                    string path = Uri.UnescapeDataString((request.Split(' ').Length > 1 ? request.Split(' ')[1] : "").Split('?')[0]);
                    byte[] body = null;
                    if (path == "/api/cam/EnvPackage")
                        body = Encoding.UTF8.GetBytes("{\"success\":true,\"url\":\"https://127.0.0.1:" + Port + "/env-1.0.0/\"}");
                    else if (path.StartsWith("/env-1.0.0/") && !path.Contains(".."))
                    {
                        string file = Path.Combine(folder, path.Substring("/env-1.0.0/".Length));
                        if (File.Exists(file)) body = File.ReadAllBytes(file);
                    }
                    byte[] head = Encoding.ASCII.GetBytes((body == null ? "HTTP/1.1 404 Not Found" : "HTTP/1.1 200 OK") + "\r\nContent-Length: " + (body == null ? 0 : body.Length) + "\r\nConnection: close\r\n\r\n");
                    ssl.Write(head, 0, head.Length);
                    if (body != null) ssl.Write(body, 0, body.Length);
                    ssl.Flush();
                }
                catch (IOException) { }
            }
        }

        public void Dispose()
        {
            listener.Stop();
            try { Directory.Delete(work, true); } catch (IOException) { }
        }

        static void Main(string[] args)
        {
            using (var server = new Server(args.Length > 0 ? args[0] : "."))
            {
                Console.WriteLine("--plat=" + server.Plat);
                Console.WriteLine("XDG_CONFIG_HOME=" + server.TrustHome);
                Console.ReadLine();
            }
        }
    }
}
