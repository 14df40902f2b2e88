using System;
using System.Net.Http;
using System.Text;

namespace PhotoApp.Tool
{
    /// <summary>
    /// The platform request helper: plain HTTP GET and JSON POST of a platform url (the platform's
    /// request signing, if any, is not known here), and the C7 text protection of the local
    /// licence and device files, which goes through EncHelper and its key (a placeholder in this
    /// code base, so it works only with the real key put in its place).
    /// </summary>
    internal static class SecHelper
    {
        static readonly HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>GETs url; true on a 2xx reply, with the reply body in result.</summary>
        public static bool GetCommon(string url, string groupUid, out string result)
        {
            return send(new HttpRequestMessage(HttpMethod.Get, url), groupUid, out result, out bool _);
        }

        /// <summary>POSTs the JSON body to url; true on a 2xx reply, with the reply body in result.</summary>
        public static bool PostCommon(string url, string jsonBody, string groupUid, out string result)
        {
            return PostCommon(url, jsonBody, groupUid, out result, out bool _);
        }

        /// <summary>As PostCommon; answered is false only when no reply came at all (no network, timeout).</summary>
        public static bool PostCommon(string url, string jsonBody, string groupUid, out string result, out bool answered)
        {
            var req = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = new StringContent(jsonBody ?? "", Encoding.UTF8, "application/json")
            };
            return send(req, groupUid, out result, out answered);
        }

        static bool send(HttpRequestMessage req, string groupUid, out string result, out bool answered)
        {
            result = "";
            answered = false;
            try
            {
                using (req)
                using (var resp = client.SendAsync(req).GetAwaiter().GetResult())
                {
                    answered = true;
                    result = resp.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                    return resp.IsSuccessStatusCode;
                }
            }
            catch (Exception ex)
            {
                Loger.info_detail_group_api(string.IsNullOrEmpty(groupUid) ? "API" : "API-" + groupUid, req.Method + " " + req.RequestUri + " : " + ex.Message);
                return false;
            }
        }

        /// <summary>Protects one line of the licence/device files (EncHelper's key).</summary>
        public static string Enc_C7(string str)
        {
            return (str ?? "").get_enc_data_str();
        }

        /// <summary>Reads one protected line back; "" when it cannot be read.</summary>
        public static string Dec_C7(string str)
        {
            try
            {
                return EncHelper.get_dec_data_str<string>(str);
            }
            catch (Exception ex)
            {
                Loger.error("Dec_C7: " + ex.Message);
                return "";
            }
        }
    }
}
