using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Tool.Upgrade3;

namespace PhotoApp.Tool
{
    // VersionApiStatus is declared in Branch/DynamicSolu/DynamicSoluHelper.SharedTypes.cs.
    internal class VersionApiResult<T>
    {
        public VersionApiStatus Status { get; set; }
        public T Data { get; set; }
        public string Message { get; set; }
    }

    /// <summary>
    /// The platform's version calls for the version-history window and the environment tool: the
    /// platform address (App.config plat-url, as PlatHelper reads it), this program's version, and the
    /// list of versions the platform offers (the same update service Upgrade3 asks for the newest one,
    /// with the device code and the current version).
    /// </summary>
    internal static class VersionApiHelper
    {
        internal static string url_base()
        {
            return PlatHelper.url_base;
        }

        internal static int[] GetCurrentVersion()
        {
            Version v = typeof(VersionApiHelper).Assembly.GetName().Version;
            return new[] { v.Major, v.Minor, v.Build, v.Revision };
        }

        internal static string GetCurrentVersionText()
        {
            return string.Join(".", GetCurrentVersion());
        }

        internal static async Task<VersionApiResult<List<NewVersionInfo>>> GetVersionList()
        {
            string body;
            try
            {
                string url = url_base() + "/update/versionlist?regnum=" + Uri.EscapeDataString(GlobalInfo.DeviceCode ?? string.Empty)
                    + "&version=" + GetCurrentVersionText() + "&r=" + Guid.NewGuid().ToString("N");
                using (var client = new HttpClient())
                {
                    var response = await client.GetAsync(url);
                    response.EnsureSuccessStatusCode();
                    body = await response.Content.ReadAsStringAsync();
                }
            }
            catch (Exception ex)
            {
                return new VersionApiResult<List<NewVersionInfo>> { Status = VersionApiStatus.NetError, Message = ex.Message };
            }
            try
            {
                var lst = JsonConvert.DeserializeObject<List<NewVersionInfo>>(body);
                if (lst == null || lst.Count == 0)
                    return new VersionApiResult<List<NewVersionInfo>> { Status = VersionApiStatus.NoData, Data = new List<NewVersionInfo>() };
                return new VersionApiResult<List<NewVersionInfo>> { Status = VersionApiStatus.Ok, Data = lst };
            }
            catch (Exception ex)
            {
                return new VersionApiResult<List<NewVersionInfo>> { Status = VersionApiStatus.FormatError, Message = ex.Message };
            }
        }
    }
}
