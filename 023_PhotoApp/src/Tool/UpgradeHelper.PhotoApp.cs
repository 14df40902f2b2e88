using System.Reflection;
using System.Threading.Tasks;

namespace Tool.Upgrade3
{
    /// <summary>
    /// PhotoApp's own new-version check (Page_About, MainWindow start): the same server request upgrade.exe makes,
    /// for the version of the running PhotoApp.
    /// </summary>
    public static partial class UpgradeHelper
    {
        public static async Task<NewVersionInfo> GetNewVersion()
        {
            if (!load_cfg(out string cfgpath)) return null;
            url_getversion = cfgpath;
            return await GetNewVersion(string.Join(".", curr_version_arr()));
        }

        public static bool isVersionNewer(NewVersionInfo vnew)
        {
            return vnew != null && is_version_newer(vnew.versionName, curr_version_arr());
        }

        static int[] curr_version_arr()
        {
            var version = (Assembly.GetEntryAssembly() ?? typeof(UpgradeHelper).Assembly).GetName().Version;
            return new[] { version.Major, version.Minor, version.Build, version.Revision };
        }
    }
}
