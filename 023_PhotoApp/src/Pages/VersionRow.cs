using System;
using System.Linq;
using Tool.Upgrade3;

namespace PhotoApp.Pages
{
    /// <summary>
    /// One row of the version list in WinVersionHistory: the platform's version entry and the
    /// state of its download button. The version already running has nothing to download.
    /// </summary>
    public class VersionRow : ModelBase
    {
        public NewVersionInfo Info { get; }
        public string VersionName => Info.versionName;
        public string Description => Info.versionInfo;

        /// <summary>Whether the row can be downloaded at all.</summary>
        public bool Available { get; private set; }
        /// <summary>The package already in the download folder, if any.</summary>
        public string LocalFile { get; private set; }

        bool _CanDownload;
        public bool CanDownload { get { return _CanDownload; } set { _CanDownload = value; cc(); } }
        string _ActionText;
        public string ActionText { get { return _ActionText; } set { _ActionText = value; cc(); } }

        public VersionRow(NewVersionInfo info, int[] currentVersion)
        {
            Info = info;
            bool is_current = currentVersion != null && currentVersion.Length > 0
                && ParseVersion(info.versionName).SequenceEqual(currentVersion);
            Available = !is_current;
            CanDownload = Available;
            ActionText = is_current ? PepeLang.trans("当前版本") : PepeLang.trans("下载");
        }

        static int[] ParseVersion(string name)
        {
            return (name ?? "").Trim().TrimStart('v', 'V').Split('.')
                .Select(a => int.TryParse(a, out int n) ? n : 0).ToArray();
        }

        public void MarkDownloaded(string actionText, string file)
        {
            LocalFile = file;
            ActionText = actionText;
        }

        public void SetUnavailable(string actionText)
        {
            Available = false;
            CanDownload = false;
            ActionText = actionText;
        }

        /// <summary>Back to the button text the row had before a download started.</summary>
        public void ResetAction()
        {
            ActionText = string.IsNullOrEmpty(LocalFile) ? PepeLang.trans("下载") : PepeLang.trans("重新下载");
        }
    }
}
