/*
 * Lists this host's IPv4 addresses and writes a Kestrel endpoint JSON config for a given address
 * and port. It also keeps a handle to a local server process so that it can be stopped. The config
 * text is a fixed template with placeholders, so the whole file is rewritten on each call.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace System
{
    public static class ServerLocalHelper
    {
        private static List<string> GetLocalIPv4Address()
        {
            var host = Dns.GetHostEntry(Dns.GetHostName());
            List<string> result = new List<string>();
            // Only InterNetwork (IPv4) entries are kept, in the order DNS returns them.
            foreach (var ip in host.AddressList.Where(ip => ip.AddressFamily == AddressFamily.InterNetwork)) {
                result.Add(ip.ToString());
            }
            return result;
        }

        private static bool UpdateJsonConfig(string configFilePath, string newIPAddress, int newPort)
        {
            try
            {
                var baseJson = "{\r\n" +
"  \"Logging\": {\r\n" +
"    \"LogLevel\": {\r\n" +
"      \"Default\": \"Information\",\r\n" +
"      \"Microsoft\": \"Warning\",\r\n" +
"      \"Microsoft.Hosting.Lifetime\": \"Information\"\r\n" +
"    }\r\n" +
"  },\r\n" +
"  \"AllowedHosts\": \"*\",\r\n" +
"  \"Kestrel\": {\r\n" +
"    \"Endpoints\": {\r\n" +
"      \"Http\": {\r\n" +
"        \"Url\": \"http://{ip}:{port1}\"\r\n" +
"      },\r\n" +
"      \"HttpsDefaults\": {\r\n" +
"        \"Url\": \"http://{ip}:{port2}\"\r\n" +
"      }\r\n" +
"    }\r\n" +
"  }\r\n" +
"}";
                  // Plain Replace is used instead of string.Format because the JSON braces would
                  // clash with format syntax. Http gets newPort and HttpsDefaults gets newPort +
                  // 1, so 5000 yields 5000 and 5001.
                  baseJson = baseJson.Replace("{ip}", newIPAddress).Replace("{port1}", newPort.ToString()).Replace("{port2}", (newPort + 1).ToString());
                // Overwrites any existing file; an error here or in the steps above returns false.
                File.WriteAllText(configFilePath, baseJson.ToString(), Encoding.UTF8);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal static string server_exe_path => GlobalInfo.file_localset_svr_local;
        static Process processServerLocal = null;
        // 关闭该进程
        internal static bool close_server() {
            // No recorded process counts as already closed.
            if (processServerLocal!=null) {
                try {
                    // When this flag is set the process is left running, yet the call still
                    // reports success.
                    if (! Loger.log_notcloseserver) {
                        processServerLocal.Kill();
                    }
                    return true;
                } catch (Exception) {
                    return false;
                }
            } else  return true;
        }

        internal static string server_local_url = "";
    }
}
