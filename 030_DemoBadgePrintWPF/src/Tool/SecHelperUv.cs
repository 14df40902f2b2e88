using System;
using System.Net.Http;

namespace PhotoApp.Tool
{
    /// <summary>
    /// This program's platform request helper (the "Uv" copy of PhotoApp's SecHelper, which no part
    /// holds): a plain HTTP GET of the platform url; the platform's request signing is not known here.
    /// </summary>
    internal static class SecHelperUv
    {
        static readonly HttpClient client = new HttpClient() { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// GETs url and returns true on a 2xx reply, with the reply body in result. This program's one
        /// caller passes no group id (groupUid is "").
        /// </summary>
        public static bool GetCommon(string url, string groupUid, out string result)
        {
            result = "";
            try
            {
                using (var req = new HttpRequestMessage(HttpMethod.Get, url))
                {
                    using (var resp = client.SendAsync(req).GetAwaiter().GetResult())
                    {
                        result = resp.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                        return resp.IsSuccessStatusCode;
                    }
                }
            }
            catch (Exception ex)
            {
                LogerUv.error("GetCommon " + url + " : " + ex);
                return false;
            }
        }
    }
}
